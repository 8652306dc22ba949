/*
 * Runs the player's day cycle. Start subscribes to the game clock, the weather system's
 * temperature event and the save/load events. From then on, each minute event may apply cold
 * damage depending on where the player is, the ten-minute events update a wakefulness counter, a
 * forcefulness value and stamina, and each hour event switches night music on or off. Sleep runs
 * as a chain: a bed or chair interaction opens the timer panel, GoToSleep plays the posture
 * animation, a camera blend calls back OnBlendFinished, ProceedSleep fast-forwards time, and the
 * wake-up coroutine blends back and resets stats. Dust-mask placement and animation are handled
 * here too.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Evlemex.OccupyMars.BuildingRoomSystem;
using Evlemex.OccupyMars.GameSettings;
using Evlemex.OccupyMars.QuestSystem;
using Evlemex.OccupyMars.UI.Notification;
using Sirenix.OdinInspector;
using UnityEngine;
using TechTree.Features;
using UltimateSurvival.Data;
using UltimateSurvival.Data.CoreVersions;
using UltimateSurvival.EntityDataProviding;
using UltimateSurvivalMod;
using UnityEngine.Events;

namespace UltimateSurvival
{
	public class PlayerDayCycle : MonoSingleton<PlayerDayCycle>,ICameraBlend
	{
		#region STATES
		
		#region NEW WEATHER STATE
		/// <summary>
		/// Scales the wake-up maximum health and stamina: ManageSleepMode sets it to 0.7 after a
		/// chair sleep and 1 otherwise, and it is saved and loaded with the rest of this
		/// component's state.
		/// </summary>
		private float sleepModeFactor = 1;		
		#endregion
		
		/// <summary>
		/// Seconds SendWarnings waits before each shelter warning while the temperature state stays
		/// Low.
		/// </summary>
		[SerializeField]
		private float timeBetweenWarnings;
		[SerializeField]
		private ParamsImportance parametersImportance;
		[SerializeField]
		private MusicPlayer musicPlayer;
	
		[Header("Stamina settings")]
		[SerializeField]
		private float maxStaminaDuringDay;
		[SerializeField]
		private float minStaminaDuringNight;

		[Header("Health settings")]
		[SerializeField]
		private float overnightDamge;

		/// <summary>
		/// Objects switched off while the sleep cutscene camera shows the player from outside, and
		/// switched back on at wake-up.
		/// </summary>
		[SerializeField]
		private List<GameObject> playerElementsToHide;

		#region NEW WEATHER
		[SerializeField]
		private bool canSleep = true;
		#endregion

		private UniStorm.UniStormSystem weatherSetting;

	
		//additional vars
		private bool onlyAnimation;
		/// <summary>
		/// Added to the cutscene camera position when the player sleeps inside a building.
		/// </summary>
		private Vector3 sleepingInBaseOffset = new Vector3(20, 5, 0);

		private Transform camPos;
		private Camera currentCamera;
		private Bed currentBed;
		private InteractableSleepingChair currentSleepChair;
		/// <summary>
		/// Player height stored just before lying down on a bed.
		/// </summary>
		private float yAxeBeforeSleep;
		#endregion

		#region ADDITIONAL
		public float TimeBetweenWarnings => timeBetweenWarnings;
		public ParamsImportance ParametersImprotance => parametersImportance;
		public float MaxStaminaDuringDay => maxStaminaDuringDay;
		public float MinStaminaDuringNight => minStaminaDuringNight;
		public float OvernightDamage => overnightDamge;

		public PlayerVitals playerParams;

		private PlayerEventHandler player;
		private PlayerOxygenUsage oxygenUsage;
		private PlayerVitals playerVitals;

	
		private SleepState sleepState;
		private SleepingMode sleepMode;

		/// <summary>
		/// Hour and minute the sleep fast-forward runs to; both are set in WaitForSleep and handed
		/// to the force-update controller in ProceedSleep.
		/// </summary>
		public int sleepStopTime;
		protected int sleepStopMinute;
		/// <summary>
		/// Whole hours between falling asleep and the wake hour, worked out in ProceedSleep; it
		/// sets how much wakefulness is removed and is passed on in the sleep-completed event.
		/// </summary>
		private int sleepCounter;

		[SerializeField]
		private int lowTemperatureValue = -40;
	
		[SerializeField]
		private int angleToSleep = 15;
	
		[SerializeField]
		private float hoursAwake;
		public bool underSleep;
		public bool canInteract;
		private bool isTired;

		public PlayerVitals PlayerVitals => playerVitals;
		public bool CanSleep 
		{ 
			get { return canSleep; } 
			set { canSleep = value; } 
		}

		public event Action OnWakeUpAction;

		public delegate void sleepEvent();
		public sleepEvent OnStartSleep;

		/// <summary>
		/// Seconds the autosave waits after waking.
		/// </summary>
		private const float AUTO_SAVE_WAIT_TIME = 3f;
		/// <summary>
		/// Seconds allowed for the bed lie-down and get-up animations. Cold damage also uses it as
		/// part of its health-regen pause.
		/// </summary>
		private const float ANIMATION_TILL_END_WAIT_TIME = 6.1f;

		private float dayDurationInHours;
		private float nightDurationInHours;
		/// <summary>
		/// Counts cold-damage requests so that only every second one actually deals damage.
		/// </summary>
		private int temperatureDamageCounter;

		[SerializeField]
		private GameObject dustMask;
		/// <summary>
		/// The dust-mask slide coroutine currently running; it is stored so that a new slide can
		/// stop the old one first.
		/// </summary>
		private Coroutine dustMaskPlayerTouchscreenCor;

		private CameraTypeToggler CTT;

		/// <summary>
		/// Normal or Low, based on the weather temperature. Outdoor and open-door cold damage, and
		/// the repeating shelter warnings, depend on it being Low.
		/// </summary>
		private TemperatureState currentTemperatureState = TemperatureState.Normal;
		/// <summary>
		/// Stops the next-hour cold forecast from being shown more than once while the state stays
		/// Normal.
		/// </summary>
		private bool WarningAlreadyShown;
		private Coroutine sendWarningsCoroutine;
		#endregion

		#region NEW WEATHER
		/// <summary>
		/// Hours that bound the day for the window shader curve in NormalizeHour.
		/// </summary>
		public int dayStartHour = 7;
		public int nightStartHour = 19;
		/// <summary>
		/// Shortest gap, in seconds of Time.time, between two plays of the low-temperature voice
		/// clip.
		/// </summary>
		private float audioFrequency = 60f;
		#endregion
	
		#region NEW ADDITIONAL
		/// <summary>
		/// Tech-tree feature looked up in Start. Once it has been learned, CheckTemperatureStatus
		/// clears the cold warnings and never moves the state to Low.
		/// </summary>
		private RemoveDamageFromColdFeature removeDamageFromCold;
		#endregion
		#region NEW VARIABLES
		public float HoursAwake 
		{
			get 
			{ 
				return hoursAwake; 
			}
			set 
			{ 
				hoursAwake = value; 
			} 
		}
		#endregion

		/// <summary>
		/// Sets up references and subscriptions. The timer and weather handlers rely on the
		/// component references gathered here, so they must not run before Start.
		/// </summary>
		void Start()
        {
			DataManager.OnLoadData += onLoad;
			DataManager.OnSaveData += onSave;
			// UniStormManager weather setting
			weatherSetting = GameControllerSecond.unistorm;
			playerParams = this.GetComponent<PlayerVitals>();
			oxygenUsage = this.GetComponent<PlayerOxygenUsage>();
			player = this.GetComponent<PlayerEventHandler>();
			playerVitals = this.GetComponent<PlayerVitals>();
			sleepState = SleepState.Awake;
			currentCamera = GameController.WorldCamera;
			//Calculates how long day will be in hours.
			dayDurationInHours = (weatherSetting.NightLength - weatherSetting.DayLength);
			nightDurationInHours = 24 - dayDurationInHours - 2;
			underSleep = false;
			canInteract = true;
			CTT = player.GetComponent<CameraTypeToggler>();

			MainTimeControler.OneMinuteUpdateEvent += OnChangeMinute;
			// The forced ten-minute event also refreshes the window shader and forcefulness, so
			// both stay current while time is fast-forwarded.
			MainTimeControler.forceAfter10MinuteEvent += ManageWindowShaderState;
			MainTimeControler.forceAfter10MinuteEvent += ManageForcefulness;
			MainTimeControler.after10MinuteUpdateEvent += onChange10Min;
			MainTimeControler.HourUpdateEvent += OnChangeHour;
			MainTimeControler.forceOnEndEvent += onChange10Min;
			GameControllerSecond.unistorm.OnTemperatureChangeEvent.AddListener(CheckTemperatureStatus);
			#region NEW WEATHER METHODS
			MainTimeControler.after10MinuteUpdateEvent += OnTenMunutesChange;
			#endregion

			GameControllerSecond.OnPlayerStateChange += changeDustMask;

			removeDamageFromCold = GameControllerSecond.Instance.PossibleFeatures.FindNecessaryFeature<RemoveDamageFromColdFeature>();
			
			// Run once at start-up so that forcefulness and the temperature state are set before
			// the first timer event.
			ManageForcefulness();
			CheckTemperatureStatus();
		}

		private void OnDestroy()
		{
			Deinit();
		}

		/// <summary>
		/// Undoes every subscription made in Start, so that static events stop calling into a
		/// destroyed component.
		/// </summary>
		private void Deinit()
		{
			DataManager.OnLoadData -= onLoad;
			DataManager.OnSaveData -= onSave;
			
			MainTimeControler.OneMinuteUpdateEvent -= OnChangeMinute;
			MainTimeControler.forceAfter10MinuteEvent -= ManageWindowShaderState;
			MainTimeControler.forceAfter10MinuteEvent -= ManageForcefulness;
			MainTimeControler.after10MinuteUpdateEvent -= onChange10Min;
			MainTimeControler.forceOnEndEvent -= onChange10Min;
			MainTimeControler.HourUpdateEvent -= OnChangeHour;
			
			// Skips the listener removal when the weather system is null or already destroyed.
			if (GameControllerSecond.unistorm)
			{
				GameControllerSecond.unistorm.OnTemperatureChangeEvent.RemoveListener(CheckTemperatureStatus);
			}
			MainTimeControler.after10MinuteUpdateEvent -= OnTenMunutesChange;
			GameControllerSecond.OnPlayerStateChange -= changeDustMask;
		}

		/// <summary>
		/// Called on player state changes. It only hides the mask when the player goes outside and
		/// never shows it.
		/// </summary>
		public void changeDustMask()
		{
			if (GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Outside)
			{
				disableDustMask();
			}
		}

		public void enableDustMask()
		{
			dustMask.gameObject.SetActive(true);
		}

		public void disableDustMask()
		{
			dustMask.gameObject.SetActive(false);
		}

		/// <summary>
		/// Places and scales the mask for the third-person camera. It hides the mask while riding a
		/// quad, and dustMaskFPP shows it again in that case.
		/// </summary>
		public void dustMaskTPP()
		{
			dustMask.gameObject.transform.localPosition = new Vector3(dustMask.gameObject.transform.localPosition.x, dustMask.gameObject.transform.localPosition.y, 0.312f);
			dustMask.gameObject.transform.localScale = new Vector3(0.4f, 0.4f, dustMask.gameObject.transform.localScale.z);
			if (GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle && GameController.LocalPlayer.GetComponent<ChangeWhenUsingVehicles>().VelhicleType == OccupyVelhicleType.Quad)
			{
				disableDustMask();
			}
		}

		public void dustMaskFPP()
		{
			dustMask.gameObject.transform.localPosition = new Vector3(dustMask.gameObject.transform.localPosition.x, dustMask.gameObject.transform.localPosition.y, 0.113f);
			dustMask.gameObject.transform.localScale = new Vector3(0.2f, 0.2f, dustMask.gameObject.transform.localScale.z);
			if (GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle && GameController.LocalPlayer.GetComponent<ChangeWhenUsingVehicles>().VelhicleType == OccupyVelhicleType.Quad)
			{
				enableDustMask();
			}
		}

		/// <summary>
		/// Stops any running slide first, so that only one coroutine moves the mask at a time.
		/// </summary>
		public void dustMaskStartPlayerTouchscreenShow(float movingTime)
		{
			dustMaskStopPlayerTouchscreen();
			dustMaskPlayerTouchscreenCor = StartCoroutine(dustMaskPlayerTouchscreenShowEnumerator(movingTime));
		}

		public void dustMaskStartPlayerTouchscreenHide(float movingTime)
		{
			dustMaskStopPlayerTouchscreen();
			dustMaskPlayerTouchscreenCor = StartCoroutine(dustMaskPlayerTouchscreenHideEnumerator(movingTime));
		}

		public void dustMaskStopPlayerTouchscreen()
		{
			if (dustMaskPlayerTouchscreenCor != null)
			{
				StopCoroutine(dustMaskPlayerTouchscreenCor);
				dustMaskPlayerTouchscreenCor = null;
			}
		}

		/// <summary>
		/// Starts the mask at z 1 and scale 1.8, then moves z by 0.8 over movingTime. For example,
		/// with movingTime 2 it is at 0.6 after one second and snaps to exactly 0.2 when the loop
		/// ends.
		/// </summary>
		private IEnumerator dustMaskPlayerTouchscreenShowEnumerator(float movingTime)
		{
			dustMask.gameObject.transform.localPosition = new Vector3(dustMask.gameObject.transform.localPosition.x, dustMask.gameObject.transform.localPosition.y, 1f);
			dustMask.gameObject.transform.localScale = new Vector3(1.8f, 1.8f, dustMask.gameObject.transform.localScale.z);
			var timeStart = Time.time;
			while (dustMask.gameObject.transform.localPosition.z>0.2f)
			{
				yield return null;
				dustMask.gameObject.transform.localPosition = new Vector3(dustMask.gameObject.transform.localPosition.x, dustMask.gameObject.transform.localPosition.y, 1f-(Time.time-timeStart)/movingTime*0.8f);
			}
			dustMask.gameObject.transform.localPosition = new Vector3(dustMask.gameObject.transform.localPosition.x, dustMask.gameObject.transform.localPosition.y, 0.2f);
		}
		/// <summary>
		/// Moves z from 0.2 up at a rate of 3.2 per movingTime, so it passes 1.6 after 1.4 / 3.2 of
		/// movingTime. With movingTime 2 that is 0.875 seconds. It then snaps to 1.6.
		/// </summary>
		private IEnumerator dustMaskPlayerTouchscreenHideEnumerator(float movingTime)
		{
			dustMask.gameObject.transform.localPosition = new Vector3(dustMask.gameObject.transform.localPosition.x, dustMask.gameObject.transform.localPosition.y, 0.2f);
			
			var timeStart = Time.time;
			while (dustMask.gameObject.transform.localPosition.z<1.6f)
			{
				yield return null;
				dustMask.gameObject.transform.localPosition = new Vector3(dustMask.gameObject.transform.localPosition.x, dustMask.gameObject.transform.localPosition.y, 0.2f+(Time.time-timeStart)/movingTime*3.2f);
			}
			dustMask.gameObject.transform.localPosition = new Vector3(dustMask.gameObject.transform.localPosition.x, dustMask.gameObject.transform.localPosition.y, 1.6f);
		}

		/// <summary>
		/// Cold damage check run each game minute, skipped while asleep. Inside a building it uses
		/// the current room's temperature. In a sheltered area it uses the outside state when the
		/// door is open and the area's own temperature when it is closed. Anywhere else it uses the
		/// outside state. Exceptions are logged and swallowed so the clock event keeps running.
		/// </summary>
		private void OnChangeMinute()
        {
			try
            {
				ManageWindowShaderState();
				if (!underSleep)
				{
					if (GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Inside)
					{
						if (BuildingRoomSelector.Instance.ActualRoomController.GetActualRoom() != null)
						{
							if (BuildingRoomSelector.Instance.ActualRoomController.GetActualRoom().getTemperature() <= lowTemperatureValue)
							{
								AddDamageToPlayerFromTemperature();
							}
						}
					}
					else if (GameControllerSecond.Instance.InsideAreaController.PlayerInArea())
					{
						if (GameControllerSecond.Instance.InsideAreaController.CurrentArea.DoorOpened())
						{
							if (currentTemperatureState == TemperatureState.Low)
							{
								AddDamageToPlayerFromTemperature();
							}
						}
						else
						{
							if (GameControllerSecond.Instance.InsideAreaController.CurrentArea.Temperature <= lowTemperatureValue)
								AddDamageToPlayerFromTemperature();
						}
					}
					else if (currentTemperatureState == TemperatureState.Low)
					{
						AddDamageToPlayerFromTemperature();
					}
				}
			}
			catch (Exception ex)
            {
				Debug.LogError("Exception caught: " + ex.Message);
				Debug.LogError("Stack Trace: " + ex.StackTrace);
			}
        }

		/// <summary>
		/// The ten-minute event: updates forcefulness, then clamps current stamina to its maximum.
		/// Errors are logged and swallowed, as in the minute handler.
		/// </summary>
		private void onChange10Min()
        {
			try
            {
				ManageForcefulness();
				ManageStaminaLevel();
			}
			catch (Exception ex)
            {
				Debug.LogError("Exception caught: " + ex.Message);
				Debug.LogError("Stack Trace: " + ex.StackTrace);
			}
		}

		private void OnChangeHour()
		{
			ManagePlayingNightMusic();
		}
		/// <summary>
		/// Called hourly: asks the sound manager to play priority music at night and tells the
		/// music player to finish during the day.
		/// </summary>
		private void ManagePlayingNightMusic()
		{
			if(!MainTimeControler.isDay())
			{
				SoundManager.Instance.PlayPriorityMusic(SoundManager.Instance.musicAudio, SoundManager.Instance.musicClips, musicPlayer);
			}
            else
			{
				musicPlayer.MusicFinished();
			}
		}
		#region NEW WEATHER METHODS
		public void OnTenMunutesChange()
		{

		}

		/// <summary>
		/// Moves the temperature state between Normal and Low. When the temperature rises above the
		/// threshold, the state returns to Normal, the warning chain stops and the icon is cleared.
		/// If it is still Normal but the next hour will be colder than the threshold, a one-time
		/// forecast warning is shown. When the temperature is at or below the threshold, the state
		/// becomes Low and the repeating warnings start, unless the cold-protection feature has
		/// been learned.
		/// </summary>
		private void CheckTemperatureStatus()
        {
	        if (GameControllerSecond.unistorm.Temperature > lowTemperatureValue)
	        {
		        if (currentTemperatureState != TemperatureState.Normal)
		        {
			        WarningAlreadyShown = false;
			        currentTemperatureState = TemperatureState.Normal;
			        // The warning chain runs on GameController, so it has to be stopped there.
			        GameController.Instance.StopCoroutine(sendWarningsCoroutine);
			        NotificationController.Instance.ChangeWarningIconState(WarningIconType.Night, false, false);	    
		        }
		        else if (GameControllerSecond.unistorm.GetNextHourTemperature() < lowTemperatureValue && !WarningAlreadyShown)
		        {
			        if (removeDamageFromCold.WasLearned)
			        {
				        NotificationController.Instance.ChangeWarningIconState(WarningIconType.Night, false, false);
				        return;
			        }

			        WarningAlreadyShown = true;
			        NotificationController.Instance.ChangeWarningIconState(WarningIconType.Night, true, false);
			        NotificationController.Instance.ShowMessage(
				        string.Format(Language.Get(KeyTranslation.TemperatureWarning)),
				        Evlemex.OccupyMars.Utils.Keys.Values.NotificationValue.MEDOUM_PRIORITY, true, InfoPanelManager.MType.Warning, false);
		        }
	        }
	        else
	        {
		        // With the feature learned, this returns before the state is set to Low. As a
		        // result, outdoor and open-door cold damage never trigger.
		        if (removeDamageFromCold.WasLearned)
		        {
			        NotificationController.Instance.ChangeWarningIconState(WarningIconType.Night, false, false);
			        return;
		        }

		        WarningAlreadyShown = false;
		        if (currentTemperatureState != TemperatureState.Low)
		        {
			        currentTemperatureState = TemperatureState.Low;
			        sendWarningsCoroutine = GameController.Instance.StartCoroutine(SendWarnings());
			        NotificationController.Instance.ChangeWarningIconState(WarningIconType.Night, true, false);
		        }
	        }
        }

		/// <summary>
		/// Must run before the wake-up stamina and health are computed, so that the factor matches
		/// the mode of the sleep that just ended.
		/// </summary>
		public void ManageSleepMode()
		{
            if(sleepMode == SleepingMode.CHAIR)
            {
                sleepModeFactor = 0.7f;
            }
            else
            {
                sleepModeFactor = 1f;
            }
		}
		#endregion
		/// <summary>
		/// Keeps current stamina within 0 and the current maximum, which can shrink at wake-up or
		/// on load.
		/// </summary>
		private void ManageStaminaLevel()
		{
			player.Stamina.Set(Mathf.Clamp(player.Stamina.Get(),0,playerParams.maximumStaminaLevel));
		}
        private void ManageHealthLevel()
        {
			player.Health.Set(Mathf.Clamp(player.Health.Get(),0,playerVitals.m_MaxHealth));
		}

		/// <summary>
		/// Sets maximum health to 100 times the sleep factor and refills health, so a chair sleep
		/// gives 70 and a bed 100.
		/// </summary>
		private void ManageHealthLevelOnWake()
        {
			playerVitals.m_MaxHealth = 100 * sleepModeFactor;
			player.Health.Set(playerVitals.m_MaxHealth);
		}
		
		/// <summary>
		/// The maximum is forcefulness x 115 x factor, capped at 100 x factor. Example:
		/// forcefulness 0.725 after a bed sleep gives 83.4. After a chair sleep it gives 58.4
		/// against a cap of 70. Stamina is then filled to that maximum.
		/// </summary>
		private void ManageStaminaLevelOnWake()
		{
			playerParams.maximumStaminaLevel = Mathf.Clamp(player.Forcefulness.Get() * 100 * 1.15f * sleepModeFactor,0, 100 * sleepModeFactor);
			player.Stamina.Set(playerParams.maximumStaminaLevel);
		}

		/// <summary>
		/// Only every second call deals damage, and none is dealt while a heavy suit with energy is
		/// worn. The amount simplifies to -overnightDamge / nightDurationInHours, so 20 over a
		/// 10-hour night is -2 per hit. Each hit also pauses health regen for 20.1 seconds.
		/// </summary>
		private void AddDamageToPlayerFromTemperature()
        {
			temperatureDamageCounter++;
			if (temperatureDamageCounter % 2 != 0)
			{
				return;
			}
			if (GameController.Instance.getHeavySuitWorn() && PlayerAndSuitParams.Instance.energy.Get() > 0f)
			{
				return;
			}

			float value = -overnightDamge * 3 / (nightDurationInHours * 3);
			player.ChangeHealth.Try(GameControllerSecond.MemoryBuffer.HealthEventData.Set(value), EntityEventHandler.DamageType.Exhaustion, true);
			playerVitals.PauseHealthRegen(ANIMATION_TILL_END_WAIT_TIME + 14);
		}

		#region NEW WEATHER METHODS
		/// <summary>
		/// Runs only outside the intro, when the player is not immortal and not asleep. It adds one
		/// to the wakefulness counter and caps it at 96 once the awake hours pass the deprivation
		/// limit. When the backpack is initialised, it rebuilds forcefulness and then raises or
		/// clears the tired warning.
		/// </summary>
		private void ManageForcefulness()
        {
			if (!GameControllerSecond.Instance.checkIsIntro())
				if (!GameControllerSecond.Instance.IsPlayerImmortal())
					if (!underSleep)
					{
						hoursAwake++;

						if(hoursAwake/6 > Evlemex.OccupyMars.Utils.Keys.Values.SleepValues.HOURS_TO_SLEEP_DEPRIVATION)
                        {
							hoursAwake = 96;
                        }

						if (oxygenUsage != null)
							if (oxygenUsage.IsInitBackpack())
							{
								// Weighted average: hunger, thirst and oxygen score val / max, and
								// awake hours score (limit - hours) / limit, each multiplied by
								// its weight. Example: with equal weights of 1 and a summary of 4,
								// hunger 80, thirst 60, oxygen 100 and half the limit gives (0.8 +
								// 0.6 + 1 + 0.5) / 4 = 0.725.
								float forcefulness = (Normalize(player.Hunger.Get(), 100, ParametersImprotance.hungerImportance, true) +
									 Normalize(player.Thirst.Get(), 100, ParametersImprotance.thirstImportance, true) +
									 Normalize(oxygenUsage.GetCurrentOxygenValue(), 100, ParametersImprotance.oxygenImportance, true) +
									 Normalize(hoursAwake/6, Evlemex.OccupyMars.Utils.Keys.Values.SleepValues.HOURS_TO_SLEEP_DEPRIVATION, ParametersImprotance.hoursAwakeImportance, false)) /
									ParametersImprotance.importancesSummary;
								// The floor of 0.06 keeps forcefulness, and with it the wake-up
								// stamina, from reaching zero.
								player.Forcefulness.Set(Mathf.Clamp(forcefulness, 0.06f, 1));
							}
				
						// Tired once less than 15% of the deprivation limit remains, that is,
						// after more than 85% of it has been spent awake. The isTired flag makes
						// the alerts, sound and achievement fire only on the change into and out
						// of this state.
						if ((Evlemex.OccupyMars.Utils.Keys.Values.SleepValues.HOURS_TO_SLEEP_DEPRIVATION - hoursAwake/6) / Evlemex.OccupyMars.Utils.Keys.Values.SleepValues.HOURS_TO_SLEEP_DEPRIVATION < 0.15f)
						{
							if (!isTired)
							{
								isTired = true;
								WarningPanel.Instance.StartWarning(WarningType.sleep);
								NotificationController.Instance.ChangeWarningIconState(WarningIconType.Tired, true, false);
								SoundManager.Instance.PlayAIClipOrTakeToQueue(SoundManager.Instance.alertsSounds, SoundManager.Instance.alertsClips[86], 0);
								NotificationController.Instance.ShowMessage(Language.Get(KeyTranslation.TiredTakeRest), Evlemex.OccupyMars.Utils.Keys.Values.NotificationValue.HIGH_PRIORITY, true, Color.red, InfoPanelManager.MType.Alert);
								GameControllerSecond.Achievements.UnlockAchievement(Achievement.NEW_ACHIEVEMENT_MR_STARK);
							}
						}
						else
						{
							if (isTired)
							{
								isTired = false;
								WarningPanel.Instance.StopWarning(WarningType.sleep);
								NotificationController.Instance.ChangeWarningIconState(WarningIconType.Tired, false, false);
							}
						}
					}
		}
		#endregion
		/// <summary>
		/// First step of a bed sleep. It ignores the call while already asleep, stores the camera
		/// target, bed and mode for the later steps, and opens the timer panel. The bed's
		/// panel-closed handler stays hooked until GoSleep swaps it for the wake-up handler.
		/// </summary>
		public void OnBedInteraction(Transform camPos, Bed currentBed, SleepingMode sleepingMode, bool questForceSleep, int questForceHours, int questForceMinutes)
		{
			if (sleepState == SleepState.Sleep)
			{
				return;
			}
			sleepMode = sleepingMode;
			this.camPos = camPos;
			this.currentBed = currentBed;
			currentCamera = GameController.WorldCamera;
			ActivateTimerPanel(questForceSleep, questForceHours, questForceMinutes);
			GameControllerSecond.TimerPanel.OnPanelDisabled += currentBed.onSleepPanelDisabled;
		}

		/// <summary>
		/// Chair version of the bed interaction. The mode is always CHAIR and there are no
		/// quest-forced values.
		/// </summary>
		public void OnSleepChairInteraction(Transform camPos, InteractableSleepingChair currentChair)
		{
			if (sleepState == SleepState.Sleep)
			{
				return;
			}
			sleepMode = SleepingMode.CHAIR;
			this.camPos = camPos;
			currentSleepChair = currentChair;
			currentCamera = GameController.WorldCamera;
			GameControllerSecond.TimerPanel.OnPanelDisabled += currentChair.onSleepPanelDisabled;
			ActivateTimerPanel(false, 0, 0);
		}

		/// <summary>
		/// Blocks interaction, clears the crosshair message, switches to first person if needed,
		/// shows the touchscreen, opens the timer panel and turns the flashlight off.
		/// </summary>
		public void ActivateTimerPanel(bool questActive, int questForceHours, int questForceMinutes)
        {
			GameControllerSecond.Instance.CanInteract = false;
			GameController.Crossair.listOfMessages[0].Toggle(false);
			GameController.Crossair.listOfMessages[0].SetText("");
			if (GameControllerSecond.cameraTypeToggler.cameraType == CameraTypeToggler.CameraType.TPP)
			{
				GameControllerSecond.cameraTypeToggler.changeCamera();
			}
			PlayerTouchscreen.Instance.Show();
			GameControllerSecond.TimerPanel.ActivatePanel(sleepMode, questActive, questForceHours, questForceMinutes);
			if (PlayerAndSuitParams.Instance.flashlight.gameObject.activeSelf)
			{
				PlayerAndSuitParams.Instance.toogleFlashlight();
			}
		}

		/// <summary>
		/// Sleep used only for the animation: it skips the panel and the posture step and goes
		/// straight to WaitForSleep with a wake time on the hour. Setting onlyAnimation makes
		/// OnWakeUp restore save/load directly instead of autosaving.
		/// </summary>
		public void OnlyBedSleepAnimation(Transform camPos, int hourToWakeUp)
		{
			if (sleepState == SleepState.Sleep)
			{
				return;
			}
			onlyAnimation = true;
			this.camPos = camPos;
			currentCamera = GameController.WorldCamera;
			GameControllerSecond.Instance.CanInteract = false;
			GameController.Crossair.listOfMessages[0].Toggle(false);
			GameController.Crossair.listOfMessages[0].SetText("");
			if (PlayerAndSuitParams.Instance.flashlight.gameObject.activeSelf)
			{
				PlayerAndSuitParams.Instance.toogleFlashlight();
			}
			if (OnStartSleep != null)
			{
				OnStartSleep();
			}
			GameControllerSecond.CutscenesDirectors.skipCutscene.Init(Skip);
			StartCoroutine(WaitForSleep(hourToWakeUp, 0));
		}

		public void GoToSleep(int hourToWakeUp, int minuteToWakeUp)
		{
			StartCoroutine(GoSleep(hourToWakeUp, minuteToWakeUp));
		}

		public void ShowSleepMassage()
		{
			NotificationController.Instance.PushConsoleMessage(Language.Get(KeyTranslation.CantSleepRightNow), Evlemex.OccupyMars.Utils.Keys.Values.NotificationValue.HIGH_PRIORITY, true, Color.red, 16, InfoPanelManager.MType.Info);
		}

		/// <summary>
		/// Swaps the panel-closed handler for the wake-up handler and stops time flow. It refuses a
		/// rover bed on a slope, then blocks save/load, plays the lie-down or sit animation, fires
		/// OnStartSleep, arms the skip button and starts WaitForSleep.
		/// </summary>
		private IEnumerator GoSleep(int hourToWakeUp, int minuteToWakeUp)
		{
			if (sleepMode == SleepingMode.CHAIR)
			{
				GameControllerSecond.TimerPanel.OnPanelDisabled -= currentSleepChair.onSleepPanelDisabled;
				OnWakeUpAction += currentSleepChair.onPlayerWakeUp;
			}
			else if (sleepMode == SleepingMode.BED)
			{
				GameControllerSecond.TimerPanel.OnPanelDisabled -= currentBed.onSleepPanelDisabled;
				OnWakeUpAction += currentBed.onPlayerWakeUp;
			}
            GameControllerSecond.unistorm.TimeFlow = UniStorm.UniStormSystem.EnableFeature.Disabled;
            MonoSingleton<PlayerTouchscreen>.Instance.Hide();
            // Euler x lies in 0 to 360, so the two tests together block pitches strictly between
            // angleToSleep and 360 - angleToSleep. With 15: 20 is refused, while 350 (a tilt of
            // -10) and 10 are allowed. Time flow is turned back on when a sleep is refused.
            float rotation = Mathf.Abs(CrainManipulation.Instance.vehicleCont.transform.rotation.eulerAngles.x);
			if (sleepMode == SleepingMode.ROVER_BED && rotation > angleToSleep && angleToSleep < 360 - rotation)
            {
                NotificationController.Instance.ShowMessage(Language.Get(KeyTranslation.CanSleepOnUnevenSurfaces), Evlemex.OccupyMars.Utils.Keys.Values.NotificationValue.LOW_PRIORITY, false, Color.red, InfoPanelManager.MType.Info);
				GameControllerSecond.unistorm.TimeFlow = UniStorm.UniStormSystem.EnableFeature.Enabled;
                yield break;
			}
			
			Debug.Log("[Player State] Going to sleep");
			// Saves the current save/load permission before blocking it. OnWakeUp restores it,
			// directly or after the autosave.
			DataManager.Instance.SaveLastStateOfCanSaveLoad();
			DataManager.Instance.BlockCanSaveLoad(true, true);
			Quaternion lookRot;
			if (sleepMode == SleepingMode.BED || sleepMode == SleepingMode.ROVER_BED)
			{
				if (currentBed == null)
				{
					yield return null;
				}

				yAxeBeforeSleep = GameController.LocalPlayer.transform.position.y;
				GameController.LocalPlayer.Lie.TryStart();
				GameController.LocalPlayer.transform.position = currentBed.AnimationStartPosition;
				lookRot = Quaternion.LookRotation(currentBed.LookAtTransform == null ? FlatVector.Get(currentBed.transform.position) : FlatVector.Get(currentBed.LookAtTransform.position) - FlatVector.Get(player.transform.position));
				GameController.LocalPlayer.transform.rotation = lookRot;
				if (CTT.cameraType == CameraTypeToggler.CameraType.TPP)
				{
					CTT.ChangeCameraForce();
				}

				currentBed.SetInteractable(false);
				PlayerAnimatorController.Instance.SetLie(true);
				// Waits for the lie-down animation to finish before the camera blend starts.
				yield return new WaitForSeconds(ANIMATION_TILL_END_WAIT_TIME);

			}
			else
			{
				if (currentSleepChair == null)
				{
					yield return null;
				}

				GameController.LocalPlayer.transform.position = currentSleepChair.AnimationStartPosition;
				currentSleepChair.Sit();
				yield return new WaitForSeconds(1.525f);
			}
			if (OnStartSleep != null)
			{
				OnStartSleep();
			}
			GameControllerSecond.CutscenesDirectors.skipCutscene.Init(Skip);
			StartCoroutine(WaitForSleep(hourToWakeUp, minuteToWakeUp));
		}

		private void onSleepPanelClosed()
		{

		}

		/// <summary>
		/// Freezes the player, sets sleep resistance to 1 and records the wake time. It closes the
		/// rover doors if the player is inside the rover trigger, then starts the blend into sleep.
		/// When the blend ends, OnBlendFinished sees the Awake state and calls ProceedSleep.
		/// </summary>
		private IEnumerator WaitForSleep(int hourToWakeUp, int minuteToWakeUp)
		{
			GameControllerSecond.Instance.CanInteract = false;
			QualityController.Instance.SetEnviromentRenderState(true);
			yield return new WaitForSecondsRealtime(0.1f);
			Utils.PlayerActivator.instance.DeactivatePlayer();
            GameController.Instance.sleepLimit = true;
            playerVitals.m_Resistance = 1;
            sleepStopTime = hourToWakeUp;
			sleepStopMinute = minuteToWakeUp;
			if (CrainManipulation.Instance.RPC.inLightEnabler.WasPlayerInTrigger())
            {
				CrainManipulation.Instance._roverEnabler.forceCloseRoverDoors(GameController.LocalPlayer);
			}
			CameraBlend.instance.Init(true, this);
		}

		/// <summary>
		/// Adds the helmet-only layer to the camera and places the cutscene camera at a free spot
		/// around the player. It hides the player's listed objects, computes the hours slept, marks
		/// the player asleep and starts the fast-forward, which calls WakeUpCoroutine when it ends.
		/// </summary>
		public void ProceedSleep()
		{
            currentCamera.cullingMask |= 1 << LayerMask.NameToLayer("OnlyHelmet");
            GameControllerSecond.Instance.CanInteract = false;
			GameController.Crossair.listOfMessages[0].Toggle(false);

			CameraBlend.instance.ResetBlend();

			camPos.position = Utils.PositionFinder.instance.FindFreeSpot(transform, 15f, 20f, 20f, false, UnityEngine.Random.Range(0f, 180f), LayerMask.GetMask("ExplosionEffect"));
            // A result within 0.5 of the world origin is treated as no spot found, so a fixed
            // offset from the player is used instead.
            if (camPos.position.magnitude <= 0.5f)
            {
                camPos.position = transform.position + new Vector3(4, 4, 5);
                if (GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Inside)
                {
					camPos.position += sleepingInBaseOffset;
                }
                Utils.SimpleCutscene.instance.Init(currentCamera, transform, camPos, null, 999, 3, 0, 3);
            }
            else
            {
                camPos.position = camPos.position + new Vector3(0, 1.3f, 0);
                if (GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Inside)
                {
                    camPos.position += sleepingInBaseOffset;
                }
                Utils.SimpleCutscene.instance.Init(currentCamera, transform, camPos, null, 999, 3, 1, 3);
            }
			SetPlayerVisibility(false);
			//Calculate amount of hours you slept.
			int wakeHour = sleepStopTime;
			// Wraps past midnight. Example: asleep at 22 and waking at 7 gives 24 - 15 = 9. Asleep
			// at 3 and waking at 7 gives 4. Asleep and waking at the same hour gives a full 24.
			sleepCounter = (wakeHour <= GameControllerSecond.unistorm.Hour) ? 24 - (GameControllerSecond.unistorm.Hour - wakeHour) : wakeHour - GameControllerSecond.unistorm.Hour;
			underSleep = true;
			sleepState = SleepState.Sleep;
            SoundManager.Instance.PlayLoopForTime(SoundManager.Instance.musicAudio, SoundManager.Instance.GoodbackGroundLoop, 0, 100);
            Utils.PlayerActivator.instance.DeactivatePlayer();
            GameControllerSecond.Instance.forceUpdateController.startForceUpdate(sleepStopTime, sleepStopMinute, () => { StartCoroutine(WakeUpCoroutine()); });
		}

		/// <summary>
		/// Called by the skip button: the rest of the fast-forward runs instantly.
		/// </summary>
		private void Skip()
        {
			GameControllerSecond.Instance.forceUpdateController.changeToInstant();
		}

		/// <summary>
		/// Restores time flow, the camera, visibility and input, and plays the get-up or stand-up
		/// animation. It then removes wakefulness in proportion to the hours slept, shortens the
		/// event spawn timer and recomputes the wake-up stats. The blend back ends in
		/// OnBlendFinished with the Sleep state, which calls OnWakeUp.
		/// </summary>
		private IEnumerator WakeUpCoroutine()
        {
			GameControllerSecond.unistorm.TimeFlow = UniStorm.UniStormSystem.EnableFeature.Enabled;
			player.GetComponent<CameraTypeToggler>().CameraRefreshAfterSleep();
			GameControllerSecond.CutscenesDirectors.skipCutscene.Deinit();
			SetPlayerVisibility(true);
			underSleep = false;
			CameraBlend.instance.ResetBlend(true);
			if (BuildingRoomSelector.Instance.ActualRoomController.GetActualRoom())
			{
				BuildingRoomSelector.Instance.ActualRoomController.GetActualRoom().changeOnSleep(false);
			}
			CameraBlend.instance.Init(false,this);
			Utils.PlayerActivator.instance.ActivatePlayer();
			Utils.SimpleCutscene.instance.StopCutscene();
			if(CTT.cameraType == CameraTypeToggler.CameraType.TPP)
			{
				CTT.ChangeCameraForce();
			}
			if (sleepMode == SleepingMode.BED || sleepMode == SleepingMode.ROVER_BED)
			{
				PlayerAnimatorController.Instance.SetLie(false);
				yield return new WaitForSeconds(ANIMATION_TILL_END_WAIT_TIME);
				GameController.LocalPlayer.Lie.TryStop();
				PlayerAnimatorController.Instance.LoadCamera();
				GameControllerSecond.RewiredInput.setPlayerMovementInput();
				if (currentBed != null)
				{
					currentBed.SetInteractable(true);
				}
			}
			else
			{
				PlayerAnimatorController.Instance.ForceSit();
				yield return new WaitForSeconds(1.525f);
				GameController.LocalPlayer.Sit.TryStop();
				GameController.LocalPlayer.SitIdle.TryStop();
				PlayerAnimatorController.Instance.LoadCamera();
				GameControllerSecond.RewiredInput.setPlayerMovementInput();
			}
			
			// Seven hours of sleep clear all wakefulness. Shorter sleeps subtract from a 16-hour
			// scale. Example: 72 units (12 h) gives a ratio of 0.75. Four hours of sleep gives t =
			// 0.571, which leaves (0.75 - 0.571) x 96 = 17 units.
			float t = (sleepCounter / 7f);
			if (t >= 1f)
			{
				hoursAwake = 0;
			}
			else {
				var awakeRatio = (float)(hoursAwake / 6) / 16f;
				if (awakeRatio > 1)
				{
					awakeRatio = 1f;
				}
				if (t > awakeRatio){
					hoursAwake = 0;
				}else{
					hoursAwake = (int)((awakeRatio - t) * 16f * 6f);
				}
			}
			// Scales the slept minutes by 100 / 70, so 420 minutes of sleep shortens the spawn
			// timer by 600.
			GameControllerSecond.Instance.EventSpawnerManager.DecreaseTime((GameControllerSecond.TimerPanel.SleptMinutes * 100) / 70);

			ManageSleepMode();
			// Forcefulness is recomputed before stamina, which depends on it. underSleep is
			// already false here, so this call also adds one unit of wakefulness.
			ManageForcefulness();
			ManageStaminaLevelOnWake();
			ManageHealthLevelOnWake();
        }

        /// <summary>
        /// Final step of a sleep. It runs the bed or chair wake-up handler, re-enables interaction,
        /// reports the hours slept, sets resistance back to 0.3 and completes the nap quest if it
        /// is still open. It then either autosaves and restores save/load afterwards, or, for an
        /// animation-only sleep, restores save/load at once and clears the flag.
        /// </summary>
        public void OnWakeUp()
		{
			OnWakeUpAction?.Invoke();
            GameController.Instance.sleepLimit = false;
			NotificationController.Instance.ChangeWarningIconState(WarningIconType.Tired, false, false);
			GameControllerSecond.Instance.CanInteract = true;
			GameEvents.Instance.CallOnSleepCompleted(sleepCounter);
			sleepState = SleepState.Awake;
			playerVitals.m_Resistance= 0.3f;
            if (QuestController.Instance && !QuestController.Instance.CheckIsEnd("5 Take a nap"))
                QuestController.Instance.QuestEnd("5 Take a nap");
            if (!onlyAnimation)
            {
				DataManager.Instance.StartCoroutine(DataManager.Instance.SaveFileManager.AutoSave(AUTO_SAVE_WAIT_TIME, DataManager.Instance.RestoreLastStateOfCanSaveLoad));
			}
			else
			{
				DataManager.Instance.RestoreLastStateOfCanSaveLoad();
				onlyAnimation = false;
			}
		}

		/// <summary>
		/// The argument goes straight to SetActive, so false hides the listed objects and true
		/// shows them.
		/// </summary>
		public void SetPlayerVisibility(bool hide)
		{
			foreach (GameObject player in playerElementsToHide)
				player.SetActive(hide);
		}

		/// <summary>
		/// With inverse set, this returns val / max x importance; without it, it returns (max -
		/// val) / max x importance. Example: val 30 and max 100 give 0.3 or 0.7 times the weight.
		/// </summary>
		private float Normalize(float val, float max, float importance, bool inverse)
		{
			if (inverse)
				return (1f - (max - val) / max) * importance;
			return (max - val) / max * importance;
		}

		/// <summary>
		/// Feeds the window shader a global 0 to 1 day value, refreshed each minute and on forced
		/// ten-minute updates.
		/// </summary>
		private void ManageWindowShaderState()
		{
			Shader.SetGlobalFloat("NightDay", NormalizeHour());
		}

		#region NEW WEATHER
		private float daySpan => nightStartHour - dayStartHour;

		/// <summary>
		/// Outside the day hours this returns 0. In the first half of the day it ramps from 0 to 1.
		/// After midday it returns Lerp(1, 0) over the fraction of the whole day span that has
		/// passed. Example with 7 and 19: 10:00 gives 0.5 and 16:00 gives (960 - 420) / 720 = 0.75,
		/// so 0.25. At 19:00 it gives 0.
		/// </summary>
		private float NormalizeHour()
		{
            float inter = 0;
            if (currentTimeInMinutes <= halfDayHour && currentTimeInMinutes >= (dayStartHour * 60))
            {
                inter = Mathf.Lerp(0f, 1f, (float)(currentTimeInMinutes - dayStartHour*60) / (halfDayHour - dayStartHour * 60));
            }
            else if (currentTimeInMinutes > halfDayHour && currentTimeInMinutes <= (nightStartHour * 60))
            {
                inter = Mathf.Lerp(1f, 0f, (float)(currentTimeInMinutes - dayStartHour * 60) / (nightStartHour * 60 - dayStartHour * 60));
            }
			return inter;
        }


		private float halfDayHour => (daySpan / 2f + dayStartHour) * 60f;

		private float currentTimeInMinutes => weatherSetting.Hour * 60 + weatherSetting.Minute;
		#endregion

		/// <summary>
		/// Waits, then warns only if the player is unprotected (no heavy suit, or no suit energy)
		/// and outside any shelter. The large message is skipped while the info panel image is
		/// showing, and the voice clip is throttled. The coroutine then restarts itself as long as
		/// the state is still Low.
		/// </summary>
		private IEnumerator SendWarnings()
		{
			yield return new WaitForSeconds(timeBetweenWarnings);
			if (!GameController.Instance.getHeavySuitWorn() || PlayerAndSuitParams.Instance.energy.Get() <= 0)
			{
				if (GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Outside && !GameControllerSecond.Instance.InsideAreaController.PlayerInArea())
				{
					if (!InfoPanelManager.Instance.m_Image.gameObject.activeSelf)
					{
						NotificationController.Instance.ShowMessage(Language.Get(KeyTranslation.FindShelter),
							Evlemex.OccupyMars.Utils.Keys.Values.NotificationValue.HIGH_PRIORITY, true, Color.red, InfoPanelManager.MType.Alert);
					}

					PlayLowTempAudioClip();
					NotificationController.Instance.PushConsoleMessage(Language.Get(KeyTranslation.FindShelterShort), Evlemex.OccupyMars.Utils.Keys.Values.NotificationValue.HIGH_PRIORITY, true,
						Color.red, 50, InfoPanelManager.MType.Alert);
				}
			}
			// The warning chain restarts itself while the state stays Low; a return to Normal
			// stops it. It runs on GameController, not on this object.
			if (currentTemperatureState == TemperatureState.Low)
			{
				sendWarningsCoroutine = GameController.Instance.StartCoroutine(SendWarnings());
			}
		}

		/// <summary>
		/// Blend callback. Awake means the blend into sleep has just finished, so the room's sleep
		/// view is set up and ProceedSleep runs. Sleep means the blend back has finished, so
		/// OnWakeUp runs.
		/// </summary>
		public void OnBlendFinished()
		{
			switch (sleepState)
			{
				case SleepState.Awake:
					{
						QualityController.Instance.SetEnviromentRenderState(true);
						if (BuildingRoomSelector.Instance.ActualRoomController.GetActualRoom())
						{
							BuildingRoomSelector.Instance.ActualRoomController.GetActualRoom().changeOnSleep(true);
						}
						ProceedSleep();
						break;
					}
				case SleepState.Sleep:
					{
						QualityController.Instance.SetEnviromentRenderStateWithPlayerInsideCondition(false);
						OnWakeUp();
						break;
					}
			}
		}
		/// <summary>
		/// Keeps the current values when no saved entry exists. Any load error is logged and
		/// swallowed.
		/// </summary>
		public void onLoad()
        {
			try
            {
				if (!ES2.Exists("GameData?tag=PlayerDayCycle"))
				{					
					return;
				}
				PlayerDayCycleES2_V13 fromES2 = ES2.Load<PlayerDayCycleES2_V13>("GameData?tag=PlayerDayCycle");

				Load_V13(fromES2);
			}
			catch (Exception ex)
			{
				Debug.LogError("Exception caught: " + ex.Message);
				Debug.LogError("Stack Trace: " + ex.StackTrace);
			}
        }

		/// <summary>
		/// Load chain: the factor first, then the dust mask, then wakefulness and forcefulness with
		/// a stamina clamp, and finally a health clamp to the current maximum.
		/// </summary>
		private void Load_V13(PlayerDayCycleES2_V13 fromES2)
        {
			sleepModeFactor = fromES2.sleepModeFactor;
			Load_V12(fromES2);
			ManageHealthLevel();
		}

		private void Load_V12(PlayerDayCycleES2_V13 fromES2)
        {
			if (fromES2.isDustMaskEnabled)
			{
				enableDustMask();
			}
			else
			{
				disableDustMask();
			}
            Load_VBefore11(fromES2);
        }

		private void Load_VBefore11(PlayerDayCycleES2_V13 fromES2)
        {
            hoursAwake = fromES2.hoursAwake;
            player.Forcefulness.Set(fromES2.forceFulness);
            ManageStaminaLevel();
        }
		
        /// <summary>
        /// hoursAwake is cast to int before saving, which drops any fraction.
        /// </summary>
        public void onSave()
        {
			try
            {
				ES2.Save<PlayerDayCycleES2_V13>(new PlayerDayCycleES2_V13((int)hoursAwake, player.Forcefulness.Get(), dustMask.gameObject.activeSelf, sleepModeFactor),
					"GameData?tag=PlayerDayCycle");
			}
			catch (Exception ex)
			{
				Debug.LogError("Exception caught: " + ex.Message);
				Debug.LogError("Stack Trace: " + ex.StackTrace);
			}
		}

		#region NEW ADDITIONAL
		/// <summary>
		/// Returns 8 once the player has been awake 12.8 hours, that is 76.8 units, and 0 before
		/// that.
		/// </summary>
		public int CalculateHoursToSleep()
        {
			if(hoursAwake / 6 < 12.8f)
            {
				return 0;
            }
			return 8;
		}
		#endregion

		#region NEW WEATHER METHODS
		/// <summary>
		/// Hours from the first hour to the second, wrapping around midnight. Example: 22 to 6
		/// gives 24 - 22 + 6 = 8, and 6 to 22 gives 16.
		/// </summary>
		private int TimeSpan(int hourOne, int hourTwo)
		{
			if (hourOne > hourTwo)
			{
				return 24 - hourOne + hourTwo;
			}
			return hourTwo - hourOne;
		}

		private float lastAudioPlayTime;

		/// <summary>
		/// Plays the voice clip only when more than audioFrequency seconds of Time.time have passed
		/// since the last play.
		/// </summary>
		public void PlayLowTempAudioClip()
        {
			if(Time.time - lastAudioPlayTime > audioFrequency)
            {
				SoundManager.Instance.PlayAIClipOrTakeToQueue
				(
					SoundManager.Instance.alertsSounds, 
					SoundManager.Instance.alertsClips[48]
				);
				lastAudioPlayTime = Time.time;
			}
        }
		
		#endregion
	}
}
