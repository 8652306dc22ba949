/*
 * Sets up a sandstorm ahead of a spawn by handling the one, three and six hour warnings. Each hook
 * needs the weather invoker's TillNextEvent to exceed that hour count and no weather event to be
 * active. It then starts a sand storm, passing the hour count as the last argument to SetNewEvent.
 */
using Evlemex.DevConsole;
using Evlemex.OccupyMars.Core;
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.QuestEventSystem.EventSpawner.Additional.TimeRequests
{
    [CreateAssetMenu(fileName = "Sandstorm Timeable Request", menuName = "Quest Event System/Sandstorm Timeable Request")]
    public class SandstormTimeableRequst : TimeableRequest
    {
        public override void OnOneHourBeforeSpawn()
        {
            if (!CanNotificationBeSent(1))
                return;
            
            // If a weather event is already running, the warning is dropped and that event is not
            // replaced.
            if (MonoSingleton<WeatherEventSystem>.Instance.CurrentEvent != WeatherType.NONE) 
                return;
            
            MonoSingleton<WeatherEventSystem>.Instance.WeatherEventInvoker.SetNewEvent(WeatherType.SAND_STORM,0, 1);
        }

        public override void OnThreeHoursBeforeSpawn()
        {
            if (!CanNotificationBeSent(3))
                return;
            
            
            if (MonoSingleton<WeatherEventSystem>.Instance.CurrentEvent != WeatherType.NONE) 
                return;
            
            MonoSingleton<WeatherEventSystem>.Instance.WeatherEventInvoker.SetNewEvent(WeatherType.SAND_STORM,0, 3);
        }

        public override void OnSixHoursBeforeSpawn()
        {
            if (!CanNotificationBeSent(6))
                return;
            
            if (MonoSingleton<WeatherEventSystem>.Instance.CurrentEvent != WeatherType.NONE) 
                return;
            
            MonoSingleton<WeatherEventSystem>.Instance.WeatherEventInvoker.SetNewEvent(WeatherType.SAND_STORM,0, 6);
        }

        /// <summary>
        /// True only when strictly more time remains than `time`; for example, TillNextEvent 3 with
        /// time 3 gives false, so the three-hour hook does nothing.
        /// </summary>
        private bool CanNotificationBeSent(int time)
        {
            return  MonoSingleton<WeatherEventSystem>.Instance.WeatherEventInvoker.TillNextEvent > time;
        }
    }
}
