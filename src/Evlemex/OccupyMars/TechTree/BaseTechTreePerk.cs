/*
 * Abstract base for perks: it holds a serialized unlocked flag with a public accessor, and each
 * subclass supplies its own value transform.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.TechTree
{
    [System.Serializable]
	public abstract class BaseTechTreePerk 
    {
        [SerializeField] protected bool isUnlocked;

        public bool IsUnlocked
        {
            get => isUnlocked;
            set => isUnlocked = value;
        }

        public abstract float ApplyPerk(float value);
    }

}
