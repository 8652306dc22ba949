/*
 * Base for tech-tree features. It holds a table from level to percentage, the percentage currently
 * chosen and a learned flag, and raises OnFeatureUnlocked when unlocked.
 */
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TechTree.Features
{
    public class Feature: SerializedMonoBehaviour
    {
        [SerializeField] private Dictionary<int, float> featureLevel = new Dictionary<int, float>();
        [SerializeField] private float percentageModifier;

        public float PercentageModifier => percentageModifier;
        public bool WasLearned { get; protected set; }

        private void OnValidate()
        {
            // With a single entry, the editor copies it into percentageModifier; the lookup uses
            // key 1, so that lone entry has to be keyed 1.
            if(featureLevel.Count == 1)
            {
                percentageModifier = featureLevel[1];
            }
        }

        public event Action OnFeatureUnlocked;

        public virtual void Unlock(int level = 1)
        {
            // For an unknown level, TryGetValue writes 0 into percentageModifier.
            featureLevel?.TryGetValue(level, out percentageModifier);
            WasLearned = true;

            OnFeatureUnlocked?.Invoke();
        }

        protected virtual void InvokeFeatureUnlocked()
        {
            OnFeatureUnlocked?.Invoke();
        }
    }
}
