namespace Evlemex.OccupyMars.PlantSystem
{
	public enum SelectedParam
	{
		Water,
		/// <summary>
		/// Water stays 0; setting Nitrogen to 2 makes Soil 3 and Power 4; 1 is Temperature.
		/// </summary>
		Nitrogen = 2,
		Soil,
		Power,
		Temperature = 1
	}
}
