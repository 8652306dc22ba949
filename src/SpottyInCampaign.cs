/*
 * Sets up the Spotty missions at campaign start. Init is hooked only while the check mission is
 * not unlocked, and SetRepairEnd ends the repair mission.
 */
using UnityEngine;
using UltimateSurvival;
using Evlemex.QuestSystem;
using Evlemex.OccupyMars.QuestSystem;


public class SpottyInCampaign : MonoBehaviour
{
    public Mission missionCheckSpotty;
    public Mission missionRepairSpotty;

    void Start()
    {
        if(!missionCheckSpotty.isUnlocked)
            MonoSingleton<QuestController>.Instance.OnCampaignInit += Init;
    }

    private void OnDestroy()
    {
        if (MonoSingleton<QuestController>.Instance)
        {
            MonoSingleton<QuestController>.Instance.OnCampaignInit -= Init;
        }
    }

    /// <summary>
    /// An unfinished check mission is added to activeMissions only if it is not already there.
    /// CheckQuestPlayerNear is initialised with it in either case.
    /// </summary>
    void Init()
    {
        if (!missionCheckSpotty.MissionIsEnded && !MonoSingleton<QuestController>.Instance.activeMissions.Contains(missionCheckSpotty))
        {
            MonoSingleton<QuestController>.Instance.activeMissions.Add(missionCheckSpotty);
            GetComponent<CheckQuestPlayerNear>().Init(missionCheckSpotty);
        }
        else if(!missionCheckSpotty.MissionIsEnded)
        {
            GetComponent<CheckQuestPlayerNear>().Init(missionCheckSpotty);
        }
    }

    public void SetRepairEnd()
    {
        MonoSingleton<QuestController>.Instance.QuestEnd(missionRepairSpotty);
    }
}
