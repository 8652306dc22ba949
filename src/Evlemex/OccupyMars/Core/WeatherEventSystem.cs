/*
 * Scene-wide singleton that runs one weather event at a time and spawns single meteors. Awake maps
 * each WeatherType to its settings asset and builds the events controller, sound player, invoker
 * and notification sender; OnEnable wires these up and subscribes to save, load and game-clock
 * events. An event starts from the invoker, from the cheat console, or from save data once loading
 * has finished. Each CheckEvents tick lowers eventTime by one, and StopWeather at zero tears the
 * event down through ResetWeather. SetEvent changes the shared currentType and broadcasts it.
 */
using System;
using System.Collections;
using System.Linq;
using Evlemex.DevConsole;
using Evlemex.OccupyMars.Core.Notification;
using Evlemex.OccupyMars.GameSettings;
using static Evlemex.OccupyMars.GameSettings.QualityController;
using Evlemex.OccupyMars.UI.Notification;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Evlemex.OccupyMars.Core
{
    [Cheatable]
    public class WeatherEventSystem : MonoSingleton<WeatherEventSystem>
    {
        [Header("Music Settings")] [SerializeField]
        private AudioSource audioSource;

        [Header("Weather Settings"), SerializeField]
        private System.Collections.Generic.List<WeatherSettings> weatherSettings;

        [SerializeField] private WeatherEventProbabilitySettings weatherEventPercentage;

        /// <summary>
        /// Prefab for a single meteor; it needs a Meteor component, and MeteorSaved also needs a
        /// Rigidbody on it.
        /// </summary>
        [SerializeField] private GameObject meteoriteSinglePrefab;

        [Header("Spawn point")] [SerializeField]
        private MeteorShower spawnPoint;

        /// <summary>
        /// Any value set in the inspector is replaced in Awake by a new invoker built from the
        /// settings map.
        /// </summary>
        [SerializeField] private WeatherEventInvoker weatherEventInvoker;

        [field: SerializeField] public SpecialEventController SpecialEventController { get; private set; }
        public event Action<WeatherType> OnWeatherEventStarted;
        public WeatherType CurrentEvent => currentType;
        public MeteoriteOperator MeteoriteOperator => (weatherEventsController as WeatherEventsController)?.MeteoriteOperator;
        public AudioSource AudioSource => audioSource;
        public WeatherEventInvoker WeatherEventInvoker => weatherEventInvoker;

        private Transform player;
        private WeatherType currentType = WeatherType.NONE;
        private WeatherType loadedType = WeatherType.NONE;

        /// <summary>
        /// Remaining event length in CheckEvents ticks: each tick while the player is awake
        /// subtracts one, and the event stops at zero or below.
        /// </summary>
        private int eventTime;
        /// <summary>
        /// A looping event skips the countdown, so it runs until StopWeather or
        /// StopWeatherInDestroyedBase is called.
        /// </summary>
        private bool isLoop;

        private IWeatherEventsController weatherEventsController;
        private IWeatherSoundPlayer weatherSoundPlayer;
        private INotificationSender notificationSender;

        private System.Collections.Generic.Dictionary<WeatherType, WeatherSettings> weatherSettingsMap;

        /// <summary>
        /// The list must hold at least one asset of each of the six types, because First throws
        /// InvalidOperationException otherwise; only the first asset of each type is used. NONE
        /// gets no entry, so every weatherSettingsMap[type] lookup needs a real weather type.
        /// </summary>
        private void Awake()
        {
            weatherSettingsMap = new System.Collections.Generic.Dictionary<WeatherType, WeatherSettings>
            {
                { WeatherType.TORNADO, weatherSettings.OfType<TornadoSettings>().First() },
                { WeatherType.METEOR_STORM, weatherSettings.OfType<MeteorSettings>().First() },
                { WeatherType.SAND_STORM, weatherSettings.OfType<SandstormSettings>().First() },
                { WeatherType.DUST_DEVIL, weatherSettings.OfType<DustDevilSettings>().First() },
                { WeatherType.THUNDER_STORM, weatherSettings.OfType<ThunderSettings>().First() },
                {WeatherType.SOLAR_STORM, weatherSettings.OfType<SolarStormSettings>().First()}
            };

            weatherEventsController = new WeatherEventsController(
                weatherSettingsMap[WeatherType.METEOR_STORM] as MeteorSettings,
                weatherSettingsMap[WeatherType.SAND_STORM] as SandstormSettings,
                weatherSettingsMap[WeatherType.TORNADO] as TornadoSettings,
                weatherSettingsMap[WeatherType.DUST_DEVIL] as DustDevilSettings,
                weatherSettingsMap[WeatherType.SOLAR_STORM] as SolarStormSettings,
                weatherSettingsMap[WeatherType.THUNDER_STORM] as ThunderSettings,
                spawnPoint, this);

            weatherSoundPlayer = new WeatherSoundPlayer();
            weatherEventInvoker = new WeatherEventInvoker(weatherSettingsMap, weatherEventPercentage);
            notificationSender = new WeatherSystemNotificationSender();
        }

        private void Start()
        {
            // SimpleMeteor reads player, so it needs Start to have run first.
            player = GameController.LocalPlayer.transform;
        }

        private void OnEnable()
        {
            // Relies on Awake having built the controller and the invoker; Unity calls Awake
            // before the first OnEnable.
            weatherEventsController.Initialize();

            DataManager.OnSaveData += Save;
            DataManager.OnLoadData += Load;
            // Load only stores the saved values; the saved event is started later, when
            // OnLoadFinish fires.
            DataManager.OnLoadFinish += FindLoadedWeatherEvent;

            MainTimeControler.before10MinuteUpdateEvent += CheckEvents;
            MainTimeControler.forceBefore10MinuteEvent += CheckEvents;
            MainTimeControler.HourUpdateEvent += UpdateHour;
            MainTimeControler.forceHourEvent += UpdateHour;

            weatherEventInvoker.Initialize();
            SpecialEventController.Initialize(this, weatherEventsController);
            weatherEventInvoker.OnWeatherEventStarted += StartWeather;
        }

        private void OnDisable()
        {
            DataManager.OnSaveData -= Save;
            DataManager.OnLoadData -= Load;
            DataManager.OnLoadFinish -= FindLoadedWeatherEvent;

            MainTimeControler.before10MinuteUpdateEvent -= CheckEvents;
            MainTimeControler.forceBefore10MinuteEvent -= CheckEvents;
            MainTimeControler.HourUpdateEvent -= UpdateHour;
            MainTimeControler.forceHourEvent -= UpdateHour;

            weatherEventInvoker.Dispose();
            weatherEventInvoker.OnWeatherEventStarted -= StartWeather;
        }

        private void Update()
        {
            SpecialEventController.Update();
        }

        public void IncreaseTime(int timeLeftToEventEnd)
        {
            eventTime += timeLeftToEventEnd;
        }

        public void SetTime(int time)
        {
            eventTime = time;
        }

        public void SetEvent(WeatherType weatherType)
        {
            // Every type change is broadcast, including the switch back to NONE in ResetWeather
            // and the temporary switches in the meteor helpers.
            currentType = weatherType;
            OnWeatherEventStarted?.Invoke(weatherType);
        }

        private void Save()
        {
            try
            {
                // Four ints are written under the key that Load reads: index 0 is 0, then
                // eventTime, isLoop as 1 or 0, and the enum number of currentType. A looping
                // tornado with 5 ticks left saves {0, 5, 1, (int)TORNADO}. Errors are logged and
                // not rethrown.
                int[] data =
                {
                    0,eventTime, isLoop ? 1 : 0, (int)currentType
                };
                ES2.Save(data, "EnviroData?tag=WeatherEvent");
            }
            catch (Exception exception)
            {
                Debug.LogError("Exception caught: " + exception.Message);
                Debug.LogError("Stack Trace: " + exception.StackTrace);
            }
        }

        private void Load()
        {
            try
            {
                // Data needs at least four ints, and anything shorter is ignored. eventTime and
                // isLoop are taken only when one of the two saved values is non-zero, while
                // loadedType always comes from index 3, so {0, 0, 0, type} keeps the current
                // eventTime.
                if (ES2.Exists("EnviroData?tag=WeatherEvent"))
                {
                    int[] data = ES2.LoadArray<int>("EnviroData?tag=WeatherEvent");
                    if (data.Length > 3)
                    {
                        if (data[1] != 0 || data[2] != 0)
                        {
                            eventTime = data[1];
                            isLoop = data[2] == 1;
                        }

                        loadedType = (WeatherType)data[3];
                    }
                }
            }
            catch (Exception exception)
            {
                Debug.LogError("Exception caught: " + exception.Message);
                Debug.LogError("Stack Trace: " + exception.StackTrace);
            }
        }

        [Cheat("Starts weather event", "Weather", new[]
        {
            "what kind of weather event will start? Avaliable values: WeatherType.METEOR_STORM, THUNDER_STORM, SOLAR_STORM, SAND_STORM, TORNADO, DUST_DEVIL",
            "for how long the event will last",
            "bool isLoop - will event be looped?"
        })]
        public void StartWeather(WeatherType type, int time, bool isLoop = false)
        {
            // Starts a new event: it blocks sleep, sets and broadcasts the type, stores the
            // duration in ticks and the loop flag, then starts the effects, the alert sound, the
            // music and an alert message. type must be one of the six map keys, because NONE has
            // no settings and the lookups throw KeyNotFoundException.
            MonoSingleton<PlayerDayCycle>.Instance.CanSleep = false;

            SetEvent(type);
            eventTime = time;
            this.isLoop = isLoop;

            weatherEventsController.StartWeather(type);
            weatherSoundPlayer.PlayMusicAndSoundEffects(weatherSettingsMap[type].AlertClipIndex, 
                weatherSettingsMap[type].Time);
            weatherSoundPlayer.PlayPriorityMusic(weatherSettingsMap[type].MusicPlayer);

            notificationSender.SendNotification(weatherSettingsMap[type].WarningIconType,Evlemex.OccupyMars.Utils.Keys.Values.NotificationValue.MEDOUM_PRIORITY,
                InfoPanelManager.MType.Warning, weatherSettingsMap[type].AlertText);
        }

        private void StartWeather(WeatherEventInvoker.WeatherInvokeData weatherInvokeData)
        {
            StartWeather(weatherInvokeData.WeatherType, weatherInvokeData.Duration, weatherInvokeData.IsLooped);
        }

        public void StartSavedWeather(WeatherType type, int time, bool isLoop)
        {
            // A saved event with two or fewer ticks left is dropped instead of resumed, and
            // currentType stays unchanged.
            if (time <= 2)
            {
                return;
            }

            MonoSingleton<PlayerDayCycle>.Instance.CanSleep = false;

            SetEvent(type);
            eventTime = time;
            this.isLoop = isLoop;

            weatherEventsController.StartSavedWeather(type);
            weatherSoundPlayer.PlayPriorityMusic(weatherSettingsMap[type].MusicPlayer);

            // A null message turns the warning icon on without repeating the alert text.
            notificationSender.SendNotification(weatherSettingsMap[type].WarningIconType,Evlemex.OccupyMars.Utils.Keys.Values.NotificationValue.MEDOUM_PRIORITY, InfoPanelManager.MType.Warning, null);
        }


        [Cheat("Stop Weather event", "Weather"), ContextMenu("Stop Weather")]
        public void StopWeather()
        {
            MonoSingleton<PlayerDayCycle>.Instance.CanSleep = true;
           
            if (currentType == WeatherType.NONE) return;

            // Failures here are logged, so ResetWeather below still runs and the state returns to
            // NONE.
            try
            {
                SpecialEventController.FailEvent();
                MonoSingleton<GameControllerSecond>.Instance.EventSpawnerManager.IncreaseSandstormSpawnEventTime();
            }
            catch (Exception e)
            {
                Debug.LogError("Weather stop failed" + e);
                Debug.LogError(e.StackTrace);
            }

            ResetWeather();
        }

        public void StopWeatherInDestroyedBase()
        {
            // Same stop as StopWeather, but it does not fail the special event and does not touch
            // the spawner.
            MonoSingleton<PlayerDayCycle>.Instance.CanSleep = true;
            if (currentType == WeatherType.NONE) return;

            ResetWeather();
        }

        public void QualityChange(WeatherQualityLevel qualityLevel)
        {
            Debug.Log($"[Weather] Quality changed at weather {currentType} to {qualityLevel}");
            weatherEventsController.CurrentWeather?.SetQuality(qualityLevel);
        }

        private void FindLoadedWeatherEvent()
        {
            try
            {
                // Resumes the type that Load found, with the saved eventTime and isLoop, through
                // StartSavedWeather, which drops it at 2 ticks or fewer.
                if (loadedType != WeatherType.NONE)
                {
                    StartSavedWeather(loadedType, eventTime, isLoop);
                }
            }
            catch (Exception exception)
            {
                Debug.LogError("Exception caught: " + exception.Message);
                Debug.LogError("Stack Trace: " + exception.StackTrace);
            }
        }

        private void UpdateHour()
        {
            weatherEventInvoker.UpdateHour(currentType);
        }

        private void ResetWeather()
        {
            // These lookups use currentType as the map key, so they must run before SetEvent
            // switches it to NONE, which has no entry.
            notificationSender.StopNotification(weatherSettingsMap[currentType].WarningIconType);
            weatherSoundPlayer.StopPlayingMusicAndSoundEffects(weatherSettingsMap[currentType].MusicPlayer);
            weatherEventsController.StopWeather(currentType);
            SetEvent(WeatherType.NONE);

            isLoop = false;
            eventTime = 0;
        }

        private void CheckEvents()
        {
            // With no event or a looping one there is no countdown, and the special event
            // controller is given 0 as the time.
            if (currentType == WeatherType.NONE || isLoop)
            {
                SpecialEventController.UpdateCurrentTime(0);

                return;
            }

            try
            {
                if (!MonoSingleton<PlayerDayCycle>.Instance.underSleep)
                {
                    eventTime -= 1;
                }

                SpecialEventController.UpdateCurrentTime(eventTime);

                // An event started with time 3, with the player awake, counts 2, 1, 0 and stops on
                // the third tick.
                if (eventTime <= 0)
                {
                    StopWeather();
                }
            }
            catch (Exception exception)
            {
                Debug.LogError("Exception caught: " + exception.Message);
                Debug.LogError("Stack Trace: " + exception.StackTrace);
            }
        }

        public void SimpleMeteor()
        {
            // Sets the type only for the spawn and then restores the previous type, firing
            // OnWeatherEventStarted twice.
            var previousType = currentType;
            SetEvent(WeatherType.METEOR_STORM);
            // The spawn point is moved to y 950 at the player's x and z before RandomPosition is
            // asked for a spot.
            spawnPoint.gameObject.transform.position =
                new Vector3(player.position.x, 950, player.position.z);
            Instantiate(meteoriteSinglePrefab, spawnPoint.RandomPosition(), Quaternion.identity)
                .GetComponent<Meteor>().StartMeteor(this);
            SetEvent(previousType);
        }

        [Cheat("targets meteor at player position", "Weather")]
        public void TargetMeteor()
        {
            var target = GameController.LocalPlayer.transform.position;

            var previousType = currentType;
            SetEvent(WeatherType.METEOR_STORM);
            // sqrt(2h/g) is the free-fall time from height 700 down to the target, and times 40 it
            // gives the horizontal start distance. With target.y 0 and g 9.81, sqrt(1400 / 9.81) ≈
            // 11.95, so the meteor starts about 478 units away in a random direction. The target
            // must lie below 700, or Sqrt gets a negative value and returns NaN.
            var distance = 40 * Mathf.Sqrt(2 * (700 - target.y) / Physics.gravity.magnitude);
            var circleDistace = Random.insideUnitCircle.normalized * distance;

            Instantiate(meteoriteSinglePrefab,
                new Vector3(target.x - circleDistace.x, 700,
                    target.z - circleDistace.y), Quaternion.identity).GetComponent<Meteor>()
                .StartMeteorTarget(this, target);

            SetEvent(previousType);
        }

        public Meteor EventMeteor(Vector3 target, Vector3? meteoritePosition = null)
        {
            // Same start geometry as TargetMeteor, but an explicit meteoritePosition overrides it,
            // currentType is left unchanged and the meteor is returned to the caller.
            var distance = 40 * Mathf.Sqrt(2 * (700 - target.y) / Physics.gravity.magnitude);
            var circleDistance = Random.insideUnitCircle.normalized * distance;

            Meteor meteor = Instantiate(meteoriteSinglePrefab, meteoritePosition 
                    ?? new Vector3(target.x - circleDistance.x, 700,
                target.z - circleDistance.y), Quaternion.identity).GetComponent<Meteor>();
            
            meteor.StartMeteorTarget(this, target);

            return meteor;
        }

        public Meteor MeteorSaved(Vector3 meteoritePosition, Vector3 velocity)
        {
            // Recreates a meteor at a stored position and sets its Rigidbody velocity directly,
            // without calling StartMeteorTarget.
            Meteor meteor = Instantiate(meteoriteSinglePrefab, meteoritePosition, Quaternion.identity)
                .GetComponent<Meteor>();

            meteor.GetComponent<Rigidbody>().velocity = velocity;

            return meteor;
        }

        [Cheat("targets X meteors at player position with Y delay", "Weather", new[]
        {
            "how many meteors will spawn",
            "delay between meteor spawn in seconds game time"
        })]
        void TargetMeteors(int count, float delay)
        {
            // Spawns count targeted meteors one at a time and waits delay seconds of scaled time
            // after each; a count of 0 or less spawns none.
            StartCoroutine(TargetMeteorsRoutine(count, delay));
        }

        IEnumerator TargetMeteorsRoutine(int count, float delay)
        {
            var wait = new WaitForSeconds(delay);
            for (int i = 0; i < count; i++)
            {
                TargetMeteor();
                yield return wait;
            }
        }
    }
}
