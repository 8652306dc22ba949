/*
 * Holds the scene objects, missions and dialogue hooks for the ambulatorium quests, and starts or
 * ends those missions as the dialogue moves on. Each Before method either activates an NPC or
 * moves a dialogue controller to a fixed conversation index. It then subscribes the matching After
 * method to a ChangeDialogueEvent's OnConversationIndexChange. That After method detaches itself
 * and ends its mission through QuestController.Instance. QuestReferenceGetterHub calls these
 * methods and reads the talk-to-people transform list.
 */
using System.Collections.Generic;
using Evlemex.OccupyMars.Dialogue;
using Evlemex.QuestSystem;
using UnityEngine;

namespace Evlemex.OccupyMars.QuestSystem
{
public class QuestReferenceGetterAmbulatorium : QuestReferenceGetter
{
    /// <summary>
    /// Returned as the list itself, not a copy. The hub indexes its first element and reads a
    /// MultiTarget component from it, so the list needs at least one transform.
    /// </summary>
    [SerializeField]
    private List<Transform> talkToPeopleTransformMultitarget = new List<Transform>();

    [SerializeField]
    private Mission talkToDoctorSecondTimeTalkWithPeopleMission;

    [SerializeField]
    private Mission talkToGovernorTalkToPeopleQuest;

    [SerializeField]
    private Mission talkToDoctorAfterBingoDoctorBingoQuest;

    [SerializeField]
    private ChangeDialogueEvent talkToGovernorTalkToPeopleChangeDialogueEvent;

    [SerializeField]
    private ChangeDialogueEvent doctorChangeDialogueSecondEvent;

    [SerializeField]
    private ChangeDialogueEvent doctorChangeDialogueSecondEvent2;

    [SerializeField]
    private ChangeDialogueEvent doctorChangeDialougeEventAfterBingo;

    [SerializeField]
    private DialogueController doctorDialogueController;

    /// <summary>
    /// Public so the hub can move the governor to conversation 5 after the electrician quest.
    /// </summary>
    [SerializeField]
    public DialogueController governorNPCDialogueController;

    [SerializeField]
    private GameObject doctorNPCInAmbulatorium;

    [SerializeField]
    private GameObject governorNPCInAmbulatorium;

 
    //Quest 4 - TALK TO GOVERNOR / TALK TO THE PEOPLE
    public void BeforeTalkToGovernorTalkToPeopleQuest()
    {
        governorNPCInAmbulatorium.SetActive(true);

        this.governorNPCDialogueController.dialogue_index = 2; //this is needed in cases where converstation is over but quest is failed, so governor starts from the proper dialogue index
        talkToGovernorTalkToPeopleChangeDialogueEvent.OnConversationIndexChange += AfterTalkToGovernorTalkToPeopleQuest;
    }

    public void AfterTalkToGovernorTalkToPeopleQuest()
    {
        talkToGovernorTalkToPeopleChangeDialogueEvent.OnConversationIndexChange -= AfterTalkToGovernorTalkToPeopleQuest;
        QuestController.Instance.QuestEnd(talkToGovernorTalkToPeopleQuest);
    }

    public List<Transform> GetTalkToPeopleMultitargetTransform()
    {
        return talkToPeopleTransformMultitarget;
    }

    //Quest 5 - TALK WITH PEOPLE (SECOND TIME)
    public void BeforeSecondTalkToDoctor()
    {
        doctorNPCInAmbulatorium.SetActive(true);
        // Both events share one handler, and the handler detaches from both. Whichever
        // conversation reaches its index first ends the mission, and the other event can no longer
        // end it again.
        doctorChangeDialogueSecondEvent.OnConversationIndexChange += AfterSecondTalkToDoctor;
        doctorChangeDialogueSecondEvent2.OnConversationIndexChange += AfterSecondTalkToDoctor;
    }
    public void AfterSecondTalkToDoctor()
    {
        // Detaching before QuestEnd keeps the handler from running again if ending the mission
        // changes the index once more.
        doctorChangeDialogueSecondEvent.OnConversationIndexChange -= AfterSecondTalkToDoctor;
        doctorChangeDialogueSecondEvent2.OnConversationIndexChange -= AfterSecondTalkToDoctor;
        QuestController.Instance.QuestEnd(talkToDoctorSecondTimeTalkWithPeopleMission);
    }

    //BingoQuestDoctor
    //quest 1 invokeEvent
    public void AfterDoctorBingoQuest()
    {
    // Unlike the other After handlers, this one starts the follow-up mission instead of ending
    // one.
    QuestController.Instance.StartMission(talkToDoctorAfterBingoDoctorBingoQuest); //Quest DOCTOR BINGO 2

    }

    public void BeforeDoctorBingoQuest2Conversation()
    {
        doctorDialogueController.SetConversationIndex(6);
        doctorChangeDialougeEventAfterBingo.OnConversationIndexChange += AfterDoctorBingoQuest2Conversation;
    }

    public void AfterDoctorBingoQuest2Conversation()
    {
        doctorChangeDialougeEventAfterBingo.OnConversationIndexChange -= AfterDoctorBingoQuest2Conversation;
        QuestController.Instance.QuestEnd(talkToDoctorAfterBingoDoctorBingoQuest);
    }
}
}
