// Stand-in for Unity's Standard Assets third-person character (namespace UnityStandardAssets.Characters.ThirdPerson): Move keeps the asked move and turns the character toward it; no animator is driven (the mover, e.g. a NavMeshAgent, moves the body).
using UnityEngine;

namespace UnityStandardAssets.Characters.ThirdPerson
{
    public class ThirdPersonCharacter : MonoBehaviour
    {
        /// <summary>Most degrees a second the character turns.</summary>
        [SerializeField] float m_TurnSpeed = 360f;

        public float ForwardAmount { get; private set; }
        public float TurnAmount { get; private set; }
        public bool Crouching { get; private set; }

        /// <summary>move is in world space; only its flat part turns the character.</summary>
        public void Move(Vector3 move, bool crouch, bool jump)
        {
            if (move.magnitude > 1f)
                move.Normalize();
            Crouching = crouch;
            Vector3 local = transform.InverseTransformDirection(move);
            ForwardAmount = local.z;
            TurnAmount = Mathf.Atan2(local.x, local.z);
            Vector3 flat = new Vector3(move.x, 0f, move.z);
            if (flat.sqrMagnitude > 0.0001f)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), m_TurnSpeed * Time.deltaTime);
        }
    }
}
