/*
 * Scene-wide entry point, published through a static Instance that the last Awake overwrites. It
 * sends state changes to the icon of a given type and picks the warning or alert colour first. It
 * also holds the flash colour that icons read.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WarningIconsView : MonoBehaviour
{
    private static WarningIconsView instance;
    public static WarningIconsView Instance => instance;

    [SerializeField]
    private List<WarningIcon> warningIcons;

    public List<WarningIcon> WarningIcons => warningIcons;

    public Color warrnigCollor;
    public Color alertColor;
    public Color flashingColor;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Find returns null when no icon has the type, and SetColor then throws. The colour is set
    /// before the state change, so a newly started flash uses it; hiding also overwrites the
    /// colour.
    /// </summary>
    public void ChangeIconState(WarningIconType type, bool value, bool isWarning = false)
    {
        var targetIcon = warningIcons.Find((WarningIcon c) => c.IconType == type);
        targetIcon.SetColor(isWarning ? warrnigCollor : alertColor);
        targetIcon.ChangeIconState(value);
    }

    /// <summary>
    /// Debug helpers that drive the Dust icon: warning colour, alert colour, and hide.
    /// </summary>
    void TestWarning()
    {
        ChangeIconState(WarningIconType.Dust, true, true);
    }

    void TestAlert()
    {
        ChangeIconState(WarningIconType.Dust, true);
    }

    void DisableTestAlert()
    {
        ChangeIconState(WarningIconType.Dust, false);
    }
}
