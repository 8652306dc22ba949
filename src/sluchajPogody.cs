/*
 * Subscribes in Start to the weather event system's OnWeatherEventStarted and logs each reported
 * weather type to the console.
 */
using UltimateSurvival;
using UnityEngine;

public class sluchajPogody: MonoBehaviour
{
    void Start()
    {
        MonoSingleton<Evlemex.OccupyMars.Core.WeatherEventSystem>.Instance.OnWeatherEventStarted += debug;
    }

    void debug(Evlemex.DevConsole.WeatherType e) { Debug.Log("NOWA POGODA " + e); }
}
