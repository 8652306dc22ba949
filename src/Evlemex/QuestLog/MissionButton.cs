/*
 * Fills one quest-log row from a mission and forwards its clicks to the quest log. A row counts as
 * completed when both mainIcon and OtherIcon are assigned. Init then picks one of them by whether
 * the controller marks the mission as campaign, and SetTracking does nothing for that row. Other
 * rows show a tracking icon whose alpha signals tracking: 1 for the tracked mission and 0.5
 * otherwise. Init starts tracking for the controller's currently selected mission, and
 * SetTrackingOnButton asks the log to toggle tracking.
 */
using UnityEngine;
using UnityEngine.UI;
using Evlemex.QuestSystem;
using TMPro;
using Evlemex.OccupyMars.QuestSystem;
using UltimateSurvival;
using UltimateSurvivalMod;

namespace Evlemex.QuestLog
{
    public class MissionButton : ButtonBehaviour
    {
        [HideInInspector]
        public Mission mission;
        [HideInInspector]
        public bool isCompleted = false;

        [SerializeField] private Image trackingIcon;
        [SerializeField] private TextMeshProUGUI shortText;

        [SerializeField, Header("Ustawiać tylko dla completed missions")]
        private Sprite mainIcon;
        [SerializeField, Header("Ustawiać tylko dla completed missions")]
        private Sprite OtherIcon;

        /// <summary>
        /// Log passed to Init; SetTracking and SetTrackingOnButton use it, so Init must run before
        /// them.
        /// </summary>
        private QuestLog questLog;

        public void Init(Mission value, QuestLog _questlog)
        {
            questLog = _questlog;

            if (value.consolText != QuestTranslation.Empty)
            {
                shortText.text = Language.Get(value.consolText);
                // Points the label's Translate component at the same key with KeySelected 1 and
                // refreshes it; the label must carry that component.
                Translate translate = shortText.GetComponent<Translate>();
                translate.KeySelected = 1;
                translate.QuestTranslation = value.consolText;
                translate.Refresh();
            }
            else
                shortText.text = "!BK- " + value.name;

            this.mission = value;

            // Both sprites being assigned is what marks a completed-mission row.
            if (mainIcon && OtherIcon)
            {
                isCompleted = true;

                trackingIcon.GetComponent<Image>().sprite = MonoSingleton<QuestController>.Instance.CheckIsCampaign(mission) ? mainIcon : OtherIcon;

            }
            else
            {
                // Active rows: the mission currently selected gets tracking started through the
                // log with an opaque icon, and the others show a half-transparent icon.
                if (MonoSingleton<QuestController>.Instance.currentSelected == mission)
                {
                    questLog.InitTracking(this);
                    ChangeTrackingButtonAlpha(1f);
                }
                else
                {
                    ChangeTrackingButtonAlpha(0.5f);
                }
            }

        }

        public void DescriptionClick()
        {
            // A row that was never initialised has no mission, so its clicks are ignored.
            if (mission == null)
                return;

            QuestTranslation translation;

            if (mainIcon && OtherIcon)
            {
                translation = mission.questLogText;
            }
            else
                translation = mission.questLogText;

            // An empty translation falls back to the mission name with the same marker prefix Init
            // uses for the label.
            if (translation != QuestTranslation.Empty)
                GameControllerSecond.QuestLog.OnClickMission(mission, Language.Get(translation), this);
            else
                GameControllerSecond.QuestLog.OnClickMission(mission, "!BK- " + mission.name, this);
        }

        public void SetTracking(bool value)
        {
            if (mainIcon && OtherIcon)
            {
                return;
            }

            if (value)
            {
                ChangeTrackingButtonAlpha(1f);
            }
            else
            {
                ChangeTrackingButtonAlpha(0.5f);
            }

            // The click sound plays only when the log has one set; the sound manager instance must
            // exist.
            if (questLog.setTracking != null) MonoSingleton<SoundManager>.Instance.interfaceSounds.PlayOneShot(questLog.setTracking);
        }

        #region Animation

        /// <summary>
        /// Copies the icon color, changes only its alpha and writes it back, because Color is a
        /// struct returned by value and its field can't be set through the property.
        /// </summary>
        public void ChangeTrackingButtonAlpha(float alpha)
        {
            Color tempColor = trackingIcon.GetComponent<Image>().color;

            tempColor.a = alpha;

            trackingIcon.GetComponent<Image>().color = tempColor;
        }

        #endregion

        public void SetTrackingOnButton()
        {
            questLog.ChangeTrackingStatus();
        }
    }
}
