/*
 * Perk template for player capabilities that scales a value by a fraction and then adds a flat
 * amount. The copy constructor makes the per-game instance whose unlock flag the manager toggles.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.TechTree
{
    [System.Serializable]
    public class PlayerPerk : BaseTechTreePerk
    {
        [SerializeField] protected TechTreeEnums.PlayerPerkType type;
        [SerializeField, Tooltip("0.1 means 10 % increase")] protected float valueModifier;
        [SerializeField, Tooltip(" 100 means 100 additional value to add")] protected float valueToAdd;

        public TechTreeEnums.PlayerPerkType Type => type;

        public PlayerPerk(PlayerPerk playerPerk)
        {
            type = playerPerk.type;
            valueModifier = playerPerk.valueModifier;
            valueToAdd = playerPerk.valueToAdd;
            isUnlocked = playerPerk.IsUnlocked;
        }

        /// <summary>
        /// Multiplies first, then adds: a modifier of 0.1 and a bonus of 100 turn 50 into 155.
        /// </summary>
        public override float ApplyPerk(float value)
        {
            value *= (1 + valueModifier);
            value += valueToAdd;
            return value;
        }
    }

}
