/*
 * UI panel that shows the features a technology unlocks in a row of preset slots and takes part in
 * the panel queue for keyboard or gamepad navigation. Start fills the slots from the technology's
 * first feature entry; the main button pushes the panel onto the queue and selects the first slot;
 * cancel returns selection to the technology node.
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
    public class TechTreeFeaturePanel : MonoBehaviour, IUICancelElement, ISelectHandler
    {
        /// <summary>
        /// Technology whose unlockable features this panel displays.
        /// </summary>
        [SerializeField] private TechTreeTechnology currentTechnology;

        /// <summary>
        /// Preset slots, filled left to right; their count caps how many icons can be shown.
        /// </summary>
        [SerializeField] private List<TechTreeFeatureElement> FeaturesToUnlockElements;

        [SerializeField] private ChangePanel changePanelTechTree;

        [SerializeField] private TechTreePanel panelTechTree;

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

        private void Start() => SetFeatures();

        public void MainButtonClick()
        {
            // The panel is queued before the selection moves, so the first slot is selected while
            // this panel is the active queue element.
            GameControllerSecond.MasterChangePanel.AddSelectableQueueElement(this, 1);
            EventSystem.current.SetSelectedGameObject(GetFirstSelected());
        }

        public void SetFeatures()
        {
            // With no feature entries there is nothing to show, so every slot stays hidden.
            if (currentTechnology.FeaturesToUnlock.Count == 0)
            {
                return;
            }

            // If the first entry has more icons than slots, it logs and leaves every slot hidden.
            if (currentTechnology.FeaturesToUnlock[0].icons.Count > FeaturesToUnlockElements.Count)
            {
                Debug.LogError("TechTreeInfoPane :: Technology contains more features to unlock than view is capable showing, fix that");
                return;
            }

            List<global::TechTree.SimpleFeatures> features = currentTechnology.FeaturesToUnlock;

            // Only the first feature entry is used. Each shown slot is activated and linked to its
            // left neighbour in both directions, giving a left-right navigation chain.
            for (int i = 0; i < features[0].icons.Count; i++)
            {
                FeaturesToUnlockElements[i].gameObject.SetActive(true);

                if (i != 0)
                {
                    FeaturesToUnlockElements[i].FeatureButton.SetNavigationLeft(FeaturesToUnlockElements[i - 1].FeatureButton);
                    FeaturesToUnlockElements[i - 1].FeatureButton.SetNavigationRight(FeaturesToUnlockElements[i].FeatureButton);
                }

                FeaturesToUnlockElements[i].FeatureImage.sprite = features[0].icons[i];

                // Names and tooltip sections are set only where their lists reach this index;
                // slots beyond keep whatever they had.
                if (features[0].translationNames.Count > i)
                {
                    FeaturesToUnlockElements[i].FeatureName = Language.Get(features[0].translationNames[i]);
                }
                // An unset section entry is skipped, so the slot's tooltip keeps its previous
                // section.
                if (features[0].knowledgeSections.Count > i && features[0].knowledgeSections[i])
                {
                    FeaturesToUnlockElements[i].ToolTipTriggerTechTreeFeature.SectionToFind = features[0].knowledgeSections[i];
                }
            }
        }

        public bool OnCancel(out bool removeElement)
        {
            // Asks the queue to drop this panel and moves selection back to the technology node.
            removeElement = true;
            EventSystem.current.SetSelectedGameObject(currentTechnology.gameObject);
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

        /// <summary>
        /// Assumes at least one slot exists and that it carries a Button.
        /// </summary>
        public GameObject GetFirstSelected() => FeaturesToUnlockElements[0].GetComponent<Button>().gameObject;

        public void OnSelect(BaseEventData eventData)
        {
            onSelectionMethods(gameObject);
        }

        /// <summary>
        /// Records the object as last selected and scrolls the tree view if the object is off
        /// screen.
        /// </summary>
        public void onSelectionMethods(GameObject gameObject)
        {
            changePanelTechTree.SetLastSelected(gameObject);
            panelTechTree.ScrollToTargetIfIsNotOnScreen(gameObject.GetComponent<RectTransform>());
        }
    }
}
