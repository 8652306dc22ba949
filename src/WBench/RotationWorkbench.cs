/*
 * Lifts, spins and flips a board from controller input, with its per-frame logic in the public
 * UpdateRotation rather than Update. Holding horizontal input moves rotationState from idle to
 * reposition, where the board rises, and then to rotation, where it spins about its local z axis.
 * Releasing the input starts a descent back to rest height and idle. A separate input runs
 * RotateBoard to flip the board 180 degrees. OnDisable undoes all of this.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival;
using UltimateSurvivalMod;
using DG.Tweening;

namespace WBench
{
public class RotationWorkbench : MonoBehaviour
	{
		public enum RotationState
		{
			idle,
			reposition,
			rotation,
			blocked
		}

		/// <summary>
		/// Length in seconds of both the lift and the descent.
		/// </summary>
		private float duration = 0.2f;
		private BaseVariant variant;
		public RotationState rotationState;

		Vector3 startPos;
		Vector3 targetPos;
		Vector3 specialPos;

		Quaternion startRot;
		float startTime;
		public bool isfliped;

		bool moveUp;
		bool descendObject;

		bool canflip = true;
		public bool canflipglobal = true;

		private void Start()
		{
			rotationState = RotationState.idle;
			moveUp = true;
			startPos = transform.position;
			startRot = transform.rotation;
			Vector3 aa = startPos;
			aa.y += 0.03f;
			targetPos = aa;
			descendObject = false;
			variant = GetComponent<BaseVariant>();
		}

		public void UpdateRotation()
		{
			// A running descent takes over until it finishes and ignores all input.
			if (descendObject)
			{
				DescendObject();
				return;
			}
			if (GameControllerSecond.RewiredInput.inputVarWorkbench.startRotateBoardDown)
			{
				StartCoroutine(RotateBoard());
			}
			// Releasing the input during the lift starts the descent even when flipping is
			// blocked.
			if (GameControllerSecond.RewiredInput.inputVarWorkbench.rotateHorizontal == 0
				&& rotationState == RotationState.reposition)
			{
				specialPos = transform.position;
				startTime = Time.time;
				descendObject = true;
			}
			if (canflip && canflipglobal)
			{
				if (GameControllerSecond.RewiredInput.inputVarWorkbench.rotateHorizontal > 0)
				{
					ManageRotationMovement(GameControllerSecond.RewiredInput.inputVarWorkbench.rotateHorizontal);
				}
				else if (GameControllerSecond.RewiredInput.inputVarWorkbench.rotateHorizontal < 0)
				{
					ManageRotationMovement(GameControllerSecond.RewiredInput.inputVarWorkbench.rotateHorizontal);
				}
				else if (GameControllerSecond.RewiredInput.inputVarWorkbench.rotateHorizontal == 0
					&& rotationState == RotationState.rotation)
				{
					specialPos = transform.position;
					startTime = Time.time;
					descendObject = true;
				}
			}
		}

		private void ManageRotationMovement(float val)
		{
			switch (rotationState)
			{
				case RotationState.idle:
					startTime = Time.time;
					rotationState = RotationState.reposition;
					return;

				case RotationState.rotation:
					RotateObject(val);
					return;

				case RotationState.reposition:
					ManageReposition(moveUp);
					return;
			}
		}

        private void OnDisable()
        {
			isfliped = false;
			canflip = true;
			rotationState = RotationState.idle;
			canflipglobal = true;
			// This kills any running flip coroutine and DOTween tweens before restoring the pose
			// captured in Start, so nothing moves the board afterwards.
			StopAllCoroutines();
			transform.DOKill();
			transform.position = startPos;
			transform.rotation = startRot;
		}

        IEnumerator RotateBoard()
		{
			// If these conditions fail, the coroutine ends at once. Otherwise canflip stays false
			// for about 2 s, which blocks spins and new flips.
			if (canflip && rotationState == RotationState.idle && canflipglobal)
			{
				canflip = false;
				// Unflipped, the board rises 0.15 and later drops 0.1, ending 0.05 higher.
				// Flipped, it rises 0.1 and drops 0.15, ending 0.05 lower. This matches the extra
				// 0.05 in the flipped rest positions used by MoveObjectUp and DescendObject.
				if (!isfliped)
				{
					transform.DOMoveY(transform.position.y + 0.15f, 0.5f);
				}
				else
				{
					transform.DOMoveY(transform.position.y + 0.1f, 0.5f);
				}
				yield return new WaitForSeconds(0.5f);
				transform.DORotate(transform.rotation.eulerAngles + Vector3.left * 180, 1.3f);
				// The 1.3 s rotation tween is still running for another 0.3 s when this descent
				// begins.
				yield return new WaitForSeconds(1.0f);
				if (!isfliped)
				{
					transform.DOMoveY(transform.position.y - 0.1f, 0.5f);
				}
				else
				{
					transform.DOMoveY(transform.position.y - 0.15f, 0.5f);
				}
				yield return new WaitForSeconds(0.5f);
				isfliped = !isfliped;
				canflip = true;
			}
		}

		private void ManageReposition(bool moveUp)
		{
			// For example, 0.1 s after leaving idle the progress is 0.5.
			float timeProgress = (Time.time - startTime) / duration;

			if (moveUp)
				MoveObjectUp(timeProgress);
		}

		private void RotateObject(float value)
		{
			if (isfliped)
			{
				value = -value;
			}

			// The board turns 60 × input degrees per second about its local z axis, so full input
			// gives 60°/s. The direction is inverted once the board is flipped.
			transform.Rotate(Vector3.forward * value * Time.deltaTime * 60);
		}

		private void MoveObjectUp(float timeProgress)
		{
			if (!isfliped)
				transform.position = Mathfx.Sinerp(startPos, targetPos, timeProgress);
			else
				transform.position = Mathfx.Sinerp(startPos, targetPos + Vector3.up * 0.05f, timeProgress);

			SoundManager.Instance.PlayClip(SoundManager.Instance.toolsSounds, SoundManager.Instance.toolsClips[38]);

			// At full progress the board switches to spinning, and later input frames go to
			// RotateObject.
			if (timeProgress >= 1)
				rotationState = RotationState.rotation;
		}

		private void DescendObject()
		{
            SoundManager.Instance.PlayClip(SoundManager.Instance.toolsSounds, SoundManager.Instance.toolsClips[38]);

            float timeProgress = (Time.time - startTime) / duration;
			if (!isfliped)
				transform.position = Mathfx.Coserp(specialPos, startPos, timeProgress);
			else
				transform.position = Mathfx.Coserp(specialPos, startPos + Vector3.up * 0.05f, timeProgress);

			if (timeProgress >= 1)
			{
				rotationState = RotationState.idle;
				descendObject = false;
			}
		}
	}
}
