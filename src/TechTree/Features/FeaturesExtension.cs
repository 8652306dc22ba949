/*
 * Helpers that turn a feature's percentage into game values, with neutral results while the
 * feature is not learned.
 */
using UnityEngine;

namespace TechTree.Features
{
    public static class FeaturesExtension
    {
        /// <summary>
        /// E.g. value 200 with modifier 25 gives 50; before learning it gives 0.
        /// </summary>
        public static float CalculatePercentage(this Feature feature, float currentValue)
        {
            if (feature.WasLearned)
            {
                return (currentValue / 100f) * feature.PercentageModifier; ;
            }

            return 0f;
        }

        /// <summary>
        /// E.g. modifier 150 gives 1.5. A modifier of 0 or less counts as 100 and gives 1, the same
        /// as not learned.
        /// </summary>
        public static float CalculateMultiplayer(this Feature feature)
        {
            float feat = 100f;
            if (feature.PercentageModifier > 0f)
            {
                feat = feature.PercentageModifier;
            }

            if (feature.WasLearned)
            {
                return feat / 100f;
            }

            return 1f;
        }
    }
}
