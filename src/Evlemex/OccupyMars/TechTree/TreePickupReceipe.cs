/*
 * Completes in one of two modes. Normally the player must pick up itemCount of the item named
 * itemname. With isPickupAnyTool set, that many different items from the "Tool" category must each
 * have been picked up at least once. Counts are read from statistics.itemsStatistics.item on every
 * check until isCompleted latches. The event hookup is guarded by techToEvents, so repeated assign
 * or unassign calls add or remove the OnPickup handler only once. GetFullDescription builds the
 * localized task text shown to the player.
 */
using Statistics;
using System.Linq;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Events;

namespace Evlemex.OccupyMars.TechTree
{

    [CreateAssetMenu(fileName = "ItemsTask", menuName = "TechTree/TechTreeTask/ItemsTask", order = 1)]
    public class TreePickupReceipe:TreeBaseReceipe {
        public string itemname;
        public int itemCount;

        [SerializeField]
        private bool isPickupAnyTool;

        [SerializeField]
        private KeyTranslation itemNameTranslation;

        private GlobalStatistics statistics;

        public override void Init() {
            base.Init();
            statistics = MonoSingleton<GlobalStatistics>.Instance;
            taskRequirement = itemCount;
        }

        public override float GetCurrentTaskValue() {
            CheckReceipeConditions();
            return currentValue;
        }

        public override bool CheckReceipeConditions() {

            if (statistics == null) statistics = MonoSingleton<GlobalStatistics>.Instance;
            if (isCompleted) return true;

            RefreshTaskValue(statistics.itemsStatistics.item);
            isCompleted = CheckRequirement();
            return isCompleted;
        }

        private void RefreshTaskValue(DictionaryLists<DictionaryListsUlong> dict) {
            // In tool mode the count is the number of different tools with a nonzero record, not
            // the total number of pickups: picking up one tool five times gives 1.
            if (isPickupAnyTool) {
                //Get All items in category of name "Tool" and check that they were picked up at least once
                ItemCategory tools = MonoSingleton<InventoryController>.Instance.Database.Categories.
                    Where(x => x.Name == "Tool").FirstOrDefault<ItemCategory>();

                float count = 0;
                
                foreach(var item in tools.Items) {                    
                    if (dict.GetRecordValue(item.Name).value > 0) {
                        count++;
                    }  
                }

                currentValue = count;
            } else {
                // Outside tool mode, the raw pickup total of the single named item is used.
                currentValue = dict.GetRecordValue(itemname).value;
            }
        }

        private bool CheckRequirement() {
            // taskRequirement was copied from itemCount in Init; the comparison is inclusive.
            return currentValue >= taskRequirement ;
        }

        public override void assigneEvents(TechTreeTechnology tech) {
            // While already bound to a technology, a second subscription is skipped, so the
            // handler is never added twice.
            if (techToEvents != null) return;

            techToEvents = tech;
            GameEvents ev = MonoSingleton<GameEvents>.Instance;
            ev.OnPickup += invokeEvent;

        }

        public override void unAssigneEvents() {
            if (techToEvents == null) return;

            // techToEvents is cleared so that a later assigneEvents call passes its guard and
            // subscribes again.
            techToEvents = null;
            GameEvents ev = MonoSingleton<GameEvents>.Instance;
            ev.OnPickup -= invokeEvent;

        }

        public void invokeEvent(string a, ulong b) {
            techToEvents.checkRecipe(this);
        }

        public override string GetFullDescription() {
            string retString = "";
            if (!isCompleted) {
                // With itemCount 5 this gives the localized description, ": ", the localized item
                // name and " x5". After completion only the done text is shown.
                retString = Language.Get(receipeDescription) + ": " + Language.Get(itemNameTranslation) +" x" + itemCount.ToString();
            } else {
                retString = Language.Get(KeyTranslation.BlueprintTechtreeBuildDoneView);
            }

            return retString;
        }
    }
}
