/*
 * Deals loot for an outpost from an MMOutpostLootData asset. SetupItems builds a shuffled order of
 * indices for each item list, and GetItem draws from the first list until it is empty, then from
 * the second, then at random from the default items. Each draw reports a list ID and an index, so
 * the item can be rebuilt with GetItem(list, ID) or put back with ReturnItem. The shuffled orders
 * are written and read through DataManager's save and load events, which are subscribed in Start
 * and removed in OnDestroy. SetupItems must run before any draw, because the index lists are only
 * created there or in OnLoad.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Outposts
{
    public class MMItemDropTable : MonoBehaviour
    {
        public MMOutpostLootData lootData;

        /// <summary>
        /// Shuffled indices into lootData.firstItems. GetItem consumes them from the front and
        /// ReturnItem appends to the back.
        /// </summary>
        private List<int> firstItemsList;
        /// <summary>
        /// Chance from 0 to 1 that GetItem tries the ordered lists before the default items. With
        /// 0.25, about one draw in four does.
        /// </summary>
        public float dropChance;

        private List<int> secondItemsList;
        private List<int> boxesItemsList;
        private List<int> dropEventItemsList;
        private List<int> dropEventSimpleItemsList;

        private List<GameObject> specialItemsList;

        void Start()
        {
            DataManager.OnSaveData += OnSave;
            DataManager.OnLoadData += OnLoad;
        }

        /// <summary>
        /// Each call replaces the lists with fresh permutations, so three first items might give
        /// [2, 0, 1]. Special items are copied in their asset order rather than shuffled.
        /// </summary>
        public void SetupItems()
        {
            this.firstItemsList = GetRandomList(lootData.firstItems.Count);
            this.secondItemsList = GetRandomList(lootData.secondItems.Count);
            this.boxesItemsList = GetRandomList(lootData.boxItems.Count);
            this.specialItemsList = new List<GameObject>(lootData.specialItems);
            this.dropEventItemsList = GetRandomList(lootData.eventDropItems.Count);
            this.dropEventSimpleItemsList = GetRandomList(lootData.eventDropItems.Count);
        }

        /// <summary>
        /// A count of 0 gives the range 0..-1, the loop never runs, and the result is an empty
        /// list.
        /// </summary>
        private List<int> GetRandomList(int count)
        {
            return new List<int>(UniqueRandom(0, count - 1));
        }

        /// <summary>
        /// Save, existence check and load all build the same key from the prefix plus the id, so
        /// the ids must match exactly.
        /// </summary>
        List<int> LoadList(string id)
        {
            return new List<int>(ES2.LoadArray<int>("GameData?tag=" + id));
        }

        bool CheckListExist(string id)
        {
            return ES2.Exists("GameData?tag=" + id);
        }

        void SaveList(List<int> list, string id)
        {
            ES2.Save(list.ToArray(), "GameData?tag=" + id);
        }

        /// <summary>
        /// Stores the remaining, partly consumed orders, so a reload resumes where drawing stopped.
        /// </summary>
        void OnSave()
        {
            SaveList(firstItemsList, "FirstItemList");
            SaveList(secondItemsList, "SecondItemsList");
            SaveList(boxesItemsList, "BoxList");
            SaveList(dropEventItemsList, "EventDropList");
        }

        /// <summary>
        /// A list is overwritten only when its key exists, so any other list keeps the value
        /// SetupItems gave it. Exceptions are logged and not rethrown.
        /// </summary>
        void OnLoad()
        {
            try
            {
                if (ES2.Exists("GameData?tag=FirstItemList"))
                {
                    if (CheckListExist("FirstItemList"))
                    {
                        firstItemsList = LoadList("FirstItemList");
                    }

                    if (CheckListExist("SecondItemsList"))
                    {
                        secondItemsList = LoadList("SecondItemsList");
                    }

                    if (CheckListExist("EventDropList"))
                    {
                        dropEventItemsList = LoadList("EventDropList");
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Exception caught: " + e.Message);
                Debug.LogError("Stack Trace: " + e.StackTrace);
            }
        }

        /// <summary>
        /// Takes and removes the front index. It throws on an empty list, so callers should check
        /// CheckEventLootTableEmpty first.
        /// </summary>
        public DropEventLoot GetNextDropEventLoot()
        {
            int index = this.dropEventItemsList[0];
            this.dropEventItemsList.RemoveAt(0);
            return lootData.eventDropItems[index];
        }

        /// <summary>
        /// Draws with replacement. The integer Range excludes its upper bound, so every index is
        /// valid.
        /// </summary>
        public DropEventLoot GetBasicDropEventLoot()
        {
            int index = UnityEngine.Random.Range(0, lootData.eventSimpleDropItems.Count);
            return lootData.eventSimpleDropItems[index];
        }

        /// <summary>
        /// listID is 1 or 2 for the ordered lists and 0 for default items. Example: dropChance 0.5,
        /// roll 0.3, firstItemsList [4, 1] gives listID 1, index 4, and leaves [1].
        /// </summary>
        public GameObject GetItem(out int listID, out int index)
        {
            if (UnityEngine.Random.Range(0f, 1f) < dropChance)
            {
                if (firstItemsList.Count > 0)
                {
                    listID = 1;
                    index = firstItemsList[0];
                    firstItemsList.RemoveAt(0);
                    return lootData.firstItems[index];
                }
                else if (secondItemsList.Count > 0)
                {
                    listID = 2;
                    index = secondItemsList[0];
                    secondItemsList.RemoveAt(0);
                    return lootData.secondItems[index];
                }
                else
                {
                    listID = 0;
                    index = UnityEngine.Random.Range(0, lootData.defaultItems.Count);
                    return lootData.defaultItems[index];
                }
            }
            else
            {
                listID = 0;
                index = UnityEngine.Random.Range(0, lootData.defaultItems.Count);
                return lootData.defaultItems[index];
            }
        }

        /// <summary>
        /// List IDs 0 to 3 map to default, first, second and box items. Any other ID yields null.
        /// </summary>
        public GameObject GetItem(int list, int ID)
        {
            if (list == 0)
            {
                return lootData.defaultItems[ID];
            }
            else if (list == 1)
            {
                return lootData.firstItems[ID];
            }
            else if (list == 2)
            {
                return lootData.secondItems[ID];
            }
            else if (list == 3)
            {
                return lootData.boxItems[ID];
            }

            return null;
        }

        /// <summary>
        /// Only list IDs 1 and 2 are tracked, so returning a default or box item does nothing. A
        /// returned index is drawn again only after the indices already queued.
        /// </summary>
        public void ReturnItem(int list, int ID)
        {
            if (list == 1)
            {
                firstItemsList.Add(ID);
            }
            else if (list == 2)
            {
                secondItemsList.Add(ID);
            }
        }

        /// <summary>
        /// The index is chosen and written to number before the 40% roll, so number is set even
        /// when null is returned.
        /// </summary>
        public GameObject RandSpecialItem(out int number)
        {
            int n = UnityEngine.Random.Range(0, specialItemsList.Count);
            number = n;
            float rand = UnityEngine.Random.Range(0f, 1f);
            if (rand < 0.4f)
                return GetSpecialItem(n);
            else
                return null;
        }

        /// <summary>
        /// Gives the same random index as both result and out value. With an empty list, Range(0,
        /// 0) yields 0.
        /// </summary>
        public int RandBoxItem(out int number)
        {
            int n = UnityEngine.Random.Range(0, boxesItemsList.Count);
            number = n;
            return n;
        }

        public bool CheckEventLootTableEmpty()
        {
            return CheckDropTableEmpty(dropEventItemsList);
        }

        public bool CheckDropTableEmpty(List<int> listToCheck)
        {
            if (listToCheck.Count == 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Draws without replacement, lazily, so each value from min to max appears exactly once.
        /// For 0..2 the result might be 1, 2, 0.
        /// </summary>
        private System.Collections.Generic.IEnumerable<int> UniqueRandom(int minInclusive, int maxInclusive)
        {
            List<int> candidates = new List<int>();
            for (int i = minInclusive; i <= maxInclusive; i++)
            {
                candidates.Add(i);
            }


            System.Random rnd = new System.Random();

            while (candidates.Count > 0)
            {
                int index = rnd.Next(candidates.Count);
                yield return candidates[index];
                candidates.RemoveAt(index);
            }
        }

        public GameObject GetSpecialItem(int number)
        {
            return specialItemsList[number];
        }

        /// <summary>
        /// Picks uniformly at random, unlike the overload above that takes a chosen index.
        /// </summary>
        public GameObject GetSpecialItem()
        {
            return specialItemsList[UnityEngine.Random.Range(0, specialItemsList.Count)];
        }

        /// <summary>
        /// Unsubscribing stops the static events from calling back into a destroyed component. The
        /// generation flag is also cleared here.
        /// </summary>
        void OnDestroy()
        {
            MapMagicOutpost.IsGenerating = false;
            DataManager.OnSaveData -= OnSave;
            DataManager.OnLoadData -= OnLoad;
        }

        /// <summary>
        /// Non-simple loot is consumed from the shuffled queue, while simple loot is drawn at
        /// random and can repeat.
        /// </summary>
        public DropEventLoot GetEventLoot(bool isSimple)
        {
            if (!isSimple)
            {
                return GetNextDropEventLoot();
            }
            else
            {
                return GetBasicDropEventLoot();
            }
        }
    }

    /// <summary>
    /// Asset that designers create from the Outposts menu. Its lists hold the prefabs that the drop
    /// table's indices point into.
    /// </summary>
    [CreateAssetMenu(fileName = "OutPostLootData", menuName = "Outposts/OutPostLootData", order = 1)]
    public class MMOutpostLootData : ScriptableObject
    {
        public List<GameObject> firstItems;
        public List<GameObject> secondItems;
        public List<GameObject> boxItems;
        public List<GameObject> defaultItems;
        public List<GameObject> specialItems;

        public List<DropEventLoot> eventDropItems;
        public List<DropEventLoot> eventSimpleDropItems;
    }
}
