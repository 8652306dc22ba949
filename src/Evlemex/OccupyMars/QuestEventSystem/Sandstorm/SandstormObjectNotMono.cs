/*
 * Holds sandstorm event state outside the scene object and connects it to the shared
 * SpecialEventController. On connection a new object starts a sandstorm event and asks the player
 * about it. A loaded object instead checks its saved flags in a fixed order to decide whether to
 * restore the event: as accepted with its remaining time and box, as pending with its current
 * time, or not at all. The ES2 snapshot is taken from the controller's current values, apart from
 * DontEnableEvent, which comes from this object.
 */
using UnityEngine;
using Evlemex.OccupyMars.Core;
using Evlemex.OccupyMars.UI;
using System;
using Evlemex.DevConsole;
using UltimateSurvival;
using UltimateSurvivalMod;
using UltimateSurvival.Quests;

namespace Evlemex.OccupyMars.QuestEventSystem.Sandstorm
{
    [Serializable]
    public class SandstormObjectNotMono : TerrainSpawnedObjectNotMono
    {
        /// <summary>
        /// Duration passed to OnWeatherStarted for both new and restored sandstorm events.
        /// </summary>
        const int SAND_STORM_EVENT_TIME = 15;
        public float EventTimeUntilEnd { get; set; }
        public bool EventWasAccepted { get; set; }
        public bool EventWasAsked { get; set; }
        public bool EventWasCompleted { get; set; }
        public bool EventEnded { get; set; }
        public int EventCurrentTime { get; private set; }
        public int BoxID { get; private set; }
        public bool DontEnableEvent { get; set; }
        public SandstormObject SandstormObject { get; private set; }
        public SpecialEventController SpecialEventController => WeatherEventSystem.Instance.SpecialEventController;
        /// <summary>
        /// Saved pending time is restored into EventCurrentTime and accepted remaining time into
        /// EventTimeUntilEnd. The ID is assigned before SaveIDManager.GetID is called.
        /// </summary>
        public override void SetParametersFromLoad(TerrainSpawnedObjectNotMonoES2 fromES2)
        {
            base.SetParametersFromLoad(fromES2);
            SandstormObjectNotMonoES2 sandstormObjectNotMonoES2 = fromES2 as SandstormObjectNotMonoES2;
            DontEnableEvent = sandstormObjectNotMonoES2.DontEnableEvent;
            EventEnded = sandstormObjectNotMonoES2.EventEnded;
            EventWasCompleted = sandstormObjectNotMonoES2.WasCompleted;
            EventWasAsked = sandstormObjectNotMonoES2.WasAsked;
            EventWasAccepted = sandstormObjectNotMonoES2.IsAccepted;
            EventTimeUntilEnd = sandstormObjectNotMonoES2.TimeUntilEndOfAcceptedEvent;
            EventCurrentTime = sandstormObjectNotMonoES2.CurrentEventTimeOfPending;
            BoxID = sandstormObjectNotMonoES2.BoxID;
            ID = sandstormObjectNotMonoES2.ID;
            UltimateSurvival.MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.GetID(this);
        }
        public override void UpdateValueOnDestroy()
        {
            if (MonoSingleton<GameControllerSecond>.Instance)
            {
                MonoSingleton<GameControllerSecond>.Instance.SandstormObjectController.AddToSave(this);
            }
        }
        /// <summary>
        /// Only the first scene object to connect is kept.
        /// </summary>
        public override void OnConnectWithTerrainSpawnedObjec(TerrainSpawnedObject terrainSpawnedObject)
        {
            if (this.SandstormObject != null)
            {
                return;
            }
            this.SandstormObject = terrainSpawnedObject as SandstormObject;
            // A value of -1 starts and asks a fresh event. The update flag is set on the field
            // directly.
            if (idInDataToSave == -1)
            {
                WeatherEventSystem.Instance.SpecialEventController.OnWeatherStarted(WeatherType.SAND_STORM, SAND_STORM_EVENT_TIME, this);
                WeatherEventSystem.Instance.SpecialEventController.AskForWeatherEvent();
                needUpdate = true;
                return;
            }
            // Each of these guards leaves the event off without marking the object for update.
            if (DontEnableEvent)
            {
                return;
            }
            if (EventEnded)
            {
                return;
            }
            // Both flags must be set. A completed event that was never asked carries on to be
            // restored.
            if (EventWasCompleted && EventWasAsked)
            {
                return;
            }
            // default(int) is 0, so BoxID 0 counts as having no box. For example, BoxID 5 with
            // EventWasAccepted false sets DontEnableEvent and marks the object for update, so
            // later loads stop at the DontEnableEvent guard.
            if (BoxID != default(int) && !EventWasAccepted)
            {
                DontEnableEvent = true;
                needUpdate = true;
                return;
            }
            WeatherEventSystem.Instance.SpecialEventController.OnWeatherStarted(WeatherType.SAND_STORM, SAND_STORM_EVENT_TIME, this);
            // If the event was never asked, the weather only starts. An accepted event resumes
            // with its remaining time and box. An event that was asked but not accepted is asked
            // again and has its pending time restored.
            if (EventWasAsked)
            {
                if (EventWasAccepted)
                {
                    WeatherEventSystem.Instance.SpecialEventController.LoadAcceptedEvent(EventTimeUntilEnd, BoxID);
                }
                else
                {
                    WeatherEventSystem.Instance.SpecialEventController.AskForWeatherEvent();
                    WeatherEventSystem.Instance.SpecialEventController.UpdateCurrentTime(EventCurrentTime);
                }
            }
            needUpdate = true;
        }
        public override bool HasTerrainSpawnedObjectRefference()
        {
            return this.SandstormObject != null;
        }
    }
    public class SandstormObjectNotMonoES2 : TerrainSpawnedObjectNotMonoES2
    {
        public int StartEventTimeOfPending;
        public int CurrentEventTimeOfPending;
        public float TimeUntilEndOfAcceptedEvent;
        public bool IsAccepted;
        public bool WasAsked;
        public bool WasCompleted;
        public bool EventEnded;
        public bool DontEnableEvent;
        public int BoxID;
        /// <summary>
        /// Apart from DontEnableEvent, every value is read from the shared SpecialEventController
        /// rather than from this object's own properties. The snapshot therefore records the
        /// controller's state at the moment of saving.
        /// </summary>
        public override TerrainSpawnedObjectNotMonoES2 Init(TerrainSpawnedObjectNotMono terrainSpawnedObjectNotMono)
        {
            base.Init(terrainSpawnedObjectNotMono);
            SandstormObjectNotMono sandstormObjectNotMono = terrainSpawnedObjectNotMono as SandstormObjectNotMono;
            StartEventTimeOfPending = sandstormObjectNotMono.SpecialEventController.StartWeatherTimeDuration;
            CurrentEventTimeOfPending = sandstormObjectNotMono.SpecialEventController.CurrentWeatherTimeDuration;
            TimeUntilEndOfAcceptedEvent = sandstormObjectNotMono.SpecialEventController.TimeLeftToEventEnd;
            IsAccepted = sandstormObjectNotMono.SpecialEventController.IsAccepted;
            WasAsked = sandstormObjectNotMono.SpecialEventController.WasAsked;
            WasCompleted = sandstormObjectNotMono.SpecialEventController.WasCompleted;
            EventEnded = sandstormObjectNotMono.SpecialEventController.EventEnded;
            BoxID = sandstormObjectNotMono.SpecialEventController.ID;
            DontEnableEvent = sandstormObjectNotMono.DontEnableEvent;
            return this;
        }
    }
}
