/*
 * Fades the frame sprite's alpha toward targetAlpha and back endlessly while enabled; disabling
 * stops and discards the tween.
 */
using UnityEngine;
using DG.Tweening;

public class Glowing : MonoBehaviour
{
    [SerializeField]
    private SpriteRenderer frame;

    [SerializeField]
    private float targetAlpha;
    [SerializeField]
    private float animationDuration;

    private Tween colorTween;

    private void OnEnable()
    {
       DoGlow();
    }

    private void OnDisable()
    {
        // Rewinding before killing puts the frame back to its starting colour, so the next
        // OnEnable fades from the original alpha.
        colorTween?.Rewind();
        colorTween?.Kill();
        colorTween = null;
    }

    private void DoGlow()
    {
        Color currentColor = frame.color;
        Color newColor = new Color(currentColor.r, currentColor.g, currentColor.b, currentColor.a);
        newColor.a = targetAlpha;

        colorTween = frame.DOColor(newColor, animationDuration).SetLoops(-1, LoopType.Yoyo);
        colorTween.Restart();
    }
}
