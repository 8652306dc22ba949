using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>Keeps a number field between min and max in the Inspector.</summary>
    public class ClampAttribute : PropertyAttribute
    {
        public readonly float min, max;

        public ClampAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }
}
