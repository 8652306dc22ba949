/*
 * Manages a dome growing field whose planting capacity is governed by soil. Each plant raises the
 * soil requirement `allSoilNeed`: by 9 for large plants (max stage 4 or more) and by 1 otherwise.
 * Removing a plant lowers it again, never below 9. When the field holds less soil than it needs,
 * seeding places are hidden and `CanSustainPlant` reports false. The earth mesh height follows the
 * dome's soil level. Scene-placed plants are moved into their places on `ObjectInitialize`, and
 * their water and power are registered with the plant controller's devices.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Evlemex.OccupyMars.PlantSystem
{
    public class DomeField : BasePlantsContainer
    {
        /// <summary>
        /// These three values are the total grain bonus for each growth band.
        /// `getGrainBonusPerOneProcentGrow` spreads them over 30, 30 and 40 percent of growth.
        /// </summary>
        [SerializeField]
        protected float grainBonusForIStage = -0.65f;
        [SerializeField]
        protected float grainBonusForIIStage = -0.45f;
        [SerializeField]
        protected float grainBonusForIIIStage = -0.2f;

        /// <summary>
        /// Filled from child objects by `LoadPlacesForPlants`. `PrepareForSeedTool` uses it for
        /// plants of stage 4 and above.
        /// </summary>
        protected List<PlaceForPlantGroup> placesForPlantGropus = new List<PlaceForPlantGroup>();

        /// <summary>
        /// Guards `Awake` so that a second call does nothing.
        /// </summary>
        bool initialized;

        [SerializeField]
        protected Transform earthPlane;
        [SerializeField]
        protected Dome dome;
        [SerializeField]
        protected int maxSoilLevel;

        public override string getTypeName()
        {
            return "domeField";
        }

        public override int GetMaxSoilLevel()
        {
            return maxSoilLevel;
        }

        public override int GetActualTerrainSoilLevel()
        {
            return dome.GetActualSoilLevel();
        }

        public override int GetMaxTerrainSoilLevel()
        {
            return dome.MaxSoilLevel;
        }

        /// <summary>
        /// Returns at once on a repeat call. Without the guard, `base.Awake` would run again and
        /// `allSoilNeed` would be reset to 9 while plants are seated.
        /// </summary>
        public override void Awake()
        {
            if (initialized)
            {
                return;
            }

            initialized = true;

            base.Awake();

            // Set after `base.Awake`, so 9 is the value that remains. This is the baseline that
            // `plantRemoved` clamps back to.
            allSoilNeed = 9;
        }

        /// <summary>
        /// Returns a per-percent share of the band the plant is in. For example, at 45 percent
        /// growth the result is -0.45 / 30 = -0.015. Summed over 30 to 60 percent, that gives the
        /// full -0.45. Values of 100 or more fall through to `grainBonus` / 100.
        /// </summary>
        public override float getGrainBonusPerOneProcentGrow(float currGrowStatus)
        {
            if(currGrowStatus < 30)
                return grainBonusForIStage / 30f;
            if(currGrowStatus < 60)
                return grainBonusForIIStage / 30f;
            if (currGrowStatus < 100)
                return grainBonusForIIIStage / 40f;

            return grainBonus / 100f;
        }

        public override void somethingWasDoneWithPalnt()
        {
            plantController.updateDomeFieldPanel();
        }

        /// <summary>
        /// Plants below stage 4 use the base behaviour. Larger plants are only offered places when
        /// the soil is sufficient and the species matches. A container that already has a species
        /// accepts only seeds of that species.
        /// </summary>
        protected override void PrepareForSeedTool(bool toolIsActive, int plantMaxStage, string specieName)
        {
            if (plantMaxStage < 4)
            {
                base.PrepareForSeedTool(toolIsActive, plantMaxStage, specieName);
                return;
            }

            if (!CanSustainPlant())
            {
                return;
            }

            if (mySpecieName != "" && mySpecieName != specieName)
            {
                return;
            }

            if (toolIsActive)
            {
                for (int i = 0; i < placesForPlantGropus.Count; i++)
                {
                    // Each group is enabled before its master place refreshes the highlight for
                    // this stage.
                    placesForPlantGropus[i].enabled = true;
                    placesForPlantGropus[i].GetMasterPlaceForPlant().RefreshHighlightPlace(plantMaxStage);
                }
            }
            else
            {
                for (int i = 0; i < placesForPlantGropus.Count; i++)
                {
                    placesForPlantGropus[i].GetMasterPlaceForPlant().SwitchVisibility(false, plantMaxStage);
                }
            }
        }

        protected override void LoadPlacesForPlants()
        {
            base.LoadPlacesForPlants();

            // Adds to the list without clearing it, so a second call would append the groups
            // again.
            GetComponentsInChildren(true, placesForPlantGropus);
        }

        [SerializeField]
        protected List<Light> lights = new List<Light>();
        /// <summary>
        /// A static scratch buffer shared by all instances. It is cleared before each
        /// `GetMaterials` call so that only the current renderer's materials are in it.
        /// </summary>
        private static List<Material> emissionMaterials = new List<Material>();

        public override void enableLight(float value)
        {
            for(var i =0; i < lights.Count; i++)
            {
                lights[i].enabled = true;
            }

            for(int i = 0; i < lightRenderers.Count; i++)
            {
                emissionMaterials.Clear();
                lightRenderers[i].GetMaterials(emissionMaterials);

                // Requires each light renderer to have at least two materials. The second one gets
                // the emissive colour.
                emissionMaterials[1].SetColor("_emissColor", Color.white);
            }
        }

        public override void disableLight()
        {
            for (var i = 0; i < lights.Count; i++)
            {
                lights[i].enabled = false;
            }

            for (int i = 0; i < lightRenderers.Count; i++)
            {
                emissionMaterials.Clear();
                lightRenderers[i].GetMaterials(emissionMaterials);

                emissionMaterials[1].SetColor("_emissColor", Color.black);
            }
        }

        /// <summary>
        /// The base electricity check, which can cause withering, runs only while the power manager
        /// cannot produce energy.
        /// </summary>
        protected override void CheckPlantConditionElectricity(ref float devider, ref float returning, ref bool isWithering)
        {
            if (!MainTimeControler.powerManager.canProduceEnergy)
            {
                base.CheckPlantConditionElectricity(ref devider, ref returning, ref isWithering);
            }
        }

        public override void UpdateSoilLvl()
        {
            // Linearly interpolates the earth height. For example, with min 0, max 1 and soil 5 of
            // 10, y becomes 0.5. The float cast keeps the ratio fractional; integer division would
            // give only 0 or 1.
            earthPlane.localPosition = new Vector3(
                                earthPlane.localPosition.x,
                                minEarthPosition + (maxEarthPosition - minEarthPosition) * (((float)GetActualTerrainSoilLevel()) / GetMaxTerrainSoilLevel()),
                                earthPlane.localPosition.z);
        }

        public override bool CanSustainPlant()
        {
            // Compares this container's own soil with the requirement, not the dome's terrain
            // soil.
            if (GetActualSoilLevel() >= allSoilNeed)
                return true;
            else
                return false;
        }

        public override void plantSeated(Plant plant, IPlanter planter)
        {
            // The planter is notified before the base registers the plant.
            if (planter != null)
                planter.OnPlanted();

            base.plantSeated(plant, planter);

            // Checked after `base.plantSeated`, so the new plant's stage counts toward the field's
            // max stage.
            if (GetActualMaxStagePlant() >= 4)
            {
                allSoilNeed += 9;

                // The cap is rounded down to a multiple of 9. For example, a max of 40 gives 40 -
                // 40 % 9 = 36.
                if (allSoilNeed > GetMaxSoilLevel())
                    allSoilNeed = GetMaxSoilLevel() - GetMaxSoilLevel() % 9;
            }
            else
            {
                allSoilNeed += 1;

                if (allSoilNeed > GetMaxSoilLevel())
                    allSoilNeed = GetMaxSoilLevel();
            }

            // When soil no longer covers the raised requirement, every place is hidden so that no
            // further seeding is offered.
            if (allSoilNeed > GetActualSoilLevel())
            {
                for (int i = 0; i < placesForPlants.Count; i++)
                {
                    placesForPlants[i].SwitchVisibility(false, GetActualMaxStagePlant());
                }
            }
        }

        /// <summary>
        /// The decrement is chosen from the max stage before `base.plantRemoved` runs, so the
        /// removed plant still counts. The result is clamped at the baseline of 9.
        /// </summary>
        public override void plantRemoved(Plant plant)
        {
            if (GetActualMaxStagePlant() >= 4)
            {
                allSoilNeed -= 9;
            }
            else
            {
                allSoilNeed -= 1;
            }

            if (allSoilNeed < 9)
                allSoilNeed = 9;

            base.plantRemoved(plant);
        }

        public override void ObjectInitialize()
        {
            // Only scene-authored fields rebuild plants here.
            if (!initializeFromScene)
                return;

            Plant[] plants = GetComponentsInChildren<Plant>(true);
            for (int i = 0; i < plants.Length; i++)
            {
                PlaceForPlant place = plants[i].GetComponentInParent<PlaceForPlant>();
                if (place)
                {
                    // Growth is read before `SetPlantProperties` resets it, then replayed through
                    // `grow`.
                    float targetGrowth = plants[i].growStatusFloatRange.Current; //in this time the current value is set. then current value is reseted

                    plants[i].SetPlantProperties(0, 0, 0);
                    place.MovePlantFromCrate(plants[i], null);

                    // A target below the minimum gets a random value between min and max - 1.
                    if (targetGrowth < plants[i].growStatusFloatRange.Min)
                        targetGrowth = UnityEngine.Random.Range(plants[i].growStatusFloatRange.Min, plants[i].growStatusFloatRange.Max - 1);

                    plants[i].activateFruits(false);
                    plants[i].grow(targetGrowth); //grow to the target value 

                    // Water accumulates across plants, and `allWaterGet` is recomputed from the
                    // running total.
                    water += plants[i].water;
                    allWaterGet = water / 6f;

                    // `power` takes the value of the most recently processed plant rather than a
                    // sum.
                    power = plants[i].power;
                    allPowerGet = power / 6f;

                    // Soil is added per plant using the field's max stage at that moment, which
                    // mirrors the `plantSeated` rule of 9 or 1.
                    if (GetActualMaxStagePlant() >= 4)
                    {
                        soil += 9;
                    }
                    else
                    {
                        soil += 1;
                    }
                }
                else
                {
                    // Plants not inside a place are removed.
                    Destroy(plants[i].gameObject);
                }
            }

            //register water spend for plants
            plantController.waterDevice.AddValuePerHourDay(water);
            plantController.waterDevice.AddValuePerHourNight(water);

            // The section is recalculated after day and night water use are both registered.
            plantController.waterDevice.getSection().Recalculate();

            plantController.powerDevice.AddPowerUsedByDevice(power, power, true);

            // Run last so the earth height reflects the dome soil.
            UpdateSoilLvl();
        }
    }
}
