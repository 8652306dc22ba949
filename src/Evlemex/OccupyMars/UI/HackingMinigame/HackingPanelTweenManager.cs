/*
 * Animates the hacking panel with DOTween. Its fades, sequences, ring spins and coroutine waits
 * run on unscaled time, so they keep going while Time.timeScale is zero. There are two ways to
 * unlock: a coroutine and a pair of sequences. Both fade the lock out, swap in the unlocked sprite
 * through ChangeLockSprite, and fade it back in. The ring overrides spin every entry of
 * ringsToRotate without end until RingsRotationEnd kills their tweens.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.UI.HackingMinigame
{
    public class HackingPanelTweenManager : TweenManagerTimerPanel
    {
        [SerializeField] private Image lockImage;
        [SerializeField] private CanvasGroup lockCanvasGroup;
        [SerializeField] private Sprite unlockedSprite;
        [SerializeField] private float tweenDelay;
        [SerializeField] private float tweenSpeed;
        private Sequence unlockSequence;

        [ContextMenu("Test anims cor")]
        public void UnlockAnimation()
        {
            StartCoroutine(unlockAnimationCoroutine());
        }

        private IEnumerator unlockAnimationCoroutine()
        {
            // Punches the scale with vibrato 10 and elasticity 1 over half of tweenSpeed. It has
            // no SetUpdate(true), so it follows Time.timeScale.
            lockImage.transform.DOPunchScale(new Vector3(1.1f, 1.1f, 1.1f), tweenSpeed/2, 10, 1);
            // Realtime waits keep the steps moving while the game is paused.
            yield return new WaitForSecondsRealtime(tweenDelay);
            lockCanvasGroup.DOFade(0, tweenSpeed/2).SetUpdate(true);
            yield return new WaitForSecondsRealtime(tweenDelay);
            // The sprite is swapped after the fade-out has had time to finish, so the swap happens
            // while the lock is hidden.
            ChangeLockSprite();
            lockCanvasGroup.DOFade(1, tweenSpeed).SetUpdate(true);
        }

        [ContextMenu("Test anims TWEEN")]
        public void UnlockTweenSeq()
        {
            // Kills any earlier sequence so that repeated calls do not stack fades.
            unlockSequence?.Kill();
            unlockSequence = null;
            unlockSequence = DOTween.Sequence();

            // With tweenDelay 0.5 and tweenSpeed 1, this waits 0.5s, fades out until 1.5s, waits
            // until 2.0s, then swaps the sprite.
            unlockSequence.AppendInterval(tweenDelay).Append(lockCanvasGroup.DOFade(0, tweenSpeed))
                .AppendInterval(tweenDelay)
                .SetUpdate(true).OnComplete(() => { ChangeLockSprite(); });

            unlockSequence = DOTween.Sequence();

            // Both sequences start together. With the same numbers, this fade-in begins at 2.0s (4
            // × 0.5), just as the first sequence completes.
            unlockSequence.AppendInterval(tweenDelay * 4).Append(lockCanvasGroup.DOFade(1, tweenSpeed))
                .AppendInterval(tweenDelay)
                .SetUpdate(true);
        }

        [ContextMenu("TEST")]
        public override void RingsRotationTweening()
        {
            foreach (var ring in ringsToRotate)
            {
                // Stops running spins and zeroes the rotation so each restart begins from rest.
                ring.RingGameObject.transform.DOKill();
                ring.RingGameObject.localRotation = Quaternion.Euler(0, 0, 0);

                Vector3 ringDirection = new Vector3(0, 0, 360);
                // ClockWise turns by -360 on z, and otherwise by +360.
                if (!ring.ClockWise)
                {
                    ringDirection = new Vector3(0, 0, 360);
                }
                else
                {
                    ringDirection = new Vector3(0, 0, -360);
                }

                // Makes one full turn every ring.Speed seconds. Loops of -1 repeat forever.
                ring.RingGameObject.DOBlendableLocalRotateBy(ringDirection, ring.Speed, RotateMode.LocalAxisAdd)
                    .SetUpdate(true)
                    .SetLoops(-1, LoopType.Restart).SetEase(easeType);
            }
        }

        public override void RingsRotationEnd()

        {
            foreach (var ring in ringsToRotate)
            {
                // Only stops the spins. Each ring keeps the angle it had reached.
                ring.RingGameObject.transform.DOKill();
            }
        }

        public void ChangeLockSprite()
        {
            lockImage.sprite = unlockedSprite;
            // Kill(true) completes the sequence before removing it.
            unlockSequence.Kill(true);
        }
    }
}
