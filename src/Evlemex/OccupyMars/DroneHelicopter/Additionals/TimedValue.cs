/*
 * Holds a normalized time from 0 to 1 that callers step forward or back, and maps it through an
 * animation curve. Each step is divided by timeScale, so a larger timeScale makes the curve take
 * longer to traverse.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.DroneHelicopter.Additionals
{
    [System.Serializable]
    public class TimedValue
    {
        [SerializeField]
        [Range(0.1f, byte.MaxValue)]
        private float timeScale;
        [SerializeField]
        [Range(0, 1f)]
        private float time;
        [SerializeField]
        private AnimationCurve curve;

        public float Value
        {
            get => curve.Evaluate(time);
        }

        public float Time
        {
            get => time;
        }

        public void ResetTime()
        {
            time = 0;
        }

        public void AlterTime(float value)
        {
            // A step that pushes past a bound it already sits at is ignored. Otherwise the clamp
            // keeps time in [0,1]. Example: timeScale 2 and a step of 0.1 add 0.05.
            if ((Mathf.Approximately(time, 0) && value < 0) || (Mathf.Approximately(time, 1) && value > 0))
            {
                return;
            }

            time += value / timeScale;

            time = Mathf.Clamp(time, 0f, 1f);
        }
    }
}
