/*
 * Selectable that passes selection on to two serialized UnityEvents, one frame late. The second
 * event also carries the configurable IntParam.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIOnSelectInvoker : Selectable {
    [SerializeField] protected OnSelectUnityEvent OnSelectEvent;
    [SerializeField] protected OnSelectUnityEventInt OnSelectEventInt;
    [SerializeField] protected int intParam;

    public int IntParam {
        get => intParam;
        set => intParam = value;
    }


    public override void OnSelect(BaseEventData eventData) {
        // The base OnSelect is not called; only the delayed callbacks run.
        StartCoroutine(WaitAndSelect(eventData));
    }
    protected virtual IEnumerator WaitAndSelect(BaseEventData eventData) {
        // Waits one frame, so listeners see the selection after the current event has finished
        // being processed.
        yield return null;

        if (OnSelectEvent != null) {
            OnSelectEvent.Invoke(eventData);
        }
        if (OnSelectEventInt != null) {
            OnSelectEventInt.Invoke(eventData, intParam);
        }
    }


    [System.Serializable]
    public class OnSelectUnityEvent : UnityEvent<BaseEventData> { }

    [System.Serializable]
    public class OnSelectUnityEventInt : UnityEvent<BaseEventData, int> { }
}
