/*
 * Starts the base-escape cutscene in two ways: when a collider tagged Player enters this trigger,
 * or when the end-game view reports its skip button. Start subscribes to that skip event and
 * OnDestroy unsubscribes from it.
 */
using System.Collections;
using Evlemex.DevConsole;
using Evlemex.OccupyMars.Core;
using UltimateSurvival;
using UnityEngine;

[Cheatable(true)]
public class EscapeCutsceneTrigger : MonoBehaviour
{
    [SerializeField] private EscapeFromDestroyBaseActivator escapeCutsceneActivator;

    private void Start()
    {
        MonoSingleton<EndGameView>.Instance.OnSkipButtonPressed += SkipBaseEscape;
    }
    
    [Cheat("SkipBaseEscape", "Debug")]
    public void SkipBaseEscape()
    {
        escapeCutsceneActivator.gameObject.SetActive(true);
        // The coroutine is hosted on the freshly enabled activator rather than on this component.
        escapeCutsceneActivator.StartCoroutine(PlayEscapeCutsceneNextFrame());
    }

    private IEnumerator PlayEscapeCutsceneNextFrame()
    {
        // Wait one frame so the activator's Start has run.
        yield return null;
        escapeCutsceneActivator.PlayEscapeCutscene(false);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            // Unlike the skip path, the trigger path also stops the weather and plays at once,
            // without waiting a frame.
            MonoSingleton<WeatherEventSystem>.Instance.StopWeather();
            escapeCutsceneActivator.gameObject.SetActive(true);
            escapeCutsceneActivator.PlayEscapeCutscene(false);
        }
    }

    private void OnDestroy()
    {
        // Unity's null check skips the unsubscribe when the view has already been destroyed during
        // teardown.
        if (MonoSingleton<EndGameView>.Instance)
        {
            MonoSingleton<EndGameView>.Instance.OnSkipButtonPressed -= SkipBaseEscape;
        }
    }
}
