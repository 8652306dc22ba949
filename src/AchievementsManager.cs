/*
 * Tracks achievement progress and unlocks achievements through the platform SDK facade. Init
 * registers this instance as GameControllerSecond.Achievements, loads or creates the saved counter
 * list and death-type flag list in ES2, and subscribes to chemlab and board-repair events, which
 * OnDestroy removes. Counted achievements go through AddProgress to TryUnlock, which bumps a
 * counter slot and either reports progress or unlocks once the counter reaches its maximum. The
 * jetpack and death-type achievements report their own progress. Most entry points do nothing
 * unless FreeplayStartConditions.AVAILABLE_ACHIEVEMENTS is 1, and SDK calls are skipped while the
 * facade is not initialized.
 */
using System;
using System.Collections.Generic;
using _01_TelsaRen.Scripts.SDK;
using Freeplay.Data;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

public class AchievementsManager : MonoBehaviour {
    /// <summary>
    /// These are the step counts at which each counted achievement unlocks: TryUnlock reports
    /// progress below the value and unlocks on reaching it.
    /// </summary>
    private const int MAX_PROGRESS_COLLECTOR = 20;
    private const int MAX_PROGRESS_ZERO_WASTE = 200;
    private const int MAX_PROGRESS_INFINITY_AND_BEYOND = 10000;
    private const int MAX_PROGRESS_HISTORICAL_PLACES = 8;
    private const int MAX_PROGRESS_THE_BUILDER = 50;
    private const int MAX_PROGRESS_DE_DUST = 50;
    private const int MAX_PROGRESS_GARDENER = 50;
    private const int MAX_PROGRESS_MINER = 50;
    private const int MAX_PROGRESS_DETECTIVE = 50;
    private const int MAX_PROGRESS_SPACE_FOREST = 3;

    /// <summary>
    /// Saved counters indexed by the fixed slot numbers that AddProgress passes to TryUnlock,
    /// persisted under the AchievementsProgress key.
    /// </summary>
    private List<int> progress = new List<int>();
    /// <summary>
    /// One flag per DumpWaysDead value below Count, set to true once that death type has been
    /// recorded and indexed by the enum's integer value.
    /// </summary>
    private List<bool> dumbWaysStatus = new List<bool>();

    /// <summary>
    /// Count is not a death type; it is the number of entries, used to size the flag list and as
    /// the progress maximum.
    /// </summary>
    public enum DumpWaysDead {
        rideRover = 0,
        jetPackCrash = 1,
        RoverDrill = 2,
        Fire = 3,
        Suffocation = 4,
        Electrocution = 5,
        Starvation = 6,
        Dehydration = 7,
        Exhaustion = 8,
        Radiation = 9,
        Thunder = 10,
        Meteor = 11,
        MethaneExplosion = 12,
        DynamiteExplosion = 13,
        ScrubberExplosion = 14,
        Fall = 15,
        WithoutHelmet = 16,
        CrusherMining = 17,
        AirlockPressure = 18,
        Count = 19
    }

    /// <summary>
    /// Must run before any progress call and before other code reaches the manager through
    /// GameControllerSecond.Achievements, because both lists are filled here.
    /// </summary>
    public void Init() {
        GameControllerSecond.Achievements = this;

        if (ES2.Exists("GameData?tag=AchievementsProgress"))
        {
            progress = ES2.LoadList<int>("GameData?tag=AchievementsProgress");
        }
        else
        {
            // On first run this creates ten zero counters and saves them at once, so the next Init
            // loads them instead of rebuilding.
            progress.Add(0);
            progress.Add(0);
            progress.Add(0);
            progress.Add(0);
            progress.Add(0);
            progress.Add(0);
            progress.Add(0);
            progress.Add(0);
            progress.Add(0);
            progress.Add(0);
            ES2.Save(progress, "GameData?tag=AchievementsProgress");
        }

        if (ES2.Exists("playerProfile?tag=DumpWaysStatus"))
        {
            dumbWaysStatus = ES2.LoadList<bool>("playerProfile?tag=DumpWaysStatus");
        }
        else
        {
            // On first run this creates one false flag per death type, nineteen in all.
            for (int i = 0; i < (int) DumpWaysDead.Count; i++)
            {
                dumbWaysStatus.Add(false);
            }

            ES2.Save(dumbWaysStatus, "playerProfile?tag=DumpWaysStatus");
        }

        // OnDestroy removes these subscriptions, so the static chemlab event stops calling the
        // manager once it is destroyed.
        WBench.ChemlabTable.OnReactionFinish += OnProductCreated;

        GameEvents.Instance.OnBoardRepaired += OnRepairedBoard;
    }
    /// <summary>
    /// Editor context-menu helper that adds one Zero Waste step.
    /// </summary>
    [ContextMenu("test Add")]
    void Addblueprint()
    {
        AddProgress(Achievement.ACHIEVEMENT_ZERO_WASTE);
    }
    /// <summary>
    /// Maps each counted achievement to its fixed counter slot and maximum; any achievement not
    /// listed in the switch is ignored.
    /// </summary>
    public void AddProgress(Achievement ach) {
        if (FreeplayStartConditions.AVAILABLE_ACHIEVEMENTS == 1)
        {
            switch (ach)
            {
                case Achievement.ACHIEVEMENT_THE_COLLECTOR:
                {
                    TryUnlock(Achievement.ACHIEVEMENT_THE_COLLECTOR, 0, MAX_PROGRESS_COLLECTOR);
                    break;
                }
                case Achievement.ACHIEVEMENT_ZERO_WASTE:
                {
                    TryUnlock(Achievement.ACHIEVEMENT_ZERO_WASTE, 1, MAX_PROGRESS_ZERO_WASTE);
                    break;
                }
                case Achievement.ACHIEVEMENT_HISTORICAL_PLACES:
                {
                    TryUnlock(Achievement.ACHIEVEMENT_HISTORICAL_PLACES, 2, MAX_PROGRESS_HISTORICAL_PLACES);
                    break;
                }
                case Achievement.NEW_ACHIEVEMENT_THE_BUILDER:
                {
                    TryUnlock(Achievement.NEW_ACHIEVEMENT_THE_BUILDER, 3, MAX_PROGRESS_THE_BUILDER);
                    break;
                }
                case Achievement.NEW_ACHIEVEMENT_DE_DUST:
                {
                    TryUnlock(Achievement.NEW_ACHIEVEMENT_DE_DUST, 4, MAX_PROGRESS_DE_DUST);
                    break;
                }
                case Achievement.NEW_ACHIEVEMENT_GARDENER:
                {
                    TryUnlock(Achievement.NEW_ACHIEVEMENT_GARDENER, 5, MAX_PROGRESS_GARDENER);
                    break;
                }
                case Achievement.NEW_ACHIEVEMENT_MINER:
                {
                    TryUnlock(Achievement.NEW_ACHIEVEMENT_MINER, 6, MAX_PROGRESS_MINER);
                    break;
                }
                case Achievement.NEW_ACHIEVEMENT_DETECTIVE:
                {
                    TryUnlock(Achievement.NEW_ACHIEVEMENT_DETECTIVE, 7, MAX_PROGRESS_DETECTIVE);
                    break;
                }
                case Achievement.NEW_ACHIEVEMENT_SPACE_FOREST:
                {
                    TryUnlock(Achievement.NEW_ACHIEVEMENT_SPACE_FOREST, 8, MAX_PROGRESS_SPACE_FOREST);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The argument is a running total supplied by the caller, not an entry in the counter list;
    /// below 10000 it is reported as progress, and at 10000 or more the achievement unlocks.
    /// </summary>
    public void ProgressFlyJetPack(int progress)
    {
        if (FreeplayStartConditions.AVAILABLE_ACHIEVEMENTS == 1)
        {
            if (progress < MAX_PROGRESS_INFINITY_AND_BEYOND)
            {
                if (SDKFacade.Instance.Initialized)
                {
                    SDKFacade.Instance.SetAchievementProgress(Achievement.NEW_ACHIEVEMENT_TO_INFINITY_AND_BEYOND, progress, MAX_PROGRESS_INFINITY_AND_BEYOND);
                }
            }
            else
            {
                UnlockAchievement(Achievement.NEW_ACHIEVEMENT_TO_INFINITY_AND_BEYOND);
            }
        }
    }
    /// <summary>
    /// type must be below Count to index the flag list. An already recorded type does nothing, so
    /// repeats never raise the count. For example, recording the 18th distinct type reports 18 of
    /// 19, and the 19th unlocks Dumb Ways.
    /// </summary>
    public void ProgressDumpWays(DumpWaysDead type)
    {
        if (FreeplayStartConditions.AVAILABLE_ACHIEVEMENTS == 1 && !dumbWaysStatus[(int)type])
        {
            dumbWaysStatus[(int)type] = true;
            ES2.Save(dumbWaysStatus, "playerProfile?tag=DumpWaysStatus");
            int recordedTypeCount = 0;
            for(int i = 0; i < (int) DumpWaysDead.Count; i++)
            {
                if (dumbWaysStatus[i])
                {
                    recordedTypeCount += 1;
                }
            }

            if (recordedTypeCount < (int) DumpWaysDead.Count)
            {
                if (SDKFacade.Instance.Initialized)
                {
                    SDKFacade.Instance.SetAchievementProgress(Achievement.NEW_ACHIEVEMENT_DUMB_WAYS, recordedTypeCount, (int) DumpWaysDead.Count);
                }
            }
            else
            {
                UnlockAchievement(Achievement.NEW_ACHIEVEMENT_DUMB_WAYS);
            }
        }
    }
    /// <summary>
    /// Unlocks only when achievements are enabled for the run and the SDK is initialized; otherwise
    /// nothing happens.
    /// </summary>
    public void UnlockAchievement(Achievement toUnlock)
    {
        if (FreeplayStartConditions.AVAILABLE_ACHIEVEMENTS == 1)
        {
            if (SDKFacade.Instance.Initialized)
            {
                SDKFacade.Instance.UnlockAchievement(toUnlock);
            }
        }
    }

    /// <summary>
    /// Works like UnlockAchievement but ignores the AVAILABLE_ACHIEVEMENTS setting.
    /// </summary>
    public void ForceUnlockAchievement(Achievement toUnlock)
    {
        if (SDKFacade.Instance.Initialized)
        {
            SDKFacade.Instance.UnlockAchievement(toUnlock);
        }
    }

    /// <summary>
    /// While DataManager.isLoadData is set, calls return without counting, so loading saved data
    /// adds no steps. For example, with a max of 20, the call that raises the counter to 19 reports
    /// 19/20 and saves, and the call that raises it to 20 unlocks the achievement.
    /// </summary>
    private void TryUnlock(Achievement achievement, int index, int max) {
        if (DataManager.isLoadData) {
            return;
        }

        progress[index]++;
        if (progress[index] < max) {
            Debug.Log($"[Achievements] Progress on achievement {achievement} ({index}), current: {progress[index]}, max: {max}");
            if (SDKFacade.Instance.Initialized)
            {
                SDKFacade.Instance.SetAchievementProgress(achievement, progress[index], max);
            }

            ES2.Save(progress, "GameData?tag=AchievementsProgress");
            return;
        }
        else {
            Debug.Log($"[Achievements] Unlocking {achievement} ({index})");
            UnlockAchievement(achievement);
        }
    }

    /// <summary>
    /// Any finished chemlab reaction unlocks Let's Cook, and an Alcohol reaction also unlocks Party
    /// Time.
    /// </summary>
    private void OnProductCreated(WBench.ChemlabTable.ReactionType reactionType)
    {
        if (FreeplayStartConditions.AVAILABLE_ACHIEVEMENTS == 1)
        {
            UnlockAchievement(Achievement.ACHIEVEMENT_LETS_COOK);
            if (reactionType == WBench.ChemlabTable.ReactionType.Alcohol)
            {
                UnlockAchievement(Achievement.NEW_ACHIEVEMENT_PARTY_TIME);
            }
        }
    }

    /// <summary>
    /// Any repaired board unlocks Get Hands Dirty; the string argument is not read.
    /// </summary>
    private void OnRepairedBoard(string value)
    {
        if (FreeplayStartConditions.AVAILABLE_ACHIEVEMENTS == 1)
        {
            UnlockAchievement(Achievement.NEW_ACHIEVEMENT_GET_HANDS_DIRTY);
        }
    }

    /// <summary>
    /// Counts standalone pieces that have a power device reporting enough value and carry one of
    /// the three antenna names. At least five are needed: four such antennas return without
    /// unlocking.
    /// </summary>
    public void Check5GNetWork()
    {
        int antennaAmount = 0;
        
        foreach (PieceVitals pieceVitals in GameControllerSecond.Instance.allStandalonePieceVitals)
        {
            if(!pieceVitals.powerDevice || !pieceVitals.powerDevice.isEnoughValue()) continue;
            if(pieceVitals.BuildingPiece.Name == "Antenna_Small" || pieceVitals.BuildingPiece.Name == "Antenne_Medium" || pieceVitals.BuildingPiece.Name == "Antenne_Large")
            {
                antennaAmount++;
            }
        }

        if (antennaAmount <= 4) return;
        
        if (FreeplayStartConditions.AVAILABLE_ACHIEVEMENTS == 1)
        {
            UnlockAchievement(Achievement.NEW_ACHIEVEMENT_5G_NETWORK);
        }
    }

    /// <summary>
    /// Removes the handlers that Init added.
    /// </summary>
    private void OnDestroy()
    {
        WBench.ChemlabTable.OnReactionFinish -= OnProductCreated;
        
        GameEvents.Instance.OnBoardRepaired -= OnRepairedBoard;
    }

    /// <summary>
    /// Deletes the saved counters and every EnviroData entry whose tag contains Recipes; the
    /// death-type flags under playerProfile are kept.
    /// </summary>
    private static void ClearData() {
        ES2.Delete("GameData?tag=AchievementsProgress");
        string[] tags = ES2.GetTags("EnviroData");
        for (int i = 0; i < tags.Length; i++) {
            if (tags[i].Contains("Recipes")) {
                ES2.Delete("EnviroData?tag="+tags[i]);
            }
        }
    }
}
