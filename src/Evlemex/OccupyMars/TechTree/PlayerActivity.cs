/*
 * Describes one kind of player action and the exp it yields per unit for each category. At runtime
 * it also holds whether the action has been done yet and which tech-tree perks boost it. The
 * manager copies asset entries through the copy constructor and attaches perks to the copy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Evlemex.OccupyMars.TechTree
{
    [System.Serializable]
    public class PlayerActivity : ITechTreePerk
    {
        [SerializeField] private TechTreeEnums.ActivityType type;
        [SerializeField] private KeyTranslation translation;
        [SerializeField] private List<ExpDescription> expList;
        [System.Serializable]
        public struct ExpDescription 
        {
            [SerializeField] private TechTreeEnums.Category tech;
            [SerializeField, Tooltip("Exp amount to add for 1 activity unit")] private float expToAdd;
            public TechTreeEnums.Category Tech { get => tech;}
            /// <summary>
            /// First-time exp is expToAdd times the factor: 10 with a factor of 3 gives 30, and 10
            /// on every later time.
            /// </summary>
            public float GetExp(bool isFirstTime, float firstTimeFactor)
            {
                if (isFirstTime)
                    return expToAdd * firstTimeFactor;
                else
                    return expToAdd;
            }
        }
        public TechTreeEnums.ActivityType Type { get => type;}
        public List<ExpDescription> ExpList { get =>expList; }
        public List<TechTreePerk> UnlockedPerks { get => unlockedPerks;}
        public bool IsFirstTime { get => isFirstTime; set => isFirstTime = value; }
        public KeyTranslation Translation => translation;

        private List<TechTreePerk> unlockedPerks = new List<TechTreePerk>();
        bool isFirstTime = true;

        public PlayerActivity(TechTreeEnums.ActivityType type)
        {
            this.type = type;
        }
        /// <summary>
        /// Shares the source's expList instance but starts with its own empty perk list and the
        /// first-time flag set.
        /// </summary>
        public PlayerActivity(PlayerActivity activity)
        {
            this.type = activity.Type;
            this.translation = activity.Translation;
            this.expList = activity.ExpList;
            this.isFirstTime = true;
        }

        /// <summary>
        /// Stacks the same way as DevPoint.ApplyPerks: all modifiers are summed before a single
        /// multiply, then flat bonuses are added. With no perks the value comes back unchanged.
        /// </summary>
        public float ApplyPerks(float value) 
        {
            float modifier = 0;
            float exp = 0;
            foreach (var perk in unlockedPerks)
            {
                modifier += perk.ExpModifier;
                exp += perk.ExpToAdd;
            }
            value *= 1 + modifier;
            value += exp;
            return value;
        }
    }
}
