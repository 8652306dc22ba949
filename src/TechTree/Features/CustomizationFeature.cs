/*
 * Feature unlocked by a string key. Unlock looks up an inspector-assigned modifier for that key
 * and applies it if one is found. It then marks the feature learned and raises the unlocked event,
 * even when no modifier matches.
 */
using TechTree.Features.Modifiers;
using UnityEngine;
using System.Collections.Generic;
using Sirenix.OdinInspector;

namespace TechTree.Features
{
    public class CustomizationFeature: Feature, IFeature
    {
        [SerializeField] private Dictionary<string, IFeatureModifier> featureModifiers = new Dictionary<string, IFeatureModifier>();

        public void Unlock(string technologyFeature)
        {
            IFeatureModifier modifier = null;
            featureModifiers?.TryGetValue(technologyFeature, out modifier);
            if (modifier != null)
            {
                modifier.ApplyModifier();
            }


            WasLearned = true;
            InvokeFeatureUnlocked();
        }
    }
}
