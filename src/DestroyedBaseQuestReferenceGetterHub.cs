/*
 * Drives the destroyed-base quest line for the QuestController found in the parent hierarchy.
 * Awake subscribes to the start, restart and two checkpoint events of the
 * QuestReferenceGetterDestroyedBase singleton, and OnDestroy removes the same four handlers. The
 * Before methods subscribe a one-shot After handler to the rocket-trigger or ladder-climb event;
 * that handler unsubscribes itself, ends the matching quest and, for the rocket, marks checkpoint
 * one. The Get methods hand mission elements the getter members that supply their target
 * transforms.
 */
using Evlemex.OccupyMars.QuestSystem;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Serialization;


public class DestroyedBaseQuestReferenceGetterHub  : QuestReferenceGetterHubBase
{
    private QuestReferenceGetterDestroyedBase questReferenceGetterDestroyedBase;
    private QuestController questControllerDestroyedBase;

    private void Awake()
    {
        questReferenceGetterDestroyedBase = MonoSingleton<QuestReferenceGetterDestroyedBase>.Instance;
        // GetComponentInParent also searches this GameObject itself, so the controller may sit on
        // the same object or any ancestor.
        questControllerDestroyedBase = GetComponentInParent<QuestController>();
        questReferenceGetterDestroyedBase.OnStartQuest += StartQuests;
        questReferenceGetterDestroyedBase.OnRestartQuest += RestartQuests;
        questReferenceGetterDestroyedBase.OnCheckpointOneLoad += CheckPointOneLoad;
        questReferenceGetterDestroyedBase.OnCheckpointTwoLoad += CheckPointTwoLoad;
    }

    private void OnDestroy()
    {
        questReferenceGetterDestroyedBase.OnStartQuest -= StartQuests;
        questReferenceGetterDestroyedBase.OnRestartQuest -= RestartQuests;
        questReferenceGetterDestroyedBase.OnCheckpointOneLoad -= CheckPointOneLoad;
        questReferenceGetterDestroyedBase.OnCheckpointTwoLoad -= CheckPointTwoLoad;
    }

    private void StartQuests()
    {
        questControllerDestroyedBase.StartFreeplay();
        questReferenceGetterDestroyedBase.OnRestartQuest -= StartQuests;        
    }
    
    private void RestartQuests()
    {
        questControllerDestroyedBase.RestartEscapeFromDestroyedBase();
        questReferenceGetterDestroyedBase.OnStartQuest -= RestartQuests;       
    }

    public void BeforeGoToRocketQuest()
    {
        // Until this runs, entering the rocket trigger does not end the go-to-rocket quest here.
        MonoSingleton<QuestReferenceGetterDestroyedBase>.Instance.OnRocketTriggerEnter += AfterQuestGoToRocket;
    }

    public void AfterQuestGoToRocket()
    {
        // Plays the alert clip at index 110 through the AI queue call; the clip collection must
        // hold at least 111 entries or the indexer throws.
        MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(MonoSingleton<SoundManager>.Instance.alertsSounds,
               MonoSingleton<SoundManager>.Instance.alertsClips[110], 5);
        // Removing itself makes the handler one-shot; C# events invoke a snapshot of the delegate
        // list, so removal during the raise is allowed.
        MonoSingleton<QuestReferenceGetterDestroyedBase>.Instance.OnRocketTriggerEnter -= AfterQuestGoToRocket;
        questReferenceGetterDestroyedBase.AfterGoToTheRacketQuest();
        questReferenceGetterDestroyedBase.CheckpointOneEntered();
        questControllerDestroyedBase.QuestEnd(MonoSingleton<QuestReferenceGetterDestroyedBase>.Instance.GetGoToRocketQuest());
        
    }

    public void AfterGoToElevator()
    {
        MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(MonoSingleton<SoundManager>.Instance.alertsSounds,
            MonoSingleton<SoundManager>.Instance.alertsClips[109], 5);
    }

    public void AfterQuestGoToCapsule()
    {
        MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(MonoSingleton<SoundManager>.Instance.alertsSounds,
            MonoSingleton<SoundManager>.Instance.alertsClips[111], 5);
        // Unlike the rocket step, this method does not call QuestEnd; it only notifies the getter
        // and marks checkpoint two.
        questReferenceGetterDestroyedBase.AfterGoToCapsuleQuest();
        questReferenceGetterDestroyedBase.CheckpointTwoEntered();
    }
    
    public void BeforeClimbLaddderQuest()
    {
        MonoSingleton<QuestReferenceGetterDestroyedBase>.Instance.OnLadderClimb += AfterClimbLadderQuest;
    }

    public void AfterClimbLadderQuest()
    {
        questControllerDestroyedBase.QuestEnd(MonoSingleton<QuestReferenceGetterDestroyedBase>.Instance.GetClimbLadderQuest());
        MonoSingleton<QuestReferenceGetterDestroyedBase>.Instance.OnLadderClimb -= AfterClimbLadderQuest;

    }

    /// <summary>
    /// Loading a checkpoint ends the quests that lie before it: checkpoint one ends the
    /// go-to-rocket quest, checkpoint two ends both the rocket and capsule quests.
    /// </summary>
    public void CheckPointOneLoad()
    {
        questControllerDestroyedBase.QuestEnd(MonoSingleton<QuestReferenceGetterDestroyedBase>.Instance.GetGoToRocketQuest());
    }

    public void CheckPointTwoLoad()
    {
        questControllerDestroyedBase.QuestEnd(MonoSingleton<QuestReferenceGetterDestroyedBase>.Instance.GetGoToRocketQuest());
        questControllerDestroyedBase.QuestEnd(MonoSingleton<QuestReferenceGetterDestroyedBase>.Instance.GetGoToCapsuleQuest());
    }

    public void GetGoToRocketTransform(MissionElement missionElement)
    {
        // Each Get method sets the same field, so whichever runs last decides the element's
        // targets.
        missionElement.getTranformTargets = MonoSingleton<QuestReferenceGetterDestroyedBase>.Instance.GetGoToTheRocketTransformDestroyedBase;
    }
    
    public void GetToCapsuleTransform(MissionElement missionElement)
    {
        missionElement.getTranformTargets = MonoSingleton<QuestReferenceGetterDestroyedBase>.Instance.GetGoToTheCapsuleDestroyedBase;
    }
    
    public void GetGoToElevatorTransform(MissionElement missionElement)
    {
        missionElement.getTranformTargets = MonoSingleton<QuestReferenceGetterDestroyedBase>.Instance.GetGoToTheElevator;
    }

    public void GetGetInsideCapsule(MissionElement missionElement)
    {
        missionElement.getTranformTargets = MonoSingleton<QuestReferenceGetterDestroyedBase>.Instance.GetInsideTheCapsuleDestroyedBase;
    }

    public void GetLadderTransform(MissionElement missionElement)
    {
        missionElement.getTranformTargets = MonoSingleton<QuestReferenceGetterDestroyedBase>.Instance.GetClimbLadderTransform;
    }
}
