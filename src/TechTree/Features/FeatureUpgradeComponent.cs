/*
 * Base for components that react to a feature. Init runs the reaction at once if the feature is
 * already learned, then subscribes it for later unlocks; nothing is subscribed until Init runs.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace TechTree.Features
{
    public abstract class FeatureUpgradeComponent : SerializedMonoBehaviour
    {
        [SerializeField] protected Feature feature;

        protected abstract void OnFeatureUnlocked();

        protected virtual void Init()
        {
            if(feature.WasLearned)
            {
                OnFeatureUnlocked();
            }

            feature.OnFeatureUnlocked += OnFeatureUnlocked;
        }

        private void OnDestroy()
        {
            feature.OnFeatureUnlocked -= OnFeatureUnlocked;
        }
    }
}
