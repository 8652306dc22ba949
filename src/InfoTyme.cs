/// <summary>
/// Seven info categories, implicitly numbered from MOVEMENT at 0 to JETPACK at 6.
/// </summary>
public enum InfoTyme
{
    MOVEMENT,
    ROVER,
    WORKBENCH,
    BUILDING,
    CRAIN,
    QUAD,
    JETPACK
}
