using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>
    /// Inspector limits for a number field: the editor keeps the value between Min and Max.
    /// </summary>
    public class ClampAttribute : PropertyAttribute
    {
        public readonly float Min;
        public readonly float Max;

        public ClampAttribute(float min, float max)
        {
            Min = min;
            Max = max;
        }
    }
}
