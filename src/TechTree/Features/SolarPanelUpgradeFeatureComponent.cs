/*
 * Raises a solar panel device's day power rate by the feature's percentage, on a live unlock or
 * when a loaded save shows the feature learned. Awake caches valuePerHour as the base before save
 * data loads, so each application computes from that base and repeated calls give the same rate
 * instead of stacking.
 */
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival;
using UltimateSurvivalMod;

namespace TechTree.Features
{
    public class SolarPanelUpgradeFeatureComponent : FeatureUpgradeComponent
    {
        [SerializeField] private SinglePowerDevice singlePowerDevice;

        private float baseValuePerHourDay;

        private void Awake()
        {
            feature = MonoSingleton<GameControllerSecond>.Instance.PossibleFeatures.FindNecessaryFeature<
                MoreEfficientPowerFeature>();
            baseValuePerHourDay = singlePowerDevice.valuePerHour;

            DataManager.OnLoadDataAfter2xBuildings += OnSavedDataLoaded;

            Init();
        }

        /// <summary>
        /// Runs once per component: exceptions are logged, then the handler unsubscribes itself.
        /// </summary>
        private void OnSavedDataLoaded()
        {
            if (feature != null && feature.WasLearned)
            {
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
        protected override void OnFeatureUnlocked()
        {
            singlePowerDevice.SetValuePerHourDay(baseValuePerHourDay + FeaturesExtension.CalculatePercentage(feature, baseValuePerHourDay));
        }

        /// <summary>
        /// Removes the load hook in case the component is destroyed before the load event fires.
        /// </summary>
        private void OnDestroy()
        {
            DataManager.OnLoadDataAfter2xBuildings -= OnSavedDataLoaded;
        }
    }
}
