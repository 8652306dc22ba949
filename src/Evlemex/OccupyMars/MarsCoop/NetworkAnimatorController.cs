/*
 * Applies hand inverse kinematics on a networked player's Animator. ActivateIK records hand target
 * transforms, elbow hint helpers and weights, then switches IK on. While IK is active and the
 * animator's hand IK weight parameter is above zero, each IK pass pulls the hands toward the
 * targets' positions and rotations and the elbows toward the helpers. Animator parameters shape
 * the right hand's weights, while the left hand uses the weight passed to ActivateIK.
 */
using Mirror;
using static Evlemex.OccupyMars.Utils.Keys.Keys;
using UnityEngine;

namespace Evlemex.OccupyMars.MarsCoop
{
    public class NetworkAnimatorController : NetworkBehaviour
    {
        [SerializeField] private Animator animator;
        public bool IKActive { get; set; }
        public Transform LookAtPosition { get; set; }
        public Transform LeftHand { get; private set; }
        public Transform RightHand { get; private set; }

        public Transform LeftHandHelper { get; private set; }
        public Transform RightHandHelper { get; private set; }

        public float IKHandsWeightMultiplierR { get; private set; } = 0.6f;
        public float IKHandsWeightMultiplierL { get; private set; } = 0.6f;

        [System.Serializable]
        public struct IKGoalData
        {
            public AvatarIKGoal Goal;
            public Vector3 Position;
            public Quaternion Rotation;
            public float PositionWeight;
            public float RotationWeight;

            public IKGoalData(AvatarIKGoal goal, Vector3 position, Quaternion rotation, float positionWeight,
                float rotationWeight)
            {
                Goal = goal;
                Position = position;
                Rotation = rotation;
                PositionWeight = positionWeight;
                RotationWeight = rotationWeight;
            }
        }

        [System.Serializable]
        public struct IKHintData
        {
            public AvatarIKHint Hint;
            public Vector3 Position;
            public float Weight;

            public IKHintData(AvatarIKHint hint, Vector3 position, float weight)
            {
                Hint = hint;
                Position = position;
                Weight = weight;
            }
        }

        public void ActivateIK(Transform leftHand, Transform rightHand, Transform leftHandHelper,
            Transform rightHandHelper,
            float leftWeight, float rightWeight)
        {
            LeftHand = leftHand;
            RightHand = rightHand;
            LeftHandHelper = leftHandHelper;
            RightHandHelper = rightHandHelper;
            IKHandsWeightMultiplierL = leftWeight;
            IKHandsWeightMultiplierR = rightWeight;
            IKActive = true;
        }

        /// <summary>
        /// Only turns IK off. The stored transforms and weights stay and are reused if IKActive is
        /// set again.
        /// </summary>
        public void DeactivateIK()
        {
            IKActive = false;
        }


        /// <summary>
        /// Unity calls this during the IK pass of the Animator on this object, once for each layer
        /// that has IK pass enabled.
        /// </summary>
        private void OnAnimatorIK(int layerIndex)
        {
            if (!IKActive || animator == null) return;

            var ikHandsWeight = animator.GetFloat(PlayerAnimatorKeys.IK_HANDS_WEIGHT);
            // A zero or negative hand weight parameter skips all goals and hints for this pass.
            if (ikHandsWeight <= 0) return;

            var ikAll = animator.GetFloat(PlayerAnimatorKeys.IK_ALL);

            // set position and rotation IK goals
            if (RightHand != null)
            {
                // Position weight grows with ikAll and shrinks with speed. With ikAll 1, hand
                // weight 1 and speed 0 it is 1.0, and speed 1 drops it to 0.6; ikAll 0 with the
                // same hand weight starts at 0.5.
                animator.SetIKPositionWeight(AvatarIKGoal.RightHand,
                    (0.5f + ikAll * 0.5f) * ikHandsWeight - animator.GetFloat(PlayerAnimatorKeys.SPEED) * 0.4f);
                animator.SetIKPosition(AvatarIKGoal.RightHand, RightHand.position);
                // Rotation weight ignores ikAll and loses 0.2 per unit of speed, so hand weight 1
                // at speed 1 gives 0.8.
                animator.SetIKRotationWeight(AvatarIKGoal.RightHand,
                    ikHandsWeight - animator.GetFloat(PlayerAnimatorKeys.SPEED) * 0.2f);
                animator.SetIKRotation(AvatarIKGoal.RightHand, RightHand.rotation);
            }

            if (LeftHand != null)
            {
                animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, IKHandsWeightMultiplierL);
                animator.SetIKPosition(AvatarIKGoal.LeftHand, LeftHand.position);
                animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, IKHandsWeightMultiplierL);
                animator.SetIKRotation(AvatarIKGoal.LeftHand, LeftHand.rotation);
            }

            if (RightHand != null)
            {
                // Only RightHand is checked before RightHandHelper is read, so a right hand target
                // given to ActivateIK needs its helper too; the same holds for the left side.
                animator.SetIKHintPositionWeight(AvatarIKHint.RightElbow, 10);
                animator.SetIKHintPosition(AvatarIKHint.RightElbow, RightHandHelper.position);
            }

            if (LeftHand != null)
            {
                animator.SetIKHintPositionWeight(AvatarIKHint.LeftElbow, 10);
                animator.SetIKHintPosition(AvatarIKHint.LeftElbow, LeftHandHelper.position);
            }
        }
    }
}
