/*
 * Runs one plant container: it collects its child PlaceForPlant slots, sums the water, nitrogen
 * and power needs of the plants seeded in it, and compares those needs with the supply it
 * receives. Awake subscribes to the build-complete event. BuildFinish then swaps that subscription
 * for the seed tool event, which highlights or hides the slots. plantSeated and plantRemoved keep
 * the need totals and the plant count in step. Each UpdateAllPlants call turns water, power,
 * nitrogen and room temperature into a growth factor, then either grows and heals the plants or
 * drains their durability. onSave and onLoad persist the supply values, soil and plants through
 * ES2 under a key built from segmentId and the piece ID.
 */
using UnityEngine;
using UltimateSurvival;
using System.Collections.Generic;
using UltimateSurvival.Building;
using Evlemex.OccupyMars.IntroBaseNewSystem;
using UltimateSurvivalMod;
using TechTree.Features;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.PlantSystem
{
	public class BasePlantsContainer : MonoBehaviour, IObjectInitializer
	{
		public delegate void PlantEvent(string value);

		public delegate void PlantInFieldEvent(string value);

		public delegate void OnCompleteBuild(BuildingPiece piece);

		public PlantEvent OnPlantWasSeeded;

		/// <summary>
		/// When true, ObjectInitialize adopts plants authored under this object in the scene, and
		/// ObjectInitializeOnLoad destroys them instead.
		/// </summary>
		[SerializeField]
		protected bool initializeFromScene;

		public BuildStepByStep buildStepByStep;

		/// <summary>
		/// Raw supply value; LoadV2 and ObjectInitialize store a sixth of it in allWaterGet, so
		/// water 12 gives allWaterGet 2.
		/// </summary>
		public float water;

		public float nitrogen;

		public float power;

		public int soil;

		/// <summary>
		/// Summed need of all seeded plants; plantSeated and plantRemoved move it by one average
		/// share per plant.
		/// </summary>
		public float allWaterNeed;

		public float allNitrogenNeed;

		public float allPowerNeed;

		public float allSoilNeed;

		public float allOxygenNeed;

		public float allWaterGet;

		public float allNitrogenGet;

		public float allPowerGet;

		/// <summary>
		/// Grow status that counts as finished for this container; plantSeated compares each
		/// plant's range max against it to choose which stage's needs to use.
		/// </summary>
		public float maxGrowStatus;

		public int index;

		/// <summary>
		/// Divisor for the average share in plantSeated and plantRemoved, so it must match the
		/// number of seeded plants.
		/// </summary>
		public int plantsCount;

		/// <summary>
		/// An empty value lets the seed tool highlight slots for any species; plantRemoved clears
		/// it when the last plant leaves.
		/// </summary>
		public string mySpecieName = "";

		public BasePlantController plantController;

		public float minEarthPosition;

		public float maxEarthPosition;

		public Color IndicatorFreeColor;

		public Color IndicatorOccupiedColor;

		public BuildingPiece buildingPiece;

		public OnCompleteBuild onCompleteBuild;

		/// <summary>
		/// Cooldown for the close-to-wither alert: it is set to 19 and lowered once per
		/// UpdateAllPlants call, so that alert fires at most once every 19 calls.
		/// </summary>
		protected int witheringCounter;

		[SerializeField]
		protected int segmentId;

		protected List<PlaceForPlant> placesForPlants = new List<PlaceForPlant>();

		public List<MeshRenderer> lightRenderers = new List<MeshRenderer>();

		public List<ParticleSystem> lightParticle = new List<ParticleSystem>();

		public List<ParticleSystem> waterParticle = new List<ParticleSystem>();

		private global::TechTree.Features.SlowerWitheringFeature slowerWitheringFeature;

		private bool waterParticlePlayed;

		[SerializeField]
		protected float grainBonus = 0.05f;

		/// <summary>
		/// -1 means no stage limit is set; it returns to -1 when the last plant is removed.
		/// </summary>
		protected int actualMaxStagePlant = -1;

		public List<PlaceForPlant> PlacesForPlants
		{
			get
			{
				return placesForPlants;
			}
			set
			{
				placesForPlants = value;
			}
		}

		public virtual int GetActualSoilLevel()
		{
			return soil;
		}

		public virtual int GetMaxSoilLevel()
		{
			return 0;
		}

		public virtual int GetActualTerrainSoilLevel()
		{
			return soil;
		}

		public virtual int GetMaxTerrainSoilLevel()
		{
			return 0;
		}

		public int GetActualMaxStagePlant()
		{
			return actualMaxStagePlant;
		}

		public void SetActualMaxStagePlant(int value)
		{
			actualMaxStagePlant = value;
		}

		public void ResetActualMaxStagePlant()
		{
			actualMaxStagePlant = -1;
		}

		/// <summary>
		/// buildStepByStep must already be assigned, because the subscription happens before any
		/// other setup.
		/// </summary>
		public virtual void Awake()
		{
			buildStepByStep.OnBuildComplete += BuildFinish;
			LoadPlacesForPlants();
		}

		private void Start()
		{
			slowerWitheringFeature = MonoSingleton<GameControllerSecond>.Instance.PossibleFeatures.FindNecessaryFeature<global::TechTree.Features.SlowerWitheringFeature>();
		}

		/// <summary>
		/// Fills the list with slots from all children, inactive ones included, and links each slot
		/// back to this container.
		/// </summary>
		protected virtual void LoadPlacesForPlants()
		{
			GetComponentsInChildren(true, placesForPlants);
			foreach (PlaceForPlant placesForPlant in placesForPlants)
			{
				placesForPlant.parentPlantsContainer = this;
			}
		}

		/// <summary>
		/// Unsubscribes so the callback runs only once, then starts reacting to the seed tool, so
		/// slots are highlighted only on finished containers.
		/// </summary>
		public void BuildFinish()
		{
			if (onCompleteBuild != null)
			{
				onCompleteBuild(buildingPiece);
			}
			buildStepByStep.OnBuildComplete -= BuildFinish;
			SeedTool.OnUseSeedTool += PrepareForSeedTool;
		}

		public virtual void OnDestroy()
		{
			SeedTool.OnUseSeedTool -= PrepareForSeedTool;
			buildStepByStep.OnBuildComplete -= BuildFinish;
		}

		public virtual string getTypeName()
		{
			return "";
		}

		/// <summary>
		/// While the tool is active for a matching species, or while the container is empty, each
		/// slot refreshes its highlight for the tool's stage. In every other case, all slots are
		/// hidden.
		/// </summary>
		protected virtual void PrepareForSeedTool(bool toolIsActive, int plantMaxStage, string specieName)
		{
			if (!CanSustainPlant())
			{
				return;
			}
			if (toolIsActive && (mySpecieName == "" || mySpecieName == specieName))
			{
				for (int j = 0; j < placesForPlants.Count; j++)
				{
					placesForPlants[j].RefreshHighlightPlace(plantMaxStage);
				}
				return;
			}
			for (int i = 0; i < placesForPlants.Count; i++)
			{
				placesForPlants[i].SwitchVisibility(false, GetActualMaxStagePlant());
			}
		}

		public virtual float getGrainBonusPerOneProcentGrow(float currGrowStatus)
		{
			return 0f;
		}

		public virtual float getSpeedBonusGrow(float currGrowStatus)
		{
			return 1f;
		}

		/// <summary>
		/// Removes one average share of water and nitrogen. For example, need 9 with 3 plants
		/// becomes 9 - 3 = 6 with 2 plants. At the last plant, x - x/1 brings both totals to 0. It
		/// expects plantsCount to be at least 1.
		/// </summary>
		public virtual void plantRemoved(Plant plant)
		{
			allWaterNeed -= allWaterNeed / plantsCount;
			allNitrogenNeed -= allNitrogenNeed / plantsCount;
			plantsCount--;
			if (plantsCount <= 0)
			{
				mySpecieName = "";
				ResetActualMaxStagePlant();
				allPowerNeed = 0f;
				allPowerNeed = 0f;
				plantController.disableFruitIcon(this);
			}
			plantController.PieceParameters.RemoveInteriorObject(plant);
			somethingWasDoneWithPalnt();
		}

		/// <summary>
		/// Only the first plant sets the per-plant needs. Each later plant adds one average share,
		/// so need 4 with 2 plants becomes 4 + 2 = 6.
		/// </summary>
		public virtual void plantSeated(Plant plant, IPlanter planter)
		{
			if (plantsCount == 0)
			{
				ItemDatabase database = MonoSingleton<InventoryController>.Instance.Database;
				ItemData itemData;
				// The plant's stage ends exactly at the container's finished status, so its own
				// values are used.
				if (Mathf.Approximately(plant.growStatusFloatRange.Max, maxGrowStatus))
				{
					allPowerNeed = plant.power;
					allWaterNeed += plant.water;
					allNitrogenNeed += plant.nitrogen;
				}
				else if (plant.growStatusFloatRange.Max < maxGrowStatus)
				{
					// The plant stops short of the container's max. A last-stage plant still uses
					// its own values; other plants take the values of a later stage from the item
					// database.
					if (plant is PlantLastStage)
					{
						allPowerNeed = plant.power;
						allWaterNeed += plant.water;
						allNitrogenNeed += plant.nitrogen;
					}
					else
					{
						// Looks at most two stages ahead: it uses the next stage if that stage
						// reaches the max or has "Null" as its next stage, and otherwise the stage
						// after it.
						database.FindItemByName(plant.nextStageName, out itemData);
						SavableItem savableItem = new SavableItem(itemData, 1);
						if (Mathf.Approximately(savableItem.GetPropertyValue("GHGrowStatus").FloatRange.Max, maxGrowStatus) || savableItem.GetPropertyValue("GHNextStage").String == "Null")
						{
							allPowerNeed = savableItem.GetPropertyValue("GHLight").Float.Current;
							allWaterNeed += savableItem.GetPropertyValue("GHWater").Float.Current;
							allNitrogenNeed += savableItem.GetPropertyValue("GHNitrogen").Float.Current;
						}
						else
						{
							database.FindItemByName(savableItem.GetPropertyValue("GHNextStage").String, out itemData);
							savableItem = new SavableItem(itemData, 1);
							allPowerNeed = savableItem.GetPropertyValue("GHLight").Float.Current;
							allWaterNeed += savableItem.GetPropertyValue("GHWater").Float.Current;
							allNitrogenNeed += savableItem.GetPropertyValue("GHNitrogen").Float.Current;
						}
					}
				}
				else
				{
					// The plant's range goes past the container max, so the previous stage's needs
					// are used.
					database.FindItemByName(plant.ItemToAdd.GetPropertyValue("GHPrevStage").String, out itemData);
					SavableItem prevStageItem = new SavableItem(itemData, 1);
					allPowerNeed = prevStageItem.GetPropertyValue("GHLight").Float.Current;
					allWaterNeed += prevStageItem.GetPropertyValue("GHWater").Float.Current;
					allNitrogenNeed += prevStageItem.GetPropertyValue("GHNitrogen").Float.Current;
				}
				database.FindItemByName(plant.speciesName, out itemData);
				plantController.setFruitIcon(this, itemData.Icon);
			}
			else
			{
				allWaterNeed += allWaterNeed / plantsCount;
				allNitrogenNeed += allNitrogenNeed / plantsCount;
			}
			// Registers the plant with the building before the count rises, so the next plant's
			// average share uses the old count.
			plantController.PieceParameters.AddInteriorObject(plant);
			plantsCount++;
			somethingWasDoneWithPalnt();
		}

		public virtual void somethingWasDoneWithPalnt()
		{
		}

		public virtual bool CanSustainPlant()
		{
			return true;
		}

		public virtual void UpdateSoilLvl()
		{
		}

		/// <summary>
		/// Power ratio is supply over a sixth of the need, capped at 1. For example, need 12 and
		/// get 1 gives 1/2 = 0.5, which is averaged in. A ratio below 0.25 flags withering and is
		/// left out of the average.
		/// </summary>
		protected virtual void CheckPlantConditionElectricity(ref float devider, ref float returning, ref bool isWithering)
		{
			if (allPowerNeed != 0f)
			{
				float powerRatio = allPowerGet / (allPowerNeed / 6f);
				if (powerRatio > 1f)
				{
					powerRatio = 1f;
				}
				if (powerRatio < 0.25f)
				{
					isWithering = true;
					return;
				}
				devider += 1f;
				returning += powerRatio;
			}
		}

		/// <summary>
		/// Water and power ratios that pass are averaged. Nitrogen then adds up to 40% and
		/// temperature subtracts. For example, water 1 and power 0.5 average to 0.75; nitrogen
		/// ratio 0.5 gives 0.75 × 1.2 = 0.9; at 31 degrees the offset is 10, which removes 40% and
		/// leaves 0.54.
		/// </summary>
		protected float CheckPlantConditions(out bool isWithering)
		{
			float devider = 0f;
			float returning = 0f;
			isWithering = false;
			if (allWaterNeed != 0f)
			{
				float waterRatio = allWaterGet / (allWaterNeed / 6f);
				if (waterRatio > 1f)
				{
					waterRatio = 1f;
				}
				if (waterRatio < 0.25f)
				{
					isWithering = true;
				}
				else
				{
					devider += 1f;
					returning += waterRatio;
				}
			}
			CheckPlantConditionElectricity(ref devider, ref returning, ref isWithering);
			// When neither water nor power was counted, the grow status is zeroed and a neutral
			// factor of 1 is returned, possibly with isWithering still true.
			if (devider == 0f)
			{
				plantController.setGrowStatus(this, 0f);
				return 1f;
			}
			returning /= devider;
			if (allNitrogenNeed != 0f)
			{
				float nitrogenRatio = allNitrogenGet / (allNitrogenNeed / 6f);
				if (nitrogenRatio > 1f)
				{
					nitrogenRatio = 1f;
				}
				// Only a negative nitrogen supply causes withering; zero supply simply gives no
				// bonus.
				if (nitrogenRatio < 0f)
				{
					isWithering = true;
				}
				else
				{
					returning += returning * (0.4f * nitrogenRatio);
				}
			}
			// Temperatures within 6 degrees of 21 have no effect. Between 6 and 16 degrees away,
			// each extra degree takes off 10%. At 16 degrees or more, the plants wither.
			float temperatureOffset = Mathf.Abs(plantController.GetRoom().getTemperature() - 21f);
			if (temperatureOffset >= 6f)
			{
				if (temperatureOffset < 16f)
				{
					returning -= returning * (0.1f * (temperatureOffset - 6f));
				}
				else
				{
					isWithering = true;
				}
			}
			if (isWithering)
			{
				plantController.setGrowStatus(this, 0f);
			}
			else
			{
				// The highest possible value is 1 × 1.4, so dividing by 1.4 keeps the reported
				// status in the range 0 to 1.
				plantController.setGrowStatus(this, returning / 1.4f);
			}
			return returning;
		}

		public void CallOnPlantWasSeeded(string plantName)
		{
			if (OnPlantWasSeeded != null)
			{
				OnPlantWasSeeded(plantName);
			}
		}

		[ContextMenu("testhour")]
		public void UpdateAllPlants()
		{
			bool isWithering;
			float growFactor = CheckPlantConditions(out isWithering);
			// Adds DURABILITY_LOSS, scaled by the tech feature multiplier when that feature
			// exists, to each living plant's durability, clamped to 0 through defaultDurability.
			// Reaching 0 raises the withered event; 10% or less marks the container as close to
			// withering.
			if (isWithering)
			{
				bool closeToWither = false;
				foreach (PlaceForPlant placesForPlant in placesForPlants)
				{
					// Each plant is guarded separately, so one failing plant does not stop the
					// rest from updating.
					try
					{
						if ((bool)placesForPlant.plant && !(placesForPlant.plant.getDurability() == 0f))
						{
							float newDurability = Values.GreenHouseValue.DURABILITY_LOSS;
							if ((bool)slowerWitheringFeature)
							{
								newDurability *= slowerWitheringFeature.CalculateMultiplayer();
							}
							newDurability += placesForPlant.plant.getDurability();
							placesForPlant.plant.setDurability(Mathf.Clamp(newDurability, 0f, placesForPlant.plant.defaultDurability));
							if (placesForPlant.plant.getDurability() == 0f)
							{
								MonoSingleton<GameEvents>.Instance.CallOnPlantWithered(placesForPlant.plant.speciesName, getTypeName());
							}
							else if (placesForPlant.plant.getDurability() <= placesForPlant.plant.defaultDurability / 10f)
							{
								closeToWither = true;
							}
						}
						continue;
					}
					catch (global::System.Exception ex)
					{
						Debug.LogError("Exception caught: " + ex.Message);
						Debug.LogError("Stack Trace: " + ex.StackTrace);
						continue;
					}
				}
				// The general withering alert is raised on every withering call; only the
				// close-to-wither alert is throttled by the counter.
				MainTimeControler.gHManager.alertWithering();
				if (closeToWither && witheringCounter == 0)
				{
					MainTimeControler.gHManager.alertCloseToWither();
					witheringCounter = 19;
				}
			}
			else
			{
				bool readyToAlert = false;
				bool hasLastStage = false;
				float oxygenSum = 0f;
				foreach (PlaceForPlant placesForPlant in placesForPlants)
				{
					try
					{
						// Missing or dead plants are skipped, so they neither grow nor add oxygen.
						if (!placesForPlant.plant || placesForPlant.plant.getDurability() == 0f)
						{
							continue;
						}
						if (!Mathf.Approximately(placesForPlant.plant.getDurability(), placesForPlant.plant.defaultDurability))
						{
							placesForPlant.plant.setDurability(Mathf.Clamp(placesForPlant.plant.getDurability() + Values.GreenHouseValue.DURABILITY_GAIN, 0f, placesForPlant.plant.defaultDurability));
						}
						// A true result only starts the readiness recheck below; the alert also
						// needs every planted slot to be done.
						bool reachedMax = placesForPlant.plant.UpdatePlant(maxGrowStatus, growFactor);
						if (reachedMax)
						{
							if (placesForPlant.plant is PlantLastStage)
							{
								hasLastStage = true;
							}
							readyToAlert = reachedMax;
						}
						oxygenSum += placesForPlant.plant.oxygenProduction;
						continue;
					}
					catch (global::System.Exception ex)
					{
						Debug.LogError("Exception caught: " + ex.Message);
						Debug.LogError("Stack Trace: " + ex.StackTrace);
						continue;
					}
				}
				try
				{
					plantController.oxygenDevice.getSection().AddGeneratedToStore(oxygenSum);
				}
				catch (global::System.Exception ex)
				{
					Debug.LogError("Exception caught: " + ex.Message);
					Debug.LogError("Stack Trace: " + ex.StackTrace);
				}
				try
				{
					// When any last-stage plant reached its max, every plant must sit at its own
					// range max. Otherwise, every plant must be at or above maxGrowStatus. The
					// first plant that fails the test cancels the alert.
					if (readyToAlert)
					{
						foreach (PlaceForPlant placesForPlant in placesForPlants)
						{
							if (!placesForPlant.plant)
							{
								continue;
							}
							if (hasLastStage)
							{
								if (!Mathf.Approximately(placesForPlant.plant.growStatusFloatRange.Current, placesForPlant.plant.growStatusFloatRange.Max))
								{
									readyToAlert = false;
									break;
								}
							}
							else if (placesForPlant.plant.growStatusFloatRange.Current < maxGrowStatus)
							{
								readyToAlert = false;
								break;
							}
						}
						if (readyToAlert)
						{
							if (hasLastStage)
							{
								MainTimeControler.gHManager.alertReadyToHarvest();
							}
							else
							{
								MainTimeControler.gHManager.alertReadyToTransplating();
							}
						}
					}
				}
				catch (global::System.Exception ex)
				{
					Debug.LogError("Exception caught: " + ex.Message);
					Debug.LogError("Stack Trace: " + ex.StackTrace);
				}
			}
			if (witheringCounter > 0)
			{
				witheringCounter--;
			}
		}

		/// <summary>
		/// Does nothing when no save exists. Otherwise, for pieces already in the Builded state, it
		/// replays onCompleteBuild before restoring data and refreshing soil.
		/// </summary>
		public void onLoad()
		{
			try
			{
				// For example, segmentId 3 and piece ID 17 give "3B17", and onSave uses the same
				// key.
				string saveId = segmentId + "B" + buildingPiece.ID;
				if (ES2.Exists("BuildingSpecificData?tag=" + saveId + "GHBPC"))
				{
					if (buildingPiece.State == PieceState.Builded && onCompleteBuild != null)
					{
						onCompleteBuild(buildingPiece);
					}
					LoadV2(saveId);
					UpdateSoilLvl();
				}
			}
			catch (global::System.Exception ex)
			{
				Debug.LogError("Exception caught: " + ex.Message);
				Debug.LogError("Stack Trace: " + ex.StackTrace);
			}
		}

		/// <summary>
		/// Restores the raw supplies and re-derives each sixth-based Get value. It puts every saved
		/// plant into the slot at its stored position, which must be a valid index into
		/// placesForPlants.
		/// </summary>
		private void LoadV2(string id)
		{
			BasePlantsContainerES2_V2 saved = ES2.Load<BasePlantsContainerES2_V2>("BuildingSpecificData?tag=" + id + "GHBPC");
			water = saved.water;
			allWaterGet = water / 6f;
			nitrogen = saved.nitrogen;
			allNitrogenGet = nitrogen / 6f;
			power = saved.lightParam;
			allPowerGet = power / 6f;
			soil = saved.soil;
			foreach (PlantES2_V2 plant in saved.plants)
			{
				placesForPlants[plant.position].LoadPlant(plant);
			}
		}

		public void onSave()
		{
			try
			{
				string saveId = segmentId + "B" + buildingPiece.ID;
				ES2.Save(new BasePlantsContainerES2_V2(this), "BuildingSpecificData?tag=" + saveId + "GHBPC");
			}
			catch (global::System.Exception ex)
			{
				Debug.LogError("Exception caught: " + ex.Message);
				Debug.LogError("Stack Trace: " + ex.StackTrace);
			}
		}

		public void changeWaterParticle()
		{
			if (allWaterGet > 0.009f)
			{
				enableWaterParticle(allWaterGet);
			}
			else
			{
				disableWaterParticle();
			}
		}

		/// <summary>
		/// Only the first particle's parent is toggled, so all water particles are expected to
		/// share it. The emission rate is value × 45, so 0.5 gives 22.5. Play is called only on the
		/// first enable, which waterParticlePlayed tracks.
		/// </summary>
		public void enableWaterParticle(float value)
		{
			if (waterParticle.Count == 0)
			{
				return;
			}
			waterParticle[0].transform.parent.gameObject.SetActive(value: true);
			if (!waterParticlePlayed)
			{
				waterParticlePlayed = true;
				for (int i = 0; i < waterParticle.Count; i++)
				{
					ParticleSystem.EmissionModule emission = waterParticle[i].emission;
					emission.rateOverTime = value * 45f;
					waterParticle[i].Play();
				}
			}
			else
			{
				for (int j = 0; j < waterParticle.Count; j++)
				{
					ParticleSystem.EmissionModule emission = waterParticle[j].emission;
					emission.rateOverTime = value * 45f;
				}
			}
		}

		/// <summary>
		/// Stops the particles only if they were playing, then hides their shared parent either
		/// way.
		/// </summary>
		public void disableWaterParticle()
		{
			if (waterParticle.Count == 0)
			{
				return;
			}
			if (waterParticlePlayed)
			{
				waterParticlePlayed = false;
				for (int i = 0; i < waterParticle.Count; i++)
				{
					waterParticle[i].Stop();
				}
			}
			waterParticle[0].transform.parent.gameObject.SetActive(value: false);
		}

		public void changeLight()
		{
			if (allPowerGet > 0.001f)
			{
				enableLight(allPowerGet);
			}
			else
			{
				disableLight();
			}
		}

		/// <summary>
		/// Does nothing without light particles. The emission is 10 + value × 120, clamped to 10
		/// through 70, so 0.25 gives 40 and any value of 0.5 or more gives 70.
		/// </summary>
		public virtual void enableLight(float value)
		{
			if (lightParticle.Count != 0)
			{
				lightParticle[0].transform.parent.gameObject.SetActive(value: true);
				for (int i = 0; i < lightRenderers.Count; i++)
				{
					lightRenderers[i].material.SetFloat("_Emissionmultiply", Mathf.Clamp(10f + value * 120f, 10f, 70f));
				}
			}
		}

		public virtual void disableLight()
		{
			if (lightParticle.Count != 0)
			{
				lightParticle[0].transform.parent.gameObject.SetActive(value: false);
				for (int i = 0; i < lightRenderers.Count; i++)
				{
					lightRenderers[i].material.SetFloat("_Emissionmultiply", 0f);
				}
			}
		}

		public void destroyAllPlants()
		{
			for (int i = 0; i < placesForPlants.Count; i++)
			{
				placesForPlants[i].destroyPlant();
			}
		}

		/// <summary>
		/// Halves every plant's durability; it can be run from the inspector context menu.
		/// </summary>
		[ContextMenu("durab")]
		public void durtest()
		{
			foreach (PlaceForPlant placesForPlant in placesForPlants)
			{
				if ((bool)placesForPlant.plant)
				{
					placesForPlant.plant.setDurability(placesForPlant.plant.getDurability() / 2f);
				}
			}
		}

		public void ForceUpdateAnimators()
		{
			foreach (PlaceForPlant placesForPlant in placesForPlants)
			{
				if ((bool)placesForPlant.plant)
				{
					placesForPlant.plant.changeAnimState();
					placesForPlant.plant.ChangeWitheringState();
				}
			}
		}

		/// <summary>
		/// Plants that have no slot above them are destroyed. Each adopted plant gets a random grow
		/// status when its current one is below its range min. Water sums across plants, power
		/// takes the last plant's value, and soil rises by one per plant. Both totals are then
		/// registered with the devices for day and night.
		/// </summary>
		public virtual void ObjectInitialize()
		{
			if (!initializeFromScene)
			{
				return;
			}
			Plant[] childPlants = GetComponentsInChildren<Plant>(true);
			for (int i = 0; i < childPlants.Length; i++)
			{
				PlaceForPlant place = childPlants[i].GetComponentInParent<PlaceForPlant>();
				if ((bool)place)
				{
					float growStatus = childPlants[i].growStatusFloatRange.Current;
					childPlants[i].SetPlantProperties(0f, 0f, 0f);
					place.MovePlantFromCrate(childPlants[i], null);
					if (growStatus < childPlants[i].growStatusFloatRange.Min)
					{
						growStatus = Random.Range(childPlants[i].growStatusFloatRange.Min, childPlants[i].growStatusFloatRange.Max - 1f);
					}
					childPlants[i].activateFruits(value: false);
					childPlants[i].grow(growStatus);
					water += childPlants[i].water;
					allWaterGet = water / 6f;
					power = childPlants[i].power;
					allPowerGet = power / 6f;
					soil++;
				}
				else
				{
					Object.Destroy(childPlants[i].gameObject);
				}
			}
			plantController.waterDevice.AddValuePerHourDay(water);
			plantController.waterDevice.AddValuePerHourNight(water);
			plantController.waterDevice.getSection().Recalculate();
			plantController.powerDevice.AddValuePerHourDay(power);
			plantController.powerDevice.AddValuePerHourNight(power);
			plantController.powerDevice.getSection().Recalculate();
			UpdateSoilLvl();
		}

		public void ObjectInitializeOnLoad()
		{
			if (initializeFromScene)
			{
				Plant[] childPlants = GetComponentsInChildren<Plant>(true);
				// Destroys every scene-authored child plant, walking the array backwards.
				for (int i = childPlants.Length - 1; i >= 0; i--)
				{
					Object.Destroy(childPlants[i].gameObject);
				}
			}
		}
	}
}
