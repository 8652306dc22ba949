/*
 * Manages the workbench's repair slot. It watches which inventory item the player puts there,
 * switches the UI action buttons to match, and moves the item onto the table for repair, upgrade
 * or assembly. Init links the WorkbenchTable, and OnItemChanged does nothing before that;
 * UpdateController then calls OnItemChanged whenever a new item appears. The Check methods are the
 * button actions: they verify the item's properties and the table slots, put the tool or board
 * variant on the table, and take the item out of the main inventory or hotbar.
 * AddOrRemoveBoard(true) returns a board with its durability scaled by the variant.
 */
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival;
using System;
using UltimateSurvival.GUISystem;
using Devdog.General.ThirdParty.UniLinq;


namespace WBench
{
    public class WorkbenchSlotController : MonoBehaviour
    {
        /// <summary>
        /// Item slots on the table; every busy or occupied check here loops over them.
        /// </summary>
        public List<WorkbenchItemSlotController> slots = new List<WorkbenchItemSlotController>();

        public WorkbenchUIController uiController;

        /// <summary>
        /// The slot the player drops an inventory item into; its CurrentItem drives all buttons and
        /// actions here.
        /// </summary>
        public Slot repairSlot;

        private ItemDatabase database;
        private WorkbenchTable controller;

        /// <summary>instance na tool ze slotu</summary>
        private Slot slotWithItemToRemove;

        /// <summary>
        /// Set in OnItemChanged to the circuit panel's board box slot while that panel is open,
        /// otherwise to null.
        /// </summary>
        public Slot LastSlotWithCircuitBox { get; private set; }
        /// <summary>
        /// The repair-slot item last handled. UpdateController compares against it so OnItemChanged
        /// runs once per new item, and setting it to null makes the next item count as new.
        /// </summary>
        public SavableItem PreviousItem { get; set; }

        private bool assembly;

        /// <summary>
        /// Item property names; Durability is also looked up by its literal text in OnItemChanged
        /// and CheckItemToRepair.
        /// </summary>
        private string upgradableTag = "Upgradable";
        private string toolLevelTag = "ToolLevel";
        private string durabilityTag = "Durability";
        private string useOnWorkbenchTag = "UseOnWorkbench";
        private string assemblyTag = "Assembled";


        public void Init(WorkbenchTable controller)
        {
            // Seeding PreviousItem with the current item stops UpdateController treating it as
            // new.
            database = MonoSingleton<InventoryController>.Instance.Database;

            PreviousItem = repairSlot.CurrentItem;
            this.controller = controller;

            uiController.inventoryView.DeactivateButtons();

            // If any table slot holds an item or is busy, the repair slot is blocked and the view
            // is left as it is; otherwise the view is cleared and the slot unblocked.
            foreach (var item in slots)
            {
                if(item.HasItem() || item.DuringAction())
                {
                    repairSlot.BlockSlot = true;
                    return;
                }
            }

            ClearRepairView();
            repairSlot.BlockSlot = false;
        }

        public void UpdateController()
        {
            // An empty slot triggers nothing, so taking the item out doesn't refresh the buttons.
            if (repairSlot.CurrentItem != null && repairSlot.CurrentItem != PreviousItem)
            {                
                OnItemChanged();
            }            
        }

        public void ToogleAssembly()
        {
            assembly = !assembly;
        }

        /// <summary>
        /// Rebuilds the button set from scratch: all buttons off, then Repair, Assembly, Take and
        /// Upgrade switched on from the item's properties and the table state.
        /// </summary>
        public void OnItemChanged()
        {
            // Stays inert until Init has linked the table.
            if(controller == null)
            {
                return;
            }

            var isActionDuring = false;

            // A busy slot anywhere on the table later blocks the Upgrade button.
            foreach (var item in slots)
            {
                if(item.DuringAction())
                {
                    isActionDuring = true;
                }
            }

            // Recorded before the checks so later UpdateController calls skip this item.
            PreviousItem = repairSlot.CurrentItem;

            uiController.inventoryView.DeactivateButtons();
            uiController.inventoryView.SetItemName(repairSlot.CurrentItem.TranslationName);

            // isFullDurability stays true unless the durability check below sets it. It gates both the Repair
            // button here and the Upgrade button further down.
            var isFullDurability = true;

            if(repairSlot.CurrentItem.HasProperty(useOnWorkbenchTag))
            {
                LastSlotWithCircuitBox = uiController.CircuitPanel.IsOpen ? uiController.CircuitPanel.BoardBoxSlot : null;

                if (repairSlot.CurrentItem.HasProperty("Durability"))
                {
                    // tempDurability.Current is set to the default and compared, within
                    // Mathf.Approximately tolerance, with the Current value read again from the
                    // item; a mismatch offers Repair.
                    var tempDurability = repairSlot.CurrentItem.GetPropertyValue("Durability").Float;
                    tempDurability.Current = repairSlot.CurrentItem.GetPropertyValue("Durability").Float.Default;

                    isFullDurability = Mathf.Approximately(repairSlot.CurrentItem.GetPropertyValue("Durability").Float.Current, tempDurability.Current);

                    if (!isFullDurability)
                    {
                        uiController.inventoryView.ActivateRepairButton();
                    }
                    
                }
                else
                {
                    // A workbench item with no Durability property is always offered Repair.
                    uiController.inventoryView.ActivateRepairButton();
                }

                
            }

            // Assembly depends only on the Assembled property, with no table check.
            if(repairSlot.CurrentItem.HasProperty(assemblyTag))
            {
                uiController.inventoryView.ActivateAssemblyButton();
            }

            // Any loaded table slot replaces all buttons chosen so far with Take alone; Upgrade
            // below can still be added back.
            foreach (var item in slots)
            {
                if(item.HasItem())
                {
                    uiController.inventoryView.DeactivateButtons();
                    uiController.inventoryView.ActivateTakeButton();
                    break;
                }
            }
            
            if (!isActionDuring && 
                repairSlot.CurrentItem.HasProperty(upgradableTag) && 
                repairSlot.CurrentItem.HasProperty(toolLevelTag))                
            {
                // ToolLevel 3 never gets Upgrade, matching the level == 2 check in
                // CheckItemToUpgrade after one is subtracted.
                if (repairSlot.CurrentItem.GetPropertyValue(toolLevelTag).Int.Current != 3 &&
                    isFullDurability &&
                    BlockToolUpgrade.instance.IsOnCanUpgradeList(
                        repairSlot.CurrentItem.Name, 
                        repairSlot.CurrentItem.GetPropertyValue(toolLevelTag).Int.Current))
                {                    
                    uiController.inventoryView.ActivateUpgradeButton();                                            
                }
            }

            // Remembers the inventory slot the item came from, so RemoveToolFromInventory can
            // clear that exact slot; a null result keeps any slot recorded earlier.
            if(controller.GetInitialSlot() != null)
            {
                slotWithItemToRemove = controller.GetInitialSlot(); 
            }

        }

        /// <summary>
        /// Empties the slot's holder and resets the name and buttons; PreviousItem is left
        /// untouched.
        /// </summary>
        public void ClearRepairView()
        {            
            if(repairSlot.ItemHolder != null)
            {
                repairSlot.ItemHolder.SetItem(null);
            }

            uiController.inventoryView.SetItemName("");
            uiController.inventoryView.DeactivateButtons();            
        }

        public void CheckItemToRepair()
        {
            if(repairSlot.CurrentItem != null && repairSlot.CurrentItem.HasProperty(useOnWorkbenchTag))
            {
                //sprawdzic czy to plytka 
                if(repairSlot.CurrentItem.Name.StartsWith("Board") || repairSlot.CurrentItem.Name.StartsWith("Blueprint"))
                {
                    RepairBoards();
                    return;
                }
                else if(repairSlot.CurrentItem.HasProperty("Durability"))
                {
                    //narzÄdzia
                    RepairTools();
                    return;
                }                               
            }
        }

        private void RepairTools()
        {
            // Tool repair needs every table slot empty and idle; otherwise it does nothing.
            foreach (var item in slots)
            {
                if(item.HasItem() || item.DuringAction())
                {
                    return;
                }
            }

            // The level is zero-based: ToolLevel 1 gives 0, ToolLevel 3 gives 2, and a tool
            // without the property starts at 0.
            var level = 0;

            if (repairSlot.CurrentItem.HasProperty(toolLevelTag))
            {
                level = repairSlot.CurrentItem.GetPropertyValue(toolLevelTag).Int.Current - 1;
            }
            
            var type = GetToolType(repairSlot.CurrentItem.ItemData.Name);
            controller.repairController.PutToolOnTable(type, level, repairSlot.CurrentItem.ItemData.Icon);

            // The tool leaves the inventory only after it has been placed on the table.
            RemoveToolFromInventory();                                             
            uiController.inventoryView.DeactivateButtons();
        }

        void FindSlots()
        {
            // GetComponentsInChildren includes this object and skips inactive children by default.
            var items = GetComponentsInChildren<WorkbenchItemSlotController>().ToList();
            slots = items;
        }

        public void CheckItemToAssemble()
        {
            if(repairSlot.CurrentItem != null && repairSlot.CurrentItem.HasProperty(assemblyTag))
            {
                var type = GetToolType(repairSlot.CurrentItem.ItemData.Name);
                // Assembly always places the tool at level 0 and needs no check of the table
                // slots.
                controller.assemblyController.PutToolOnTable(type, 0, repairSlot.CurrentItem.ItemData.Icon);

                if(repairSlot.ItemHolder.CurrentItem.CurrentInStack > 1)
                {
                    // With more than one stacked, value is the stack minus one, so removeCount is
                    // 1: a stack of 5 gives value 4 and removeCount 1.
                    int value = Mathf.Abs(1 - repairSlot.ItemHolder.CurrentItem.CurrentInStack);
                    var pos = repairSlot.CurrentItem.Name;
                    int removeCount = repairSlot.ItemHolder.CurrentItem.CurrentInStack - value;
                    // exitValue is compared with removeCount; any shortfall from the main
                    // inventory is taken from the hotbar container.
                    MonoSingleton<InventoryController>.Instance.mainInventory.RemoveItems(pos, removeCount, out var exitValue);
                    if (exitValue < removeCount)
                    {
                        MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarContainer.RemoveItems(pos, removeCount - exitValue, out exitValue);
                    }
                    uiController.inventoryView.DeactivateButtons();
                }
                else
                {
                    var pos = repairSlot.CurrentItem.Name;
                    // A stack of one or less removes the whole stack count.
                    int removeCount = repairSlot.ItemHolder.CurrentItem.CurrentInStack;
                    MonoSingleton<InventoryController>.Instance.mainInventory.RemoveItems(pos, removeCount, out var exitValue);
                    if (exitValue < removeCount)
                    {
                        MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarContainer.RemoveItems(pos, removeCount - exitValue, out exitValue);
                    }
                    uiController.inventoryView.DeactivateButtons();
                }
            }
        }

        private void RepairBoards()
        {
            // Three generic board names map to fixed variant keys; any other name must itself be a
            // key in variantsDict.
            if (repairSlot.CurrentItem.Name == "BoardSmall")
            {
                controller.currentVariant = controller.variantsDict["BoardAntB"];
            }
            else if (repairSlot.CurrentItem.Name == "BoardMedium")
            {
                controller.currentVariant = controller.variantsDict["BoardAntC"];
            }
            else if (repairSlot.CurrentItem.Name == "BoardBig")
            {
                controller.currentVariant = controller.variantsDict["BoardAntA"];
            }
            else
            {
                controller.currentVariant = controller.variantsDict[repairSlot.CurrentItem.Name];
            }

            // The variant is activated and initialised with the item's current durability while
            // repairSlot still holds the item, before AddOrRemoveBoard(false) takes the board out
            // of the inventory.
            controller.currentVariant.gameObject.SetActive(true);
            controller.currentVariant.pathMask.SetActive(true);
            controller.boardRotation = controller.currentVariant.GetComponent<RotationWorkbench>();
            controller.currentVariant.Init(controller, controller.cam, repairSlot.CurrentItem.GetPropertyValue(durabilityTag).Float.Current);
            uiController.ShowRepairView();
            AddOrRemoveBoard(false);
        }

        public void CheckItemToUpgrade()
        {                        
            // Needs an upgradable item with a level and both the upgrade and repair controllers
            // idle.
            if (repairSlot.CurrentItem != null && 
                repairSlot.CurrentItem.HasProperty(upgradableTag) && 
                repairSlot.CurrentItem.HasProperty(toolLevelTag) &&                
                !controller.upgradeController.duringAction && 
                !controller.repairController.duringAction)
            {                                
                // Goes ahead only when the table is empty or already holds this same item.
                if(!HasItemOnWorkbench() || IsTheSameItemInSlotAndOnWorkbench())
                {
                    var level = repairSlot.CurrentItem.GetPropertyValue(toolLevelTag).Int.Current - 1;                    
                    
                    // Level 2 here is ToolLevel 3, which has no upgrade.
                    if(level == 2)
                    {
                        return;
                    }

                    var type = GetToolType(repairSlot.CurrentItem.ItemData.Name);
                    controller.upgradeController.PutToolOnTable(type, level, repairSlot.CurrentItem.ItemData.Icon);
                    



                    // When the table held the item, the repair and upgrade controllers' items are
                    // destroyed instead of a copy being taken from the inventory.
                    if (HasItemOnWorkbench())
                    {
                        controller.repairController.DestroyItem();
                        controller.upgradeController.DestroyItem();
                    }
                    else
                    {
                        RemoveToolFromInventory();
                    }
                    uiController.inventoryView.DeactivateButtons();                    
                }
            }
        }

        private bool HasItemOnWorkbench()
        {

            foreach (var item in slots)
            {
                if(item.HasItem())
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsTheSameItemInSlotAndOnWorkbench()
        {
            foreach (var item in slots)
            {
                if(item.HasItem() && item.GetItem() == repairSlot.CurrentItem)
                {
                    return true;
                }
            }

            return false;
        }

        public PlayerTools GetToolType(string name)
        {
            // Uses the text before the first space as a PlayerTools member name, so "Drill 2"
            // gives "Drill"; Enum.Parse throws ArgumentException when that word is not a member.
            var type = name.Split(' ')[0];
            return (PlayerTools)Enum.Parse(typeof(PlayerTools), type);            
        }

        public void AddOrRemoveBoard(bool isAdding)
        {
            // false takes the board in the repair slot out of the inventory; true puts a board
            // back.
            if (!isAdding)
            {
                RemoveBoardFromInventory();
            }
            else
            {
                if(repairSlot.CurrentItem == null)
                {
                    // With an empty repair slot, the active variant's GameObject name is used as
                    // the item name.
                    if(controller.currentVariant != null)
                    {
                        // Clearing PreviousItem makes the next item placed in the slot count as
                        // new.
                        PreviousItem = null;
                        AddBoardToInventory(controller.currentVariant.name);
                    }
                    else
                    {
                        Debug.Log("<color=red>Item was not found</color>");
                    }
                    
                }
                else
                {
                    PreviousItem = null;
                    AddBoardToInventory(repairSlot.CurrentItem.Name);                    
                }              
            }            
        }

        private void RemoveBoardFromInventory()
        {
            var removed = false;

            // Tries each container in turn and stops at the first that removes one copy; the
            // repair-start event fires only if one did.
            foreach (var item in MonoSingleton<InventoryController>.Instance.ItemContainers(MonoSingleton<InventoryController>.Instance.InventoryHotbar))
            {
                removed = item.TryRemoveItem(repairSlot.CurrentItem, 1);

                if(removed)
                {
                    break;
                }
            }

            if(removed)
            {
                Debug.Log(String.Format("Item <color=red>{0}</color> removed from inventory", repairSlot.CurrentItem.Name));

                MonoSingleton<GameEvents>.Instance.CallOnBoardStartRepair(repairSlot.CurrentItem.Name);
            }
        }

        private void RemoveToolFromInventory()
        {
            // The slot recorded in OnItemChanged takes priority and is forgotten once cleared.
            if(slotWithItemToRemove != null )
            {
                slotWithItemToRemove.ItemHolder.SetItem(null);
                slotWithItemToRemove = null;
                Debug.Log(String.Format("Tool <color=red>{0}</color> removed", repairSlot.CurrentItem.Name));
            }
            else
            {               
                // Otherwise one item with this name is removed from the main inventory, then from
                // the hotbar if the main inventory didn't report exactly one.
                MonoSingleton<InventoryController>.Instance.mainInventory.RemoveItems(repairSlot.CurrentItem.Name, 1, out var returnValue);

                if (returnValue == 1)
                {
                    Debug.Log(String.Format("Tool <color=red>{0}</color> removed from inventory", repairSlot.CurrentItem.Name));                    
                }
                else
                {
                    MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarContainer.RemoveItems(repairSlot.CurrentItem.Name, 1, out returnValue);

                    if (returnValue == 1)
                    {
                        Debug.Log(String.Format("Tool <color=red>{0}</color> removed from hotbar", repairSlot.CurrentItem.Name));
                    }
                }
            }
        }

        private void AddBoardToInventory(string boardName)
        {            
            // Nothing is added or reset when the database is missing or has no item with this
            // name.
            if (database && database.FindItemByName(boardName, out ItemData itemData))
            {
                var board = new SavableItem(itemData, 1);
                var durability = board.GetPropertyValue(durabilityTag).Float;
                
                // Current durability is the item default scaled by the variant's durability: a
                // default of 100 and a variant value of 0.5 give 50. When the variant holds
                // exactly 64, its startingdurability is also set to -1.
                if (controller.currentVariant.durability == 64f)
                {
                    durability.Current = durability.Default * controller.currentVariant.durability;
                    controller.currentVariant.startingdurability = -1f;
                }
                else
                {
                    durability.Current = durability.Default * controller.currentVariant.durability;
                }

                board.GetPropertyValue(durabilityTag).SetValue(ItemProperty.Type.Float, durability);

                // The board goes into the main inventory before the repair slot is emptied and the
                // variant is reset and hidden; currentVariant is null afterwards, so the
                // durability reads above must come first.
                MonoSingleton<InventoryController>.Instance.mainInventory.TryAddItem(board);
                if (repairSlot != null && repairSlot.ItemHolder != null)
                {
                    repairSlot.ItemHolder.SetItem(null);
                }

                controller.currentVariant.ResetSetting();

                controller.currentVariant.gameObject.SetActive(false);
                controller.currentVariant = null;
            }

            // Dummy parts are scheduled for destruction after 0.25 s on every call, even when no
            // board was added.
            foreach (var item in controller.dummyPartsToDestroy)
            {
                Destroy(item, 0.25f);
            }
        }
    }
}
