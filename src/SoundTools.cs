/*
 * Plays a three-part tool sound on the attached AudioSource: a start clip, a randomly chosen
 * looping clip, then an end clip. Play must be called repeatedly while the tool runs; each call
 * pushes back a timer, and when calls stop for disableTime seconds StopSounds switches to the end
 * clip. Update watches clip time to swap start for loop and to stop and disable the component
 * after the end clip.
 */
using UnityEngine;
using UltimateSurvival;

public class SoundTools : MonoBehaviour
{
   

    [Header("Spawarka")]
    public AudioClip StartWelder;
    public AudioClip[] WelderLoop;
    public AudioClip EndWelder;

    [Header("Młot pneumatyczny")]
    
    public AudioClip StartDrill;
    public AudioClip[] DrillLoop;
    public AudioClip EndDrill;

    [Header("Szlifierka")]

    public AudioClip StartGrinder;
    public AudioClip[] GrinderLoop;
    public AudioClip EndGrinder;

    private AudioSource _source;


    private AudioClip sartToPlay;
    private AudioClip EndToPlay;
    private AudioClip[] loopList;

    private float ClipTime;

    private float disableTime;

    void Start()
    {
        _source = GetComponent<AudioSource>();
        _source.outputAudioMixerGroup = SoundManager.Instance.toolsMixer.FindMatchingGroups("Master")[0];

        // Disabled until Play so Update does not poll the source while idle.
        enabled = false;
    }

    public void Play(SoundType _type)
    {
        enabled = true;

        switch (_type)
        {
            case SoundType.Welder:

                sartToPlay = StartWelder;
                loopList = WelderLoop;
                EndToPlay = EndWelder;
                // Seconds without another Play call before the end clip starts.
                disableTime = 1.4f;
                PlaySounds();


            

                break;

            case SoundType.HandDrill:

                sartToPlay = StartDrill;
                loopList = DrillLoop;
                EndToPlay = EndDrill;
                disableTime = 1.4f;
                PlaySounds();

              

                break;

            case SoundType.Grinder:
                sartToPlay = StartGrinder;
                loopList = GrinderLoop;
                EndToPlay = EndGrinder;
                disableTime = 0.33f;
                PlaySounds();

                break;

            default:
                break;
        }


      
    }


    private void PlaySounds()
    {
        // Nothing is restarted while a clip plays; during the end clip a new call only schedules
        // the end clip again.
        if (!_source.isPlaying)
        {
            _source.clip = sartToPlay;
            ClipTime = _source.clip.length;
            _source.Play();
          
        }

        // Rescheduling on each call keeps the loop going while calls come faster than disableTime.
        CancelInvoke("StopSounds");

        Invoke("StopSounds", disableTime);
    }

    void Update()
    {
        if (_source.isPlaying)
        {
            if (_source.clip == sartToPlay)
            {
                // ClipTime holds the start clip's length; the loop takes over once within 0.1 s of
                // its end.
                if (_source.time >= ClipTime - 0.1f)
                {
                    _source.clip = TakeLoopSound();
                    _source.loop = true;
                    _source.Play();
                }
            }
            else if (_source.clip == EndToPlay)
            {
                // ClipTime now holds the end clip's length, set in StopSounds.
                if (_source.time >= ClipTime - 0.1f)
                {
                    _source.Stop();
                    enabled = false;
                }
            }
        }
    }

    AudioClip TakeLoopSound()
    {
        return loopList[UnityEngine.Random.Range(0, loopList.Length)];
    }
    void StopSounds()
    {
        if (_source.loop)
        {
            _source.loop = false;
        }

        _source.clip = EndToPlay;
        ClipTime = _source.clip.length;
        _source.Play();
    }
}
