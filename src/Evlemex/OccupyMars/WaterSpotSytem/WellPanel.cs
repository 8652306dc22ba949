/*
 * Drives a well's panel. It fills the player's emptiest water or oxygen bottle from the well's
 * stores, shows progress or error messages on one shared bar through coroutines run on the
 * GameControllerSecond singleton, and refreshes the stored, produced, spot, efficiency and power
 * figures. A fill runs createWaterBottle or CreateOxygenBottle, then CreateBottle, then
 * ChooseBottleToFill, which sets percentageValueToFill before CreateBottle reads it. UpdateText
 * runs after each started fill and, once subscribeEvent has run, on every
 * after10MinuteUpdateEvent. unSubscribeEvent, which also runs on destroy, detaches it again.
 */
using System.Collections;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using Evlemex.OccupyMars.UI.ChangePanel;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Evlemex.OccupyMars.WaterSpotSytem
{
    public class WellPanel : ChangePanel
    {
        /// <summary>
        /// CreateBottle calls this with the amount to take from the section and the new one-unit
        /// item built from the chosen bottle's ItemData.
        /// </summary>
        public delegate void StratProgessDelegate(float howMany, SavableItem item);

        /// <summary>
        /// Called by ProgressEnumerator only after the bar animation has finished and the bar is
        /// hidden.
        /// </summary>
        public delegate void EndProgessDelegate();

        [SerializeField]
        private Well well;

        public Button fillButton;

        public UnityEngine.UI.Image progress;

        public TextMeshProUGUI storedWaterText;

        public TextMeshProUGUI storedOxygenText;

        public TextMeshProUGUI storedMethaneText;

        public TextMeshProUGUI producingWaterText;

        public TextMeshProUGUI producingOxygenText;

        public TextMeshProUGUI producingMethaneText;

        public TextMeshProUGUI suppiledPowerText;

        public TextMeshProUGUI neededPowerText;

        [SerializeField]
        private TextMeshProUGUI currentWaterInSpotText;

        [SerializeField]
        private TextMeshProUGUI infoOnBarText;

        [SerializeField]
        private TextMeshProUGUI maxWaterInSpotText;

        [SerializeField]
        private TextMeshProUGUI flowInWaterSpotText;

        [SerializeField]
        private TextMeshProUGUI currentWaterEfficiencyText;

        [SerializeField]
        private TextMeshProUGUI currentOxygenEfficiencyText;

        [SerializeField]
        private TextMeshProUGUI currentMethanEfficiencyText;

        /// <summary>
        /// Fraction of durability left on the bottle chosen by ChooseBottleToFill. It only holds a
        /// meaningful value right after that call succeeds.
        /// </summary>
        private float percentageValueToFill;

        /// <summary>
        /// Keeps subscribeEvent from adding UpdateText to the static event a second time.
        /// </summary>
        private bool updateEventSubscribed;

        public void createWaterBottle()
        {
            // If IsEnoughValue reports false, the panel only shows the NoPower message and
            // consumes nothing.
            if (well.IsEnoughValue())
            {
                CreateBottle("Water Bottle", well.createWaterBottle, well.activateCreatedWaterBottle, KeyTranslation.NotEnoughWaterColon, well._waterSectionManager);
            }
            else
            {
                MonoSingleton<GameControllerSecond>.Instance.StartCoroutine(ErrorMessageEnumerator(KeyTranslation.NoPower));
            }
        }

        public void CreateOxygenBottle()
        {
            if (well.IsEnoughValue())
            {
                CreateBottle("Oxygen Bottle", well.CreateOxygenBottle, well.ActivateCreatedOxygenBottle, KeyTranslation.CO2ScrubberNotEnoughOxygen, well._OxygenSectionManager);
            }
            else
            {
                MonoSingleton<GameControllerSecond>.Instance.StartCoroutine(ErrorMessageEnumerator(KeyTranslation.NoPower));
            }
        }


        /// <summary>
        /// Removes one unit of the chosen bottle from the container it was found in, either the
        /// main inventory or the hotbar.
        /// </summary>
        public void RemoveEmptyBottle(ItemContainer inventory, SavableItem newSavableItem)
        {
            inventory.TryRemoveItem(newSavableItem, 1);
        }

        protected void CreateBottle(string itemName, StratProgessDelegate stratProgessDelegate,
            EndProgessDelegate endProgessDelegate, KeyTranslation notEnoughtTralsation,
            WaterSectionManager section)
        {
            // Both created items are checked, so an uncollected oxygen bottle also blocks a water
            // fill, and the other way round.
            if (well.waterCreatedItem.gameObject.activeSelf || well.oxygenCreatedItem.gameObject.activeSelf)
            {
                MonoSingleton<GameControllerSecond>.Instance.StartCoroutine(ErrorMessageEnumerator(KeyTranslation.CO2ScrubberTakeFilledTank));
                return;
            }

            ItemData itemToAdd;
            SavableItem newItem;
            ItemContainer inventory;

            if (ChooseBottleToFill(itemName, out itemToAdd, out newItem, out inventory))
            {
                // The filled item reuses the emptied bottle's ItemData with an amount of 1.
                var createBotle = new SavableItem(itemToAdd, 1, null);
                // An empty bottle costs 2 and a full one 0. For example, durability 25 of default
                // 100 gives 0.25, so the fill costs 2 - 0.5 = 1.5.
                float waterToConsume = 2f - 2f * percentageValueToFill;
                // The empty bottle is removed only after the store check passes, so a failed check
                // leaves the inventory unchanged and shows the caller's not-enough message.
                if (section.getActualStore() >= waterToConsume)
                {
                    RemoveEmptyBottle(inventory, newItem);
                    stratProgessDelegate(waterToConsume, createBotle);
                    MonoSingleton<GameControllerSecond>.Instance.StartCoroutine(ProgressEnumerator(endProgessDelegate));
                    UpdateText();
                }
                else
                {
                    MonoSingleton<GameControllerSecond>.Instance.StartCoroutine(ErrorMessageEnumerator(notEnoughtTralsation));
                }

                // Returning here keeps the NoBottleToFill message for the case where no bottle was
                // found.
                return;
            }

            MonoSingleton<GameControllerSecond>.Instance.StartCoroutine(ErrorMessageEnumerator(KeyTranslation.NoBottleToFill));
        }


        /// <summary>
        /// Scans the main inventory and then the hotbar container for items named itemName and
        /// keeps the one with the lowest current Durability. Because the comparison is strict, ties
        /// go to the first one found, with the main inventory ahead of the hotbar. Returns false
        /// and leaves all outputs null when nothing qualifies.
        /// </summary>
        private bool ChooseBottleToFill(string itemName, out ItemData itemToAdd,
            out SavableItem itemToRemove,
            out ItemContainer inventory)
        {
            itemToAdd = null;
            itemToRemove = null;
            inventory = null;
            // The search starts at 100 with a strict less-than, so a bottle whose durability is
            // 100 or more is never chosen.
            float i = 100;
            var t = MonoSingleton<InventoryController>.Instance.mainInventory.GetItems(itemName);
            foreach (var it in t)
            {
                if (it.GetPropertyValue("Durability").Float.Current < i)
                {
                    itemToRemove = it;
                    i = it.GetPropertyValue("Durability").Float.Current;
                    inventory = MonoSingleton<InventoryController>.Instance.mainInventory;
                }
            }

            t = MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarContainer.GetItems(itemName);
            foreach (var it in t)
            {
                if (it.GetPropertyValue("Durability").Float.Current < i)
                {
                    itemToRemove = it;
                    i = it.GetPropertyValue("Durability").Float.Current;
                    inventory = MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarContainer;
                }
            }

            if (itemToRemove == null)
                return false;

            // Current durability over its default. For example, 40 of 80 gives 0.5, which makes
            // CreateBottle take 1.
            percentageValueToFill = (i / itemToRemove.GetPropertyValue("Durability").Float.Default);
            itemToAdd = itemToRemove.ItemData;
            return true;
        }

        /// <summary>
        /// Fills the bar in 100 steps, each waiting at least 0.01 s, then hides the bar and only
        /// then runs the end delegate.
        /// </summary>
        private IEnumerator ProgressEnumerator(EndProgessDelegate endProgessDelegate)
        {
            infoOnBarText.text = Language.Get(KeyTranslation.CO2ScrubberFilling).ToUpper();
            progress.gameObject.SetActive(true);

            for (int i = 0; i < 100; i++)
            {
                progress.fillAmount = i / 100f;
                yield return new WaitForSeconds(0.01f);
            }

            progress.gameObject.SetActive(false);
            endProgessDelegate();
        }
        
        /// <summary>
        /// Uses the same text and bar as ProgressEnumerator. It shows the message with an empty bar
        /// for one second and then hides the bar.
        /// </summary>
        private IEnumerator ErrorMessageEnumerator(KeyTranslation key)
        {
            infoOnBarText.text = Language.Get(key).ToUpper();
            progress.gameObject.SetActive(true);
            progress.fillAmount = 0;

            yield return new WaitForSeconds(1f);

            progress.gameObject.SetActive(false);
        }


        public void subscribeEvent()
        {
            if (!updateEventSubscribed)
            {
                MainTimeControler.after10MinuteUpdateEvent += UpdateText;
                updateEventSubscribed = true;
            }
        }

        /// <summary>
        /// Removing a handler that was never added leaves a C# event unchanged, so calling this
        /// without a prior subscribe is harmless. Resetting the flag lets subscribeEvent attach
        /// again.
        /// </summary>
        public void unSubscribeEvent()
        {
            MainTimeControler.after10MinuteUpdateEvent -= UpdateText;
            updateEventSubscribed = false;
        }

        /// <summary>
        /// Detaching here stops the static time event from calling UpdateText on a destroyed panel.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            unSubscribeEvent();
        }

        public void UpdateText()
        {
            // Any exception is logged with its stack trace. Fields after the failing one keep
            // their previous text.
            try
            {
                storedWaterText.text = well._waterSectionManager.getActualStore().ToString("F2");
                
                storedOxygenText.text = well._OxygenSectionManager.getActualStore().ToString("F2");
                
                storedMethaneText.text = well._MethaneSectionManager.getActualStore().ToString("F2");
                
                // Each last production value is scaled by 6 before display; for example, 0.5 shows
                // as "3.00".
                producingWaterText.text = (well.lastProduction * 6).ToString("F2");
                
                producingOxygenText.text = (well.lastProductionOxygen * 6).ToString("F2");
                
                producingMethaneText.text = (well.lastProductionMethane * 6).ToString("F2");
                
                // Without a linked spot the three spot fields show zero, which formats as "0", "0"
                // and "0.0".
                if (well.SpotNotMono != null)
                {
                    currentWaterInSpotText.text = well.SpotNotMono.CurrentWaterVolume.ToString("0.#");
                    maxWaterInSpotText.text = well.SpotNotMono.SpotVolume.ToString("0.#");
                    flowInWaterSpotText.text = well.SpotNotMono.Flow.ToString("F1");
                }
                else
                {
                    float zeroValue = 0;
                    currentWaterInSpotText.text = zeroValue.ToString("0.#");
                    maxWaterInSpotText.text = zeroValue.ToString("0.#");
                    flowInWaterSpotText.text = zeroValue.ToString("F1");
                }

                // Efficiencies are fractions shown as whole percentages; for example, 0.856
                // becomes "86".
                currentWaterEfficiencyText.text = (well.CurrentWellEficiency * 100).ToString("F0");
                
                currentOxygenEfficiencyText.text = (well.CurrentOxygenEfficiency * 100).ToString("F0");
                
                currentMethanEfficiencyText.text = (well.CurrentMethanEfficiency * 100).ToString("F0");

                // When the power manager can produce energy, 5 is added to both figures. For
                // example, getValueGained 0.5 shows supplied as 5 + 3 = "8.00".
                if (MainTimeControler.powerManager.canProduceEnergy)
                {
                    suppiledPowerText.text = (5 + well._singleSectionManager.getValueGained() * 6).ToString("F2");
                    neededPowerText.text = (5 + well._singleSectionManager.GetValuePerHourNow()).ToString("F2");
                }
                else
                {
                    suppiledPowerText.text = (well._singleSectionManager.getValueGained() * 6).ToString("F2");
                    neededPowerText.text = (well._singleSectionManager.GetValuePerHourNow()).ToString("F2");
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError("Exception caught: " + ex.Message);
                Debug.LogError("Stack Trace: " + ex.StackTrace);
            }
        }
    }
}
