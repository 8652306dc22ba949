/*
 * Schedules freeplay weather events on an hourly countdown that UpdateHour advances. From six
 * hours before the deadline, an event type is picked from the probability settings, warnings go
 * out at six, three and one hours, and WindManager is told about the approach each hour. When the
 * countdown ends, the event is announced through OnWeatherEventStarted with a random duration and
 * a new countdown starts. The countdown and chosen type are saved and loaded through DataManager's
 * events, which Initialize subscribes to and Dispose unsubscribes from.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Evlemex.DevConsole;
using Evlemex.OccupyMars.Core.Notification;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.Core
{
    [Serializable]
    public class WeatherEventInvoker : IWeatherEventInvoker
    {
        public struct WeatherInvokeData
        {
            public WeatherType WeatherType;
            public int Duration;
            public bool IsLooped;
        }

        public int TillNextEvent => timeTillNextEvent - currentTime;
        public WeatherType ChosenEvent => chosenEvent;
        public event Action<WeatherInvokeData> OnWeatherEventStarted;

        [Header("Time")]
        [SerializeField]
        int currentTime;
        [SerializeField]
        int timeTillNextEvent;

        [Header("Time To Next Event")]
        [SerializeField]
        int minTime = 60;
        /// <summary>
        /// Working bounds for the countdown, set by Initialize; minTime and maxTime remain the
        /// configured base values.
        /// </summary>
        int currentMinTime;
        [SerializeField]
        int maxTime = 80;
        int currentMaxTime;

        WeatherType chosenEvent = WeatherType.NONE;

        readonly WeatherEventProbabilitySettings weatherEventProbabilitySettings;
        readonly IWeatherSoundPlayer weatherSoundPlayer;
        readonly INotificationSender notificationSender;
        readonly Dictionary<WeatherType, WeatherSettings> weatherSettingsMap;

        public WeatherEventInvoker(Dictionary<WeatherType, WeatherSettings> weatherSettingsMap,
            WeatherEventProbabilitySettings weatherEventProbabilitySettings)
        {
            this.weatherSettingsMap = weatherSettingsMap;
            this.weatherEventProbabilitySettings = weatherEventProbabilitySettings;

            weatherSoundPlayer = new WeatherEventSoundPlayer();
            notificationSender = new WeatherEventNotificationSender();
        }

        public void Initialize()
        {
            if (DataManager.Instance.GetMode() == GameMode.Campaign)
            {
                currentMinTime = minTime;
                currentMaxTime = maxTime;
            }
            else
            {
                // Freeplay multiplies the bounds by INTENSIFICATION_WEATHER + 1; at level 1 the 60
                // and 80 defaults become 120 and 160.
                currentMinTime = minTime * (Freeplay.Data.FreeplayStartConditions.INTENSIFICATION_WEATHER + 1);
                currentMaxTime = maxTime * (Freeplay.Data.FreeplayStartConditions.INTENSIFICATION_WEATHER + 1);
            }

            // The first countdown uses the base bounds, not the scaled ones; Random.Range with
            // ints excludes the maximum, so the defaults give 60 to 79 hours.
            timeTillNextEvent = UnityEngine.Random.Range(minTime, maxTime);

            // Calling Initialize again without Dispose adds each handler a second time.
            DataManager.OnLoadData += Load;
            DataManager.OnSaveData += Save;
            DataManager.OnLoadFinish += SetChosenWeather;
        }

        public void Dispose()
        {
            DataManager.OnLoadData -= Load;
            DataManager.OnSaveData -= Save;
            DataManager.OnLoadFinish -= SetChosenWeather;
        }

        /// <summary>
        /// Updates the weather event and triggers the event if conditions are met.
        /// </summary>
        /// <param name="currentType">The current weather type.</param>
        public void UpdateHour(WeatherType currentType)
        {
            // Weather events are not scheduled in campaign mode.
            if (DataManager.Instance.GetMode() == GameMode.Campaign)
            {
                return;
            }

            currentTime++;

            // Reaching the deadline fires the chosen event and clears it, so the next countdown
            // picks a fresh type within its own last six hours.
            if (currentTime >= timeTillNextEvent)
            {
                InvokeEvent(chosenEvent);
                chosenEvent = WeatherType.NONE;
            }
            else
            {
                RefreshEvent(TillNextEvent);
            }
        }

        /// <summary>
        /// Sets a new weather event with the specified parameters.
        /// </summary>
        /// <param name="weatherType">The new weather type to be set.</param>
        /// <param name="startTime">The starting time of the event.</param>
        /// <param name="timeForNextEvent">The time for the next event.</param>
        public void SetNewEvent(WeatherType weatherType, int startTime, int timeForNextEvent)
        {
            // A type set here is kept, because RefreshEvent only picks a type while chosenEvent is
            // NONE; with more than six hours left, nothing else happens yet.
            chosenEvent = weatherType;
            currentTime = startTime;
            timeTillNextEvent = timeForNextEvent;
            RefreshEvent(TillNextEvent);
        }

        public void ResetCurrentTime()
        {
            currentTime = 0;
        }

        private void RefreshEvent(int hoursLeft)
        {
            // Example: with timeTillNextEvent at 70, six hours remain at currentTime 64, where the
            // type is picked and warned about; 67 and 69 warn again at three hours and one hour,
            // and 70 invokes the event.
            if (hoursLeft > 6)
            {
                return;
            }

            if (chosenEvent == WeatherType.NONE)
            {
                chosenEvent = weatherEventProbabilitySettings.GetCalculatedWeather();
            }
            switch (hoursLeft)
            {
                case 6:
                case 3:
                case 1:
                    SendEventWarningNotification(chosenEvent, hoursLeft);
                    break;
            }

            // The wind manager is updated on every hour from six down to one, not only on the
            // warning hours.
            WindManager.Instance.IncomingWeatherUpdate(chosenEvent, hoursLeft);
        }

        public void SendEventWarningNotification(WeatherType weatherType, int hoursLeft)
        {
            // weatherSettingsMap must hold an entry for the type, since the Dictionary indexer
            // throws for a missing key.
            notificationSender.SendNotification(
                weatherSettingsMap[weatherType].WarningIconType, 
                Values.NotificationValue.MEDOUM_PRIORITY, 
                InfoPanelManager.MType.Warning, 
                weatherSettingsMap[weatherType].WarningText(hoursLeft));
            weatherSoundPlayer.PlayMusicAndSoundEffects(weatherSettingsMap[weatherType].WarningClipIndex, 0);
        }

        void InvokeEvent(WeatherType weatherType)
        {
            currentTime = 0;
            // Later countdowns use the scaled bounds from Initialize; the event duration is drawn
            // the same way, with its maximum excluded.
            timeTillNextEvent = UnityEngine.Random.Range(currentMinTime, currentMaxTime);
            int duration = UnityEngine.Random.Range(weatherSettingsMap[weatherType].MinTimeToPlayEvent,
                weatherSettingsMap[weatherType].MaxTimeToPlayEvent);

            OnWeatherEventStarted?.Invoke(new WeatherInvokeData
            {
                WeatherType = weatherType,
                Duration = duration,
                IsLooped = false,
            });
        }

        void Save()
        {
            try
            {
                // The three values are stored in this order and Load reads them back by index, so
                // both must change together.
                ES2.Save(new int[]
                    {currentTime, timeTillNextEvent, (int) chosenEvent}, "EnviroData?tag=weatherTypeData");
            }
            catch (Exception e)
            {
                Debug.LogError("Exception caught: " + e.Message);
                Debug.LogError("Stack Trace: " + e.StackTrace);
            }
        }

        void Load()
        {
            try
            {
                // Without saved data the values set by Initialize stay; errors are logged and not
                // rethrown, and fields assigned before a failure keep their new values.
                if (ES2.Exists("EnviroData?tag=weatherTypeData"))
                {
                    int[] savedTimesWeather = ES2.LoadArray<int>("EnviroData?tag=weatherTypeData");
                    currentTime = savedTimesWeather[0];
                    timeTillNextEvent = savedTimesWeather[1];
                    chosenEvent = (WeatherType) savedTimesWeather[2];
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Exception caught: " + e.Message);
                Debug.LogError("Stack Trace: " + e.StackTrace);
            }
        }

        void SetChosenWeather()
        {
            try
            {
                // Runs after loading finishes: when a saved event was already chosen, the warning
                // icon is shown again without text and WindManager is given the remaining hours.
                if (chosenEvent == WeatherType.NONE)
                {
                    return;
                }
                notificationSender.SendNotification(
                    weatherSettingsMap[chosenEvent].WarningIconType,
                    Values.NotificationValue.MEDOUM_PRIORITY,
                    InfoPanelManager.MType.Warning, null);
                WindManager.Instance.CheckIfFirstLoad(chosenEvent, timeTillNextEvent - currentTime);
            }
            catch (Exception e)
            {
                Debug.LogError("Exception caught: " + e.Message);
                Debug.LogError("Stack Trace: " + e.StackTrace);
            }
        }
    }
}
