/*
 * Ends the "SearchOutpostBase" or "BuildJetpack" quest through the quest controller when the
 * matching method is called.
 */
using Evlemex.OccupyMars.QuestSystem;
using UltimateSurvival;
using UnityEngine;

public class OutpostBase : MonoBehaviour
{
    public void EndMissionSearchBase()
    {
        MonoSingleton<QuestController>.Instance.QuestEnd("SearchOutpostBase");
    }

    public void EndMissionBuildJetPack()
    {
        MonoSingleton<QuestController>.Instance.QuestEnd("BuildJetpack");
    }
}
