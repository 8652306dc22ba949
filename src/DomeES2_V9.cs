using UltimateSurvival;

public class DomeES2_V9
{
	public float nitrogen;

	public int soil;

	public DomeES2_V9()
	{
	}

	/// <summary>
	/// Save snapshot of the dome's nitrogen and soil levels.
	/// </summary>
	public DomeES2_V9(Evlemex.OccupyMars.PlantSystem.Dome dome)
	{
		nitrogen = dome.Nitrogen.Get();
		soil = dome.Soil.Get();
	}
}
