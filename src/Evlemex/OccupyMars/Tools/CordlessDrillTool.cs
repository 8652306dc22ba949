/*
 * Lets the player place buildable items with an equipped tool. Items of the configured categories
 * are gathered from the main inventory and hotbar, sorted by translated name, and the selected one
 * is passed to the local player's PlayerBuilder. Scroll input moves the selection with wraparound.
 * Every selection change or placement goes through UpdateTool, which cancels building, rebuilds
 * the list, restarts building and refreshes the helmet's BuildingRequiredPanel. OnEnable registers
 * the listeners and checks the categories, OnDisable removes them, and once tool durability
 * reports the tool unusable, placements stop reaching OnObjectPlaced.
 */
using System.Collections.Generic;
using Evlemex.OccupyMars.Audio;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;

namespace Evlemex.OccupyMars.Tools
{
    internal class CordlessDrillTool : FPTool
    {
        /// <summary>
        /// Every name must match a category in the inventory database or OnEnable throws; an empty
        /// array only logs a warning and yields no buildables.
        /// </summary>
        [SerializeField]
        private string[] usedItemCategories = new string[0];

        private List<SavableItem> availableBuildables = new List<SavableItem>();
        /// <summary>
        /// Null until the first UpdateTool; from then on it always holds a value, so
        /// IsBuildableObjectSelected stays true even with an empty list.
        /// </summary>
        private int? currentBuildableIndex;
        /// <summary>
        /// Keeps one scroll gesture to one step: it is set after a step and cleared only once the
        /// scroll axis reads zero.
        /// </summary>
        private bool lockInput;
        private PlayerBuilder builder;
        private PlayerEventHandler playerEventHandler;
        /// <summary>
        /// Makes the listener removal in HandleInput for an unusable tool happen once.
        /// </summary>
        private bool blockedPlacing;

        [SerializeField]
        private SoundPlayer attackSounds = new SoundPlayer();

        /// <summary>
        /// Hotbar slot selected when the tool was enabled, reselected after every placement.
        /// </summary>
        private int hotbarSlot = -1;

        public bool IsBuildableObjectSelected => currentBuildableIndex.HasValue;

        public SavableItem CurrentSelectedBuildable
        {
            get
            {
                if (availableBuildables.Count <= 0 || !IsBuildableObjectSelected)
                {
                    return null;
                }

                return availableBuildables[currentBuildableIndex.Value];
            }
        }

        private PlayerBuilder CachedBuilder
        {
            get
            {
                if (builder == null)
                {
                    builder = GameController.LocalPlayer.GetComponent<PlayerBuilder>();
                }

                return builder;
            }
        }

        private PlayerEventHandler CachedPlayerEventHandler
        {
            get
            {
                if (playerEventHandler == null)
                {
                    playerEventHandler = GameController.LocalPlayer;
                }

                return playerEventHandler;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            GameController.LocalPlayer.EquippedItem.AddChangeListener(OnHideTool);
            PlayerInputHandler.OnCancel += OnHideTool;
            CachedPlayerEventHandler.PlaceObject.AddListener(OnObjectPlaced);
            // An invalid category throws here, so UpdateTool and the hotbar slot capture after it
            // do not run.
            ValidateUsedItemCategories();
            UpdateTool();
            hotbarSlot = MonoSingleton<InventoryController>.Instance.hotbar.getIndexOfSelected();
        }

        private void ValidateUsedItemCategories()
        {
            if (usedItemCategories == null)
            {
                throw new System.Exception(
                    $"usedItemCategories in {GetType().Name} on {gameObject.name} is null!");
            }

            if (usedItemCategories.Length == 0)
            {
                BetterDebug.LogWarning("ToolsSystem",
                    $"usedItemCategories in {GetType().Name} on {gameObject.name} is empty.");
                return;
            }

            foreach (string usedItemCategory in usedItemCategories)
            {
                bool isCategoryValid = false;
                foreach (ItemCategory category in MonoSingleton<InventoryController>.Instance.Database.Categories)
                {
                    if (usedItemCategory == category.Name)
                    {
                        isCategoryValid = true;
                        break;
                    }
                }

                if (!isCategoryValid)
                {
                    throw new System.Exception($"Category \"{usedItemCategory}\" is not defined known categories database! " +
                                               $"{GetType().Name} on {gameObject.name}");
                }
            }
        }

        private void UpdateTool()
        {
            // Building is cancelled first so the builder never keeps the previous selection; it
            // restarts only with a selection and a durability component that is still usable.
            CachedBuilder.CancelBuilding();
            UpdateAvailableBuildables();
            EnsureCurrentBuildableIndexHasValueInAvailableBuildablesRange();

            if (CurrentSelectedBuildable != null && toolDurability && !toolDurability.ToolUnusable)
            {
                CachedBuilder.StartBuilding(CurrentSelectedBuildable);
            }

            UpdateUIWithAvailableBuildables();
        }

        private void UpdateAvailableBuildables()
        {
            // The list is rebuilt on every call, each category adding main-inventory items before
            // hotbar items. With no categories it ends up empty, and the final order comes from
            // string.CompareTo on TranslationName.
            availableBuildables = null;
            foreach (string usedItemCategory in usedItemCategories)
            {
                if (availableBuildables == null)
                {
                    availableBuildables =
                        MonoSingleton<InventoryController>.Instance.mainInventory.GetAllItems(usedItemCategory);
                    availableBuildables.AddRange(
                        GameControllerSecond.hotbar.m_HotbarContainer.GetAllItems(usedItemCategory));
                }
                else
                {
                    availableBuildables.AddRange(MonoSingleton<InventoryController>.Instance.mainInventory
                        .GetAllItems(usedItemCategory));
                    availableBuildables.AddRange(
                        GameControllerSecond.hotbar.m_HotbarContainer.GetAllItems(usedItemCategory));
                }
            }

            if (availableBuildables == null)
            {
                availableBuildables = new List<SavableItem>();
            }

            availableBuildables.Sort(
                (first, second) => first.TranslationName.CompareTo(second.TranslationName));
        }

        private void EnsureCurrentBuildableIndexHasValueInAvailableBuildablesRange()
        {
            if (currentBuildableIndex.HasValue)
            {
                // Clamps into the list, e.g. index 5 with 3 items becomes 2. With an empty list,
                // an index above 0 becomes -1, which CurrentSelectedBuildable turns into null
                // through its count check.
                if (currentBuildableIndex.Value <= 0)
                {
                    currentBuildableIndex = 0;
                }
                else if (currentBuildableIndex.Value >= availableBuildables.Count)
                {
                    currentBuildableIndex = availableBuildables.Count - 1;
                }
            }
            else
            {
                currentBuildableIndex = 0;
            }
        }

        private void UpdateUIWithAvailableBuildables()
        {
            if (!IsBuildableObjectSelected)
            {
                GameControllerSecond.helmetGUI.BuildingRequiredPanel.Hide();
                return;
            }

            List<MagazineInfo> info = new List<MagazineInfo>();

            for (int i = 0; i < availableBuildables.Count; i++)
            {
                // Each row shows 1 against its stack size, except the selected row, which uses
                // CalculateCurrentBuildedStockAmount.
                info.Add(new MagazineInfo
                {
                    Name = availableBuildables[i].TranslationName,
                    Icon = availableBuildables[i].ItemData.Icon,
                    CurrAmount = 1,
                    RequiredAmount = i == currentBuildableIndex.Value
                        ? CalculateCurrentBuildedStockAmount()
                        : availableBuildables[i].CurrentInStack,
                });
            }

            GameControllerSecond.helmetGUI.BuildingRequiredPanel.SetInfo(info, currentBuildableIndex.Value);
        }

        private int CalculateCurrentBuildedStockAmount()
        {
            // An item found in neither the hotbar nor the main inventory counts as 1; otherwise
            // the count is its stack plus one.
            if (GameControllerSecond.hotbar.m_HotbarContainer.getIndexOfItem(CurrentSelectedBuildable) == -1 &&
                MonoSingleton<InventoryController>
                    .Instance.mainInventory.getIndexOfItem(CurrentSelectedBuildable) == -1)
            {
                return 1;
            }
            
            return CurrentSelectedBuildable.CurrentInStack + 1;
        }

        private void Update() => HandleInput();

        private void HandleInput()
        {
            // When durability marks the tool unusable, the placement listener is dropped, once.
            if (toolDurability && toolDurability.ToolUnusable && !blockedPlacing)
            {
                CachedPlayerEventHandler.PlaceObject.RemoveListener(OnObjectPlaced);
                blockedPlacing = true;
            }

            float scroll = GameControllerSecond.RewiredInput.inputVarPlayerMovement.plantsCrateVertical;

            if (scroll != 0)
            {
                // Returns before UpdateTool, leaving lockInput as it was.
                if (lockInput || !IsBuildableObjectSelected)
                {
                    return;
                }
                
                // Positive scroll steps back and negative scroll steps forward. Adding the count
                // before the final modulo handles C#'s negative remainder, e.g. 3 items at index 0
                // with positive scroll: -1 becomes (3 + -1) % 3 = 2.
                currentBuildableIndex = currentBuildableIndex - (int)Mathf.Sign(scroll);
                if (availableBuildables.Count > 0)
                {
                    currentBuildableIndex = (availableBuildables.Count + (currentBuildableIndex % availableBuildables.Count
                        )) % availableBuildables.Count;
                }
                
                UpdateTool();
                lockInput = true;
            }
            else
            {
                lockInput = false;
            }


        }

        /// <summary>
        /// Each attack sends MeleeAttack, plays a random sound and reports success.
        /// </summary>
        public override bool TryAttackOnce(Camera camera)
        {
           MeleeAttack.Send(true);

            PlayRandomSound();
            return true;
        }

        private void PlayRandomSound() => attackSounds.Play(ItemSelectionMethod.Randomly, GetComponent<AudioSource>());

        /// <summary>
        /// Runs after each placement: it reselects the saved hotbar slot, wears the tool, then
        /// rebuilds the selection.
        /// </summary>
        private void OnObjectPlaced()
        {
            if (hotbarSlot != -1)
            {
                MonoSingleton<InventoryController>.Instance.hotbar.TrySelectSlot(hotbarSlot);
            }
            
            toolDurability.ManageToolDurability();
            UpdateTool();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            CachedPlayerEventHandler.PlaceObject.RemoveListener(OnObjectPlaced);
            PlayerInputHandler.OnCancel -= OnHideTool;
            GameController.LocalPlayer.EquippedItem.RemoveChangeListener(OnHideTool);
        }

        /// <summary>
        /// Hides only the panel; building started by UpdateTool is not cancelled here.
        /// </summary>
        private void OnHideTool()
        {
            GameControllerSecond.helmetGUI.BuildingRequiredPanel.Hide();
        }
    }
}
