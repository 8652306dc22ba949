/// <summary>
/// Eight crain end attachments, implicitly numbered from none at 0 to Hook at 7.
/// </summary>
public enum CrainEnd
{
    none,
    graber,
    welder,
    hamer,
    nothingChange,
    transportMode,
    shovel,
    Hook
}
