/// <summary>
/// Four crain parts, implicitly numbered from arm1 at 0 to crainBase at 3.
/// </summary>
public enum CrainSection
{
    arm1, 
    arm2, 
    Piston, 
    crainBase
}
