/*
 * Places a point along a raised path between the first and second transforms for a range from 0 to
 * 1. Each half is lifted by DistanceValue, so the bump flattens as the two ends move apart.
 */
using UnityEngine;

namespace AutomaticRobot
{
    /// <summary>Script is required for creating
    /// an movement arc for robot </summary>
    public class Arc : MonoBehaviour
    {
        public Transform first;
        public Transform second;
        public float reduction, maxHeight;
        private Vector3 midPosition { get => (first.position + second.position) / 2; }

        public float DistanceValue()
        {
            float distance = Vector3.Distance(first.position, second.position) * reduction;
            Mathf.Clamp(distance, 0, maxHeight);

            // Lerp clamps its factor, so for a scaled distance d from 0 to maxHeight this gives
            // maxHeight minus d, and 0 beyond; maxHeight 2 and d 0.5 give 1.5.
            return Mathf.Lerp(0, maxHeight, (maxHeight - distance) / maxHeight);
        }

        public Vector3 GetParabolaPosition(float range)
        {
            // A range of 0.25 maps to factor 0.5 on the first half, halfway from first to the
            // midpoint.
            if (range <= 0.5f)
            {
                var first_half = Vector3.Lerp(first.position, midPosition, range * 2f);

                return Mathfx.Sinerp(first.position, first_half + Vector3.up * DistanceValue(), range * 2f);
            }
            else
            {
                var second_half = Vector3.Lerp(midPosition, second.position, (range - 0.5f) * 2f);

                return Mathfx.Coserp(second_half + Vector3.up * DistanceValue(), second.position, (range - 0.5f) * 2f);
            }
        }
    }
}
