/*
 * Runs the main-menu sky clock through a UniStorm system and tweens the stars material's render
 * queue. To switch to day or night, a coroutine first checks the current phase. If the target
 * phase is not already showing, it sets both DayLength and NightLength to fastTimePass and polls
 * every 0.05 s until the hour is one past the target phase's start. It then writes the lengths for
 * the new phase. The stars tween sets isUpdatingStars for the two seconds it is expected to run.
 */
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;



public class MainMenuTimeManager : MonoBehaviour
{

    [SerializeField] float switchToDateDuration;
    [SerializeField] float speedTest;
    /// <summary>
    /// normalTimePass, fastTimePass and slowTimePass are written directly into UniStorm's DayLength
    /// and NightLength by the switch coroutines.
    /// </summary>
    [SerializeField] float normalTimePass;
    [SerializeField] float fastTimePass;
    [SerializeField] float slowTimePass;
    [SerializeField] UniStorm.UniStormSystem unistorm;


    [SerializeField] float previousHour;
    [SerializeField] float previousMinutes;

    [SerializeField] MeshRenderer starsRender;
    Material starsMaterial;

    [SerializeField] bool isTransitionOn;


    [SerializeField] bool isUpdatingStars;
    private void Awake()
    {
        // Reading .material gives this renderer its own material instance, so the render-queue
        // tween changes only these stars and not the shared asset.
        starsMaterial = starsRender.material;
    }

    public void UpdateStarsMaterialWithCoroutine(int newValue)
    {
        StartCoroutine(UpdateStarsMaterialCoroutine(newValue));
    }

    /// <summary>
    /// Tweens the integer renderQueue from its current value to newValue over 2 seconds, and keeps
    /// isUpdatingStars true for 2 real-time seconds while it runs.
    /// </summary>
    private IEnumerator UpdateStarsMaterialCoroutine(int newValue)
    {
        isUpdatingStars = true;

        DOTween.To(
            () => starsMaterial.renderQueue,
            x => starsMaterial.renderQueue = x,
            newValue,
            2f
            );

        yield return new WaitForSecondsRealtime(2f);

        isUpdatingStars = false;
    }
    public void switchToNight()
    {
        StartCoroutine(switchToCoroutineNight());
    }

    public void switchToDay()
    {
        StartCoroutine(switchToCoroutineDay());
    }

    IEnumerator switchToCoroutineDay()
    {
        // Fast-forwards only when it is currently night. For example, with StartDayHour 6 and
        // StartNightHour 19, hour 22 is not day, so time runs at fastTimePass until Hour equals 7.
        if (!isDayNow())
        {
            isTransitionOn = false;
            changeTimeFlow(fastTimePass);
            while (unistorm.Hour != unistorm.StartDayHour + 1)
            {
                yield return new WaitForSeconds(0.05f);
            }
        }

        // Once daytime is reached, day and night are both set back to the normal pace.
        changetimeFlowOnlyDay(normalTimePass);
        changetimeFlowOnlyNight(normalTimePass);
        yield return new WaitForSeconds(0.05f);
        isTransitionOn = false;
    }


    IEnumerator switchToCoroutineNight()
    {
        if (isDayNow())
        {
            isTransitionOn = true;
            changeTimeFlow(fastTimePass);
            // Polls for an exact hour match every 0.05 s. With StartNightHour 19, the loop ends
            // when Hour reads 20.
            while (unistorm.Hour != unistorm.StartNightHour + 1)
            {
                yield return new WaitForSeconds(0.05f);
            }
        }

        changetimeFlowOnlyDay(normalTimePass);
        // At night, night runs at slowTimePass while day returns to normalTimePass.
        changetimeFlowOnlyNight(slowTimePass);
        yield return new WaitForSeconds(0.05f);
        isTransitionOn = false;
    }


    public void changetimeFlowOnlyDay(float timePassSpeed)
    {
        unistorm.DayLength = timePassSpeed;
    }

    public void changeTimeFlow(float timePassSpeed)
    {
        unistorm.DayLength = timePassSpeed;
        unistorm.NightLength = timePassSpeed;
    }

    public void changetimeFlowOnlyNight(float timePassSpeed)
    {
        unistorm.NightLength = timePassSpeed;
    }

    /// <summary>
    /// Day is the half-open range [StartDayHour, StartNightHour). With hours 6 and 19, hour 6
    /// counts as day and hour 19 counts as night.
    /// </summary>
    public bool isDayNow()
    {
        if (unistorm.Hour >= unistorm.StartDayHour && unistorm.Hour < unistorm.StartNightHour)
        {
            return true;
        }
        return false;
    }
}
