/*
 * Compares stored oxygen, water and food with serialized thresholds. It ends or restarts the three
 * collection missions under "PrepareBaseForColonist", and ends that parent mission once all three
 * are finished. Start hooks campaign init, and Init runs only while the parent can still be ended.
 * Init then subscribes to the ten-minute tick, the forced end event and food storage changes, and
 * caches the missions so the Refresh methods can write stored and needed amounts into their
 * objective text. Oxygen and water are checked on time events, food on storage changes.
 */
using System;
using UnityEngine;
using UltimateSurvivalMod;
using Evlemex.OccupyMars.QuestSystem;
using Evlemex.QuestSystem;
using UltimateSurvival;

public class CheckMissionBuildBase : MonoBehaviour
{
    /// <summary>
    /// Thresholds are compared with &gt;=, so an exact match counts as enough: with requiredWater
    /// 100 and 100 stored, the water mission ends.
    /// </summary>
    [SerializeField] private float requiredOxygen;
    [SerializeField] private float requiredWater;
    [SerializeField] private float requiredFood;

    private QuestController questController;
    /// <summary>
    /// Set in Init; the Refresh methods dereference these, so they can only run after Init.
    /// </summary>
    private Mission storeOxygen;
    private Mission storeWater;
    private Mission storeFood;

    private void Start()
    {
        questController = MonoSingleton<QuestController>.Instance;
        questController.OnCampaignInit += CampaingneInit;
    }

    private void CampaingneInit()
    {
        // Once the parent mission can no longer be ended, Init is skipped, no handlers are
        // attached and the objective numbers stop updating.
        if (questController.CheckCanSetEnd("PrepareBaseForColonist"))
        {
            Init();
        }
    }

    /// <summary>
    /// Each call adds the three handlers again, since nothing checks for an earlier subscription.
    /// </summary>
    public void Init()
    {
        MainTimeControler.after10MinuteUpdateEvent += CheckStoredSubstance;
        MainTimeControler.forceOnEndEvent += CheckStoredSubstance;
        // Food is tracked through storage changes, which is why CheckStoredSubstance leaves food
        // alone.
        MonoSingleton<GameControllerSecond>.Instance.foodManager.OnSorageChange += CheckStoredFood;

        storeOxygen = questController.GetMission("CollectOxygenForColonist");
        RefreshOxygenOvjectives();
        storeWater = questController.GetMission("CollectWaterForColonist");
        RefreshWaterObjectives();
        storeFood = questController.GetMission("StoreFoodForColonist");
        RefreshFoodObjectives();
    }

    private void RefreshOxygenOvjectives()
    {
        // The "..stored.." and "..need.." placeholders in the objective format receive the current
        // and required amounts.
        storeOxygen.objectivesFormat.SetValue("..stored..", MainTimeControler.waterManager.allMagazineOxygen);
        storeOxygen.objectivesFormat.SetValue("..need..", requiredOxygen);
    }

    private void RefreshWaterObjectives()
    {
        storeWater.objectivesFormat.SetValue("..stored..", MainTimeControler.waterManager.allMagazineWater);
        storeWater.objectivesFormat.SetValue("..need..", requiredWater);
    }

    private void RefreshFoodObjectives()
    {
        storeFood.objectivesFormat.SetValue("..stored..", MonoSingleton<GameControllerSecond>.Instance.foodManager.GetStorageFoods());
        storeFood.objectivesFormat.SetValue("..need..", requiredFood);
    }

    private void CheckStoredSubstance()
    {
        try
        {
            // Oxygen can flip both ways: reaching the threshold ends the mission and dropping
            // below restarts an ended one, each only while the parent mission is still open.
            if (MainTimeControler.waterManager.allMagazineOxygen >= requiredOxygen)
            {
                if (!questController.CheckIsEnd("CollectOxygenForColonist") && questController.CheckCanSetEnd("PrepareBaseForColonist"))
                {
                    questController.QuestEnd("CollectOxygenForColonist");
                }
            }
            else
            {
                if (questController.CheckIsEnd("CollectOxygenForColonist") && questController.CheckCanSetEnd("PrepareBaseForColonist"))
                {
                    RestartMission(storeOxygen);
                }
            }
            RefreshOxygenOvjectives();


            // Water follows the same rule as oxygen, with its own threshold and mission.
            if (MainTimeControler.waterManager.allMagazineWater >= requiredWater)
            {
                if (!questController.CheckIsEnd("CollectWaterForColonist") && questController.CheckCanSetEnd("PrepareBaseForColonist"))
                {
                    questController.QuestEnd("CollectWaterForColonist");
                }
            }
            else
            {
                if (questController.CheckIsEnd("CollectWaterForColonist") && questController.CheckCanSetEnd("PrepareBaseForColonist"))
                {
                    RestartMission(storeWater);
                }
            }
            RefreshWaterObjectives();

            // After both substance missions are updated, the parent ends if food is already done
            // too.
            CheckMissionBuidBase();
            QuestDisplayer.Instance.UpdateObjectives();
        }

        catch (Exception e)
        {
            // Exceptions are logged here instead of propagating into the time-controller event
            // that called this.
            Debug.LogError("Exception caught: " + e.Message);
            Debug.LogError("Stack Trace: " + e.StackTrace);
        }
    }

    private void CheckStoredFood()
    {
        // Unlike oxygen and water, food ends its mission without checking the parent state or
        // whether it is already ended.
        if (MonoSingleton<GameControllerSecond>.Instance.foodManager.GetStorageFoods() >= requiredFood)
        {
            questController.QuestEnd("StoreFoodForColonist");
            CheckMissionBuidBase();
        }
        else
        {
            if (questController.CheckIsEnd("StoreFoodForColonist"))
            {
                RestartMission(storeFood);
            }
        }
        RefreshFoodObjectives();
        QuestDisplayer.Instance.UpdateObjectives();
    }

    private void CheckMissionBuidBase()
    {
        // The parent ends only when all three missions are ended and the controller still allows
        // ending it.
        if (questController.CheckIsEnd("CollectOxygenForColonist")
                   && questController.CheckIsEnd("CollectWaterForColonist")
                   && questController.CheckIsEnd("StoreFoodForColonist")
                   && questController.CheckCanSetEnd("PrepareBaseForColonist"))
        {
            questController.QuestEnd("PrepareBaseForColonist");
        }
    }

    private void RestartMission(Mission missionToRestart)
    {
        // Clears the ended flag before handing the mission back to the controller to start again.
        missionToRestart.MissionIsEnded = false;
        questController.StartMission(missionToRestart);
    }

    private void UnloadEvents()
    {
        MainTimeControler.after10MinuteUpdateEvent -= CheckStoredSubstance;
        MainTimeControler.forceOnEndEvent -= CheckStoredSubstance;
        // The singleton is checked first because it may already be gone when this object is
        // destroyed.
        if (MonoSingleton<GameControllerSecond>.Instance)
        {
            MonoSingleton<GameControllerSecond>.Instance.foodManager.OnSorageChange -= CheckStoredFood;
        }
        // Safe even if Init never ran, since removing a handler that was never added leaves a C#
        // event unchanged.
        questController.OnCampaignInit -= CampaingneInit;
    }

    private void OnDestroy()
    {
        UnloadEvents();
    }
}
