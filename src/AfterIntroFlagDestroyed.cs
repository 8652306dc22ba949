/*
 * Re-arms a scripted chain of three trigger events (explosion, bootle, gridfloor) and clears
 * player radiation, and shows or hides a set of objects used after the intro. ResetEvents takes a
 * checkpoint and resets only the events that come after it, through three private reset methods.
 * Each reset clears the event's eventsTriggered flag, turns its trigger back on and puts its
 * objects and particles back to their start state, so the event can fire again.
 */
using System.Collections.Generic;
using Evlemex.OccupyMars.Radiation;
using UnityEngine;

public class AfterIntroFlagDestroyed : MonoBehaviour
{
    /// <summary>
    /// Objects toggled by SetActiveAfterIntro; null entries are skipped, not removed.
    /// </summary>
    public List<GameObject> effectsToEnableAfterIntro = new List<GameObject>();

    [Header("First Event Components: Explosion")]
    [SerializeField] private SimpleTriggerEvent eventOneTriggerEvent;
    [SerializeField] private Collider explosionEventColliderTrigger;
    [SerializeField] private List<ParticleSystem> explosionEventParticleSystems = new List<ParticleSystem>();
    [SerializeField] private GameObject firstEventHolder;
    [SerializeField] private GameObject secondEventHolder;

    [Header("Second Event Components: Bootle")]
    [SerializeField] private SimpleTriggerEvent eventTwoTriggerEvent;
    [SerializeField] private Collider bootleEventColliderTrigger;
    [SerializeField] private GameObject bootleToPush;
    [SerializeField] private Vector3 bootlePosition;
    [SerializeField] private Vector3 bootleRotation;
    [SerializeField] private List<GameObject> bootleEvents = new List<GameObject>();
    [SerializeField] private List<ParticleSystem> bootleEventsParticleSystems = new List<ParticleSystem>();

    [Header("Third Event Components: Gridfloor")]
    [SerializeField] private SimpleTriggerEvent eventThreeTriggerEvent;
    [SerializeField] private GameObject gridfloorEventColliderTrigger;
    [SerializeField] private GameObject gridfloorGameObject;
    [SerializeField] private Vector3 gridfloorStartPosition;


    //radiation
    [Header("Radiation Variables")]
    [SerializeField] private List<RadiationArea> radiationAreas = new List<RadiationArea>();
    /// <summary>
    /// The argument goes straight to SetActive, so true shows every non-null object in the list and
    /// false hides them.
    /// </summary>
    public void SetActiveAfterIntro(bool isIntro)
    {
        for (int i = 0; i < effectsToEnableAfterIntro.Count; i++)
        {
            if (effectsToEnableAfterIntro[i] != null)
            {
                effectsToEnableAfterIntro[i].SetActive(isIntro);
            }
        }
    }

    /// <summary>
    /// Calls ResetPlayerRadiation on each assigned area and skips null slots in the list.
    /// </summary>
    public void ResetRadiation()
    {
        foreach (var radiationArea in radiationAreas)
        {
            if (radiationArea != null)
            {
                radiationArea.ResetPlayerRadiation();
            }
        }
    }


    /// <summary>
    /// Earlier checkpoints reset more events. Start resets all three. CheckPointOne resets bootle
    /// and gridfloor. CheckPointTwo resets only gridfloor. CheckPointThree through CheckPointSix,
    /// and any other value, reset nothing.
    /// </summary>
    public void ResetEvents(SetupDestroyedBase.Checkpoint checkpoint)
    {
        switch (checkpoint)
        {
            case SetupDestroyedBase.Checkpoint.Start:
                ResetExplosionEvent();
                ResetBootleEvent();
                ResetGridFloorEvent();
                break;
            case SetupDestroyedBase.Checkpoint.CheckPointOne:
                ResetBootleEvent();
                ResetGridFloorEvent();
                break;
            case SetupDestroyedBase.Checkpoint.CheckPointTwo:
                ResetGridFloorEvent();
                break;
            case SetupDestroyedBase.Checkpoint.CheckPointThree:
                break;
            case SetupDestroyedBase.Checkpoint.CheckPointFour:
                break;
            case SetupDestroyedBase.Checkpoint.CheckPointFive:
                break;
            case SetupDestroyedBase.Checkpoint.CheckPointSix:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// None of these serialized references is null-checked, so every one must be assigned in the
    /// inspector or this throws.
    /// </summary>
    private void ResetExplosionEvent()
    {
        eventOneTriggerEvent.eventsTriggered = false;
        // Re-enabling the collider lets the trigger fire the explosion again once eventsTriggered
        // is false.
        explosionEventColliderTrigger.enabled = true;
        firstEventHolder.SetActive(false);
        secondEventHolder.SetActive(false);
        foreach (var ps in explosionEventParticleSystems)
        {
            // Clear drops live particles. Simulate(0, true, true) rewinds the system and its
            // children to time zero with a restart. Play then starts it fresh, so nothing from the
            // earlier run stays visible.
            ps.Clear();
            ps.Simulate(0, true, true);
            ps.Play();
        }
    }

    private void ResetBootleEvent()
    {
        eventTwoTriggerEvent.eventsTriggered = false;
        // The stored Euler angles in bootleRotation are turned into a quaternion. Position and
        // rotation are local, so they are relative to the object's parent.
        bootleToPush.transform.localPosition = bootlePosition;
        bootleToPush.transform.localRotation = Quaternion.Euler(bootleRotation);
        foreach (var item in bootleEvents)
        {
            // Every entry must be non-null; unlike SetActiveAfterIntro, this loop does not skip
            // nulls.
            item.SetActive(false);
        }

        foreach (var ps in bootleEventsParticleSystems)
        {
            ps.Clear();
            ps.Simulate(0, true, true);
            ps.Play();
        }
        // The trigger is re-enabled last, after the object and effects are back in their start
        // state.
        bootleEventColliderTrigger.enabled = true;
    }

    private void ResetGridFloorEvent()
    {
        eventThreeTriggerEvent.eventsTriggered = false;
        // This trigger is a GameObject, not a Collider, so it is re-armed by reactivating the
        // whole object.
        gridfloorEventColliderTrigger.SetActive(true);
        gridfloorGameObject.transform.localPosition = gridfloorStartPosition;
    }

    /// <summary>
    /// The ContextMenu entry lets the editor show the after-intro objects, the same as
    /// SetActiveAfterIntro(true).
    /// </summary>
    [ContextMenu("PathEventsEnabler")]
    public void PathEventsEnabler()
    {
        SetActiveAfterIntro(true);
    }
}
