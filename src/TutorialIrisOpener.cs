/*
 * Drives an airlock iris through an animator's Open bool. Start gives the object its own
 * AudioSource on the building mixer's Master group and sets the bool from isOpenedAlready.
 * OpenAirlock and ResetToClosedAsDefault set the bool, play particles and the building sound, and
 * keep isOpenedAlready in step, while OnAnimationActivation only flips the bool.
 */
using Evlemex.OccupyMars;
using UltimateSurvival;
using UnityEngine;

public class TutorialIrisOpener : MonoBehaviour
{
    public Animator animator;
    public ParticleSystem particles;
    public int roomIndex;
    public int neiberIndex;
    public AudioSource _as;
    /// <summary>
    /// Read in Start to choose the initial animator state; OnAnimationActivation does not update
    /// it.
    /// </summary>
    public bool isOpenedAlready = false;

    public void ResetToClosedAsDefault()
    {
        animator.SetBool("Open", false);
        particles.Play();
        MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.buildingClips, 4, false);
        StopAllCoroutines();
        isOpenedAlready = false;
    }

    void Start()
    {
        // Replaces any inspector-assigned _as, so calls after Start play through this new source.
        _as = gameObject.AddComponent<AudioSource>();
        // Uses the first mixer group whose name matches Master.
        _as.outputAudioMixerGroup = MonoSingleton<SoundManager>.Instance.buildingsMixer.FindMatchingGroups("Master")[0];
        if (isOpenedAlready)
        {
            animator.SetBool("Open", true);
        }
        else
        {
            animator.SetBool("Open", false);
        }
    }

    public void OpenAirlock()
    {
        animator.SetBool("Open", true);
        particles.Play();
        MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.buildingClips, 4, false);
        StopAllCoroutines();
        isOpenedAlready = true;
    }

    public void OnAnimationActivation()
    {
        animator.SetBool("Open", !animator.GetBool("Open"));
    }
}
