/*
 * Perk that raises exp gain for whole categories or for specific activities, through a fractional
 * modifier and a flat bonus. DevPointsManager copies each asset entry and attaches the copy to the
 * matching DevPoint and PlayerActivity lists. Their ApplyPerks methods then read ExpModifier and
 * ExpToAdd.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Evlemex.OccupyMars.TechTree
{
    [System.Serializable]
    public class TechTreePerk : BaseTechTreePerk
    {
        [SerializeField] protected TechTreeEnums.TechTreePerkType type;
        [SerializeField, Tooltip("0.1 means 10 % increase | 1 mean 100 % increase (exp total = exp * 2) ") ] protected float expModifier;
        [SerializeField, Tooltip("100 means 100 additional exp to add")] protected float expToAdd;
        [SerializeField] protected List<TechTreeEnums.Category> entirelyCategoriesToBoost;
        [SerializeField] protected List<TechTreeEnums.ActivityType> activitiesToBoost;


        public TechTreeEnums.TechTreePerkType Type => type;
        public float ExpModifier => expModifier;
        public float ExpToAdd => expToAdd;
        /// <summary>
        /// Creates an empty list on first access if none was serialized, so AttachPerks never
        /// iterates over null.
        /// </summary>
        public List<TechTreeEnums.Category> EntirelyCategoriesToBoost 
        {
            get 
            {
                if (entirelyCategoriesToBoost == null) 
                {
                    entirelyCategoriesToBoost = new List<TechTreeEnums.Category>();
                }
                return entirelyCategoriesToBoost;
            }
        }
        public List<TechTreeEnums.ActivityType> ActivitiesToBoost
        {
            get
            {
                if (activitiesToBoost == null)
                {
                    activitiesToBoost = new List<TechTreeEnums.ActivityType>();
                }
                return activitiesToBoost;
            }
        }

        /// <summary>
        /// Copies the numbers and the unlock flag but shares both target lists with the source, so
        /// changing a list through the copy also changes the template.
        /// </summary>
        public TechTreePerk(TechTreePerk techTreePerk)
        {
            type = techTreePerk.type;
            expModifier = techTreePerk.expModifier;
            expToAdd = techTreePerk.expToAdd;
            isUnlocked = techTreePerk.isUnlocked;
            entirelyCategoriesToBoost = techTreePerk.entirelyCategoriesToBoost;
            activitiesToBoost = techTreePerk.activitiesToBoost;
        }

        /// <summary>
        /// Applies a single perk: with a modifier of 1 and a bonus of 100, 50 exp becomes 200.
        /// </summary>
        public override float ApplyPerk(float exp)
        {
            exp *= (1 + expModifier);
            exp += expToAdd;
            return exp;
        }
    }

}
