/// <summary>
/// Four vehicle kinds, numbered implicitly from Rover at 0 to MarsTruck at 3.
/// </summary>
public enum OccupyVelhicleType
{
	Rover,
	Quad,
	Helicopter,
	MarsTruck
}
