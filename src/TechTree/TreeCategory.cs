/*
 * Maps a technology state to its display color, requirement sprite and technology sprite. Each
 * value is read from one of four inspector-set appearances, one for each of Locked, Unlocked,
 * Completed and ToClaim.
 */
using Evlemex.OccupyMars.TechTree;
using UnityEngine;

namespace TechTree
{
    public class TreeCategory : MonoBehaviour
    {
        /// <summary>
        /// For a given state, all three getters read the same appearance, so the color and both
        /// sprites always come from one entry.
        /// </summary>
        [SerializeField]
        private StateAppearance appearanceOnLocked;
        [SerializeField]
        private StateAppearance appearanceOnUnlocked;
        [SerializeField]
        private StateAppearance appearanceOnCompleted;
        [SerializeField]
        private StateAppearance appearanceToClaim;


        /// <summary>
        /// Picks the color of the appearance that matches the state.
        /// </summary>
        public Color GetColor(TechTreeEnums.TechnologyState state)
        {
            switch (state)
            {
                case TechTreeEnums.TechnologyState.Completed:
                    return appearanceOnCompleted.color;
                case TechTreeEnums.TechnologyState.Locked:
                    return appearanceOnLocked.color;
                case TechTreeEnums.TechnologyState.Unlocked:
                    return appearanceOnUnlocked.color;
                case TechTreeEnums.TechnologyState.ToClaim:
                    return appearanceToClaim.color;
            }
            // Any state outside the four cases gives black.
            return Color.black;
        }

        /// <summary>
        /// Returns the requirement sprite of the appearance that matches the state.
        /// </summary>
        public Sprite GetReqSprite(TechTreeEnums.TechnologyState state)
        {
            switch (state)
            {
                case TechTreeEnums.TechnologyState.Completed:
                    return appearanceOnCompleted.reqSprite;
                case TechTreeEnums.TechnologyState.Locked:
                    return appearanceOnLocked.reqSprite;
                case TechTreeEnums.TechnologyState.Unlocked:
                    return appearanceOnUnlocked.reqSprite;
                case TechTreeEnums.TechnologyState.ToClaim:
                    return appearanceToClaim.reqSprite;
            }

            // Any other state gives null, so callers need to handle a missing sprite.
            return null;
        }
        /// <summary>
        /// Returns the technology sprite of the appearance that matches the state; any other state
        /// gives null.
        /// </summary>
        public Sprite GetTechSprite(TechTreeEnums.TechnologyState state)
        {
            switch (state)
            {
                case TechTreeEnums.TechnologyState.Completed:
                    return appearanceOnCompleted.techSprite;
                case TechTreeEnums.TechnologyState.Locked:
                    return appearanceOnLocked.techSprite;
                case TechTreeEnums.TechnologyState.Unlocked:
                    return appearanceOnUnlocked.techSprite;
                case TechTreeEnums.TechnologyState.ToClaim:
                    return appearanceToClaim.techSprite;
            }
            return null;
        }
    }
}
