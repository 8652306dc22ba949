/*
 * An ItemPickup subtype that adds no members of its own.
 */
using UltimateSurvival;

namespace Evlemex.OccupyMars.PlantSystem
{
	public class ItemPickUpGHPlant : ItemPickup
	{
	}
}
