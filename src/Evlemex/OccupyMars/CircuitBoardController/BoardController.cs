/*
 * Manages a replaceable circuit board slot on an object. Interacting either takes the installed
 * board into the player's inventory as an item whose durability reflects structureHPPercent, or
 * installs the highest-durability matching board found in the inventory, the hotbar or any
 * circuit-board box. The installed and broken flags are the whole state: SetBoardState pushes them
 * to the visuals and to the virtual hooks that subclasses override, and it runs after load, after
 * interaction and after network updates. Both flags are persisted through DataManager save and
 * load events, keyed by building piece ID or world position, and shared with other players as a
 * two-value network parameter.
 */
using UnityEngine;
using System.Collections;
using Mirror;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UltimateSurvival.Management;
using UnityEngine.Events;
using Evlemex.OccupyMars;
using Evlemex.OccupyMars.UI.Notification;
using Evlemex.OccupyMars.MarsCoop.Components;
using Evlemex.OccupyMars.MarsCoop;
using Evlemex.OccupyMars.MarsCoop.Synchronization;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.CircuitBoardController
{
    /// <summary>
    /// Loading, pickup and BreakBoard all keep a board that is not installed from being broken,
    /// while network updates apply the received pair as it arrives.
    /// </summary>
    public class BoardController : InteractableObject, ISynchronizedComponent
    {
        /// <summary>
        /// A board inserted with durability/64 below this ratio is installed broken. With the
        /// default 0.5, a durability of 31 gives about 0.48 and breaks, while 32 gives exactly 0.5
        /// and works.
        /// </summary>
        [SerializeField] private float structureHPPercent_isBrokenThreshold = 0.5f;

        [SerializeField] private GameObject boardProp;

        /// <summary>
        /// Ratio of the board's condition. It is set from the inserted item's durability and turned
        /// back into durability when the board is picked up; Start treats 0 as 1.
        /// </summary>
        public float structureHPPercent;
        public bool isInstalled = false;
        public bool isBroken = false;
        public string boardName = "BoardAntB";

        public AudioSource _as;
        public UnityEvent DoAfterPickUp;
        /// <summary>
        /// When set, a picked-up board gets durability 0 before clamping, so it leaves with the
        /// minimum of 0.5.
        /// </summary>
        public bool forceBroke = false;
        /// <summary>
        /// While true, a board taken out is flagged as a quest item.
        /// </summary>
        private bool boardPickupQuestActive = false;

        /// <summary>
        /// When assigned, save keys use its ID, optionally preceded by additionalSavePrefix and a
        /// space; without it, keys use the world position string.
        /// </summary>
        [SerializeField] protected UltimateSurvival.Building.BuildingPiece buildingPiece = null;
        [SerializeField] protected bool useAdditionalSavePrefix = false;
        [SerializeField] protected string additionalSavePrefix = "";

        /// <summary>
        /// Lets AssignEvents be called before Start without Start subscribing a second time.
        /// </summary>
        private bool eventsWereAssigned = false;

        public bool BoardTankPickupQuestActive
        {
            get { return boardPickupQuestActive; }
            set { boardPickupQuestActive = value; }
        }
        public GameObject BoardProp { get { return boardProp; } }

        /// <summary>
        /// The AudioSource is added disabled and routed to the first mixer group matching "Master".
        /// A structureHPPercent of 0 is taken as unset and becomes full condition.
        /// </summary>
        public virtual void Start()
        {
            _as = gameObject.AddComponent<AudioSource>();
            _as.outputAudioMixerGroup = MonoSingleton<SoundManager>.Instance.envMixer.FindMatchingGroups("Master")[0];
            _as.enabled = false;
            if (structureHPPercent == 0) structureHPPercent = 1;
            if (!eventsWereAssigned)
            {
                AssignEvents();
            }
        }

        /// <summary>
        /// Subscribes OnLoad and OnSave to the static DataManager events; OnDestroy removes them,
        /// so a destroyed board is not reached by later saves or loads.
        /// </summary>
        public void AssignEvents()
        {
            eventsWereAssigned = true;
            DataManager.OnLoadDataAfter2xBuildings += OnLoad;
            DataManager.OnSaveData += OnSave;
        }

        public virtual void OnDestroy()
        {
            DataManager.OnLoadDataAfter2xBuildings -= OnLoad;
            DataManager.OnSaveData -= OnSave;
        }

        /// <summary>
        /// Writes two bool entries, installed and broken, under keys that differ only in that tag.
        /// For example, with no prefix and an ID printing as 7, the keys end in "instal7" and
        /// "broken7". Errors are logged and not rethrown.
        /// </summary>
        private void OnSave()
        {
            try
            {
                if (buildingPiece)
                    if (useAdditionalSavePrefix)
                    {
                        ES2.Save(isInstalled, "GameData?tag=CircutBoardinstal" + additionalSavePrefix + " " + buildingPiece.ID.ToString());
                        ES2.Save(isBroken, "GameData?tag=CircutBoardbroken" + additionalSavePrefix + " " + buildingPiece.ID.ToString());
                    }
                    else
                    {
                        ES2.Save(isInstalled, "GameData?tag=CircutBoardinstal" + buildingPiece.ID.ToString());
                        ES2.Save(isBroken, "GameData?tag=CircutBoardbroken" + buildingPiece.ID.ToString());
                    }
                else
                {
                    ES2.Save(isInstalled, "GameData?tag=CircutBoardinstal" + StandardCords.GetSaveString(transform.position, false));
                    ES2.Save(isBroken, "GameData?tag=CircutBoardbroken" + StandardCords.GetSaveString(transform.position, false));
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("Exception caught: " + e.Message);
                Debug.LogError("Stack Trace: " + e.StackTrace);
            }
        }

        /// <summary>
        /// Only the installed key is checked for existence, and the broken key is read alongside
        /// it. With a building piece, the ID key is tried first and the position key is the
        /// fallback, so boards saved by position still load. If neither exists, it returns before
        /// SetBoardState and the current flags stand.
        /// </summary>
        private void OnLoad()
        {
            try
            {
                if (buildingPiece)
                {
                    if (useAdditionalSavePrefix)
                    {
                        if (!ES2.Exists("GameData?tag=CircutBoardinstal" + additionalSavePrefix + " " + buildingPiece.ID.ToString()))
                        {
                            if (!ES2.Exists("GameData?tag=CircutBoardinstal" + StandardCords.GetSaveString(transform.position, false)))
                            {
                                return;
                            }
                            isInstalled = ES2.Load<bool>("GameData?tag=CircutBoardinstal" + StandardCords.GetSaveString(transform.position, false));
                            isBroken = ES2.Load<bool>("GameData?tag=CircutBoardbroken" + StandardCords.GetSaveString(transform.position, false));
                        }
                        else
                        {
                            isInstalled = ES2.Load<bool>("GameData?tag=CircutBoardinstal" + additionalSavePrefix + " " + buildingPiece.ID.ToString());
                            isBroken = ES2.Load<bool>("GameData?tag=CircutBoardbroken" + additionalSavePrefix + " " + buildingPiece.ID.ToString());
                        }
                    }
                    else
                    {
                        if (!ES2.Exists("GameData?tag=CircutBoardinstal" + buildingPiece.ID.ToString()))
                        {
                            if (!ES2.Exists("GameData?tag=CircutBoardinstal" + StandardCords.GetSaveString(transform.position, false)))
                            {
                                return;
                            }
                            isInstalled = ES2.Load<bool>("GameData?tag=CircutBoardinstal" + StandardCords.GetSaveString(transform.position, false));
                            isBroken = ES2.Load<bool>("GameData?tag=CircutBoardbroken" + StandardCords.GetSaveString(transform.position, false));

                        }
                        else
                        {
                            isInstalled = ES2.Load<bool>("GameData?tag=CircutBoardinstal" + buildingPiece.ID.ToString());
                            isBroken = ES2.Load<bool>("GameData?tag=CircutBoardbroken" + buildingPiece.ID.ToString());
                        }
                    }
                }
                else
                {
                    if (!ES2.Exists("GameData?tag=CircutBoardinstal" + StandardCords.GetSaveString(transform.position, false)))
                    {
                        return;
                    }
                    isInstalled = ES2.Load<bool>("GameData?tag=CircutBoardinstal" + StandardCords.GetSaveString(transform.position, false));
                    isBroken = ES2.Load<bool>("GameData?tag=CircutBoardbroken" + StandardCords.GetSaveString(transform.position, false));
                }

                // A removed board cannot stay broken after loading.
                if (!isInstalled)
                {
                    isBroken = false;
                }

                SetBoardState();
            }
            catch (System.Exception e)
            {
                Debug.LogError("Exception caught: " + e.Message);
                Debug.LogError("Stack Trace: " + e.StackTrace);
            }
        }

        /// <summary>
        /// The point where state becomes visible: visuals first, then the subclass hook. Subclass
        /// overrides extend this to drive their machine.
        /// </summary>
        protected virtual void SetBoardState()
        {
            SetVisualState();
            OnBoardStateChanged();
        }

        protected virtual void SetVisualState()
        {
            boardProp.SetActive(isInstalled);
        }

        /// <summary>
        /// Only syncs the prop with isInstalled, without running any state hooks.
        /// </summary>
        public virtual void Init()
        {
            boardProp.SetActive(isInstalled);
        }

        /// <summary>
        /// Clears the broken flag even on a board that is not installed; the hook is reached both
        /// through SetBoardState and by the direct call.
        /// </summary>
        public void FixBoard()
        {
            isBroken = false;
            SetBoardState();
            OnBoardStateChanged();
        }

        /// <summary>
        /// Does nothing when the board is missing or already broken, so repeated calls don't rerun
        /// the state hooks.
        /// </summary>
        public void BreakBoard()
        {

            if (isBroken || !isInstalled)
            {
                return;
            }
            isBroken = true;
            SetBoardState();
            OnBoardStateChanged();
        }

        /// <summary>
        /// The parameter shadows the field: callers pass the current isInstalled, which selects
        /// removal when true and insertion when false.
        /// </summary>
        public void ManageInventory(bool isInstalled)
        {
            if (!isInstalled)
            {
                ManageInventoryIsNotInstalled();
            }
            else
            {
                ManageInventoryIsInstalled();
            }
        }

        /// <summary>
        /// Creates one board item from the database entry and tries the main inventory first, then
        /// the hotbar only if that fails. Durability example: a default of 64 with
        /// structureHPPercent 0.75 gives 48; a ratio of 0 gives 0, which is clamped up to 0.5.
        /// </summary>
        protected void ManageInventoryIsInstalled()
        {
            UltimateSurvival.ItemData itemData = GetBoardItemData();
            if (itemData == null)
            {
                return;
            }
            const int itemCount = 1;
            SavableItem item = new SavableItem(itemData, itemCount, null);
            ItemContainer playerInventory = UltimateSurvival.InventoryController.Instance.mainInventory;
            ItemContainer playerHotbar = UltimateSurvival.InventoryController.Instance.hotbar.m_HotbarContainer;
            if (boardPickupQuestActive)
            {
                item.QuestItem = true;
            }

            // After taking it out need to update the durability
            float newDurability = GetBoardDurability(itemData);

            UltimateSurvival.ItemProperty.Float ItemDurability = item.GetPropertyValue("Durability").Float;
            ItemDurability.Current = newDurability;
            item.GetPropertyValue("Durability").SetValue(UltimateSurvival.ItemProperty.Type.Float, ItemDurability);

            if (playerInventory.TryAddItem(item, out int remaining) || playerHotbar.TryAddItem(item, out remaining))
            {
                MonoSingleton<NotificationController>.Instance.PushConsoleMessage(new GroupMessageItemData(item.ItemData, item.CurrentInStack), Values.NotificationValue.LOW_PRIORITY, false, default, 16, InfoPanelManager.MType.Info);

                // A broken board is cleared without SetBoardState, so on that path only the
                // visuals change and neither subclass SetBoardState overrides nor
                // OnBoardStateChanged run here.
                this.isInstalled = false;
                if (!isBroken)
                {
                    SetBoardState();
                }
                else
                {
                    isBroken = false;
                    SetVisualState();
                }
                DoAfterPickUp?.Invoke();
            }
            else
            {
                // When the inventory is full, the alert and message are limited to one every 2
                // seconds through the controller's shared timestamp, and the board stays
                // installed.
                if (MonoSingleton<NotificationController>.Instance.LastFullInventoryMessageTime + 2f < Time.time)
                {
                    MonoSingleton<NotificationController>.Instance.LastFullInventoryMessageTime = Time.time;
                    MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(MonoSingleton<SoundManager>.Instance.alertsSounds, MonoSingleton<SoundManager>.Instance.alertsClips[38], 0);
                    MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.FullInventory), Values.NotificationValue.LOW_PRIORITY, true, Color.red, 16, InfoPanelManager.MType.Info);
                }
            }
        }

        /// <summary>
        /// Removes the best board from the player's containers, marks the slot installed and
        /// derives structureHPPercent as durability/64. Nothing happens if no board is found.
        /// </summary>
        protected void ManageInventoryIsNotInstalled()
        {
            SavableItem bestBoard = GetBestBoard();
            if (bestBoard == null)
            {
                return;
            }

            isInstalled = true;

            structureHPPercent = (bestBoard.GetPropertyValue("Durability").Float.Current / 64);

            // Below the threshold the board goes in broken, with a sound and only a visual
            // refresh; otherwise FixBoard runs the full state update.
            if (structureHPPercent < structureHPPercent_isBrokenThreshold)
            {
                MonoSingleton<SoundManager>.Instance.PlayClip(_as, MonoSingleton<SoundManager>.Instance.envClips, 28, false);
                isBroken = true;
                SetVisualState();
            }
            else
            {
                FixBoard();
            }
        }

        /// <summary>
        /// Searches the main inventory, the hotbar, then every circuit-board box in each, keeping
        /// the single highest-durability board. Ties keep the board found first, because only a
        /// strictly higher value replaces it. Each box is loaded into the shared
        /// CircuitBoardsContainerPanel, searched, and saved back before the next one.
        /// </summary>
        private SavableItem GetBestBoard()
        {
            SavableItem receivedItem = null;
            float newDurability = 0;
            ItemContainer lastItemContainer = null;

            GetBoardInContainer(UltimateSurvival.InventoryController.Instance.mainInventory, ref newDurability, ref receivedItem, ref lastItemContainer);
            GetBoardInContainer(UltimateSurvival.InventoryController.Instance.hotbar.m_HotbarContainer, ref newDurability, ref receivedItem, ref lastItemContainer);

            List<SavableItem> boxes = UltimateSurvival.InventoryController.Instance.mainInventory.GetItems("CircuitBoardsBox");

            Slot slotWithBoardBox = null;
            foreach (SavableItem item in boxes)
            {
                Slot box = UltimateSurvival.InventoryController.Instance.mainInventory.GetSlotWithItem(item);
                GUIController.Instance.CircuitBoardsContainerPanel.LoadItems(box);
                if (GetBoardInContainer(GUIController.Instance.CircuitBoardsContainerPanel.Container, ref newDurability, ref receivedItem, ref lastItemContainer))
                {
                    slotWithBoardBox = box;
                }
                GUIController.Instance.CircuitBoardsContainerPanel.SaveItems();
            }

            List<SavableItem> hotbarBoxes = UltimateSurvival.InventoryController.Instance.hotbar.m_HotbarContainer.GetItems("CircuitBoardsBox");
            foreach (SavableItem item in hotbarBoxes)
            {
                Slot box = UltimateSurvival.InventoryController.Instance.hotbar.m_HotbarContainer.GetSlotWithItem(item);
                GUIController.Instance.CircuitBoardsContainerPanel.LoadItems(box);
                if (GetBoardInContainer(GUIController.Instance.CircuitBoardsContainerPanel.Container, ref newDurability, ref receivedItem, ref lastItemContainer))
                {
                    slotWithBoardBox = box;
                }
                GUIController.Instance.CircuitBoardsContainerPanel.SaveItems();
            }

            // For a box, lastItemContainer is the panel's Container, so the winning box is loaded
            // again before one matching board is removed, then saved afterwards. slotWithBoardBox
            // is null when the winner came straight from the inventory or hotbar.
            if (slotWithBoardBox) GUIController.Instance.CircuitBoardsContainerPanel.LoadItems(slotWithBoardBox);
            if (lastItemContainer != null)
                lastItemContainer.TryRemoveItemWithSameProperties(receivedItem, 1);

            if (slotWithBoardBox) GUIController.Instance.CircuitBoardsContainerPanel.SaveItems();

            return receivedItem;
        }

        /// <summary>
        /// The ref parameters carry the best board so far across calls. The first item is taken
        /// when nothing is held yet, and later items replace it only with strictly higher
        /// durability. Returns true only if this container supplied a new best, and false for an
        /// empty one.
        /// </summary>
        private bool GetBoardInContainer(ItemContainer container, ref float newDurability, ref SavableItem receivedItem, ref ItemContainer lastItemContainer)
        {
            List<SavableItem> items = container.GetItems(boardName);
            if (items.Count == 0)
            {
                return false;
            }

            bool foundBetter = false;
            foreach (SavableItem item in items)
            {
                if (receivedItem != null)
                {
                    if (!(item.GetPropertyValue("Durability").Float.Current > newDurability))
                    {
                        continue;
                    }
                }

                newDurability = item.GetPropertyValue("Durability").Float.Current;
                receivedItem = item;
                lastItemContainer = container;
                foundBetter = true;
            }

            return foundBetter;
        }

        /// <summary>
        /// Ignored while the player is dragging an object. Inventory handling runs before the
        /// network send, so the sent flags are the new ones.
        /// </summary>
        public override void OnInteract(PlayerEventHandler player)
        {
            if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
            {
                return;
            }
            MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, MonoSingleton<SoundManager>.Instance.interfaceClips, 5, false);
            base.OnInteract(player);
            Debug.LogError("board controller on interact");
            ManageInventory(isInstalled);
            OnBoardStateChanged();
            SendSynchronizeBoardParameterRequest();
        }

        public override void OnRaycastEnd(PlayerEventHandler player)
        {
            base.OnRaycastEnd(player);
            GameController.Crossair.listOfMessages[0].Toggle(false, false);
            GameController.Crossair.listOfMessages[0].SetText("");
        }

        public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
        {
            if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
            {
                return;
            }
            base.OnRaycastUpdate(player, allowInteraction);
            GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);
        }

        /// <summary>
        /// The base call is made before the drag check and always with true; allowInteraction only
        /// colors the crosshair message.
        /// </summary>
        public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
        {
            base.OnRaycastStart(player, true);
            if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
            {
                return;
            }
            GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);
            GameController.Crossair.listOfMessages[0].SetText(Language.Get(KeyTranslation.Use));
        }

        /// <summary>
        /// Empty hook for subclasses, called from SetBoardState.
        /// </summary>
        protected virtual void OnBoardStateChanged()
        {

        }

        /// <summary>
        /// Returns null when there is no InventoryController or the database has no item named
        /// boardName; the pickup then does nothing.
        /// </summary>
        protected UltimateSurvival.ItemData GetBoardItemData()
        {
            UltimateSurvival.ItemData itemData;
            if (!UltimateSurvival.InventoryController.Instance || !UltimateSurvival.InventoryController.Instance.Database.FindItemByName(boardName, out itemData))
            {
                return null;
            }
            return itemData;
        }

        /// <summary>
        /// The local copy lets forceBroke override the ratio without changing the field.
        /// </summary>
        public float GetBoardDurability(UltimateSurvival.ItemData itemData)
        {
            float structureHPPercent;
            if (!forceBroke)
            {
                structureHPPercent = this.structureHPPercent;
            }
            else
            {
                structureHPPercent = 0;
            }
            float maxDurability = itemData.GetPropertyByName("Durability").Float.Default;

            // Estimated at structureHpPercent in percent -> the more percentage, the higher the durability
            float newDurability = maxDurability * structureHPPercent;

            // The clamp keeps a picked-up board above zero durability and never over the item's
            // default.
            newDurability = Mathf.Clamp(newDurability, 0.5f, maxDurability);
            return newDurability;
        }

        #region ISynchronizedComponent
        public ISynchronizer Synchronizer { get; set; }
        public int ComponentId { get; set; }

        /// <summary>
        /// Two slots, [0] installed and [1] broken, matching the count declared for "boardInfo".
        /// </summary>
        private NetworkValue[] boardInfoValues;

        public List<DeclaredParameter> GetDeclaredParameters()
        {
            return new List<DeclaredParameter>()
            {
                new DeclaredParameter("boardInfo", 2)
            };
        }

        /// <summary>
        /// Snapshots the current flags; Synchronizer and ComponentId are stored here for later
        /// sends.
        /// </summary>
        public void Initialize(ISynchronizer synchronizer, int componentId, bool serverInitializeByYou)
        {
            Synchronizer = synchronizer;
            ComponentId = componentId;
            boardInfoValues = new NetworkValue[2];
            boardInfoValues[0] = new NetworkValue(isInstalled);
            boardInfoValues[1] = new NetworkValue(isBroken);
        }

        /// <summary>
        /// Skipped silently until a synchronizer exists and is initialized. The values are
        /// refreshed just before sending.
        /// </summary>
        private void SendSynchronizeBoardParameterRequest()
        {
            if (Synchronizer == null || !Synchronizer.Initialized)
            {
                return;
            }
            boardInfoValues[0] = new NetworkValue(isInstalled);
            boardInfoValues[1] = new NetworkValue(isBroken);
            Synchronizer.SendParameterSynchronizeRequest(ComponentId, new NetworkParameter("boardInfo", boardInfoValues));
        }

        /// <summary>
        /// Applies a remote change without sending it again. DoAfterPickUp fires only when the
        /// board goes from installed to removed, matching the local pickup; a remote install fires
        /// nothing.
        /// </summary>
        public void ReceiveUpdatedParameter(NetworkParameter parameter)
        {
            if (parameter.ParameterName != "boardInfo")
                return;

            bool beforeInstalled = isInstalled;
            isInstalled = parameter.Values[0].BoolVal.Value;
            isBroken = parameter.Values[1].BoolVal.Value;

            SetBoardState();
            if (beforeInstalled && !isInstalled)
            {
                DoAfterPickUp?.Invoke();
            }
        }
        #endregion
    }
}
