/*
 * A lever-style interactable. A use press is ignored while the local player is dragging an object
 * or sitting. Otherwise it fires the animator trigger only when layer 0 is in the "LeverIdle"
 * clip, plays the particles if any are set, and raises onAnimationActivate. The raycast callbacks
 * show, recolor and clear the first crosshair message as a "Use" prompt.
 */
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Events;

namespace IntroBase {
	public class AnimationActivator : InteractableObject {
		public Animator animator;
		public ParticleSystem particles;
		public LeverEvent onAnimationActivate;

		public string trigger;

		public override void OnInteract(PlayerEventHandler player) {
			if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active || GameController.LocalPlayer.Sit.Active) {
				return;
			}
			base.OnInteract(player);
			// Reading clip [0] of layer 0 means a lever that is still moving ignores further
			// presses until it is back in "LeverIdle".
			if (animator.GetCurrentAnimatorClipInfo(0)[0].clip.name != "LeverIdle") {
				return;
			}
			animator.SetTrigger(trigger);
			if (particles != null) {
				particles.Play();
			}
			onAnimationActivate.Invoke();
			onAnimationActivate.AddListener(OnAnimationActivation);
		}

		[System.Serializable]
		public class LeverEvent: UnityEvent{
			
		}
		
		public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction) {
			if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active) {
				return;
			}
			
			// The base is always told that interaction is allowed; the real allowInteraction only
			// affects how the prompt is toggled.
			base.OnRaycastStart(player, true);
			
			GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);
			GameController.Crossair.listOfMessages[0].SetText(Language.Get(KeyTranslation.Use));
		}

		public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction) {
			if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active) {
				return;
			}
			
			base.OnRaycastUpdate(player, allowInteraction);
			GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);
		}

		public override void OnRaycastEnd(PlayerEventHandler player) {
			// Unlike start and update, this has no drag check, so the prompt is cleared even while
			// the player is dragging.
			base.OnRaycastEnd(player);
			GameController.Crossair.listOfMessages[0].Toggle(false, false);
			GameController.Crossair.listOfMessages[0].SetText("");
		}

		public void OnAnimationActivation() {
			animator.SetTrigger(trigger);
		}
	}
}
