/*
 * Runs collision detectors on a 0.1 s coroutine and turns their results into per-axis scaling of
 * an input vector. Initialize must supply the host MonoBehaviour before Enable or Disable is
 * called. Each tick polls the detectors that need it, then ramps each detector's value.
 */
using System;
using System.Collections;

using Evlemex.OccupyMars.DroneHelicopter.Additionals;
using Evlemex.OccupyMars.DroneHelicopter.CollisionDetectors.Data;

using UnityEngine;

namespace Evlemex.OccupyMars.DroneHelicopter.CollisionDetectors
{
    [Serializable]
    public class CollisionDetectorController
    {
        protected static readonly float UPDATE_PERIOD = 0.1f;

        [SerializeField]
        private CollisionDetector[] detectors;

        [SerializeField]
        private bool enabled;

        private Coroutine checkDetectorsCoroutine;

        private MonoBehaviour parent;

        public bool Enabled { get => enabled; }

        private IEnumerator CheckingDetectorsRoutine()
        {
            WaitForSeconds waitPeriod = new(UPDATE_PERIOD);
            while (true)
            {
                for (int i = 0; i < detectors.Length; i++)
                {
                    if (detectors[i].CustomDetection)
                    {
                        detectors[i].Detect();
                    }
                }

                for(int i = 0; i < detectors.Length; i++)
                {
                    // The step equals the tick period. With timeScale 1, a detector rises from 0
                    // to 1 after about ten colliding ticks, roughly one second.
                    detectors[i].Value.AlterTime(detectors[i].InCollision ? UPDATE_PERIOD : -UPDATE_PERIOD);
                }

                yield return waitPeriod;
            }
        }

        public void Enable()
        {
            // This guard keeps repeated Enable calls from starting a second coroutine.
            if (enabled)
            {
                return;
            }
            enabled = true;

            for(int i = 0; i < detectors.Length; i++)
            {
                detectors[i].Enable();
            }

            checkDetectorsCoroutine = parent.StartCoroutine(CheckingDetectorsRoutine());
        }

        public void Disable()
        {
            if (!enabled)
            {
                return;
            }
            enabled = false;

            for (int i = 0; i < detectors.Length; i++)
            {
                detectors[i].Disable();
            }

            parent.StopCoroutine(checkDetectorsCoroutine);
        }

        public void Initialize(MonoBehaviour mono)
        {
            parent = mono;
        }

        public Vector3 ProcessVector(Vector3 inputVector)
        {
            Vector3 result = inputVector;
            for (int i = 0; i < detectors.Length; i++)
            {
                // Each detector adds result × (direction × value), per axis, to the running
                // result, so later detectors scale an already-changed vector. Example: x = 1,
                // direction x = -1 and value 1 give 0, which cancels x; a value of 0.5 halves it.
                result += Vector3Extensions.Multiply(result, detectors[i].Direction * detectors[i].Value.Value);
            }

            return result;
        }
    }
}
