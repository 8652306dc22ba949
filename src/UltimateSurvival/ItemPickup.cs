using System;
using Evlemex.OccupyMars.Explosions;
using Evlemex.OccupyMars.SaveSystem;
using Evlemex.OccupyMars.UI.Notification;
using UltimateSurvival.GUISystem;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.Events;
using Evlemex.OccupyMars.Utils.Keys;

namespace UltimateSurvival
{
    /// <summary>
    /// An item lying in the world. It carries the stack it gives (ItemToAdd, made from the default item and amount
    /// when it wakes) and puts it into the player's hotbar and inventory when picked up; what does not fit stays here.
    /// </summary>
    public class ItemPickup : DragableObject, IExplosionEffect, IPickable
    {
        public enum PickupMethodType
        {
            /// <summary>Cannot be taken into the inventory.</summary>
            None,
            /// <summary>Taken into the inventory when the player interacts with it.</summary>
            OnInteract
        }

        /// <summary>Whether taking this pickup plays the hold animation.</summary>
        public virtual bool PlayAnimation => SupportsAnimation;

        /// <summary>Puts the pickup's colliders back on its own layer, so it can be hit and picked up.</summary>
        public virtual void colliderToPickup()
        {
            foreach (var c in GetComponentsInChildren<Collider>(true))
                c.gameObject.layer = gameObject.layer;
        }

        /// <summary>Moves the pickup's colliders to Ignore Raycast while it is carried.</summary>
        public virtual void colliderToRaycastIgnore()
        {
            int ignore = LayerMask.NameToLayer("Ignore Raycast");
            foreach (var c in GetComponentsInChildren<Collider>(true))
                if (c.gameObject != gameObject) c.gameObject.layer = ignore;
        }

        /// <summary>The explosion pushes the pickup's rigidbody itself; subclasses add what they need.</summary>
        public virtual void OnExplosion(ExplosionEffect exp, Collider hit)
        {
        }

        [Header("Item")]
        [SerializeField] protected PickupMethodType m_PickupMethod = PickupMethodType.OnInteract;
        /// <summary>Name of the item (in the database) this pickup gives.</summary>
        [SerializeField] public string m_DefaultItem;
        [SerializeField] public int m_DefaultAmount = 1;

        [Header("Sounds")]
        [SerializeField] protected AudioClip m_PickUpSound;
        [SerializeField] protected float m_PickUpVolume = 0.5f;
        [SerializeField] protected AudioClip m_OnDestroySound;
        [SerializeField] protected float m_OnDestroyVolume = 0.5f;

        [Header("Pickup")]
        /// <summary>The pickup is saved and removed through PickableItemsManager.</summary>
        public bool useItemPickupSave = true;
        public bool disableCollisionWithPlayerWhenDropped = true;
        [SerializeField] private bool m_NotRecycled;

        /// <summary>Invoked after the item went into the inventory.</summary>
        public UnityEvent DoAfterPickUp = new UnityEvent();
        /// <summary>Called after the pickup was dropped from an inventory and given its stack.</summary>
        public Action DoAfterDrop;
        /// <summary>Destroyed instead of this object once the whole stack went into the inventory (this object when unset).</summary>
        public GameObject destroingObjAfterPickUp;
        /// <summary>Raised by every pickup when it wakes (spawned or loaded into the scene).</summary>
        public static event Action<ItemPickup> onItemSpawn;
        /// <summary>Raised when the player throws this pickup.</summary>
        public event Action<ItemPickup> onItemThrow;

        /// <summary>True once the stack was made (Awake ran).</summary>
        [NonSerialized] public bool initialized;

        public SavableItem ItemToAdd { get; set; }
        /// <summary>The saver of the placed items this pickup belongs to (set by its spawner; else the one above it).</summary>
        public ItemParentSaver ItemParentSaver
        {
            get => m_ItemParentSaver != null ? m_ItemParentSaver : GetComponentInParent<ItemParentSaver>();
            set => m_ItemParentSaver = value;
        }
        private ItemParentSaver m_ItemParentSaver;
        /// <summary>Quest state given to the stack this pickup makes when it wakes (set by the loader before that).</summary>
        public bool QuestItemForInitialize { get; set; }
        public string ItemName => ItemToAdd != null ? ItemToAdd.Name : m_DefaultItem;
        /// <summary>Recyclers leave such pickups alone.</summary>
        public bool IsNotRecycled => m_NotRecycled;

        public override void Awake()
        {
            base.Awake();
            if (ItemToAdd == null && !string.IsNullOrEmpty(m_DefaultItem))
            {
                var database = GameController.ItemDatabase != null ? GameController.ItemDatabase : InventoryController.Instance?.Database;
                if (database != null && database.FindItemByName(m_DefaultItem, out ItemData data))
                    ItemToAdd = new SavableItem(data, QuestItemForInitialize, m_DefaultAmount);
                else
                    Debug.LogError(string.Format("ItemPickup '{0}': no item named '{1}' in the database.", name, m_DefaultItem), this);
            }
            initialized = true;
            onItemSpawn?.Invoke(this);
        }

        /// <summary>Decorations are placed, not carried in the inventory.</summary>
        public virtual bool IsDecoration => false;
        /// <summary>The stack fits into the main inventory or the hotbar.</summary>
        public virtual bool CanBeAdded => ItemToAdd != null && InventoryController.Instance != null &&
            (InventoryController.Instance.mainInventory.CheckCanBeAdded(ItemToAdd) || InventoryController.Instance.hotbar.m_HotbarContainer.CheckCanBeAdded(ItemToAdd));

        /// <summary>
        /// Puts the stack into the hotbar first, then the main inventory. True when anything went in. The stack here is left
        /// as it was: the caller takes the added amount off it (or destroys the pickup).
        /// </summary>
        protected virtual bool AddToInventory(out int addedAmount)
        {
            addedAmount = 0;
            if (ItemToAdd == null || ItemToAdd.CurrentInStack <= 0)
                return false;
            var inventory = InventoryController.Instance;
            if (inventory == null)
                return false;

            int wanted = ItemToAdd.CurrentInStack;
            foreach (var container in inventory.ItemContainers(InventoryController.PlayerInventoryType.Hotbar | InventoryController.PlayerInventoryType.Inventory))
            {
                if (addedAmount >= wanted)
                    break;
                container.TryAddItem(ItemToAdd, wanted - addedAmount, out int added);
                addedAmount += added;
            }
            return addedAmount > 0;
        }

        /// <summary>Same as AddToInventory(out int), answering the amount that went in.</summary>
        protected virtual int AddToInventory()
        {
            AddToInventory(out int addedAmount);
            return addedAmount;
        }

        public override void initSave()
        {
            if (useItemPickupSave)
            {
                PickableItemsManager.Remove(this);
                PickableItemsManager.Add(this);
            }
        }

        public override void deinitSave()
        {
            if (useItemPickupSave)
            {
                PickableItemsManager.Remove(this);
            }
        }

        /// <summary>
        /// Marks this pickup in the ItemParentSaver it was placed under (if any) to be destroyed after a load; from the
        /// first mark on it is saved as a pickup of its own (where it lies), which its taker removes.
        /// </summary>
        public void ItemParentSaverOnInteract()
        {
            var saver = ItemParentSaver;
            if (saver != null && saver.SetToDestroyAfterLoad(gameObject))
                initSave();
        }

        /// <summary>A placed pickup its ItemParentSaver loaded as marked is destroyed (its own save brings it back if kept).</summary>
        protected override void Start()
        {
            var saver = ItemParentSaver;
            if (saver != null && saver.CheckIsNeedToDestroy(gameObject))
            {
                Destroy(gameObject);
                return;
            }
            base.Start();
        }

        /// <summary>Works out the hold parameters (size, hold parent) when first looked at, so the press already reads the hold type.</summary>
        public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
        {
            SetObjectSize();
            base.OnRaycastStart(player, allowInteraction);
        }

        public override bool doOnTimeEnd(PlayerEventHandler player)
        {
            ItemParentSaverOnInteract();
            return TakeToInventory();
        }

        /// <summary>
        /// Returns false with nothing changed when in a vehicle or when nothing fit.
        /// </summary>
        private bool TakeToInventory()
        {
            if (GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle) return false;

            int amountAdded;

            bool added = AddToInventory(out amountAdded);

            if (added)
            {
                GameEvents.Instance.CallOnItemPick(m_DefaultItem);
                GameEvents.Instance.CallOnCPickup(m_DefaultItem, (ulong)amountAdded);

                if (m_OnDestroySound) GameController.Audio.Play2D(m_OnDestroySound, m_OnDestroyVolume);
                else PlaySound();

                NotificationController.Instance.PushConsoleMessage(new Evlemex.OccupyMars.UI.Notification.GroupMessageItemData(this.ItemToAdd.ItemData, amountAdded));

                if (useItemPickupSave) PickableItemsManager.Remove(this);

                DoAfterPickUp.Invoke();


                // On a partial add the rest stays in the world with a smaller stack and the object is
                // kept. For example, 5 on the ground with 3 added leaves 2.
                if (amountAdded < ItemToAdd.CurrentInStack)
                {
                    ShowFullInventoryMessage();
                    ItemToAdd.CurrentInStack -= amountAdded;
                    initSave();
                    return added;
                }


                Destroy(destroingObjAfterPickUp ? destroingObjAfterPickUp : gameObject);
                return added;
            }

            // When nothing fit, the full-inventory message shows at most once every 2 seconds.
            if (NotificationController.Instance.LastFullInventoryMessageTime + 2f < Time.time)
                ShowFullInventoryMessage();

            return added;
        }

        /// <summary>Tells the player the inventory is full (alert voice and a red console line) and notes the time.</summary>
        public void ShowFullInventoryMessage()
        {
            var notifications = MonoSingleton<NotificationController>.Instance;
            notifications.LastFullInventoryMessageTime = Time.time;
            var sounds = MonoSingleton<SoundManager>.Instance;
            if (sounds != null)
                sounds.PlayAIClipOrTakeToQueue(sounds.alertsSounds, sounds.alertsClips[38]);
            notifications.PushConsoleMessage(Language.Get(KeyTranslation.FullInventory), Values.NotificationValue.LOW_PRIORITY, true, Color.red);
        }

        public void PlaySound()
        {
            if (m_PickUpSound != null && GameController.Audio != null)
                GameController.Audio.Play2D(m_PickUpSound, m_PickUpVolume);
        }

        /// <summary>Tells the listeners the player threw this pickup.</summary>
        public void OnThrown()
        {
            onItemThrow?.Invoke(this);
        }

        /// <summary>The player lets go of the carried pickup (the drag's stop): it is dropped, and so thrown.</summary>
        protected override bool endDragFunc()
        {
            bool dropped = base.endDragFunc();
            if (dropped)
                OnThrown();
            return dropped;
        }

        /// <summary>
        /// Turns this pickup into a drag builder: the builder (added if missing) takes the stack, and this component is switched off.
        /// </summary>
        public Evlemex.OccupyMars.DragBuilder.DragBuilder swapToDragBuilder()
        {
            var builder = GetComponent<Evlemex.OccupyMars.DragBuilder.DragBuilder>();
            if (builder == null)
                builder = gameObject.AddComponent<Evlemex.OccupyMars.DragBuilder.DragBuilder>();
            if (builder != this)
            {
                builder.ItemToAdd = ItemToAdd;
                builder.m_DefaultItem = m_DefaultItem;
                builder.m_DefaultAmount = m_DefaultAmount;
                enabled = false;
            }
            return builder;
        }
    }
}
