/*
 * An incubator plant container whose Awake guards against running twice. It subscribes to an
 * upgradable child's completion to raise its grain bonus, and ends specific tutorial quests when
 * its building completes. Its grain bonus per percent of growth is the bonus spread evenly over
 * 30.
 */
using UltimateSurvival;
using UnityEngine;
using UltimateSurvival.Building;
using Evlemex.OccupyMars.BuildingRoomSystem;
using UnityEngine.Events;

namespace Evlemex.OccupyMars.PlantSystem
{
    public class Incubator : BasePlantsContainer
    {

        /// <summary>
        /// Set on the first Awake; later calls return at once, so onUpgrade is not subscribed
        /// twice.
        /// </summary>
        bool initialized = false;

        public override string getTypeName()
        {
            return "incubator";
        }

        public override void Awake()
        {
            if (initialized == true)
            {
                return;
            }
            initialized = true;

            base.Awake();
            if (GetComponentInChildren<UpgradableObject>(true))
                GetComponentInChildren<UpgradableObject>(true).OnUpgradeComplete += onUpgrade;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Only the HQ tutorial handler is removed here.
            buildStepByStep.OnBuildComplete -= TriggerTutorialBuildHQ;
        }

        /// <summary>
        /// Level 0 adds 0.05 and level 1 adds 0.1, 0.15 in total after both; other levels add
        /// nothing.
        /// </summary>
        public void onUpgrade(UpgradableObject upgr)
        {
            if(upgr.actualUpgradeLvl == 0)
            {
                grainBonus += 0.05f;
            }
            else if (upgr.actualUpgradeLvl == 1)
            {
                grainBonus += 0.1f;
            }
        }

        public override float getGrainBonusPerOneProcentGrow(float currGrowStatus)
        {
            // currGrowStatus is not used: a bonus of 0.15 gives 0.005 per percent of growth.
            return grainBonus  / 30.0f ;
        }

        public override void somethingWasDoneWithPalnt()
        {
            plantController.updateIncubatorPanel();
        }

        public void TriggerTutorialBuildHQ()
        {

            // Unsubscribes first, so the quest check runs at most once per subscription.
            buildStepByStep.OnBuildComplete -= TriggerTutorialBuildHQ;
            if (TutorialController.Instance.currID == 23)
            {
                TutorialController.Instance.QuestEnd();
            }
        }

        public void TriggerTutorialBuildGH()
        {
            buildStepByStep.OnBuildComplete -= TriggerTutorialBuildGH;
            if (TutorialController.Instance.currID == 33)
            {
                TutorialController.Instance.QuestEnd();
            }
        }
    }
}
