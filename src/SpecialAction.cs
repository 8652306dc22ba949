/// <summary>
/// Extra things a tutorial HUD message does when it is shown: show or hide HUD panels, hide the
/// target marker.
/// </summary>
public enum SpecialAction
{
    enableWeatherPanel,
    disableWeatherPanel,
    enableWarningPanel,
    disableWarningPanel,
    enablePowerStat,
    disablePowerStat,
    hideTarget,
    enableBuildingReq,
    disableBuildingReq
}
