/*
 * Shows one mission row in the quest log. Init fills the label from the mission's translated
 * console text, or from a marked fallback built from the mission name. It then sets the selection
 * button's sprite, tint and interactivity from the quest controller's target lookup. For
 * description rows of missions that another mission requires, it also uses whether the mission has
 * ended. SelectionClick toggles the button between the selected tint and white and tells the quest
 * log to change or clear the selected mission, while SetSelect lets the log set that tint
 * directly.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Evlemex.QuestSystem;
using TMPro;
using Evlemex.OccupyMars.QuestSystem;
using UltimateSurvival;
using DG.Tweening;

namespace Evlemex.QuestLog
{
    public class ActiveMissionButton : ButtonBehaviour
    {
        /// <summary>
        /// Tint the selection button carries while its mission is selected; SelectionClick reads it
        /// back to decide whether a click selects or clears.
        /// </summary>
        public Color selected;
        /// <summary>
        /// Dimming tint for the button and label of an ended mission, and for the button when no
        /// target is available.
        /// </summary>
        public Color inActive;
        public Color Active;

        public TextMeshProUGUI shortText;
        [HideInInspector]
        public Mission mission;
        public Button descriptionButton;
        public Sprite imgEnded;

        [Space(10)]
        public Button selectionButton;

        public Sprite canSelectIMG;
        public Sprite noSelectIMG;

        private bool isCampaignMission;

        public void Init(Mission value, bool isDescription)
        {
            name = value.name;

            if (value.consolText != QuestTranslation.Empty)
                shortText.text = Language.Get(value.consolText);
            else
                shortText.text = "!BK- " + value.name;

            // Disables the button only when a controller exists and its first target value for
            // this mission is false; otherwise a button left disabled by an earlier Init is
            // re-enabled, and an interactable one is left as it is.
            if (MonoSingleton<QuestController>.Instance && !MonoSingleton<QuestController>.Instance.GetTarget(value).First())
            {
                selectionButton.GetComponent<Image>().sprite = noSelectIMG;
                selectionButton.interactable = false;
            }
            else if (!selectionButton.interactable)
            {
                selectionButton.GetComponent<Image>().sprite = canSelectIMG;
                selectionButton.interactable = true;
            }

            // Description rows for missions another mission depends on override the sprite and
            // interactivity set above and also set both tints.
            if (value.isRequiredInAnotherMission && isDescription)
            {
                if (value.MissionIsEnded)
                {
                    selectionButton.GetComponent<Image>().sprite = imgEnded;
                    selectionButton.targetGraphic.color = inActive;
                    shortText.color = inActive;
                    selectionButton.interactable = false;
                }
                else
                {
                    // This path reads the controller without the null check used above, so a
                    // controller instance must exist here.
                    bool isInteractable = MonoSingleton<QuestController>.Instance.GetTarget(value).First();

                    Sprite avaliableSickon = isInteractable ? canSelectIMG : noSelectIMG;
                    Color avaliableColor = isInteractable ? Color.white : inActive;

                    selectionButton.GetComponent<Image>().sprite = avaliableSickon;
                    selectionButton.targetGraphic.color = avaliableColor;
                    shortText.color = Color.white;
                    selectionButton.interactable = isInteractable;
                }

            }

            this.mission = value;
        }

        public void SelectionClick()
        {
            // Uses exact Color equality, so any other tint, including inActive, counts as
            // unselected and the click selects.
            if (selectionButton.targetGraphic.color == selected)
            {
                selectionButton.targetGraphic.color = Color.white;
                UltimateSurvivalMod.GameControllerSecond.QuestLog.ClearSelection();
            }
            else
            {
                selectionButton.targetGraphic.color = selected;

                UltimateSurvivalMod.GameControllerSecond.QuestLog.ChangeSelectedMission(this);
            }

        }

        public void SetSelect(bool isSelected)
        {
            if (isSelected)
                selectionButton.targetGraphic.color = selected;
            else
                selectionButton.targetGraphic.color = Color.white;
        }

    }
}
