/*
 * Drives a character-creation screen. On Start it collects the base names of every .txt file in
 * persistentDataPath into listofModels. While the component is enabled, the skin-tone slider is
 * wired to SkinToneChange, which maps the slider value to one of seven preset colors and passes it
 * to ChangeSkinColor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;

public class CharacterCreator : MonoBehaviour
{
    public List<string> listofModels = new List<string>();

    public Slider skinToneSlider;

    /// <summary>
    /// Seven tones, ordered from lightest to darkest, so valid slider values are 0 to 6.
    /// </summary>
    public List<Color> skinTones = new List<Color>
    {
        new Color(0.969f, 0.867f, 0.753f, 1),
        new Color(0.945f, 0.82f, 0.741f, 1f),
        new Color(0.945f, 0.769f, 0.678f, 1f),
        new Color(0.953f, 0.82f, 0.663f, 1f),
        new Color(0.686f, 0.443f, 0.322f, 1f),
        new Color(0.494f, 0.278f, 0.18f, 1f),
        new Color(0.29f, 0.141f, 0.063f, 1f)
    };

    public string myRecepie;

    private void Start()
    {
        GetListOfAllModells();
        LoadRecepie();
    }

    private void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps exactly one listener while
        // enabled. This holds even if the object is toggled repeatedly.
        skinToneSlider.onValueChanged.AddListener(SkinToneChange);
    }

    private void OnDisable()
    {
        skinToneSlider.onValueChanged.RemoveListener(SkinToneChange);
    }

    private void GetListOfAllModells()
    {
        var info = new DirectoryInfo(Application.persistentDataPath);
        // Only the top folder is searched. Each match adds one entry, and a repeated Start would
        // add duplicates to the list.
        var fileInfo = info.GetFiles("*.txt");
        foreach (var file in fileInfo)
        {
            string fileNameWithoutExt = Path.GetFileNameWithoutExtension(file.Name);
            listofModels.Add(fileNameWithoutExt);
            print(fileNameWithoutExt);
        }
    }

    public void LoadRecepie()
    {
    }
    
    public void SkinToneChange(float val)
    {
        // Convert.ToInt32 rounds to the nearest integer, with halves going to the even number. For
        // example, 2.5 becomes 2 and 3.5 becomes 4. A value below 0 or above 6 throws an
        // out-of-range exception.
        ChangeSkinColor(skinTones[Convert.ToInt32(val)]);
    }
    
    public void ChangeSkinColor(Color col)
    {
        print(col);
    }

    public void SwitchGender(bool male)
    {
    }
}
