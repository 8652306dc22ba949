/*
 * Plays the interface hover sound (clip 0) on pointer enter and the press sound (clip 3) on
 * pointer down, through EventTrigger entries added in Start and through the IPointerEnterHandler
 * and IPointerDownHandler methods.
 */
using UnityEngine;
using UltimateSurvival;
using UnityEngine.EventSystems;

public class ButtonBehaviour : MonoBehaviour, IPointerEnterHandler,IPointerDownHandler
{
    private void Start()
    {
       
        // An existing EventTrigger is reused and its entries are kept; the new entries are
        // appended once per Start.
        EventTrigger trigger = GetComponent<EventTrigger>();
        if (!trigger)
        {
            trigger = gameObject.AddComponent<EventTrigger>();
        }

        EventTrigger.Entry pointerDown = new EventTrigger.Entry();
        pointerDown.eventID = EventTriggerType.PointerDown;
        pointerDown.callback.AddListener(data => MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, MonoSingleton<SoundManager>.Instance.interfaceClips,3));
        trigger.triggers.Add(pointerDown);

        EventTrigger.Entry movingObj = new EventTrigger.Entry();
        movingObj.eventID = EventTriggerType.PointerEnter;
        movingObj.callback.AddListener(data => MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, MonoSingleton<SoundManager>.Instance.interfaceClips, 0));
        trigger.triggers.Add(movingObj);
    }

    /// <summary>
    /// Called by the EventSystem directly because the class implements the handler interfaces,
    /// separately from the trigger entries.
    /// </summary>
    public void OnPointerEnter(PointerEventData ped)
    {
        MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, MonoSingleton<SoundManager>.Instance.interfaceClips, 0);
    }

    public void OnPointerDown(PointerEventData ped)
    {
        MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, MonoSingleton<SoundManager>.Instance.interfaceClips, 3);
    }
}
