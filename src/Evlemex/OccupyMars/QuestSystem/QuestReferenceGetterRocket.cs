/*
 * Runs the Leave the Rocket missions in order: reach floor 0 with the first elevator, talk to
 * Tony, then reach floor 0 with the second elevator. The exit door is blocked from the first step
 * until Tony's conversation index changes. Each After handler unsubscribes itself before ending
 * its mission, and the Tony handler also adds the second elevator's listener. The getters return
 * the target transforms for each step, and two tutorial missions are ended by direct calls.
 */
using Evlemex.OccupyMars.Dialogue;
using Evlemex.QuestSystem;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;
using static DataManager;

namespace Evlemex.OccupyMars.QuestSystem
{
    public class QuestReferenceGetterRocket : QuestReferenceGetter
    {
        [Header("Quest Leave the rocket")]
        [SerializeField] private ElevatorEnabler elevator1;
        [SerializeField] private ElevatorEnabler elevator2;
        [SerializeField] private ChangeDialogueEvent tonyDialogueEvent;
        [SerializeField] private ITSDoorsOpener doorToLeaveRocket;
        [SerializeField] private Mission goTo0FirstTimeQuestLeaveTheRocket;
        [SerializeField] private Mission talkToTonyQuestLeaveTheRocket;
        [SerializeField] private Mission goTo0SecondTimeQuestLeaveTheRocket;

        [Header("Quest finish tutorials")]
        [SerializeField] private Mission finishFirstTutorial;
        [SerializeField] private Mission finishSecondTutorial;

        [SerializeField] private List<Transform> rocketGetTo0Transform = new();
        [SerializeField] private List<Transform> rocketTalkToTonyTransform = new();
        [SerializeField] private List<Transform> rocketGetTo0SecondTransform = new();
        /// <summary>
        /// Returned only by GetForthMissionGetInsideBaseRocket; no mission in this class is ended
        /// for this step.
        /// </summary>
        [SerializeField] private List<Transform> rocketGetInsideABaseTransform = new();

        public List<Transform> GetFirstMissionGoTo0Rocket()
        {
            return rocketGetTo0Transform;
        }

        public List<Transform> GetSecondMissionTalkToTonyRocket()
        {
            return rocketTalkToTonyTransform;
        }
        public List<Transform> GetThirdMissionGetTo0SecondRocket()
        {
            return rocketGetTo0SecondTransform;
        }
        public List<Transform> GetForthMissionGetInsideBaseRocket()
        {
            return rocketGetInsideABaseTransform;
        }

        public void BeforeGoTo0QuestLeaveRocket()
        {
            elevator1.OnFloor0Action += AfterGoTo0;
            // Keeps the player from using the exit door until AfterTonyConversation unblocks it.
            doorToLeaveRocket.blockInteraction = true;
        }
        public void AfterGoTo0()
        {
            // One-shot: later arrivals at floor 0 on the first elevator do not end the mission
            // again.
            elevator1.OnFloor0Action -= AfterGoTo0;
            QuestController.Instance.QuestEnd(goTo0FirstTimeQuestLeaveTheRocket);
        }
        public void BeforeTonyConversation() 
        {
            tonyDialogueEvent.OnConversationIndexChange += AfterTonyConversation;
        }
        public void AfterTonyConversation()
        {
            tonyDialogueEvent.OnConversationIndexChange -= AfterTonyConversation;
            doorToLeaveRocket.blockInteraction = false;
            QuestController.Instance.QuestEnd(talkToTonyQuestLeaveTheRocket);
            // Listens to the second elevator only from this point, so reaching floor 0 with it
            // before the Tony conversation ends nothing.
            elevator2.OnFloor0Action += AfterGoTo02;
        }
        public void AfterGoTo02()
        {
            elevator2.OnFloor0Action -= AfterGoTo02;
            QuestController.Instance.QuestEnd(goTo0SecondTimeQuestLeaveTheRocket);
        }

        public void FinishFirstTutorial()
        {
            // Ends the mission directly; no listener is involved, so the caller decides when the
            // tutorial counts as done.
            QuestController.Instance.QuestEnd(finishFirstTutorial);
        }

        public void FinishSecondTutorial()
        {
            QuestController.Instance.QuestEnd(finishSecondTutorial);
        }
    }
}
