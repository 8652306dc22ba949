/*
 * Fills oxygen bottles taken from the player's inventory and, in buildable mode, also produces
 * oxygen into a store and draws power. In buildable mode, Awake registers the power demand; after
 * construction, each afterDevicesBeforeUpdateEvent adds a sixth of oxygenProduction while power is
 * enough. CreateOxygenBottle checks in order for a pending bottle, enough stored oxygen and a
 * bottle to fill. It then removes that bottle, deducts oxygen and plays a progress bar before the
 * filled bottle can be picked up. Only whether a filled bottle is waiting is saved, under a
 * per-piece key in buildable mode and a shared key otherwise. subscribeEvent and unSubscribeEvent
 * toggle tracking of the low-power error panel.
 */
using Evlemex.OccupyMars.ElecSubsSystem;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using Evlemex.OccupyMars.UI;
using TMPro;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.Buildings
{
    public class MiniCO2Scrubber : MonoBehaviour
    {
        [SerializeField]
        private DeviceCreatedItem oxygenCreatedItem;
        [SerializeField]
        private Image progressImage;
        [SerializeField]
        private TextMeshProUGUI infoText;
        /// <summary>
        /// When false, no power or oxygen store is used, bottles are filled without cost, and the
        /// save key is shared.
        /// </summary>
        [SerializeField]
        private bool scrubberBuildable;
        [SerializeField]
        private BuildingPiece buildingPiece;

        [SerializeField]
        private SingleWaterDevice oxygenDevice;
        /// <summary>
        /// Each powered update adds a sixth of this value to the oxygen store.
        /// </summary>
        [SerializeField]
        private float oxygenProduction;
        [SerializeField]
        private SinglePowerDevice powerDevice;
        [SerializeField]
        private float powerNeeded;
        [SerializeField]
        private TextMeshProUGUI energyErrorPanelText;
        [SerializeField]
        private GameObject errorPanel;

        private BuildStepByStep buildStepByStep;
        private string savingPath = "MiniCO2Scrubber";
        private bool buttonActive = true;
        /// <summary>
        /// Keeps the power listener from being added or removed twice.
        /// </summary>
        protected bool updateEventSubscribed = false;

        private void Awake()
        {
            // Power demand is registered right away, before construction finishes, and OnDestroy
            // removes the same values.
            if (scrubberBuildable)
            {
                powerDevice.AddPowerUsedByDevice(powerNeeded, powerNeeded, true);
                buildStepByStep = buildingPiece.GetComponent<BuildStepByStep>();
                buildStepByStep.OnBuildComplete += onBuildComplete;
            }
        }
        private void OnDestroy()
        {
            if (scrubberBuildable)
            {
                powerDevice.RemovePowerUsedByDevice(powerNeeded, powerNeeded, true);                
                buildStepByStep.OnBuildComplete -= onBuildComplete;
                // Removing a handler that was never added to an event has no effect, so this is
                // harmless for an unfinished build.
                MainTimeControler.waterManager.afterDevicesBeforeUpdateEvent -= hourUpdate;
            }
        }

        private void OnEnable()
        {
            // Save and load follow the enabled state, so a disabled scrubber is neither saved nor
            // loaded.
            DataManager.OnSaveData += Save;
            DataManager.OnLoadDataAfter2xBuildings += Load;
        }
        private void OnDisable()
        {
            DataManager.OnSaveData -= Save;
            DataManager.OnLoadDataAfter2xBuildings -= Load;
        }

        public void onBuildComplete()
        {
            MainTimeControler.waterManager.afterDevicesBeforeUpdateEvent += hourUpdate;
        }
        public virtual void subscribeEvent()
        {
            if (!updateEventSubscribed)
            {
                updateEventSubscribed = true;
                // Called once right away so the error panel matches the current power before any
                // change is reported.
                energyChange();
                powerDevice.valueGainedPer10Min.AddChangeListener(energyChange);
            }
        }
        public virtual void unSubscribeEvent()
        {
            if (updateEventSubscribed)
            {
                updateEventSubscribed = false;
                powerDevice.valueGainedPer10Min.RemoveChangeListener(energyChange);
            }
        }
        private void energyChange()
        {
            if (!powerDevice.isEnoughValue())
            {
                errorPanel.SetActive(true);
                // Shows power gained against power needed, each to one decimal, such as 3.0/5.0
                // followed by the unit.
                energyErrorPanelText.text = powerDevice.getValueGained().ToString("F1") + "/" + powerDevice.GetValuePerHourNow().ToString("F1") + " " + Language.Get(KeyTranslation.kWSlashH);
            }
            else
            {
                errorPanel.SetActive(false);
            }
        }

        public void hourUpdate()
        {
            if (powerDevice.isEnoughValue())
            {
                // For example, oxygenProduction 12 adds 2 on each call while power is enough.
                oxygenDevice.setActualStore(oxygenDevice.getActualStore() + (oxygenProduction / 6));
            }
        }

        public void CreateOxygenBottle()
        {
            // Blocks new requests while a progress or message coroutine is running.
            if (!buttonActive) return;

            ItemData itemData = new ItemData();
            float howMany = 0;
            if (oxygenCreatedItem.gameObject.activeSelf)
            {
                StartCoroutine(InfoDisplayEnumerator(KeyTranslation.CO2ScrubberTakeFilledTank));
                return;
            }
            // The oxygen cost is computed before a bottle is removed, so a refusal here takes
            // nothing from the inventory.
            if (scrubberBuildable && !CheckIfHasEnoughtOxygen(out howMany, "Oxygen Bottle"))
            {
                StartCoroutine(InfoDisplayEnumerator(KeyTranslation.CO2ScrubberNotEnoughOxygen));
                return;
            }
            if (!ChooseBottleToFill("Oxygen Bottle", out itemData))
            {
                StartCoroutine(InfoDisplayEnumerator(KeyTranslation.NoBottleToFill));
                return;
            }
            if (scrubberBuildable)
            {
                // Oxygen is deducted only after a bottle has been removed, so a failed search
                // costs nothing.
                oxygenDevice.setActualStore(oxygenDevice.getActualStore() - howMany);
            }
            // A fresh item is built from the removed bottle's item data, with amount 1.
            SavableItem savableItem = new SavableItem(itemData, 1);
            FinalOxygenBottle(savableItem);
            StartCoroutine(ProgressEnumerator());
        }

        private void FinalOxygenBottle(SavableItem newSavableItem)
        {
            oxygenCreatedItem.ItemToAdd = newSavableItem;
            // The collider stays off until ProgressEnumerator finishes, so the bottle cannot be
            // taken while it fills.
            oxygenCreatedItem.GetComponent<Collider>().enabled = false;
            oxygenCreatedItem.gameObject.SetActive(true);
        }
        private void ActivateCreatedOxygenBottle()
        {
            oxygenCreatedItem.GetComponent<Collider>().enabled = true;
        }
        /// <summary>
        /// Picks the bottle with the lowest Durability strictly below 100. The hotbar replaces the
        /// main-inventory pick only when lower, so ties keep the main inventory. One unit is
        /// removed from its container, and false is returned when every bottle is at 100 or above.
        /// </summary>
        private bool ChooseBottleToFill(string itemName, out ItemData itemData)
        {
            itemData = null;
            SavableItem savableItem = null;
            float tankDurability = 100;
            bool isInMainInventory = false;
            foreach (SavableItem tankItem in UltimateSurvival.MonoSingleton<InventoryController>.Instance.mainInventory.GetItems(itemName))
            {
                if (tankItem.GetPropertyValue("Durability").Float.Current < tankDurability)
                {
                    savableItem = tankItem;
                    tankDurability = tankItem.GetPropertyValue("Durability").Float.Current;
                    isInMainInventory = true;
                }
            }
            foreach (SavableItem tankItem in UltimateSurvival.MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarContainer.GetItems(itemName))
            {
                if (tankItem.GetPropertyValue("Durability").Float.Current < tankDurability)
                {
                    savableItem = tankItem;
                    tankDurability = tankItem.GetPropertyValue("Durability").Float.Current;
                    isInMainInventory = false;
                }
            }
            if (savableItem != null)
            {
                itemData = savableItem.ItemData;
                if (isInMainInventory)
                {
                    UltimateSurvival.MonoSingleton<InventoryController>.Instance.mainInventory.TryRemoveItem(savableItem, 1);
                }
                else
                {
                    UltimateSurvival.MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarContainer.TryRemoveItem(savableItem, 1);
                }
                return true;
            }
            return false;
        }
        private bool CheckIfHasEnoughtOxygen(out float howMany, string itemName)
        {
            // Starts at 100, so with no partly filled bottle the cost below is 0.
            float minDurability = 100;
            foreach (SavableItem tankItem in UltimateSurvival.MonoSingleton<InventoryController>.Instance.mainInventory.GetItems(itemName))
            {
                if (tankItem.GetPropertyValue("Durability").Float.Current < minDurability)
                {
                    minDurability = tankItem.GetPropertyValue("Durability").Float.Current;
                }
            }

            foreach (SavableItem tankItem in UltimateSurvival.MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarContainer.GetItems(itemName))
            {
                if (tankItem.GetPropertyValue("Durability").Float.Current < minDurability)
                {
                    minDurability = tankItem.GetPropertyValue("Durability").Float.Current;
                }
            }
            float normalizedMinDurability = minDurability / 100;
            // 100 Durability counts as 2 store units. For example, a lowest Durability of 25 gives
            // 0.25, so 2 - 0.5 = 1.5 units are needed.
            howMany = 2 - 2 * normalizedMinDurability;
            if (oxygenDevice.getActualStore() >= howMany)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        private System.Collections.IEnumerator ProgressEnumerator()
        {
            buttonActive = false;
            infoText.text = Language.Get(KeyTranslation.CO2ScrubberFilling).ToUpper();
            progressImage.gameObject.SetActive(true);
            // 100 waits of 0.01 s each take at least one second, and longer at low frame rates,
            // since each wait lasts at least a frame.
            for (int i = 0; i < 100; i++)
            {
                progressImage.fillAmount = i / 100f;
                yield return new WaitForSeconds(0.01f);
            }
            progressImage.gameObject.SetActive(false);
            ActivateCreatedOxygenBottle();
            buttonActive = true;
        }
        /// <summary>
        /// Shows a message for one second with an empty bar, blocking the button meanwhile.
        /// </summary>
        private System.Collections.IEnumerator InfoDisplayEnumerator(KeyTranslation key)
        {
            buttonActive = false;
            infoText.text = Language.Get(key).ToUpper();
            progressImage.gameObject.SetActive(true);
            progressImage.fillAmount = 0f;
            yield return new WaitForSeconds(1f);
            progressImage.gameObject.SetActive(false);
            buttonActive = true;
        }

        private void Save()
        {
            try
            {
                if (scrubberBuildable)
                {
                    // In buildable mode the key includes the piece ID, so each placed scrubber
                    // keeps its own flag.
                    ES2.Save(oxygenCreatedItem.gameObject.activeSelf, "BuildingSpecificData?tag=" + savingPath + buildingPiece.ID.ToString());
                }
                else
                {
                    ES2.Save(oxygenCreatedItem.gameObject.activeSelf, "BuildingSpecificData?tag=" + savingPath);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("Exception caught: " + e.Message);
                Debug.LogError("Stack Trace: " + e.StackTrace);
            }
        }

        private void Load()
        {
            try
            {
                bool isActive = false;
                if (scrubberBuildable)
                {
                    // Without a saved entry the pending-bottle state stays as it is.
                    if (!ES2.Exists("BuildingSpecificData?tag=" + savingPath + buildingPiece.ID.ToString()))
                    {
                        return;
                    }
                    isActive = ES2.Load<bool>("BuildingSpecificData?tag=" + savingPath + buildingPiece.ID.ToString());
                }
                else
                {
                    if (!ES2.Exists("BuildingSpecificData?tag=" + savingPath))
                    {
                        return;
                    }
                    isActive = ES2.Load<bool>("BuildingSpecificData?tag=" + savingPath);
                }
                if (isActive)
                {
                    // Only the flag is saved, so a generic Oxygen Bottle from the database is
                    // rebuilt instead of the original item.
                    ItemData itemData = new ItemData();
                    MonoSingleton<InventoryController>.Instance.Database.FindItemByName("Oxygen Bottle", out itemData);
                    SavableItem savableItem = new SavableItem(itemData, 1);
                    oxygenCreatedItem.ItemToAdd = savableItem;
                    oxygenCreatedItem.gameObject.SetActive(true);
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("Exception caught: " + e.Message);
                Debug.LogError("Stack Trace: " + e.StackTrace);
            }
        }
    }
}
