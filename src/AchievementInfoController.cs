/*
 * Fades an info panel's CanvasGroup in when the element is hovered or selected, and out when the
 * pointer leaves or it is deselected, using DOTween tweens. The fadingInInfo field holds a running
 * fade-in, so a fade-out can cut that fade-in short.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using DG.Tweening;

public class AchievementInfoController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{
    [SerializeField] private CanvasGroup fadingGroupInfo;
    [SerializeField] private int fadeOutAmount;
    [SerializeField] private int fadeInAmount = 1;

    [SerializeField] private float time = 0.5f;

    private Tween fadingInInfo;

    public void FadeInInfo()
    {
        fadingInInfo = fadingGroupInfo.DOFade(fadeInAmount, time).OnComplete(() =>
        {
            fadingInInfo.Kill();
            fadingInInfo = null;
        });
    }
    public void FadeOutInfo()
    {
        // While a fade-in is still running, the alpha is snapped to fadeOutAmount and that tween
        // is killed, instead of starting a competing fade-out.
        if(fadingInInfo != null)
        {
            DisableInfo();
            fadingInInfo.Kill();
            return;
        }

        fadingGroupInfo.DOFade(fadeOutAmount, time).OnComplete(() =>
        {
            // A fade-out that finishes after a new fade-in has started leaves the alpha alone.
            if(fadingInInfo != null)
            {
                return;
            }
            DisableInfo();
                
        });
    }
    public void DisableInfo()
    {
        fadingGroupInfo.alpha = fadeOutAmount;
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        FadeInInfo();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        FadeOutInfo();
    }

    public void OnSelect(BaseEventData eventData)
    {
        FadeInInfo();
    }

    public void OnDeselect(BaseEventData eventData)
    {
        FadeOutInfo();
    }
}
