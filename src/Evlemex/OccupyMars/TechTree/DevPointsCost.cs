/*
 * Technology cost paid in development points, checked against and spent through the tech tree
 * controller, with no science table needed.
 */
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

namespace Evlemex.OccupyMars.TechTree
{
    [CreateAssetMenu(fileName = "DevPointsCost", menuName = "TechTree/TechnologyCost/DevPointsCost", order = 2)]
    public class DevPointsCost : TechnologyCost 
    {

        [SerializeField] private int devPointsReq;

        public void Init(int devPointsCost)
        {
            devPointsReq = devPointsCost;
            // The asset name is set to the display string, e.g. "Dev points 5" for a cost of 5.
            name = GetString();
        }

        public override bool IsAffordable(TechTreeTechnology technology = null)
        {
            // Affordable when current points meet or exceed the requirement, so 5 available
            // against a cost of 5 passes.
            return GameControllerSecond.TechTreeController.GetCurrentDevPoints() >= devPointsReq;
        }

        public override void SpendForCost(TechTreeTechnology technology = null)
        {
            GameControllerSecond.TechTreeController.SpendCurrentDevPoints(devPointsReq);
        }

        public override string GetString()
        {
            return string.Format("Dev points {0}", devPointsReq);
        }

        public override bool IsTableRequired()
        {
            return false;
        }
    }
}
