/*
 * Plays a robot's sounds: per-leg footsteps chosen from the surface below, a walk or run sound
 * chosen from the current speed gear, and animation clips on request. Start builds one audio
 * source per leg, plus an animation source and a walk source. It routes all of them to the player
 * mixer's Master group and subscribes to the leg controller's grounded event. FixedUpdate starts
 * the walk sound again each time it finishes. Footstep and walk volumes both scale with current
 * speed relative to the fastest available gear.
 */
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival;

public class SpottyAudio : MonoBehaviour
{
    public enum MoveState { STAY = 0, WALKING1 = 1, WALKING2 = 2, RUN1 = 3, RUN2 = 4 }
    private MoveState currentMoveState;

    [Header("General")]
    [SerializeField] private SpottyAI spottyAI;
    [SerializeField] private ItemSelectionMethod footstepSelectionMethod;    
    [SerializeField] private LayerMask mask;
    private SurfaceData data;
    private float volumeFactor;
    /// <summary>
    /// Built in Start in the same order as spottyAI.SSC.Legs, so index i in this list matches leg i
    /// in that one.
    /// </summary>
    private List<AudioSource> legsAudioSources;

    [Header("Volume Factors")]
    [SerializeField] private float minSpeedVolumeFactor = 0.5f;
    [SerializeField] private float maxSpeedVolumeFactor = 1f;

    [Header("Animations audio")]
    [SerializeField] private AudioSource animationAudioSource;
    [SerializeField] private AudioSource walkAudioSource;
    [SerializeField] private AudioClip walkSound_1;
    [SerializeField] private AudioClip walkSound_2;
    [SerializeField] private AudioClip runSound_1;
    [SerializeField] private AudioClip runSound_2;

    void Start()
    {
        legsAudioSources = new List<AudioSource>();
        foreach (Transform leg in spottyAI.SSC.Legs)
        {
            // Each leg source is created for its leg transform with an upward offset of 0.03.
            AudioSource legAudioSource = GameController.Audio.CreateAudioSource(leg.name + " footstep", leg, new Vector3(0f, 0.03f, 0f), false, 1f, 3f);
            // FindMatchingGroups can return several groups; only the first is used.
            legAudioSource.outputAudioMixerGroup = MonoSingleton<SoundManager>.Instance.playerMixer.FindMatchingGroups("Master")[0];
            legsAudioSources.Add(legAudioSource);
        }
        animationAudioSource = GameController.Audio.CreateAudioSource(transform.name + " animation", transform, new Vector3(0f, 0f, 0f), false, 1f, 3f);
        animationAudioSource.outputAudioMixerGroup = MonoSingleton<SoundManager>.Instance.playerMixer.FindMatchingGroups("Master")[0];
        walkAudioSource = GameController.Audio.CreateAudioSource(transform.name + " walk", transform, new Vector3(0f, 0f, 0f), false, 1f, 3f);
        walkAudioSource.outputAudioMixerGroup = MonoSingleton<SoundManager>.Instance.playerMixer.FindMatchingGroups("Master")[0];
        spottyAI.SSC.OnLegIsGroundedSoundAction += PlayFootstep;
    }

    void FixedUpdate()
    {
        // Gear speedState 1 counts as walking only above speed 0.5. State 2 gives WALKING2, 3
        // gives RUN1 and anything higher gives RUN2, while STAY needs speed below 0.5. Cases that
        // match none, such as gear 0 at speed 1, keep the previous move state.
        if(spottyAI.STC.CurrentGear.speedState == 1 && spottyAI.CurrentMoveSpeed > 0.5f) currentMoveState = MoveState.WALKING1;
        else if(spottyAI.STC.CurrentGear.speedState == 2) currentMoveState = MoveState.WALKING2;
        else if(spottyAI.STC.CurrentGear.speedState == 3) currentMoveState = MoveState.RUN1;
        else if(spottyAI.STC.CurrentGear.speedState > 3) currentMoveState = MoveState.RUN2;
        else if(spottyAI.CurrentMoveSpeed < 0.5f) currentMoveState = MoveState.STAY;
        PlayWalkSound(currentMoveState);
    }

    private void PlayFootstep(Transform targetLeg)
    {
        data = GetDataFromBelow();
        if(data == null) return;
        // Falls back to the first leg's source when targetLeg is not found in the leg list.
        AudioSource targetLegAudio = legsAudioSources[0];
        for(int i = 0; i < spottyAI.SSC.Legs.Count; i++)
            if(spottyAI.SSC.Legs[i] == targetLeg) targetLegAudio = legsAudioSources[i];
        volumeFactor = GetVolumeFactor();
        data.PlaySound(footstepSelectionMethod, SoundType.Footstep, volumeFactor, targetLegAudio);
    }

    private float GetVolumeFactor()
    {
        float currentMoveSpeed = spottyAI.CurrentMoveSpeed, maxMoveSpeed = SpottyTargetController.SpeedGear.GetMaxGear(spottyAI.STC.AvailableGears).maxMoveSpeed;
        // Mathf.Lerp clamps its fraction to 0..1. With the default factors, speed 2 against a
        // maximum of 4 gives 0.75, and any speed above the maximum gives 1.
        return Mathf.Lerp(minSpeedVolumeFactor, maxSpeedVolumeFactor, currentMoveSpeed/maxMoveSpeed);
    }

    private SurfaceData GetDataFromBelow()
    {
        if(!GameController.SurfaceDatabase)
        {
            Debug.LogWarning("No surface database found! can't play any footsteps...", this);
            return null;
        }
        // The ray starts 0.1 above the robot's origin and is cast 1 unit down, so it reaches
        // ground just under the pivot. Only layers in mask count.
        Ray ray = new Ray(transform.position + Vector3.up*0.1f, Vector3.down);
        return GameController.SurfaceDatabase.GetSurfaceData(ray, 1f, mask);
    }

    public void PlaySound(AudioClip clip)
    {
        if(clip == null) return;
        // Assigning and playing a clip stops whatever this source was playing. PlayOneShotSound
        // instead layers its clip over the current one without changing the assigned clip.
        animationAudioSource.clip = clip;
        animationAudioSource.Play();
    }

    public void PlayOneShotSound(AudioClip clip)
    {
        animationAudioSource.PlayOneShot(clip);
    }

    public void PlayWalkSound(MoveState moveState)
    {
        // A new walk clip is chosen only after the current one ends, so a gear change is heard at
        // the next restart. STAY starts nothing.
        if(walkAudioSource.isPlaying) return;
        float volume = GetVolumeFactor();
        // Walk sounds play at 35% of the speed factor; for example, a factor of 0.75 gives a
        // volume of 0.2625.
        walkAudioSource.volume = volume * 0.35f;
        if(moveState == MoveState.WALKING1)
        {
            walkAudioSource.clip = walkSound_1;
            walkAudioSource.Play();
        }
        else if(moveState == MoveState.WALKING2)
        {
            walkAudioSource.clip = walkSound_2;
            walkAudioSource.Play();
        }
        else if(moveState == MoveState.RUN1)
        {
            walkAudioSource.clip = runSound_1;
            walkAudioSource.Play();
        }
        else if(moveState == MoveState.RUN2)
        {
            walkAudioSource.clip = runSound_2;
            walkAudioSource.Play();
        }
    }
}
