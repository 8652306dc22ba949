/*
 * Holds the cafeteria TV, the watch-news and botanic bingo missions, and an object used by the
 * doctor bingo quest. BeforeWatchNews switches on the TV monitor and waits for the TV's
 * OnNewsWatch event; the handler then ends the mission and detaches. The Maximilian pair works the
 * same way: it moves his dialogue to conversation 1 and ends its mission on the next index change.
 * QuestReferenceGetterHub forwards to these methods.
 */
using System.Collections.Generic;
using Evlemex.QuestSystem;
using UnityEngine;

namespace Evlemex.OccupyMars.QuestSystem
{
public class QuestReferenceGetterCanteen : QuestReferenceGetter
{
    [SerializeField]
    private CafeteriaTV cafeteriaTV;

    [SerializeField]
    private Mission watchNewsMission;

    [SerializeField]
    private List<Transform> watchNewsMissionTransform = new List<Transform>();

    [SerializeField]
    private GameObject parametersReaderDoctorBingoQuestGameObject;

    [Header("Botanic bingo")]
    [SerializeField]
    private DialogueController maximilianDialogueController;

    [SerializeField]
    private Evlemex.OccupyMars.Dialogue.ChangeDialogueEvent maximiliantChangeDialogueEvent;

    [SerializeField]
    private Mission talkToMaximilianQuestBotanicBingo;
    
    public List<Transform> GetMissionWatchNewsTransform()
    {
        return watchNewsMissionTransform;
    }

    public void BeforeWatchNews()
    {
        cafeteriaTV.OnNewsWatch += AfterWatchNews;
        cafeteriaTV.monitor.enabled = true;
    }

    public void AfterWatchNews()
    {
        // Here the mission ends before the handler detaches, the reverse of the order used by the
        // Maximilian handler below.
        QuestController.Instance.QuestEnd(watchNewsMission);
        cafeteriaTV.OnNewsWatch -= AfterWatchNews;
    }

    public GameObject GetGameObjectParametersReaderBignoQuestDoctor()
    {
        // The hub activates this object when the first doctor bingo quest begins.
        return parametersReaderDoctorBingoQuestGameObject;
    }

    public void BeforeTalkToMaximilianBotanicBingoQuest()
    {
        maximilianDialogueController.SetConversationIndex(1);
        maximiliantChangeDialogueEvent.OnConversationIndexChange += AfterTalkToMaximilianBotanicBingoQuest;
    }

    public void AfterTalkToMaximilianBotanicBingoQuest()
    {
        maximiliantChangeDialogueEvent.OnConversationIndexChange -= AfterTalkToMaximilianBotanicBingoQuest;
        QuestController.Instance.QuestEnd(talkToMaximilianQuestBotanicBingo);
    }
}
}
