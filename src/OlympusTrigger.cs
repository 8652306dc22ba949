/*
 * Starts priority music while the local player is inside a spherical trigger and stops it when
 * they leave. While the player is inside, the trigger subscribes to world shift events, so its
 * collider is switched off for the duration of a shift and back on afterwards. Leaving or
 * destruction unsubscribes.
 */
using MapMagic;
using UltimateSurvival;
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

public class OlympusTrigger : MonoBehaviour
{
    [SerializeField]
    private MusicPlayer musicPlayer;

    private SphereCollider triggerCollider;

    private bool wasAddedToEvent;
    private bool worldShift;


    private void Start()
    {
        this.triggerCollider = this.transform.GetComponent<SphereCollider>();
        this.CheckIfIn();
    }

    /// <summary>
    /// Covers a player already within localScale.x of the center when the object starts, using the
    /// scale as the radius.
    /// </summary>
    private void CheckIfIn()
    {
        if (Vector3.Distance(GameController.LocalPlayer.transform.position, this.transform.position) <=
            this.transform.localScale.x)
        {
            this.EnteredInTrigger();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == Values.LayerValue.PLAYER_LAYER)
        {
            this.EnteredInTrigger();
        }
    }

    private void EnteredInTrigger()
    {
        // The flag keeps the start-time check and a trigger entry from subscribing twice; music is
        // requested on every entry.
        if (!this.wasAddedToEvent)
        {
            WorldShifter.OnWorldShiftedStart += this.WorldShiftStart;
            WorldShifter.OnWorldShiftedEnd += this.WorldShiftEnd;
            this.wasAddedToEvent = true;
        }

        MonoSingleton<SoundManager>.Instance.PlayPriorityMusic(SoundManager.Instance.musicAudio,
            SoundManager.Instance.musicClips, this.musicPlayer);
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer != Values.LayerValue.PLAYER_LAYER)
            return;

        WorldShifter.OnWorldShiftedStart -= this.WorldShiftStart;
        WorldShifter.OnWorldShiftedEnd -= this.WorldShiftEnd;
        this.wasAddedToEvent = false;
        this.musicPlayer.MusicFinished();
    }

    private void WorldShiftStart(Vector2 shift)
    {
        this.triggerCollider.enabled = false;
        this.worldShift = true;
    }

    private void WorldShiftEnd(Vector2 shift)
    {
        this.worldShift = false;
        this.triggerCollider.enabled = true;
    }

    /// <summary>
    /// Unsubscribes so the static events don't call into a destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        WorldShifter.OnWorldShiftedStart -= this.WorldShiftStart;
        WorldShifter.OnWorldShiftedEnd -= this.WorldShiftEnd;
    }
}
