namespace UltimateSurvival.GUISystem
{
    /// <summary>
    /// Crosshair colours in the order of the settings dropdown, whose index is stored in
    /// Values.Interface.CROSSHAIR_COLOR. The names double as language keys.
    /// </summary>
    public enum CrosshairColorType
    {
        WhiteColor,
        RedColor,
        BlueColor,
        GreenColor,
        YellowColor
    }
}
