/*
 * Drives a global wind ratio that other code reads through WindRatio and that also spins the
 * registered turbines. Each UpdateWind call moves the ratio one step. In calm weather it drifts
 * near 1; in the ten-minute intervals before forecast windy weather it ramps up exponentially
 * towards heavyWindRatio. It holds the heavy value while windy weather lasts, then ramps back
 * down. IncomingWeatherUpdate arms the ramp-up, and HourUpdateWeatherForce cancels it or arms the
 * ramp-down. FixedUpdate eases the turbines' speed towards each new ratio over
 * rotationChangePeriod seconds. State is saved through ES2; with no saved entry, the next
 * CheckIfFirstLoad call arms the ramp-up.
 */
using System.Collections.Generic;
using Evlemex.OccupyMars.Core;
using Evlemex.DevConsole;
using UltimateSurvival;
using UnityEngine;

public class WindManager : UltimateSurvival.MonoSingleton<WindManager>
{
    /// <summary>
    /// This is the largest change per call in calm drift; for example, a ratio of 1.00 aiming at
    /// 1.12 becomes 1.05.
    /// </summary>
    private const float WIND_CHANGE_STEP = 0.05f;

    private float windRatio = 1f;

    private float initialWindRatio = 1f;
    [Tooltip(
        "Should be equal to 300% modifier of solar panel production, so if turbine power output is 20% of solar panel production modifier should be equal to 100%/20% * 3 = 15")]
    private float heavyWindRatio = 15f;

    private bool windyWeatherIncoming = false;
    /// <summary>
    /// Counts the remaining UpdateWind steps of whichever ramp is active; a ramp ends once this
    /// falls below zero.
    /// </summary>
    private int tenMinutesIntervals;

    private bool slowDownWindAfterWindyWeather = true;

    /// <summary>
    /// OnLoad sets this when no saved wind data exists, and CheckIfFirstLoad consumes it.
    /// </summary>
    private bool firstLoad;

    public List<WindTurbineRotation> turbineRotations = new List<WindTurbineRotation>();


    [SerializeField]
    private float rotationSpeedModifier = 50f;
    [SerializeField]
    private float rotationChangePeriod = 5f;

    private float yRotation;
    private float windRotation;
    private float previousWindRatio;
    /// <summary>
    /// Seconds since the last UpdateWind. SmoothWindRotationChange eases windRotation from
    /// previousWindRatio to windRatio while this stays below rotationChangePeriod.
    /// </summary>
    private float changeProgress;

    private void Start()
    {
        DataManager.OnSaveData += OnSave;
        DataManager.OnLoadData += OnLoad;
        MonoSingleton<WeatherEventSystem>.Instance.OnWeatherEventStarted += HourUpdateWeatherForce;
        windRotation = windRatio;
    }

    private void OnDestroy()
    {
        MonoSingleton<WeatherEventSystem>.Instance.OnWeatherEventStarted -= HourUpdateWeatherForce;
        DataManager.OnSaveData -= OnSave;
        DataManager.OnLoadData -= OnLoad;
    }

    void FixedUpdate()
    {
        SmoothWindRotationChange();

        // The angle advances by speed times the eased ratio; for example, a ratio of 1 with
        // modifier 50 gives 50 degrees per second.
        yRotation += Time.deltaTime * rotationSpeedModifier * windRotation;
        // Wrapping keeps the angle within 0 to 360 so the float does not keep growing.
        if (yRotation >= 360)
            yRotation %= 360;

        foreach (var turbine in turbineRotations)
        {
            turbine.SetRotation(yRotation);
        }
    }

    public float WindRatio => windRatio;

    public void UpdateWind()
    {
        // Resetting progress restarts the eased turbine transition from the old ratio on every
        // call.
        previousWindRatio = windRatio;
        changeProgress = 0;


        if (!IsWindyWeather(MonoSingleton<WeatherEventSystem>.Instance.CurrentEvent))
        {
            if (windyWeatherIncoming) // windy weather incoming, slow wind up
            {
                float newWindValue;
                float progress;


                // Progress rises as the intervals count down. With 6 intervals it is 0. With 3 it
                // is 0.5, giving 1 + 14 * 0.0625 = 1.875 for initial 1 and heavy 15. With 0
                // intervals it reaches the heavy value.
                int inverseTime = 6 - tenMinutesIntervals;
                progress = inverseTime / 6.0f; // Normalize to [0, 1]
                newWindValue = Mathf.Lerp(
                    initialWindRatio,
                    heavyWindRatio,
                    Mathf.Pow(progress, 4f)
                ); // Apply power for exponential growth
                
                windRatio = newWindValue;

                tenMinutesIntervals -= 1;

                if (tenMinutesIntervals < 0)
                    windyWeatherIncoming = false;

                return;
            }

            // The counts 2, 1 and 0 set by HourUpdateWeatherForce give about 3.77, then 1.17, then
            // exactly initialWindRatio for initial 1 and heavy 15. After that the flag clears.
            if (slowDownWindAfterWindyWeather && windRatio != initialWindRatio) // slow wind down after windy weather
            {
                float newWindValue;
                newWindValue = Mathf.Lerp(
                    initialWindRatio,
                    heavyWindRatio,
                    Mathf.Pow(tenMinutesIntervals / 3f, 4f)
                ); // Apply power for exponential growth


                windRatio = newWindValue;

                tenMinutesIntervals -= 1;

                if (tenMinutesIntervals < 0)
                    slowDownWindAfterWindyWeather = false;


                return;
            }
            
            // Calm drift picks a fresh target each call and moves one step towards it. It jumps
            // straight to the target when within a step, or when the ratio is still at the heavy
            // value.
            float windRatioToReach = Random.Range(0.85f, 1.15f);
            float difference = windRatioToReach - windRatio;

            if (Mathf.Abs(difference) <= WIND_CHANGE_STEP || windRatio == heavyWindRatio)
            {
                windRatio = windRatioToReach;
                return;
            }

            if (difference > 0)
                windRatio = windRatio + WIND_CHANGE_STEP;
            else
                windRatio = windRatio - WIND_CHANGE_STEP;
        }
        else
        {
            // While windy weather lasts, the ratio is pinned to the heavy value and any pending
            // ramp-down is cancelled.
            slowDownWindAfterWindyWeather = false;
            windRatio = heavyWindRatio;
        }
    }
    /// <summary>
    /// Any weather start cancels a pending ramp-up. NONE while the ratio is held at the heavy value
    /// means windy weather has ended, so it arms three slow-down steps.
    /// </summary>
    public void HourUpdateWeatherForce(WeatherType weatherType)
    {
        windyWeatherIncoming = false;

        if (weatherType == WeatherType.NONE && windRatio == heavyWindRatio)
        {
            slowDownWindAfterWindyWeather = true;
            tenMinutesIntervals = 2;
            return;
        }

        tenMinutesIntervals = 0;
    }
    public void IncomingWeatherUpdate(WeatherType incomingWeather, int hoursToStart)
    {
        // A ramp already in progress is not restarted.
        if (windyWeatherIncoming)
            return;

        // Only a forecast exactly one hour ahead arms the ramp.
        if (hoursToStart != 1)
            return;


        if (incomingWeather == WeatherType.NONE || 
            incomingWeather == WeatherType.SOLAR_STORM || 
            incomingWeather == WeatherType.THUNDER_STORM || 
            incomingWeather == 0)
            return;

        windyWeatherIncoming = true;
        // One step per ten minutes until the start; at minute 20, an event one hour away gives 6 -
        // 2 = 4 intervals.
        tenMinutesIntervals = hoursToStart * 6 - UniStorm.UniStormSystem.Instance.Minute / 10;
        // The current ratio becomes the starting point that the ramp interpolates from.
        initialWindRatio = windRatio;
    }

    public void IncomingWeatherUpdate(WeatherType incomingWeather)
    {
        if (windyWeatherIncoming)
            return;


        if (incomingWeather == WeatherType.NONE ||
            incomingWeather == WeatherType.SOLAR_STORM ||
            incomingWeather == WeatherType.THUNDER_STORM ||
            incomingWeather == 0)
            return;

        windyWeatherIncoming = true;
        // This works like the other overload with hoursToStart fixed at 1, but without the
        // one-hour check.
        tenMinutesIntervals = 6 - UniStorm.UniStormSystem.Instance.Minute / 10; 
        initialWindRatio = windRatio;
    }

    public void CheckIfFirstLoad(WeatherType incomingWeather, int hoursToStart)
    {
        if (firstLoad)
        {
            IncomingWeatherUpdate(incomingWeather, hoursToStart);
            firstLoad = false;
        }
    }
    public bool IsWindyWeather(WeatherType weatherType)
    {
        // These count as calm: no event, solar storms, thunder storms and the zero enum value.
        if (weatherType == WeatherType.NONE || weatherType == WeatherType.SOLAR_STORM || weatherType == WeatherType.THUNDER_STORM || weatherType == 0)
            return false;

        return true;
    }

    public void AfterWeatherUpdate()
    {
        // slow wind down 
        tenMinutesIntervals = 2;


    }

    public void OnLoad()
    {

        if (ES2.Exists("EnviroData?tag=WindManager"))
        {
            WindManagerES2 windManagerES2 = ES2.Load<WindManagerES2>("EnviroData?tag=WindManager");
            InitFromLoad(windManagerES2);
            // firstLoad tells CheckIfFirstLoad whether a forecast still has to arm the ramp.
            firstLoad = false;
        }
        else
            firstLoad = true;


    }
    public void OnSave()
    {
        ES2.Save<WindManagerES2>(ConvertToES2(), "EnviroData?tag=WindManager");

    }

    private WindManagerES2 ConvertToES2()
    {
        WindManagerES2 es2 = new WindManagerES2();
        es2.windRatio = windRatio;
        es2.initialWindRatio = initialWindRatio;
        es2.heavyWindRatio = heavyWindRatio;
        es2.slowDownWindAfterWindyWeather = slowDownWindAfterWindyWeather;
        es2.windyWeatherIncoming = windyWeatherIncoming;
        es2.tenMinutesIntervals = tenMinutesIntervals;
        return es2;
    }

    private void InitFromLoad(WindManagerES2 windManagerES2)
    {
        windRatio = windManagerES2.windRatio;
        initialWindRatio = windManagerES2.initialWindRatio;
        heavyWindRatio = windManagerES2.heavyWindRatio;
        slowDownWindAfterWindyWeather = windManagerES2.slowDownWindAfterWindyWeather;
        windyWeatherIncoming = windManagerES2.windyWeatherIncoming;
        tenMinutesIntervals = windManagerES2.tenMinutesIntervals;

        // Turbines start at the loaded ratio without easing.
        windRotation = windRatio;
    }

    private void SmoothWindRotationChange()
    {
        // Once the period has elapsed, the clamped lerp has left windRotation equal to windRatio
        // until the next UpdateWind.
        if (changeProgress >= rotationChangePeriod)
            return;

        changeProgress += Time.deltaTime; 
        windRotation = Mathf.Lerp(previousWindRatio, windRatio, changeProgress / rotationChangePeriod);
    }
}
