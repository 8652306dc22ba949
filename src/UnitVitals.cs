/*
 * Tracks a building or unit's condition and drives its visual, save and network side effects.
 * Awake gathers crack shader detectors and the first power, water, oxygen and methane device, and
 * forwards their supply events as building supply events. When step-by-step building completes,
 * FinishBuild gives the devices and containers IDs, finds the plugs and hooks plug updates to
 * supply changes. Try_ChangeHealth is the central damage path: it updates the circuit board, smog,
 * damage particles, cracks and plug status, then sends health to other peers. Weather events run a
 * coroutine that raises or lowers dirt. Remote values come in through ReceiveUpdatedValue, which
 * blocks re-sending while it applies them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PELLANOR.VehiclePhysics2;
using Evlemex.DevConsole;
using Evlemex.OccupyMars.CircuitBoardController;
using Evlemex.OccupyMars.Core;
using Evlemex.OccupyMars.DragBuilder;
using Evlemex.OccupyMars.ElecSubsSystem;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using Evlemex.OccupyMars.Explosions;
using Evlemex.OccupyMars.MarsCoop.Synchronization;
using Evlemex.OccupyMars.UI.Notification;
using TechTree.Features;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.Events;
using Evlemex.OccupyMars.Utils.Keys;

public class UnitVitals : GenericVitals, ISynchronizedComponent
{
	/// <summary>
	/// Counts crackHP down from 500 by 28 per frame and writes each value to "_HitTime". It writes
	/// 500, 472, … 24 over 18 frames, then stops once the value drops to -4, so the last value
	/// written is 24.
	/// </summary>
	public IEnumerator cracksCoroutine()
	{
		this.crackHP = 500;
		while (this.crackHP >= 0)
		{
			this.crackMaterial.SetFloat("_HitTime", this.crackHP);
			yield return null;
			this.crackHP -= 28;
		}
		// Clearing the handle tells startCracksCor that no cracks animation is running.
		this.cracksCor = null;
		yield break;
	}

	public void startCracksCor(Material material)
	{
		// The running animation is stopped and the old material's "_HitTime" is zeroed before
		// crackMaterial is replaced, so the old material is not left mid-animation.
		if (this.cracksCor != null)
		{
			base.StopCoroutine(this.cracksCor);
			this.crackMaterial.SetFloat("_HitTime", 0f);
		}
		this.crackMaterial = material;
		this.cracksCor = base.StartCoroutine(this.cracksCoroutine());
	}

	/// <summary>
	/// Moves the board's structure percentage down by the health lost since the last value, as a
	/// fraction of max health. With max 1000, last 800, now 600 and the board at 0.6, it becomes
	/// 0.4 and the board breaks, because it is at or below 0.5. Healing and boards that are missing
	/// or not installed are ignored.
	/// </summary>
	public void SyncBoardHP()
	{
		if (this.boardController && base.Entity.Health.Get() < base.Entity.Health.GetLastValue() && this.boardController.isInstalled)
		{
			this.boardController.structureHPPercent -= (base.Entity.Health.GetLastValue() - base.Entity.Health.Get()) / this.m_MaxHealth;
			if (this.boardController.structureHPPercent <= 0.5f)
			{
				this.boardController.BreakBoard();
			}
		}
	}

	public BoardController BoardController
	{
		get
		{
			return this.boardController;
		}
	}

	public float DirtLevel
	{
		get
		{
			return this.dirtLevel;
		}
		// Every write clamps to [0,1], sets IsForcedToSave and passes the level to the shaders and
		// to sync through manageDirt. So each step of the dirt coroutine also sends a sync
		// request.
		set
		{
			this.IsForcedToSave = true;
			this.dirtLevel = Mathf.Clamp01(value);
			this.manageDirt(this.dirtLevel);
		}
	}

	public UnitVitals ParentVitals
	{
		get
		{
			return this.parentVitals;
		}
		set
		{
			// Units that don't depend on a parent ignore this setter, so their parentVitals stays
			// null.
			if (!this.dependsOnParent)
			{
				return;
			}
			this.parentVitals = value;
		}
	}

	public bool SafeFromNotIntentionalDamage
	{
		get
		{
			return this.safeFromNotIntentionalDamage;
		}
		set
		{
			this.safeFromNotIntentionalDamage = value;
		}
	}

	/// <summary>
	/// Always true for independent units. A dependent unit needs a parent with at least one power
	/// hub whose first hub's device has supply; later hubs are not checked.
	/// </summary>
	public bool RequirementsMet
	{
		get
		{
			if (this.dependsOnParent)
			{
				if (this.parentVitals == null)
				{
					return false;
				}
				if (this.ParentVitals.powerHubsList.Count == 0 || !this.ParentVitals.powerHubsList[0].currentDevice.haveSupply())
				{
					return false;
				}
			}
			return true;
		}
	}

	public List<ContainerData> ContainersDataToSave
	{
		get
		{
			return this.containersDataToSave;
		}
	}

	public PowerPlugSocketWithFuse PowerPlugSocketWithFuse
	{
		get
		{
			return this.powerPlugSocketWithFuse;
		}
	}

	public BuildStepByStepBase BuildStepByStepBase
	{
		get
		{
			return this.buildStepByStepBase;
		}
	}

	/// <summary>
	/// Raises the building supply event for the BuildingPiece on this object, or else for one found
	/// up the parent chain. If neither has one, nothing is raised.
	/// </summary>
	public void callOnSupply(SubstanceType subsType)
	{
		BuildingPiece buildingPiece;
		if (base.GetComponent<BuildingPiece>())
		{
			buildingPiece = base.GetComponent<BuildingPiece>();
			MonoSingleton<GameEvents>.Instance.CallOnBuildingSubstanceSupply(buildingPiece, subsType);
			return;
		}
		if (base.GetComponentInParent<BuildingPiece>())
		{
			buildingPiece = base.GetComponentInParent<BuildingPiece>();
			MonoSingleton<GameEvents>.Instance.CallOnBuildingSubstanceSupply(buildingPiece, subsType);
		}
	}

	public override void Awake()
	{
		base.Awake();
		this.buildStepByStepBase = base.GetComponent<BuildStepByStepBase>();
		// Inactive children are included and their detectors' Awake is called directly, because
		// Unity runs no Awake on inactive objects and the detectors must be ready before cracks,
		// dirt, smog or ice are set.
		base.GetComponentsInChildren<CracksShaderDetector>(true, this.cracksSDs);
		foreach (CracksShaderDetector cracksShaderDetector in this.cracksSDs)
		{
			cracksShaderDetector.Awake();
		}
		// A power device assigned in the Inspector is kept; only a missing one is looked up on
		// this object.
		if (this.powerDevice == null)
		{
			this.powerDevice = base.GetComponent<SinglePowerDevice>();
		}
		// For each substance the first matching device wins and fields that are already set are
		// not overwritten. Devices of any other substance are skipped.
		SingleWaterDevice[] components = base.GetComponents<SingleWaterDevice>();
		for (int i = 0; i < components.Length; i++)
		{
			if (components[i].substanceType == SubstanceType.Water)
			{
				if (this.waterDevice == null)
				{
					this.waterDevice = components[i];
				}
			}
			else if (components[i].substanceType == SubstanceType.Oxygen)
			{
				if (this.oxygenDevice == null)
				{
					this.oxygenDevice = components[i];
				}
			}
			else if (components[i].substanceType == SubstanceType.Methane && this.methaneDevice == null)
			{
				this.methaneDevice = components[i];
			}
		}
		// Each device found reports supply through callOnSupply, which raises the building-wide
		// event.
		if (this.powerDevice != null)
		{
			SinglePowerDevice singlePowerDevice = this.powerDevice;
			singlePowerDevice.OnSupplyEvent = (UnityAction<SubstanceType>)Delegate.Combine(singlePowerDevice.OnSupplyEvent, new UnityAction<SubstanceType>(this.callOnSupply));
		}
		if (this.waterDevice != null)
		{
			SingleWaterDevice singleWaterDevice = this.waterDevice;
			singleWaterDevice.OnSupplyEvent = (UnityAction<SubstanceType>)Delegate.Combine(singleWaterDevice.OnSupplyEvent, new UnityAction<SubstanceType>(this.callOnSupply));
		}
		if (this.oxygenDevice != null)
		{
			SingleWaterDevice oxygenWaterDevice = this.oxygenDevice;
			oxygenWaterDevice.OnSupplyEvent = (UnityAction<SubstanceType>)Delegate.Combine(oxygenWaterDevice.OnSupplyEvent, new UnityAction<SubstanceType>(this.callOnSupply));
		}
		if (this.methaneDevice != null)
		{
			SingleWaterDevice methaneWaterDevice = this.methaneDevice;
			methaneWaterDevice.OnSupplyEvent = (UnityAction<SubstanceType>)Delegate.Combine(methaneWaterDevice.OnSupplyEvent, new UnityAction<SubstanceType>(this.callOnSupply));
		}
		// Only the BuildStepByStep subtype exposes OnBuildComplete, so other build bases never
		// trigger FinishBuild from here.
		if (this.buildStepByStepBase && this.buildStepByStepBase is BuildStepByStep)
		{
			(this.buildStepByStepBase as BuildStepByStep).OnBuildComplete += this.FinishBuild;
		}
	}

	public override void Start()
	{
		base.Start();
		// The cleaning step of the dirt coroutine reads fasterCleaningSpeedFeature, so that step
		// depends on this lookup having run.
		if (MonoSingleton<GameControllerSecond>.Instance)
		{
			this.fasterCleaningSpeedFeature = MonoSingleton<GameControllerSecond>.Instance.PossibleFeatures.FindNecessaryFeature<FasterCleaningSpeedFeature>();
		}
	}

	/// <summary>
	/// Runs once: it first unsubscribes itself. It then gives each device and saved container a
	/// fresh ID and save hooks, and collects plugs through GetPlugs. On a fresh build (not while
	/// loading data), it sets dirt to zero and writes the building's save record at once.
	/// </summary>
	public void FinishBuild()
	{
		if (this.buildStepByStepBase)
		{
			(this.buildStepByStepBase as BuildStepByStep).OnBuildComplete -= this.FinishBuild;
		}
		if (this.powerDevice != null)
		{
			this.powerDevice.SetId();
			this.powerDevice.SubscribeSaveActions();
		}
		if (this.waterDevice != null)
		{
			this.waterDevice.SetId();
			this.waterDevice.SubscribeSaveActions();
		}
		if (this.oxygenDevice != null)
		{
			this.oxygenDevice.SetId();
			this.oxygenDevice.SubscribeSaveActions();
		}
		if (this.methaneDevice != null)
		{
			this.methaneDevice.SetId();
			this.methaneDevice.SubscribeSaveActions();
		}
		for (int i = 0; i < this.containersDataToSave.Count; i++)
		{
			this.containersDataToSave[i].SetId();
			this.containersDataToSave[i].SubscribeSaveActions();
		}
		this.GetPlugs();
		if (!DataManager.isLoadData)
		{
			this.DirtLevel = 0f;
			this.refreshSave();
		}
	}

	/// <summary>
	/// Set to true whenever dirt is written through DirtLevel.
	/// </summary>
	protected bool IsForcedToSave { get; set; }

	/// <summary>
	/// Polling form of the dirt logic. A sand storm or tornado drives dirt toward 1 if it is below
	/// 1. No weather event drives it toward 0 if it is above 0. Other weather types leave the
	/// running coroutine alone. Any running dirt coroutine is stopped first so two never change
	/// dirt at once.
	/// </summary>
	public void ChangeDirtLevel()
	{
		if (MonoSingleton<WeatherEventSystem>.Instance.CurrentEvent == WeatherType.SAND_STORM || MonoSingleton<WeatherEventSystem>.Instance.CurrentEvent == WeatherType.TORNADO)
		{
			if (this.dirtLevel < 1f)
			{
				this.changeDirt = this.ChangeDirtLevel(1f);
				if (this.dirtCoroutine != null)
				{
					base.StopCoroutine(this.dirtCoroutine);
					this.dirtCoroutine = null;
				}
				this.dirtCoroutine = base.StartCoroutine(this.changeDirt);
				return;
			}
		}
		else if (MonoSingleton<WeatherEventSystem>.Instance.CurrentEvent == WeatherType.NONE && this.dirtLevel > 0f)
		{
			this.changeDirt = this.ChangeDirtLevel(0f);
			if (this.dirtCoroutine != null)
			{
				base.StopCoroutine(this.dirtCoroutine);
				this.dirtCoroutine = null;
			}
			this.dirtCoroutine = base.StartCoroutine(this.changeDirt);
		}
	}

	/// <summary>
	/// A saved ID of 0 means none was stored, so the device keeps the ID it already has.
	/// </summary>
	public void SetDevicesIdByLoad(BuildingDataES2 fromES2)
	{
		if (this.powerDevice != null && fromES2.powerDeviceId != 0)
		{
			this.powerDevice.SetId(fromES2.powerDeviceId);
		}
		if (this.waterDevice != null && fromES2.waterDeviceId != 0)
		{
			this.waterDevice.SetId(fromES2.waterDeviceId);
		}
		if (this.oxygenDevice != null && fromES2.oxygenDeviceId != 0)
		{
			this.oxygenDevice.SetId(fromES2.oxygenDeviceId);
		}
		if (this.methaneDevice != null && fromES2.methaneDeviceId != 0)
		{
			this.methaneDevice.SetId(fromES2.methaneDeviceId);
		}
	}

	/// <summary>
	/// Same as the building overload, but each restored ID is also copied into notDefualtSaveId.
	/// </summary>
	public void SetDevicesIdByLoad(SemiTrailerDataES2 fromES2)
	{
		if (this.powerDevice != null && fromES2.powerDeviceId != 0)
		{
			this.powerDevice.SetId(fromES2.powerDeviceId);
			this.powerDevice.notDefualtSaveId = this.powerDevice.ID;
		}
		if (this.waterDevice != null && fromES2.waterDeviceId != 0)
		{
			this.waterDevice.SetId(fromES2.waterDeviceId);
			this.waterDevice.notDefualtSaveId = this.waterDevice.ID;
		}
		if (this.oxygenDevice != null && fromES2.oxygenDeviceId != 0)
		{
			this.oxygenDevice.SetId(fromES2.oxygenDeviceId);
			this.oxygenDevice.notDefualtSaveId = this.oxygenDevice.ID;
		}
		if (this.methaneDevice != null && fromES2.methaneDeviceId != 0)
		{
			this.methaneDevice.SetId(fromES2.methaneDeviceId);
			this.methaneDevice.notDefualtSaveId = this.methaneDevice.ID;
		}
	}

	/// <summary>
	/// Saved IDs line up with containersDataToSave by index, so the list must hold at least as many
	/// entries as the saved array; zero entries are skipped.
	/// </summary>
	public void SetContainersDataIdByLoad(BuildingDataES2 fromES2)
	{
		for (int i = 0; i < fromES2.containerDataId.Length; i++)
		{
			if (fromES2.containerDataId[i] != 0)
			{
				this.containersDataToSave[i].SetId(fromES2.containerDataId[i]);
			}
		}
	}

	private void OnEnable()
	{
		// Objects with a VehicleController never subscribe to weather or save events; OnDisable
		// and OnDestroy use the same check so the unsubscriptions match.
		if (!base.GetComponent<VehicleController>())
		{
			if (MonoSingleton<WeatherEventSystem>.Instance != null)
			{
				MonoSingleton<WeatherEventSystem>.Instance.OnWeatherEventStarted += this.onWeatherEventChange;
			}
			// A new delegate instance can be removed later because delegate equality compares
			// target and method.
			DataManager.OnSaveData += new DataManager.OnDataManagerEvent(this.onSave);
		}
	}

	private void OnDisable()
	{
		if (!base.GetComponent<VehicleController>())
		{
			if (MonoSingleton<WeatherEventSystem>.Instance != null)
			{
				MonoSingleton<WeatherEventSystem>.Instance.OnWeatherEventStarted -= this.onWeatherEventChange;
			}
			DataManager.OnSaveData -= new DataManager.OnDataManagerEvent(this.onSave);
		}
	}

	/// <summary>
	/// Repeats the OnDisable unsubscriptions. Removing a handler that is not subscribed has no
	/// effect on a C# event, so running both is harmless.
	/// </summary>
	protected virtual void OnDestroy()
	{
		if (this.buildStepByStepBase && this.buildStepByStepBase is BuildStepByStep)
		{
			(this.buildStepByStepBase as BuildStepByStep).OnBuildComplete -= this.FinishBuild;
		}
		if (!base.GetComponent<VehicleController>())
		{
			if (MonoSingleton<WeatherEventSystem>.Instance != null)
			{
				MonoSingleton<WeatherEventSystem>.Instance.OnWeatherEventStarted -= this.onWeatherEventChange;
			}
			DataManager.OnSaveData -= new DataManager.OnDataManagerEvent(this.onSave);
		}
		if (this.powerDevice != null)
		{
			SinglePowerDevice singlePowerDevice = this.powerDevice;
			singlePowerDevice.OnSupplyEvent = (UnityAction<SubstanceType>)Delegate.Remove(singlePowerDevice.OnSupplyEvent, new UnityAction<SubstanceType>(this.callOnSupply));
		}
		for (int i = 0; i < this.powerHubsList.Count; i++)
		{
			this.powerHubsList[i].currentDevice.isSupplied.RemoveChangeListener(new Action(this.setPlugStatusBySupply));
		}
		for (int j = 0; j < this.waterHubsList.Count; j++)
		{
			this.waterHubsList[j].currentDevice.isSupplied.RemoveChangeListener(new Action(this.setPlugStatusBySupply));
		}
	}

	/// <summary>
	/// Rebuilds powerHubsList from all children, inactive ones included. The local list makes sure
	/// a device shared by several hubs gets only one supply listener. Only a fuse socket at plug
	/// index 0 is recorded, and the last hub that has one wins. Every plug is bound to this vitals.
	/// </summary>
	public virtual void GetPowerHubsAndSetListeners()
	{
		List<ElecSubsUnit<PowerDragCable, SinglePowerDevice, SingleSectionManager, PowerHubManager, PowerContainer>> list = new List<ElecSubsUnit<PowerDragCable, SinglePowerDevice, SingleSectionManager, PowerHubManager, PowerContainer>>();
		base.GetComponentsInChildren<PowerHubManager>(true, this.powerHubsList);
		for (int i = 0; i < this.powerHubsList.Count; i++)
		{
			if (!list.Contains(this.powerHubsList[i].currentDevice))
			{
				list.Add(this.powerHubsList[i].currentDevice);
				this.powerHubsList[i].currentDevice.isSupplied.AddChangeListener(new Action(this.setPlugStatusBySupply));
			}
			for (int j = 0; j < this.powerHubsList[i].plugs.Count; j++)
			{
				if (j == 0 && this.powerHubsList[i].plugs[j] is PowerPlugSocketWithFuse)
				{
					this.powerPlugSocketWithFuse = (this.powerHubsList[i].plugs[j] as PowerPlugSocketWithFuse);
				}
				this.powerHubsList[i].plugs[j].Init(this);
			}
		}
	}

	public virtual void Unset5GListener()
	{
	}

	/// <summary>
	/// The try/catch keeps an exception here from reaching DataManager's save event, where it would
	/// stop the handlers after this one from running.
	/// </summary>
	public virtual void onSave()
	{
		try
		{
			this.refreshSave();
		}
		catch (Exception ex)
		{
			Debug.LogError("Exception caught: " + ex.Message);
			Debug.LogError("Stack Trace: " + ex.StackTrace);
		}
	}

	/// <summary>
	/// Nested pieces, whose parent has a BuildingPiece, are saved relative to that parent; all
	/// others are saved on their own. A BuildingPiece on this object is required, because its ID
	/// and transform are read.
	/// </summary>
	public virtual void refreshSave()
	{
		// Skips objects with a VehicleController or with SemiTrailerData.
		if (base.GetComponent<VehicleController>() || base.GetComponent<SemiTrailerData>())
		{
			return;
		}
		BuildingPiece piece = base.GetComponent<BuildingPiece>();
		BuildingPiece parentPiece;
		if (base.transform.parent != null && base.transform.parent.TryGetComponent<BuildingPiece>(out parentPiece))
		{
			BuildingData.CreateDataInside(piece.ID, piece.transform, parentPiece, piece.buildingColor);
			return;
		}
		BuildingData.CreateData(piece.ID, piece.transform, piece.buildingColor);
	}

	public void onWeatherEventChange(WeatherType weatherType)
	{
		// Inactive objects are skipped, because Unity cannot start coroutines on them.
		if (!base.isActiveAndEnabled)
		{
			return;
		}
		if (this.dirtCoroutine != null)
		{
			base.StopCoroutine(this.dirtCoroutine);
		}
		// Storms and tornadoes dirty the unit and clear weather cleans it. For any other type,
		// changeDirt still holds the previous enumerator, which is resumed from where it stopped.
		if (weatherType == WeatherType.SAND_STORM || weatherType == WeatherType.TORNADO)
		{
			this.changeDirt = this.ChangeDirtLevel(1f);
		}
		else if (weatherType == WeatherType.NONE)
		{
			this.changeDirt = this.ChangeDirtLevel(0f);
		}
		if (this.changeDirt != null)
		{
			this.dirtCoroutine = base.StartCoroutine(this.changeDirt);
		}
	}

	/// <summary>
	/// Dirtying adds 0.01 every 0.5 s, so a clean unit is fully dirty after 100 steps, about 50 s.
	/// Cleaning removes 0.005 plus the feature bonus every 10 s; with no bonus that is 200 steps,
	/// about 2000 s. The DirtLevel clamp lands exactly on 1 or 0, which ends the loop. While data
	/// is loading, the loop waits without changing dirt.
	/// </summary>
	private IEnumerator ChangeDirtLevel(float toSet)
	{
		if (toSet > 0f)
		{
			while (this.dirtLevel < 1f)
			{
				if (!DataManager.isLoadData)
				{
					this.DirtLevel += 0.01f;
				}
				yield return new WaitForSeconds(0.5f);
			}
		}
		else
		{
			while (this.dirtLevel > 0f)
			{
				if (!DataManager.isLoadData)
				{
					this.DirtLevel -= 0.005f + this.fasterCleaningSpeedFeature.CalculatePercentage(0.005f);
				}
				yield return new WaitForSeconds(10f);
			}
		}
		yield break;
	}

	/// <summary>
	/// Re-applies the current plug status, which refreshes each plug's supply flag, then shows or
	/// hides every spawned damage particle according to forceStatus instead of supply.
	/// </summary>
	public void SetPlugStatusBySupplyForce(bool forceStatus)
	{
		this.setPlugStatus(this.plugsStatus);
		TurnParticle(forceStatus);

		void TurnParticle(bool status)
		{
			// Slots 0–9 run across damgeParticle in array order by their parents' child counts. If
			// parents have 4 and 6 children, slot 5 skips the first (4 > 5 fails, offset becomes
			// 4) and maps to child 1 of the second. A slot child with no particle is skipped, and
			// slots past the total child count are never matched.
			for (int i = 0; i < 10; i++)
			{
				int slotOffset = 0;
				for (int j = 0; j < this.damgeParticle.Length; j++)
				{
					try
					{
						if (this.damgeParticle[j].particleParent.childCount + slotOffset > i)
						{
							if (this.damgeParticle[j].particleParent.GetChild(i - slotOffset).childCount == 0)
							{
								break;
							}
							this.damgeParticle[j].particleParent.GetChild(i - slotOffset).GetChild(0).gameObject.SetActive(status);
							break;
						}
						else
						{
							slotOffset += this.damgeParticle[j].particleParent.childCount;
						}
					}
					catch (Exception ex)
					{
						Debug.LogError("Exception caught: " + ex.Message);
						Debug.LogError("Stack Trace: " + ex.StackTrace);
					}
				}
			}
		}
	}

	/// <summary>
	/// Listener on each hub device's isSupplied value: it refreshes the plugs, then shows each
	/// spawned damage particle only while the substance it belongs to has supply.
	/// </summary>
	public void setPlugStatusBySupply()
	{
		this.setPlugStatus(this.plugsStatus);
		TurnParticle();

		void TurnParticle()
		{
			for (int i = 0; i < 10; i++)
			{
				int slotOffset = 0;
				for (int j = 0; j < this.damgeParticle.Length; j++)
				{
					if (this.damgeParticle[j].particleParent.childCount + slotOffset > i)
					{
						if (this.damgeParticle[j].particleParent.GetChild(i - slotOffset).childCount == 0)
						{
							break;
						}
						bool showParticle = true;
						if (this.damgeParticle[j].particleSubstance == SubstanceType.Power)
						{
							// Power particles follow only the first power hub. Water, methane and
							// oxygen follow the first water hub carrying that substance, and stay
							// visible if no such hub exists.
							if (this.powerHubsList.Count == 0 || !this.powerHubsList[0].currentDevice.haveSupply())
							{
								showParticle = false;
							}
						}
						else if (this.damgeParticle[j].particleSubstance == SubstanceType.Water)
						{
							for (int k = 0; k < this.waterHubsList.Count; k++)
							{
								if (this.waterHubsList[k].currentDevice.getSubstance() == SubstanceType.Water)
								{
									if (!this.waterHubsList[k].currentDevice.haveSupply())
									{
										showParticle = false;
										break;
									}
									break;
								}
							}
						}
						else if (this.damgeParticle[j].particleSubstance == SubstanceType.Methane)
						{
							for (int l = 0; l < this.waterHubsList.Count; l++)
							{
								if (this.waterHubsList[l].currentDevice.getSubstance() == SubstanceType.Methane)
								{
									if (!this.waterHubsList[l].currentDevice.haveSupply())
									{
										showParticle = false;
										break;
									}
									break;
								}
							}
						}
						else if (this.damgeParticle[j].particleSubstance == SubstanceType.Oxygen)
						{
							for (int m = 0; m < this.waterHubsList.Count; m++)
							{
								if (this.waterHubsList[m].currentDevice.getSubstance() == SubstanceType.Oxygen)
								{
									if (!this.waterHubsList[m].currentDevice.haveSupply())
									{
										showParticle = false;
										break;
									}
									break;
								}
							}
						}
						this.damgeParticle[j].particleParent.GetChild(i - slotOffset).GetChild(0).gameObject.SetActive(showParticle);
						break;
					}
					slotOffset += this.damgeParticle[j].particleParent.childCount;
				}
			}
		}
	}

	/// <summary>
	/// Stores the status, then pushes it to every plug of every power and water hub together with
	/// that hub's current supply.
	/// </summary>
	private void setPlugStatus(PlugSocketStatus newStatus)
	{
		this.plugsStatus = newStatus;
		for (int i = 0; i < this.powerHubsList.Count; i++)
		{
			for (int j = 0; j < this.powerHubsList[i].plugs.Count; j++)
			{
				this.powerHubsList[i].plugs[j].SetStatus(this.plugsStatus, this.powerHubsList[i].currentDevice.haveSupply());
			}
		}
		for (int k = 0; k < this.waterHubsList.Count; k++)
		{
			for (int l = 0; l < this.waterHubsList[k].plugs.Count; l++)
			{
				this.waterHubsList[k].plugs[l].SetStatus(this.plugsStatus, this.waterHubsList[k].currentDevice.haveSupply());
			}
		}
	}

	/// <summary>
	/// Power hubs are collected first, then water hubs in the same way. The initial plug status
	/// comes from health. With max 1000, 1000 sets Work, 700 sets Broken, and 800 keeps the current
	/// status.
	/// </summary>
	protected void GetPlugs()
	{
		this.GetPowerHubsAndSetListeners();
		List<ElecSubsUnit<WaterDragCable, SingleWaterDevice, WaterSectionManager, WaterHubManager, WaterContainer>> list = new List<ElecSubsUnit<WaterDragCable, SingleWaterDevice, WaterSectionManager, WaterHubManager, WaterContainer>>();
		base.GetComponentsInChildren<WaterHubManager>(true, this.waterHubsList);
		for (int i = 0; i < this.waterHubsList.Count; i++)
		{
			if (!list.Contains(this.waterHubsList[i].currentDevice))
			{
				list.Add(this.waterHubsList[i].currentDevice);
				this.waterHubsList[i].currentDevice.isSupplied.AddChangeListener(new Action(this.setPlugStatusBySupply));
			}
			for (int j = 0; j < this.waterHubsList[i].plugs.Count; j++)
			{
				this.waterHubsList[i].plugs[j].Init(this);
			}
		}
		if (Mathf.Approximately(base.Entity.Health.Get(), this.m_MaxHealth) && this.plugsStatus != PlugSocketStatus.Work)
		{
			this.setPlugStatus(PlugSocketStatus.Work);
			return;
		}
		if (base.Entity.Health.Get() < this.m_MaxHealth * 0.75f && this.plugsStatus != PlugSocketStatus.Broken)
		{
			this.setPlugStatus(PlugSocketStatus.Broken);
		}
	}

	/// <summary>
	/// Crack strength is the fraction of health lost; 250 of 1000 health gives 0.75.
	/// </summary>
	public void manageCrackByHP()
	{
		if (this.cracksSDs.Count > 0)
		{
			float param = 1f - base.Entity.Health.Get() / this.m_MaxHealth;
			foreach (CracksShaderDetector cracksShaderDetector in this.cracksSDs)
			{
				cracksShaderDetector.setCracksByHP(param);
			}
		}
	}

	/// <summary>
	/// Smog, ice and dirt are sent to peers only from inside the detector check, so a unit with no
	/// crack detectors neither updates shaders nor syncs these levels.
	/// </summary>
	public void manageSmog(float param)
	{
		if (this.cracksSDs.Count > 0)
		{
			foreach (CracksShaderDetector cracksShaderDetector in this.cracksSDs)
			{
				cracksShaderDetector.setSmogProcentage(param);
			}
			this.SendSmogSyncRequest();
		}
	}

	public void manageIce(float param)
	{
		if (this.cracksSDs.Count > 0)
		{
			foreach (CracksShaderDetector cracksShaderDetector in this.cracksSDs)
			{
				cracksShaderDetector.setIceProcentage(param);
			}
			this.SendIceSyncRequest();
		}
	}

	public void manageDirt(float param)
	{
		if (this.cracksSDs.Count > 0)
		{
			foreach (CracksShaderDetector cracksShaderDetector in this.cracksSDs)
			{
				cracksShaderDetector.setDirtProcentage(param);
			}
			this.SendDirtSyncRequest();
		}
	}

	public virtual void manageDamageParticle()
	{
		// Target count is (int)(10.8 − 10 × health/max). Full health gives 0 and 99% gives 0. 98%
		// gives 1, half health gives 5 and zero health gives 10, the number of slots.
		int targetParticleCount = (int)(10.8 - base.Entity.Health.Get() / this.m_MaxHealth * 10f);
		if (this.spawnedDamageParticleIndex.Count != targetParticleCount)
		{
			if (this.spawnedDamageParticleIndex.Count < targetParticleCount)
			{
				// The free-slot pool is 0–9 minus occupied slots, so each new particle takes a
				// slot that has none.
				this.listWithRandomNumbers.Clear();
				this.listWithRandomNumbers.AddRange(new int[]
				{
					0,
					1,
					2,
					3,
					4,
					5,
					6,
					7,
					8,
					9
				});
				this.listWithRandomNumbers.RemoveAll((int l) => this.spawnedDamageParticleIndex.Contains(l));
				int i = 0;
				int particlesToAdd = targetParticleCount - this.spawnedDamageParticleIndex.Count;
				while (i < particlesToAdd)
				{
					int index = UnityEngine.Random.Range(0, this.listWithRandomNumbers.Count);
					GameObject particle = null;
					int slotOffset = 0;
					for (int j = 0; j < this.damgeParticle.Length; j++)
					{
						if (this.damgeParticle[j].particleParent.childCount + slotOffset > this.listWithRandomNumbers[index])
						{
							bool showParticle = true;
							// Power particles of parent-dependent units follow RequirementsMet;
							// other units follow their own first power hub, as in
							// setPlugStatusBySupply.
							if (this.damgeParticle[j].particleSubstance == SubstanceType.Power)
							{
								if (this.dependsOnParent)
								{
									if (!this.RequirementsMet)
									{
										showParticle = false;
									}
								}
								else if (this.powerHubsList.Count == 0 || !this.powerHubsList[0].currentDevice.haveSupply())
								{
									showParticle = false;
								}
							}
							else if (this.damgeParticle[j].particleSubstance == SubstanceType.Water)
							{
								for (int k = 0; k < this.waterHubsList.Count; k++)
								{
									if (this.waterHubsList[k].currentDevice.getSubstance() == SubstanceType.Water)
									{
										if (!this.waterHubsList[k].currentDevice.haveSupply())
										{
											showParticle = false;
											break;
										}
										break;
									}
								}
							}
							else if (this.damgeParticle[j].particleSubstance == SubstanceType.Methane)
							{
								for (int l = 0; l < this.waterHubsList.Count; l++)
								{
									if (this.waterHubsList[l].currentDevice.getSubstance() == SubstanceType.Methane)
									{
										if (!this.waterHubsList[l].currentDevice.haveSupply())
										{
											showParticle = false;
											break;
										}
										break;
									}
								}
							}
							else if (this.damgeParticle[j].particleSubstance == SubstanceType.Oxygen)
							{
								for (int m = 0; m < this.waterHubsList.Count; m++)
								{
									if (this.waterHubsList[m].currentDevice.getSubstance() == SubstanceType.Oxygen)
									{
										if (!this.waterHubsList[m].currentDevice.haveSupply())
										{
											showParticle = false;
											break;
										}
										break;
									}
								}
							}
							particle = UnityEngine.Object.Instantiate<GameObject>(this.damgeParticle[j].particlePrefab);
							// The parents must hold enough children in total to cover every slot
							// drawn. Otherwise no parent matches and particle is still null
							// below.
							particle.transform.parent = this.damgeParticle[j].particleParent.GetChild(this.listWithRandomNumbers[index] - slotOffset);
							// Making the new particle the first child is what lets the other
							// methods reach it as GetChild(0).
							particle.transform.SetAsFirstSibling();
							particle.SetActive(showParticle);
							break;
						}
						slotOffset += this.damgeParticle[j].particleParent.childCount;
					}
					// Zeroing the local transform places the particle at its slot's origin and
					// direction.
					particle.transform.localPosition = Vector3.zero;
					particle.transform.localRotation = Quaternion.identity;
					// When the slot's world scale is mirrored on z, that slot's local scale is
					// replaced with (1, 1, -1).
					if (particle.transform.parent.transform.lossyScale.z < 0f)
					{
						particle.transform.parent.transform.localScale = new Vector3(1f, 1f, -1f);
					}
					// Recording the slot and removing it from the pool keeps a slot from being
					// picked twice in one call.
					this.spawnedDamageParticleIndex.Add(this.listWithRandomNumbers[index]);
					this.listWithRandomNumbers.RemoveAt(index);
					i++;
				}
				return;
			}
			int n = 0;
			int particlesToRemove = this.spawnedDamageParticleIndex.Count - targetParticleCount;
			while (n < particlesToRemove)
			{
				// Removal picks a random occupied slot and stops emission, then destroys the
				// object after 2 s so that particles already emitted can fade. The slot is freed
				// right away, so it can be refilled before then.
				int removeIndex = UnityEngine.Random.Range(0, this.spawnedDamageParticleIndex.Count);
				int slotOffset = 0;
				for (int j = 0; j < this.damgeParticle.Length; j++)
				{
					if (this.damgeParticle[j].particleParent.childCount + slotOffset > this.spawnedDamageParticleIndex[removeIndex])
					{
						GameObject particle = this.damgeParticle[j].particleParent.GetChild(this.spawnedDamageParticleIndex[removeIndex] - slotOffset).GetChild(0).gameObject;
						particle.GetComponent<ParticleSystem>().Stop();
						UnityEngine.Object.Destroy(particle, 2f);
						break;
					}
					slotOffset += this.damgeParticle[j].particleParent.childCount;
				}
				this.spawnedDamageParticleIndex.RemoveAt(removeIndex);
				n++;
			}
		}
	}

	/// <summary>
	/// When safe from unintended damage, any non-intentional change, healing included, is refused
	/// with no side effects. Intentional changes skip the board sync. Any positive delta thins smog
	/// by 0.08; 0.3 becomes 0.22. Particles and cracks update only if the base class reports a
	/// change, but plug status and the health sync run on every call that gets past the first
	/// check.
	/// </summary>
	public override bool Try_ChangeHealth(HealthEventData healthEventData, EntityEventHandler.DamageType damageType, bool canKill)
	{
		if (this.safeFromNotIntentionalDamage && damageType != EntityEventHandler.DamageType.Intentional)
		{
			return false;
		}
		bool result = base.Try_ChangeHealth(healthEventData, damageType, canKill);
		if (damageType != EntityEventHandler.DamageType.Intentional)
		{
			this.SyncBoardHP();
		}
		if (healthEventData.Delta > 0f && this.smogLevel > 0f)
		{
			this.smogLevel = Mathf.Clamp(this.smogLevel - 0.08f, 0f, 1f);
			this.manageSmog(this.smogLevel);
		}
		if (result)
		{
			if (this.damgeParticle.Length != 0)
			{
				this.manageDamageParticle();
			}
			this.manageCrackByHP();
		}
		if (Mathf.Approximately(base.Entity.Health.Get(), this.m_MaxHealth) && this.plugsStatus != PlugSocketStatus.Work)
		{
			this.setPlugStatus(PlugSocketStatus.Work);
		}
		else if (base.Entity.Health.Get() < this.m_MaxHealth * 0.75f && this.plugsStatus != PlugSocketStatus.Broken)
		{
			this.setPlugStatus(PlugSocketStatus.Broken);
		}
		this.SendHealthSyncRequest();
		return result;
	}

	/// <summary>
	/// Trash is released into the world and shown. After an explosion death, the nearest Rigidbody
	/// on or above each piece is pushed from the last explosion's centre. With radius 10 and the
	/// default modifiers, force is 6000 over radius 10. Explosion objects fire on an explosion
	/// death or when explosionOnNaturalDeath is set.
	/// </summary>
	public virtual void doOnNaturalDeath()
	{
		for (int i = 0; i < this.trashObjects.Length; i++)
		{
			this.trashObjects[i].transform.SetNullParent();
			this.trashObjects[i].SetActive(true);
			if (base.Entity.damageType == EntityEventHandler.DamageType.Explosion)
			{
				Rigidbody trashRigidbody = this.trashObjects[i].GetComponentInParent<Rigidbody>();
				if (trashRigidbody != null && this.lastExplosion != null)
				{
					trashRigidbody.AddExplosionForce(this.lastExplosion.radius * this.explosionForceModifier, this.lastExplosion.transform.position, this.lastExplosion.radius * this.explosionRadiusModifier);
				}
			}
		}
		this.fillRSDynamicByMatUseNatural();
		if (base.Entity.damageType == EntityEventHandler.DamageType.Explosion || this.explosionOnNaturalDeath)
		{
			for (int j = 0; j < this.explosionObjects.Count; j++)
			{
				this.explosionObjects[j].transform.SetNullParent();
				this.explosionObjects[j].gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// With trashOnIntentionalDeath, trash is released as in a natural death. Without it, build
	/// materials go to the inventory only if building had reached completion.
	/// </summary>
	public virtual void doOnIntentionalDeath()
	{
		if (this.trashOnIntentionalDeath)
		{
			for (int i = 0; i < this.trashObjects.Length; i++)
			{
				this.trashObjects[i].transform.SetNullParent();
				this.trashObjects[i].SetActive(true);
			}
			this.fillRSDynamicByMatUseIntentional();
			return;
		}
		if (this.buildStepByStepBase && this.buildStepByStepBase.Progres >= this.buildStepByStepBase.CompletMax)
		{
			this.buildStepByStepBase.addAllToInventory();
		}
	}

	/// <summary>
	/// Dust and device teardown always run. Intentional damage goes to doOnIntentionalDeath unless
	/// naturalDeathOnIntentionalDeath is set, in which case it falls through to natural death.
	/// Player and explosion damage give a natural death. Any other damage type gets only dust and
	/// teardown.
	/// </summary>
	public virtual void basicDeathMethod()
	{
		this.showDustParticle();
		if (this.waterDevice)
		{
			this.waterDevice.onManualDestroy();
		}
		if (this.oxygenDevice)
		{
			this.oxygenDevice.onManualDestroy();
		}
		if (this.methaneDevice)
		{
			this.methaneDevice.onManualDestroy();
		}
		if (this.powerDevice)
		{
			this.powerDevice.onManualDestroy();
		}
		if (base.Entity.damageType == EntityEventHandler.DamageType.Intentional && !this.naturalDeathOnIntentionalDeath)
		{
			this.doOnIntentionalDeath();
			return;
		}
		if (base.Entity.damageType == EntityEventHandler.DamageType.Player || base.Entity.damageType == EntityEventHandler.DamageType.Explosion || this.naturalDeathOnIntentionalDeath)
		{
			this.doOnNaturalDeath();
		}
	}

	public override void OnExplossionHit(ExplosionEffect expEffect, Vector3 expCollidPos)
	{
		// Only hits inside the radius count. lastExplosion is stored because doOnNaturalDeath
		// later reads it to push the trash.
		float distance = Vector3.Distance(expEffect.transform.position, expCollidPos);
		if (distance < expEffect.radius)
		{
			this.lastExplosion = expEffect;
			// Linear falloff from the centre. With radius 10, distance 4 and forceModifier 1:
			// falloff 0.6, force = 6, health delta = -105.
			float falloff = 1f - distance / expEffect.radius;
			float force = falloff * expEffect.radius * expEffect.forceModifier;
			this.Try_ChangeHealth(GameControllerSecond.MemoryBuffer.HealthEventData.Set(-17.5f * force, null, default(Vector3), default(Vector3), 0f), EntityEventHandler.DamageType.Explosion, expEffect.CanDestroyObjects);
			if (expEffect.makeSmog)
			{
				// Smog is added only when falloff exceeds 0.6, that is, closer than 40% of the
				// radius. Falloff 0.8 adds 0.5, and the total stays within [0,1].
				this.smogLevel = Mathf.Clamp(this.smogLevel + Mathf.Clamp(2.5f * falloff - 1.5f, 0f, 1f), 0f, 1f);
				this.manageSmog(this.smogLevel);
			}
		}
	}

	/// <summary>
	/// Needs a build base. When trash exists, its resource sources become dynamic physics bodies;
	/// otherwise the build materials are dropped as items.
	/// </summary>
	public virtual void fillRSDynamicByMatUseNatural()
	{
		if (this.buildStepByStepBase)
		{
			if (this.trashObjects.Length != 0)
			{
				foreach (GameObject gameObject in this.trashObjects)
				{
					ResourcesSourcue resourcesSourcue;
					if (gameObject.TryGetComponent<ResourcesSourcue>(out resourcesSourcue))
					{
						resourcesSourcue.SetDynamic();
						resourcesSourcue.EnableRigid();
					}
				}
				return;
			}
			this.buildStepByStepBase.dropAllItems();
		}
	}

	/// <summary>
	/// Same as the natural version but only for fully built units, and the materials go straight to
	/// the inventory instead of being dropped.
	/// </summary>
	public virtual void fillRSDynamicByMatUseIntentional()
	{
		if (this.buildStepByStepBase && this.buildStepByStepBase.Progres >= this.buildStepByStepBase.CompletMax)
		{
			if (this.trashObjects.Length != 0)
			{
				foreach (GameObject gameObject in this.trashObjects)
				{
					ResourcesSourcue resourcesSourcue;
					if (gameObject.TryGetComponent<ResourcesSourcue>(out resourcesSourcue))
					{
						resourcesSourcue.SetDynamic();
						resourcesSourcue.EnableRigid();
					}
				}
				return;
			}
			this.buildStepByStepBase.addAllToInventory();
		}
	}

	[ContextMenu("DustTest")]
	public void showDustParticle()
	{
		// The main thunder renderer and every additional element each get their own dust burst;
		// null renderers are skipped.
		this.ShowDustForElement(this.thunderEffects, this.dustSize);
		foreach (UnitVitals.DustElement dustElement in this.additionalDustElements)
		{
			this.ShowDustForElement(dustElement.thunderEffects, dustElement.dustSize);
		}
	}

	/// <summary>
	/// The renderer's mesh becomes the emission shape and dustSizeElement becomes the count of
	/// burst 0, so the prefab needs at least one burst. The renderer is detached and hidden rather
	/// than removed, because the shape still points at it. All other components except MeshFilter
	/// and Transform are destroyed, along with its children. The dust and the detached shell are
	/// destroyed after 5 s.
	/// </summary>
	protected void ShowDustForElement(MeshRenderer thunderEffectsElement, int dustSizeElement)
	{
		if (thunderEffectsElement == null)
		{
			return;
		}
		GameObject dust = UnityEngine.Object.Instantiate<GameObject>(this.dustParticle);
		ParticleSystem dustSystem = dust.GetComponentInChildren<ParticleSystem>(true);
		ParticleSystem.ShapeModule shape = dustSystem.shape;
		shape.shapeType = ParticleSystemShapeType.MeshRenderer;
		shape.meshRenderer = thunderEffectsElement;
		ParticleSystem.EmissionModule emission = dustSystem.emission;
		ParticleSystem.Burst burst = emission.GetBurst(0);
		burst.count = dustSizeElement;
		emission.SetBurst(0, burst);
		thunderEffectsElement.transform.SetNullParent();
		foreach (Component component in thunderEffectsElement.GetComponents(typeof(Component)))
		{
			MeshRenderer meshRenderer = component as MeshRenderer;
			if (meshRenderer != null)
			{
				meshRenderer.enabled = false;
			}
			else if (!(component is MeshFilter) && !(component is Transform))
			{
				UnityEngine.Object.Destroy(component);
			}
		}
		for (int j = thunderEffectsElement.transform.childCount - 1; j >= 0; j--)
		{
			UnityEngine.Object.Destroy(thunderEffectsElement.transform.GetChild(j).gameObject);
		}
		UnityEngine.Object.Destroy(dust, 5f);
		UnityEngine.Object.Destroy(thunderEffectsElement.gameObject, 5f);
	}

	/// <summary>
	/// The type parameters don't affect the result; only subsType picks which stored device's
	/// GameObject is returned, or null.
	/// </summary>
	public GameObject GetDeviceGameobject<SectionType, DeviceType, DragCableType, HubType, ContainerType>(SubstanceType subsType) where SectionType : BaseSectionManager<SectionType, DeviceType, DragCableType, HubType, ContainerType> where DeviceType : BaseSingleDevice<DeviceType, SectionType, DragCableType, HubType, ContainerType> where DragCableType : DragCable<DragCableType, HubType, DeviceType, SectionType, ContainerType> where HubType : BaseHubManager<DragCableType, DeviceType, SectionType, HubType, ContainerType> where ContainerType : BaseElecSubsSwitch<DeviceType, SectionType, DragCableType, HubType, ContainerType>
	{
		if (subsType == SubstanceType.Power)
		{
			if (this.powerDevice != null)
			{
				return this.powerDevice.gameObject;
			}
			return null;
		}
		else if (subsType == SubstanceType.Water)
		{
			if (this.waterDevice != null)
			{
				return this.waterDevice.gameObject;
			}
			return null;
		}
		else if (subsType == SubstanceType.Oxygen)
		{
			if (this.oxygenDevice != null)
			{
				return this.oxygenDevice.gameObject;
			}
			return null;
		}
		else
		{
			if (subsType != SubstanceType.Methane)
			{
				return null;
			}
			if (this.methaneDevice != null)
			{
				return this.methaneDevice.gameObject;
			}
			return null;
		}
	}

	/// <summary>
	/// For each used slot in each saved container, the stack goes to the main inventory first and
	/// any remainder to the hotbar. This method does not remove items from the container itself.
	/// </summary>
	public virtual void ReturnAllItemsToInventory()
	{
		foreach (ContainerData containerData in this.ContainersDataToSave)
		{
			Tuple<List<int>, int> tuple = containerData._cointainer.FindUsedSlots();
			for (int j = 0; j < tuple.Item1.Count; j++)
			{
				int addedToHotbar = 0;
				SavableItem currentItem = containerData._cointainer.DragElements[tuple.Item1[j]].CurrentItem;
				int addedToInventory;
				MonoSingleton<InventoryController>.Instance.mainInventory.TryAddItem(currentItem, currentItem.CurrentInStack, out addedToInventory);
				// The hotbar is tried only when the main inventory's out count is below the stack
				// size. The notification shows the sum of both out counts.
				if (addedToInventory < currentItem.CurrentInStack)
				{
					GameControllerSecond.hotbar.m_HotbarContainer.TryAddItem(currentItem, currentItem.CurrentInStack - addedToInventory, out addedToHotbar);
				}
				MonoSingleton<NotificationController>.Instance.PushConsoleMessage(new GroupMessageItemData(currentItem.ItemData, addedToInventory + addedToHotbar), Values.NotificationValue.LOW_PRIORITY, false, default(Color), 16, InfoPanelManager.MType.Info);
			}
		}
	}

	public ISynchronizer Synchronizer { get; set; }

	public int ComponentId { get; set; }

	/// <summary>
	/// These names must match the strings used by the Send* methods and the switch in
	/// ReceiveUpdatedValue.
	/// </summary>
	public List<DeclaredParameter> GetDeclaredParameters()
	{
		return new List<DeclaredParameter>
		{
			new DeclaredParameter("health", 1),
			new DeclaredParameter("ice", 1),
			new DeclaredParameter("dirt", 1),
			new DeclaredParameter("smog", 1)
		};
	}

	/// <summary>
	/// Only the synchronizer and ID are stored; sends still wait until the synchronizer reports
	/// Initialized.
	/// </summary>
	public void Initialize(ISynchronizer synchronizer, int componentId, bool serverInitializeByYou)
	{
		this.Synchronizer = synchronizer;
		this.ComponentId = componentId;
	}

	/// <summary>
	/// The Send* methods all skip when there is no initialised synchronizer, or while a received
	/// value is being applied, so an incoming update is not sent back out.
	/// </summary>
	private void SendHealthSyncRequest()
	{
		if (this.Synchronizer == null || !this.Synchronizer.Initialized || this.isSynchronizing)
		{
			return;
		}
		this.Synchronizer.SendValueSynchronizeRequest(this.ComponentId, new NetworkValue(base.Entity.Health.Get()), "health", 0);
	}

	private void SendDirtSyncRequest()
	{
		if (this.Synchronizer == null || !this.Synchronizer.Initialized || this.isSynchronizing)
		{
			return;
		}
		this.Synchronizer.SendValueSynchronizeRequest(this.ComponentId, new NetworkValue(this.dirtLevel), "dirt", 0);
	}

	private void SendSmogSyncRequest()
	{
		if (this.Synchronizer == null || !this.Synchronizer.Initialized || this.isSynchronizing)
		{
			return;
		}
		this.Synchronizer.SendValueSynchronizeRequest(this.ComponentId, new NetworkValue(this.smogLevel), "smog", 0);
	}

	private void SendIceSyncRequest()
	{
		if (this.Synchronizer == null || !this.Synchronizer.Initialized || this.isSynchronizing)
		{
			return;
		}
		this.Synchronizer.SendValueSynchronizeRequest(this.ComponentId, new NetworkValue(this.iceLevel), "ice", 0);
	}

	/// <summary>
	/// isSynchronizing wraps the apply so that manageDirt, manageIce and manageSmog don't re-send.
	/// Dirt is written to the field, skipping DirtLevel's clamp and save flag. Health changes here
	/// refresh particles and cracks but not plug status. Unknown parameter names are ignored.
	/// </summary>
	public void ReceiveUpdatedValue(NetworkValue value, string parameterName, int valueIndex)
	{
		this.isSynchronizing = true;
		switch (parameterName)
		{
		case "health":
			base.Entity.Health.SetAndDontUpdate(value.FloatVal.Value);
			if (this.damgeParticle.Length != 0)
			{
				this.manageDamageParticle();
			}
			this.manageCrackByHP();
			break;
		case "dirt":
			this.dirtLevel = value.FloatVal.Value;
			this.manageDirt(this.dirtLevel);
			break;
		case "ice":
			this.iceLevel = value.FloatVal.Value;
			this.manageIce(this.iceLevel);
			break;
		case "smog":
			this.smogLevel = value.FloatVal.Value;
			this.manageSmog(this.smogLevel);
			break;
		}
		this.isSynchronizing = false;
	}

	/// <summary>
	/// Takes the first value as health. No call here sends a sync request, so the flag is not set.
	/// </summary>
	public void ReceiveUpdatedParameter(NetworkParameter parameter)
	{
		base.Entity.Health.SetAndDontUpdate(parameter.Values[0].FloatVal.Value);
		if (this.damgeParticle.Length != 0)
		{
			this.manageDamageParticle();
		}
		this.manageCrackByHP();
	}

	[SerializeField]
	private BoardController boardController;

	/// <summary>
	/// Each entry's parent children are damage-particle slots, numbered in array order across
	/// entries; together they cover slots 0–9.
	/// </summary>
	public UnitVitals.DamageParticle[] damgeParticle;

	public GameObject[] trashObjects;

	/// <summary>
	/// Multiplied by the last explosion's radius to give the force pushing trash on an explosion
	/// death.
	/// </summary>
	public float explosionForceModifier = 600f;

	public float explosionRadiusModifier = 1f;

	protected Coroutine cracksCor;

	protected int crackHP;

	protected Material crackMaterial;

	/// <summary>
	/// Filled in Awake with detectors from all children, inactive ones included.
	/// </summary>
	protected List<CracksShaderDetector> cracksSDs = new List<CracksShaderDetector>();

	/// <summary>
	/// Raised by nearby smog-making explosions, lowered by 0.08 per heal, and kept within [0,1].
	/// </summary>
	[Range(0f, 1f)]
	public float smogLevel;

	[Range(0f, 1f)]
	public float iceLevel;

	/// <summary>
	/// Always within [0,1] when written through DirtLevel; network updates write it directly.
	/// </summary>
	[Range(0f, 1f)]
	[SerializeField]
	private float dirtLevel;

	[Header("Thunder FX")]
	public MeshRenderer thunderEffects;

	[Header("Dust FX")]
	public GameObject dustParticle;

	public int dustSize;

	[SerializeField]
	protected List<UnitVitals.DustElement> additionalDustElements = new List<UnitVitals.DustElement>();

	[HideInInspector]
	public ExplosionEffect lastExplosion;

	/// <summary>
	/// Slot numbers, 0–9, that currently hold a spawned damage particle.
	/// </summary>
	[HideInInspector]
	public List<int> spawnedDamageParticleIndex = new List<int>();

	public List<ExplosionEffect> explosionObjects = new List<ExplosionEffect>();

	public List<WaterHubManager> waterHubsList = new List<WaterHubManager>();

	public List<PowerHubManager> powerHubsList = new List<PowerHubManager>();

	public bool explosionOnNaturalDeath;

	public bool naturalDeathOnIntentionalDeath;

	public bool trashOnIntentionalDeath;

	/// <summary>
	/// Last status pushed to the plugs; the health checks compare against it to avoid reapplying
	/// the same status.
	/// </summary>
	private PlugSocketStatus plugsStatus;

	/// <summary>
	/// Enumerator of the last dirt change, kept so onWeatherEventChange can restart it.
	/// </summary>
	private IEnumerator changeDirt;

	public SinglePowerDevice powerDevice;

	public SingleWaterDevice waterDevice;

	public SingleWaterDevice oxygenDevice;

	public SingleWaterDevice methaneDevice;

	public Sprite tabletIcon;

	public bool doNotDisplayOnInfoPanel;

	protected bool safeFromNotIntentionalDamage;

	protected BuildStepByStepBase buildStepByStepBase;

	[SerializeField]
	protected List<ContainerData> containersDataToSave = new List<ContainerData>();

	protected PowerPlugSocketWithFuse powerPlugSocketWithFuse;

	[SerializeField]
	protected DragBuilderChanger dragBuilderChanger;

	/// <summary>
	/// When set, ParentVitals can be assigned and power requirements come from the parent.
	/// </summary>
	[SerializeField]
	private bool dependsOnParent;

	private UnitVitals parentVitals;

	/// <summary>
	/// Scratch pool of free particle slots, rebuilt by manageDamageParticle on each call.
	/// </summary>
	private List<int> listWithRandomNumbers = new List<int>();

	private FasterCleaningSpeedFeature fasterCleaningSpeedFeature;

	/// <summary>
	/// Handle to the running dirt coroutine, used to stop it before another one starts.
	/// </summary>
	private Coroutine dirtCoroutine;

	private NetworkValue[] pieceValues;

	/// <summary>
	/// True only while ReceiveUpdatedValue applies a remote value.
	/// </summary>
	private bool isSynchronizing;

	/// <summary>
	/// One group of damage-particle slots: the children of particleParent, spawning particlePrefab
	/// and shown by the supply of particleSubstance.
	/// </summary>
	[Serializable]
	public class DamageParticle
	{
		public SubstanceType particleSubstance;

		public GameObject particlePrefab;

		public Transform particleParent;
	}

	/// <summary>
	/// An extra renderer that turns into a dust burst of dustSize on death.
	/// </summary>
	[Serializable]
	public struct DustElement
	{
		public MeshRenderer thunderEffects;

		public int dustSize;
	}
}
