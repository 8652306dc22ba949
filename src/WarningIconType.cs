/// <summary>
/// The weather/state icons of the warning icons view; each has one WarningIcon.
/// </summary>
public enum WarningIconType
{
    Dust,
    Night,
    Tired,
    Warning
}
