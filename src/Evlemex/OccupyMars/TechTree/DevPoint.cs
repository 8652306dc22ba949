/*
 * Tracks one category's progress: its level, spendable points and accumulated exp. The cost of
 * each next level grows linearly from the description's first-level cost. Tech-tree perks attached
 * to the category scale the exp it receives, and DevPointES2 is the flat snapshot that is copied
 * in and out when saving.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Evlemex.OccupyMars.TechTree
{
	public class DevPoint : ITechTreePerk
	{
		public List<TechTreePerk> UnlockedPerks { get => unlockedPerks;}
		public int CurrentLevel { get; set; }
		public int AvailablePoints { get; set; }
		public float CurrentExp { get; set; }
        /// <summary>
        /// Compares against the description's MaxPoints. A default description, where no entry
        /// matched the category, has MaxPoints 0, so any level counts as maxed.
        /// </summary>
        public bool IsMaxProgress => CurrentLevel >= Description.MaxPoints;
		public DevPointsDescription.DescriptionElement Description { get; set; }
        List<TechTreePerk> unlockedPerks = new List<TechTreePerk>();
        /// <summary>
        /// Caps the level used in the cost formula, not the level itself, so past this value the
        /// cost stays flat.
        /// </summary>
        [SerializeField] int maxValueLevel = 10;

        public DevPoint(DevPointsDescription.DescriptionElement description, int level = 0, int points = 0, float currentExp = 0)
		{
			CurrentLevel = level;
			AvailablePoints = points;
			CurrentExp = currentExp;
            Description = description;
        }

		public bool IsLevelUp()
		{
			if (IsMaxProgress) return false;
            return CurrentExp >= GetExpToReachNextPoint();
        }

		/// <summary>
		/// Sums the modifiers and flat bonuses of all attached perks and applies them once: with
		/// modifiers 0.1 and 0.2 and a flat bonus of 5, 10 exp becomes 10 * 1.3 + 5 = 18. The
		/// perks' own ApplyPerk is not called, so the modifiers add together instead of
		/// compounding.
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
		/// <summary>
		/// Cost grows linearly: with ExpToReachFirstPoint 100, level 0 needs 100 and level 3 needs
		/// 400. Any level at or above maxValueLevel (10) needs 1100.
		/// </summary>
		public float GetExpToReachNextPoint()
		{
			if (CurrentLevel < maxValueLevel)
				return Description.ExpToReachFirstPoint * (CurrentLevel + 1);
			else
                return Description.ExpToReachFirstPoint * (maxValueLevel + 1);
        }
	}

    /// <summary>
    /// Flat record stored by Easy Save, one per category. It has public fields and a parameterless
    /// constructor for loading.
    /// Have to be serialized  an manualy synch with DevPoint
    /// </summary>
    [System.Serializable]
    public class DevPointES2
    {
        public TechTreeEnums.Category tech;
        public int level = 0;
        public int availablePoints = 5;//Each time player get a level get this
        public float exp;
        /// <summary>
        /// Snapshot taken at save time; loading does not read it and derives max progress again
        /// from level and description.
        /// </summary>
        public bool isMaxProgress;
        public DevPointES2() { }
        public DevPointES2(TechTreeEnums.Category tech, DevPoint devPoint)
        {
            this.tech = tech;
            level = devPoint.CurrentLevel;
            availablePoints = devPoint.AvailablePoints;
            exp = devPoint.CurrentExp;
            isMaxProgress = devPoint.IsMaxProgress;
        }
    }
}
