/*
 * Gives a fertilizer passive compost generation once a tech-tree feature is learned. From then on,
 * every hour event and forced hour event adds the feature's `PercentageModifier` to the linked
 * building's nitrogen.
 */
using System;
using TechTree.Features;
using UnityEngine;
using UltimateSurvival;
using UltimateSurvivalMod;

namespace Evlemex.OccupyMars.PlantSystem
{
    /*For normal functionality,
     * the techtree feature must be added to the normal PossibleFeatures list.
     * It must also be assigned to a technology in the tech tree.
     * */
    public class FertilizerAutoCompostGeneration : MonoBehaviour
    {
        [SerializeField]
        private Fertelizer fertelizer;

        private PassiveCompostGenerationFeature passiveCompostGenerationFeature;

        void Start()
        {
            passiveCompostGenerationFeature = MonoSingleton<GameControllerSecond>.Instance.PossibleFeatures.FindNecessaryFeature<PassiveCompostGenerationFeature>();
        
            // If the feature was already learned, the hour hooks are added immediately; otherwise
            // they wait for the unlock event.
            if (passiveCompostGenerationFeature.WasLearned)
            {
                OnFeatureLearned();
            }
            else
            {
                passiveCompostGenerationFeature.OnFeatureUnlocked += OnFeatureLearned;
            }
           
        }

        private void OnDestroy()
        {
            if(passiveCompostGenerationFeature != null)
            {
                passiveCompostGenerationFeature.OnFeatureUnlocked -= OnFeatureLearned;
            }

            // Removing handlers that were never added has no effect in C#, so this is correct
            // whether or not the feature was learned.
            MainTimeControler.HourUpdateEvent -= AddCompost;
            MainTimeControler.forceHourEvent -= AddCompost;
        }

        private void OnFeatureLearned()
        {
            MainTimeControler.HourUpdateEvent += AddCompost;
            MainTimeControler.forceHourEvent += AddCompost;
        }

        private void AddCompost()
        {
            // Until the fertilizer is assigned a building, hours pass without adding compost.
            if (fertelizer.BuildingWithPlants == null)
            {
                return;
            }
            try
            {
                // Errors during the addition are logged so that one failure does not break the
                // hour event chain.
                fertelizer.BuildingWithPlants.Nitrogen.Set(fertelizer.BuildingWithPlants.Nitrogen.Get() + passiveCompostGenerationFeature.PercentageModifier);
            }
            catch (Exception e)
            {
                Debug.LogError("Exception caught: " + e.Message);
                Debug.LogError("Stack Trace: " + e.StackTrace);
            }
        }
    }
}
