/*
 * Dialogue event that, after the base event runs, plays the Animator state named by AnimationName,
 * skipping the play when no Animator is assigned.
 */
namespace Evlemex.OccupyMars.Dialogue {
    using UnityEngine;

    public class ChangeAnimationEvent : BaseDialogueEvent {
        [SerializeField]
        private Animator objectAnimator;

        [SerializeField]
        private string AnimationName;

        public override void RunDialogueEvent() {
            base.RunDialogueEvent();

            if (objectAnimator != null) {
                objectAnimator.Play(AnimationName);
            }
        }
    }
}
