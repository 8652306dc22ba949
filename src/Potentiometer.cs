/*
 * Base class for a turnable knob that holds a float volume. It is driven either by UI buttons
 * (Canvas) or by the interact input (Interactable). In Canvas mode, doWhenMove runs every frame
 * between startUseByButton and stopUseByButton. In Interactable mode, doWhenMove runs once per
 * hold callback while no object is being dragged. doWhenMove and convertVolumeToRotation are empty
 * here; subclasses supply input handling and the knob pose, and Start calls
 * convertVolumeToRotation once to pose the knob.
 */
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Events;

public class Potentiometer : InteractableObject
{
    [System.Serializable]
    public class myFloatEvent : UnityEvent<float>
    {

    }

    [SerializeField]
    public myFloatEvent ToDoAfterChangeVolume;
    public float speed = 1;
    public bool isActive = true;

    public enum Axis
    {
        X,
        Y,
        Z
    }

    public Axis axis;

    public enum UseType
    {
        Canvas,
        Interactable
    }

    public UseType useType = UseType.Interactable;
    public float volume;

    protected Coroutine corUse;

    public virtual void Start()
    {
        convertVolumeToRotation();
    }

    protected virtual void doWhenMove()
    {

    }

    public virtual void startUseByButton()
    {
        if (useType == UseType.Canvas)
        {
            // Prevents a second loop from starting if the button event repeats.
            if (corUse == null)
            {
                corUse = StartCoroutine(useByButton());
            }
        }
    }

    protected virtual IEnumerator useByButton()
    {
        while (true)
        {
            doWhenMove();
            yield return null;
        }
    }

    public virtual void stopUseByButton()
    {
        if (useType == UseType.Canvas)
        {
            if (corUse != null)
            {
                StopCoroutine(corUse);
            }
            corUse = null;
        }
    }

    public override void OnInteractHold(PlayerEventHandler player)
    {
        if (!(GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active))
        {
            if (useType == UseType.Interactable)
            {
                base.OnInteractHold(player);
                doWhenMove();
            }
        }
    }

    public virtual void convertVolumeToRotation()
    {

    }
}
