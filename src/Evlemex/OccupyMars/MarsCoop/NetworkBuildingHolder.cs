/*
 * Mirror networked behaviour that only stores the BuildingHolder passed to Initialize.
 */
using Mirror;
using UltimateSurvival.Building;

namespace Evlemex.OccupyMars.MarsCoop
{
    public class NetworkBuildingHolder : NetworkBehaviour
    {
        private BuildingHolder buildingHolder;

        public void Initialize(BuildingHolder buildingHolder)
        {
            this.buildingHolder = buildingHolder;
        }
    }
}
