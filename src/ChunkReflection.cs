/*
 * Keeps a reflection probe refreshed and near the player. Start registers the probe on its
 * grandparent through a ChunkReflectionProbeHolder and, after refreshDelay seconds, fetches the
 * sun light and does a first refresh. While enabled, the component rerenders the probe on the time
 * controller's ten-minute events, but only at hours inside a configured interval. Every 20 seconds
 * it also moves its parent onto the player if it has drifted too far.
 */
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

public class ChunkReflection : MonoBehaviour
{
    [System.Serializable]
    public class TimeInterval
    {
        [SerializeField]
        protected int startHour;

        [SerializeField]
        protected int endHour;

        public int StartHour => startHour;
        public int EndHour => endHour;
    }

    [SerializeField]
    protected List<TimeInterval> refreshTimeIntervals = new List<TimeInterval>();

    private ReflectionProbe mReflectionProbe;
    /// <summary>
    /// Delay before the first sun lookup; RefreshDelay overwrites it with a random value on each
    /// render.
    /// </summary>
    public float refreshDelay = 0.3f;
    private Light sun;

    private void Start()
    {
        mReflectionProbe = GetComponent<ReflectionProbe>();
        if (this.transform.parent && this.transform.parent.parent && this.transform.parent.parent.gameObject)
            transform.parent.parent.gameObject.AddComponent<ChunkReflectionProbeHolder>().RefProbe =
                mReflectionProbe;
        Invoke(nameof(TakeSun), refreshDelay);
    }

    void TakeSun()
    {
        sun = GameControllerSecond.unistorm.m_SunLight;
        RefreshReflection();
    }

    private void OnEnable()
    {
        Reposition();
        // OnEnable runs before Start, but the render waits at least 0.3 s, by which time Start has
        // fetched the probe.
        EnableRefreshing();
    }

    private void EnableRefreshing()
    {
        MainTimeControler.before10MinuteUpdateEvent += RefreshReflection;
        MainTimeControler.forceBefore10MinuteEvent += RefreshReflection;
        StartCoroutine(RefreshDelay());
    }

    private void OnDisable()
    {
        DisableRefreshing();
    }

    private void DisableRefreshing()
    {
        MainTimeControler.before10MinuteUpdateEvent -= RefreshReflection;
        MainTimeControler.forceBefore10MinuteEvent -= RefreshReflection;
    }

    [ContextMenu("Update")]
    private void RefreshReflection()
    {
        // Until TakeSun has run, refreshes triggered by events are ignored.
        if (sun == null)
        {
            return;
        }
        
        int hour = GameControllerSecond.unistorm.Hour;

        bool stateFound = false;
        
        foreach (TimeInterval timeInterval in refreshTimeIntervals)
        {
            // In a wrapping interval such as 20 to 6, hour 3 matches and hour 12 is skipped. This
            // branch always continues or breaks, so the plain range check below applies only when
            // StartHour is not above EndHour.
            if (timeInterval.StartHour > timeInterval.EndHour)
            {
                if (hour < timeInterval.StartHour && hour > timeInterval.EndHour)
                {
                    continue;
                }
                else
                {
                    stateFound = true;
                    break;
                }
            }

            if (hour >= timeInterval.StartHour && hour <= timeInterval.EndHour)
            {
                stateFound = true;
                break;
            }
        }

        // With no intervals configured, event-driven refreshes never render.
        if (stateFound)
        {
            StartCoroutine(RefreshDelay());
        }
    }

    IEnumerator RefreshDelay()
    {
        // A random wait of 0.3 to 1 s means probes refreshed by the same event render at different
        // moments.
        refreshDelay = Random.Range(0.3f, 1.0f);
        yield return new WaitForSeconds(refreshDelay);
        mReflectionProbe.RenderProbe();
    }

    IEnumerator RepositionCall()
    {
        yield return new WaitForSeconds(20);
        Reposition();
    }

    /// <summary>
    /// When the horizontal distance to the player exceeds 300 units, this snaps the parent to the
    /// player's full position. It then schedules itself again in 20 s, so it repeats while the
    /// object stays active.
    /// </summary>
    private void Reposition()
    {
        if (Vector2.SqrMagnitude(
                new Vector2(GameController.LocalPlayer.transform.position.x,
                    GameController.LocalPlayer.transform.position.z) - new Vector2(transform.parent.position.x,
                    transform.parent.position.z)) > 90000.0f) //300 unity ^ 2
            transform.parent.position = GameController.LocalPlayer.transform.position;
        StartCoroutine(RepositionCall());
    }
}
