/*
 * One HUD warning icon. Showing it triggers its animation, turns on the quest night alert and
 * starts a colour loop between targetColor and WarningIconsView's flashingColor. Hiding it plays
 * the hide trigger, turns the night alert off, ends the loop with a fade to translucent white, and
 * disables the animator after a delay. SetColor must be called before showing, so the loop uses
 * the intended colour.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class WarningIcon : MonoBehaviour
{
    [SerializeField]
    private WarningIconType iconType;
    [SerializeField]
    private Animator iconAnimator;
    private float disableAnimatorDelay = 2.0f;
    private Image image;

    private Color targetColor;
    private bool isShow;

    private Coroutine disableAnimatorCoroutine;

    public WarningIconType IconType => iconType;

    private void Start()
    {
        iconAnimator.enabled = false;
        // ChangeIconState does nothing until this has cached the Image.
        image = GetComponent<Image>();
    }

    public void ChangeIconState(bool value)
    {
        if (image == null)
        {
            return;
        }

        if (disableAnimatorCoroutine != null)
        {
            StopCoroutine(disableAnimatorCoroutine);
            disableAnimatorCoroutine = null;
        }

        if (value)
        {
            iconAnimator.enabled = true;
            // Clears the opposite trigger so a still-queued hide cannot fire right after the show.
            iconAnimator.ResetTrigger("HideIcon");
            iconAnimator.SetTrigger("ShowIcon");

            #region SetNightAlert
            if (!QuestDisplayer.Instance.NightAlertIsActive())
            {
                QuestDisplayer.Instance.SetNightAlert(true);
            }
            #endregion

            // Kills running tweens so repeated shows do not stack colour loops.
            image.DOKill();
            ChangeColor();
        }
        else
        {
            iconAnimator.ResetTrigger("ShowIcon");
            iconAnimator.SetTrigger("HideIcon");
            disableAnimatorCoroutine = StartCoroutine(DisableAnimatorOverTime());

            #region SetNightAlert
            if (QuestDisplayer.Instance.NightAlertIsActive())
            {
                QuestDisplayer.Instance.SetNightAlert(false);
            }
            #endregion
        }

        // The loop reads isShow only when a tween completes. After a hide, the current tween
        // finishes and then fades to white at 0.4 alpha.
        isShow = value;
    }

    /// <summary>
    /// Alternates a 1 s tween to targetColor with a 1 s tween to flashingColor for as long as
    /// isShow stays true.
    /// </summary>
    private void ChangeColor()
    {
        image.DOColor(targetColor, 1).OnComplete(ChangeColorHelper);
    }

    private void ChangeColorHelper()
    {
        if (isShow)
        {
            image.DOColor(WarningIconsView.Instance.flashingColor, 1).OnComplete(ChangeColor);
        }
        else
        {
            image.DOColor(new Color(1, 1, 1, 0.4f), 1);
        }
    }

    public void SetColor(Color value)
    {
        targetColor = value;
    }

    /// <summary>
    /// Uses scaled-time waits: disableAnimatorDelay, then as many seconds as the Length of the
    /// layer 0 clip-info array.
    /// </summary>
    private IEnumerator DisableAnimatorOverTime()
    {
        yield return new WaitForSeconds(disableAnimatorDelay);
        yield return new WaitForSeconds(iconAnimator.GetCurrentAnimatorClipInfo(0).Length);
        iconAnimator.enabled = false;
        disableAnimatorCoroutine = null;
    }
}
