/*
 * Counts prints of one fixed item, read from the printedItems statistic under the name held in
 * itemName, and completes at itemCount. Here, assigneEvents and unAssigneEvents treat techToEvents
 * as a subscribed flag, so repeated calls don't add or remove the OnPrint handler twice. Until
 * completion, the description shows the item and required count; after that it shows a fixed done
 * text.
 */
using Statistics;
using UnityEngine;
using UnityEngine.Events;
using UltimateSurvival;

namespace Evlemex.OccupyMars.TechTree
{

    [CreateAssetMenu(fileName = "CentrifugeTask", menuName = "TechTree/TechTreeTask/CentrifugeTask")]
    public class TreeCentrifugeItemCreatedReceipe : TreeBaseReceipe
    {
        [SerializeField]
        int itemCount;
        /// <summary>
        /// These two fields are private and not marked SerializeField, so Unity does not save them
        /// and assets cannot change them. itemName is the statistics key, and itemTranslation is
        /// the display text.
        /// </summary>
        string itemName = "Uranium pipe";
        KeyTranslation itemTranslation = KeyTranslation.UraniumPipe;
        GlobalStatistics statistics;


        public override void Init()
        {
            base.Init();
            statistics = MonoSingleton<GlobalStatistics>.Instance;
            // Overwrites any taskRequirement set on the asset with itemCount.
            taskRequirement = itemCount;
        }

        public override float GetCurrentTaskValue()
        {
            CheckReceipeConditions();
            return currentValue;
        }

        public override bool CheckReceipeConditions()
        {

            if (statistics == null) statistics = MonoSingleton<GlobalStatistics>.Instance;

            if (isCompleted) return true;


            RefreshTaskValue(statistics.itemsStatistics.printedItems);

            isCompleted = currentValue >= taskRequirement;
            return isCompleted;
        }

        public void RefreshTaskValue(DictionaryLists<DictionaryListsUlong> dict)
        {
            currentValue = dict.GetRecordValue(itemName).value;
        }

        public override void assigneEvents(TechTreeTechnology tech)
        {
            // Already subscribed, so this returns without adding the handler a second time.
            if (techToEvents != null)
                return;

            techToEvents = tech;

            MonoSingleton<GameEvents>.Instance.OnPrint += InvokeEvent;

        }

        public override void unAssigneEvents()
        {
            if (techToEvents == null)
                return;

            // Cleared before unsubscribing, so InvokeEvent ignores any event that still arrives.
            techToEvents = null;

            MonoSingleton<GameEvents>.Instance.OnPrint -= InvokeEvent;
        }

        /// <summary>
        /// The parameters shadow the fields of the same names and are not used. Any printed item
        /// refreshes the count of this task's own item.
        /// </summary>
        public void InvokeEvent(string itemName, ulong itemCount)
        {
            if (techToEvents == null)
                return;

            // Unlike CheckReceipeConditions, this line does not fetch statistics lazily, so Init
            // or an earlier check must have set it.
            RefreshTaskValue(statistics.itemsStatistics.printedItems);

            techToEvents.checkRecipe(this);
        }


        public override string GetFullDescription()
        {
            string description = "";

            if (!isCompleted)
            {
                // Example with itemCount 3: the translated description, a colon, the translated
                // item name and "x3".
                description = Language.Get(receipeDescription) + ": " + Language.Get(itemTranslation) + " x" + itemCount;
            }
            else
            {
                description = Language.Get(KeyTranslation.BlueprintTechtreeBuildDoneView);
            }
            return description;

        }
    }
}
