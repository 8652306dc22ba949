/*
 * Picks one element of an array by the given method and updates the caller's lastIndex, so the
 * next call can follow on from it or avoid it.
 */
using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>Picks one entry of an array by an ItemSelectionMethod, remembering the last pick.</summary>
    public static class ItemSelection
    {
        public static T Select<T>(T[] items, ItemSelectionMethod method, ref int lastIndex)
        {
            if (items == null || items.Length == 0)
                return default(T);
            int index;
            switch (method)
            {
                case ItemSelectionMethod.InSequence:
                    // Wraps around: with 3 items and lastIndex 2 the pick is 0, and a starting
                    // lastIndex of -1 also gives 0.
                    index = (lastIndex + 1) % items.Length;
                    break;
                case ItemSelectionMethod.RandomlyButExcludeLast:
                    index = Random.Range(0, items.Length);
                    if (items.Length > 1 && index == lastIndex)
                        index = (index + 1 + Random.Range(0, items.Length - 1)) % items.Length;
                    break;
                default:
                    index = Random.Range(0, items.Length);
                    break;
            }
            lastIndex = index;
            return items[index];
        }
    }
}
