/*
 * UI panel listing what a technology needs before it can be unlocked: first its recipes with
 * progress, then required technologies from other categories or flagged to be shown. Start fills
 * the slots and then sizes and positions the panel from how many bgList objects are active. Slots
 * are linked left to right for navigation, and the panel joins the same panel queue as the feature
 * panel.
 */
using Evlemex.OccupyMars.UI.ChangePanel;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.TechTree
{
    public class TechTreeRequirementPanel : MonoBehaviour, IUICancelElement, ISelectHandler
    {
        [SerializeField] private TechTreeTechnology currentTechnology;

        /// <summary>
        /// Slot elements, filled in order: recipe slots first, then required-technology slots.
        /// </summary>
        [SerializeField] private List<TechTreeRequirementElement> requirementsList;

        /// <summary>
        /// Background objects whose active count sets the panel's width and position.
        /// </summary>
        [SerializeField] private List<GameObject> bgList;
        [SerializeField] private RectTransform reqPanel;
        [SerializeField] private float requirementPanelPosOffside;
        [SerializeField] private float requirementPanelStartingPos;

        [SerializeField] private UILineController lineController;

        private ChangePanel changePanelTechTree;
        private TechTreePanel panelTechTree;

        public List<TechTreeRequirementElement> RequirementsList { get { return requirementsList; } }

        public ChangePanel ChangePanelTechTree
        {
            get => changePanelTechTree;
            set => changePanelTechTree = value;
        }

        public TechTreePanel PanelTechTree
        {
            get => panelTechTree;
            set => panelTechTree = value;
        }

        [ContextMenu("TESt")]
        public void Test()
        {
            // Appends every child slot, inactive ones included, without clearing; running it twice
            // lists each slot twice.
            requirementsList.AddRange(GetComponentsInChildren<TechTreeRequirementElement>(true));
        }

        private void Start() => PrepareRequirements();

        [ContextMenu("Prepare Requirements")]
        public void PrepareRequirements()
        {
            // Positioning runs after filling, because it measures the panel from the active bgList
            // objects.
            SetRequirements();
            repositionReqPanel();
        }

        public void SetRequirements()
        {
            // This check counts recipes only; required technologies are checked slot by slot
            // further down.
            if (currentTechnology.AllReceipes.Count > requirementsList.Count)
            {
                Debug.LogError("TechTreeInfoPane :: Technology contains more than 4 receipes. Modify panel to let it use more receipes");
                return;
            }

            List<TreeBaseReceipe> receipes = currentTechnology.AllReceipes;
            int requirementsIndex = 0;

            for (int i = 0; i < receipes.Count; i++)
            {
                string requirementName = receipes[i].GetFullDescription();
                // The shown progress is clamped to 0 through the requirement, so 7 done of 5
                // needed reads "5/5".
                string requirementText = string.Format("{0}/{1}", Mathf.Clamp(receipes[i].GetCurrentTaskValue(), 0, receipes[i].taskRequirement), receipes[i].taskRequirement);
                // Fill is the clamped progress divided by the requirement.
                float requirementImageFillValue = (Mathf.Clamp(receipes[i].GetCurrentTaskValue(), 0, (receipes[i].taskRequirement))) / receipes[i].taskRequirement;
                Sprite requirementImage = receipes[i].receipeImage;

                requirementsList[requirementsIndex].Init(requirementName, requirementText, requirementImageFillValue, requirementImage);
                // Each slot after the first is linked with the previous one, left and right.
                if (requirementsIndex != 0)
                {
                    requirementsList[requirementsIndex].ReqButton.SetNavigationLeft(requirementsList[requirementsIndex-1].ReqButton);
                    requirementsList[requirementsIndex - 1].ReqButton.SetNavigationRight(requirementsList[requirementsIndex].ReqButton);
                }
                requirementsIndex++;
            }

            for (int i = 0; i < currentTechnology.TechnologiesRequired.Count; i++)
            {
                // A required technology takes a slot only if it belongs to another category than
                // this technology, or is flagged ForceShowOnInfoPanel; same-category requirements
                // are skipped.
                if (currentTechnology.GetCategory() != currentTechnology.TechnologiesRequired[i].TechnologiesRequiredToUnlock.GetCategory() || currentTechnology.TechnologiesRequired[i].ForceShowOnInfoPanel)
                {
                    // At the first overflow the loop stops and any remaining required technologies
                    // go unshown.
                    if (requirementsIndex >= requirementsList.Count)
                    {
                        Debug.LogError("TechTreeInfoPane :: Technology requirements exceed available requirement slots. Modify panel to let it use more requirements");
                        break;
                    }
                    requirementsList[requirementsIndex].gameObject.SetActive(true);

                    string requirementName = "";
                    // The label prefix tells whether the required technology is already unlocked
                    // or still blocked.
                    if (currentTechnology.TechnologiesRequired[i].TechnologiesRequiredToUnlock.techState == TechTreeEnums.TechnologyState.Unlocked)
                    {
                        requirementName = Language.Get(KeyTranslation.BlueprintTechtreeUnlockedView) + ": " + currentTechnology.TechnologiesRequired[i].TechnologiesRequiredToUnlock.TechnologyName;
                    }
                    else
                    {
                        requirementName = Language.Get(KeyTranslation.BlueprintTechtreeBlockView) + ": " + currentTechnology.TechnologiesRequired[i].TechnologiesRequiredToUnlock.TechnologyName;
                    }
                    // A required technology counts as one task, shown as "1/1" with full fill when
                    // unlocked and "0/1" with empty fill otherwise.
                    string requirementText = string.Format("{0}/{1}", (currentTechnology.TechnologiesRequired[i].TechnologiesRequiredToUnlock.techState == TechTreeEnums.TechnologyState.Unlocked) ? 1 : 0, 1);
                    float requirementImageFillValue = (currentTechnology.TechnologiesRequired[i].TechnologiesRequiredToUnlock.techState == TechTreeEnums.TechnologyState.Unlocked) ? 1 : 0;
                    requirementsList[requirementsIndex].Init(requirementName, requirementText, requirementImageFillValue, currentTechnology.TechnologiesRequired[i].TechnologiesRequiredToUnlock.itemImage.sprite);
                    if (requirementsIndex != 0)
                    {
                        requirementsList[requirementsIndex].ReqButton.SetNavigationLeft(requirementsList[requirementsIndex - 1].ReqButton);
                        requirementsList[requirementsIndex - 1].ReqButton.SetNavigationRight(requirementsList[requirementsIndex].ReqButton);

                    }
                    requirementsIndex++;
                }
            }

            // With no recipes and no required technologies, the node's line controller is told the
            // technology has no requirements.
            if (currentTechnology.TechnologiesRequired.Count == 0 && receipes.Count == 0)
            {
                currentTechnology.LineController.TechnologyUnlockedNoReq();
            }
        }


        [ContextMenu("Reposition requirements")]
        public void repositionReqPanel()
        {
            int activeBg = 0;
            foreach (GameObject obj in bgList)
            {
                if (obj.activeSelf)
                {
                    activeBg++;
                }
            }
            // Each active background shifts the panel left by the offset and adds 24.5 to its
            // width. With start 100, offset 10 and 3 active, x is 70 and width is 73.5.
            reqPanel.transform.localPosition = new Vector2(requirementPanelStartingPos - (activeBg * requirementPanelPosOffside), 0);
            reqPanel.sizeDelta = new Vector2(24.5f * activeBg, 24.5f);
            reqPanel.anchorMin = new Vector2(1, 0);
            reqPanel.anchorMax = new Vector2(0, 1);
            // The requirement border is drawn for the same count and slot size.
            lineController.SetReqBorder(activeBg, 24.5f);
        }

        public bool OnCancel(out bool removeElement)
        {
            // Unlike the feature panel, cancel puts selection back on this panel itself.
            removeElement = true;
            EventSystem.current.SetSelectedGameObject(gameObject);
            return true;
        }

        public void OnCancelForce()
        {
        }

        public bool OnScrollVertical(float value)
        {
            return false;
        }

        public bool OnScrollHorizontal(float value)
        {
            return false;
        }

        public GameObject GetFirstSelected()
        {
            // Assumes the first slot exists and carries a Button.
            return requirementsList[0].GetComponent<Button>().gameObject;
        }

        public void MainButtonClick()
        {
            GameControllerSecond.MasterChangePanel.AddSelectableQueueElement(this, 1);
            EventSystem.current.SetSelectedGameObject(GetFirstSelected());
        }

        public void OnSelect(BaseEventData eventData)
        {
            onSelectionMethods(gameObject);
        }

        public void onSelectionMethods(GameObject gameObject)
        {
            changePanelTechTree.SetLastSelected(gameObject);
            panelTechTree.ScrollToTargetIfIsNotOnScreen(gameObject.GetComponent<RectTransform>());
        }
    }
}
