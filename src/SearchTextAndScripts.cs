/*
 * Inspector utility run from the component's context menu. It gathers the MonoBehaviours, Text,
 * TextMeshProUGUI, InputField and TMP_InputField components on this object and its children,
 * inactive ones included, into serialized lists so they can be browsed in the Inspector.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SearchTextAndScripts : MonoBehaviour
{
    [Header("Search target script")]
    [SerializeField] string targetScriptType;

    /// <summary>
    /// Replaces every list with a fresh one on each run, so results never pile up across runs; the
    /// lists only change when this is invoked.
    /// </summary>
    [ContextMenu("Search")]
    void Search()
    {
        scripts = new List<MonoBehaviour>();
        scriptsTypes = new List<string>();
        texts = new List<Text>();
        textMeshes = new List<TextMeshProUGUI>();
        inputField = new List<InputField>();
        inputFieldsMeshes = new List<TMP_InputField>();

        var mono = GetComponentsInChildren<MonoBehaviour>(true);
        scripts.AddRange(mono);
        texts.AddRange(GetComponentsInChildren<Text>(true));
        textMeshes.AddRange(GetComponentsInChildren<TextMeshProUGUI>(true));
        inputField.AddRange(GetComponentsInChildren<InputField>(true));
        inputFieldsMeshes.AddRange(GetComponentsInChildren<TMP_InputField>(true));

        // Records each distinct script type name once, in the order first met, by checking the
        // list before adding.
        foreach (var script in mono)
        {
            if (!scriptsTypes.Contains(script.GetType().ToString()))
            {
                scriptsTypes.Add(script.GetType().ToString());
            }
        }
    }

    /// <summary>
    /// Matches against GetType().ToString(), which includes the namespace, so targetScriptType must
    /// be written in that full form to match anything.
    /// </summary>
    [ContextMenu("SearchTargetScript")]
    void SearchTargetScript()
    {
        targetScripts= new List<MonoBehaviour>();
        var mono = GetComponentsInChildren<MonoBehaviour>(true);
        foreach (var script in mono)
        {
            if(targetScriptType == script.GetType().ToString())
                targetScripts.Add(script);
        }
    }

    [SerializeField] List<MonoBehaviour> scripts = new List<MonoBehaviour>();
    [SerializeField] List<string> scriptsTypes = new List<string>();
    [SerializeField] List<Text> texts = new List<Text>();
    [SerializeField] List<TextMeshProUGUI> textMeshes = new List<TextMeshProUGUI>();
    [SerializeField] List<InputField> inputField = new List<InputField>();
    [SerializeField] List<TMP_InputField> inputFieldsMeshes = new List<TMP_InputField>();
    [SerializeField] List<MonoBehaviour> targetScripts = new List<MonoBehaviour>();
}
