/*
 * Builds and refreshes one group of quest log entries under a shared parent transform, using four
 * kinds of entries: tracked world events, special accept-event missions, special event missions
 * and ordinary missions. Each Init overload stores a copy of its data list, hides every pooled
 * button of that kind and then calls PrepareButtons. PrepareButtons walks all four data lists,
 * reusing pooled buttons and instantiating from the templates only when a pool runs short. New
 * buttons are pushed to the front of questsButtons, which SetButtonsOrder and
 * PrepareButtonsNavigation then turn into sibling order and up/down controller navigation, so
 * those two should run after the Init calls.
 */
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;
using Evlemex.OccupyMars.Core;
using System.Linq;
using Evlemex.OccupyMars.QuestSystem;
using Evlemex.OccupyMars.UI;
using TMPro;
using Evlemex.QuestSystem;
using Evlemex.OccupyMars.QuestEventSystem.EventSpawning;
using Evlemex.OccupyMars.QuestEventSystem;
using UltimateSurvivalMod;

namespace Evlemex.QuestLog
{
    public class QuestGroupButton : ButtonBehaviour
    {
        /// <summary>
        /// Newest instantiated button first, since each creator inserts at index 0; reused buttons
        /// are not added again, and entries assigned in the inspector stay after the created ones.
        /// </summary>
        [SerializeField]
        private List<Button> questsButtons = new List<Button>();

        /// <summary>
        /// Views are keyed by the terrain object resolved from an event's ID, not by list position,
        /// so a reused view follows its event even when the data list order changes.
        /// </summary>
        public Dictionary<TerrainSpawnedObjectNotMono, TrackedEventView> TrackedEventViews { get; private set; } = new Dictionary<TerrainSpawnedObjectNotMono, TrackedEventView>();

        private List<Mission> missions = new List<Mission>();
        /// <summary>
        /// Index i holds the button for the i-th mission that is not
        /// QuestController.Instance.noneSelect; buttons past the current count stay hidden after
        /// Init.
        /// </summary>
        private List<MissionButton> singleButtonsList = new List<MissionButton>();
        /// <summary>
        /// Each of these pools is matched by index to the data list below it of the same kind:
        /// entry i of the data reuses button i.
        /// </summary>
        private List<SpecialEventAcceptMissionView> specialEventAcceptMissionButtons = new List<SpecialEventAcceptMissionView>();
        private List<Evlemex.OccupyMars.Core.SpecialEventMissionView> specialEventMissionButtons = new List<Evlemex.OccupyMars.Core.SpecialEventMissionView>();
        private List<SpecialAcceptEventMission> specialAcceptEventMissions = new List<SpecialAcceptEventMission>();
        private List<SpecialEventMission> specialEventMissions = new List<SpecialEventMission>();
        private List<TrackedEventData> trackedEvents = new List<TrackedEventData>();

        public TextMeshProUGUI shortText;
        public GameObject singleCompleteMisionTemplate;
        public GameObject noMoreMissionsLabel;
        public SpecialEventAcceptMissionView specialEventAcceptMissionTemplate;
        public SpecialEventMissionView specialEventMissionTemplate;
        public TrackedEventView trackedEventTemplate;

        /// <summary>
        /// When true, Init(List&lt;Mission&gt;) only stores the missions and hides their buttons;
        /// they are rebuilt by the next Init overload or SelectionClick that runs PrepareButtons.
        /// </summary>
        bool isCompletedGroup = false;
        QuestLog questLog;

        [SerializeField]
        private KeyTranslation translationGroupKey;

        [SerializeField]
        private QuestGroupButton nextGroup;

        [SerializeField]
        private Transform questGroupParent;

        /// <summary>
        /// Keeps the mission template out of the visible list, because instantiated copies come
        /// from it and are switched on one by one.
        /// </summary>
        void Awake()
        {
            singleCompleteMisionTemplate.SetActive(false);
        }

        /// <summary>
        /// The list is copied, so later changes to the caller's list do not reach this group until
        /// Init runs again.
        /// </summary>
        public void Init(List<Mission> value, QuestLog _questLog)
        {
            Debug.Log("=== QuestGroupButton.Init()");
            missions.Clear();
            missions.AddRange(value);
            questLog = _questLog;

            // All pooled mission buttons are hidden first so that buttons beyond the new mission
            // count stay off after PrepareButtons reactivates only the ones it needs.
            singleCompleteMisionTemplate.SetActive(false);

            for (int i = 0; i < singleButtonsList.Count; i++)
            {
                singleButtonsList[i].gameObject.SetActive(false);
            }

            if (!isCompletedGroup)
            {
                PrepareButtons();
            }
        }

        /// <summary>
        /// Also refreshes tracked events and missions, since PrepareButtons rebuilds every list
        /// this group holds, not only the special ones.
        /// </summary>
        public void Init(List<SpecialEventMission> specialEventMissions, List<SpecialAcceptEventMission> specialAcceptEventMissions)
        {
            this.specialAcceptEventMissions.Clear();
            this.specialAcceptEventMissions.AddRange(specialAcceptEventMissions);
            this.specialEventMissions.Clear();
            this.specialEventMissions.AddRange(specialEventMissions);
            specialEventAcceptMissionTemplate.gameObject.SetActive(false);
            specialEventMissionTemplate.gameObject.SetActive(false);
            foreach (SpecialEventAcceptMissionView missionButton in specialEventAcceptMissionButtons)
            {
                missionButton.gameObject.SetActive(false);
            }
            foreach (Evlemex.OccupyMars.Core.SpecialEventMissionView missionButton in specialEventMissionButtons)
            {
                missionButton.gameObject.SetActive(false);
            }
            PrepareButtons();
        }

        /// <summary>
        /// Hides every existing tracked view before PrepareButtons reactivates only those whose
        /// events are still in the new list.
        /// </summary>
        public void Init(List<TrackedEventData> trackedEventData)
        {
            trackedEvents.Clear();
            trackedEvents.AddRange(trackedEventData);
            trackedEventTemplate.gameObject.SetActive(false);
            foreach (TrackedEventView trackedEventView in TrackedEventViews.Values)
            {
                trackedEventView.gameObject.SetActive(false);
            }
            PrepareButtons();
        }

        public void SetCompletedMissionsGroup()
        {
            isCompletedGroup = true;
        }

        /// <summary>
        /// The missions field is set at declaration and only ever cleared or refilled here, so this
        /// check does not stop the rebuild in practice.
        /// </summary>
        public void SelectionClick()
        {
            if (missions == null)
                return;

            PrepareButtons();
        }

        /// <summary>
        /// The new button takes the mission's name as its GameObject name and is appended to the
        /// pool, so the next PrepareButtons reuses it at the same index.
        /// </summary>
        void InitializeMissionButton(Mission mission)
        {
            GameObject newButton = Instantiate(singleCompleteMisionTemplate, questGroupParent);
            newButton.name = mission.name;
            MissionButton butt = newButton.GetComponent<MissionButton>();
            butt.Init(mission, questLog);
            singleButtonsList.Add(butt);
            newButton.SetActive(true);
            questsButtons.Insert(0, newButton.GetComponent<Button>());
        }

        void InitializeSpecialEventButton(SpecialAcceptEventMission mission)
        {
            SpecialEventAcceptMissionView newButton = Instantiate(specialEventAcceptMissionTemplate, questGroupParent);
            newButton.Initialize(mission.Text, mission.OnAccepted);
            specialEventAcceptMissionButtons.Add(newButton);
            questsButtons.Insert(0, newButton.GetComponent<Button>());
            newButton.gameObject.SetActive(true);
        }

        void InitializeSpecialEventButton(SpecialEventMission specialEventMission)
        {
            Evlemex.OccupyMars.Core.SpecialEventMissionView newButton = Instantiate(specialEventMissionTemplate, questGroupParent);
            newButton.Initialize(specialEventMission.Text, specialEventMission.ReferencedTime);
            specialEventMissionButtons.Add(newButton);
            questsButtons.Insert(0, newButton.GetComponent<Button>());
            newButton.gameObject.SetActive(true);
        }

        void InitializeTrackedEventButton(TrackedEventData trackedEvent)
        {
            // An event whose ID no longer resolves to a terrain object gets no view, so
            // TrackedEventViews.Count falls behind the loop index in PrepareButtons.
            TerrainSpawnedObjectNotMono trackedEventTerrainObject = GameControllerSecond.Instance.SaveIDManager.TryGetTerrainSpawnedObjectOfID(trackedEvent.eventID);
            if (trackedEventTerrainObject == null)
            {
                return;
            }
            // The cast yields null when the terrain object does not implement
            // ISpawnedEventNotMono, and that null is passed on to the view.
            ISpawnedEventNotMono trackedEventInterface = trackedEventTerrainObject as ISpawnedEventNotMono;

            TrackedEventView newButton = Instantiate(trackedEventTemplate, questGroupParent);
            newButton.Initialize(trackedEvent, trackedEventInterface);
            // Dictionary.Add throws if this terrain object already has a view.
            TrackedEventViews.Add(trackedEventTerrainObject, newButton);
            questsButtons.Insert(0, newButton.GetComponent<Button>());
            newButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// Lists are handled in a fixed order: tracked events, accept-event missions, event
        /// missions, then missions. For each list, a pool as long as the index gets a new button,
        /// otherwise the pooled one is reinitialized and shown. Example: with 2 pooled accept
        /// buttons and 3 accept missions, indexes 0 and 1 reuse buttons and index 2 instantiates a
        /// third.
        /// </summary>
        void PrepareButtons()
        {
            bool missionisActive = false;

            for (int i = 0; i < trackedEvents.Count; i++)
            {
                missionisActive = true;
                // Holds only while every earlier event resolved; after a skipped event the index
                // runs ahead of the count and the else branch handles creation instead.
                if (i == TrackedEventViews.Count)
                {
                    InitializeTrackedEventButton(trackedEvents[i]);
                }
                else
                {
                    TerrainSpawnedObjectNotMono trackedEventTerrainObject = GameControllerSecond.Instance.SaveIDManager.TryGetTerrainSpawnedObjectOfID(trackedEvents[i].eventID);
                    if (trackedEventTerrainObject == null)
                    {
                        // This leaves the whole method, so later tracked events, the special
                        // lists, the missions and the empty label are not refreshed in this call.
                        return;
                    }
                    ISpawnedEventNotMono trackedEventInterface = trackedEventTerrainObject as ISpawnedEventNotMono;
                    if (TrackedEventViews.ContainsKey(trackedEventTerrainObject))
                    {
                        TrackedEventViews[trackedEventTerrainObject].Initialize(trackedEvents[i], trackedEventInterface);
                        TrackedEventViews[trackedEventTerrainObject].gameObject.SetActive(true);
                    }
                    else
                    {
                        Debug.LogError("TrackedEventViews not contains key: " + trackedEventTerrainObject);
                        // Creates the missing view so the event still appears; a key lookup here
                        // keeps events matched to their views whatever their position.
                        InitializeTrackedEventButton(trackedEvents[i]);
                    }

                }
            }

            for (int i = 0; i < specialAcceptEventMissions.Count; i++)
            {
                missionisActive = true;
                if (i == specialEventAcceptMissionButtons.Count)
                {
                    InitializeSpecialEventButton(specialAcceptEventMissions[i]);
                }
                else
                {
                    specialEventAcceptMissionButtons[i].Initialize(specialAcceptEventMissions[i].Text, specialAcceptEventMissions[i].OnAccepted);
                    specialEventAcceptMissionButtons[i].gameObject.SetActive(true);
                }
            }
            for (int i = 0; i < specialEventMissions.Count; i++)
            {
                missionisActive = true;
                if (i == specialEventMissionButtons.Count)
                {
                    InitializeSpecialEventButton(specialEventMissions[i]);
                }
                else
                {
                    specialEventMissionButtons[i].Initialize(specialEventMissions[i].Text, specialEventMissions[i].ReferencedTime);
                    specialEventMissionButtons[i].gameObject.SetActive(true);
                }
            }
            // Counts only displayed missions, so skipping noneSelect leaves no gap in the pool.
            // Example: missions [A, noneSelect, B] use buttons 0 and 1.
            int missionButtonIndex = 0;
            for (int i = 0; i < missions.Count; i++)
            {
                if(missions[i] != QuestController.Instance.noneSelect)
                {
                    missionisActive = true;
                    if (missionButtonIndex == singleButtonsList.Count)
                    {
                        InitializeMissionButton(missions[i]);
                    }
                    else
                    {
                        singleButtonsList[missionButtonIndex].Init(missions[i], questLog);
                        singleButtonsList[missionButtonIndex].gameObject.SetActive(true);
                    }
                    missionButtonIndex++;
                }
            }

            // The label is shown only when none of the four lists added an entry; with no label
            // assigned this step is skipped.
            if (noMoreMissionsLabel != null)
            {
                if (missionisActive)
                    noMoreMissionsLabel.SetActive(false);
                else
                    noMoreMissionsLabel.SetActive(true);
            }
        }

        /// <summary>
        /// Example: buttons created A, then B, then C give [C, B, A], so C becomes the first child
        /// and A the third.
        /// </summary>
        public void SetButtonsOrder()
        {
            for (int i = 0; i < questsButtons.Count; i++)
            {
                questsButtons[i].transform.SetSiblingIndex(i);
            }
        }

        /// <summary>
        /// Links neighbours in list order: each button's up target is the one before it and that
        /// one's down target is it; the ends get no wrap-around link.
        /// </summary>
        public void PrepareButtonsNavigation()
        {
            for (int i = 0; i < questsButtons.Count; i++)
            {
                if (i > 0)
                {
                    questsButtons[i].SetNavigationUp(questsButtons[i - 1]);
                    questsButtons[i - 1].SetNavigationDown(questsButtons[i]);
                }
            }
        }

        /// <summary>
        /// Returns the live pool, so callers that clear it make the next PrepareButtons instantiate
        /// fresh mission buttons.
        /// </summary>
        public List<MissionButton> GetMissionButtons()
        {
            return singleButtonsList;
        }

        public List<Mission> GetMissionList()
        {
            return missions;
        }
    }
}
