/// <summary>
/// Player tools, numbered implicitly from None at 0 up to SolidRocketBKit at 14.
/// </summary>
public enum PlayerTools
{
	None,
	Welder,
	HandDrill,
	Grinder,
	Extinguisher,
	WaterDetector,
	Others,
	Detonator,
	RoverController,
	SeedTool,
	AirCompressorTool,
	CordlessDrill,
	RocketKit,
	SolidRocketAKit,
	SolidRocketBKit
}
