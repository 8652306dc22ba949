/*
 * Searches a transform and all its descendants level by level with a queue, returning the first
 * object with exactly that name (the parent itself included) or null.
 */
using UnityEngine;

namespace UltimateSurvivalMod
{
    /// <summary>Finds a descendant by name at any depth (breadth first).</summary>
    public static class TransformDeepChildExtension
    {
        public static Transform FindDeepChild(Transform parent, string name)
        {
            var queue = new System.Collections.Generic.Queue<Transform>();
            queue.Enqueue(parent);
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                if (current.name == name)
                    return current;
                foreach (Transform child in current)
                    queue.Enqueue(child);
            }
            return null;
        }
    }
}
