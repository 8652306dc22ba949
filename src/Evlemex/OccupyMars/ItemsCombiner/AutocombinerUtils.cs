/*
 * Static helpers for the item group combiners. They merge a Float property of two stacks by
 * weighted average, maximum or minimum, test whether two values are close enough to merge (either
 * within a fixed fraction of a maximum or inside the same band of sorted thresholds), and perform
 * the default stack merge that fills the first stack up to its stack size.
 */
using System;
using System.Collections.Generic;
using UltimateSurvival;
using static UltimateSurvival.ItemProperty;
using UnityEngine;

namespace Evlemex.OccupyMars.ItemsCombiner
{
    internal static class AutocombinerUtils
    {
        /// <summary>
        /// Weights each value by its count: 80 over 3 items and 40 over 1 item gives (240 + 40) / 4
        /// = 70. If both counts are zero, the float division gives NaN.
        /// </summary>
        public static void CombineByAverage(Value result, Float value1, Float value2, int item1CombiningCount, int item2CombiningCount)
        {
            // Reads the result's current Float, replaces only Current and writes it back with
            // SetValue, so the other Float fields keep their values.
            var resultValue = result.Float;
            resultValue.Current = (value1.Current * item1CombiningCount + value2.Current * item2CombiningCount) / (item1CombiningCount + item2CombiningCount);
            result.SetValue(UltimateSurvival.ItemProperty.Type.Float, resultValue);
        }

        /// <summary>
        /// Writes the larger of the two Current values into the result.
        /// </summary>
        public static void CombineByBiggerValue(Value result, Float value1, Float value2)
        {
            var resultValue = result.Float;
            resultValue.Current = Math.Max(value1.Current, value2.Current);
            result.SetValue(UltimateSurvival.ItemProperty.Type.Float, resultValue);
        }

        /// <summary>
        /// Writes the smaller of the two Current values into the result.
        /// </summary>
        public static void CombineByLowerValue(Value result, Float value1, Float value2)
        {
            var resultValue = result.Float;
            resultValue.Current = Math.Min(value1.Current, value2.Current);
            result.SetValue(UltimateSurvival.ItemProperty.Type.Float, resultValue);
        }

        ///<Summary>similarityRanges must be sorted</Summary>
        public static bool AreSimilarByPercentage(SavableItem item1, SavableItem item2,
            string propertyName, SortedSet<float> similarityRanges)
        {
            // Item1's Default value is the scale for both items' Current values.
            float maxValue = item1.GetPropertyValue(propertyName).Float.Default;
            float value1 = item1.GetPropertyValue(propertyName).Float.Current;
            float value2 = item2.GetPropertyValue(propertyName).Float.Current;

            return AreSimilarByPercentage(value1, value2, maxValue, similarityRanges);
        }

        /// <summary>
        /// Turns both values into fractions of maxValue and compares them against the thresholds in
        /// AreSimilar.
        /// </summary>
        public static bool AreSimilarByPercentage(float value1, float value2, float maxValue, SortedSet<float> similarityRanges)
        {
            float item1Percentage = value1 / maxValue;
            float item2Percentage = value2 / maxValue;

            return AreSimilar(item1Percentage, item2Percentage, similarityRanges);
        }

        /// <summary>
        /// Fixed-tolerance variant that uses item1's Default as the scale for both items.
        /// </summary>
        public static bool AreSimilarByPercentage(SavableItem item1, SavableItem item2,
            string propertyName, float proctentageDifference)
        {
            float maxValue = item1.GetPropertyValue(propertyName).Float.Default;
            float value1 = item1.GetPropertyValue(propertyName).Float.Current;
            float value2 = item2.GetPropertyValue(propertyName).Float.Current;

            return AreSimilarByPercentage(value1, value2, maxValue, proctentageDifference);
        }

        /// <summary>
        /// Returns false if either fraction is roughly zero or if they differ by more than the
        /// tolerance. With max 100 and tolerance 0.15, 50 and 62 give 0.50 and 0.62, a difference
        /// of 0.12, so true; 50 and 70 give 0.20, so false.
        /// </summary>
        public static bool AreSimilarByPercentage(float value1, float value2, float maxValue, float proctentageDifference)
        {
            float percentage1 = value1 / maxValue;
            float percentage2 = value2 / maxValue;

            if (
                Mathf.Approximately(0, percentage1) ||
                Mathf.Approximately(0, percentage2) ||
                Math.Abs(percentage1 - percentage2) > proctentageDifference
            )
                return false;

            return true;
        }

        /// <summary>
        /// A SortedSet enumerates in ascending order, so thresholds are checked from smallest to
        /// largest. At the first threshold that either value is at or below, the result is true
        /// only if both are. Values above every threshold count as similar. With {0.25, 0.5, 1},
        /// 0.3 and 0.45 give true, while 0.2 and 0.3 give false.
        /// </summary>
        public static bool AreSimilar<T>(T value1, T value2, SortedSet<T> similarityRanges) where T : IComparable
        {
            var iterator = similarityRanges.GetEnumerator();

            while (iterator.MoveNext())
            {
                var is1LowerThanCurrentRange = value1.CompareTo(iterator.Current) <= 0;
                var is2LowerThanCurrentRange = value2.CompareTo(iterator.Current) <= 0;

                if (is1LowerThanCurrentRange != is2LowerThanCurrentRange)
                    return false;

                if (is1LowerThanCurrentRange)
                    return true;

            }

            return true;
        }

        /// <summary>
        /// Moves as many units of item2 as fit in item1's free space. With stack size 10, item1 at
        /// 7 and item2 at 5, 3 units move, the leftovers are 2 and the new item holds 10. The new
        /// item copies item1's data, quest flag and property values; item2 is not changed here.
        /// </summary>
        public static SavableItem DefaultCombine(SavableItem item1, SavableItem item2, out int item2leftovers)
        {
            int influenceToItem1 = Mathf.Clamp(item2.CurrentInStack, 0, item1.ItemData.StackSize - item1.CurrentInStack);

            item2leftovers = item2.CurrentInStack - influenceToItem1;

            return new SavableItem(item1.ItemData, item1.QuestItem, item1.CurrentInStack + influenceToItem1, item1.CurrentPropertyValues);
        }
    }
}
