/*
 * A building piece that does no setup on Start and instead sets itself up only when AssignID is
 * called; its ID step takes an ID from the SaveIDManager and then creates IDs for dependables, and
 * only when GameControllerSecond exists.
 */
using Sirenix.OdinInspector;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;

namespace Evlemex.OccupyMars.QuestEventSystem
{
    public class BuildingPieceSelfExisted : BuildingPiece
    {
        /// <summary>
        /// The empty override replaces the inherited Start without calling it, so nothing is set up
        /// until AssignID runs.
        /// </summary>
        public override void Start() { }               // To override the Start method from BuildingPiece

		public void AssignID()
        {
            Init();
            DoAfterBuild();
        }

        protected override void InitID()
        {
            if (GameControllerSecond.Instance)
            {
                GameControllerSecond.Instance.SaveIDManager.GetID(this);
                CreateIDsForDependables();
            }
        }
    }
}
