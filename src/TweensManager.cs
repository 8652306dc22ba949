/*
 * Holds DOTween helpers for menu UI, mostly called with a target object. They cover hover
 * scale-ups and returns to scale 1, tab underlines, camera tilts, text colors, canvas fades, a
 * looping prompt pulse and credits start and end. All targets, durations and eases are inspector
 * fields. Start records the camera's resting rotation, which the rotate-to-default methods tween
 * back to.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;

public class TweensManager : MonoBehaviour
{
    [Header("Scale parameters")]
    [SerializeField]
    private float scaleValue;
    [SerializeField]
    private float scaleTimeValue;
    [SerializeField]
    private Ease easeType;

    [Header("Small Icons")]
    [SerializeField]
    private float scaleValueIcons;
    [SerializeField]
    private Ease easeTypeSmallIcons;

    [Header("Game Modes Buttons")]
    [SerializeField]
    private float scaleValueGameModes;
    [SerializeField]
    private float moveYValueGameModes;
    [SerializeField]
    private float scaleTimevalueGameModes;
    [SerializeField]
    private Ease easeTypeGameModes;

    [Header("Tabs Underline")]
    [SerializeField]
    private float underlineDuration;
    [SerializeField]
    private Ease underlineEaseType;

    [Header("Camera References")]
    [SerializeField]
    private Vector3 cameraRotationUp;
    [SerializeField]
    private Vector3 cameraRotationUpCredits;
    [SerializeField]
    private float cameraRotationDuration;
    [SerializeField]
    private Ease cameraRotationEase;
    private float cameraPositionDefaultX;
    [SerializeField]
    private GameObject cameraGameObject;
    /// <summary>
    /// Captured once in Start, and Vector3.zero until then.
    /// </summary>
    private Vector3 cameraRotationDefault;
    [Header("Tab Selection colors")]
    [SerializeField]
    private Color deselectColor;
    [SerializeField]
    private Color selectColor;

    [Header("Fading Tweens")]
    [SerializeField]
    private float fadeDuration;
    [SerializeField]
    private Ease fadeEasing;


    [Header("Game Modes Buttons")]
    [SerializeField]
    private CanvasGroup pressKeyText;
    [SerializeField]
    private float alphaDuration;
    [SerializeField]
    private float minAlpha;

    [Space]
    [SerializeField]
    private CreditsMainMenu creditsText;

    // Use this for initialization
    void Start()
    {
        // With no camera assigned, cameraRotationDefault stays at zero.
        if (cameraGameObject == null)
        {
            return;
        }

        cameraRotationDefault = cameraGameObject.transform.eulerAngles;
    }


    public void ScaleUpTween(GameObject targetObject)
    {

        // The Vector2 converts to a Vector3 with z set to 0, so the z scale also tweens to 0.
        targetObject.transform.DOScale(new Vector2(scaleValue, scaleValue), scaleTimeValue).SetEase(easeType);

    }

    public void ScaleToDefault(GameObject targetObject)
    {

        targetObject.transform.DOScale(new Vector2(1, 1), scaleTimeValue).SetEase(easeType);

    }

    public void ScaleUpTweenSmallICons(GameObject targetObject)
    {

        // Stretches only horizontally: x goes to scaleValueIcons while y stays 1. It reuses
        // scaleTimeValue rather than a separate icon duration.
        targetObject.transform.DOScale(new Vector2(scaleValueIcons, 1), scaleTimeValue).SetEase(easeTypeSmallIcons);

    }

    public void ScaleToDefaultTweenSmallICons(GameObject targetObject)
    {

        targetObject.transform.DOScale(new Vector2(1, 1), scaleTimeValue).SetEase(easeTypeSmallIcons);

    }

    public void HoverGameModeButtons(GameObject targetObject)
    {
        // The scale and the local Y move start together with the same duration. Only the scale
        // gets easeTypeGameModes, and the move uses DOTween's default ease.
        targetObject.transform.DOScale(new Vector2(scaleValueGameModes, scaleValueGameModes), scaleTimevalueGameModes).SetEase(easeTypeGameModes);
        targetObject.transform.DOLocalMoveY(moveYValueGameModes, scaleTimevalueGameModes);
    }

    public void DefaultGameModeButtons(GameObject targetObject)
    {
        targetObject.transform.DOScale(new Vector2(1, 1), scaleTimevalueGameModes).SetEase(easeTypeGameModes);
        // Returns to local Y 0, so the button's resting position must be y 0.
        targetObject.transform.DOLocalMoveY(0, scaleTimevalueGameModes);
    }

    public void underlineOnSelected(GameObject targetObject)
    {
        // A zero-duration tween snaps the width to 0, so the grow always starts empty.
        // SetUpdate(true) runs both tweens on unscaled time, so they still play when
        // Time.timeScale is 0.
        targetObject.transform.DOScaleX(0, 0).SetUpdate(true);
        targetObject.transform.DOScaleX(1, underlineDuration).SetEase(underlineEaseType).SetUpdate(true);
    }

    public void underlineOnDeseleted(GameObject targetObject)
    {
        targetObject.transform.DOScaleX(0, underlineDuration).SetEase(underlineEaseType).SetUpdate(true);
    }

    public void cameraRotateUp(GameObject targetObject)
    {

        targetObject.transform.DOLocalRotate(cameraRotationUp, cameraRotationDuration).SetEase(cameraRotationEase);
    }

    /// <summary>
    /// These parameterless wrappers target the serialized cameraGameObject, so they need it
    /// assigned.
    /// </summary>
    public void cameraRotateUpFreeplay()
    {
        cameraRotateUp(cameraGameObject);
    }

    public void cameraRotateToDefault()
    {
        cameraRotateToDefault(cameraGameObject);
    }

    public void cameraRotateUpCredits()
    {
        cameraRotateUpCredits(cameraGameObject);
    }

    public void cameraRotateUpCredits(GameObject targetObject)
    {
        targetObject.transform.DOLocalRotate(cameraRotationUpCredits, cameraRotationDuration).SetEase(cameraRotationEase);
    }

    public void cameraRotateToDefault(GameObject targetObject)
    {
        // Tweens back to the angles captured in Start.
        targetObject.transform.DOLocalRotate(cameraRotationDefault, cameraRotationDuration).SetEase(cameraRotationEase);
    }

    public void changeTextColor(TextMeshProUGUI targetObject)
    {
        // The color is set instantly, without a tween.
        targetObject.color = selectColor;
    }

    public void changeDefaultColor(TextMeshProUGUI targetObject)
    {
        targetObject.color = deselectColor;
    }

    public void FadingOut(CanvasGroup targetObject)
    {
        // Only the CanvasGroup alpha is tweened. interactable and blocksRaycasts are left as they
        // are.
        targetObject.DOFade(0f, fadeDuration).SetEase(fadeEasing);
    }

    public void FadingIn(CanvasGroup targetObject)
    {
        targetObject.DOFade(1f, fadeDuration).SetEase(fadeEasing);
    }

    public void PulsingAlphaText()
    {
        // Kills any running tween on the group first, so repeated calls don't stack pulses. The
        // alpha then swings forever between its current value and minAlpha (-1 loops, Yoyo) on
        // unscaled time.
        pressKeyText.DOKill();
       pressKeyText.DOFade(minAlpha, alphaDuration).SetUpdate(true).SetLoops(-1, LoopType.Yoyo);
    }

    public void CreditsOnStart()
    {
        // Forwards to the credits component, so creditsText must be assigned.
        creditsText.OnStart();
    }

    public void CreditsOnEnd()
    {
        creditsText.OnEnd();
    }

}
