/*
 * Abstract ScriptableObject base for technology costs: each checks affordability, spends the cost,
 * describes itself and says whether a table is required.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.TechTree
{
    [System.Serializable]
    public abstract class TechnologyCost : ScriptableObject
    {
        public abstract bool IsAffordable(TechTreeTechnology technology = null);
        public abstract void SpendForCost(TechTreeTechnology technology = null);
        public abstract string GetString();
        public abstract bool IsTableRequired();
    }
}
