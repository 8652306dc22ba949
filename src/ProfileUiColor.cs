/*
 * Shows one color in two ways: OnColorChanged tints an assigned Image with it and writes its hex
 * code into an assigned Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfileUiColor : MonoBehaviour
{
    #region UI - public
    [SerializeField]
    private Image ColorRepresentationImage;
    [SerializeField]
    private Text ColorRepresentationText;
    #endregion UI- public 
    #region External API
    /// <summary>
    /// Both serialized references must be set in the inspector, or the first missing one throws
    /// when a color arrives.
    /// </summary>
    public void OnColorChanged(Color newColor)
    {
        SetImageRepresentationColor(newColor);
        SetTextRepresentationColor(newColor);
    }
    #endregion External API
    #region Internal API
    private void SetImageRepresentationColor(Color newColor)
    {
        ColorRepresentationImage.color = newColor;
    }
    private void SetTextRepresentationColor(Color newColor)
    {
        // ToHtmlStringRGB gives six hex digits with no alpha. For example, Color.red becomes
        // "#FF0000", and a half-transparent red shows the same text.
        string hex = "#" + ColorUtility.ToHtmlStringRGB(newColor);
        ColorRepresentationText.text = hex;
    }
    #endregion Internal API
}
