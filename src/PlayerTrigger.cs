/*
 * Raises inspector events when a player-tagged collider enters or leaves this trigger, split into
 * on-foot player events and rover events. It also offers methods to start and stop priority music.
 */
using System;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Events;

public class PlayerTrigger : MonoBehaviour
{
    public bool playerCheck = true;
    public bool roverCheck;

    public UnityEvent OnPlayerEnter, OnPlayerExit;
    [SerializeField]
    private RoverCheck onRoverEnter, onRoverExit;

    private bool isVisible;

    [SerializeField]
    private MusicPlayer musicPlayer;

    protected void OnTriggerEnter(Collider other)
    {
        // On-foot events need both the Player tag and a CCDrivenController on the collider's own
        // object.
        if (playerCheck && other.gameObject.CompareTag("Player") &&
            other.gameObject.GetComponent<CCDrivenController>())
        {
            if (this.OnPlayerEnter != null)
                this.OnPlayerEnter.Invoke();
        }

        // Rover events need the Player tag and a RoverData on the collider or a parent; with both
        // flags set, one collider can fire both kinds.
        if (roverCheck && other.gameObject.CompareTag("Player"))
        {
            var go = other.gameObject.GetComponentInParent<RoverData>();
            if (go)
            {
                this.onRoverEnter.Invoke(go);
            }
        }
    }

    protected void OnTriggerExit(Collider other)
    {
        if (playerCheck && other.gameObject.CompareTag("Player") &&
            other.gameObject.GetComponent<CCDrivenController>())
        {
            if (this.OnPlayerExit != null)
                this.OnPlayerExit.Invoke();
        }

        if (roverCheck && other.gameObject.CompareTag("Player"))
        {
            var go = other.gameObject.GetComponentInParent<RoverData>();
            if (go)
            {
                this.onRoverExit.Invoke(go);
            }
        }
    }

    public void StartPlayingMusic()
    {
        MonoSingleton<SoundManager>.Instance.PlayPriorityMusic(SoundManager.Instance.musicAudio,
            SoundManager.Instance.musicClips, this.musicPlayer);
    }

    /// <summary>
    /// The argument is not read; this trigger's own music player is stopped.
    /// </summary>
    public void StopPlayingMusic(PlayerTrigger playerTrigger)
    {
        this.musicPlayer.MusicFinished();
    }
    
    /// <summary>
    /// A concrete subclass lets Unity serialize an event with a RoverData argument in the
    /// inspector.
    /// </summary>
    [System.Serializable]
    public class RoverCheck : UnityEvent<RoverData>
    {
    }
}
