/*
 * Holds the quest references for the medium dome and runs the two botanic bingo talk steps. Each
 * Before method switches Theo's dialogue to a fixed conversation index and subscribes its After
 * method to the conversation-change event. The After method unsubscribes itself and ends the
 * matching mission through QuestController, so each step completes on the first conversation
 * change after it starts.
 */
using Evlemex.OccupyMars.Dialogue;
using Evlemex.OccupyMars.QuestSystem;
using Evlemex.QuestSystem;
using UltimateSurvival;
using UnityEngine;

public class QuestReferenceGetterDomeMedium : QuestReferenceGetter
{
    [SerializeField]
    private GameObject fogMedicationsBingoQuestDoctorGameObject;

    [Header("Botanic bingo")]
    [SerializeField]
    private DialogueController theoDialogueController;

    [SerializeField]
    private ChangeDialogueEvent theoChangeConversationEvent1;

    [SerializeField]
    private Mission botanicBingoTalkToBotanic1Mission;

    [SerializeField]
    private Mission botanicBingoTalkToBotanic2Mission;

    public GameObject GetGameObjectFogMedsBingoQuestDoctor()
    {
        return fogMedicationsBingoQuestDoctorGameObject;
    }

    public void BeforeTalkToBotanic1BotanicBingoQuest()
    {
        theoDialogueController.SetConversationIndex(4);
        theoChangeConversationEvent1.OnConversationIndexChange += AfterTalkToBotanicBotanicBingoQuest;
    }

    public void AfterTalkToBotanicBotanicBingoQuest()
    {
        // Detaching first keeps this handler from ending the mission again on later conversation
        // changes.
        theoChangeConversationEvent1.OnConversationIndexChange -= AfterTalkToBotanicBotanicBingoQuest;
        MonoSingleton<QuestController>.Instance.QuestEnd(botanicBingoTalkToBotanic1Mission);
    }

    public void BeforeSecondTalkToBotanicBingoQuest()
    {
        theoDialogueController.SetConversationIndex(5);
        // The second talk uses index 5 and its own handler, so it ends the second mission rather
        // than the first.
        theoChangeConversationEvent1.OnConversationIndexChange += AfterSecondTalkToBotanicBingoQuest;
    }

    public void AfterSecondTalkToBotanicBingoQuest()
    {
        theoChangeConversationEvent1.OnConversationIndexChange -= AfterSecondTalkToBotanicBingoQuest;
        MonoSingleton<QuestController>.Instance.QuestEnd(botanicBingoTalkToBotanic2Mission);
    }
}
