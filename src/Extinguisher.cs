/*
 * Drives an extinguisher tool from the interact input in FixedUpdate. While input is held it plays
 * particles and a sound. When input is released, or once the tool is unusable, it stops both. Each
 * start or stop is reported through FPTool's state-changed events, with the clip name sent on
 * start. A coroutine started with the particles wears the tool's durability every half second
 * until the particles stop.
 */
using System.Collections;
using UltimateSurvival;
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

public class Extinguisher : MonoBehaviour
{
    public ParticleSystem ps;
    public AudioSource _as;
    private bool particlePlay = false;
    /// <summary>
    /// Taken from the FPTool component in Start; FixedUpdate reads it without a null check, so the
    /// FPTool must carry one.
    /// </summary>
    private ToolDurability toolDurability = null;
    private Coroutine durabilityCor;
    private FPTool fpTool;

    // Start is called before the first frame update
    void Start()
    {
        _as = GetComponent<AudioSource>();
        fpTool = GetComponent<FPTool>();
        if (_as != null) _as.enabled = false;
        toolDurability = gameObject.GetComponent<FPTool>().toolDurability;
    }

    void FixedUpdate()
    {
        // This branch repeats the release branch and returns early, so input cannot restart
        // particles on a worn-out tool.
        if (toolDurability.ToolUnusable)
        {
            if (particlePlay == true)
            {
                particlePlay = false;
                ps.Stop();
                fpTool.InvokeParticlePlayStateChangedEvent(false);
                // Stopping the coroutine here ends wear at once instead of after one more
                // half-second tick.
                StopCoroutine(durabilityCor);
                durabilityCor = null;
            }
            if (_as.isPlaying)
            {
                _as.Stop();
                fpTool.InvokeSoundPlayStateChangedEvent(false, "", false);
            }
            return;
        }

        if(UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarDefault.interact)
        {
            if (particlePlay == false)
            {
                particlePlay = true;
                ps.Play();
                fpTool.InvokeParticlePlayStateChangedEvent(true);

                // The durabilityCor == null check keeps a second wear coroutine from running next
                // to the first.
                if (toolDurability && !toolDurability.ToolUnusable && durabilityCor == null)
                    durabilityCor = StartCoroutine(DurabilityUsingCor());
            }
            if (!_as.isPlaying)
            {
                // Index 40 of the tools clips is played, and the same index supplies the name
                // reported to listeners.
                MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.toolsClips, 40, false);
                fpTool.InvokeSoundPlayStateChangedEvent(true, MonoSingleton<SoundManager>.Instance.toolsClips[40].name, _as.loop);
            }
        }
        else
        {
            if (particlePlay == true)
            {
                particlePlay = false;
                ps.Stop();
                fpTool.InvokeParticlePlayStateChangedEvent(false);
                StopCoroutine(durabilityCor);
                durabilityCor = null;
            }
            if (_as.isPlaying)
            {
                _as.Stop();
                fpTool.InvokeSoundPlayStateChangedEvent(false, "", false);
            }
        }



    }

    private IEnumerator DurabilityUsingCor()
    {
        while (particlePlay)
        {
            // Wear is applied after each wait, so a press shorter than half a second is stopped
            // before any wear.
            yield return new WaitForSeconds(0.5f);
            toolDurability.ManageToolDurability(Values.ToolDurabilityValues.EXTINGUISHER_DURABILITY_MULTIPLIER);
        }
        // Reached when the loop sees particlePlay false; clearing the handle lets a later press
        // start a new coroutine.
        durabilityCor = null;
    }

    private void OnDisable()
    {
        // Clearing the flag also makes any still-running wear loop exit at its next check.
        particlePlay = false;
        if (toolDurability && durabilityCor != null)
        {
            StopCoroutine(durabilityCor);
            durabilityCor = null;
        }
    }
}
