/*
 * Keeps one shared input provider in a static field, claimed by the first provider to wake.
 * Callers read values from it through typed selectors, which check or cast the instance to the
 * requested subtype.
 */
using System;
using UnityEngine;

namespace PELLANOR.Common.Input
{
    /// <summary>
    /// Provides a universal input loader. It takes input from the first loaded input provider and serves it to all 
    /// communicators.
    /// </summary>
    public abstract class InputProvider : MonoBehaviour
    {
        /// <summary>
        /// Singleton instance.
        /// </summary>
        public static InputProvider Instance = null;


        public virtual void Awake()
        {
            // Later providers leave the field unchanged, so the first one to wake stays shared.
            if (Instance == null)
            {
                Instance = this;
            }
        }


        public virtual void OnDestroy()
        {
        }
        
        public static int CombinedInput<T>(Func<T, int> selector) where T : InputProvider
        {
            // When Instance is null or not a T, the selector receives null.
            return selector(Instance as T);
        }
        
        public static float CombinedInput<T>(Func<T, float> selector) where T : InputProvider
        {
            return selector(Instance as T);
        }
        
        
        public static bool CombinedInput<T>(Func<T, bool> selector) where T : InputProvider
        {
            // Returns false without calling the selector when Instance is null or not a T.
            if (Instance is T && selector(Instance as T) == true)
            {
                return true;
            }

            return false;
        }

        public static Vector2 CombinedInput<T>(Func<T, Vector2> selector) where T : InputProvider
        {
            // Zero is what callers get when Instance is not a T.
            Vector2 input = Vector2.zero;
            if (Instance is T)
            {
                input = selector(Instance as T);
            }

            return input;
        }

        public static void CombinedInput<T>(Action<T> selector) where T : InputProvider
        {
            // The action receives null when Instance is not a T.
            selector(Instance as T);
        }
    }
}
