/*
 * Fills a details panel for one building picked in the build menu. ClickButton stores the
 * building's prefab and shows its localized name. It then reuses or clones one requirement row per
 * required component of the prefab's BuildStepByStep stage, and finally
 * HandleElectricityUsageDisplay adds a day/night power section. ContentSize is reset from the
 * component count and then grown by the power section, so the power step has to run after the rows
 * are counted. ClickBuild later hands the stored prefab to the local player's build selection. On
 * cancel, focus goes back to the last selected item of the master panel.
 */
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.UI.ChangePanel;
using System.Collections.Generic;
using TMPro;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UltimateSurvivalMod;
using System;
using Evlemex.OccupyMars.ElecSubsSystem;


namespace Evlemex.OccupyMars.BuildingsUI
{
    public class BuildingDetailsWindow : MonoBehaviour, IUICancelElement
    {
        [SerializeField]
        TextMeshProUGUI buildingName;
        [SerializeField]
        RectTransform requirementsInfoPanel;
        [SerializeField]
        TextMeshProUGUI descriptionText;
        /// <summary>
        /// Copy of the required components of the last building shown that had a BuildStepByStep.
        /// ChildCount and ContentSize are derived from it, and GetBuildingRequiredComponents
        /// returns this same list, so callers see it change on the next ClickButton.
        /// </summary>
        [SerializeField]
        private List<BuildingRequiredComponents> buildingRequiredComponents = new List<BuildingRequiredComponents>();

        /// <summary>
        /// Template that is cloned under contentRequirements when a building needs more components
        /// than there are existing rows.
        /// </summary>
        [SerializeField]
        BuildingRequirement exampleRequirement;
        [SerializeField]
        Transform contentRequirements;

        BuildingPiece buildableObject;

        bool panelIsShow = false;

        [SerializeField]
        protected Scrollbar scrollVertical;

        /// <summary>
        /// Set by ClickButton from the caller's unlock flag and read by ClickBuild.
        /// </summary>
        bool buttonIsUnlock = false;
        
        public int ChildCount => buildingRequiredComponents.Count;
        /// <summary>
        /// Height estimate for the details content: component count times requirementRowSize, plus
        /// the power gap and power rows added in HandleElectricityUsageDisplay.
        /// </summary>
        public float ContentSize { get; set; }

        [Header("Sizes")]
        [SerializeField]
        float requirementRowSize;
        [SerializeField]
        float powerRowSize;
        [SerializeField]
        float additionalSpaceNeededWithBothPanelsVisible;



        [Header("Power info")]
        [SerializeField]
        RectTransform powerInfoPanel;

        [Serializable]
        struct PowerInfoRow
        {
            public RectTransform Transform;
            public TextMeshProUGUI DayValueTxt;
            public TextMeshProUGUI NightValueTxt;
        }

        [SerializeField]
        PowerInfoRow producedPowerRow;

        [SerializeField]
        PowerInfoRow requiredPowerRow;




        public BuildingPiece BuildableObject 
        {
            get => buildableObject;
        }

        public TextMeshProUGUI BuildingName
        {
            get => buildingName;
        }

        public void ClickButton(SingleBuilding buttonData, bool isUnlock)
        {
            buildingName.text = Language.Get(buttonData.nameTranslationKey);
            buildableObject = buttonData.objectToSpawn;

            // Rows are never destroyed. All existing rows are hidden and the first N are reused;
            // with 5 rows and 3 components, rows 0-2 are reinitialised and rows 3-4 stay hidden.
            int childCount = contentRequirements.childCount;

            for (int i = 0; i < childCount; i++)
                contentRequirements.GetChild(i).gameObject.SetActive(false);

            buttonIsUnlock = isUnlock;

            // Without a BuildStepByStep, every row stays hidden, and the list, ContentSize and
            // power panel keep the values of the previous building.
            if (!buildableObject.GetComponent<BuildStepByStep>())
                return;

            buildingRequiredComponents.Clear();

            buildingRequiredComponents.AddRange(buildableObject.GetComponent<BuildStepByStep>().m_BuildStage.m_RequiredComponents);

            for (int i = 0; i < buildingRequiredComponents.Count; i++)
            {
                // childCount was read before the loop, so any index at or past it needs a clone.
                // Instantiate with a parent appends the clone as the last child, which is index i
                // once the earlier indexes exist.
                if (i >= childCount)
                {
                    Instantiate(exampleRequirement, contentRequirements).Init(buildingRequiredComponents[i]);
                }
                else 
                {
                    contentRequirements.GetChild(i).GetComponent<BuildingRequirement>().Init(buildingRequiredComponents[i]);
                }

                contentRequirements.GetChild(i).gameObject.SetActive(true);
            }

            // Uses the component count rather than the transform's child count, so hidden leftover
            // rows add no height; 4 components with a row size of 40 give 160 before any power
            // rows.
            ContentSize = ChildCount * requirementRowSize;
            HandleElectricityUsageDisplay(buildableObject);
        }

        public void ClickBuild()
        {
            // A tester flag on GameControllerSecond also allows locked buildings; otherwise
            // clicking a locked building does nothing.
            if (buttonIsUnlock || GameControllerSecond.Instance.testerHelperCanBuildLockedBuilding)
            {
                PlayerTouchscreen.Instance.Hide();
                GameController.LocalPlayer.SelectedBuildable.Set(buildableObject);
            }
        }

        private void HandleElectricityUsageDisplay(BuildingPiece buildingPiece)
        {
            // Looks on the root object first, then in its children. With no power info the panel
            // is hidden and ContentSize keeps its rows-only value.
            IPowerInfo powerInfo = buildingPiece.GetComponent<IPowerInfo>() ?? buildingPiece.GetComponentInChildren<IPowerInfo>();
            
            if(powerInfo == null)
            {
                powerInfoPanel.gameObject.SetActive(false);
                return;
            }

            // Only positive rates count, so a building whose four rates are all zero or below gets
            // no power panel.
            bool isAnythingGenerated = powerInfo.ElectricityGeneratedPerHourDay > 0 || powerInfo.ElectricityGeneratedPerHourNight > 0;
            bool isAnythingUsed = powerInfo.ElectricityUsedPerHourDay > 0 || powerInfo.ElectricityUsedPerHourNight > 0;


            if (!isAnythingUsed && !isAnythingGenerated)
            {
                powerInfoPanel.gameObject.SetActive(false);
                return;
            }

            powerInfoPanel.gameObject.SetActive(true);
            // Both rows are hidden first, so a row left on by the previous building does not
            // linger when this one only produces or only uses power.
            requiredPowerRow.Transform.gameObject.SetActive(false);
            producedPowerRow.Transform.gameObject.SetActive(false);
            // The gap is added whenever the panel shows, and each visible row adds powerRowSize;
            // with a gap of 20 and a row size of 30, a building that both produces and uses power
            // adds 80.
            ContentSize += additionalSpaceNeededWithBothPanelsVisible;


            if (isAnythingGenerated)
            {
                producedPowerRow.Transform.gameObject.SetActive(true);
                producedPowerRow.DayValueTxt.text = $"{powerInfo.ElectricityGeneratedPerHourDay}";
                producedPowerRow.NightValueTxt.text = $"{powerInfo.ElectricityGeneratedPerHourNight}";
                ContentSize += powerRowSize;
            }

            if (isAnythingUsed)
            {
                requiredPowerRow.Transform.gameObject.SetActive(true);
                requiredPowerRow.DayValueTxt.text = $"{powerInfo.ElectricityUsedPerHourDay}";
                requiredPowerRow.NightValueTxt.text = $"{powerInfo.ElectricityUsedPerHourNight}";
                ContentSize += powerRowSize;
            }
        }
        public GameObject GetFirstSelected()
        {
            // The focus target comes from the shared master change panel, not from this window.
            return GameControllerSecond.MasterChangePanel.firstSelected;
        }

        public List<BuildingRequiredComponents> GetBuildingRequiredComponents()
        {
            return buildingRequiredComponents;
        }

        public bool OnCancel(out bool removeElement)
        {
            // Tells the caller to drop this window and restores selection to the master panel's
            // last selected item.
            removeElement = true;
            GameControllerSecond.MasterChangePanel.SelectLastSelected();
            return true;
        }

        public void OnCancelForce()
        {
        }

        /// <summary>
        /// Both scroll handlers return false, so this window does not consume scroll input.
        /// </summary>
        public bool OnScrollVertical(float value)
        {
            return false;
        }

        public bool OnScrollHorizontal(float value)
        {
            return false;
        }
    }
}
