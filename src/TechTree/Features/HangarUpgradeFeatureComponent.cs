/*
 * Raises a hangar power device's day and night charging rates by the feature's percentage, either
 * on a live unlock or when a loaded save shows it learned. Awake caches the current and initial
 * rates as bases before save data arrives, so every application computes from those bases instead
 * of stacking on earlier boosts. The load hook runs once and unsubscribes itself. For saves older
 * than version 34, a second one-shot hook clamps loaded rates down to the initial rates.
 */
using Evlemex.OccupyMars.Vehicles;
using UltimateSurvivalMod;
using UltimateSurvival;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TechTree.Features
{
    public class HangarUpgradeFeatureComponent : FeatureUpgradeComponent
    {
        [SerializeField] private SinglePowerDevice singlePowerDevice;

        private float baseValuePerHourDay;
        private float baseValuePerHourNight;
        private float baseInitialValuePerHourDay;
        private float baseInitialValuePerHourNight;

        private void Awake()
        {
            feature = MonoSingleton<GameControllerSecond>.Instance.PossibleFeatures.FindNecessaryFeature
                <HangarFastChargingFeature>();

            baseValuePerHourDay = singlePowerDevice.GetValuePerHourDay();
            baseValuePerHourNight = singlePowerDevice.GetValuePerHourNight();

            baseInitialValuePerHourDay = singlePowerDevice.InitialValuePerHourDay;
            baseInitialValuePerHourNight = singlePowerDevice.InitialValuePerHourNight;

            DataManager.OnLoadDataAfter2xBuildings += OnSavedDataLoaded;

            // A SaveVersion that is null or not an int skips the clamp hook.
            if (DataManager.Instance.SaveFileManager.SaveVersion is int currentSaveFile)
            {
                if (currentSaveFile < 34)
                    DataManager.OnLoadDataAfter2xBuildings += ValidateSaveVersion_34;
            }

            Init();
        }

        private void OnSavedDataLoaded()
        {
            if (feature != null && feature.WasLearned)
            {
                // Exceptions are logged and swallowed so the handler still unsubscribes below.
                try
                {
                    OnFeatureUnlocked();
                }
                catch (Exception ex)
                {
                    Debug.LogError($"Exception caught: {ex.Message}");
                    Debug.LogError($"Stack Trace: {ex.StackTrace}");
                }

            }

            DataManager.OnLoadDataAfter2xBuildings -= OnSavedDataLoaded;
        }

        // Clamps the charging rates loaded from saves older than version 34
        // to the initial charging rates
        private void ValidateSaveVersion_34()
        {
            // Example: a loaded day rate of 150 with an initial day rate of 120 becomes 120; a
            // rate at or below the initial value is kept.
            singlePowerDevice.SetValuePerHourDay(Mathf.Min(singlePowerDevice.GetValuePerHourDay(), singlePowerDevice.InitialValuePerHourDay));
            singlePowerDevice.SetValuePerHourNight(Mathf.Min(singlePowerDevice.GetValuePerHourNight(), singlePowerDevice.InitialValuePerHourNight));

            DataManager.OnLoadDataAfter2xBuildings -= ValidateSaveVersion_34;
        }

        protected override void OnFeatureUnlocked()
        {
            // Current rates change only outside a data load and only when the device has no hub or
            // cable, or that cable's far end has no hub; the initial rates rise in every case.
            // Example: if CalculatePercentage returns 20 for a base of 100, the rate becomes 120.
            if (!DataManager.isLoadData)
            {
                if (singlePowerDevice.inHub == null || singlePowerDevice.inHub.pluggedDragCable.Count == 0 || singlePowerDevice.inHub.pluggedDragCable[0] == null || singlePowerDevice.inHub.pluggedDragCable[0].secondDragCable.connectedHub == null) {
                    singlePowerDevice.SetValuePerHourDay(baseValuePerHourDay + FeaturesExtension.CalculatePercentage(feature, baseValuePerHourDay));
                    singlePowerDevice.SetValuePerHourNight(baseValuePerHourNight + FeaturesExtension.CalculatePercentage(feature, baseValuePerHourNight));
                }
            }
            singlePowerDevice.InitialValuePerHourDay = baseInitialValuePerHourDay + FeaturesExtension.CalculatePercentage(feature, baseInitialValuePerHourDay);
            singlePowerDevice.InitialValuePerHourNight = baseInitialValuePerHourNight + FeaturesExtension.CalculatePercentage(feature, baseInitialValuePerHourNight);
        }

        private void OnDestroy()
        {
            // Removing a handler already removed does nothing, so this is harmless whichever load
            // hooks already ran.
            DataManager.OnLoadDataAfter2xBuildings -= OnSavedDataLoaded;
            DataManager.OnLoadDataAfter2xBuildings -= ValidateSaveVersion_34;
            // The engine calls only this OnDestroy, not the base class's, so the unlock handler
            // Init added is removed here.
            feature.OnFeatureUnlocked -= OnFeatureUnlocked;
        }
    }
}
