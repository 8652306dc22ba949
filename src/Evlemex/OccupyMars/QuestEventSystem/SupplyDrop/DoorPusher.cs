/*
 * Animates a door model from its current local rotation to a fixed open rotation. Open activates
 * the object and restarts a coroutine that eases the model toward the target each frame. ForcePush
 * jumps straight to the target with no animation.
 */
using System.Collections;
using UnityEngine;

namespace Evlemex.OccupyMars.QuestEventSystem.SupplyDrop
{
    public class DoorPusher : MonoBehaviour
    {
        [SerializeField]
        [Range(0.1f, 30f)]
        private float animationSpeed = 1f;
        [SerializeField] private Vector3 openRotation;
        [SerializeField] private Transform model;
        [SerializeField] private bool useAdditionalTimeModifier;
        private bool isOpened;
        private Coroutine doorPush;

        private Quaternion OpenRotationQuaternion
        {
            get
            {
                return Quaternion.Euler(this.openRotation);
            }
        }

        /// <summary>
        /// Any running push is stopped first so two coroutines never drive the model's rotation at
        /// once.
        /// </summary>
        public void Open()
        {
            this.isOpened = true;
            base.gameObject.SetActive(true);
            if (this.doorPush != null)
            {
                base.StopCoroutine(this.doorPush);
                this.doorPush = null;
            }
            this.doorPush = base.StartCoroutine(this.PushDoor());
        }

        public void ForcePush()
        {
            this.isOpened = true;
            base.gameObject.SetActive(true);
            this.model.localRotation = Quaternion.Euler(this.openRotation);
        }

        IEnumerator PushDoor()
        {
            float animationProgress = 0f;
            // The loop ends once the model is within half a degree of the target, so the last step
            // does not snap exactly onto it.
            while (Quaternion.Angle(this.OpenRotationQuaternion, this.model.localRotation) > 0.5f)
            {
                // Each frame slerps from the already-moved rotation with a growing t, so the
                // motion compounds. At speed 1 without the time modifier, t rises by 0.01 per
                // frame and reaches 1, a full snap, after 100 frames.
                this.model.localRotation = Quaternion.Slerp(this.model.localRotation, this.OpenRotationQuaternion, animationProgress);
                if (this.useAdditionalTimeModifier)
                {
                    animationProgress += 0.01f * this.animationSpeed * Time.deltaTime;
                }
                else
                {
                    animationProgress += 0.01f * this.animationSpeed;
                }

                yield return null;
            }
            yield break;
        }
    }
}
