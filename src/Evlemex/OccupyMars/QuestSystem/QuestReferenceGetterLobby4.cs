/*
 * Supplies the quest target transforms for the governor and doctor missions of Meet the Crew and
 * ends each mission after that NPC's conversation index changes. Each Before method subscribes its
 * After method to the NPC's ChangeDialogueEvent. The After method removes itself before ending the
 * mission, so one index change completes the mission once. A Before method must run before the
 * conversation for the mission to end.
 */
using Evlemex.OccupyMars.Dialogue;
using Evlemex.QuestSystem;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;
using static DataManager;

namespace Evlemex.OccupyMars.QuestSystem
{

    public class QuestReferenceGetterLobby4 : QuestReferenceGetter
    {
        [Header("Quest Meet the Crew1")]
        [SerializeField] private Mission talkToGovernorMission;
        [SerializeField] private ChangeDialogueEvent governorChangeDialogueEvent;
        [SerializeField] private List<Transform> meetTheCrewGovernorTransform = new();
        [SerializeField] private Mission talkToDoctorMission;
        [SerializeField] private GameObject doctorConversationTrigger;
        [SerializeField] private ChangeDialogueEvent doctorChangeDialogueEvent;
        [SerializeField] private List<Transform> meetTheCrewDoctorTransform = new();

        public GameObject governorNPCBeforeFirstSleepMission;
        public GameObject doctorNPCBeforeFirstSleepMission;

        public List<Transform> GetMeetTheCrewGovernorTransform()
        {
            // Returns the serialized list itself, so changes made by a caller affect the stored
            // list.
            return meetTheCrewGovernorTransform;
        }

        public List<Transform> GetMeetTheCrewDoctorTransform()
        {
            return meetTheCrewDoctorTransform;
        }
        public void BeforeFirstTalkToGovernor()
        {
            governorChangeDialogueEvent.OnConversationIndexChange += AfterFirstTalkToGovernor;
        }

        public void AfterFirstTalkToGovernor()
        {
            // Unsubscribing first makes this one-shot, so later index changes do not end the
            // mission again.
            governorChangeDialogueEvent.OnConversationIndexChange -= AfterFirstTalkToGovernor;
            QuestController.Instance.QuestEnd(talkToGovernorMission);
        }

        public void BeforeFirstTalkToDoctor()
        {
            // Only the doctor path switches on a conversation trigger; the governor path relies on
            // its dialogue event alone.
            doctorConversationTrigger.SetActive(true);
            doctorChangeDialogueEvent.OnConversationIndexChange += AfterFirstTalkToDoctor;
        }

        public void AfterFirstTalkToDoctor()
        {
            doctorChangeDialogueEvent.OnConversationIndexChange -= AfterFirstTalkToDoctor;
            QuestController.Instance.QuestEnd(talkToDoctorMission);
        }
    }
}
