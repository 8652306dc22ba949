/*
 * Arrow button that sends +1 or -1 through onValueChanged, depending on its Direction. A submit or
 * a submit-hold event sends one step. Holding the pointer down starts a coroutine that steps once,
 * pauses, then steps every frame until pointer up stops it. ISubmitHoldHandler lets event-system
 * code deliver submit-hold events to such handlers.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;



public interface ISubmitHoldHandler : IEventSystemHandler{
    void OnSubmitHold();
    void OnSubmitHoldDown();
}

public class ValueArrow : Button, ISubmitHoldHandler {
    [SerializeField] protected Direction direction;
    /// <summary>
    /// Holds the only auto-repeat coroutine; each pointer down stops the previous one before
    /// starting another.
    /// </summary>
    protected Coroutine changeCor;


    [Serializable] public class OnValueChanged : UnityEvent<int> { }
    [SerializeField] public OnValueChanged onValueChanged;

    public enum Direction { 
        UP, 
        DOWN
    }
    public void OnSubmitHold() {
        if (direction == Direction.UP) {
            onValueChanged.Invoke(1);
        }
        else {
            onValueChanged.Invoke(-1);
        }
    }

    /// <summary>
    /// Button's normal submit handling runs first, then one step is sent.
    /// </summary>
    public override void OnSubmit(BaseEventData eventData) {
        base.OnSubmit(eventData);
        if (direction == Direction.UP) {
            onValueChanged.Invoke(1);
        }
        else {
            onValueChanged.Invoke(-1);
        }
    }

    public override void OnPointerDown(PointerEventData eventData) {
        base.OnPointerDown(eventData);
        if (direction == Direction.UP) {
            if (changeCor != null) {
                StopCoroutine(changeCor);
            }
            changeCor = StartCoroutine(NumberChangingDirectionUp());
        }
        else {
            if (changeCor != null) {
                StopCoroutine(changeCor);
            }
            changeCor = StartCoroutine(NumberChangingDirectionDown());
        }
    }
    public override void OnPointerUp(PointerEventData eventData) {
        base.OnPointerUp(eventData);
        if (changeCor != null) {
            StopCoroutine(changeCor);
        }
        changeCor = null;
    }

    /// <summary>
    /// Trace: frame 0 steps once, frames 1 to 9 only raise numberFrames from 0 to 9, and from frame
    /// 10 on numberFrames &gt; 8 holds, so a step is sent every frame. The loop never ends by
    /// itself and relies on OnPointerUp or a new pointer down to stop it.
    /// </summary>
    protected virtual IEnumerator NumberChangingDirectionUp() {
        bool firstFrame = true;
        int numberFrames = 0;
        while (true) {
            if (firstFrame || numberFrames > 8) {
                firstFrame = false;
                onValueChanged.Invoke(1);
            }
            else {
                numberFrames++;
            }
            yield return null;
        }
    }
    /// <summary>
    /// Same timing as the upward loop, sending -1 instead.
    /// </summary>
    protected virtual IEnumerator NumberChangingDirectionDown() {
        bool firstFrame = true;
        int numberFrames = 0;
        while (true) {
            if (firstFrame || numberFrames > 8) {
                firstFrame = false;
                onValueChanged.Invoke(-1);
            }
            else {
                numberFrames++;
            }
            yield return null;
        }
    }

    public void OnSubmitHoldDown() {
        
    }
}
