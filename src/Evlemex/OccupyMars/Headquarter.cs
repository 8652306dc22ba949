/*
 * Picks which inside-building slot of the hub a placed piece occupies, going only by the piece's
 * local Y rotation rather than its position.
 */
using UnityEngine;
using UnityEngine.UI;
using Mirror;
using TMPro;
using UltimateSurvival.Building;
using Evlemex.OccupyMars.Network.MirrorEx;
using Evlemex.OccupyMars.EnergyShieldSystem;
using UltimateSurvival;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.UI.HUD;
using Evlemex.OccupyMars.UI.ChangePanel;
using UltimateSurvivalMod;
using Evlemex.OccupyMars.CCTVSystem;

namespace Evlemex.OccupyMars
{
    public class Headquarter : PlantSystem.HubBuilding
    {
        /// <summary>
        /// Each angle is matched within one degree. For example, 225 gives 0, 315 gives 1 and 45
        /// gives 3.
        /// </summary>
        protected override int GetInsideBuildingIndex(BuildingPiece build)
        {
            if (Mathf.Abs(build.transform.localEulerAngles.y - 225) < 1)
            {
                return 0;
            }

            if (Mathf.Abs(build.transform.localEulerAngles.y - 315) < 1)
            {
                return 1;
            }

            if (Mathf.Abs(build.transform.localEulerAngles.y - 45) < 1)
            {
                return 3;
            }

            // Every other rotation, such as 135 or 0, lands here, so slot 2 is the fallback for
            // anything not matched above.
            return 2;
        }
    }
}
