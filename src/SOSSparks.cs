/*
 * On Start plays its particle system and loops the sparks clip on an AudioSource found on this
 * object or a parent, stops both after 15 seconds and disables this component 3 seconds later.
 */
using UnityEngine;

public class SOSSparks : MonoBehaviour
{
    public AudioClip sparks;

    AudioSource _as;
    ParticleSystem _ps;

    void Start()
    {
        _ps = GetComponent<ParticleSystem>();
        Play();

        _as = GetComponentInParent<AudioSource>();
        _as.clip = sparks;
        _as.loop = true;
        _as.Play();
    }

    void Play()
    {
        _ps.Play();
        Invoke("Stop", 15f);
    }

    void Stop()
    {
        _ps.Stop();
        _as.Stop();
        Invoke("Disable", 3f);
    }

    void Disable()
    {
        this.enabled = false;
    }
}
