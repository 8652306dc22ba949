using Evlemex.OccupyMars.PlantSystem;
using UltimateSurvival;

public class GreenHouseES2
{
	public bool coverPlateOpened;

	public float nitrogen;

	public int soil;

	public GreenHouseES2()
	{
	}

	/// <summary>
	/// Save snapshot of cover plate state and nitrogen and soil levels.
	/// </summary>
	public GreenHouseES2(GreenHouse GH)
	{
		coverPlateOpened = GH.coverPlateOpened;
		nitrogen = GH.nitrogen.Get();
		soil = GH.soil.Get();
	}
}
