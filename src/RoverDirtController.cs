/*
 * Tracks a rover's dirt level from 0 to 1 and applies it to the rover's UnitVitals and to those of
 * any attached trailer. Start subscribes the update to a regular 10-minute time event and to a
 * forced one, and then applies the saved level once; OnDestroy removes both subscriptions. Each
 * tick raises dirt during a sand storm or tornado, or while the awake vehicle moves faster than
 * 0.5, and lowers it otherwise. A rising tick is skipped when the vitals are protected from
 * unintentional damage.
 */
using System;
using UnityEngine;
using UltimateSurvival;
using Evlemex.OccupyMars.Core;
using Evlemex.DevConsole;

public class RoverDirtController : MonoBehaviour
{
    public RoverPanelController RPC;
    
    [Range(0f, 1f)]
    public float dirtLevel;
    /// <summary>
    /// These are the amounts per tick. At 0.12, a clean rover reaches 0.96 after 8 storm ticks, and
    /// the 9th tick gives 1.08, which is clamped to 1.
    /// </summary>
    public float dirtValuePerSandstormInterval = 0.12f;
    public float dirtValuePerNormalInterval = 0.005f;
    public float dirtDecreaseValuePerNormalInterval = 0.005f;
    
    [SerializeField]
    private RoverEnabler roverEnabler;
    [SerializeField]
    private UnitVitals roverUnitVitals;

    [ContextMenu("ApplyDirt")]
    public void changeMaterialParams()
    {
        roverUnitVitals.manageDirt(dirtLevel);
        // Apply the same dirt to the attached trailer
        if (roverEnabler.CurrentTrailer)
        {
            roverEnabler.CurrentTrailer.GetComponent<UnitVitals>().manageDirt(dirtLevel);
        }
    }

    private void changeDirt() {
        try {
            if (MonoSingleton<WeatherEventSystem>.Instance.CurrentEvent == WeatherType.SAND_STORM || MonoSingleton<WeatherEventSystem>.Instance.CurrentEvent == WeatherType.TORNADO)
            {
                // Protection blocks only increases, and returning early also skips reapplying the
                // material for this tick.
                if (roverUnitVitals.SafeFromNotIntentionalDamage)
                {
                    return;
                }
                else
                {
                    dirtLevel = Mathf.Clamp(dirtLevel + dirtValuePerSandstormInterval, 0f, 1f);
                }
            }
            else if (RPC.vController.IsAwake)
            {
                if (RPC.vController.Speed > 0.5f)
                {
                    if (roverUnitVitals.SafeFromNotIntentionalDamage)
                    {
                        return;
                    }
                    else
                    {
                        dirtLevel = Mathf.Clamp(dirtLevel + dirtValuePerNormalInterval, 0f, 1f);
                    }
                }
                else
                {
                    // An awake vehicle that is slow or stopped gets cleaner at the same rate as a
                    // sleeping one.
                    dirtLevel = Mathf.Clamp(dirtLevel - dirtDecreaseValuePerNormalInterval, 0f, 1f);
                }
            }
            else
            {
                dirtLevel = Mathf.Clamp(dirtLevel - dirtDecreaseValuePerNormalInterval, 0f, 1f);
            }

            // The material is refreshed only on ticks that reach this line, so skipped increases
            // leave the visuals unchanged.
            changeMaterialParams();
        } catch (Exception ex){
            Debug.LogError($"Exception caught: {ex.Message}");
            Debug.LogError($"Stack Trace: {ex.StackTrace}");
        }
    }

    void Start() {
        MainTimeControler.after10MinuteUpdateEvent += changeDirt;
        MainTimeControler.forceAfter10MinuteEvent += changeDirt;
        changeMaterialParams();
    }

    void OnDestroy() {
        MainTimeControler.after10MinuteUpdateEvent -= changeDirt;
        MainTimeControler.forceAfter10MinuteEvent -= changeDirt;
    }

}
