/*
 * Drives an Aura volume's density and light injection strengths from UniStorm's clock. OnEnable
 * hooks modify to two time events and a load-finished event. On each call modify reads hour and
 * minute and ramps min toward max inside a growing window, or max toward min inside a falling
 * window, handling windows that wrap past midnight. When no window covers the hour, it pairs
 * growing and falling entries to pick a constant max or min plateau. With olympusManipulator set,
 * only the public densityInjection field is written and the volume is left alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniStorm;
using Aura2API;

public class AuraVolumeTimeChanger : MonoBehaviour
{
    /// <summary>
    /// Endpoints of the ramps: a growing window starts at minValues and ends at maxValues, and a
    /// falling window does the reverse.
    /// </summary>
    [SerializeField] protected PointParams minValues;
    [SerializeField] protected PointParams maxValues;
    [Serializable]
    public class PointParams
    {
        public float densityStrength;
        public float lightStrength;
    }
    protected float densityDifference;
    protected float lightDifference;
    UniStormSystem uniStormSystem;

    private void Awake()
    {
        // The ranges are cached once here, so editing minValues or maxValues after Awake shifts
        // the base of the ramp but not its span.
        densityDifference = maxValues.densityStrength - minValues.densityStrength;
        lightDifference = maxValues.lightStrength - minValues.lightStrength;
    }

    /// <summary>
    /// Each entry covers hours from start (included) to stop (excluded). start greater than stop
    /// wraps past midnight. start equal to stop matches neither branch in modify, so that window
    /// never applies.
    /// </summary>
    public List<startStopHour> growningHours = new List<startStopHour>();
    public List<startStopHour> fallingHours = new List<startStopHour>();

    [System.Serializable]
    public class startStopHour
    {
        [Range(0, 23)] public int start;
        [Range(0, 23)] public int stop;
    }

    AuraVolume aura;
    void OnEnable()
    {
        aura = GetComponent<AuraVolume>();
        // The same handler goes on all three events, and OnDisable removes all three so that
        // re-enabling does not stack subscriptions.
        MainTimeControler.after10MinuteUpdateEvent += modify;
        DataManager.OnLoadFinish += modify;
        MainTimeControler.forceAfter10MinuteEvent += modify;
    }
    private void OnDisable()
    {
        MainTimeControler.after10MinuteUpdateEvent -= modify;
        MainTimeControler.forceAfter10MinuteEvent -= modify;
        DataManager.OnLoadFinish -= modify;
    }

    /// <summary>
    /// Output written in place of the volume's strengths when olympusManipulator is true; light
    /// strength has no counterpart here.
    /// </summary>
    public float densityInjection = 0.0f;
    public bool olympusManipulator = false;

    /// <summary>
    /// Windows are checked in list order, growing before falling, so when windows overlap the last
    /// matching entry wins and any falling window beats a growing one.
    /// </summary>
    void modify()
    {
        try
        {
            // Re-read on every call; while it is null, modify returns without touching the volume.
            uniStormSystem = UltimateSurvivalMod.GameControllerSecond.unistorm;
           
            if (uniStormSystem == null)
            {
                return;
            }

            bool changeActive = false;

            // Fraction of the current hour, e.g. minute 30 gives 0.5, so the ramp moves smoothly
            // within an hour.
            float uniormWorldTime = uniStormSystem.Minute / 60f;

            for (int i = 0; i < growningHours.Count; i++)
            {
                // Wrapping window. For start 22 and stop 2 the span is 4 hours: at 1:30 the
                // progress is (2 + 1 + 0.5) / 4 = 0.875, and at 23:00 it is (23 - 22) / 4 = 0.25.
                if (growningHours[i].start > growningHours[i].stop && (uniStormSystem.Hour >= growningHours[i].start || uniStormSystem.Hour < growningHours[i].stop))
                {
                    float timeInterwal = 24 - growningHours[i].start + growningHours[i].stop;
                    float timeValuePercentage;
                    if (uniStormSystem.Hour < growningHours[i].stop)
                    {
                        timeValuePercentage = ((24 - growningHours[i].start) + uniStormSystem.Hour + uniormWorldTime) / timeInterwal;
                    }
                    else
                    {
                        timeValuePercentage = (uniStormSystem.Hour + uniormWorldTime - growningHours[i].start) / timeInterwal;
                    }

                    if (!olympusManipulator)
                    {
                        aura.densityInjection.strength = timeValuePercentage * densityDifference + minValues.densityStrength;
                        aura.lightInjection.injectionParameters.strength = timeValuePercentage * lightDifference + minValues.lightStrength;
                    }
                    else
                    {
                        densityInjection = timeValuePercentage * densityDifference + minValues.densityStrength;
                    }

                    changeActive = true;

                }
                else
                if (uniStormSystem.Hour >= growningHours[i].start && uniStormSystem.Hour < growningHours[i].stop)
                {
                    // Plain window. For start 6 and stop 10 at 8:15 the progress is (8.25 - 6) / 4
                    // = 0.5625, giving min + 0.5625 × difference.
                    float timeInterwal = growningHours[i].stop - growningHours[i].start;
                    float timeValuePercentage = (uniStormSystem.Hour + uniormWorldTime - growningHours[i].start) / timeInterwal;

                    if (!olympusManipulator)
                    {
                        aura.densityInjection.strength = (timeValuePercentage * densityDifference) + minValues.densityStrength;
                        aura.lightInjection.injectionParameters.strength = timeValuePercentage * lightDifference + minValues.lightStrength;
                    }
                    else
                    {
                        densityInjection = (timeValuePercentage * densityDifference) + minValues.densityStrength;
                    }

                    changeActive = true;
                }
            }


            // Mirrors the growing loop but uses 1 - progress, so strength falls from max at start
            // to min at stop.
            for (int i = 0; i < fallingHours.Count; i++)
            {
                if (fallingHours[i].start > fallingHours[i].stop && (uniStormSystem.Hour >= fallingHours[i].start || uniStormSystem.Hour < fallingHours[i].stop))
                {
                    float timeInterwal = 24 - fallingHours[i].start + fallingHours[i].stop;
                    float timeValuePercentage;
                    if (uniStormSystem.Hour < fallingHours[i].stop)
                    {
                        timeValuePercentage = ((24 - fallingHours[i].start) + uniormWorldTime + uniStormSystem.Hour) / timeInterwal;
                    }
                    else
                    {
                        timeValuePercentage = (uniStormSystem.Hour + uniormWorldTime - fallingHours[i].start) / timeInterwal;
                    }

                    if (!olympusManipulator)
                    {
                        aura.densityInjection.strength = (1- timeValuePercentage) * densityDifference + minValues.densityStrength;
                        aura.lightInjection.injectionParameters.strength = ((1 - timeValuePercentage) * lightDifference) + minValues.lightStrength;
                    }
                    else
                    {
                        densityInjection = (1 - timeValuePercentage) * densityDifference + minValues.densityStrength;
                    }
                 
                    changeActive = true;

                }
                else
                if (uniStormSystem.Hour >= fallingHours[i].start && uniStormSystem.Hour < fallingHours[i].stop)
                {
                    float timeInterwal = fallingHours[i].stop - fallingHours[i].start;
                    float timeValuePercentage = (uniStormSystem.Hour + uniormWorldTime - fallingHours[i].start) / timeInterwal;

                    if (!olympusManipulator)
                    {
                        aura.densityInjection.strength = (1f - timeValuePercentage) * densityDifference + minValues.densityStrength;
                        aura.lightInjection.injectionParameters.strength = (1f - timeValuePercentage) * lightDifference + minValues.lightStrength;
                    }
                    else
                    {
                        densityInjection = (1f - timeValuePercentage) * densityDifference + minValues.densityStrength;
                    }


                    changeActive = true;
                }

            }

            // No window matched this hour, so the value holds at a plateau.
            if (!changeActive)
            {
                bool staticHouse = false;
                // Entry i of each list is treated as one day cycle, so growningHours needs at
                // least as many entries as fallingHours; otherwise the indexer throws and the
                // catch below logs it.
                for (int i = 0; i < fallingHours.Count; i++)
                {
                    // When growth starts before the fall, the high plateau is from growth start up
                    // to fall start. For grow 6 and fall 18, hour 14 gives max and hour 3 gives
                    // min. Otherwise the plateau wraps midnight.
                    if (growningHours[i].start < fallingHours[i].start)
                    {
                        if (uniStormSystem.Hour < fallingHours[i].start && uniStormSystem.Hour >= growningHours[i].start)
                        {
                            staticHouse = true;

                        }
                    }
                    else
                    if (uniStormSystem.Hour >= growningHours[i].start || uniStormSystem.Hour < fallingHours[i].start)
                    {
                        staticHouse = true;
                    }

                }

                if (staticHouse)
                {
                    if(!olympusManipulator)
                    {
                        aura.densityInjection.strength = maxValues.densityStrength;
                        aura.lightInjection.injectionParameters.strength = maxValues.lightStrength;
                    }
                    else
                    {
                        densityInjection = maxValues.densityStrength;
                    }
                  
                }
                else
                {
                    if (!olympusManipulator)
                    {
                        aura.densityInjection.strength = minValues.densityStrength;
                        aura.lightInjection.injectionParameters.strength = minValues.lightStrength;
                    }
                    else
                    {
                        densityInjection = minValues.densityStrength;
                    }
                }

            }
        }
        catch (Exception e)
        {
            Debug.LogError("Exception caught: " + e.Message);
            Debug.LogError("Stack Trace: " + e.StackTrace);
        }
    }

}
