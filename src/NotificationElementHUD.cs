/*
 * HUD notification that shows or hides its whole object with the flag, restarts the glow pulse
 * when shown, and asks the HUD panel to resize afterwards. Blink shows the marker temporarily with
 * a scale pulse, then restores the state it had before.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using Evlemex.OccupyMars.TechTree;
using Rewired.UI;
using LeTai.Asset.TranslucentImage;
using UnityEngine.EventSystems;
using UltimateSurvivalMod;
using TMPro;

public class NotificationElementHUD : NotificationElement
{
    #region  Arguments

    [SerializeField] TechTreeEnums.Category tech;
    [SerializeField] TextMeshProUGUI devPointLevelText;

    [SerializeField] NotificationPanelHUD resizer;
    [SerializeField] UnityEngine.UI.Image glowImage;

    [SerializeField] protected CanvasGroup imageCanvas;
    [SerializeField] protected float scaleTweenValue;

    private Coroutine blinkRoutine;

    #endregion

    #region Getter
    public TechTreeEnums.Category Tech { get => tech; }
    public TextMeshProUGUI DevPointLevelText { get => devPointLevelText; }
    #endregion

    public override void ChangeNotificationLook(bool isOn)
    {
        // Deactivates the whole object when off; the panel is resized in both cases.
        gameObject.SetActive(isOn);
        if (isOn)
        {
            DOTween.Kill(glowImageCanvas, false);
            pulsingTween();
        }
       
        
        resizer.ResizeNotificationHUDPanel();
    }

    public void Blink()
    {
        // State to restore after the blink; the marker is forced on meanwhile.
        bool currentState = isNotificationOn;

        // Stops an earlier blink so only one restores the state. The coroutine runs on
        // GameControllerSecond.Instance, so it does not depend on this object's active state,
        // which ChangeNotificationLook toggles.
        if (blinkRoutine != null) GameControllerSecond.Instance.StopCoroutine(blinkRoutine);
        RefreshNotificationStatus();
        ChangeNotificationLook(true);
        blinkRoutine = GameControllerSecond.Instance.StartCoroutine(blinkCoroutine(currentState));
    }

    public IEnumerator blinkCoroutine(bool state)
    {
        blinkTween(state);
        // 1.5 real seconds matches the two 0.75 s unscaled scale tweens, so the state is restored
        // as the pulse ends.
        yield return new WaitForSecondsRealtime(1.5f);
        ChangeNotificationLook(state);
    }

    [ContextMenu("Test Blink")]
    public void blinkTween(bool state)
    {
        Sequence blinkSequencer = DOTween.Sequence();
        // Scales up to scaleTweenValue on every axis, then back to one, on unscaled time.
        blinkSequencer.Append(gameObject.transform.DOScale(new Vector3(scaleTweenValue, scaleTweenValue, scaleTweenValue), 0.75f).SetUpdate(true));
        blinkSequencer.Append(gameObject.transform.DOScale(Vector3.one, 0.75f).SetUpdate(true));
    }
}
