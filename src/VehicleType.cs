/// <summary>
/// The kinds of light vehicle the spawner makes. Statistics key their records by the member names.
/// </summary>
public enum VehicleType
{
    Rover,
    Quad,
    BrokenQuad,
    Motocross,
    Truck
}
