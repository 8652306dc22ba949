/*
 * Item display plus an amount input field that keeps its value in 1 to 999, reset to 1 each time
 * the panel is enabled. As an IUICancelElement it sits at level 3 of MasterChangePanel's queue,
 * with focus on actionButton. Cancelling it removes that level and returns focus to the first item
 * button.
 */
using Evlemex.OccupyMars.UI.ChangePanel;
using TMPro;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TaskPanel
{
    public class ItemAmountUIReferences : ItemUIReferences, IUICancelElement
    {
        [SerializeField]
        private Button actionButton = default;
        [SerializeField]
        private TMP_InputField inputField = default;
        /// <summary>
        /// Kept within 1..999 by OnEnable and UpdateInputFieldValue.
        /// </summary>
        private int inputFieldValue = 0;
        [SerializeField]
        private CategoryItemsController categoryItemsController = default;

        public Button ActionButton
        {
            get
            {
                return actionButton;
            }
            set
            {
                actionButton = value;
            }
        }
        public int InputFieldValue
        {
            get
            {
                return inputFieldValue;
            }
        }
        /// <summary>
        /// Clamps and writes back: "0" or "-5" become 1, "1500" becomes 999, and "42" stays 42.
        /// Text that is not a whole number, or too large for an int, fails TryParse and leaves both
        /// the value and the text unchanged.
        /// </summary>
        public void UpdateInputFieldValue()
        {
            if (int.TryParse(inputField.text, out int input))
            {
                int inp = int.Parse(inputField.text);
                if (inp <= 0)
                {
                    inputFieldValue = 1;
                }
                else if(inp > 999)
                {
                    inputFieldValue = 999;
                }
                else
                {
                    inputFieldValue = inp;
                }
                inputField.text = inputFieldValue.ToString();
            }
        }
        private void OnEnable()
        {
            // Every activation starts the amount at 1 and shows it in the field.
            inputFieldValue = 1;
            inputField.text = inputFieldValue.ToString();
        }
        public void TurnOffItemAmountPanel()
        {
            // Removes level 3 and sends focus back to the items panel's first button before
            // deactivating.
            GameControllerSecond.MasterChangePanel.RemoveFromSelectableQueue(3);
            EventSystem.current.SetSelectedGameObject(categoryItemsController.GetFirstSelected());
            gameObject.SetActive(false);
        }

        public void MainButtonClick()
        {
            GameControllerSecond.MasterChangePanel.AddSelectableQueueElementIfNoExist(this, 3);
            EventSystem.current.SetSelectedGameObject(GetFirstSelected());
        }

        public bool OnCancel(out bool removeElement)
        {
            removeElement = false;
            TurnOffItemAmountPanel();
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
        /// Focus lands on the action button, not on the input field.
        /// </summary>
        public GameObject GetFirstSelected()
        {
            return actionButton.gameObject;
        }
    }
}
