/// <summary>
/// Four light modes; None is 0, so it is also the enum's default value.
/// </summary>
public enum CurrentLightMode
{
    None,
    Alert,
    Stats,
    Controls
}
