/*
 * Moves one shared info panel through the UI hierarchy so it appears directly after a pressed
 * button inside that button's parent, such as a grid of item slots, and parks it under
 * defaultParent when it closes. isOpen tracks whether the panel is shown. previousSelectedButton
 * is remembered by ButtonSelection and prevOpenbutton by ToggleOpenInfoPanel. When
 * ToggleOpenInfoPanel reopens the panel, it first calls DestroyContent to clear the old item slots
 * under ItemSlotsParent before the panel opens at the new button.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UltimateSurvival;
using UltimateSurvival.CraftingSystem;

namespace Evlemex.OccupyMars.UI
{
    public class InfoPanelAttacher : MonoBehaviour
    {
        [SerializeField] private RectTransform infoPanel;
        [SerializeField] private Transform itemSlotsParent;
        [SerializeField] private GridLayoutGroup gridLayoutGroup;
        [SerializeField] Button previousSelectedButton;
        [SerializeField] private Transform defaultParent;
        [SerializeField] private bool isOpen;
        private bool firstOpening;
        /// <summary>
        /// Last button passed to ToggleOpenInfoPanel; while it is still null, the first toggle is
        /// handled like a press on the same button.
        /// </summary>
        Button prevOpenbutton;

        #region Getters and Setters
        public RectTransform InfoPanel
        {
            get
            {
                return infoPanel;
            }
        }
        public Transform ItemSlotsParent
        {
            get { return itemSlotsParent; }
        }
        public GridLayoutGroup GridLayoutGroup
        {
            get => gridLayoutGroup; set => gridLayoutGroup = value;
        }
        public bool IsOpen { get => isOpen; set => isOpen = value; }
        public bool FirstOpening { get => firstOpening; set => firstOpening = value; }
        #endregion

        private void Start()
        {
            isOpen = false;
            infoPanel.gameObject.SetActive(isOpen);
        }

        /// <summary>
        /// Closes the panel at the previously selected button, which also returns it to
        /// defaultParent, before opening it at the new button.
        /// </summary>
        public void ButtonSelection(Button button)
        {
            if (previousSelectedButton != null)
            {
                TurnOffInfo(previousSelectedButton);
            }
            previousSelectedButton = button;
            ButtonSelectionBase(button);
        }
        public void ButtonSelectionBase(Button button)
        {
            TurnOnInfo(button);
            infoPanel.gameObject.SetActive(true);
        }
        /// <summary>
        /// Example: press A with the panel closed, so prev is null and the content is cleared and
        /// the panel opens at A. Press A again, so prev equals A and isOpen is true, and the panel
        /// closes. Press B next, so prev differs and the panel is closed, cleared and reopened at
        /// B.
        /// </summary>
        public void ToggleOpenInfoPanel(Button button)
        {
            if (prevOpenbutton == button || prevOpenbutton == null)//if we are opening the panel from the same button so we close it
            {
                if (isOpen) //if open
                {
                    TurnOffInfo();
                }
                else
                {
                    DestroyContent();
                    TurnOnInfo(button);
                }
            }
            else
            {
                TurnOffInfo();
                DestroyContent();
                TurnOnInfo(button);
            }
            prevOpenbutton = button;
        }
        public void TurnOnInfo(Button button)
        {
            isOpen = true;
            infoPanel.gameObject.SetActive(isOpen);
            AttachInfoPanelToButtonParent(button);
        }
        public void AttachInfoPanelToButton(Button button)
        {
            infoPanel.transform.SetParent(button.transform);
        }
        public void AttachInfoPanelToButtonParent(Button button)
        {
            infoPanel.transform.SetParent(button.transform.parent);
            // Example: if the button is sibling 3, the panel becomes sibling 4, so a layout group
            // places it right after that button.
            ChangeInfoPosInHierarchy(button.transform.GetSiblingIndex() + 1);
        }
        public void ChangeInfoPosInHierarchy(int index)
        {
            infoPanel.transform.SetSiblingIndex(index);
        }
        public void TurnOffInfo(Button button)
        {
            isOpen = false;
            infoPanel.gameObject.SetActive(isOpen);
            infoPanel.transform.SetParent(defaultParent);
        }
        public void TurnOffInfo()
        {
            // This guard matters because the steps below shrink the parent's height, and a second
            // call would subtract the panel height again.
            if (isOpen == false) return;

            isOpen = false;
            // The panel's current parent is the container it was attached to by
            // AttachInfoPanelToButtonParent.
            var rt = infoPanel.transform.parent.gameObject.GetComponent<RectTransform>();

            // Example: a parent 600 units tall with a 200-unit panel is left 400 tall; the width
            // is unchanged.
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y - infoPanel.sizeDelta.y);
            infoPanel.transform.SetParent(rt.transform.parent);
            infoPanel.gameObject.SetActive(isOpen);

            //move back to defaul pos
            TurnOffInfo(previousSelectedButton);
        }
        public void DestroyContent()
        {
            // Every child of ItemSlotsParent is destroyed. Unity's Destroy takes effect at the end
            // of the frame, so the children are still there during the rest of this frame.
            foreach (Transform child in ItemSlotsParent)
            {
                Destroy(child.gameObject);
            }
        }
    }
}
