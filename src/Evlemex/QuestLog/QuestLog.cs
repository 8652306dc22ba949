/*
 * Controls the quest log panel: Init takes the campaign and other mission lists from
 * QuestController, and Enable fills three QuestGroupButton groups from them. The main group gets
 * campaign missions that can still end, the other group gets the remaining missions plus special
 * event missions and unfinished tracked events, and the completed group gets ended missions plus
 * finished tracked events. Init must precede Enable, otherwise the mission lists are empty. Only
 * one MissionButton is tracked at a time; ChangeTrackingStatus toggles it, and Disable writes it
 * back to QuestController as the selected mission, or clears the selection when nothing is
 * tracked.
 */
using IntroBase;
using Evlemex.OccupyMars.Core;
using Evlemex.OccupyMars.QuestEventSystem.EventSpawning;
using Evlemex.OccupyMars.QuestSystem;
using Evlemex.OccupyMars.Scripts.MainMenu;
using Evlemex.OccupyMars.TriggerSystem;
using Evlemex.OccupyMars.UI.ChangePanel;
using Evlemex.QuestSystem;
using Rewired.ComponentControls.Effects;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Evlemex.QuestLog
{
    public class QuestLog : MonoBehaviour
    {
        public TabGroupQuestPanel TabGroup
        {
            get
            {
                return tabGroup;
            }
        }

        [Space(10f)]
        public GameObject completedMissionDescriptionPanel;
        public TextMeshProUGUI templateComplededDescription;
        public GameObject templateCompletedDescriptionButton;
        public Transform missionCompledtedDescriptionParent;

        public QuestLogObjectives ObjectivesPanel;

        /// <summary>
        /// Matched against currentSelected by GameObject name in GetSelectedButton and deselected
        /// by colour in ClearSelection.
        /// </summary>
        List<ActiveMissionButton> activeList = new List<ActiveMissionButton>();
        List<ActiveMissionButton> activeDescriptionList = new List<ActiveMissionButton>();
        List<QuestGroupButton> completedList = new List<QuestGroupButton>();
        List<Mission> firstMissionsList = new List<Mission>();
        List<MissionElement> introMissions = new List<MissionElement>();

        IntroMissionController introMissionController;
        List<SpecialAcceptEventMission> specialAcceptEventMissions = new List<SpecialAcceptEventMission>();
        List<SpecialEventMission> specialEventMissions = new List<SpecialEventMission>();
        QuestController questController;
        Mission currentSelected;
        Mission currentCompletedSelected;

        [SerializeField]
        bool isOpen;

        CanvasGroup canvasGroup;

        [SerializeField]
        QuestGroupButton mainQuestGroup;

        [SerializeField]
        QuestGroupButton otherQuestGroup;

        [SerializeField]
        QuestGroupButton completedQuestGroup;

        [SerializeField]
        NotificationGroupButton notificationGroup;

        [SerializeField]
        private List<Mission> campaignMission;
        [SerializeField]
        private List<Mission> othersMission;

        /// <summary>
        /// The single tracked mission button, or null; set by TrackMissionButton or InitTracking
        /// and read by Enable and Disable.
        /// </summary>
        MissionButton currentTracking;

        public AudioClip setTracking;

        [SerializeField]
        private ContentSizeFitter descriptionSizeFitter;

        [SerializeField]
        private ChangePanel changePanel;

        [SerializeField]
        private TabGroupQuestPanel tabGroup;

        /// <summary>
        /// Both lists are refilled by GetTrackeEventsLists from the event spawner's tracked events,
        /// split by their isEnded flag.
        /// </summary>
        [SerializeField]
        private List<Evlemex.OccupyMars.QuestEventSystem.EventSpawning.TrackedEventData> finishedTrackedEvents;

        [SerializeField]
        private List<Evlemex.OccupyMars.QuestEventSystem.EventSpawning.TrackedEventData> trackedEvents;

        /// <summary>
        /// With the objectives panel open the panel's mission is toggled; otherwise the UI element
        /// currently selected by the event system is used.
        /// </summary>
        public void ChangeTrackingStatus()
        {
            if (ObjectivesPanel.IsOpen)
            {
                TrackMissionButton(ObjectivesPanel.ActualMission);
            }
            else
            {
                GameObject go = EventSystem.current.currentSelectedGameObject;
                if (go)
                {
                    MissionButton newTrack = go.GetComponent<MissionButton>();
                    if (newTrack == null)
                    {
                        // Covers a selected child element two levels below the MissionButton, such
                        // as a control inside the button's layout.
                        newTrack = go.transform.parent.parent.GetComponent<MissionButton>();
                    }
                    TrackMissionButton(newTrack);
                }
            }
        }

        /// <summary>
        /// Toggles tracking. Example: tracking A and choosing B untracks A and tracks B, while
        /// choosing A again only untracks it and leaves nothing tracked. Completed, inactive or
        /// null buttons change nothing.
        /// </summary>
        private void TrackMissionButton(MissionButton button)
        {
            if (button == null || button.isCompleted == true || !button.gameObject.activeInHierarchy)
                return;

            if (currentTracking)
            {
                currentTracking.SetTracking(false);

                if (currentTracking == button)
                {
                    currentTracking = null;
                    return;
                }
            }

            button.SetTracking(true);
            currentTracking = button;
        }

        public void Init(QuestController value, IntroMissionController introController)
        {
            introMissionController = introController;
            Init(value);
        }

        /// <summary>
        /// The value is stored for GetSelectedButton, but both mission lists are read from the
        /// QuestController.Instance singleton rather than from the argument.
        /// </summary>
        public void Init(QuestController value)
        {
            questController = value;
            campaignMission = QuestController.Instance.GetCampaignMissionsForQuestLog();
            othersMission = QuestController.Instance.GetOthersForQuestLog();
        }

        /// <summary>
        /// After this, Enable shows empty mission groups until Init fills the lists again.
        /// </summary>
        public void DeInit()
        {
            campaignMission.Clear();
            othersMission.Clear();
        }

        /// <summary>
        /// isOpen is set before the early return, so the log counts as open even when no groups
        /// were rebuilt.
        /// </summary>
        public void Enable()
        {
            Debug.Log("=== QuestLog.Enable()");
            isOpen = true;

            // With no controller or no active missions, every group keeps the entries from its
            // previous build.
            if (QuestController.Instance == null || QuestController.Instance.activeMissions.Count == 0)
                return;

            if (!canvasGroup)
            {
                canvasGroup = GetComponent<CanvasGroup>();
            }

            // A mission is listed only if the controller says it can still end and its console,
            // quest log and end texts are all non-empty.
            mainQuestGroup.Init(campaignMission.FindAll(s => QuestController.Instance.CheckCanSetEnd(s) && s.consolText != QuestTranslation.Empty && s.questLogText != QuestTranslation.Empty && s.endText != QuestTranslation.Empty), this);
            mainQuestGroup.PrepareButtonsNavigation();

            otherQuestGroup.Init(othersMission.FindAll(s => QuestController.Instance.CheckCanSetEnd(s) && s.consolText != QuestTranslation.Empty && s.questLogText != QuestTranslation.Empty && s.endText != QuestTranslation.Empty), this);

            // Both this call and the next one run PrepareButtons on the other group; the second
            // one reuses the pooled buttons, so nothing is created twice.
            InitializeSpecialEventButtons();
            // Must run before Init(trackedEvents) below, because it refills that list and
            // finishedTrackedEvents.
            GetTrackeEventsLists();
            otherQuestGroup.Init(specialEventMissions, specialAcceptEventMissions);
            otherQuestGroup.Init(trackedEvents);
            // Runs after every Init on this group so buttons created in any of them are placed in
            // sibling and navigation order.
            otherQuestGroup.SetButtonsOrder();
            otherQuestGroup.PrepareButtonsNavigation();

            // Ended missions need only the three non-empty texts, not CheckCanSetEnd; campaign
            // missions come before other missions in the list.
            List<Mission> tempMissionList = new List<Mission>(campaignMission.FindAll(s => s.MissionIsEnded && s.consolText != QuestTranslation.Empty && s.questLogText != QuestTranslation.Empty && s.endText != QuestTranslation.Empty));
            tempMissionList.AddRange(othersMission.FindAll(s => s.MissionIsEnded && s.consolText != QuestTranslation.Empty && s.questLogText != QuestTranslation.Empty && s.endText != QuestTranslation.Empty));

            // Must precede the mission Init so that call only stores the missions;
            // Init(finishedTrackedEvents) then builds the tracked events and ended missions in one
            // PrepareButtons pass.
            completedQuestGroup.SetCompletedMissionsGroup();
            completedQuestGroup.Init(tempMissionList, this);
            completedQuestGroup.Init(finishedTrackedEvents);

            notificationGroup.Init();
            completedQuestGroup.SetButtonsOrder();
            completedQuestGroup.PrepareButtonsNavigation();

            // A fully transparent panel skips focusing the tracked mission and opening the first
            // tab.
            if (canvasGroup.alpha == 0)
                return;

            // Opening the tracked mission's description and marking it as the last selected object
            // keeps it as the remembered selection on the change panel.
            if (currentTracking)
            {
                currentTracking.DescriptionClick();
                changePanel.DisableNextSelection = true;
                changePanel.SetLastSelected(currentTracking.gameObject);
            }

            OpenFirstMainMission();
        }

        public void InitializeSpecialEventButtons()
        {
            otherQuestGroup.Init(specialEventMissions, specialAcceptEventMissions);
        }

        /// <summary>
        /// Passes the spawner's full tracked list without splitting, so ended events are shown in
        /// the other group as well.
        /// </summary>
        public void InitializeTrackedEventButtons()
        {
            otherQuestGroup.Init(GameControllerSecond.Instance.EventSpawnerManager.TrackedEvents);
        }

        public void GetTrackeEventsLists()
        {
            List<TrackedEventData> temprarlyList = GameControllerSecond.Instance.EventSpawnerManager.TrackedEvents;
            trackedEvents.Clear();
            // TrimExcess after Clear releases the old capacity; both lists are rebuilt from
            // scratch on every call.
            trackedEvents.TrimExcess();
            finishedTrackedEvents.Clear();
            finishedTrackedEvents.TrimExcess();
            foreach (TrackedEventData eventData in temprarlyList)
            {
                if (eventData.isEnded)
                {
                    finishedTrackedEvents.Add(eventData);
                }
                else
                {
                    trackedEvents.Add(eventData);
                }
            }
        }

        [ContextMenu("TEST")]
        public void OpenFirstMainMission()
        {
            // Selects tab 0, then invokes the click of its first active object's Button so that
            // entry opens as if clicked.
            tabGroup.OnTabSelectedByIndex(0);
            tabGroup.QuestInfoController.FirstOpening = true;
            if (tabGroup && tabGroup.GetFirstActiveObject(0) && tabGroup.GetFirstActiveObject(0).GetComponent<Button>())
            {
                tabGroup.GetFirstActiveObject(0).GetComponent<Button>().onClick.Invoke();
            }
        }

        /// <summary>
        /// Leaving the log commits tracking: the tracked mission becomes the controller's selected
        /// one, set only if it differs.
        /// </summary>
        public void Disable()
        {
            isOpen = false;

            if (QuestController.Instance)
            {
                if (currentTracking != null)
                {
                    if (QuestController.Instance.currentSelected != currentTracking.mission)
                    {
                        QuestController.Instance.SetSelectedMission(currentTracking.mission);
                    }
                }
                else
                {
                    // Without tracking the selection is cleared, except in games whose additional
                    // modes include DestroyedBaseQuest, where the current selection is kept.
                    if (!DataManager.Instance.GetModeAdditional().Contains(GameModeAdditional.DestroyedBaseQuest))
                        QuestController.Instance.SetSelectedMission((Mission)null);
                }
            }
        }

        public void InitTracking(MissionButton value)
        {
            currentTracking = value;
        }

        /// <summary>
        /// Clearing first ensures only the new button shows as selected; the intro controller, if
        /// present, is told a mission is selected.
        /// </summary>
        public void ChangeSelectedMission(ActiveMissionButton newMission)
        {
            ClearSelection();
            newMission.SetSelect(true);
            currentSelected = newMission.mission;

            if (introMissionController)
            {
                introMissionController.SetSelectedMission(true);
            }
        }

        public void ClearSelection()
        {
            currentSelected = null;

            if (introMissionController)
            {
                introMissionController.SetSelectedMission(false);
            }

            for (int i = 0; i < activeList.Count; i++)
            {
                // Selection is read from the button graphic's colour: only buttons currently
                // showing their selected colour are reset.
                if (activeList[i].selectionButton.targetGraphic.color == activeList[i].selected)
                    activeList[i].SetSelect(false);
            }

            for (int i = 0; i < activeDescriptionList.Count; i++)
            {
                if (activeDescriptionList[i].selectionButton.targetGraphic.color == activeDescriptionList[i].selected)
                    activeDescriptionList[i].SetSelect(false);
            }
        }

        /// <summary>
        /// Buttons are found by GameObject name equal to the selected mission's name; missions
        /// required by another mission are searched in activeDescriptionList instead of activeList.
        /// Returns null when nothing matches.
        /// </summary>
        ActiveMissionButton GetSelectedButton()
        {
            if (!questController)
            {
                for (int i = 0; i < activeList.Count; i++)
                {
                    if (activeList[i].name == currentSelected.name)
                    {
                        return activeList[i];
                    }
                }
            }

            if (!questController.currentSelected.isRequiredInAnotherMission)
            {
                for (int i = 0; i < activeList.Count; i++)
                {
                    if (activeList[i].name == currentSelected.name)
                    {
                        return activeList[i];
                    }
                }
            }
            else
            {
                for (int i = 0; i < activeDescriptionList.Count; i++)
                {
                    if (activeDescriptionList[i].name == currentSelected.name)
                    {
                        return activeDescriptionList[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Covers the main and other groups only; completed mission buttons are left out.
        /// </summary>
        public List<MissionButton> GetAllMissionButtons()
        {
            List<MissionButton> returnList = new List<MissionButton>(mainQuestGroup.GetMissionButtons());
            returnList.AddRange(otherQuestGroup.GetMissionButtons());
            return returnList;
        }

        /// <summary>
        /// Destroys the GameObjects of all mission buttons in the three groups, skipping entries
        /// Unity already reports as destroyed; tracked-event and special-event views are kept.
        /// </summary>
        public void ClearAllMissionButtons()
        {
            List<MissionButton> mainMissionsButtonsList = mainQuestGroup.GetMissionButtons();
            List<MissionButton> otherMissionsButtonsList = otherQuestGroup.GetMissionButtons();
            List<MissionButton> completedMissionsButtonsList = completedQuestGroup.GetMissionButtons();

            for (int i = 0; i < otherMissionsButtonsList.Count; i++)
            {
                if (otherMissionsButtonsList[i] != null)
                {
                    Destroy(otherMissionsButtonsList[i].gameObject);
                }
            }
            for (int i = 0; i < mainMissionsButtonsList.Count; i++)
            {
                if (mainMissionsButtonsList[i] != null)
                {
                    Destroy(mainMissionsButtonsList[i].gameObject);
                }
            }
            for (int i = 0; i < completedMissionsButtonsList.Count; i++)
            {
                if (completedMissionsButtonsList[i] != null)
                {
                    Destroy(completedMissionsButtonsList[i].gameObject);
                }
            }

            // Clearing the groups' live pools makes their next PrepareButtons instantiate new
            // buttons instead of reusing destroyed ones.
            mainQuestGroup.GetMissionButtons().Clear();
            otherQuestGroup.GetMissionButtons().Clear();
            completedQuestGroup.GetMissionButtons().Clear();
        }

        /// <summary>
        /// These lists are pushed to the other group only by InitializeSpecialEventButtons or
        /// Enable, so changes show up on the next refresh.
        /// </summary>
        public void AddSpecialEventMission(SpecialAcceptEventMission specialEventMission)
        {
            specialAcceptEventMissions.Add(specialEventMission);
        }
        public void RemoveSpecialEventMission(SpecialAcceptEventMission specialEventMission)
        {
            specialAcceptEventMissions.Remove(specialEventMission);
        }
        public void AddSpecialEventMission(SpecialEventMission specialEventMission)
        {
            specialEventMissions.Add(specialEventMission);
        }
        public void RemoveSpecialEventMission(SpecialEventMission specialEventMission)
        {
            specialEventMissions.Remove(specialEventMission);
        }

        public void OnClickMission(Mission clikcedMission, string text, MissionButton missionButton)
        {
            ObjectivesPanel.RefreshObjectives(clikcedMission, text, missionButton);
        }
        /// <summary>
        /// Switching the fitter off for one frame and back on makes the layout recompute its size;
        /// it has to be run with StartCoroutine.
        /// </summary>
        IEnumerator RefreshSizeFitter(ContentSizeFitter contentToRefresh)
        {
            contentToRefresh.enabled = false;
            yield return null;
            contentToRefresh.enabled = true;
        }
    }
}
