/*
 * Declares a panel type that inherits HubBuildingPanel and adds no members of its own.
 */
using Evlemex.OccupyMars.PlantSystem;
using Evlemex.OccupyMars.UI.ChangePanel;

namespace Evlemex.OccupyMars
{
    public class HeadquarterPanel: PlantSystem.HubBuildingPanel
    {
    }
}
