/*
 * Plays an interface sound for four UI events: pointer enter, pointer click, submit and select.
 * Each handler passes the SoundManager singleton's interfaceSounds and interfaceClips to PlayClip.
 * It adds its own index, set in the inspector, which picks the clip for that event.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UltimateSurvival;

public class ButtonAudioMainMenu : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, ISubmitHandler, ISelectHandler
{
    [SerializeField] private int onPointerEnterSoundIndex;
    [SerializeField] private int onPointerClickSoundIndex;
    [SerializeField] private int onSubmitSountIndex;
    [SerializeField] private int onSelectSoundIndex;
    public void OnPointerEnter(PointerEventData ped)
    {
        MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds
                                                ,MonoSingleton<SoundManager>.Instance.interfaceClips, onPointerEnterSoundIndex);

    }

    /// <summary>
    /// A mouse click arrives here and not in OnSubmit, so a mouse click and a keyboard or gamepad
    /// confirm can be given different sounds.
    /// </summary>
    public void OnPointerClick(PointerEventData ped)
    {
        MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds
                                                   , MonoSingleton<SoundManager>.Instance.interfaceClips, onPointerClickSoundIndex);
    }

    public void OnSubmit(BaseEventData eventData)
    {
        MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds
                                                   , MonoSingleton<SoundManager>.Instance.interfaceClips, onSubmitSountIndex);
    }

    /// <summary>
    /// Select fires when the EventSystem moves focus to this object, for example through keyboard
    /// or gamepad navigation.
    /// </summary>
    public void OnSelect(BaseEventData eventData)
    {
        MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds
                                                   ,MonoSingleton<SoundManager>.Instance.interfaceClips, onSelectSoundIndex);
    }
}
