/*
 * Plant system alert kinds, from NotEnoughSoil (0) to NotEnoughSeeds (4).
 */
namespace Evlemex.OccupyMars.PlantSystem
{
	public enum AlertType
	{
		NotEnoughSoil,
		NotsameType,
		Withered,
		TooBig,
		NotEnoughSeeds
	}
}
