/*
 * Drives one iris door of the intro base from a player trigger volume. On entry it opens the
 * animator and the occlusion portal, plays particles and sound, activates this door's room through
 * the controller, and sets the player's inside or outside state. On exit it closes the iris and
 * closes the portal 1.75 s later. One frame after exit it deactivates the neighbour room unless
 * that room has become current. OnAnimationActivation lets a lever toggle the iris by hand.
 */
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

namespace IntroBase {
	public class IntroIrisOpener : MonoBehaviour {
		public IntroRoomsController controller;

		public Animator animator;
		public ParticleSystem particles;
		public OcclusionPortal occPortal;

		public int roomIndex;
		public int neiberIndex;

		public List<Transform> neiberPositions;
		/// <summary>
		/// Index 1 of neiberPositions is the outside point and index 0 the inside point, so the
		/// list needs at least two entries.
		/// </summary>
		public float outsideDistance {
			get {
				return Vector3.Distance(neiberPositions[1].position, GameController.LocalPlayer.transform.position);
			}
		}
		public float insideDistance {
			get {
				return Vector3.Distance(neiberPositions[0].position, GameController.LocalPlayer.transform.position);
			}
		}
		public AudioSource _as;

		[SerializeField] private IntroIrisOpener linkedAirlock;
		public bool isOpenedAlready;
		public bool isOutside;

		public void ResetToClosedAsDefault() {
			animator.Play("Closed");
		}
		
		private void Start() {
			_as = gameObject.AddComponent<AudioSource>();
			// The AudioSource created at runtime is routed to the first group matching "Master" in
			// the buildings mixer.
			_as.outputAudioMixerGroup = SoundManager.Instance.buildingsMixer.FindMatchingGroups("Master")[0];
			animator.SetBool("Open", false);
			if (occPortal) {
				occPortal.open = false;
			}
		}

		private void OnTriggerEnter(Collider other) {
			if (other.CompareTag("Player")) {
				// Blocks repeated opening while the player stays in the volume; OnTriggerExit
				// clears it again.
				if (!isOpenedAlready) {
					animator.SetBool("Open", true);
					if (occPortal) {
						occPortal.open = true;
					}

					particles.Play();
					SoundManager.Instance.PlayClip(_as, SoundManager.Instance.buildingClips, 4);
					// Cancels a pending portal close or neighbour deactivation left by a previous
					// exit, so quickly re-entering keeps the portal open.
					StopAllCoroutines();
					isOpenedAlready = true;
					if (controller.currentRoom != roomIndex) {
						controller.ActivateRoom(roomIndex);
					}

					if (isOutside) {
						GameControllerSecond.Instance.PlayerState1 = GameControllerSecond.PlayerState.Outside;
						if (!GameControllerSecond.Instance.PlayerHasHelmet) {
							// Outside without a helmet, a -10000 health change with Suffocation
							// damage is applied when the oxygen check reports the dying
							// conditions.
							if (PlayerOxygenUsage.Instance.CheckRemoveHelmetDyingConditions()) {
								GameController.LocalPlayer.ChangeHealth.Try(GameControllerSecond.MemoryBuffer.HealthEventData.Set(-10000, null), EntityEventHandler.DamageType.Suffocation);
							}			
						}					
					}else {
						if (GameControllerSecond.Instance.PlayerState1 != GameControllerSecond.PlayerState.Inside) {
							GameControllerSecond.Instance.PlayerState1 = GameControllerSecond.PlayerState.Inside;
						}
					}
				}				
			}
		}

		private void OnTriggerExit(Collider other) {
			if (other.CompareTag("Player")) {
				animator.SetBool("Open", false);
				StartCoroutine(WaitForCloseIris());
				lastIris = this;
				isOpenedAlready = false;
				SoundManager.Instance.PlayClip(_as, SoundManager.Instance.buildingClips, 5);
				// Skipped when neiberIndex is 0 or less, or when the controller's roomToActivate
				// is this door's own room.
				if (neiberIndex > 0 && controller.roomToActivate != roomIndex) {
					StartCoroutine(WaitForIrisClosure(neiberIndex));
				}
			}
		}

		private int previousNeiberIndex;

		private IntroIrisOpener lastIris;
		
		/// <summary>
		/// Toggles Open rather than setting it, so successive lever uses alternate. The linked
		/// airlock is forced closed and the portal opened, then WaitForCloseIris closes the portal
		/// again 1.75 s later.
		/// </summary>
		public void OnAnimationActivation() {

			if (linkedAirlock) {
				linkedAirlock.animator.SetBool("Open", false);
			}
			
			if (lastIris && lastIris != this && lastIris.neiberIndex > 0 && lastIris.animator) {
				lastIris.animator.SetBool("Open", !lastIris.animator.GetBool("Open"));
			}
			StartCoroutine(WaitForCloseIris());
			animator.SetBool("Open", !animator.GetBool("Open"));
			if (occPortal) {
				occPortal.open = true;
			}
		}

		IEnumerator WaitForIrisClosure(int index) {
			// Checking after one frame lets a room switch made by another trigger in the same
			// frame update currentRoom before the neighbour is deactivated.
			yield return null;
			if (controller.currentRoom != index) {
				controller.DeactivateRoom(index);
			}
		}

		IEnumerator WaitForCloseIris() {
			yield return new WaitForSeconds(1.75f);
			if (occPortal) {
				occPortal.open = false;
			}
		}
	}
}
