// Stand-in for the engine maker's standard assets, UnityStandardAssets.Characters.ThirdPerson.ThirdPersonCharacter: holds the last move as forward and turn amounts in the character's own space, and the crouch and jump flags; the animator it would drive is not run.
using UnityEngine;

namespace UnityStandardAssets.Characters.ThirdPerson
{
    public class ThirdPersonCharacter : MonoBehaviour
    {
        private float forwardAmount;
        private float turnAmount;
        private bool crouching;
        private bool jumping;

        public float ForwardAmount => forwardAmount;
        public float TurnAmount => turnAmount;
        public bool Crouching => crouching;
        public bool Jumping => jumping;

        public void Move(Vector3 move, bool crouch, bool jump)
        {
            if (move.magnitude > 1f) move.Normalize();
            Vector3 local = transform.InverseTransformDirection(move);
            forwardAmount = local.z;
            turnAmount = Mathf.Atan2(local.x, local.z);
            crouching = crouch;
            jumping = jump;
        }
    }
}
