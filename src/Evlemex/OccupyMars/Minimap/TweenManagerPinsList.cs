using DG.Tweening;
using UnityEngine;

namespace Evlemex.OccupyMars.Minimap
{
    /// <summary>
    /// The pins list's panel tween, plus the arrow of its toggle button that turns over each time
    /// the list changes state.
    /// </summary>
    public class TweenManagerPinsList : TweenManagerMinimap
    {
        [SerializeField] private Transform stateArrow;
        [SerializeField] private float arrowDuration = 0.2f;

        private bool arrowTurned;

        public void ChangePinListState()
        {
            arrowTurned = !arrowTurned;
            if (stateArrow == null)
                return;
            stateArrow.DOKill();
            stateArrow.DOLocalRotate(new Vector3(0f, 0f, arrowTurned ? 180f : 0f), arrowDuration).SetUpdate(true).SetEase(easeType);
        }
    }
}
