/// <summary>
/// Names one button of the tablet's menu. DisableTabletButtons locks them by it, ButtonsData finds
/// a button's data by it and HighlightButtonsForBuild colours them by it.
/// </summary>
[System.Serializable]
public enum TabletButtonType
{
    MAP,
    BUILD,
    INVENTORY,
    QUESTLOG,
    TECHTREE,
    ROBOT,
    SUITSTATUS,
    KNOWLEDGE,
    VEHICLE,
    SAVE,
    BUILDBUTTON
}
