/*
 * Lever-operated door for a destroyed iris. Open stands a crouching player up, moves the player to
 * the hand aim point unless they are already near the lever, then registers with the player
 * animator and triggers the lever animation. PlayLeverAnimation toggles the door animator's Open
 * flag. Unless keepOpen is set, it closes the door again after five seconds. Each change is
 * reported to a parent OutpostRoom.
 */
namespace UltimateSurvival
{
    using UnityEngine;

    public class DestroyedIrisOpener : MonoBehaviour, IIrisOpener
    {
        [SerializeField]
        private Animator animator;
        [SerializeField]
        private Transform lHandAim;
        /// <summary>
        /// When true, the door stays open until the lever is used again.
        /// </summary>
        public bool keepOpen;
        private bool isOpen;

        public void Open(Transform lHandAim)
        {
            this.lHandAim = lHandAim;
            TryPlayAnimation();
        }

        /// <summary>
        /// A crouching player is stood up and input reset first, and the animation waits until the
        /// locomotion state returns.
        /// </summary>
        private void TryPlayAnimation()
        {
            if (GameController.LocalPlayer.Crouch.Active)
            {
                GameController.LocalPlayer.Crouch.ForceStop();
                UltimateSurvivalMod.GameControllerSecond.RewiredInput.setDefaultInput();
                ExecuteAfter.BackToLocomotionState(() => PlayAnimation());
                return;
            }
            PlayAnimation();
        }

        private void PlayAnimation()
        {
            // Move to lHandAIm only if player would stop animation
            if (IsPlayerInRadius( GameController.LocalPlayer))
            {
                // Don't move player and immediately start the anim and the opening
                StartAnimation();
                return;
            }
            // Moves the player to lHandAim and starts the animation as the callback once the move
            // completes.
            GameController.PlayerForceMover.ForceMoveTo(lHandAim.position, StartAnimation, 0.8f);
        }

        private void StartAnimation()
        {
            PlayerAnimatorController.Instance.IrisOpeners.Add(this);
            // Falls back to the lever's own transform once the aim point has been discarded.
            PlayerAnimatorController.Instance.TriggerLeverOpenAnimation(lHandAim != null ? lHandAim : transform);
        }

        /// <summary>
        /// Using the lever while it is open closes it instead, so each use toggles.
        /// </summary>
        private void OpenLever()
        {
            if (isOpen)
            {
                CloseLever();
                return;
            }
            animator.SetBool("Open", true);
            isOpen = true;
            ChangeDoorStateForWeather();

            // Allow opening forever
            if (!keepOpen)
            {
                // Automatisch nach 5 Sekunden schließen
                ExecuteAfter.Delay(5, (() => CloseLever()),default);
            }
        }

        private void CloseLever()
        {
            animator.SetBool("Open", false);
            isOpen = false;
            ChangeDoorStateForWeather();
        }

        private void ChangeDoorStateForWeather()
        {
            var outpostRoom = GetComponentInParent<OutpostRoom>();
            if (outpostRoom != null)
            {
                outpostRoom.ChangeDoorStateStep(this.isOpen);
            }
        }

        /// <summary>
        /// Clears the aim point both here and in the player animator, so StartAnimation then uses
        /// the lever's transform.
        /// </summary>
        public void DiscardLHandAim()
        {
            lHandAim = null;
            PlayerAnimatorController.Instance.SetLHandTransform(null);
        }

        public void PlayLeverAnimation()
        {
            OpenLever();
        }
        /// <summary>
        /// Near means at most 0.4 above the lever, with any amount below passing, and FlatVector
        /// positions less than 1 apart. Example: 0.3 up and 0.8 away counts, while 0.5 up does not.
        /// </summary>
        protected bool IsPlayerInRadius(PlayerEventHandler player)
        {
            var heightDifference = player.transform.position.y - transform.position.y;
            if (heightDifference > 0.4f)
            {
                return false;
            }

            var playerPosition = FlatVector.Get(player.transform.position);
            var leverPosition = FlatVector.Get(transform.position);
            return Vector3.Distance(playerPosition, leverPosition) < 1;

        }
    }
}
