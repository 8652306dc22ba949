/*
 * Copies inspector UI references into static fields on enable so any code can call ShowInfo to
 * display a control hint with a key sprite, or HideInfo to hide it. The sprite dictionary is
 * cleared on disable so the next enable can refill it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LookAtControll : MonoBehaviour
{

    public GameObject infoGUI;
    public keyImages[] images;
    public Text infoText;
    public Image buutonImage;

    private static GameObject _infoGUI;
    private static Text _infoText;
    private static Image _buttonImage;
    private static Dictionary<keyId, Sprite> _images;

    public enum keyId
    {
        E,
        F,
        EF
    }

    [System.Serializable]
    public struct keyImages
    {
        public keyId key;
        public Sprite sprite;
    }

    void OnEnable()
    {
        _infoGUI = infoGUI;
        _infoText = infoText;
        _buttonImage = buutonImage;
        if (_images == null)
        {
            _images = new Dictionary<keyId, Sprite>();
        }

        foreach (keyImages keyPairId in images)
        {
            // Dictionary.Add throws if a key repeats, whether within images or from another
            // instance enabled before this one is disabled.
            _images.Add(keyPairId.key, keyPairId.sprite);
        }
    }

    public static void ShowInfo(ControlDialogController.controlTextesShort text, LookAtControll.keyId keyName)
    {
        _infoText.text = ControlDialogController.controlTextes[text].ToString();
        _infoGUI.SetActive(true);
        // A key missing from images throws KeyNotFoundException.
        _buttonImage.sprite = _images[keyName];
        _buttonImage.SetNativeSize();
    }

    public static void HideInfo()
    {
        _infoGUI.SetActive(false);
    }

    public static void Reset()
    {
        _images = null;
    }

    // for reset if UI objctes pool from previous scene
    void OnDisable()
    {
        Reset();
    }

}
