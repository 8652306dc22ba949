/*
 * Hands the mission assigned in the inspector to the quest controller singleton to start it
 * whenever PlayEvent runs.
 */
using Evlemex.OccupyMars.QuestSystem;
using UltimateSurvival;
using UnityEngine;


public class AddQuestDialogueEvent : MonoBehaviour
{
    [SerializeField]private Evlemex.QuestSystem.Mission questToStart;
    public void PlayEvent()
    {
        MonoSingleton<QuestController>.Instance.StartMission(questToStart);
    }
    
}
