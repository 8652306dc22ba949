/*
 * Builds and drives the tablet's building menu. It clones one SimpleCategory per category in the
 * data asset, passes each clone the previous one as its parent, and registers the first clone as
 * the change panel's first selection. RefreshVisibility decides which building buttons show from
 * each category's open state, the show-all toggle, and each button's availability and force-hidden
 * flag, then rebuilds navigation. The expand-all control switches every category to one common
 * state and swaps its icon and label. When a button is clicked, vertical dragging is turned off
 * and the list scrolls so the element lines up with a target rect.
 */
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using Evlemex.OccupyMars.UI.ChangePanel;
using TMPro;
using System.Collections.Generic;
using UltimateSurvival.Building;
using UltimateSurvival.GUISystem;
using System;
using UltimateSurvival;
using UltimateSurvivalMod;

namespace Evlemex.OccupyMars.BuildingsUI
{
    public class BuildingsSection : SerializedMonoBehaviour
    {
        [SerializeField]
        private BuildingsSectionDataCategories buildingsSectionDataCategories = null;
        [SerializeField]
        private SimpleCategory exampleCategory = null;
        [SerializeField]
        private Transform content = null;
        [SerializeField]
        private ScrollRect scrollRect = null;

        /// <summary>
        /// Cached in Start from scrollRect and used as the space for scroll conversions, so
        /// ScrollToTarget relies on Start having run.
        /// </summary>
        private RectTransform mScrollTransform;

        [SerializeField]
        private RectTransform rectScrolingTarget = null;

        [SerializeField]
        private ChangePanel buildingChangePanel = null;
        [SerializeField]
        ScrollRectScroller scrollRectScroller;

        [SerializeField]
        private Toggle visibilityToggle = null;
        /// <summary>
        /// Mirrors visibilityToggle.isOn after RefreshVisibility; when true, unavailable buildings
        /// that are not force-hidden are shown.
        /// </summary>
        [SerializeField]
        private bool isVisibleAll = false;

        public List<SimpleCategory> simplyCategories = new List<SimpleCategory>();

        public bool IsVisibleAll { get => isVisibleAll; }

        [SerializeField] Sprite ExpandAllSprite = null;
        [SerializeField] Sprite CollapseAllSprite = null;
        [Header("Expand All references")]
        [SerializeField] bool areAllTabsExpanded = true;
        [SerializeField] Image ExpandAllImage = null;
        [SerializeField] TextMeshProUGUI ExpandAllText = null;


        private void Clear()
        {
            // Walks backwards so that immediate destruction does not shift the indexes still to
            // visit; the template is kept because it is matched by name.
            for (var index = content.childCount - 1; index >= 0; index--)
            {
                if (content.GetChild(index).name != exampleCategory.name)
                    DestroyImmediate(content.GetChild(index).gameObject);
            }
            simplyCategories.Clear();
        }

        private void Build()
        {
            // Each new category gets the previous one as its parent, forming a chain in list
            // order.
            SimpleCategory currentParent = null;
            for (var i = 0; i < buildingsSectionDataCategories.categories.Count; i++)
            {
                SimpleCategory simply = Instantiate(exampleCategory, content);
                simply.BuildUI(buildingsSectionDataCategories.categories[i], buildingsSectionDataCategories.data, currentParent);
                simply.gameObject.SetActive(true);

                if (i == 0)
                {
                    simply.SetAsPanelFirstSelected(buildingChangePanel);
                }
                currentParent = simply;
                simplyCategories.Add(simply);
            }
        }

        private void Start()
        {
            mScrollTransform = scrollRect.transform as RectTransform;
            RefreshVisibility();
        }

        public void VisibilityToggleRefresh()
        {
            // Forces the Visibility Toggle to change state since 
            // it is obvious you were trying to click a building
            // but it happens that the clicked building was locked
            visibilityToggle.isOn = !visibilityToggle.isOn;
            RefreshVisibility();

            // Moves focus off a locked building button to its category header.
            GameObject selectedObject = MonoSingleton<Touchscreen>.Instance.eventSystem.currentSelectedGameObject;
            RefreshCurrentlySelectedButton(selectedObject);
        }


        public void RefreshVisibility()
        {
            isVisibleAll = visibilityToggle.isOn;
            foreach (SimpleCategory sim in simplyCategories)
            {
                // A closed category hides all of its buttons whatever the toggle says.
                RefreshVisibilityCategory(sim, sim.IsOpen);
                sim.RefreshCategoriesNavigation();
                sim.RefreshButtonsNavigationNew();
            }
        }

        /// <summary>
        /// Checks expand all toggle
        /// </summary>
        public void RefreshExpandAll()
        {
            // True here means no tab is open, so every closed tab is clicked open; otherwise every
            // open tab is clicked closed. With tabs open/closed/closed the value is false, and
            // only the first tab is clicked.
            areAllTabsExpanded = AreAllTabsExpandedCheck();

            foreach (SimpleCategory sim in simplyCategories)
            {
                if (sim.IsOpen != areAllTabsExpanded)
                {
                    sim.SelectionClick();
                }
            }

            GameObject selectedObject = MonoSingleton<Touchscreen>.Instance.eventSystem.currentSelectedGameObject;

            // The focused button may just have been hidden, so focus moves to its category header.
            if (selectedObject != null)
                RefreshCurrentlySelectedButtonExpandAll(selectedObject);

            // Flipped after the tabs change, so the control then offers the opposite action.
            areAllTabsExpanded = !areAllTabsExpanded;
            RefreshExpandAllIconAndText();
        }

        /// <summary>
        /// Checks whether no tab of the Buildings Section is expanded
        /// </summary>
        public bool AreAllTabsExpandedCheck()
        {
            foreach (SimpleCategory sim in simplyCategories)
            {
                if (sim.IsOpen)
                    return false;
            }
            return true;
        }


        public void RefreshExpandAllIconAndText()
        {
            if (areAllTabsExpanded == true)
            {
                ExpandAllImage.sprite = ExpandAllSprite;
                ExpandAllText.text = ExpandAllText.text = Language.Get(KeyTranslation.ExpandAll);
            }
            else
            {
                ExpandAllImage.sprite = CollapseAllSprite;
                ExpandAllText.text = Language.Get(KeyTranslation.CollapseAll);
            }
            // Upper-cases whichever localized label was set in the branch above.
            ExpandAllText.text = ExpandAllText.text.ToUpper();
        }


        public void OnSelectionExpandAllCheck()
        {
            areAllTabsExpanded = AreAllTabsExpandedCheck();

            RefreshExpandAllIconAndText();
        }


        public void RefreshVisibilityCategory(SimpleCategory buildings, bool isOpen)
        {
            // The branches are checked in order. An unavailable button shows only when show-all is
            // on and it is not force-hidden, and hides when show-all is off. Any remaining
            // force-hidden button hides, and all others show; an available but force-hidden button
            // reaches the third branch and hides.
            if (isOpen)
            {
                foreach (BuildingButton children in buildings.Buildings)
                {
                    if (!children.GetIsAvailable() && isVisibleAll && !children.IsForceHidden)
                    {
                        children.gameObject.SetActive(true);
                    }
                    else if (!children.GetIsAvailable() && !isVisibleAll)
                    {
                        children.gameObject.SetActive(false);
                    }
                    else if (children.IsForceHidden)
                    {
                        children.gameObject.SetActive(false);
                    }
                    else
                    {
                        children.gameObject.SetActive(true);
                    }
                }
            }
            else
            {
                foreach (BuildingButton children in buildings.Buildings)
                {
                    children.gameObject.SetActive(false);
                }
            }
        }
        public void RefreshCurrentlySelectedButton(GameObject selectedObject)
        {
            // Only locked buttons move focus; a selected unlocked button keeps it.
            if (selectedObject.GetComponent<BuildingButton>() != null && !selectedObject.GetComponent<BuildingButton>().IsUnlock)
            {
                SetSelectedGroupHeader(selectedObject);
            }
        }
        public void RefreshCurrentlySelectedButtonExpandAll(GameObject selectedObject)
        {
            if (selectedObject.GetComponent<BuildingButton>() != null)
            {
                SetSelectedGroupHeader(selectedObject);
            }
        }
        private void SetSelectedGroupHeader(GameObject selectedObject)
        {
            // Reads the button from the event system's current selection rather than from the
            // argument, then selects child 0 of its grandparent as the group header. Finally it
            // tells the tooltip on the passed object that it was deselected.
            var parentGameObject = MonoSingleton<Touchscreen>.Instance.eventSystem.currentSelectedGameObject.GetComponent<BuildingButton>().gameObject;
            MonoSingleton<Touchscreen>.Instance.eventSystem.SetSelectedGameObject(parentGameObject.transform.parent.parent.GetChild(0).gameObject);
            selectedObject.GetComponent<ToolTipTriggerBuildButton>().OnDeselect(null);
        }

        public void ButtonClick(RectTransform rectTransform)
        {
            // Vertical dragging is turned off before the scripted scroll starts.
            scrollRect.vertical = false;
            ScrollToTarget(rectTransform);
        }

        private void ScrollToTarget(RectTransform target)
        {
            // Both points are expressed in the scroll rect's space, and their difference is how
            // far the content must move for the target to sit where rectScrolingTarget is; a view
            // point at y 100 and a target at y 40 give a scroll point of 60.
            var worldToArea = mScrollTransform.GetWorldPointInWidget(target.GetWidgetWorldPoint());

            var worldToView = mScrollTransform.GetWorldPointInWidget(rectScrolingTarget.GetWidgetWorldPoint());

            var scrollPoint = worldToView - worldToArea;
            scrollRectScroller.ScrollToTarget(scrollPoint);
        }
    }
}
