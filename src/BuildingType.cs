/// <summary>
/// Three kinds of buildable object, implicitly numbered Building 0, Vehicle 1 and RoverTrailers 2.
/// </summary>
public enum BuildingType
{
    Building,
    Vehicle,
    RoverTrailers
}
