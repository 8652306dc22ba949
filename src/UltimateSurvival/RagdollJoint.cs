/*
 * Moves one ragdoll part from a start position and rotation to a target over a set time, with its
 * rigidbody kinematic. BlendPosition starts the blend, RollOnBack can change its target, and
 * Update advances it each frame.
 */
using UnityEngine;

namespace UltimateSurvival
{
    [System.Serializable]
    public class RagdollJoint : MonoBehaviour 
    {
        private bool blend;

        private Rigidbody partRigidbody;
        public Rigidbody connectedBody;

        private Vector3 startPos;
        private Vector3 targetPos;

        private Quaternion startRot;
        private Quaternion targetRot;

        private float duration;
        private float startTime;

        void Start () 
        {
            partRigidbody = GetComponent<Rigidbody>();
        }
        

        /// <summary>
        /// Start must have run first, since partRigidbody is used here; startTime is on the
        /// Time.time clock.
        /// </summary>
        public void BlendPosition(Vector3 start, Vector3 target, Quaternion startRot, Quaternion targetRot, float duration, float startTime)
        {
            partRigidbody.isKinematic = true;
            startPos = start;
            targetPos = target;

            this.startRot = startRot;
            this.targetRot = targetRot;

            this.duration = duration;
            this.startTime = startTime;
            blend = true;
        }

        /// <summary>
        /// Sends the part back to its start position and copies only the x and y quaternion
        /// components of the start rotation into the target.
        /// </summary>
        public void RollOnBack()
        {
            targetPos = startPos;
            targetRot.x = startRot.x;
            targetRot.y = startRot.y;
        }

        // Update is called once per frame
        void Update () 
        {
            if(blend)
            {
                // For example, startTime 10 and duration 2 give t 0.5 at time 11; Quaternion.Lerp
                // clamps t to [0, 1].
                float t = (Time.time - startTime) / duration;

                 transform.position = Mathfx.Coserp(startPos, targetPos, t); 
                 transform.rotation = Quaternion.Lerp(startRot, targetRot, t);

                // Blending stops on the first frame where t reaches 1; the rigidbody stays
                // kinematic.
                if (t >= 1)
                {
                    blend = false;
                }
            }
        }
    }
}
