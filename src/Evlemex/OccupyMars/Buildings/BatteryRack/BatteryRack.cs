using System;
using System.Collections.Generic;
using System.Linq;
using Evlemex.OccupyMars.CircuitBoardController;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.UI.ChangePanel;
using static Evlemex.OccupyMars.Utils.Keys.Values;
using Rewired;
using TMPro;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UltimateSurvival.InventoryEvents;
using UltimateSurvival.UI;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using BuildingPiece = UltimateSurvival.Building.BuildingPiece;

namespace Evlemex.OccupyMars.Buildings.BatteryRack
{
    /// <summary>
    /// Rack of shelves that charges the batteries placed in its sockets on every 10-minute tick.
    /// Power draw is the sum of RequiredPower over batteries not yet full.
    /// </summary>
    public class BatteryRack : ChangePanel, IPoweredDevice
    {
        [Space(20)] [Header("Battery Rack")] [SerializeField]
        private PieceVitals vitals;

        [SerializeField] private DevicePowerUsageController powerUsageController;
        [SerializeField] private ChangePanelBoardController boardController;
        [SerializeField] private BatteryRackShelf[] shelves;

        [Header("Charging")] [SerializeField] private SuitBatteryChargingHandler suitBatteryChargingHandler;
        [SerializeField] private List<BatteryPowerInfo> batteryPowerInfos;
        [Header("UI")] [SerializeField] private BatteryRackShelfUI[] shelvesUIs;
        [SerializeField] private TransferPanel transferPanel;
        [SerializeField] private ItemContainer playerInventoryContainer;

        [SerializeField] private TextMeshProUGUI requiredPowerTxt;


        private Dictionary<string, BatteryPowerInfo> batteryPowerDict = new();
        private List<BatteryRackSocket> populatedSockets = new();
        private List<ItemHolder> playerInventory;
        private List<ItemHolder> transferSlotInventory;

        private BuildStepByStep buildStepByStep;
        private BuildingPiece piece;

        private BatteryRackSocketUI lastClickedSocketUI;

        private float currentPowerUsage;
        private bool isActivated;

        public List<BatteryPowerInfo> BatteryPowerInfos => batteryPowerInfos;

        #region Unity Events

        public override void Awake()
        {
            base.Awake();
            piece = GetComponentInParent<BuildingPiece>();
            buildStepByStep = GetComponentInParent<BuildStepByStep>();
            // All other setup waits for build completion. The handler removes itself so setup runs
            // once.
            buildStepByStep.OnBuildComplete += onBuildComplete;
        }

        #endregion


        #region Initialization

        private void onBuildComplete()
        {
            buildStepByStep.OnBuildComplete -= onBuildComplete;
            MainTimeControler.after10MinuteUpdateEvent += on10MinutesUpdate;
            // The forced event drives the same charging step as the regular tick.
            MainTimeControler.forceAfter10MinuteEvent += on10MinutesUpdate;
            powerUsageController.Initialize(this, vitals);
            // currentPowerUsage is still 0 here because no battery has been added yet.
            requiredPowerTxt.text = $"{currentPowerUsage}{Language.Get(KeyTranslation.kWSlashH)}";
            // shelvesUIs is paired by index with shelves, so it must be at least as long.
            for (int i = 0; i < shelves.Length; i++)
            {
                shelves[i].Initialize(this);
                shelves[i].OnBatteryAddedToShelf += onBatteryAddedInShelf;
                shelves[i].OnBatteryRemovedFromShelf += onBatteryRemovedFromShelf;
                shelvesUIs[i].Initialize(shelves[i], this);
            }

            foreach (var batteryPowerInfo in batteryPowerInfos)
            {
                // Add throws on a duplicate BatteryName. Every battery name that can reach the
                // rack needs an entry, since the UI lookups below index the dictionary directly.
                batteryPowerDict.Add(batteryPowerInfo.BatteryName, batteryPowerInfo);
            }

            suitBatteryChargingHandler.SinglePowerDevice = GetComponentInParent<SinglePowerDevice>();
            playerInventory = MonoSingleton<InventoryController>.Instance.GetInventoryCollection();
            // The transfer slot is a single holder, always addressed as index 0.
            transferSlotInventory = MonoSingleton<InventoryController>.Instance.GetListHolders(1);
            playerInventoryContainer.Setup(playerInventory);
            transferPanel.ItemContainer.Setup(transferSlotInventory);
            transferPanel.ClearDisplay();
            transferSlotInventory[0].Updated.AddListener(onRackInventoryUpdated);
            // Save and load are hooked only after the build completes, so an unfinished rack
            // neither saves nor restores batteries.
            DataManager.OnLoadDataAfter2xBuildings += onLoad;
            DataManager.OnSaveData += onSave;
        }

        #endregion

        #region Methods

        /// <summary>
        /// returns empty socket if finds one
        /// </summary>
        /// <returns>null if there are no empty sockets</returns>
        private BatteryRackSocket FindEmptySlot(string batteryName)
        {
            // Shelves are tried in array order, so earlier shelves fill first. Sockets are matched
            // by battery name.
            foreach (var batteryRackShelf in shelves)
            {
                var socket = batteryRackShelf.GetFirstEmptySocket(batteryName);
                if (socket != null)
                {
                    return socket;
                }
            }

            return null;
        }

        private void UpdatePowerUsage()
        {
            // A battery whose data throws is logged and adds no power. For example, batteries
            // needing 2 and 3 with the second full give 2.
            currentPowerUsage = 0;
            foreach (BatteryRackSocket populatedSocket in populatedSockets)
            {
                try
                {
                    float maxDur = populatedSocket.BatteryInside.GetPropertyValue("Durability").Float.Default;
                    float curDur = populatedSocket.BatteryInside.GetPropertyValue("Durability").Float.Current;
                    if (curDur < maxDur) // if not charged fully add power usage
                    {
                        currentPowerUsage += batteryPowerDict[populatedSocket.BatteryName].RequiredPower;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("Exception caught: " + e.Message);
                    Debug.LogError("Stack Trace: " + e.StackTrace);
                }
            }

            powerUsageController.UpdatePowerUsage(currentPowerUsage, currentPowerUsage);
            requiredPowerTxt.text = $"{currentPowerUsage}{Language.Get(KeyTranslation.kWSlashH)}";
        }

        public void AccumulatorUpgradeUnlocked(float multipler)
        {
            // This divides the shared entry, which is the same object held in batteryPowerInfos. A
            // multiplier of 2 turns 10% into 5%, and repeated calls compound. Before build
            // completion the dictionary is empty, so the call does nothing.
            if (batteryPowerDict.ContainsKey($"{BatteryType.RoverPowerExtension}"))
            {
                batteryPowerDict[$"{BatteryType.RoverPowerExtension}"].ChargePercentPer10MinUpdate /= multipler;
            }
        }

        public void selectFirstOccupiedSocket()
        {
            foreach (var shelfUI in shelvesUIs)
            {
                var firstOccupiedSocketUI = shelfUI.GetFirstActiveSocketBTN();
                if (firstOccupiedSocketUI != null)
                {
                    firstOccupiedSocketUI.Button.Select();
                    return;
                }
            }
        }
        #endregion


        #region UI

        public void OnBatterySocketUIClick(SavableItem battery, BatteryRackSocketUI socketUI)
        {
            // A battery already in the transfer slot is moved out first. If that move fails, the
            // click is dropped so the slot is not overwritten.
            if (transferPanel.IsDisplaying)
            {
                if (!transferPanel.ItemContainer.TransferAllToAnotherContainer(transferPanel.ItemContainer
                        .DragElements[0]))
                {
                    return;
                }
            }

            transferPanel.ItemContainer.TryAddItem(battery);
            // Removing from the shelf fires OnBatteryRemovedFromShelf, which updates
            // populatedSockets and power usage.
            shelves[socketUI.AssignedSocket.ShelfIndex].RemoveBatteryFromShelf(socketUI.AssignedSocket);
            transferPanel.DisplayBattery(battery, batteryPowerDict[battery.Name].RequiredPower);
        }

        private void RefreshUI()
        {
            foreach (var shelfUI in shelvesUIs)
            {
                try {
                    shelfUI.RefreshUI();
                }
                catch (Exception e)
                {
                    Debug.LogError("Exception caught: " + e.Message);
                    Debug.LogError("Stack Trace: " + e.StackTrace);
                }
            }

            transferPanel.RefreshDisplay();
        }

        #endregion

        #region Events

        public void onChargeBTNClick()
        {
            // Expects an item in the transfer slot. The charge button is only shown while a
            // battery is displayed.
            var emptySlot = FindEmptySlot(transferPanel.ItemHolder.CurrentItem.Name);
            if (emptySlot == null)
            {
                transferPanel.ShowNotEnoughSpaceMessage();
                return;
            }

            SavableItem battery = transferPanel.ItemHolder.CurrentItem;
            shelves[emptySlot.ShelfIndex].AddBatteryToShelf(emptySlot, battery);
            transferPanel.ItemContainer.RemoveAllItems();
        }

        public void onTransferFromPanelBTNClick()
        {
            if (!transferPanel.ItemHolder.HasItem) return;

            // The slot is cleared only if the inventory accepted the item, so the battery is not
            // lost.
            if (playerInventoryContainer.TryAddItem(transferPanel.ItemHolder.CurrentItem))
            {
                transferPanel.ItemContainer.RemoveAllItems();
            }
        }

        private void on10MinutesUpdate()
        {
            // No charging while the board is broken, not installed, or the device is deactivated.
            if (boardController.isBroken || !boardController.isInstalled || !isActivated)
            {
                return;
            }

            foreach (var populatedSocket in populatedSockets)
            {
                try
                {
                    var durability = populatedSocket.BatteryInside.GetPropertyValue("Durability").Float;
                    float fullDurability = durability.Default;
                    if (durability.Current >= fullDurability) continue;
                    // Adds a percentage of full capacity, then clamps. With Default 100 and 10%, a
                    // battery at 95 ends at 100.
                    durability.Current += batteryPowerDict[populatedSocket.BatteryName]
                        .GetChargePer10Min(fullDurability);
                    durability.Current = Mathf.Clamp(durability.Current, 0, fullDurability);
                    populatedSocket.BatteryInside.GetPropertyValue("Durability")
                        .SetValue(ItemProperty.Type.Float, durability);
                }
                catch (Exception e)
                {
                    Debug.LogError("Exception caught: " + e.Message);
                    Debug.LogError("Stack Trace: " + e.StackTrace);
                }
            }

            // Recomputed after charging so batteries that just became full stop drawing power.
            UpdatePowerUsage();
            RefreshUI();
        }

        /// <summary>
        /// Called by transfer panel inventory
        /// </summary>
        private void onRackInventoryUpdated(ItemHolder holder)
        {
            if (holder.HasItem)
            {
                transferPanel.DisplayBattery(holder.CurrentItem, batteryPowerDict[holder.CurrentItem.Name].RequiredPower);
            }
            else
            {
                transferPanel.ClearDisplay();
            }
        }

        public void onBatteryAddedInShelf(BatteryRackSocket socket, SavableItem battery)
        {
            // populatedSockets is maintained only through these shelf events. Power usage is
            // recomputed on every change.
            populatedSockets.Add(socket);
            UpdatePowerUsage();
        }

        public void onBatteryRemovedFromShelf(BatteryRackSocket socket, SavableItem battery)
        {
            populatedSockets.Remove(socket);
            UpdatePowerUsage();
        }

        #endregion


        #region Save/Load

        public void onSave()
        {
            // Only sockets holding a battery are saved, each with its name, charge and indices.
            ES2.Save(new BatteryRackES2(populatedSockets),
                "BuildingSpecificData?tag=" + piece.ID.ToString() + "BatteryRack");
        }

        public void onLoad()
        {
            if (!ES2.Exists("BuildingSpecificData?tag=" + piece.ID.ToString() + "BatteryRack"))
            {
                return;
            }

            BatteryRackES2 data = ES2.Load<BatteryRackES2>("BuildingSpecificData?tag=" + piece.ID.ToString() +
                                                           "BatteryRack");
            foreach (var populatedSocketInfo in data.populatedSocketsInfo)
            {
                if (MonoSingleton<InventoryController>.Instance.Database.FindItemByName(
                        populatedSocketInfo.BatteryName, out ItemData itemData))
                {
                    // Batteries are rebuilt from the database. Charge is capped at the current
                    // Default so a saved value above capacity cannot exceed full.
                    SavableItem battery = new SavableItem(itemData, itemData.StackSize);
                    var durData = battery.GetPropertyValue("Durability").Float;
                    durData.Current = Math.Min(populatedSocketInfo.BatteryCharge, durData.Default);
                    battery.GetPropertyValue("Durability")
                        .SetValue(ItemProperty.Type.Float, durData);
                    // Saved shelf and socket indices must still fit the current shelves layout.
                    shelves[populatedSocketInfo.ShelfIndex].AddBatteryToShelf(populatedSocketInfo.SocketIndex, battery);
                }
            }

            // StartCoroutine returns at the coroutine's first yield, so the check below may run
            // before the slot is fully loaded.
            base.StartCoroutine(transferPanel.ContainerData.SlowLoadItems());

            if (transferPanel.ItemHolder.HasItem)
            {
                transferPanel.DisplayBattery(transferPanel.ItemHolder.CurrentItem,
                    batteryPowerDict[transferPanel.ItemHolder.CurrentItem.Name].RequiredPower);
            }
        }

        #endregion

        public override void OnDestroy()
        {
            base.OnDestroy();
            MainTimeControler.after10MinuteUpdateEvent -= on10MinutesUpdate;
            MainTimeControler.forceAfter10MinuteEvent -= on10MinutesUpdate;
            DataManager.OnLoadDataAfter2xBuildings -= onLoad;
            DataManager.OnSaveData -= onSave;
            // transferSlotInventory is set only in onBuildComplete, so it is null for a rack that
            // was never finished.
            if (transferSlotInventory != null && transferSlotInventory[0] != null)
            {
                transferSlotInventory[0].Updated.RemoveListener(onRackInventoryUpdated);
            }
        }

        #region DebugMethods

        [ContextMenu("Remove charge")]
        private void removeCharge()
        {
            foreach (var itemHolder in playerInventory)
            {
                if (itemHolder.HasItem)
                {
                    var property = itemHolder.CurrentItem.GetPropertyValue("Durability");
                    if (property != null)
                    {
                        ItemProperty.Float floatPropValue = property.Float;
                        floatPropValue.Current = 0;
                        property.SetValue(ItemProperty.Type.Float, floatPropValue);
                    }
                }
            }
        }

        #endregion

        #region IPoweredDevice

        public DevicePowerUsageController PowerUsageController => powerUsageController;
        public bool IsActivated => isActivated;
        public event Action OnDeviceActivated;
        public event Action OnDeviceDeactivated;

        public void Activate(bool activate)
        {
            isActivated = activate;
            if (activate)
            {
                InputEnabled = true;
                OnDeviceActivated?.Invoke();
            }
            else
            {
                InputEnabled = false;
                // Selection is cleared only when this rack is the master panel, so deactivation
                // does not drop another panel's selection.
                if (MonoSingleton<GameControllerSecond>.Instance && GameControllerSecond.MasterChangePanel == this)
                {
                    EventSystem.current.SetSelectedGameObject(null);
                }

                OnDeviceDeactivated?.Invoke();
            }
        }

        #endregion


        [Serializable]
        public class BatteryPowerInfo
        {
            [SerializeField] private string batteryName;
            [SerializeField] private float requiredPower;
            /// <summary>
            /// The inspector limits this to 0–100, but the setter does not.
            /// </summary>
            [SerializeField, Range(0,100f)] private float chargePercentPer10MinUpdate;

            private List<string> batteryNames => BatteryType.GetValues();
            public string BatteryName => batteryName;
            public float RequiredPower => requiredPower;
            public float ChargePercentPer10MinUpdate { get => chargePercentPer10MinUpdate; set { chargePercentPer10MinUpdate = value;} }

            public float GetChargePer10Min(float maxCapacity)
            {
                // For example, a capacity of 200 at 5% gives 10 per update.
                return maxCapacity * (chargePercentPer10MinUpdate / 100f);
            }
        }

        [Serializable]
        private struct TransferPanel
        {
            public bool IsDisplaying { get; private set; }
            public ContainerData ContainerData;
            public ItemContainer ItemContainer;
            public Button ChargeBTN;
            public Button TransferToInventoryBTN;
            public KeyTranslation batteryCapacityKey;
            public KeyTranslation powerToChargeKey;
            public KeyTranslation kWSlashH;
            /// <summary>
            /// Assumes the container has at least one holder.
            /// </summary>
            public ItemHolder ItemHolder => ItemContainer.ItemHolders[0];
            public TextMeshProUGUI PowerToChargeTxt;
            public TextMeshProUGUI BatteryCapacityTxt;
            public TextMeshProUGUI BatteryNameTxt;
            public TextMeshProUGUI NotEnoughSpaceTxt;

            private SavableItem displayedBattery;
            private float displayedBatteryRequiredPower;

            public void DisplayBattery(SavableItem battery, float requiredPower)
            {
                IsDisplaying = true;
                displayedBattery = battery;
                NotEnoughSpaceTxt.gameObject.SetActive(false);
                float curDurability = battery.GetPropertyValue("Durability").Float.Current;
                float maxDurability = battery.GetPropertyValue("Durability").Float.Default;
                // A zero maximum shows 0% instead of dividing by zero.
                float durabilityNormalized = maxDurability != 0 ? curDurability / maxDurability : 0;
                BatteryNameTxt.text = battery.TranslationName;
                BatteryCapacityTxt.text =
                    $"{Language.Get(batteryCapacityKey)} {Mathf.RoundToInt(durabilityNormalized * 100)}%";
                PowerToChargeTxt.text = $"{Language.Get(powerToChargeKey)}: {requiredPower}"+Language.Get(KeyTranslation.kWSlashH);
                ChargeBTN.gameObject.SetActive(true);
                TransferToInventoryBTN.gameObject.SetActive(true);
            }

            public void RefreshDisplay()
            {
                // Does nothing while no battery is displayed.
                if (displayedBattery == null) return;
                float curDurability = displayedBattery.GetPropertyValue("Durability").Float.Current;
                float maxDurability = displayedBattery.GetPropertyValue("Durability").Float.Default;
                float durabilityNormalized = maxDurability != 0 ? curDurability / maxDurability : 0;
                BatteryCapacityTxt.text =
                    $"{Language.Get(batteryCapacityKey)} {Mathf.RoundToInt(durabilityNormalized * 100)}%";
            }

            public void ShowNotEnoughSpaceMessage()
            {
                if (NotEnoughSpaceTxt != null)
                {
                    NotEnoughSpaceTxt.gameObject.SetActive(true);
                }
            }

            public void ClearDisplay()
            {
                IsDisplaying = false;
                displayedBattery = null;
                ChargeBTN.gameObject.SetActive(false);
                TransferToInventoryBTN.gameObject.SetActive(false);
                BatteryNameTxt.text = "";
                BatteryCapacityTxt.text = "-";
                PowerToChargeTxt.text = "-";
                if (NotEnoughSpaceTxt != null)
                {
                    NotEnoughSpaceTxt.gameObject.SetActive(false);
                }
            }
        }
    }

    [Serializable]
    public class BatteryRackSocketES2
    {
        public string BatteryName;
        public float BatteryCharge;
        public int SocketIndex;
        public int ShelfIndex;

        public BatteryRackSocketES2(BatteryRackSocket socket)
        {
            BatteryName = socket.BatteryInside.Name;
            // Only the current charge is stored. Capacity comes from the database item on load.
            BatteryCharge = socket.BatteryInside.GetPropertyValue("Durability").Float.Current;
            SocketIndex = socket.SocketIndex;
            ShelfIndex = socket.ShelfIndex;
        }

        /// <summary>
        /// Lets the type be created without a socket, as when data is read back.
        /// </summary>
        public BatteryRackSocketES2()
        {
        }
    }
}
