/*
 * Data for the hacking minigame. OneOrder holds a list of icon indices. It can be filled with
 * distinct random indices, toggled one value at a time by guesses, and compared with another order
 * by counting shared values. OneOrderES2 is a plain copy of that list. HackingScriptable and
 * HackingDifficultyData hold the delay, icons, possible rewards, and icon and try counts for each
 * difficulty.
 */
using System;
using System.Collections.Generic;
using Freeplay.Data;
using UnityEngine;

namespace  Evlemex.OccupyMars.QuestEventSystem.Hacking
{
	public class OneOrder
	{
		public List<int> order = new List<int>();
		public OneOrder(OneOrder order)
		{
			// Copies the list so the two orders never share it.
			this.order = new List<int>(order.order);
		}

		public OneOrder(List<int> order)
		{
			this.order = new List<int>(order);
		}
		public OneOrder()
		{
			order = new List<int>();
		}

		public void CreateRandomOrder(int orderSize, int elementsCount)
		{
			order = new List<int>();
			
			// Keeps drawing until orderSize distinct values in [0, elementsCount) are collected.
			// orderSize must not exceed elementsCount, or the loop can never add enough values to
			// finish.
			while (order.Count < orderSize)
			{
				int r = UnityEngine.Random.Range(0, elementsCount);
				if(!order.Contains(r))
					order.Add(r);
			}
		}

		/// <summary>
		/// Works as a toggle. A value already present is removed and false is returned. Otherwise
		/// it is added, and true is returned once Count reaches maxGueses; with maxGueses 3, the
		/// third distinct value returns true.
		/// </summary>
		public bool AddToOrder(int maxGueses, int value)
		{
			if (order.Contains(value))
			{
				order.Remove(value);
				return false;
			}

			order.Add(value);

			if (order.Count >= maxGueses)
			{
				return true;
			}

			return false;
		}

		public void ClearOrder()
		{
			order = new List<int>();
		}

		/// <summary>
		/// Counts how many values of orderToCheck appear anywhere in this order, ignoring position,
		/// and treats three or more as correct. Example: {1,4,7} against {7,1,4,2} gives 3 and
		/// true.
		/// </summary>
		public bool CheckIfOrderCorrect(OneOrder orderToCheck, out int howManyCorrect)
		{
			howManyCorrect = 0;
			foreach (var i in orderToCheck.order)
			{
				if (order.Contains(i))
				{
					howManyCorrect++;
				}
			}

			if (howManyCorrect >= 3)
			{
				return true;
			}

			return false;
		}

		
	}
	public class OneOrderES2
	{
		public List<int> order;

		public OneOrderES2()
		{
		}

		public OneOrderES2(OneOrder order){
			this.order = new List<int>(order.order);
		}
	}
    
    [CreateAssetMenu(fileName = "MinigameData", menuName = "Minigame/MinigameData")]
    public class HackingScriptable : ScriptableObject
    {
        public float minigameDelayInGameHours;

        public List<Sprite> minigameIcons = new List<Sprite>();
        
        public List<EquipmentData> possibleEquipmentToGet = new List<EquipmentData>();
        /// <summary>
        /// MinigameObject.Init indexes this list by the freeplay difficulty level.
        /// </summary>
        public List<HackingDifficultyData> difficultyVersions = new List<HackingDifficultyData>();
    }

    [Serializable]
    public class HackingDifficultyData
    {
        public int iconsNumber;
        public int triesNumber;
    }
}
