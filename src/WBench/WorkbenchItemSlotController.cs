/*
 * Forms the shared base for workbench stations that take a tool, run a timed action and hand back
 * a pickup. The non-generic class exposes state to callers that do not know the package type.
 * PutToolOnTable finds the package for a tool, shows it, starts the robot and the view, records
 * the start time and blocks the repair slot. Subclass Update methods poll CalculateTimeProgress
 * and call StopAnimation, which spawns the pickup through InstantiateTool and clears
 * currentPackage. TakeTool moves the pickup into the inventory and unblocks the slot.
 */
using System;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;
using UnityEngine.Serialization;
using UltimateSurvivalMod;

namespace WBench
{
    public abstract class WorkbenchItemSlotController : MonoBehaviour
    {
        public abstract bool HasItem();
        public abstract bool DuringAction();
        public abstract ItemPickup GetItem();
    }

    public abstract class WorkbenchItemSlotController<T> :WorkbenchItemSlotController where T : ToolPackage
    {
        /// <summary>
        /// Radius of the sphere that CheckForItem searches for a finished pickup after loading.
        /// </summary>
        [SerializeField]
        protected float radius = 2f;

        public ConteinerInventoryPanel inventoryPanel;
        public WorkbenchSlotController slotController;

        public List<T> tools;

        /// <summary>
        /// Holds the package of the running action. It is set by PutToolOnTable, ContinueAfterLoad
        /// and SetLastPackageOnLoad, and cleared to default when the action completes or a pickup
        /// is re-attached.
        /// </summary>
        public T currentPackage;
        public T lastCurrentPackage;
        public UpgradeAnimation animationController;
        public WorkbenchUIController uiController;

        /// <summary>
        /// HasItem and GetItem report this object; TakeTool clears it once the item reaches the
        /// inventory.
        /// </summary>
        public ItemPickup currentlySpawned;

        public float duration;                                  //current package based total time
        /// <summary>
        /// This value is added to elapsed time in CalculateTimeProgress. It is reset when an action
        /// starts and when the pickup is spawned.
        /// </summary>
        public float sleepingTime;                              //time in seconds spent sleeping

        public bool duringAction;

        /// <summary>
        /// Normally the Time.time at which the action started, but ContinueAfterLoad rebuilds it
        /// from a saved value.
        /// </summary>
        [HideInInspector]
        public float startTime;

        /// <summary>
        /// Set by SetLastPackageOnLoad; CheckForItem only searches when it is true and clears it
        /// after re-attaching a pickup.
        /// </summary>
        private bool actionFullyCompleted;

        /// <summary>
        /// Item name of the pickable at the level passed to PutToolOnTable; Init uses it to refill
        /// the slot display during an action.
        /// </summary>
        private string lastItem;
        private bool wasSleeping;
        /// <summary>
        /// Set by ContinueAfterLoad and cleared by PutToolOnTable; it enables the near-start
        /// shortcut in CalculateTimeProgress.
        /// </summary>
        private bool afterLoad;

        private void Awake()
        {
            MonoSingleton<GameControllerSecond>.Instance.PlayerDayCycle.OnStartSleep += SetSleepingTime;
            DataManager.OnLoadFinish += CheckForItem;
        }

        private void OnDestroy()
        {
            DataManager.OnLoadFinish -= CheckForItem;

            // While the scene unloads, the sleep handler stays subscribed and the game controller
            // singleton is not touched.
            if (DataManager.Instance.DuringSceneUnloading)
                return;

            MonoSingleton<GameControllerSecond>.Instance.PlayerDayCycle.OnStartSleep -= SetSleepingTime;
        }

        private void SetSleepingTime()
        {
            // The additions build up over the action; for example, HowManyTimes of 12 adds 12 / 6
            // * 60 = 120 seconds.
            sleepingTime += MonoSingleton<GameControllerSecond>.Instance.forceUpdateController.HowManyTimes / 6f * 60;
        }

        public override bool HasItem()
        {
            return currentlySpawned != null;
        }

        public override bool DuringAction()
        {
            return duringAction;
        }

        public override ItemPickup GetItem()
        {
            return currentlySpawned;
        }



        public void Init(WorkbenchTable controller)
        {
            // A pickup already spawned is shown in the slot again.
            if (currentlySpawned != null)
            {
                SetLastTool(currentlySpawned.ItemToAdd);
                slotController.OnItemChanged();
            }

            // During an action the slot shows one item named lastItem, and the method returns,
            // leaving the package and duration untouched.
            if (duringAction)
            {
                ItemData pickable;
                MonoSingleton<InventoryController>.Instance.Database.FindItemByName(lastItem, out pickable);
                SetLastTool(new SavableItem(pickable, 1));
                slotController.OnItemChanged();
               return;
            }


            // In the idle case the package is cleared before SetDuration. Assembly then returns
            // early and keeps its old duration, while repair and upgrade set their constants.
            animationController.Init();
            currentPackage = default(T);
            SetDuration();

        }

        protected abstract void InstantiateTool();
        protected abstract void ShowView(PlayerTools tool, int level, Sprite icon);
        protected abstract void ShowPanel();
        protected abstract void SetDuration();

        /// <summary>
        /// All derived stations share the slot controller's repair slot.
        /// </summary>
        protected Slot ItemSlot => slotController.repairSlot;

        public void SetLastPackageOnLoad(string toolType, int level)
        {
            // Enum.Parse throws if the saved text is not a PlayerTools name.
            var tool = (PlayerTools)Enum.Parse(typeof(PlayerTools), toolType);
            currentPackage = tools.Find(c => c.toolType == tool);
            actionFullyCompleted = true;
        }

        public void PutToolOnTable(PlayerTools tool, int level, Sprite icon)
        {
            // Find yields null when no package has this tool type, and the action is then skipped.
            currentPackage = tools.Find(c => c.toolType == tool);

            if (currentPackage == default || currentPackage.toolType == PlayerTools.None)
                return;

            sleepingTime = 0;
            // SetDuration runs after currentPackage is assigned, because assembly looks up its
            // duration by the package name.
            SetDuration();

            // ActivateTool runs before ShowView because the upgrader reads the currentLevel that
            // ActivateTool stores.
            currentPackage.ActivateTool(level);
            animationController.StartRobotAnimation(currentPackage.animationSpots);

            ShowView(tool, level, icon);

            startTime = Time.time;
            duringAction = true;

            ItemSlot.BlockSlot = true;

            lastItem = currentPackage.pickables[level].ItemName;
            afterLoad = false;
        }

        public void ContinueAfterLoad(float duration, string toolType, int level)
        {
            // The robot is detached from its parent before the action resumes, and its rotation is
            // zeroed.
            animationController.UnRootRobot();

            var tool = (PlayerTools)Enum.Parse(typeof(PlayerTools), toolType);
            currentPackage = tools.Find(c => c.toolType == tool);

            if (currentPackage == default)
                return;

            // The icon comes from the database entry for the first pickable and stays null if no
            // item is found.
            MonoSingleton<InventoryController>.Instance.Database.FindItemByName(currentPackage.pickables[0].ItemName, out var pickable);
            SetDuration();

            Sprite sprite = null;

            if (pickable != null)
                sprite = pickable.Icon;

            // PutToolOnTable resets startTime to Time.time and clears afterLoad, so both are
            // overwritten below.
            PutToolOnTable(tool, level, sprite);

            // The parameter shadows the field; this.duration is the total time. With a total of 60
            // and Time.time at 100, a saved 20 gives startTime |100 - 20| = 80, so progress is
            // (100 - 80) / 60, about 0.33; a saved -20 gives startTime 40, so progress is 1 at
            // once. With Time.time at 10, a saved 20 gives startTime 60 - 20 = 40.
            if (duration <= 0)
            {
                if (Time.time < this.duration)
                {
                    startTime = Mathf.Abs(duration);
                }
                else
                {
                    startTime = Time.time - this.duration;
                }
            }
            else
            {
                if (Time.time < this.duration)
                {
                    startTime = this.duration - duration;
                }
                else
                {
                    startTime = Mathf.Abs(Time.time - duration);
                }
            }

            afterLoad = true;
            ItemSlot.BlockSlot = true;
        }

        public void TakeTool()
        {
            if (currentlySpawned == null)
                return;

            // The main inventory is tried first and the hotbar only if that fails; amount is the
            // out value of whichever call ran last.
            if (!MonoSingleton<InventoryController>.Instance.mainInventory.TryAddItem(currentlySpawned.ItemToAdd, currentlySpawned.ItemToAdd.CurrentInStack, out var amount))
            {
                MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarContainer.TryAddItem(currentlySpawned.ItemToAdd, currentlySpawned.ItemToAdd.CurrentInStack, out amount);
            }

            // The pickup and slot are cleared only when amount is positive; otherwise the item
            // stays on the bench.
            if (amount > 0)
            {
                DestroyItem();
                slotController.ClearRepairView();
                slotController.uiController.inventoryView.DeactivateTakeButton();
                slotController.PreviousItem = null;
                currentlySpawned = null;
                ItemSlot.BlockSlot = false;
            }
        }

        public void DestroyItem()
        {
            if (currentlySpawned != null)
                Destroy(currentlySpawned.gameObject);
        }

        protected float CalculateTimeProgress()
        {
            // sleepingTime cancels out of the second comparison, so this branch needs Time.time
            // below both duration and startTime. That only happens when ContinueAfterLoad has set
            // startTime ahead. For example, with duration 60, Time.time 10 and startTime 40, the
            // result is (60 + 10 - 40) / 60 = 0.5.
            if (Time.time + sleepingTime < duration && Time.time + sleepingTime < startTime + sleepingTime)
            {
                return ((duration + (Time.time + sleepingTime)) - startTime) / duration;
            }

            // After a load, a start within 0.1 seconds of the sleep-adjusted current time counts
            // as finished.
            if (Math.Abs(startTime - (Time.time + sleepingTime)) < 0.1f && afterLoad)
            {
                return 1f;
            }

            // This is the usual case. With startTime 100, Time.time 130 and duration 60, progress
            // is 0.5; 120 seconds of sleep makes it (30 + 120) / 60 = 2.5, which ends the action.
            return ((Time.time - startTime) + sleepingTime) / duration;
        }

        protected void StopAnimation()
        {
            currentPackage.ToolActivation(false);
            animationController.StopAnimation();
            ShowPanel();
            duringAction = false;
            // This runs last because SetToolPickable still needs currentPackage, and it clears
            // that package itself.
            SetToolPickable();
        }

        private void SetToolPickable()
        {
            if (currentPackage == default)
                return;

            // InstantiateTool reads currentPackage, so the package is cleared only after the
            // pickup exists and has been shown in the slot.
            InstantiateTool();
            sleepingTime = 0;

            currentPackage.ToolActivation(false);
            SetLastTool(currentlySpawned.ItemToAdd);
            slotController.OnItemChanged();

            lastCurrentPackage = currentPackage;
            currentPackage = default;
        }

        private void SetLastTool(SavableItem item)
        {
            // If the slot has no ItemHolder yet, the panel is set up first so that one is
            // available for SetItem.
            if (ItemSlot.ItemHolder == null)
                inventoryPanel.Setup();
            ItemSlot.ItemHolder.SetItem(item);
        }

        private void CheckForItem()
        {
            // The handler removes itself, so it runs once per load event it was subscribed for.
            DataManager.OnLoadFinish -= CheckForItem;

            if (!actionFullyCompleted)
                return;

            // The shared buffer limits count to its size, and colliders beyond that are not seen.
            int count = Physics.OverlapSphereNonAlloc(transform.position, radius, GameControllerSecond.MemoryBuffer.OverlapCast);

            for (int i = 0; i < count; i++)
            {
                if (GameControllerSecond.MemoryBuffer.OverlapCast[i].TryGetComponent<ItemPickupTool>(out var item))
                {
                    // Once a match clears currentPackage, every later collider is skipped here, so
                    // only the first matching pickup is re-attached.
                    if(currentPackage == null)
                        continue;

                    foreach (var pickup in currentPackage.pickables)
                    {
                        if (pickup.ItemName != item.ItemName)
                            continue;

                        // The item's Awake is run by hand when it has not initialized yet, before
                        // rigid is read.
                        if(!item.initialized)
                            item.Awake();

                        if (item.rigid)
                            item.rigid.isKinematic = true;

                        item.transform.parent = currentPackage.root.transform;
                        item.transform.position = currentPackage.root.transform.position;

                        // This uses the same pose rule as InstantiateTool in repair and upgrade:
                        // root's position, root's orientation plus 90 degrees about X unless
                        // useMesh, then unparented.
                        item.transform.localRotation = Quaternion.Euler(currentPackage.useMesh ? Vector3.zero : new Vector3(90, 0, 0));
                        item.transform.parent = null;
                        currentPackage = default;
                        actionFullyCompleted = false;

                        currentlySpawned = item;
                        ItemSlot.BlockSlot = true;
                        break;
                    }
                }
            }
        }
    }
}
