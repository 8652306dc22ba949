/*
 * Drives a robot rig toward a destination while proceed is set. Each frame targetPoint eases
 * toward destinationPosition. Two joint values then slide along the Arc path, depending on the arm
 * tip's distance and side, and the joints move to those arc points. SetProceed also toggles every
 * RobotArm, and particle helpers play, stop and recolour one effect.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AutomaticRobot
{
    /// <summary>A class which controlls automatic
    /// rititng asignments for a robot</summary> 
    public class RobotController : MonoBehaviour
    {
        [SerializeField]
        private Arc arcCreator;

        [SerializeField]
        private List<RobotArm> arms;

        [SerializeField]
        private ParticleSystem particleEffect;
        [SerializeField]
        private List<Color> particleColors;

        [Header("Target")]
        public Transform originPoint;
        public Transform targetPoint;
        public Transform defaultPosition, destinationPosition;

        public float distanceTooFar, distanceTooClose;

        [Header("Joints")]
        public Transform firstJoint;
        public Transform secondJoint;
        public float firstJointPosition, secondJointPosition;

        [Header("Extras")]
        public float targetToDestinationSpeed;

        [Header("Dynamic")]
        public float startToTarget;

        public bool proceed;

        public Arc ArcCreator { get => arcCreator; }
        public List<RobotArm> Arms { get => arms; }
        public ParticleSystem ParticleEffect { get => particleEffect; }
        public List<Color> ParticleColors { get => particleColors; }

        public float armToTarget
        {
            // The last entry in arms is treated as the tip, measured against the destination
            // rather than the moving targetPoint.
            get => Vector3.Distance(arms[arms.Count - 1].armEnding.position, destinationPosition.position);
        }

        public bool atTarget
        {
            get
            {
                return armToTarget < distanceTooFar;
            }
        }

        public void Update()
        {
            if (!proceed)
            {
                return;
            }

            //Camculate distance from origin point to move robot additionaly when is needly
            startToTarget = Vector3.Distance(originPoint.position, targetPoint.position);

            //Move target to detination
            targetPoint.position = Vector3.Lerp(targetPoint.position, destinationPosition.position, Time.deltaTime * targetToDestinationSpeed);

            // This runs from targetPoint to the tip, and its y sign tells whether the tip is above
            // or below the target.
            Vector3 dir = (arms[arms.Count - 1].armEnding.position - targetPoint.position);

            //If target is too far move robot additionaly toward target, fix postions of joints (it will look more comfortable)
            if (armToTarget > distanceTooFar && dir.y > 0)
            {
                CorrectJoints(1f);
            }

            //Move robot back, fix joint postions
            if (armToTarget < distanceTooClose || dir.y < 0)
            {
                CorrectJoints(-1f);
            }

            //Move join with arc factor
            firstJoint.transform.position = arcCreator.GetParabolaPosition(firstJointPosition);
            secondJoint.transform.position = arcCreator.GetParabolaPosition(secondJointPosition);
        }

        public void SetProceed(bool isTrue)
        {
            proceed = isTrue;

            // RobotArm.Update runs only on enabled components, so disabling freezes the arms.
            foreach (var arm in arms)
            {
                arm.enabled = isTrue;
            }
        }

        public void CorrectJoints(float multiplier)
        {
            // The step is deltaTime / 25 times the first arm's blendSpeed, so 0.02 and 5 give
            // 0.004 per frame. The clamp keeps each value in GetParabolaPosition's 0 to 1 range.
            firstJointPosition += Time.deltaTime / 25 * arms[0].blendSpeed * multiplier;
            firstJointPosition = Mathf.Clamp(firstJointPosition, 0f, 1f);

            secondJointPosition += Time.deltaTime / 25 * arms[0].blendSpeed * multiplier;
            secondJointPosition = Mathf.Clamp(secondJointPosition, 0f, 1f);
        }

        public float PlayParticles()
        {
            particleEffect.Play();
            // The caller gets the configured duration, which tells it how long to wait.
            return particleEffect.main.duration;
        }

        public void StopParticles()
        {
            particleEffect.Stop();
        }

        public void SetParticlesColor(int level)
        {
            var main = particleEffect.main;
            // Setting startColor through the main module handle changes the system itself. Level
            // indexes particleColors directly.
            main.startColor = particleColors[level];
        }
    }
}
