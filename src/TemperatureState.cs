/// <summary>
/// The player's temperature state as the day cycle tracks it.
/// </summary>
public enum TemperatureState
{
    Normal,
    Low
}
