/*
 * Follows the local player with a sphere trigger and collects nearby interactable objects that let
 * this manager drive their outline. A looping coroutine re-checks that list every half second.
 * ENABLE_HUD_INTERACTABLES decides the mode: with 0 the outlines stay on continuously, and with 1
 * a button press turns them on for five seconds. A forced outline takes precedence over both
 * modes. In every case an object is outlined only while its own outline condition holds.
 */
using System.Collections;
using System.Collections.Generic;
using Evlemex.OccupyMars;
using UnityEngine;
using UltimateSurvival;
using UltimateSurvivalMod;
using InteractableObject = UltimateSurvival.InteractableObject;
using GameSettings = Evlemex.OccupyMars.GameSettings;

public class InteractablesManager : PointersManager
{
    [SerializeField] private SphereCollider trigger = default;
    private List<InteractableObject> interactables = new List<InteractableObject>();
    private Coroutine lightInteractablesCoroutine;
    private Coroutine updateOutlineCoroutine;

    private bool buttonClickActive;

    /// <summary>
    /// A setting of 0 means continuous outlines; the base class reads this on enable.
    /// </summary>
    protected override bool ArePointersActive => GameSettings.Values.Interface.ENABLE_HUD_INTERACTABLES == 0 ;

    private bool canLightOnButtonClick => GameSettings.Values.Interface.ENABLE_HUD_INTERACTABLES == 1;

    public List<InteractableObject> Interactables
    {
        get
        {
            // Prunes destroyed objects, which compare equal to null in Unity. The index steps back
            // because RemoveAt shifts later items down. With [a, null, b], removing index 1 moves
            // b to index 1, and i-- makes the loop check index 1 again.
            for (int i = 0; i < interactables.Count; i++)
            {
                if (interactables[i] == null)
                {
                    interactables.RemoveAt(i);
                    i--;
                }
            }
            return interactables;
        }
    }

    protected override void OnEnable()
    {
        if (this.lightInteractablesCoroutine != null)
        {
            StopCoroutine(this.lightInteractablesCoroutine);
            this.lightInteractablesCoroutine = null;
        }

        // The radius is read only on enable, so a changed range setting takes effect on the next
        // enable.
        trigger.radius = GameSettings.Values.Interface.INTERACTABLES_DETECTION_RANGE;

        // Stops any earlier loop first, so two outline loops never run at once.
        if (updateOutlineCoroutine != null)
        {
            StopCoroutine(updateOutlineCoroutine);
        }
        updateOutlineCoroutine = StartCoroutine(UpdateOutline());

        base.OnEnable();
    }

    protected override void SetPointersActive(bool active)
    {
        //does nothing currently
    }

    private void Update()
    {
        // Keeps the trigger sphere centred on the player every frame.
        transform.position = GameController.LocalPlayer.transform.position;

        if (this.canLightOnButtonClick)
        {
            this.TryLightInteractablesOnButtonClick();
        }
    }

    public bool TryLightInteractablesOnButtonClick()
    {
        // While a five-second window is running, further presses are ignored instead of restarting
        // it.
        if (this.lightInteractablesCoroutine != null)
        {
            return false;
        }

        if (!GameControllerSecond.RewiredInput.inputVarPlayerMovement.toggleInteractablesOutline)
        {
            return false;
        }

        this.lightInteractablesCoroutine = StartCoroutine(this.LightInteractablesOnButtonClick());
        return true;
    }

    private IEnumerator LightInteractablesOnButtonClick()
    {
        this.buttonClickActive = true;
        // WaitForSeconds uses scaled time, so the window stretches or freezes with Time.timeScale.
        yield return new WaitForSeconds(5f);
        this.buttonClickActive = false;

        this.lightInteractablesCoroutine = null;
    }

    private void OnDisable()
    {
        if (this.lightInteractablesCoroutine != null)
        {
            StopCoroutine(this.lightInteractablesCoroutine);
            this.lightInteractablesCoroutine = null;
        }

        buttonClickActive = false;
        if (updateOutlineCoroutine != null)
        {
            StopCoroutine(updateOutlineCoroutine);
            updateOutlineCoroutine = null;
        }
        // The outline loop no longer runs after being stopped, so every tracked outline is
        // switched off here explicitly.
        foreach (var interactable in Interactables)
        {
            interactable.ToggleOutline(false);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        InteractableObject obj;

        // Looks on the collider's own object first, then up its parents.
        if (!other.TryGetComponent(out obj))
        {
            obj = other.GetComponentInParent<InteractableObject>();
        }
        
        
        if (obj != null && obj.ManageOutlineByManager)
        {
            interactables.Add(obj);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        InteractableObject obj = other.GetComponentInParent<InteractableObject>();
        if (obj != null && obj.ManageOutlineByManager)
        {
            interactables.Remove(obj);
            obj.ToggleOutline(false);
        }
    }

    private IEnumerator UpdateOutline()
    {
        while (true)
        {
            foreach (var interactable in Interactables)
            {
                // Blueprints get their range check on every tick, whatever the outline mode.
                if (interactable is Blueprint bp)
                {
                    bp.PlayerInRangeOutlineCheck();
                }

                // Checks run in priority order: forced outline, then continuous mode, then the
                // button window. If none applies, the outline is turned off.
                if (interactable.ForceOutline())
                {
                    CheckingObjectCondition(interactable);
                    continue;
                }

                if (ArePointersActive)
                {
                    CheckingObjectCondition(interactable);
                    continue;
                }

                if (this.canLightOnButtonClick && this.buttonClickActive)
                {
                    this.CheckingObjectCondition(interactable);
                    continue;
                }

                interactable.ToggleOutline(false);
            }

            yield return new WaitForSeconds(0.5f);
        }
    }

    private void CheckingObjectCondition(InteractableObject interactable)
    {
        if (interactable.CheckOutlineCondition())
        {
            interactable.ToggleOutline(true);
            return;
        }

        interactable.ToggleOutline(false);
    }
}
