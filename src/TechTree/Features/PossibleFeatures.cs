/*
 * Holds the scene's tech-tree Feature components and hands them out by exact type, with one
 * wrapper method per feature that looks it up and unlocks it. In the editor, OnValidate rebuilds
 * the list from the Feature components on this object and its children, so the hierarchy decides
 * which features exist. Each wrapper carries ContextMenu so it shows in the component's inspector
 * menu, and many also carry a Cheat attribute. The level and featureName arguments go to the
 * matching Unlock overload.
 */
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Evlemex.DevConsole;

namespace TechTree.Features
{
    [Cheatable(isStatic: true)]
    public class PossibleFeatures : SerializedMonoBehaviour
    {
        [SerializeField] private List<Feature> features;

        /// <summary>
        /// Wraps the live list without copying, so callers see later changes but cannot add or
        /// remove entries.
        /// </summary>
        public IReadOnlyCollection<Feature> Features => features.AsReadOnly();

        private void OnValidate()
        {
            if (features == null)
            {
                features = new List<Feature>();
            }

            // The list is replaced on every validation, so inspector edits are overwritten;
            // GetComponentsInChildren skips inactive objects by default, so a feature on a
            // disabled child is left out.
            features = GetComponentsInChildren<Feature>().ToList();
        }

        /// <summary>
        /// Compares GetType() with typeof(T) exactly, so a subclass of T does not match; the first
        /// hit in list order wins, and a miss logs a warning and returns null.
        /// </summary>
        public T FindNecessaryFeature<T>() where T : Feature
        {
            foreach (Feature feature in features)
            {
                if (feature.GetType() == typeof(T))
                {
                    return feature as T;
                }
            }

            Debug.LogWarning("Feature was not found");

            return default;
        }

        [ContextMenu("Unlock Automatic Grab")]
        [Cheat("Unlock Automatic Grab", "Feature")]
        public void UnlockAutomaticGrab()
        {
            // Like every wrapper here, calls Unlock straight on the lookup result, so it needs a
            // feature of exactly that type in the list.
            FindNecessaryFeature<AutomaticPickingCrainFeature>().Unlock();
        }

        [ContextMenu("Unlock Faster Cleaning")]
        [Cheat("Unlock Faster Cleaning", "Feature")]
        public void UnlockFasterCleaning()
        {
            FindNecessaryFeature<FasterCleaningSpeedFeature>().Unlock();
        }

        [ContextMenu("Unlock Faster Grow")]
        [Cheat("Unlock Faster Grow", "Feature", new string[] { "first argument is int, which means level, range 1:2" })]
        public void UnlockFasterGrow(int level)
        {
            // level goes to Unlock unchanged; the 1 to 2 range in the Cheat description is not
            // checked here.
            FindNecessaryFeature<FasterGrowFeature>().Unlock(level);
        }

        [ContextMenu("Unlock Fast Charging")]
        [Cheat("Unlock Fast Charging", "Feature")]
        public void UnlockHangerFastCharging()
        {
            FindNecessaryFeature<HangarFastChargingFeature>().Unlock();
        }

        [ContextMenu("Unlock More Efficient Power Feature")]
        [Cheat("Unlock More Efficient Power Feature", "Feature")]
        public void UnlockMoreEfficientPower(int level)
        {
            FindNecessaryFeature<MoreEfficientPowerFeature>().Unlock(level);
        }

        [ContextMenu("Unlock Player Health Regeneration")]
        [Cheat("Unlock Player Health Regeneration", "Feature")]
        public void UnlockPlayerHealthRegeneration()
        {
            FindNecessaryFeature<PlayerHealthRegenerationFeature>().Unlock();
        }

        [ContextMenu("Unlock Player Stamina Regeneration")]
        [Cheat("Unlock Player Stamina Regeneration", "Feature")]
        public void UnlockPlayerStamina()
        {
            FindNecessaryFeature<PlayerStaminaRegenerationFeature>().Unlock();
        }

        [ContextMenu("Unlock Radiation Shielding Suit")]
        [Cheat("Unlock Radiation Shielding Suit", "Feature")]
        public void UnlockRadiationShieldingSuit()
        {
            FindNecessaryFeature<RadiationShieldingSuitFeature>().Unlock();
        }

        [ContextMenu("Unlock Slower Withering")]
        [Cheat("Unlock Slower Withering", "Feature", new string[] { "first argument is int, which means level, range 1:2" })]
        public void UnlockSlowerWithering(int level)
        {
            FindNecessaryFeature<SlowerWitheringFeature>().Unlock(level);
        }

        [ContextMenu("Unlock Teleporting Vehicle")]
        [Cheat("Unlock Teleporting Vehicle", "Feature")] 
        public void UnlockTeleportingVehicle()
        {
            FindNecessaryFeature<TeleportingVehiclesFeature>().Unlock();
        }
        [ContextMenu("Unlock Passive Compost")]
        [Cheat("Unlock Passive Compost", "Feature")]
        public void UnlockPassiveCompostGeneration()
        {
            FindNecessaryFeature<PassiveCompostGenerationFeature>().Unlock();
        }
        [ContextMenu("Unlock Customization")]
        public void UnlockCustomization(string featureName)
        {
            // featureName chooses what CustomizationFeature unlocks and is passed through without
            // checks.
            FindNecessaryFeature<Features.CustomizationFeature>().Unlock(featureName);
        }
        /// <summary>
        /// This wrapper and every one below it has a ContextMenu entry but no Cheat attribute.
        /// </summary>
        [ContextMenu("Unlock Genetic Engineering")]
        public void UnlockGeneticEngineering()
        {
            FindNecessaryFeature<GeneticEngineeringFeature>().Unlock();
        }
        [ContextMenu("Unlock Radio Base Control")]
        public void UnlockRadioBaseControl()
        {
            FindNecessaryFeature<RadioBaseControllFeature>().Unlock();
        }
        [ContextMenu("Unlock Vehicles Long Range Control")]
        public void UnlockVehiclesLongRangeControl()
        {
            FindNecessaryFeature<VehiclesLongRangeControlFeature>().Unlock();
        }
        [ContextMenu("Unlock Additional Controler Range")]
        public void UnlockAdditionalControlerRange()
        {
            FindNecessaryFeature<AdditionalControlerRangeFeature>().Unlock();
        }
        [ContextMenu("Unlock Large Convertible Accumulator")]
        public void UnlockLargeConvertibleAccumulator()
        {
            FindNecessaryFeature<LargeConvertibleAccumulatorFeature>().Unlock();
        }
        [ContextMenu("Unlock Small Convertible Accumulator")]
        public void UnlockSmallConvertibleAccumulator()
        {
            FindNecessaryFeature<SmallConvertibleAccumulatorFeature>().Unlock();
        }
        [ContextMenu("Unlock Remove Damage From Cold")]
        public void UnlockRemoveDamageFromCold()
        {
            FindNecessaryFeature<RemoveDamageFromColdFeature>().Unlock();
        }
        [ContextMenu("Unlock Heavy Suit")]
        public void UnlockHeavySuit()
        {
            FindNecessaryFeature<HeavySuitFeature>().Unlock();
        }
        [ContextMenu("Unlock Detection In Rover")]
        public void UnlockDetectionInRover()
        {
            FindNecessaryFeature<DetectorInRoverFeature>().Unlock();
        }
        [ContextMenu("Unlock Small Miner in Detector")]
        public void UnlockSmallMinerDetector()
        {
            FindNecessaryFeature<SmallMinerDetectorFeature>().Unlock();
        }
        [ContextMenu("Unlock Big Miner in Detector")]
        public void UnlockBigMinerDetector()
        {
            FindNecessaryFeature<BigMinerDetectorFeature>().Unlock();
        }
    }
}
