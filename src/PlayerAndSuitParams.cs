/*
 * Tracks the player suit's energy and radiation dose in one singleton component and keeps the
 * battery items in the suit's battery slots in step with that energy. Start hooks game-time
 * events: the ten-minute and forced-duration ticks drain energy through UpdateParams, and the
 * one-minute and forced ten-minute ticks rebuild the dose through modifyRadiation, which can also
 * damage health. Every energy change passes through onChangeEnergy, which swaps in a spare battery
 * at zero and drives the warning panel, alert clips and the pipboy bar. Battery Durability (0–100)
 * and energy are converted both ways: with a light suit slot 0 alone holds maxEnergy, and with the
 * heavy suit maxEnergy is split evenly across the slots. The class also runs the flashlight,
 * charging and suit-change coroutines, toggles night vision, and saves and loads its state through
 * ES2.
 */
using Freeplay.Data;
using Evlemex;
using Evlemex.DevConsole;
using Evlemex.OccupyMars.BuildingRoomSystem;
using Evlemex.OccupyMars.Controllers.Devices.Usable;
using Evlemex.OccupyMars.ElecSubsSystem;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.Radiation;
using Evlemex.OccupyMars.UI.Notification;
using Pyramid.States;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TechTree.Features;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.Events;
using Evlemex.OccupyMars.Utils.Keys;

/// <summary>
/// The base MonoSingleton supplies the Instance through which modifyRadiation reads this
/// component's own energy. The Cheatable attribute goes with the Cheat attribute on the public
/// ToggleNightVision.
/// </summary>
[Cheatable(true)]
public class PlayerAndSuitParams : UltimateSurvival.MonoSingleton<PlayerAndSuitParams>
{
	/// <summary>
	/// Returns the live list rather than a copy, so areas added or removed through it are seen on
	/// the next modifyRadiation tick.
	/// </summary>
	public List<RadiationArea> RadiationAreas
	{
		get
		{
			return this.radiationAreas;
		}
	}

	/// <summary>
	/// Returns the live list; modifyRadiation walks it twice per tick, once for positive values as
	/// sources and once for negative values as protection.
	/// </summary>
	public List<IRadiationRegion> RadiationRegions
	{
		get
		{
			return this.radiationRegions;
		}
	}

	/// <summary>
	/// The setter only writes the flag; unlike ToggleNightVision it does not switch the volume or
	/// the light.
	/// </summary>
	public bool NightVisionIsActive
	{
		get
		{
			return this.nightVisionIsActive;
		}
		set
		{
			this.nightVisionIsActive = value;
		}
	}

	/// <summary>
	/// Set only by UnlockAutoChange or OnLoad. While it is false, GetBattery always fails and the
	/// no-battery notice at 15% is never shown.
	/// </summary>
	public bool AutoChangeUnlocked
	{
		get
		{
			return this.autoChangeUnlocked;
		}
	}

	/// <summary>
	/// While this is false, ToggleNightVision without force does nothing, so the input key has no
	/// effect.
	/// </summary>
	public bool NightVisionUnlocked
	{
		get
		{
			return this.nightVisionUnlocked;
		}
		set
		{
			this.nightVisionUnlocked = value;
		}
	}

	/// <summary>
	/// Editor context-menu entry that writes the energy value directly.
	/// </summary>
	[ContextMenu("SetEnergy0")]
	public void SetEnergy0()
	{
		this.energy.Set(1f);
	}

	/// <summary>
	/// Console and context-menu entry. It flips the current state with force set, which skips the
	/// unlock and helmet checks but not the feedback-window or change-panel checks.
	/// </summary>
	[Cheat("ToggleNightVision", "Debug")]
	[ContextMenu("ToggleNightVision")]
	public void ToggleNightVision()
	{
		this.ToggleNightVision(!this.nightVisionIsActive, true);
	}

	/// <summary>
	/// The guards run in order: an open feedback window or an active change panel always blocks.
	/// Without force, a locked feature or an empty helmet container also blocks. Once past the
	/// guards, the flag and the volume follow isActive. The light follows it only outside
	/// third-person view; ToggleNightVisionLightOnChange keeps the same rule when the camera
	/// switches later.
	/// </summary>
	private void ToggleNightVision(bool isActive, bool force = false)
	{
		if (FeedbackManager.instance.IsOpened)
		{
			return;
		}
		if (!this.nightVisionUnlocked && !force)
		{
			return;
		}
		if (GameControllerSecond.MasterChangePanel != null && GameControllerSecond.MasterChangePanel.isActiveAndEnabled)
		{
			return;
		}
		if (this.helmetItemContainer.IsEmpty() && !force)
		{
			return;
		}
		this.nightVisionIsActive = isActive;
		this.nightVisionVolume.SetActive(this.nightVisionIsActive);
		if (GameControllerSecond.cameraTypeToggler.cameraType != CameraTypeToggler.CameraType.TPP)
		{
			this.nightVisionLight.enabled = this.nightVisionIsActive;
			return;
		}
		this.nightVisionLight.enabled = false;
	}

	/// <summary>
	/// Fills the radiation caches, sets starting energy and wires every event handler. OnDestroy
	/// removes the same handlers.
	/// </summary>
	private void Start()
	{
		// Both caches get a key for each RadiationDamage value, so modifyRadiation can use += on
		// any type without a missing-key error. The protection cache leaves out NO.
		RadiationDamage[] damageTypes = (RadiationDamage[])Enum.GetValues(typeof(RadiationDamage));
		for (int i = 0; i < damageTypes.Length; i++)
		{
			this.radiationDictonaryCache.Add(damageTypes[i], 0f);
		}
		for (int j = 0; j < damageTypes.Length; j++)
		{
			if (damageTypes[j] != RadiationDamage.NO)
			{
				this.radiationDictonaryPreventCache.Add(damageTypes[j], 0f);
			}
		}
		// Energy is set to full before the change listener is added, so this first Set does not
		// run onChangeEnergy or its warnings.
		this.energy.Set(this.maxEnergy);
		this.changePipboyText();
		this.energy.AddChangeListener(new Action(this.onChangeEnergy));
		this.radiation.AddChangeListener(new Action(this.onChangeRadiation));
		this.radiationShieldingSuitFeature = UltimateSurvival.MonoSingleton<GameControllerSecond>.Instance.PossibleFeatures.FindNecessaryFeature<RadiationShieldingSuitFeature>();
		DataManager.OnLoadData += new DataManager.OnDataManagerEvent(this.OnLoad);
		DataManager.OnSaveData += new DataManager.OnDataManagerEvent(this.OnSave);
		CameraTypeToggler.OnCameraChange += new CameraTypeToggler.CameraChangeEvent(this.ToggleNightVisionLightOnChange);
		MainTimeControler.after10MinuteUpdateEvent += new MainTimeControler.UpdateEvent(this.UpdateParams);
		MainTimeControler.forceOnEndEventDuration += new MainTimeControler.UpdateEventDuration(this.UpdateParams);
		WarningPanel.Instance.setEnergyIn(this.energy.Get() / this.maxEnergy);
		if (DataManager.Instance.GetMode() == GameMode.FreePlay)
		{
			// In free play the drain scales with the start condition. With EnergyUsage 0.118 and
			// CONSUMPTION_PARAMETERS 0, usage is 1 × 0.059 = 0.059. With 1 it is 0.118, and with 2
			// it is 0.177.
			this.energyUsage = (FreeplayStartConditions.CONSUMPTION_PARAMETERS + 1) * (this.EnergyUsage / 2f);
		}
		else
		{
			this.energyUsage = this.EnergyUsage;
		}
		MainTimeControler.OneMinuteUpdateEvent += new MainTimeControler.UpdateEvent(this.modifyRadiation);
		MainTimeControler.forceAfter10MinuteEvent += new MainTimeControler.UpdateEvent(this.modifyRadiation10x);
		// Health changes drive the low-health music in OnCheckTrashHold.
		UltimateSurvival.GameController.LocalPlayer.Health.AddChangeListener(new Action(this.OnCheckTrashHold));
		// Exactly three battery slots are assumed here; OnDestroy removes the listener from the
		// same three indices.
		this.batteryItemContainer.ItemHolders[0].Updated.AddListener(new Action<ItemHolder>(this.OnBatterySlotUpdated));
		this.batteryItemContainer.ItemHolders[1].Updated.AddListener(new Action<ItemHolder>(this.OnBatterySlotUpdated));
		this.batteryItemContainer.ItemHolders[2].Updated.AddListener(new Action<ItemHolder>(this.OnBatterySlotUpdated));
		GameEvents instance = UltimateSurvival.MonoSingleton<GameEvents>.Instance;
		// Delegate.Combine appends this handler to the existing OnSuitChanged chain instead of
		// replacing it.
		instance.OnSuitChanged = (UnityAction<SuitProfile, SuitProfile>)Delegate.Combine(instance.OnSuitChanged, new UnityAction<SuitProfile, SuitProfile>(this.SetBatteryEnergyOnSuitChange));
	}

	/// <summary>
	/// Runs on every camera switch, so night vision never shows its light in third-person view and
	/// the light comes back in other views if night vision is still active.
	/// </summary>
	private void ToggleNightVisionLightOnChange(CameraTypeToggler.CameraType _typ)
	{
		if (_typ == CameraTypeToggler.CameraType.TPP)
		{
			this.nightVisionLight.enabled = false;
			return;
		}
		this.nightVisionLight.enabled = this.nightVisionIsActive;
	}

	/// <summary>
	/// When health falls below musicPlayer.TrashHold, priority music starts, using the night player
	/// if UniStorm reports night. At or above the threshold, both players are told their music has
	/// finished.
	/// </summary>
	private void OnCheckTrashHold()
	{
		if (UltimateSurvival.GameController.LocalPlayer.Health.Get() < this.musicPlayer.TrashHold)
		{
			UltimateSurvival.MonoSingleton<SoundManager>.Instance.PlayPriorityMusic(UltimateSurvival.MonoSingleton<SoundManager>.Instance.musicAudio, UltimateSurvival.MonoSingleton<SoundManager>.Instance.musicClips, (GameControllerSecond.unistorm.CurrentTimeOfDay == UniStorm.UniStormSystem.CurrentTimeOfDayEnum.Night) ? this.nightHealthMusicPlayer : this.musicPlayer);
			return;
		}
		this.musicPlayer.MusicFinished();
		this.nightHealthMusicPlayer.MusicFinished();
	}

	/// <summary>
	/// Drains energy for a forced time skip of duration minutes in whole ten-minute steps. Integer
	/// division drops the remainder: duration 35 gives 3 steps, so usage is 3 × energyUsage before
	/// the multiplier.
	/// </summary>
	public void UpdateParams(int duration)
	{
		int steps = duration / 10;
		float usage = this.energyUsage * steps;
		// During sleepLimit, a drain that would take energy below 15% of maxEnergy instead pins it
		// at 15%. With maxEnergy 60 the floor is 9: energy 10 becomes 9, and energy already at or
		// under 9 is left as it is.
		if (UltimateSurvival.MonoSingleton<UltimateSurvival.GameController>.Instance.sleepLimit && this.energy.Get() - usage * this.energyUsageMultiplayer < this.maxEnergy * 0.15f)
		{
			if (this.energy.Get() > this.maxEnergy * 0.15f)
			{
				this.energy.Set(this.maxEnergy * 0.15f);
			}
		}
		else if (this.energy.Get() >= usage * this.energyUsageMultiplayer)
		{
			this.energy.Set(this.energy.Get() - usage * this.energyUsageMultiplayer);
		}
		else
		{
			// There is not enough energy for the drain. If a spare battery exists, the current
			// battery is marked empty and the spare is swapped in. The early return skips the
			// durability write below, because that slot now holds a different item.
			SavableItem savableItem = null;
			if (this.GetBattery(out savableItem))
			{
				if (this.batteryItemContainer.ItemHolders[this.currentBattery].HasItem)
				{
					this.SetBatteryDurability(0f, false, -1);
				}
				this.AutoReplaceBattery(savableItem);
				return;
			}
			this.energy.Set(0f);
		}
		// Writes the remaining energy back into the active battery's Durability, so the item shows
		// the same charge as the suit.
		if (this.batteryItemContainer.ItemHolders[this.currentBattery].HasItem)
		{
			this.SetBatteryDurability(this.energy.Get(), false, -1);
		}
	}

	/// <summary>
	/// Handler for one ten-minute tick; it follows the same drain, sleep floor and battery swap
	/// rules as the overload. Exceptions are logged and swallowed, and the durability sync after
	/// the catch still runs.
	/// </summary>
	public void UpdateParams()
	{
		try
		{
			if (UltimateSurvival.MonoSingleton<UltimateSurvival.GameController>.Instance.sleepLimit && this.energy.Get() - this.energyUsage < this.maxEnergy * 0.15f)
			{
				if (this.energy.Get() > this.maxEnergy * 0.15f)
				{
					this.energy.Set(this.maxEnergy * 0.15f);
				}
			}
			else if (this.energy.Get() >= this.energyUsage * this.energyUsageMultiplayer)
			{
				this.energy.Set(this.energy.Get() - this.energyUsage * this.energyUsageMultiplayer);
			}
			else
			{
				SavableItem savableItem = null;
				if (this.GetBattery(out savableItem))
				{
					if (this.batteryItemContainer.ItemHolders[this.currentBattery].HasItem)
					{
						this.SetBatteryDurability(0f, false, -1);
					}
					this.AutoReplaceBattery(savableItem);
					return;
				}
				this.energy.Set(0f);
			}
		}
		catch (Exception ex)
		{
			Debug.LogError("Exception caught: " + ex.Message);
			Debug.LogError("Stack Trace: " + ex.StackTrace);
		}
		if (this.batteryItemContainer.ItemHolders[this.currentBattery].HasItem)
		{
			this.SetBatteryDurability(this.energy.Get(), false, -1);
		}
	}

	/// <summary>
	/// Listener on every energy change. When notUseEnergySuit is set, it puts back the last value
	/// with SetAndDontUpdate, so the change is undone without calling this listener again.
	/// </summary>
	public void onChangeEnergy()
	{
		if (!this.notUseEnergySuit)
		{
			// At zero, a spare battery is tried first. The return skips the warnings and the text
			// update, since the swap changes energy again.
			if (this.energy.Get() == 0f)
			{
				SavableItem savableItem = null;
				if (this.GetBattery(out savableItem))
				{
					if (this.batteryItemContainer.ItemHolders[this.currentBattery].HasItem)
					{
						this.SetBatteryDurability(0f, false, -1);
					}
					this.AutoReplaceBattery(savableItem);
					return;
				}
				// The warning fires only on the step into zero, and not while a
				// WaitForWarningUpdates wait is pending, because that coroutine raises the warning
				// itself once PlayerTouchscreen closes.
				if (this.energy.GetLastValue() != 0f && !this.showWarrningAfterPipboyClose)
				{
					WarningPanel.Instance.StartWarning(WarningType.energy);
					WarningPanel.Instance.setEnergyIn(0f);
					UltimateSurvival.MonoSingleton<SoundManager>.Instance.PlayPriorityMusic(UltimateSurvival.MonoSingleton<SoundManager>.Instance.musicAudio, UltimateSurvival.MonoSingleton<SoundManager>.Instance.musicClips, (GameControllerSecond.unistorm.CurrentTimeOfDay == UniStorm.UniStormSystem.CurrentTimeOfDayEnum.Night) ? this.nightEnergyMusicPlayer : this.energyMusicPlayer);
				}
			}
			else
			{
				// Leaving zero stops the energy warning and its music. The panel gauge is only
				// rewritten when the value really moved.
				if (this.energy.GetLastValue() == 0f)
				{
					WarningPanel.Instance.StopWarning(WarningType.energy);
					this.energyMusicPlayer.MusicFinished();
					this.nightEnergyMusicPlayer.MusicFinished();
				}
				if (!Mathf.Approximately(this.energy.GetLastValue(), this.energy.Get()))
				{
					WarningPanel.Instance.setEnergyIn(this.energy.Get() / this.maxEnergy);
				}
			}
			// powerLevel is a percentage; for example, energy 30 of 60 gives 50, which is then
			// checked against each warning threshold.
			this.powerLevel = this.energy.Get() / this.maxEnergy * 100f;
			this.UpdateOxygenWarnings(this.powerLevel);
		}
		else
		{
			this.energy.SetAndDontUpdate(this.energy.GetLastValue());
		}
		this.changePipboyText();
	}

	/// <summary>
	/// Disarms every threshold. After a jump in energy, such as a battery swap or a suit change, no
	/// alert plays until the level has first been above a threshold and then drops below it again.
	/// </summary>
	private void ResetWarrningFlags()
	{
		this.playPowerWarningAt5 = false;
		this.playPowerWarningAt15 = false;
		this.displayNoBottlesWarningAt15 = false;
		this.playPowerWarningAt25 = false;
		this.playPowerWarningAt50 = false;
		this.playPowerWarningAt75 = false;
	}

	/// <summary>
	/// Checks the power percentage against thresholds of 5, 15, 25, 50 and 75, each with its own
	/// alert clip index. The second check at 15 uses its own flag and shows a text notice instead
	/// of playing a clip.
	/// </summary>
	private void UpdateOxygenWarnings(float prop)
	{
		this.CheckWarningConditions(ref this.playPowerWarningAt5, 5f, prop, 100);
		this.CheckWarningConditions(ref this.playPowerWarningAt15, 15f, prop, 25);
		this.CheckWarningConditions(ref this.displayNoBottlesWarningAt15, 15f, prop, KeyTranslation.NoBatteryToSwitch);
		this.CheckWarningConditions(ref this.playPowerWarningAt25, 25f, prop, 91);
		this.CheckWarningConditions(ref this.playPowerWarningAt50, 50f, prop, 92);
		this.CheckWarningConditions(ref this.playPowerWarningAt75, 75f, prop, 93);
	}

	/// <summary>
	/// Works as a one-shot latch. The flag arms when the level is above warningLevel and fires once
	/// when the level drops below it, then stays disarmed until the level rises above again. For
	/// example, at threshold 50: 60 arms it, 49 plays the clip, 48 does nothing. A level exactly
	/// equal to warningLevel neither arms nor fires.
	/// </summary>
	private void CheckWarningConditions(ref bool isArmed, float warningLevel, float currnetOxygenLevel, int indexOfAlertClip)
	{
		if (!isArmed && currnetOxygenLevel > warningLevel)
		{
			isArmed = true;
		}
		if (isArmed && currnetOxygenLevel < warningLevel)
		{
			isArmed = false;
			UltimateSurvival.MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(UltimateSurvival.MonoSingleton<SoundManager>.Instance.alertsSounds, UltimateSurvival.MonoSingleton<SoundManager>.Instance.alertsClips[indexOfAlertClip], 0f);
		}
	}

	/// <summary>
	/// Uses the same latch as the clip overload, but only once auto change is unlocked. When it
	/// fires, GetBattery searches the inventory, and the red console notice appears only if no
	/// spare battery is found.
	/// </summary>
	private void CheckWarningConditions(ref bool isArmed, float warningLevel, float currnetOxygenLevel, KeyTranslation textToDisplay)
	{
		if (!this.autoChangeUnlocked)
		{
			return;
		}
		if (!isArmed && currnetOxygenLevel > warningLevel)
		{
			isArmed = true;
		}
		if (isArmed && currnetOxygenLevel < warningLevel)
		{
			isArmed = false;
			SavableItem savableItem = null;
			if (!this.GetBattery(out savableItem))
			{
				UltimateSurvival.MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(textToDisplay), Values.NotificationValue.LOW_PRIORITY, false, Color.red, 16, InfoPanelManager.MType.Info);
			}
		}
	}

	/// <summary>
	/// While the heavy suit is worn with energy above zero, this method only stops a running
	/// radiation warning and never starts one. Otherwise the warning starts when the dose crosses
	/// above radiationBorderValue (last value ≤ 49, new value &gt; 49) and stops when it crosses
	/// back down.
	/// </summary>
	public void onChangeRadiation()
	{
		if (UltimateSurvival.MonoSingleton<UltimateSurvival.GameController>.Instance.getHeavySuitWorn() && this.energy.Get() > 0f)
		{
			if (this.radiation.GetLastValue() > this.radiationBorderValue)
			{
				WarningPanel.Instance.StopWarning(WarningType.radiation);
			}
			return;
		}
		if (this.radiation.Get() > this.radiationBorderValue)
		{
			if (this.radiation.GetLastValue() <= this.radiationBorderValue)
			{
				WarningPanel.Instance.StartWarning(WarningType.radiation);
				return;
			}
		}
		else if (this.radiation.GetLastValue() > this.radiationBorderValue)
		{
			WarningPanel.Instance.StopWarning(WarningType.radiation);
		}
	}

	/// <summary>
	/// The percentage is cut to a whole number by the int cast, so 59.9% shows as "59%". The image
	/// fill uses the unrounded fraction from 0 to 1.
	/// </summary>
	public void changePipboyText()
	{
		if (this.energyBarPipboyText != null)
		{
			this.energyBarPipboyText.text = ((int)(this.energy.Get() / this.maxEnergy * 100f)).ToString() + "%";
			this.energyBarPipboyImage.fillAmount = this.energy.Get() / this.maxEnergy;
			return;
		}
		Debug.Log("PlayerParameters energyBarPipboyText is NULL!!");
	}

	/// <summary>
	/// The flashlight counts as on whenever its GameObject is active, whether or not the drain
	/// coroutine still runs.
	/// </summary>
	public bool flashLightEnabled()
	{
		return this.flashlight.gameObject.activeSelf;
	}

	/// <summary>
	/// Switches on if the light is off; otherwise ForceDisableFlashlight turns it off.
	/// </summary>
	private void toogleFlashlightSub()
	{
		if (!this.ForceEnableFlashlight())
		{
			this.ForceDisableFlashlight();
		}
	}

	/// <summary>
	/// Returns false and changes nothing if the light is already on. If a coroutine handle is still
	/// held, that coroutine is stopped first, with the same deactivation and off sound it would
	/// have produced, and then a fresh drain coroutine starts.
	/// </summary>
	public bool ForceEnableFlashlight()
	{
		if (!this.flashLightEnabled())
		{
			if (this.flashlightCor != null)
			{
				base.StopCoroutine(this.flashlightCor);
				this.flashlight.gameObject.SetActive(false);
				UltimateSurvival.MonoSingleton<SoundManager>.Instance.PlayOneShoot(UltimateSurvival.MonoSingleton<SoundManager>.Instance.toolsSounds, UltimateSurvival.MonoSingleton<SoundManager>.Instance.toolsClips, 45);
				this.flashlightCor = null;
			}
			this.flashlightCor = base.StartCoroutine(this.FlashlightEnabled());
			return true;
		}
		return false;
	}

	/// <summary>
	/// Acts only while flashlightCor is set. Stopping the coroutine skips its own cleanup, so the
	/// deactivation, the sound and clearing the handle are repeated here.
	/// </summary>
	public void ForceDisableFlashlight()
	{
		if (this.flashlightCor != null)
		{
			base.StopCoroutine(this.flashlightCor);
			this.flashlight.gameObject.SetActive(false);
			UltimateSurvival.MonoSingleton<SoundManager>.Instance.PlayOneShoot(UltimateSurvival.MonoSingleton<SoundManager>.Instance.toolsSounds, UltimateSurvival.MonoSingleton<SoundManager>.Instance.toolsClips, 45);
			this.flashlightCor = null;
		}
	}

	[ContextMenu("toogleLight")]
	public void toogleFlashlight()
	{
		this.toogleFlashlightSub();
	}

	/// <summary>
	/// Returns early when the light is off, so the toggle below can only switch the light off.
	/// </summary>
	public void ForceDisableFlashlightFromAnimator()
	{
		if (!this.flashLightEnabled())
		{
			return;
		}
		this.forceToogleFlashlight();
	}

	public void forceToogleFlashlight()
	{
		this.toogleFlashlightSub();
	}

	/// <summary>
	/// Polls the night-vision input each frame, without force, so the unlock and helmet rules
	/// apply.
	/// </summary>
	private void Update()
	{
		if (GameControllerSecond.RewiredInput.inputVarDefault.nightVisionDown)
		{
			this.ToggleNightVision(!this.nightVisionIsActive, false);
		}
		// The flashlight is aimed only while its coroutine runs. In first-person view it copies
		// the camera rotation. In other views its pitch follows the third-person camera angle.
		if (this.flashlightCor != null)
		{
			CameraTypeToggler cameraTypeToggler = GameControllerSecond.cameraTypeToggler;
			if (cameraTypeToggler.cameraType == CameraTypeToggler.CameraType.FPP)
			{
				this.flashlightParent.rotation = cameraTypeToggler.FPPCameraMouseLook.transform.rotation;
			}
			else
			{
				if (Jetpack.Instance != null && Jetpack.Instance.use)
				{
					// Moves the light between the jetpack and normal anchors based on controller
					// height. Height 0.9 gives t = 0 (jetpack anchor) and 1.8 gives t = 1 (normal
					// anchor); Vector3.Lerp clamps t to the range 0 to 1.
					this.flashlightParent.localPosition = Vector3.Lerp(this.flashlightParentJetpackFlyPosition.localPosition, this.flashlightParentNormalPosition.localPosition, this.cControler.height / 0.9f - 1f);
				}
				if (UsableControllerDevice.InstanceRestricted == null)
				{
					float lookLimitX = cameraTypeToggler.FPPCameraMouseLook.DefaultLookLimits.x;
					float lookLimitY = cameraTypeToggler.FPPCameraMouseLook.DefaultLookLimits.y;
					float minVerticalAngle = cameraTypeToggler.TPPCameraScript.minVerticalAngle;
					float maxVerticalAngle = cameraTypeToggler.TPPCameraScript.maxVerticalAngle;
					float angleV = cameraTypeToggler.TPPCameraScript.AngleV;
					// Maps AngleV from [minVerticalAngle, maxVerticalAngle] onto [lookLimitY,
					// lookLimitX]. For example, with limits −30..60 and AngleV 15, t is 0.5, so
					// the pitch is midway between the two look limits.
					float pitch = Mathf.Lerp(lookLimitY, lookLimitX, (angleV - minVerticalAngle) / (maxVerticalAngle - minVerticalAngle));
					this.flashlightParent.localEulerAngles = new Vector3(pitch, this.flashlightParent.localEulerAngles.y, this.flashlightParent.localEulerAngles.z);
				}
			}
		}
		this.CheckRadiationLevel();
	}

	/// <summary>
	/// Plays the radiation click sound on a countdown. The check runs only when the heavy suit is
	/// off or energy is zero, and only when the countdown has reached zero and the dose is above
	/// the border.
	/// </summary>
	private void CheckRadiationLevel()
	{
		if (!UltimateSurvival.MonoSingleton<UltimateSurvival.GameController>.Instance.getHeavySuitWorn() || this.energy.Get() == 0f)
		{
			if (this.currentFrequency == 0f && this.radiation.Get() > this.radiationBorderValue)
			{
				// The interval shrinks as the excess dose grows: excess 60 gives min(60,120)/20 =
				// 3, so 1.5/3 = 0.5 s. The excess is capped at 120 (0.25 s) and the divisor is
				// floored at 0.2. Clamp01 below then caps the wait at 1 s, so an excess of 1 gives
				// 7.5, which becomes 1.
				this.currentFrequency = this.defaultFrequency / Mathf.Max(Mathf.Min(this.radiation.Get() - this.radiationBorderValue, 120f) / 20f, 0.2f);
				UltimateSurvival.MonoSingleton<SoundManager>.Instance.PlayOneShoot(UltimateSurvival.MonoSingleton<SoundManager>.Instance.envSounds, UltimateSurvival.MonoSingleton<SoundManager>.Instance.envClips, 31);
			}
		}
		// Counts down by frame time. Clamp01 lands exactly on 0, which is the value the check
		// above waits for.
		this.currentFrequency = Mathf.Clamp01(this.currentFrequency - Time.deltaTime);
	}

	/// <summary>
	/// One-minute tick: one dose of damage.
	/// </summary>
	private void modifyRadiation()
	{
		this.modifyRadiation(1);
	}

	/// <summary>
	/// Forced ten-minute tick: the same dose is computed but its damage is applied tenfold.
	/// </summary>
	private void modifyRadiation10x()
	{
		this.modifyRadiation(10);
	}

	/// <summary>
	/// Rebuilds the dose from scratch each tick. Source amounts are summed per type, protection
	/// amounts are summed per type, protection first cancels its own type, and leftover specific
	/// protection then cancels the general BLOCKED_BY_ALL source. Whatever remains, less the
	/// shielding feature's amount, becomes radiation.
	/// </summary>
	private void modifyRadiation(int howManyTimes)
	{
		// Keys are copied with ToList so values can be written while looping without disturbing
		// the dictionary's enumeration.
		foreach (RadiationDamage damageType in this.radiationDictonaryCache.Keys.ToList<RadiationDamage>())
		{
			this.radiationDictonaryCache[damageType] = 0f;
		}
		foreach (RadiationDamage preventType in this.radiationDictonaryPreventCache.Keys.ToList<RadiationDamage>())
		{
			this.radiationDictonaryPreventCache[preventType] = 0f;
		}
		// Every tick starts with a general source of 80, before any area or weather is added.
		this.radiationDictonaryCache[RadiationDamage.BLOCKED_BY_ALL] += 80f;
		foreach (RadiationArea radiationArea in this.radiationAreas)
		{
			RadiationDamage areaDamageType;
			// An area gives one signed value; positive amounts add to the source cache here, and
			// the second pass below treats negative amounts as protection.
			float areaRadiation = radiationArea.CalculateRadiation(base.transform, out areaDamageType);
			if (areaRadiation > 0f)
			{
				this.radiationDictonaryCache[areaDamageType] += areaRadiation;
			}
		}
		foreach (IRadiationRegion radiationRegion in this.radiationRegions)
		{
			if (radiationRegion.GetRadiation() > 0f)
			{
				this.radiationDictonaryCache[radiationRegion.GetRadiationType()] += radiationRegion.GetRadiation();
			}
		}
		// A solar storm adds another 80 to the general source.
		if (UltimateSurvival.MonoSingleton<Evlemex.OccupyMars.Core.WeatherEventSystem>.Instance.CurrentEvent == WeatherType.SOLAR_STORM)
		{
			this.radiationDictonaryCache[RadiationDamage.BLOCKED_BY_ALL] += 80f;
		}
		foreach (RadiationArea radiationArea2 in this.radiationAreas)
		{
			RadiationDamage protectionType;
			float protection = radiationArea2.CalculateRadiation(base.transform, out protectionType);
			if (protection < 0f)
			{
				// A negative area value is stored as a positive amount of protection of its own
				// type.
				this.radiationDictonaryPreventCache[protectionType] -= protection;
			}
		}
		foreach (IRadiationRegion radiationRegion2 in this.radiationRegions)
		{
			if (radiationRegion2.GetRadiation() < 0f)
			{
				this.radiationDictonaryPreventCache[radiationRegion2.GetRadiationType()] -= radiationRegion2.GetRadiation();
			}
		}
		// A powered suit gives 50 general protection; with zero energy it gives none.
		if (this.energy.Get() > 0f)
		{
			this.radiationDictonaryPreventCache[RadiationDamage.BLOCKED_BY_ALL] += 50f;
		}
		// Outside, a current area that is not susceptible to weather adds its own protection under
		// its damage type. Inside, the current room piece's Radiation value is added as
		// BLOCKED_BY_INSIDE_STATE protection; with no room piece, nothing is added.
		if (UltimateSurvival.MonoSingleton<GameControllerSecond>.Instance.PlayerState1 != GameControllerSecond.PlayerState.Inside)
		{
			if (UltimateSurvival.MonoSingleton<GameControllerSecond>.Instance.InsideAreaController.PlayerInArea() && !UltimateSurvival.MonoSingleton<GameControllerSecond>.Instance.InsideAreaController.CurrentArea.SusceptibleToWeatherEffects())
			{
				this.radiationDictonaryPreventCache[UltimateSurvival.MonoSingleton<GameControllerSecond>.Instance.InsideAreaController.CurrentArea.RadiationDamage] += UltimateSurvival.MonoSingleton<GameControllerSecond>.Instance.InsideAreaController.CurrentArea.RadiationProtection;
			}
		}
		else
		{
			PieceParameters actualRoomPiece = UltimateSurvival.MonoSingleton<BuildingRoomSelector>.Instance.ActualRoomController.ActualRoomPiece;
			if (actualRoomPiece != null)
			{
				this.radiationDictonaryPreventCache[RadiationDamage.BLOCKED_BY_INSIDE_STATE] += actualRoomPiece.Radiation;
			}
		}
		// Same-type matching. With no areas, no storm, a powered suit and no area or room: source
		// ALL 80 meets protection ALL 50, leaving 30.
		foreach (RadiationDamage matchedType in this.radiationDictonaryPreventCache.Keys.ToList<RadiationDamage>())
		{
			float blocked = Mathf.Min(this.radiationDictonaryPreventCache[matchedType], this.radiationDictonaryCache[matchedType]);
			this.radiationDictonaryPreventCache[matchedType] -= blocked;
			this.radiationDictonaryCache[matchedType] -= blocked;
		}
		// Leftover specific protection then eats into the general source. Inside a room with
		// Radiation 100, the ALL source left at 30 after matching is cancelled by INSIDE_STATE
		// 100, so the total is 0. Leftover general protection never reduces other types.
		foreach (RadiationDamage remainingType in this.radiationDictonaryPreventCache.Keys.ToList<RadiationDamage>())
		{
			if (remainingType != RadiationDamage.BLOCKED_BY_ALL)
			{
				float blockedGeneral = Mathf.Min(this.radiationDictonaryPreventCache[remainingType], this.radiationDictonaryCache[RadiationDamage.BLOCKED_BY_ALL]);
				this.radiationDictonaryPreventCache[remainingType] -= blockedGeneral;
				this.radiationDictonaryCache[RadiationDamage.BLOCKED_BY_ALL] -= blockedGeneral;
			}
		}
		float totalRadiation = 0f;
		foreach (RadiationDamage sumType in this.radiationDictonaryCache.Keys)
		{
			totalRadiation += this.radiationDictonaryCache[sumType];
		}
		// Subtracts whatever the shielding feature returns for this total before the value is
		// stored.
		totalRadiation -= this.radiationShieldingSuitFeature.CalculatePercentage(totalRadiation);
		this.radiation.Set(totalRadiation);
		// Damage applies only above the border and only when the heavy suit is off or has no
		// energy. For example, a dose of 110 gives −(110 − 49)/20 = −3.05 health, or −30.5 on the
		// tenfold tick.
		if (this.radiation.Get() > this.radiationBorderValue && (!UltimateSurvival.MonoSingleton<UltimateSurvival.GameController>.Instance.getHeavySuitWorn() || UltimateSurvival.MonoSingleton<PlayerAndSuitParams>.Instance.energy.Get() <= 0f))
		{
			UltimateSurvival.GameController.LocalPlayer.ChangeHealth.Try(GameControllerSecond.MemoryBuffer.HealthEventData.Set(-((this.radiation.Get() - this.radiationBorderValue) / 20f) * howManyTimes, null, default(Vector3), default(Vector3), 0f), EntityEventHandler.DamageType.Radiation, true);
		}
	}

	/// <summary>
	/// Turns the light on and drains 0.05 energy per second while energy is nonzero. With 60 energy
	/// that lasts 1200 s. The drain is skipped while the force update is running, but the loop
	/// keeps waiting.
	/// </summary>
	private IEnumerator FlashlightEnabled()
	{
		this.flashlight.gameObject.SetActive(true);
		this.flashlight.gameObject.transform.localEulerAngles = Vector3.zero;
		UltimateSurvival.MonoSingleton<SoundManager>.Instance.PlayOneShoot(UltimateSurvival.MonoSingleton<SoundManager>.Instance.toolsSounds, UltimateSurvival.MonoSingleton<SoundManager>.Instance.toolsClips, 44);
		while (this.energy.Get() != 0f)
		{
			if (!UltimateSurvival.MonoSingleton<GameControllerSecond>.Instance.forceUpdateController.isForceStarted)
			{
				// Below 0.05 the value is set to exactly 0, so the loop condition, which tests for
				// exact zero, can end the coroutine.
				if (this.energy.Get() >= 0.05f)
				{
					this.energy.Set(this.energy.Get() - 0.05f);
				}
				else
				{
					this.energy.Set(0f);
				}
			}
			yield return new WaitForSeconds(1f);
		}
		// Reached only when energy runs out. An outside StopCoroutine never gets here, which is
		// why the stop paths repeat this cleanup.
		this.flashlight.gameObject.SetActive(false);
		UltimateSurvival.MonoSingleton<SoundManager>.Instance.PlayOneShoot(UltimateSurvival.MonoSingleton<SoundManager>.Instance.toolsSounds, UltimateSurvival.MonoSingleton<SoundManager>.Instance.toolsClips, 45);
		this.flashlightCor = null;
		yield break;
	}

	/// <summary>
	/// Adds howMuch to maxEnergy. Energy is then rescaled from a battery's durability, so the
	/// percentage stays the same under the new maximum.
	/// </summary>
	public void IncreaseMaxEnergy(float howMuch)
	{
		this.maxEnergy += howMuch;
		// Without a SuitBattery in the container, energy is left unchanged. For example, max 60 to
		// 90 with durability 50 gives energy 45.
		if (this.batteryItemContainer.HasItem("SuitBattery"))
		{
			ItemProperty.Float durability = this.batteryItemContainer.GetItem("SuitBattery").GetPropertyValue("Durability").Float;
			float newEnergy = this.maxEnergy * (durability.Current / 100f);
			this.energy.Set(newEnergy);
		}
	}

	/// <summary>
	/// True as soon as any slot in the container holds an item; a container with no slots or only
	/// empty slots gives false.
	/// </summary>
	protected bool CheckPlayerHaveItemToCharge(ItemContainer container)
	{
		foreach (Slot slot in container.DragElements)
		{
			if (slot.HasItem)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Shows at most one notice per alertTimeStep (2 s). Because lastAlertTime starts at 0, the
	/// first notice can only appear once Time.time passes 2.
	/// </summary>
	protected void ShowNoItemNotification(KeyTranslation key)
	{
		if (this.lastAlertTime + this.alertTimeStep < Time.time)
		{
			this.lastAlertTime = Time.time;
			UltimateSurvival.MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(key), Values.NotificationValue.LOW_PRIORITY, true, default(Color), 16, InfoPanelManager.MType.Info);
		}
	}

	/// <summary>
	/// Checks the inventory container that matches the substance and shows a rate-limited notice
	/// when it is empty. Substance types without a case here always pass.
	/// </summary>
	protected bool CheckPlayerHaveItemToCharge(SubstanceType subsType)
	{
		switch (subsType)
		{
		case SubstanceType.Oxygen:
			if (!this.CheckPlayerHaveItemToCharge(UltimateSurvival.MonoSingleton<UltimateSurvival.InventoryController>.Instance.OxygenTankItemContainer))
			{
				this.ShowNoItemNotification(KeyTranslation.NoBottleToFill);
				return false;
			}
			break;
		case SubstanceType.Power:
			if (!this.CheckPlayerHaveItemToCharge(UltimateSurvival.MonoSingleton<UltimateSurvival.InventoryController>.Instance.BatteryItemContainer))
			{
				this.ShowNoItemNotification(KeyTranslation.NoBatteryToCharge);
				return false;
			}
			break;
		case SubstanceType.Water:
			if (!this.CheckPlayerHaveItemToCharge(UltimateSurvival.MonoSingleton<UltimateSurvival.InventoryController>.Instance.WaterItemContainer))
			{
				this.ShowNoItemNotification(KeyTranslation.NoBottleToFill);
				return false;
			}
			break;
		}
		return true;
	}

	/// <summary>
	/// Charges the suit from a battery-type device, once every 1.85 s. Each pass takes up to 0.25
	/// store for 1 energy; a smaller remainder, such as 0.1, gives 0.1 energy and empties the
	/// store. The loop ends when the device has no power out, the battery cap is reached, the store
	/// is empty, or the player moves.
	/// </summary>
	public IEnumerator GetEnergyFromPowerContainer<DragCableType, DeviceType, SectionType, HubType, ContainerType>(SubstanceType subsType, ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> device) where DragCableType : DragCable<DragCableType, HubType, DeviceType, SectionType, ContainerType> where DeviceType : BaseSingleDevice<DeviceType, SectionType, DragCableType, HubType, ContainerType> where SectionType : BaseSectionManager<SectionType, DeviceType, DragCableType, HubType, ContainerType> where HubType : BaseHubManager<DragCableType, DeviceType, SectionType, HubType, ContainerType> where ContainerType : BaseElecSubsSwitch<DeviceType, SectionType, DragCableType, HubType, ContainerType>
	{
		Vector3 tempPosition = UltimateSurvival.GameController.LocalPlayer.transform.position;
		while (true)
		{
			BatteryContainer developmentDevice = (object)device as BatteryContainer;
			if (developmentDevice != null && developmentDevice.valuePowerOut <= 0f)
			{
				UltimateSurvival.MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.NoPower), Values.NotificationValue.LOW_PRIORITY, true, default(Color), 16, InfoPanelManager.MType.Info);
				break;
			}
			// The cap depends on which slots hold batteries. For a heavy suit with 2 of 3 slots
			// filled and maxEnergy 60, it is 40.
			float maxBatteriesValue = this.GetMaxBatteriesValue();
			if (device.getActualStore() >= 0.25f)
			{
				float newEnergy = Mathf.Clamp(this.energy.Get() + 1f, 0f, maxBatteriesValue);
				this.energy.Set(newEnergy);
				device.setActualStore(device.getActualStore() - 0.25f);
				// The charge is written into the first slot that is not full, so filling goes from
				// slot 0 upward.
				int batteryIndex = this.CheckForBatteryChangeCharge();
				this.SetBatteryDurability(newEnergy, false, batteryIndex);
				UltimateSurvival.MonoSingleton<NotificationController>.Instance.PushConsoleMessage(new GroupMessageFloatProcentage(GroupMessage.MessageType.SUIT_CHARGED_TO, KeyTranslation.SuitChargedTo, this.energy.Get() / this.maxEnergy * 100f), Values.NotificationValue.LOW_PRIORITY, false, default(Color), 16, InfoPanelManager.MType.Info);
				if (Mathf.Approximately(this.energy.Get(), this.maxEnergy))
				{
					UltimateSurvival.MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(UltimateSurvival.MonoSingleton<SoundManager>.Instance.alertsSounds, UltimateSurvival.MonoSingleton<SoundManager>.Instance.alertsClips[95], 0f);
				}
			}
			else
			{
				float newEnergy2 = Mathf.Clamp(this.energy.Get() + 1f * device.getActualStore(), 0f, maxBatteriesValue);
				this.energy.Set(newEnergy2);
				device.setActualStore(0f);
				int batteryIndex2 = this.CheckForBatteryChangeCharge();
				this.SetBatteryDurability(newEnergy2, false, batteryIndex2);
				UltimateSurvival.MonoSingleton<NotificationController>.Instance.PushConsoleMessage(new GroupMessageFloatProcentage(GroupMessage.MessageType.SUIT_CHARGED_TO, KeyTranslation.SuitChargedTo, this.energy.Get() / this.maxEnergy * 100f), Values.NotificationValue.LOW_PRIORITY, false, default(Color), 16, InfoPanelManager.MType.Info);
				if (Mathf.Approximately(this.energy.Get(), this.maxEnergy))
				{
					UltimateSurvival.MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(UltimateSurvival.MonoSingleton<SoundManager>.Instance.alertsSounds, UltimateSurvival.MonoSingleton<SoundManager>.Instance.alertsClips[95], 0f);
				}
			}
			if (Mathf.Approximately(this.energy.Get(), maxBatteriesValue))
			{
				// Reaching the cap while it is below maxEnergy means some slots are empty, so the
				// no-battery notice is shown.
				if (!Mathf.Approximately(maxBatteriesValue, this.maxEnergy))
				{
					UltimateSurvival.MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.NoBatteryToCharge), Values.NotificationValue.LOW_PRIORITY, true, default(Color), 16, InfoPanelManager.MType.Info);
				}
				break;
			}
			if (Mathf.Approximately(device.getActualStore(), 0f))
			{
				UltimateSurvival.MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.NoPower), Values.NotificationValue.LOW_PRIORITY, true, default(Color), 16, InfoPanelManager.MType.Info);
				break;
			}
			// Compares the position with the one from the start; Unity's Vector3 == treats very
			// small differences as equal, so only real movement stops charging.
			if (UltimateSurvival.GameController.LocalPlayer.transform.position != tempPosition)
			{
				UltimateSurvival.MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.ChargedStopped), Values.NotificationValue.LOW_PRIORITY, false, default(Color), 16, InfoPanelManager.MType.Info);
				break;
			}
			yield return new WaitForSeconds(1.85f);
		}
		// Clears the handle only when the loop ends by itself; an outside stop is handled in
		// StopChargingFromElecSubsSocketCoroutine.
		this.chargingCor = null;
		yield break;
	}

	/// <summary>
	/// A socket gives 1 energy every 1.85 s without drawing from any device store. Charging 0 to 60
	/// takes 60 passes, about 109 s of waits, unless the battery cap or movement ends it sooner.
	/// </summary>
	public IEnumerator GetEnergyFromPowerSocket<DragCableType, DeviceType, SectionType, HubType, ContainerType>(SubstanceType subsType, ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> device) where DragCableType : DragCable<DragCableType, HubType, DeviceType, SectionType, ContainerType> where DeviceType : BaseSingleDevice<DeviceType, SectionType, DragCableType, HubType, ContainerType> where SectionType : BaseSectionManager<SectionType, DeviceType, DragCableType, HubType, ContainerType> where HubType : BaseHubManager<DragCableType, DeviceType, SectionType, HubType, ContainerType> where ContainerType : BaseElecSubsSwitch<DeviceType, SectionType, DragCableType, HubType, ContainerType>
	{
		Vector3 tempPosition = UltimateSurvival.GameController.LocalPlayer.transform.position;
		while (true)
		{
			float maxBatteriesValue = this.GetMaxBatteriesValue();
			float newEnergy = Mathf.Clamp(this.energy.Get() + 1f, 0f, maxBatteriesValue);
			this.energy.Set(newEnergy);
			int batteryIndex = this.CheckForBatteryChangeCharge();
			this.SetBatteryDurability(newEnergy, false, batteryIndex);
			UltimateSurvival.MonoSingleton<NotificationController>.Instance.PushConsoleMessage(new GroupMessageFloatProcentage(GroupMessage.MessageType.SUIT_CHARGED_TO, KeyTranslation.SuitChargedTo, this.energy.Get() / this.maxEnergy * 100f), Values.NotificationValue.LOW_PRIORITY, false, default(Color), 16, InfoPanelManager.MType.Info);
			if (Mathf.Approximately(this.energy.Get(), this.maxEnergy))
			{
				UltimateSurvival.MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(UltimateSurvival.MonoSingleton<SoundManager>.Instance.alertsSounds, UltimateSurvival.MonoSingleton<SoundManager>.Instance.alertsClips[95], 0f);
			}
			if (Mathf.Approximately(this.energy.Get(), maxBatteriesValue))
			{
				if (!Mathf.Approximately(maxBatteriesValue, this.maxEnergy))
				{
					UltimateSurvival.MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.NoBatteryToCharge), Values.NotificationValue.LOW_PRIORITY, true, default(Color), 16, InfoPanelManager.MType.Info);
				}
				break;
			}
			if (UltimateSurvival.GameController.LocalPlayer.transform.position != tempPosition)
			{
				UltimateSurvival.MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.ChargedStopped), Values.NotificationValue.LOW_PRIORITY, false, default(Color), 16, InfoPanelManager.MType.Info);
				break;
			}
			yield return new WaitForSeconds(1.85f);
		}
		this.chargingCor = null;
		yield break;
	}

	/// <summary>
	/// Returns false, starting nothing, when the inventory has no item of the matching kind. Power
	/// goes to the container or socket loop depending on whether the device is a BatteryContainer;
	/// water and oxygen use the substance loop. The handle is kept in chargingCor for the stop
	/// method.
	/// </summary>
	public bool StartChargingFromElecSubsSocketCoroutine<DragCableType, DeviceType, SectionType, HubType, ContainerType>(SubstanceType subsType, ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> device) where DragCableType : DragCable<DragCableType, HubType, DeviceType, SectionType, ContainerType> where DeviceType : BaseSingleDevice<DeviceType, SectionType, DragCableType, HubType, ContainerType> where SectionType : BaseSectionManager<SectionType, DeviceType, DragCableType, HubType, ContainerType> where HubType : BaseHubManager<DragCableType, DeviceType, SectionType, HubType, ContainerType> where ContainerType : BaseElecSubsSwitch<DeviceType, SectionType, DragCableType, HubType, ContainerType>
	{
		if (!this.CheckPlayerHaveItemToCharge(subsType))
		{
			return false;
		}
		if (subsType == SubstanceType.Power)
		{
			if ((object)device is BatteryContainer)
			{
				this.chargingCor = base.StartCoroutine(this.GetEnergyFromPowerContainer<DragCableType, DeviceType, SectionType, HubType, ContainerType>(subsType, device));
			}
			else
			{
				this.chargingCor = base.StartCoroutine(this.GetEnergyFromPowerSocket<DragCableType, DeviceType, SectionType, HubType, ContainerType>(subsType, device));
			}
		}
		else
		{
			this.chargingCor = base.StartCoroutine(this.GetSubstanceFromElecSubsSocket<DragCableType, DeviceType, SectionType, HubType, ContainerType>(subsType, device));
		}
		return true;
	}

	/// <summary>
	/// StopCoroutine skips the coroutine's own ending, so the handle is cleared here.
	/// </summary>
	public void StopChargingFromElecSubsSocketCoroutine()
	{
		if (this.chargingCor != null)
		{
			base.StopCoroutine(this.chargingCor);
			this.chargingCor = null;
		}
	}

	/// <summary>
	/// Refills water or oxygen from connected storage every 0.5 s. After the ref call, the code
	/// treats the amount left in the request as the part that could not be supplied. Nothing taken
	/// means the source is empty, part taken means it ran dry this pass, and zero left means a full
	/// pass.
	/// </summary>
	private IEnumerator GetSubstanceFromElecSubsSocket<DragCableType, DeviceType, SectionType, HubType, ContainerType>(SubstanceType subsType, ElecSubsUnit<DragCableType, DeviceType, SectionType, HubType, ContainerType> device) where DragCableType : DragCable<DragCableType, HubType, DeviceType, SectionType, ContainerType> where DeviceType : BaseSingleDevice<DeviceType, SectionType, DragCableType, HubType, ContainerType> where SectionType : BaseSectionManager<SectionType, DeviceType, DragCableType, HubType, ContainerType> where HubType : BaseHubManager<DragCableType, DeviceType, SectionType, HubType, ContainerType> where ContainerType : BaseElecSubsSwitch<DeviceType, SectionType, DragCableType, HubType, ContainerType>
	{
		Vector3 tempPosition = UltimateSurvival.GameController.LocalPlayer.transform.position;
		SubstanceType substanceType = subsType;
		if (substanceType == SubstanceType.Water)
		{
			PlayerVitals pVitals = UltimateSurvival.GameController.LocalPlayer.GetComponent<PlayerVitals>();
			while (true)
			{
				// The water need is capped at 12 per pass and costs need × 2 / 52.5 store. At
				// thirst 70, the need of 30 is capped at 12, so the request is about 0.457.
				float waterNeeded = 100f - pVitals.Player.Thirst.Get();
				waterNeeded = Mathf.Clamp(waterNeeded, 0f, 12f);
				float storeToRemove = waterNeeded * 2f / 52.5f;
				float storeRequested = storeToRemove;
				device.RemoveStoreFromConnected(ref storeToRemove, subsType);
				// Nothing was removed. With a real need this means no water; with zero need the
				// player is already full.
				if (Mathf.Approximately(storeToRemove, storeRequested))
				{
					if (!Mathf.Approximately(waterNeeded, 0f))
					{
						UltimateSurvival.MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(UltimateSurvival.MonoSingleton<SoundManager>.Instance.alertsSounds, UltimateSurvival.MonoSingleton<SoundManager>.Instance.alertsClips[89], 0f);
						UltimateSurvival.MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.NoWater), Values.NotificationValue.LOW_PRIORITY, true, default(Color), 16, InfoPanelManager.MType.Info);
						break;
					}
					UltimateSurvival.MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.EnoughWater), Values.NotificationValue.LOW_PRIORITY, true, default(Color), 16, InfoPanelManager.MType.Info);
					break;
				}
				if (Mathf.Approximately(storeToRemove, 0f))
				{
					pVitals.Player.Thirst.Set(Mathf.Clamp(pVitals.Player.Thirst.Get() + waterNeeded, 0f, 100f));
				}
				else
				{
					// A partial pass scales the refill by the fraction supplied. With 0.2 of 0.457
					// left over, about 56% of 12 is added, roughly 6.7 thirst.
					pVitals.Player.Thirst.Set(Mathf.Clamp(pVitals.Player.Thirst.Get() + waterNeeded * ((storeRequested - storeToRemove) / storeRequested), 0f, 100f));
				}
				if (Mathf.Approximately(pVitals.Player.Thirst.Get(), 100f))
				{
					UltimateSurvival.MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(UltimateSurvival.MonoSingleton<SoundManager>.Instance.alertsSounds, UltimateSurvival.MonoSingleton<SoundManager>.Instance.alertsClips[102], 0f);
				}
				UltimateSurvival.MonoSingleton<NotificationController>.Instance.PushConsoleMessage(new GroupMessageFloatProcentage(GroupMessage.MessageType.WATER_CHARGED_TO, KeyTranslation.WaterChargedTo, pVitals.Player.Thirst.Get()), Values.NotificationValue.LOW_PRIORITY, false, default(Color), 16, InfoPanelManager.MType.Info);
				// Stops at 99 or more, so the loop does not keep running for the last fraction of
				// a point.
				if (pVitals.Player.Thirst.Get() >= 99f)
				{
					break;
				}
				// A partial pass means the source ran out, so the loop ends after applying what it
				// got.
				if (!Mathf.Approximately(storeToRemove, 0f))
				{
					UltimateSurvival.MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(UltimateSurvival.MonoSingleton<SoundManager>.Instance.alertsSounds, UltimateSurvival.MonoSingleton<SoundManager>.Instance.alertsClips[89], 0f);
					UltimateSurvival.MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.NoWater), Values.NotificationValue.LOW_PRIORITY, true, default(Color), 16, InfoPanelManager.MType.Info);
					break;
				}
				if (UltimateSurvival.GameController.LocalPlayer.transform.position != tempPosition)
				{
					UltimateSurvival.MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.ChargedStopped), Values.NotificationValue.LOW_PRIORITY, false, default(Color), 16, InfoPanelManager.MType.Info);
					break;
				}
				yield return new WaitForSeconds(0.5f);
			}
		}
		else if (substanceType == SubstanceType.Oxygen)
		{
			PlayerOxygenUsage pOxUsage = UltimateSurvival.MonoSingleton<PlayerOxygenUsage>.Instance;
			while (true)
			{
				// The oxygen need is capped at 100 and costs need × 2 / 300 store. A need of 60
				// requests 0.4.
				float oxygenNeeded = pOxUsage.GetOxygenNeeded();
				oxygenNeeded = Mathf.Clamp(oxygenNeeded, 0f, 100f);
				float oxygenToRemove = oxygenNeeded * 2f / 300f;
				float oxygenRequested = oxygenToRemove;
				device.RemoveStoreFromConnected(ref oxygenToRemove, subsType);
				if (Mathf.Approximately(oxygenToRemove, oxygenRequested))
				{
					UltimateSurvival.MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(UltimateSurvival.MonoSingleton<SoundManager>.Instance.alertsSounds, UltimateSurvival.MonoSingleton<SoundManager>.Instance.alertsClips[89], 0f);
					UltimateSurvival.MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.NoOxygen), Values.NotificationValue.LOW_PRIORITY, true, default(Color), 16, InfoPanelManager.MType.Info);
					break;
				}
				if (Mathf.Approximately(oxygenToRemove, 0f))
				{
					pOxUsage.AddOxygetToItem(oxygenNeeded);
				}
				else
				{
					pOxUsage.AddOxygetToItem(oxygenNeeded * ((oxygenRequested - oxygenToRemove) / oxygenRequested));
				}
				UltimateSurvival.MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(UltimateSurvival.MonoSingleton<SoundManager>.Instance.alertsSounds, UltimateSurvival.MonoSingleton<SoundManager>.Instance.alertsClips[102], 0f);
				UltimateSurvival.MonoSingleton<NotificationController>.Instance.PushConsoleMessage(new GroupMessageFloatProcentage(GroupMessage.MessageType.OXYGEN_CHARGED_TO, KeyTranslation.OxygenChargedTo, pOxUsage.GetProcentageOxygen() * 100f), Values.NotificationValue.LOW_PRIORITY, false, default(Color), 16, InfoPanelManager.MType.Info);
				// Pushes the new oxygen state to the helmet and backpack after every pass.
				UltimateSurvival.MonoSingleton<PlayerOxygenUsage>.Instance.SendToHelmetBackpackOxygenState();
				if (pOxUsage.IsMax())
				{
					break;
				}
				if (!Mathf.Approximately(oxygenToRemove, 0f))
				{
					UltimateSurvival.MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(UltimateSurvival.MonoSingleton<SoundManager>.Instance.alertsSounds, UltimateSurvival.MonoSingleton<SoundManager>.Instance.alertsClips[89], 0f);
					UltimateSurvival.MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.NoOxygen), Values.NotificationValue.LOW_PRIORITY, true, default(Color), 16, InfoPanelManager.MType.Info);
					break;
				}
				if (UltimateSurvival.GameController.LocalPlayer.transform.position != tempPosition)
				{
					UltimateSurvival.MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.ChargedStopped), Values.NotificationValue.LOW_PRIORITY, false, default(Color), 16, InfoPanelManager.MType.Info);
					break;
				}
				yield return new WaitForSeconds(0.5f);
			}
		}
		// Also reached at once for substance types other than water and oxygen, which leave the
		// handle cleared without doing anything.
		this.chargingCor = null;
		yield break;
	}

	/// <summary>
	/// Runs when any battery slot changes. It resets energy from the batteries' Durability values
	/// so that suit energy and items agree.
	/// </summary>
	private void OnBatterySlotUpdated(ItemHolder itemHolder)
	{
		if (!this.batteryItemContainer.ItemHolders.Contains(itemHolder))
		{
			return;
		}
		// Picks the slot to drain next; with a light suit this is always 0.
		this.currentBattery = this.GetCurrentBattery(false);
		if (this.batteryItemContainer.ItemHolders[this.currentBattery].HasItem)
		{
			float allBatteriesEnergy = this.GetAllBatteriesEnergy(false);
			if (allBatteriesEnergy != this.energy.Get())
			{
				// Holds back the zero-energy warning until PlayerTouchscreen closes, and records
				// the energy before the jump so the coroutine can tell a real drop to zero.
				if (this.waitForPipboyClose == null)
				{
					this.showWarrningAfterPipboyClose = true;
					this.waitForPipboyClose = base.StartCoroutine(this.WaitForWarningUpdates(this.energy.Get()));
				}
				// The flags are reset before Set, because Set runs onChangeEnergy, which would
				// otherwise treat the jump as crossing thresholds and play alerts.
				this.ResetWarrningFlags();
				this.energy.Set(allBatteriesEnergy);
			}
			return;
		}
		// The chosen slot is empty, so a nonzero energy drops to 0 by the same deferred-warning
		// path.
		if (this.energy.Get() != 0f)
		{
			if (this.waitForPipboyClose == null)
			{
				this.showWarrningAfterPipboyClose = true;
				this.waitForPipboyClose = base.StartCoroutine(this.WaitForWarningUpdates(this.energy.Get()));
			}
			this.ResetWarrningFlags();
			this.energy.Set(0f);
			this.currentBattery = this.GetCurrentBattery(false);
		}
	}

	/// <summary>
	/// Waits until PlayerTouchscreen is no longer opened. Then, if energy went from nonzero to
	/// zero, it raises the energy warning with the day music player. The flag and handle are
	/// cleared so the next slot change can start a new wait.
	/// </summary>
	private IEnumerator WaitForWarningUpdates(float lastValue)
	{
		yield return new WaitUntil(() => !UltimateSurvival.MonoSingleton<PlayerTouchscreen>.Instance.opened);
		if (this.energy.Get() == 0f && lastValue != 0f)
		{
			WarningPanel.Instance.StartWarning(WarningType.energy);
			WarningPanel.Instance.setEnergyIn(0f);
			UltimateSurvival.MonoSingleton<SoundManager>.Instance.PlayPriorityMusic(UltimateSurvival.MonoSingleton<SoundManager>.Instance.musicAudio, UltimateSurvival.MonoSingleton<SoundManager>.Instance.musicClips, this.energyMusicPlayer);
		}
		this.showWarrningAfterPipboyClose = false;
		this.waitForPipboyClose = null;
		yield break;
	}

	/// <summary>
	/// Moves the battery chosen by GetBattery into suit slot 0, and swaps the old one out if slot 0
	/// was occupied. It depends on batteryInMainInventory from that same GetBattery call to know
	/// whether to search the main inventory or the hotbar; if the item is not found, nothing moves.
	/// </summary>
	private void AutoReplaceBattery(SavableItem battery)
	{
		Slot suitSlot = this.batteryItemContainer.DragElements[0];
		Slot sourceSlot;
		if (this.batteryInMainInventory)
		{
			sourceSlot = UltimateSurvival.MonoSingleton<UltimateSurvival.InventoryController>.Instance.mainInventory.GetSlotWithItem(battery);
		}
		else
		{
			sourceSlot = UltimateSurvival.MonoSingleton<UltimateSurvival.InventoryController>.Instance.hotbar.m_HotbarContainer.GetSlotWithItem(battery);
		}
		if (sourceSlot == null)
		{
			return;
		}
		SavableItem newBattery = sourceSlot.CurrentItem;
		// The source slot is emptied before the suit slot is filled, so the item is never held by
		// two slots at once.
		sourceSlot.ItemHolder.SetItem(null);
		if (!suitSlot.ItemHolder.HasItem)
		{
			suitSlot.ItemHolder.SetItem(newBattery);
			return;
		}
		SavableItem oldBattery = suitSlot.CurrentItem;
		suitSlot.ItemHolder.SetItem(newBattery);
		sourceSlot.ItemHolder.SetItem(oldBattery);
	}

	/// <summary>
	/// Picks the spare battery with the highest Durability, checking the main inventory first and
	/// then the hotbar. The comparison is strict and starts at 0, so a 0% battery is never chosen,
	/// and on a tie the main inventory wins (main 40, hotbar 40 picks main; hotbar 70 picks
	/// hotbar).
	/// </summary>
	private bool GetBattery(out SavableItem batteryBottle)
	{
		if (!this.autoChangeUnlocked)
		{
			batteryBottle = null;
			return false;
		}
		this.batteryInMainInventory = false;
		List<SavableItem> items = UltimateSurvival.MonoSingleton<UltimateSurvival.InventoryController>.Instance.mainInventory.GetItems("SuitBattery");
		float bestDurability = 0f;
		batteryBottle = null;
		if (items.Count != 0)
		{
			foreach (SavableItem item in items)
			{
				if (item.GetPropertyValue("Durability").Float.Current > bestDurability)
				{
					this.batteryInMainInventory = true;
					batteryBottle = item;
					bestDurability = item.GetPropertyValue("Durability").Float.Current;
				}
			}
		}
		items = UltimateSurvival.MonoSingleton<UltimateSurvival.InventoryController>.Instance.hotbar.m_HotbarContainer.GetItems("SuitBattery");
		if (items.Count != 0)
		{
			foreach (SavableItem savableItem in items)
			{
				if (savableItem.GetPropertyValue("Durability").Float.Current > bestDurability)
				{
					this.batteryInMainInventory = false;
					batteryBottle = savableItem;
					bestDurability = savableItem.GetPropertyValue("Durability").Float.Current;
				}
			}
		}
		return batteryBottle != null;
	}

	public void UnlockAutoChange()
	{
		this.autoChangeUnlocked = true;
	}

	/// <summary>
	/// Scales each drain in UpdateParams; for example, 0.5 halves the per-step usage.
	/// </summary>
	public void ChangeBatteryUsageMultiplayer(float newMultiplayer)
	{
		this.energyUsageMultiplayer = newMultiplayer;
	}

	/// <summary>
	/// With a light suit, or when forceHeavySuit is false and the heavy suit is not worn, this
	/// returns 0. Otherwise it returns the highest-index slot holding a battery with charge, so
	/// draining runs from the last slot down. With slot 0 full, slot 1 at 50% and slot 2 empty, it
	/// returns 1. When no slot qualifies, it returns 0.
	/// </summary>
	private int GetCurrentBattery(bool forceHeavySuit = false)
	{
		if (!forceHeavySuit && !UltimateSurvival.MonoSingleton<UltimateSurvival.GameController>.Instance.getHeavySuitWorn())
		{
			return 0;
		}
		for (int i = this.batteryItemContainer.ItemHolders.Count - 1; i >= 0; i--)
		{
			if (this.batteryItemContainer.ItemHolders[i].HasItem && this.batteryItemContainer.ItemHolders[i].CurrentItem.GetPropertyValue("Durability").Float.Current > 0f)
			{
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// Light suit: slot 0 alone holds maxEnergy × durability / 100, or 0 if the slot is empty.
	/// Heavy suit: each slot holds an equal share. With maxEnergy 60 and three slots, each share is
	/// 20, and durabilities of 100%, 50% and empty give 20 + 10 = 30.
	/// </summary>
	private float GetAllBatteriesEnergy(bool forceHeavySuit = false)
	{
		float batteryEnergy = 0f;
		float totalEnergy = 0f;
		if (!forceHeavySuit && !UltimateSurvival.MonoSingleton<UltimateSurvival.GameController>.Instance.getHeavySuitWorn() && this.batteryItemContainer.ItemHolders[0].HasItem)
		{
			ItemProperty.Float durability = this.batteryItemContainer.ItemHolders[0].CurrentItem.GetPropertyValue("Durability").Float;
			return this.maxEnergy * (durability.Current / 100f);
		}
		if (!forceHeavySuit && !UltimateSurvival.MonoSingleton<UltimateSurvival.GameController>.Instance.getHeavySuitWorn())
		{
			return 0f;
		}
		float energyPerBattery = this.maxEnergy / this.batteryItemContainer.ItemHolders.Count;
		for (int i = 0; i < this.batteryItemContainer.ItemHolders.Count; i++)
		{
			if (this.batteryItemContainer.ItemHolders[i].HasItem)
			{
				ItemProperty.Float slotDurability = this.batteryItemContainer.ItemHolders[i].CurrentItem.GetPropertyValue("Durability").Float;
				batteryEnergy = slotDurability.Current / 100f;
				batteryEnergy *= energyPerBattery;
				totalEnergy += batteryEnergy;
			}
		}
		return totalEnergy;
	}

	/// <summary>
	/// Writes energyToSet into one battery's Durability. It is skipped while a suit change is
	/// settling. overrideBattery −1 means the current battery.
	/// </summary>
	private void SetBatteryDurability(float energyToSet, bool forceHeavySuit = false, int overrideBattery = -1)
	{
		if (this.suitChanging)
		{
			return;
		}
		int index = this.currentBattery;
		if (overrideBattery != -1)
		{
			index = overrideBattery;
		}
		if (!forceHeavySuit && !UltimateSurvival.MonoSingleton<UltimateSurvival.GameController>.Instance.getHeavySuitWorn() && this.batteryItemContainer.ItemHolders[index].HasItem)
		{
			ItemProperty.Float durability = this.batteryItemContainer.ItemHolders[index].CurrentItem.GetPropertyValue("Durability").Float;
			durability.Current = energyToSet / this.maxEnergy * 100f;
			this.batteryItemContainer.ItemHolders[index].CurrentItem.GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float, durability);
			return;
		}
		if (!forceHeavySuit && !UltimateSurvival.MonoSingleton<UltimateSurvival.GameController>.Instance.getHeavySuitWorn())
		{
			return;
		}
		// Heavy suit: the other slots' stored energy is subtracted, and whatever remains becomes
		// this slot's charge. With shares of 20, others at 100% (20) and 50% (10), and energyToSet
		// 35, the remainder is 5, so this slot gets 25%. A subtraction that would take the
		// remainder to zero or below is skipped.
		float remainingEnergy = energyToSet;
		float energyPerBattery = this.maxEnergy / this.batteryItemContainer.ItemHolders.Count;
		for (int i = 0; i < this.batteryItemContainer.ItemHolders.Count; i++)
		{
			if (this.batteryItemContainer.ItemHolders[i].HasItem && index != i)
			{
				ItemProperty.Float otherDurability = this.batteryItemContainer.ItemHolders[i].CurrentItem.GetPropertyValue("Durability").Float;
				if (remainingEnergy - energyPerBattery * (otherDurability.Current / 100f) > 0f)
				{
					remainingEnergy -= energyPerBattery * (otherDurability.Current / 100f);
				}
			}
		}
		float percentage = Mathf.Clamp(remainingEnergy / energyPerBattery * 100f, 0f, 100f);
		// Anything under 0.5% is stored as exactly 0, which GetCurrentBattery and GetBattery treat
		// as empty.
		if (remainingEnergy / energyPerBattery * 100f < 0.5f)
		{
			ItemProperty.Float emptyDurability = this.batteryItemContainer.ItemHolders[index].CurrentItem.GetPropertyValue("Durability").Float;
			emptyDurability.Current = 0f;
			this.batteryItemContainer.ItemHolders[index].CurrentItem.GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float, emptyDurability);
			return;
		}
		ItemProperty.Float newDurability = this.batteryItemContainer.ItemHolders[index].CurrentItem.GetPropertyValue("Durability").Float;
		newDurability.Current = percentage;
		this.batteryItemContainer.ItemHolders[index].CurrentItem.GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float, newDurability);
	}

	/// <summary>
	/// The charging cap: maxEnergy for a light suit, or one share per occupied slot for the heavy
	/// suit, so 2 of 3 slots with maxEnergy 60 gives 40.
	/// </summary>
	private float GetMaxBatteriesValue()
	{
		if (!UltimateSurvival.MonoSingleton<UltimateSurvival.GameController>.Instance.getHeavySuitWorn())
		{
			return this.maxEnergy;
		}
		float maxValue = 0f;
		float energyPerBattery = this.maxEnergy / this.batteryItemContainer.ItemHolders.Count;
		for (int i = 0; i < this.batteryItemContainer.ItemHolders.Count; i++)
		{
			if (this.batteryItemContainer.ItemHolders[i].HasItem)
			{
				maxValue += energyPerBattery;
			}
		}
		return maxValue;
	}

	/// <summary>
	/// Returns the lowest-index slot holding a battery that is not about 100%, so charging fills
	/// from slot 0 upward. If every battery is full or every slot is empty, it returns
	/// currentBattery.
	/// </summary>
	private int CheckForBatteryChangeCharge()
	{
		for (int i = 0; i < this.batteryItemContainer.ItemHolders.Count; i++)
		{
			if (this.batteryItemContainer.ItemHolders[i].HasItem)
			{
				ItemProperty.Float durability = this.batteryItemContainer.ItemHolders[i].CurrentItem.GetPropertyValue("Durability").Float;
				if (!Mathf.Approximately(durability.Current, 100f))
				{
					return i;
				}
			}
		}
		return this.currentBattery;
	}

	/// <summary>
	/// Reloads energy from the batteries for the new suit profile. suitChanging blocks
	/// SetBatteryDurability until WaitForFullChange sees getHeavySuitWorn match the new profile.
	/// The heavy branch passes forceHeavySuit, so the heavy rules apply even while getHeavySuitWorn
	/// still reports the old suit.
	/// </summary>
	private void SetBatteryEnergyOnSuitChange(SuitProfile oldProfile, SuitProfile newProfile)
	{
		this.suitChanging = true;
		if (newProfile == SuitProfile.Heavy)
		{
			this.currentBattery = this.GetCurrentBattery(true);
			if (this.batteryItemContainer.ItemHolders[this.currentBattery].HasItem)
			{
				float allBatteriesEnergy = this.GetAllBatteriesEnergy(true);
				if (allBatteriesEnergy != this.energy.Get())
				{
					if (this.waitForPipboyClose == null)
					{
						this.showWarrningAfterPipboyClose = true;
						this.waitForPipboyClose = base.StartCoroutine(this.WaitForWarningUpdates(this.energy.Get()));
					}
					this.ResetWarrningFlags();
					this.energy.Set(allBatteriesEnergy);
				}
				// Any earlier wait is stopped and replaced, so only the latest suit change clears
				// suitChanging.
				if (this.suitChangingCoroutine != null)
				{
					base.StopCoroutine(this.suitChangingCoroutine);
					this.suitChangingCoroutine = null;
				}
				this.suitChangingCoroutine = base.StartCoroutine(this.WaitForFullChange(true));
				return;
			}
			if (this.suitChangingCoroutine != null)
			{
				base.StopCoroutine(this.suitChangingCoroutine);
				this.suitChangingCoroutine = null;
			}
			this.suitChangingCoroutine = base.StartCoroutine(this.WaitForFullChange(true));
		}
		else
		{
			// Light profile: only slot 0 counts, and energy becomes maxEnergy × its durability /
			// 100.
			this.currentBattery = 0;
			if (this.batteryItemContainer.ItemHolders[this.currentBattery].HasItem)
			{
				ItemProperty.Float durability = this.batteryItemContainer.ItemHolders[0].CurrentItem.GetPropertyValue("Durability").Float;
				float batteryEnergy = this.maxEnergy * (durability.Current / 100f);
				if (batteryEnergy != this.energy.Get())
				{
					if (this.waitForPipboyClose == null)
					{
						this.showWarrningAfterPipboyClose = true;
						this.waitForPipboyClose = base.StartCoroutine(this.WaitForWarningUpdates(this.energy.Get()));
					}
					this.ResetWarrningFlags();
					this.energy.Set(batteryEnergy);
				}
				if (this.suitChangingCoroutine != null)
				{
					base.StopCoroutine(this.suitChangingCoroutine);
					this.suitChangingCoroutine = null;
				}
				this.suitChangingCoroutine = base.StartCoroutine(this.WaitForFullChange(false));
				return;
			}
			if (this.suitChangingCoroutine != null)
			{
				base.StopCoroutine(this.suitChangingCoroutine);
				this.suitChangingCoroutine = null;
			}
			this.suitChangingCoroutine = base.StartCoroutine(this.WaitForFullChange(false));
		}
		// Reached only when the chosen slot is empty. Energy drops to 0 through the
		// deferred-warning path, and the current battery is then recomputed under whatever suit
		// getHeavySuitWorn reports now.
		if (this.energy.Get() != 0f)
		{
			if (this.waitForPipboyClose == null)
			{
				this.showWarrningAfterPipboyClose = true;
				this.waitForPipboyClose = base.StartCoroutine(this.WaitForWarningUpdates(this.energy.Get()));
			}
			this.ResetWarrningFlags();
			this.energy.Set(0f);
			this.currentBattery = this.GetCurrentBattery(false);
		}
	}

	/// <summary>
	/// Ends the suit-change lock once the worn suit matches the profile this wait was started for.
	/// </summary>
	private IEnumerator WaitForFullChange(bool isHeavySuit)
	{
		yield return new WaitUntil(() => UltimateSurvival.MonoSingleton<UltimateSurvival.GameController>.Instance.getHeavySuitWorn() == isHeavySuit);
		this.suitChanging = false;
		this.suitChangingCoroutine = null;
		yield break;
	}

	/// <summary>
	/// Restores vitals, suit energy, radiation, flashlight, night vision, player state, oxygen and
	/// water settings from the PlayerAndSuitParams tag; nothing happens if the tag is absent. Any
	/// exception is logged, and fields restored before it keep their loaded values.
	/// </summary>
	public void OnLoad()
	{
		try
		{
			if (ES2.Exists("GameData?tag=PlayerAndSuitParams"))
			{
				PlayerAndSuitParamsES2 playerAndSuitParamsES = ES2.Load<PlayerAndSuitParamsES2>("GameData?tag=PlayerAndSuitParams");
				UltimateSurvival.GameController.LocalPlayer.Hunger.Set(playerAndSuitParamsES.hunger);
				UltimateSurvival.GameController.LocalPlayer.Health.Set(playerAndSuitParamsES.hp);
				UltimateSurvival.GameController.LocalPlayer.Stamina.Set(playerAndSuitParamsES.stamina);
				UltimateSurvival.GameController.LocalPlayer.Thirst.Set(playerAndSuitParamsES.thirst);
				if (playerAndSuitParamsES.isCrouch)
				{
					UltimateSurvival.GameController.LocalPlayer.Crouch.TryStart();
				}
				if (playerAndSuitParamsES.flashLightEnabled)
				{
					this.toogleFlashlight();
				}
				this.radiation.Set(playerAndSuitParamsES.radiation);
				this.energy.Set(playerAndSuitParamsES.suitEnergy);
				// maxEnergy is loaded after energy, so the light-suit slot 0 Durability below is
				// rebuilt from the loaded pair, and the final changePipboyText shows the bar
				// against the loaded maximum.
				this.maxEnergy = playerAndSuitParamsES.suitMaxEnergy;
				this.autoChangeUnlocked = playerAndSuitParamsES.autoChangeBatteryUnlocked;
				float currentEnergy = this.energy.Get();
				if (!UltimateSurvival.MonoSingleton<UltimateSurvival.GameController>.Instance.getHeavySuitWorn() && this.batteryItemContainer.ItemHolders[0].HasItem)
				{
					ItemProperty.Float durability = this.batteryItemContainer.ItemHolders[0].CurrentItem.GetPropertyValue("Durability").Float;
					durability.Current = currentEnergy / this.maxEnergy * 100f;
					this.batteryItemContainer.ItemHolders[0].CurrentItem.GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float, durability);
				}
				if (playerAndSuitParamsES.nightVisionEnabled)
				{
					// Goes through the normal, unforced toggle, so saved night vision is restored
					// only if it is unlocked and a helmet is in its container.
					this.ToggleNightVision(playerAndSuitParamsES.nightVisionEnabled, false);
				}
				UltimateSurvival.MonoSingleton<GameControllerSecond>.Instance.PlayerState1 = (GameControllerSecond.PlayerState)playerAndSuitParamsES.playerState;
				UltimateSurvival.MonoSingleton<PlayerOxygenUsage>.Instance.LoadOxygen(playerAndSuitParamsES.oxygen, playerAndSuitParamsES.maxOxygen, playerAndSuitParamsES.autoChangeOxygenUnlocked);
				PlayerVitals vitals = UltimateSurvival.GameController.LocalPlayer.GetComponent<PlayerVitals>();
				vitals.AutoChangeWaterUnlocked = playerAndSuitParamsES.autoChangeWaterUnlocked;
				vitals.ThirstDeplationMultiplayer = playerAndSuitParamsES.thirstDeplationMultiplayer;
				this.changePipboyText();
			}
		}
		catch (Exception ex)
		{
			Debug.LogError("Exception caught: " + ex.Message);
			Debug.LogError("Stack Trace: " + ex.StackTrace);
		}
	}

	/// <summary>
	/// Writes a snapshot built from the local player and this component, and writes the helmet flag
	/// under its own tag. Errors are logged, not thrown.
	/// </summary>
	public void OnSave()
	{
		try
		{
			ES2.Save<PlayerAndSuitParamsES2>(new PlayerAndSuitParamsES2(UltimateSurvival.GameController.LocalPlayer, this), "GameData?tag=PlayerAndSuitParams");
			ES2.Save<bool>(UltimateSurvival.MonoSingleton<GameControllerSecond>.Instance.PlayerHasHelmet, "GameData?tag=PlayerHasHelmet");
		}
		catch (Exception ex)
		{
			Debug.LogError("Exception caught: " + ex.Message);
			Debug.LogError("Stack Trace: " + ex.StackTrace);
		}
	}

	/// <summary>
	/// Unsubscribes every handler added in Start. Removal with a new delegate works because
	/// delegates compare equal by target and method.
	/// </summary>
	private void OnDestroy()
	{
		DataManager.OnLoadData -= new DataManager.OnDataManagerEvent(this.OnLoad);
		DataManager.OnSaveData -= new DataManager.OnDataManagerEvent(this.OnSave);
		this.batteryItemContainer.ItemHolders[0].Updated.RemoveListener(new Action<ItemHolder>(this.OnBatterySlotUpdated));
		this.batteryItemContainer.ItemHolders[1].Updated.RemoveListener(new Action<ItemHolder>(this.OnBatterySlotUpdated));
		this.batteryItemContainer.ItemHolders[2].Updated.RemoveListener(new Action<ItemHolder>(this.OnBatterySlotUpdated));
		CameraTypeToggler.OnCameraChange -= new CameraTypeToggler.CameraChangeEvent(this.ToggleNightVisionLightOnChange);
		MainTimeControler.after10MinuteUpdateEvent -= new MainTimeControler.UpdateEvent(this.UpdateParams);
		MainTimeControler.forceOnEndEventDuration -= new MainTimeControler.UpdateEventDuration(this.UpdateParams);
		MainTimeControler.OneMinuteUpdateEvent -= new MainTimeControler.UpdateEvent(this.modifyRadiation);
		MainTimeControler.forceAfter10MinuteEvent -= new MainTimeControler.UpdateEvent(this.modifyRadiation10x);
		UltimateSurvival.GameController.LocalPlayer.Health.RemoveChangeListener(new Action(this.OnCheckTrashHold));
		GameEvents instance = UltimateSurvival.MonoSingleton<GameEvents>.Instance;
		instance.OnSuitChanged = (UnityAction<SuitProfile, SuitProfile>)Delegate.Remove(instance.OnSuitChanged, new UnityAction<SuitProfile, SuitProfile>(this.SetBatteryEnergyOnSuitChange));
	}

	/// <summary>
	/// Sets the maximum to 120 without rescaling current energy or battery Durability.
	/// </summary>
	public void RefreshMaxValue()
	{
		this.maxEnergy = 120f;
	}

	/// <summary>
	/// Current suit energy. Its change listener is onChangeEnergy, and its value is mirrored into
	/// battery Durability.
	/// </summary>
	public Value<float> energy = new Value<float>(0f);

	/// <summary>
	/// Full charge for the whole suit; with the heavy suit it is split evenly across the battery
	/// slots.
	/// </summary>
	public float maxEnergy = 60f;

	/// <summary>
	/// The dose after protection, rebuilt on each radiation tick; its change listener drives the
	/// radiation warning.
	/// </summary>
	public Value<float> radiation = new Value<float>(0f);

	/// <summary>
	/// The dose above which the warning starts, clicks play and health damage applies; damage
	/// scales with the excess over it.
	/// </summary>
	private float radiationBorderValue = 49f;

	/// <summary>
	/// Set while the flashlight drain coroutine runs. Update aims the light only while this is set.
	/// </summary>
	private Coroutine flashlightCor;

	public UnityEngine.UI.Text energyBarPipboyText;

	public UnityEngine.UI.Image energyBarPipboyImage;

	public Light flashlight;

	/// <summary>
	/// Base energy drained per ten-minute step; Start turns it into energyUsage.
	/// </summary>
	public float EnergyUsage = 0.118f;

	/// <summary>
	/// When set, onChangeEnergy undoes every energy change.
	/// </summary>
	public bool notUseEnergySuit;

	/// <summary>
	/// Per-step drain after the free-play scaling applied in Start.
	/// </summary>
	private float energyUsage;

	private List<RadiationArea> radiationAreas = new List<RadiationArea>();

	private List<IRadiationRegion> radiationRegions = new List<IRadiationRegion>();

	/// <summary>
	/// Energy as a percentage of maxEnergy, from 0 to 100.
	/// </summary>
	private float powerLevel;

	/// <summary>
	/// Latch flags for the threshold alerts; true means the level has been above that threshold
	/// since the last alert.
	/// </summary>
	private bool playPowerWarningAt5;

	private bool playPowerWarningAt15;

	private bool displayNoBottlesWarningAt15;

	private bool playPowerWarningAt25;

	private bool playPowerWarningAt50;

	private bool playPowerWarningAt75;

	/// <summary>
	/// Base click interval in seconds before scaling by the excess dose.
	/// </summary>
	private float defaultFrequency = 1.5f;

	[SerializeField]
	private Transform flashlightParent;

	[SerializeField]
	private Transform flashlightParentJetpackFlyPosition;

	[SerializeField]
	private Transform flashlightParentNormalPosition;

	[SerializeField]
	private PlayerStatsMusicPlayer musicPlayer;

	[SerializeField]
	private PlayerStatsMusicPlayer nightHealthMusicPlayer;

	[SerializeField]
	private PlayerStatsMusicPlayer energyMusicPlayer;

	[SerializeField]
	private PlayerStatsMusicPlayer nightEnergyMusicPlayer;

	/// <summary>
	/// Suit battery slots. Start and OnDestroy index holders 0 to 2, so the container needs at
	/// least three.
	/// </summary>
	[SerializeField]
	private ItemContainer batteryItemContainer;

	/// <summary>
	/// An empty helmet container blocks night vision unless the toggle is forced.
	/// </summary>
	[SerializeField]
	private ItemContainer helmetItemContainer;

	/// <summary>
	/// Its height sets where the flashlight sits between the jetpack and normal anchors.
	/// </summary>
	[SerializeField]
	private CharacterController cControler;

	[SerializeField]
	private Light nightVisionLight;

	[SerializeField]
	private GameObject nightVisionVolume;

	private bool nightVisionIsActive;

	/// <summary>
	/// Seconds left before the next radiation click, kept between 0 and 1.
	/// </summary>
	private float currentFrequency;

	private bool autoChangeUnlocked;

	/// <summary>
	/// Factor on each drain in UpdateParams; 1 leaves usage unchanged.
	/// </summary>
	private float energyUsageMultiplayer = 1f;

	private bool nightVisionUnlocked;

	/// <summary>
	/// Source amount per damage type for the current radiation tick; every type has a key from
	/// Start.
	/// </summary>
	private Dictionary<RadiationDamage, float> radiationDictonaryCache = new Dictionary<RadiationDamage, float>();

	/// <summary>
	/// Protection amount per type for the current tick; it has no NO key.
	/// </summary>
	private Dictionary<RadiationDamage, float> radiationDictonaryPreventCache = new Dictionary<RadiationDamage, float>();

	/// <summary>
	/// While set, onChangeEnergy leaves the zero-energy warning to WaitForWarningUpdates.
	/// </summary>
	private bool showWarrningAfterPipboyClose;

	private Coroutine waitForPipboyClose;

	private RadiationShieldingSuitFeature radiationShieldingSuitFeature;

	/// <summary>
	/// Index of the battery slot being drained and written by SetBatteryDurability.
	/// </summary>
	private int currentBattery;

	/// <summary>
	/// Set from a suit change until the worn suit matches the new profile; while set, battery
	/// Durability is not written.
	/// </summary>
	private bool suitChanging;

	private Coroutine suitChangingCoroutine;

	/// <summary>
	/// Handle of whichever charging or refilling loop is running, cleared when it ends or is
	/// stopped.
	/// </summary>
	private Coroutine chargingCor;

	/// <summary>
	/// Set by GetBattery to tell AutoReplaceBattery where the chosen battery lies.
	/// </summary>
	private bool batteryInMainInventory;

	/// <summary>
	/// Time of the last no-item notice, compared against alertTimeStep.
	/// </summary>
	private float lastAlertTime;

	private float alertTimeStep = 2f;
}
