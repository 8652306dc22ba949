/*
 * Turns an arm each frame to face away from a look-at transform, keeping only the chosen rotation
 * components. It blends by blendSpeed, then pins the arm to a root transform. RobotController
 * enables and disables these components.
 */
using UnityEngine;

namespace AutomaticRobot
{
    /// <summary>Every robot arm GameObject shuld contain this component.</summary>
    public class RobotArm : MonoBehaviour
    {

        [Header("Poisitions")]
        public Transform lookAtPosition;
        public Transform rootPosition;
        public Transform armEnding;

        private Transform previousParent;

        [Header("Axis multipliers")]
        [Range(0f, 1f)]
        public int xAxisMultiplier = 0;
        [Range(0f, 1f)]
        public int yAxisMultiplier;
        [Range(0f, 1f)]
        public int zAxisMultiplier;

        [Space]
        [Header("Additional parameters")]
        public float armLenght;
        public float blendSpeed;
        private bool isActive = true;

        // Start is called before the first frame update
        private void Start()
        {
            isActive = true;
            // Overwrites any inspector value with the measured distance to armEnding.
            armLenght = Vector3.Distance(transform.position, armEnding.transform.position);
        }

        // Update is called once per frame
        private void Update()
        {
            if (isActive && lookAtPosition != null)
            {
                // Points from the target toward the arm, so LookRotation aims the forward axis
                // away from the target.
                Vector3 dirVector = transform.position - lookAtPosition.position;

                // With the arm exactly on the target there is no direction, so the frame is
                // skipped.
                if (dirVector == Vector3.zero)
                {
                    return;
                }

                Quaternion rot = Quaternion.LookRotation(dirVector);
                // The sliders limit these ints to 0 or 1. A 0 drops that quaternion component, and
                // a 1 keeps it.
                rot.x *= xAxisMultiplier;
                rot.y *= yAxisMultiplier;
                rot.z *= zAxisMultiplier;

                Quaternion prevRot = transform.rotation;

                // Zero snaps at once. Otherwise the rotation eases by deltaTime times blendSpeed
                // per frame, so 0.02 × 5 covers a tenth of the gap.
                if (blendSpeed == 0)
                {
                    transform.rotation = rot;
                }
                else
                {
                    transform.rotation = Quaternion.Lerp(prevRot, rot, Time.deltaTime * blendSpeed);
                }

                if (rootPosition != null)
                {
                    transform.position = rootPosition.position;
                }
            }
        }

        public void SetLookAt(Transform pos) { lookAtPosition = pos; }
    }
}
