using DG.Tweening;
using UnityEngine;

namespace Evlemex.OccupyMars.Minimap
{
    /// <summary>
    /// Opens and hides a minimap side panel by scaling it. Runs on unscaled time, so it works while
    /// the tablet pauses the game. A hidden panel ends inactive.
    /// </summary>
    public class TweenManagerMinimap : MonoBehaviour
    {
        [SerializeField] protected Transform panel;
        [SerializeField] protected float duration = 0.25f;
        [SerializeField] protected Ease easeType = Ease.OutQuad;
        [SerializeField] protected Vector3 hiddenScale = new Vector3(1f, 0f, 1f);

        protected Transform Panel => panel != null ? panel : transform;

        public bool IsOpen { get; private set; }

        public virtual void Open()
        {
            IsOpen = true;
            Panel.gameObject.SetActive(true);
            Panel.DOKill();
            Panel.localScale = hiddenScale;
            Panel.DOScale(Vector3.one, duration).SetUpdate(true).SetEase(easeType);
        }

        public virtual void Hide()
        {
            IsOpen = false;
            Panel.DOKill();
            if (!Panel.gameObject.activeInHierarchy)
                return;
            Panel.DOScale(hiddenScale, duration).SetUpdate(true).SetEase(easeType)
                .OnComplete(() =>
                {
                    // An Open during the hide keeps the panel shown.
                    if (!IsOpen)
                        Panel.gameObject.SetActive(false);
                });
        }
    }
}
