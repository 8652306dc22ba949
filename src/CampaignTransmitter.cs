/*
 * Forwards the quest controller's campaign-init event to the transmitter held by
 * GameControllerSecond. Start subscribes, and OnDestroy unsubscribes only while the quest
 * controller still exists.
 */
using UnityEngine;
using UltimateSurvival;
using Evlemex.OccupyMars.QuestSystem;
using UltimateSurvivalMod;

public class CampaignTransmitter : MonoBehaviour
{
    private void Start()
    {
        MonoSingleton<QuestController>.Instance.OnCampaignInit += Init;
    }

    private void OnDestroy()
    {
        if (MonoSingleton<QuestController>.Instance)
        {
            MonoSingleton<QuestController>.Instance.OnCampaignInit -= Init;
        }
    }

    private void Init()
    {
        MonoSingleton<GameControllerSecond>.Instance.Transmitter.Init();
    }

}
