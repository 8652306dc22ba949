/*
 * Gives MainWorkshop a slot layout based on where each plant piece sits.
 */
using UltimateSurvival.Building;
using UltimateSurvival.GUISystem;
using BuildingPiece = UltimateSurvival.Building.BuildingPiece;

namespace Evlemex.OccupyMars.PlantSystem
{
	public class MainWorkshop : HubBuilding
	{
		/// <summary>
		/// The z side adds 4 (MediumPot at z&lt;0, others at z&gt;0), and a truncated x of 0, 3 or
		/// 6 adds 1 to 3; a MediumPot at x 3, z -2 gives 6.
		/// </summary>
		protected override int GetInsideBuildingIndex(BuildingPiece build)
		{
			int id = 0;

			if (build.Name == "HQ_MediumPot")
			{
				if (build.transform.localPosition.z < 0)
				{
					id += 4;
				}
			}
			else if (build.transform.localPosition.z > 0)
			{
				id += 4;
			}

			if ((int) build.transform.localPosition.x == 0)
			{
				id += 1;
			}
			else if ((int) build.transform.localPosition.x == 3)
			{
				id += 2;
			}
			else if ((int) build.transform.localPosition.x == 6)
			{
				id += 3;
			}

			return id;
		}
	}
}
