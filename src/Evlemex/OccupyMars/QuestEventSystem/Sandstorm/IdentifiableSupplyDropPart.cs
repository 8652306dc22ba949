/*
 * Serializable pair of an ID and a resource source.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.QuestEventSystem.Sandstorm
{
    [System.Serializable]
    public class IdentifiableSupplyDropPart
    {
        public int ID;
        public ResourcesSourcue Resource;
    }
}
