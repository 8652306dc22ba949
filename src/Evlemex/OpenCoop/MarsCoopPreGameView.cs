/*
 * Unity view for the pre-game screen that exposes setters the controller calls for address,
 * friends panel, start button and seed field. It also cleans the seed text: digits only while
 * typing, and a non-negative integer or empty text when editing ends.
 */
using System.Linq;
using Evlemex.OccupyMars.MarsCoop;
using Evlemex.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OpenCoop
{
    public class MarsCoopPreGameView : View, MarsCoopIPreGameView, IPreGameView
    {
        [SerializeField]
        private TMP_Text ipAddress;
        [SerializeField]
        private Transform friendsPanel;
        [SerializeField]
        private Button startButton;
        [SerializeField]
        private TMP_InputField inputNumberSeed;

        public void SetLobbyAddress(string networkAddress)
        {
            this.ipAddress.text = networkAddress;
        }

        public void HideFriendsPanel()
        {
            this.friendsPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Clears the shown address before the base view hides.
        /// </summary>
        public override void Hide()
        {
            this.ipAddress.text = string.Empty;
            base.Hide();
        }

        public void SetStartButton(bool value)
        {
            this.startButton.gameObject.SetActive(value);
        }

        public void SetStartButtonInteractable(bool allPlayersReady)
        {
            this.startButton.interactable = allPlayersReady;
        }

        public void SetInputFieldReadOnly(bool readOnly)
        {
            this.inputNumberSeed.readOnly = readOnly;
        }

        /// <summary>
        /// "-42" becomes "42" and "abc" becomes "". The cleaned text is also returned.
        /// </summary>
        public string OnInputNumberSeedEdited()
        {
            if (!inputNumberSeed.text.Equals(""))
            {
                int seed;
                if (int.TryParse(inputNumberSeed.text, out seed))
                {
                    inputNumberSeed.text = Mathf.Abs(seed).ToString();
                }
                else
                {
                    inputNumberSeed.text = "";
                }
            }

            return inputNumberSeed.text;
        }

        /// <summary>
        /// One non-digit character clears the whole field.
        /// </summary>
        public void CheckIfInputNumberIsvalid()
        {
            if (!inputNumberSeed.text.All(char.IsDigit))
            {
                inputNumberSeed.text = "";
            }
        }

        public void SetSeedInputText(string value)
        {
            inputNumberSeed.text = value;
        }
    }
}
