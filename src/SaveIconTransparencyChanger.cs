/*
 * Plays the save icon once. Enable activates it and fades the group's alpha to fadeInAmount, then
 * to fadeOutAmount. Disable then sets alpha to fadeOutAmount and deactivates the object, ready for
 * the next Enable.
 */
using DG.Tweening;
using UnityEngine;

public class SaveIconTransparencyChanger : MonoBehaviour
{
    [SerializeField] private CanvasGroup fadingGroup;
    [SerializeField] private int fadeInAmount;
    [SerializeField] private int fadeOutAmount;
    [SerializeField] private float time;

    public void Enable()
    {
        gameObject.SetActive(true);
        FadeIn();
    }

    private void FadeIn()
    {
        fadingGroup.DOFade(fadeInAmount, time).OnComplete(FadeOut);
    }
    
    private void FadeOut()
    {
        fadingGroup.DOFade(fadeOutAmount, time).OnComplete(Disable);
    }

    public void Disable()
    {
        fadingGroup.alpha = fadeOutAmount;
        gameObject.SetActive(false);
    }
    
}
