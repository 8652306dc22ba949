/*
 * ScriptableObject asset that lists the perk templates. DevPointsManager copies each entry at
 * startup, so these lists hold the starting values, including whether a perk begins unlocked.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Evlemex.OccupyMars.TechTree
{
    [CreateAssetMenu(fileName = "PerksDescription", menuName = "TechTree/DevPoints/PerksDescription", order = 9)]
    public class PerksDescription : ScriptableObject
    {
        [SerializeField, Tooltip("Increase teches research progress (increase the amount of gained exp)")] List<TechTreePerk> techTreePerks;
        [SerializeField, Tooltip("Increase player capabilities (for example speed up hand drill or inrease the amount of mined resources)")] List<PlayerPerk> playerPerks;

        /// <summary>
        /// Returns the serialized list itself rather than a copy.
        /// </summary>
        public List<TechTreePerk> TechTreePerks => techTreePerks;
        public List<PlayerPerk> PlayerPerks => playerPerks;
    }
}
