/*
 * Drives one special event per weather episode, from offer to completion or failure. Initialize
 * registers an event object per weather type, with only SAND_STORM present. OnWeatherStarted picks
 * the matching event and storm, and AskForWeatherEvent puts an offer in the quest log; accepting
 * it swaps the offer for a timed mission, starts the helmet countdown and spawns the event's
 * object. Update then polls each frame: an unaccepted offer fails when the weather is nearly over,
 * and an accepted one fails when the shared ReferencedTime that SpecialEventTimer counts down
 * reaches zero. Completion and failure both end in ResetEvent, which clears the per-event state.
 */
using System;
using System.Collections.Generic;
using Evlemex.DevConsole;
using Evlemex.OccupyMars.QuestEventSystem.Sandstorm;
using Evlemex.OccupyMars.UI.Notification;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.Core
{
    [Serializable]
    public class SpecialEventController
    {
        /// <summary>
        /// Value handed to WeatherEventSystem.SetTime after every reset.
        /// </summary>
        private const int TIME_TO_SET_AFTER_EVENT_RESET = 2;
        /// <summary>
        /// An offer that is still unaccepted fails once CurrentWeatherTimeDuration is this value or
        /// lower, for example at 3 remaining.
        /// </summary>
        private const int MIN_TIME_TILL_WEATHER_END = 3;
        private const int TIME_TO_COVER_100_METERS = 25;

        [field: Header("Event Settings")]
        [field: SerializeField] public SandstormSpecialEventSettings SandstormSpecialEventSettings { get; private set; }

        public Dictionary<WeatherType, IWeatherSpecialEvent> WeatherEvents { get; private set; }
        public IWeatherSpecialEvent WeatherSpecialEvent { get; private set; }
        public bool IsAccepted { get; private set; } = false;
        /// <summary>
        /// Publicly settable; set by AskForWeatherEvent and LoadAcceptedEvent and cleared in
        /// ResetEvent.
        /// </summary>
        public bool WasAsked { get; set; } = false;
        public bool WasCompleted { get; private set; } = false;
        
        public Transform ParentSpawn { get; private set; }
        public int CurrentWeatherTimeDuration { get; private set; }
        public int StartWeatherTimeDuration { get; private set; }
        public float TimeLeftToEventEnd { get; private set; }
        public bool EventEnded { get; private set; } = false;
        /// <summary>
        /// Holds the ID returned by the event's AcceptEvent, or the boxID given to
        /// LoadAcceptedEvent.
        /// </summary>
        public int ID { get; private set; } = 0;
        
        private SpecialAcceptEventMission specialAcceptEventMission;
        private SpecialEventMission specialEventMission;
        private SandstormObjectNotMono sandStormObject;

        public void Initialize(MonoBehaviour coroutineRunner, IWeatherEventsController weatherEventsController)
        {
            WeatherEvents = new Dictionary<WeatherType, IWeatherSpecialEvent> 
            {
                { 
                    WeatherType.SAND_STORM, 
                    new SandstormSpecialEvent(
                        weatherEventsController,
                        coroutineRunner,
                        SandstormSpecialEventSettings)
                },
            };
        }

        public void Update()
        {
            // Nothing is polled while save data is loading or when no event is active for the
            // current weather.
            if (DataManager.isLoadData)
                return;
            
            if(WeatherSpecialEvent == null)
                return;
            
            UpdatePendingEventRequest();
            UpdateAcceptedEvent();
        }

        private void UpdatePendingEventRequest()
        {
            if (IsAccepted)
                return;

            if (CurrentWeatherTimeDuration <= MIN_TIME_TILL_WEATHER_END)
            {
                FailEvent();
            }
        }

        private void UpdateAcceptedEvent()
        {
            if (!IsAccepted)
                return;
            
            if(EventEnded)
                return;

            // Reads the shared ReferencedTime that SpecialEventTimer decrements, so reaching zero
            // here follows the on-screen countdown.
            TimeLeftToEventEnd = specialEventMission.ReferencedTime.Time;
            
            if (TimeLeftToEventEnd <= 0)
            {
                FailEvent();
            }

            // FailEvent above clears sandStormObject through ResetEvent, so this flag is set only
            // while the event is still running.
            if(sandStormObject != null)
                sandStormObject.NeedUpdate = true;
        }

        public void UpdateCurrentTime(int eventTime)
        {
            // Ignored when no special event is active, so remaining time from other weather is not
            // kept.
            if(WeatherSpecialEvent == null)
                return;

            CurrentWeatherTimeDuration = eventTime;
        }
        
        public void AskForWeatherEvent()
        {
            // While loading, the notification is skipped, but the offer is still added to the
            // quest log.
            if(!DataManager.isLoadData)
                MonoSingleton<NotificationController>.Instance.ShowMessage(Language.Get(KeyTranslation.SandstormEventNotiffication), Values.NotificationValue.HIGH_PRIORITY, true, InfoPanelManager.MType.Info, false);
            
            IsAccepted = false;
            WasAsked = true;

            // AcceptEvent travels inside the offer struct as its accept callback.
            specialAcceptEventMission = new SpecialAcceptEventMission(Language.Get(KeyTranslation.SandstormEventName), AcceptEvent);
            GameControllerSecond.QuestLog.AddSpecialEventMission(specialAcceptEventMission);
        }

        public void OnWeatherStarted(WeatherType type, int eventTime, SandstormObjectNotMono sandstormObjectNotMono)
        {
            // Weather types without a registered event leave the controller's state untouched.
            if (WeatherEvents.TryGetValue(type, out IWeatherSpecialEvent weatherSpecialEvent))
            {
                StartWeatherTimeDuration = eventTime;
                CurrentWeatherTimeDuration = eventTime;
                WeatherSpecialEvent = weatherSpecialEvent;
                ParentSpawn = sandstormObjectNotMono.SandstormObject.transform;
                
                sandStormObject = sandstormObjectNotMono;
                                
                WasCompleted = false;
                EventEnded = false;
            }
        }

        private void AcceptEvent()
        {
            TimeLeftToEventEnd = CalculateTimeToTarget();
            // Example: a box 100 m away gives 35 s, and IncreaseTime receives (int)(35 / 10) = 3.
            MonoSingleton<WeatherEventSystem>.Instance.IncreaseTime((int)(TimeLeftToEventEnd / 10f));
            
            // Runs before the spawn, so the offer is already replaced and IsAccepted is true by
            // the time the box exists.
            InitializeAcceptedEvent();

            ID = WeatherSpecialEvent.AcceptEvent(ParentSpawn);
        }
        
        /// <summary>
        /// Load path: relies on OnWeatherStarted having set WeatherSpecialEvent and ParentSpawn,
        /// and uses the saved remaining time instead of a new distance estimate.
        /// </summary>
        public void LoadAcceptedEvent(float time, int boxID)
        {
            TimeLeftToEventEnd = time;
            WasAsked = true;
            
            InitializeAcceptedEvent();
            
            WeatherSpecialEvent.LoadAcceptEvent(ParentSpawn, boxID);
            ID = boxID;
        }

        private void InitializeAcceptedEvent()
        {
            // One ReferencedTime is shared by the mission and the helmet timer, so the timer's
            // ticks are what UpdateAcceptedEvent reads.
            var referencedTime = new ReferencedTime(TimeLeftToEventEnd);
            
            GameControllerSecond.QuestLog.RemoveSpecialEventMission(specialAcceptEventMission);
            specialEventMission = new SpecialEventMission(Language.Get(KeyTranslation.SandstormEventDesc), referencedTime);
            GameControllerSecond.helmetGUI.HelmetAllViews.SpecialEventTimer.StartCountdown(referencedTime);
            GameControllerSecond.QuestLog.AddSpecialEventMission(specialEventMission);
            GameControllerSecond.QuestLog.InitializeSpecialEventButtons();
            
            IsAccepted = true;
        }

        public void CompleteEvent()
        {
            WasCompleted = true;
            ResetEvent();
        }

        public void FailEvent()
        {
            // Once ResetEvent has cleared sandStormObject, further calls do nothing.
            if(sandStormObject == null)
                return;
            
            MonoSingleton<NotificationController>.Instance.ShowMessage(Language.Get(KeyTranslation.SandstormEventLost), Values.NotificationValue.HIGH_PRIORITY, true, InfoPanelManager.MType.Info, false);
            EventEnded = true;

            // EndEvent runs before ResetEvent, while the event object still holds its box.
            WeatherSpecialEvent?.EndEvent();
            ResetEvent();
        }

        private void ResetEvent()
        {
            if(sandStormObject == null)
                return;
            
            MonoSingleton<WeatherEventSystem>.Instance.WeatherEventInvoker.ResetCurrentTime();
            MonoSingleton<WeatherEventSystem>.Instance.SetTime(TIME_TO_SET_AFTER_EVENT_RESET);
            sandStormObject.DontEnableEvent = true;
            
            WeatherSpecialEvent?.ResetEvent();

            // Removes whichever quest entry is showing: the timed mission and its countdown once
            // accepted, otherwise the offer.
            if (IsAccepted)
            {
                GameControllerSecond.QuestLog.RemoveSpecialEventMission(specialEventMission);
                GameControllerSecond.helmetGUI.HelmetAllViews.SpecialEventTimer.ResetCountdown();
            }
            else
                GameControllerSecond.QuestLog.RemoveSpecialEventMission(specialAcceptEventMission);

            WasAsked = false;
            IsAccepted = false;
            WasCompleted = false;
            WeatherSpecialEvent = null;
            sandStormObject = null;
        }
        
        // Represents: First part -> approx given distance, second part -> time to get item
        private float CalculateTimeToTarget()
        {
            // Example: 100 m gives 100 / 4 + 100 / 10 = 25 + 10 = 35 seconds, which is 0.35 s per
            // metre.
            var distance = Vector3.Distance(GameController.LocalPlayer.transform.position, ParentSpawn.transform.position) ;
            float firstPart = distance / 4;
            float secondPart = distance / 10;
            
            return firstPart + secondPart;
        }
    }
}
