/*
 * Sets up a shelf-type plant container whose grain bonus starts to count once a plant reaches 30%
 * growth, and which grows by 0.1 with each completed upgrade. It also refreshes the plant
 * controller's shelf panel when a plant changes and ends certain tutorial steps after the build
 * completes.
 */
using UnityEngine;
using TMPro;
using Mirror;
using Evlemex.OccupyMars.EnergyShieldSystem;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using UltimateSurvival.Rewired.UI.ControlMapper;
using UltimateSurvival;
using Rewired.UI.ControlMapper;
using UnityEngine.Events;
using Pyramid.Attributes.Generic;
using Pyramid.Attributes.TextMeshPro;
using Evlemex.OccupyMars.UI.ChangePanel;

namespace Evlemex.OccupyMars.PlantSystem
{
    public class Shelf : BasePlantsContainer
    {
        public override string getTypeName()
        {
            return "shelf";
        }
        public override void Awake()
        {
            base.Awake();
            // Searches inactive children too, and only subscribes when such an UpgradableObject
            // exists.
            if (GetComponentInChildren<UpgradableObject>(true))
                GetComponentInChildren<UpgradableObject>(true).OnUpgradeComplete += onUpgrade;
        }
        public void onUpgrade(UpgradableObject upgr)
        {
            // Each completed upgrade raises the total bonus by 0.1.
            grainBonus += 0.1f;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            buildStepByStep.OnBuildComplete -= TriggerTutorialHQ;
        }

        /// <summary>
        /// Below 30 growth the rate is 0; from 30 on it is grainBonus spread over 30 points. For
        /// example, a grainBonus of 0.3 gives 0.01 per point.
        /// </summary>
        public override float getGrainBonusPerOneProcentGrow(float currGrowStatus)
        {

            if (currGrowStatus >= 30)
            {
                return grainBonus / 30;
            }
            else
            {
                return 0;
            }
        }

        public override void somethingWasDoneWithPalnt()
        {
            this.plantController.updateShelfPanel();
        }

        /// <summary>
        /// Removes itself so it fires only once, and ends the quest only at tutorial step 24.
        /// OnDestroy also removes it.
        /// </summary>
        public void TriggerTutorialHQ()
        {
            buildStepByStep.OnBuildComplete -= TriggerTutorialHQ;
            if (TutorialController.Instance.currID == 24)
            {
                TutorialController.Instance.QuestEnd();
            }
        }

        /// <summary>
        /// Same once-only pattern as TriggerTutorialHQ, but for tutorial step 35.
        /// </summary>
        public void TriggerTutorialBuildGH()
        {
            buildStepByStep.OnBuildComplete -= TriggerTutorialBuildGH;
            if (TutorialController.Instance.currID == 35)
            {
                TutorialController.Instance.QuestEnd();
            }
        }
    }
}
