/// <summary>
/// Three ways to move across an off-mesh link, with explicit values 0 to 2.
/// </summary>
public enum OffMeshLinkMoveMethod
{
    Teleport = 0,
    NormalSpeed = 1,
    Parabola = 2,
}
