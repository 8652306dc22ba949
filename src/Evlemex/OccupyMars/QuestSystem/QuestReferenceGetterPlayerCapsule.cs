/*
 * Links the first sleep mission to the bed. BeforeFirstSleepQuest sets the bed's questForceWakeUp
 * flag and waits for the player's wake-up action. AfterFirstSleepQuest clears the flag, removes
 * itself from that action and ends the sleep mission, so it runs only once per Before call.
 */
using Evlemex.QuestSystem;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;
using static DataManager;

namespace Evlemex.OccupyMars.QuestSystem
{
    public class QuestReferenceGetterPlayerCapsule : QuestReferenceGetter
    {
        [Header("First Sleep variables")]
        [SerializeField] private Mission sleepMission;
        [SerializeField] private Bed bedScript;
        [SerializeField] private List<Transform> takeCareOfYourselfMultitargetTransform = new();

        public List<Transform> GetTakeCareOfYourselfMultitargetQuestTransform()
        {
            return takeCareOfYourselfMultitargetTransform;
        }

        public void BeforeFirstSleepQuest()
        {
            // Stays true until the next wake-up calls AfterFirstSleepQuest.
            bedScript.questForceWakeUp = true;
            MonoSingleton<PlayerDayCycle>.Instance.OnWakeUpAction += AfterFirstSleepQuest;     
        }
        public void AfterFirstSleepQuest()
        {
            // Cleared before ending the mission, so the bed returns to its normal state once this
            // quest is over.
            bedScript.questForceWakeUp = false;
            MonoSingleton<PlayerDayCycle>.Instance.OnWakeUpAction -= AfterFirstSleepQuest;
            QuestController.Instance.QuestEnd(sleepMission);
        }
    }
}
