/*
 * Completes when the printed-item counts for all names in itemname together reach itemscount. Init
 * copies itemscount into taskRequirement. Each check re-reads
 * statistics.itemsStatistics.printedItems until isCompleted latches. While the task is assigned,
 * invokeEvent listens to OnPrint and asks the owning technology to re-check this recipe.
 */
using Statistics;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Events;

namespace Evlemex.OccupyMars.TechTree
{
    [CreateAssetMenu(fileName = "PrintInShredder", menuName = "TechTree/TechTreeTask/PrintInShredder", order = 1)]
    public class TreePrintInShredderReceipe : TreeBaseReceipe
    {
        public string[] itemname;
        public int itemscount;
        private GlobalStatistics statistics;

        public override void Init() {
            base.Init();
            statistics = MonoSingleton<GlobalStatistics>.Instance;
            taskRequirement = itemscount;
        }

        public override float GetCurrentTaskValue() {
            CheckReceipeConditions();
            return currentValue;
        }

        public override bool CheckReceipeConditions() {

            // The singleton is fetched again in case Init has not cached it yet.
            if (statistics == null) statistics = MonoSingleton<GlobalStatistics>.Instance;
            if (isCompleted) return true;

            RefreshTaskValue(statistics.itemsStatistics.printedItems);
            isCompleted = CheckRequirement();
            return isCompleted;
        }

        public void RefreshTaskValue(DictionaryLists<DictionaryListsUlong> dict) {
            int counter = 0;

            // Adds every record under every listed name, casting each value to int. A name with 2
            // and another with 1 give 3; an empty array gives 0.
            for (int i = 0; i < itemname.Length; i++) {
                foreach (var item in dict.GetRecordsValue(itemname[i])) {
                    counter += (int)item.value;
                }
            }
            currentValue = counter;
        }

        public bool CheckRequirement() {
            // The comparison is inclusive: itemscount 3 is met by a total of 3.
            return itemscount <= currentValue;
        }
        public override void assigneEvents(TechTreeTechnology tech) {
            techToEvents = tech;
            GameEvents ev = MonoSingleton<GameEvents>.Instance;
            ev.OnPrint += invokeEvent;
        }
        public override void unAssigneEvents() {
            GameEvents ev = MonoSingleton<GameEvents>.Instance;
            ev.OnPrint -= invokeEvent;
        }
        /// <summary>
        /// The printed name and amount are ignored; a full recount happens through checkRecipe.
        /// </summary>
        public void invokeEvent(string a, ulong b)
        {
            techToEvents.checkRecipe(this);
        }
    }
}
