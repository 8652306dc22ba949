/*
 * Moves the workbench robot between animation spots while an action runs. StartRobotAnimation
 * copies the spots into a pool and picks the first target. Update then waits for the robot to
 * report atTarget and advances a stage machine: ToDefault re-sends the robot to the chosen spot
 * and becomes ToTarget; ToTarget plays particles and, after 1.25 times their duration,
 * SetRobotTarget picks a new spot. StopAnimation cancels all this, sends the robot to its default
 * position and clears its proceed flag two seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace WBench
{
    public class UpgradeAnimation : MonoBehaviour
    {
        public AutomaticRobot.RobotController robot;
        private Transform previousParent;

        private RobotStage stage;

        private Transform nextPosition;
        private Transform tempPosition;

        private List<Transform> possiblePositions = new List<Transform>();

        private bool proceedAnimate;

        private void Awake()
        {
            // Stored so that ResetParent can re-attach the robot after UnRootRobot has detached
            // it.
            previousParent = robot.transform.parent;
            // The robot stays idle until StartRobotAnimation turns proceeding on.
            robot.SetProceed(false);
        }

        public void Init()
        {
            stage = RobotStage.IdleDefault;
        }

        private void Update()
        {
            if (!proceedAnimate)
                return;

            // Stages only advance on arrival, so while the robot travels Update does nothing.
            if (!robot.atTarget)
                return;

            switch (stage)
            {
                case RobotStage.ToDefault:
                    // From here on, the destination holds a copy of the spot's position, not the
                    // spot's Transform itself.
                    stage = RobotStage.ToTarget;
                    robot.destinationPosition.position = nextPosition.position;
                    break;

                case RobotStage.ToTarget:
                    stage = RobotStage.IdleTarget;

                    // PlayParticles returns the duration to wait. IdleTarget has no case, so
                    // Update stays idle until the coroutine calls SetRobotTarget.
                    StartCoroutine(WaitForParticlesStop(robot.PlayParticles()));
                    break;
            }
        }

        public IEnumerator WaitForParticlesStop(float duration)
        {
            // For example, particles lasting 4 seconds make the robot wait 5 seconds before moving
            // on.
            yield return new WaitForSeconds(duration * 1.25f);
            SetRobotTarget();
        }


        public void StartRobotAnimation(List<Transform> positions)
        {
            // The spots are copied into a separate pool, so the adds and removes in SetRobotTarget
            // never change the caller's animationSpots list.
            possiblePositions.Clear();

            robot.SetProceed(true);
            foreach (var position in positions)
                possiblePositions.Add(position);

            proceedAnimate = true;

            SetRobotTarget();
        }

        public void StopAnimation()
        {
            proceedAnimate = false;
            // This cancels any pending WaitForParticlesStop, so no new target is picked after
            // stopping.
            StopAllCoroutines();

            stage = RobotStage.IdleDefault;

            // Any exception from this assignment is ignored, so particles still stop and the
            // disable is still scheduled.
            try
            {
                robot.destinationPosition.position = robot.defaultPosition.position;
            }
            catch (System.Exception)
            {

            }

            robot.StopParticles();
            // The proceed flag is cleared two seconds later instead of at once.
            Invoke(nameof(DisableRobot),2);
        }

        public void DisableRobot()
        {
            robot.SetProceed(false);
        }

        public void SetRobotTarget()
        {
            try
            {
                // The current spot is put back into the pool only after the next one is drawn, so
                // a pool of two or more spots never repeats the current spot. With spots A, B and
                // C, a first pick of B leaves A and C; a next pick of A returns B, leaving C and
                // B. With an empty pool the indexing throws, the catch keeps the old destination,
                // and the stage still becomes ToDefault.
                if (nextPosition != null)
                    tempPosition = nextPosition;
                nextPosition = possiblePositions[Random.Range(0, possiblePositions.Count)];     //Set new idle position
                if (tempPosition != null)
                    possiblePositions.Add(tempPosition);
                possiblePositions.Remove(nextPosition);

                robot.destinationPosition.position = nextPosition.position;
            }
            catch (System.Exception)
            { }


            stage = RobotStage.ToDefault;                                           //Go back
        }

        public void ResetParent()
        {
            robot.transform.parent = previousParent;
        }

        public void UnRootRobot()
        {
            robot.transform.parent = null;
            // Detaching keeps the world position, and the world rotation is reset to zero.
            robot.transform.rotation = Quaternion.Euler(Vector3.zero);
        }

        public bool ProceedToTarget()
        {
            // True only while animating, arrived, and waiting in ToDefault, before Update sends
            // the robot on.
            return proceedAnimate && robot.atTarget && stage == RobotStage.ToDefault;
        }

        private void OnEnable()
        {
            // Disabling a GameObject stops its coroutines, so an active animation restarts the
            // particle wait when it is enabled again.
            if (proceedAnimate)
                StartCoroutine(WaitForParticlesStop(robot.PlayParticles()));
        }
    }
}
