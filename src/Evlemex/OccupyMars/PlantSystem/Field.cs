/*
 * Field variant of a plant container, with both its soil cap and its terrain soil cap taken from
 * FIELD_MAX_SOIL. allSoilNeed tracks how much soil the planted field demands: it starts at 1,
 * rises by one per seated plant up to the cap, and falls by one per removed plant down to 1. When
 * that demand exceeds the actual soil, every place is hidden and CanSustainPlant fails. Grain
 * yield is spread over growth in three bands. Completed upgrades of a child UpgradableObject raise
 * grainBonus, which only the last band uses.
 */
using UnityEngine;
using Evlemex.OccupyMars.UI.Notification;
using UltimateSurvival;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.PlantSystem
{
	public class Field : BasePlantsContainer
	{
		/// <summary>
		/// Total grain change over the 0–30% growth band, spread evenly by
		/// getGrainBonusPerOneProcentGrow.
		/// </summary>
		public float grainBonusForSamplings = -0.5f;
		/// <summary>
		/// Total grain change over the 30–60% growth band.
		/// </summary>
		public float grainBonusForPlant = -0.3f;

		public delegate void EventHandlerField(Plant plant);
		public EventHandlerField OnSeededInField;

		/// <summary>
		/// without BasePlantsContainer suffix
		/// </summary>
		/// <returns>The type name.</returns>
		public override string getTypeName()
        {
            return "field";
        }

        public override int GetMaxSoilLevel()
        {
            return Values.GreenHouseValue.FIELD_MAX_SOIL;
        }

        public override int GetMaxTerrainSoilLevel()
        {
            return Values.GreenHouseValue.FIELD_MAX_SOIL;
        }

        public override void Awake()
        {
            base.Awake();
            // Subscribes only if a child UpgradableObject exists, including an inactive one.
            if (GetComponentInChildren<UpgradableObject>(true))
            {
                GetComponentInChildren<UpgradableObject>(true).OnUpgradeComplete += onUpgrade;
            }
            allSoilNeed = 1;
        }


        public void afterPlaceField()
        {
            UpgradableObject upgradable = GetComponentInChildren<UpgradableObject>(true);
            // Unsubscribing first keeps a single subscription even when Awake already added one;
            // this throws if no UpgradableObject child exists.
            upgradable.OnUpgradeComplete -= onUpgrade;//remove to add only 1 time
            upgradable.OnUpgradeComplete += onUpgrade;
        }

        public override void UpdateSoilLvl()
        {
            // Assumes the first place's parent is the floor and that the floor has a child named
            // "Plane"; if Find returns null, this line throws.
            Transform floor = placesForPlants[0].transform.parent;
            GameObject plane = floor.Find("Plane").gameObject;
            if (GetActualTerrainSoilLevel() == 0)
            {
                plane.GetComponent<MeshRenderer>().enabled = false;
            }
            else
            {
                plane.GetComponent<MeshRenderer>().enabled = true;
            }

            // Floor height is linear in soil level, with a float cast to avoid integer division;
            // for example, level 2 of 4 puts the floor halfway between minEarthPosition and
            // maxEarthPosition.
            floor.localPosition = new Vector3(floor.localPosition.x, 
                minEarthPosition + ((maxEarthPosition - minEarthPosition) * (GetActualTerrainSoilLevel() / (float)GetMaxTerrainSoilLevel())), 
                floor.localPosition.z);
        }

		/// <summary>
		/// on upgrade field, add bonus
		/// </summary>
		/// <param name="upgr"></param>
		public void onUpgrade(UpgradableObject upgr)
        {
            // Upgrade levels 0 and 1 each add 0.1; any other level adds nothing.
            if (upgr.actualUpgradeLvl == 0)
            {
                grainBonus += 0.1f;
            }
            else if(upgr.actualUpgradeLvl == 1)
            {
                grainBonus += 0.1f;
            }
        }

        /// <summary>
        /// field soil cant be regenerate so we take high of this
        /// </summary>
        /// <returns></returns>
        public override bool CanSustainPlant()
        {
			// Compares against the current soil level, not the terrain soil level.
			if ( GetActualSoilLevel() >= allSoilNeed)
				return true;
			return false;
		}

        public override float getGrainBonusPerOneProcentGrow(float currGrowStatus)
        {
            // Each band's total is divided by the band's width, so the per-percent values add up
            // to that total: 30 steps of -0.5/30 give -0.5 over 0–30, and 40 steps of
            // grainBonus/40 give grainBonus over 60–100.
            if (currGrowStatus < 30f)
            {
                return grainBonusForSamplings / 30f;
            }
            else if (currGrowStatus < 60f)
            {
                return grainBonusForPlant / 30f;
            }
            else
            {
                return grainBonus / 40f;
            }
        }
        public override void somethingWasDoneWithPalnt()
        {
            plantController.updateFieldPanel();
        }

        public override void plantSeated(Plant plant, IPlanter planter)
        {
            // Demand is raised and capped before base.plantSeated runs.
            allSoilNeed += 1;
            
            if(allSoilNeed > GetMaxSoilLevel())
            {
                allSoilNeed = GetMaxSoilLevel();
            }

            base.plantSeated(plant, planter);
            // Once demand passes the actual soil, every place is hidden, not just the new one.
            if (allSoilNeed > GetActualSoilLevel())
            {
                for (int i = 0; i < placesForPlants.Count; i++)
                {
                    placesForPlants[i].SwitchVisibility(false, GetActualMaxStagePlant());
                }
            }
            if(OnSeededInField != null)
			{
                OnSeededInField(plant);
			}
        }
        
        public override void plantRemoved(Plant plant)
        {
            // Floored at 1, matching the starting value set in Awake.
            allSoilNeed -= 1;
            
            if(allSoilNeed < 1)
            {
                allSoilNeed = 1;
            }

			base.plantRemoved(plant);
        }
    }
}
