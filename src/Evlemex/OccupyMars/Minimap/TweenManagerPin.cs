using DG.Tweening;
using UnityEngine;

namespace Evlemex.OccupyMars.Minimap
{
    /// <summary>
    /// Enlarges a map pin while the cursor is over it and brings it back when it leaves.
    /// </summary>
    public class TweenManagerPin : MonoBehaviour
    {
        [SerializeField] private Transform pin;
        [SerializeField] private float hoverScale = 1.3f;
        [SerializeField] private float duration = 0.15f;
        [SerializeField] private Ease easeType = Ease.OutQuad;

        private Vector3 baseScale;
        private bool baseScaleKnown;
        private bool hovered;

        private Transform Pin => pin != null ? pin : transform;

        private void Awake()
        {
            KeepBaseScale();
        }

        private void KeepBaseScale()
        {
            if (baseScaleKnown)
                return;
            baseScale = Pin.localScale;
            baseScaleKnown = true;
        }

        public void OnHoverTween()
        {
            // Repeated hovers on the same pin keep the running tween.
            if (hovered)
                return;
            KeepBaseScale();
            hovered = true;
            Pin.DOKill();
            Pin.DOScale(baseScale * hoverScale, duration).SetUpdate(true).SetEase(easeType);
        }

        public void OnExit()
        {
            if (!hovered)
                return;
            hovered = false;
            Pin.DOKill();
            Pin.DOScale(baseScale, duration).SetUpdate(true).SetEase(easeType);
        }
    }
}
