/*
 * Defines DurabilityBar, a serializable helper that shows a coloured fill image, and Slot, an
 * inventory drag element that displays the item held by a linked ItemHolder. LinkWithHolder binds
 * the slot to a holder and subscribes to its Updated event, so each holder change reruns Refresh.
 * Refresh toggles the icon, stack count, durability bar, name labels and quest marker, then
 * updates an attached SlotSuitPanel and sends messageRefreshed. AllowsItem decides which items may
 * enter the slot from a block flag and three string lists. The capability checks read named item
 * properties, and split, drop and open requests go out through C# events. When onItemDragEffect is
 * set, the slot listens to global drag begin and end events between OnEnable and OnDisable and
 * fires its UnityEvents.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using TMPro;

namespace UltimateSurvival.GUISystem
{
    [System.Serializable]
    public class DurabilityBar
    {
        /// <summary>
        /// Starts true and mirrors the last SetActive call. Slot.Refresh reads it through Active to
        /// decide whether to update the fill.
        /// </summary>
        bool m_Active = true;
        [SerializeField] GameObject m_Background;
        [SerializeField] Image m_Bar;
        [SerializeField] Gradient m_ColorGradient;

        public bool Active
        {
            get { return m_Active; }
        }

        public void SetActive(bool active)
        {
            // Hides the background object and disables the bar image together, so the bar never
            // shows without its backdrop.
            m_Background.SetActive(active);
            m_Bar.enabled = active;
            m_Active = active;
        }
        public void SetFillAmount(float fillAmount)
        {
            // Colour and fill share one ratio. For example, 0.2 picks the gradient colour at 20%
            // and fills a fifth of the image.
            m_Bar.color = m_ColorGradient.Evaluate(fillAmount);
            m_Bar.fillAmount = fillAmount;
        }
        /// <summary>
        /// Takes only the gradient; the target keeps its own background, bar image and active
        /// state.
        /// </summary>
        public void Copy(DurabilityBar durabilityBar)
        {
            m_ColorGradient = durabilityBar.m_ColorGradient;
        }

    }

    public class Slot : UIDragElement<ItemContainer, Slot>,ISplitHandler,IUIDropHandler
    {
        #region Fields & Properties
        [Header("Setup")]
        [SerializeField] Image m_ItemIcon = null;
        [SerializeField] Image itemIconShadow = null;
        [SerializeField] public TextMeshProUGUI m_StackDisplayer = null;
        [SerializeField] DurabilityBar m_DurabilityBar = null;
        [SerializeField] public Text m_ItemName = null;
        [SerializeField] public TextMeshProUGUI m_ItemNameDecoration = null;
        [SerializeField] GameObject questItemIndicator = null;

        [Header("Required Stuff")]
        [SerializeField,Reorderable] private ReorderableStringList m_RequiredCategories;
        [SerializeField,Reorderable] private ReorderableStringList m_RequiredProperties;
        /// <summary>
        /// At least one entry must be present on the item (OR test); an empty list accepts any
        /// item.
        /// </summary>
        [SerializeField,Reorderable] private ReorderableStringList m_RequiredPropertiesOR;
        /// <summary>
        /// Read in OnEnable and OnDisable to decide whether to subscribe to and unsubscribe from
        /// the global drag events.
        /// </summary>
        [SerializeField] bool onItemDragEffect = false;


        // Events
        [SerializeField] UnityEvent onBeginDragMove;
        [SerializeField] UnityEvent onEndDragMove;

        /// <summary>
        /// Cached from this GameObject's Image each time the slot is enabled.
        /// </summary>
        private Image slotImage;
        public event CustomAction actionSplit;
        public event CustomActionValue actionSplitValue;
        public event CustomAction actionDrop;
        public event CustomActionValue actionDropValue;
        public event CustomAction actionOpen;

        [Header("Suit Slot references")]
        [SerializeField] private SlotSuitPanel suitElementSlot = null;
        /// <summary>
        /// When set, AllowsItem rejects every item before any list is checked.
        /// </summary>
        [SerializeField] bool blockSlot = false;
        /// <summary>
        /// Stored and exposed through the properties below; nothing in this class reads it.
        /// </summary>
        private bool useCustomStackLimit = false;
        private int customStackLimit;


        public ItemHolder ItemHolder { get; private set; }

        public override bool HasItem
        {
            // False when no holder is linked, so display code can test HasItem before touching
            // CurrentItem.
            get { return ItemHolder && ItemHolder.HasItem; }
        }
        public SavableItem CurrentItem
        {
            get
            {
                if (!ItemHolder)
                    return null;
                return ItemHolder.CurrentItem;
            }
        }
        public ReorderableStringList RequiredCategories
        {
            get { return m_RequiredCategories; }
            set { m_RequiredCategories = value; }
        }
        public ReorderableStringList RequiredProperties
        {
            get { return m_RequiredProperties; }
            set { m_RequiredProperties = value; }
        }

        public ReorderableStringList RequiredPropertiesOR
        {
            get { return m_RequiredPropertiesOR; }
            set { m_RequiredPropertiesOR = value; }
        }

        public bool OnItemDragEffect
        {
            get { return onItemDragEffect; }
            set { onItemDragEffect = value; }
        }
        public Image SlotImage
        {
            get { return slotImage; }
        }
        public UnityEvent OnBeginDragMove
        {
            get { return onBeginDragMove; }
            set { onBeginDragMove = value; }
        }
        public UnityEvent OnEndDragMove
        {
            get { return onEndDragMove; }
            set { onEndDragMove = value; }
        }

        public bool BlockSlot
        {
            get
            {
                return blockSlot;
            }

            set
            {
                blockSlot = value;
            }
        }

        public bool UseCustomStackLimit
        {
            get
            {
                return useCustomStackLimit;
            }

            set
            {
                useCustomStackLimit = value;
            }
        }
        public int CustomStackLimit
        {
            get
            {
                return customStackLimit;
            }

            set
            {
                customStackLimit = value;
            }
        }
        #endregion

        #region Unity Functions
        [ContextMenu("DecreaseDurability")]
        void DecreaseDurability()
        {
            // Editor context-menu helper. It lowers the current Durability by 10 (for example 50
            // becomes 40) and writes the changed value back through SetValue.
            if (this.CurrentItem.HasProperty("Durability") == false)
            {
                Debug.Log("Durability does not exist");
                return;
            }

            ItemProperty.Float itemPropertyValue = this.CurrentItem.GetPropertyValue("Durability").Float;

            itemPropertyValue.Current -= 10;
            this.CurrentItem.GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float,itemPropertyValue);
        }
        protected override void OnEnable()
        {
            base.OnEnable();
            // Re-fetched on every enable, so SlotImage reflects the Image present at that time.
            slotImage = GetComponent<Image>();
            if(onItemDragEffect)
            {
                // Subscribes only when the flag is set; OnDisable uses the same flag to
                // unsubscribe, which keeps the two in balance.
                MonoSingleton<GameEvents>.Instance.OnBeginDragOrMoveItem += OnBeginDragOrMove;
                MonoSingleton<GameEvents>.Instance.OnEndDragOrMoveItem += OnEndDragOrMove;
            }
        }
        protected override void OnDisable()
        {
            base.OnDisable();
            if(onItemDragEffect)
            {
                MonoSingleton<GameEvents>.Instance.OnBeginDragOrMoveItem -= OnBeginDragOrMove;
                MonoSingleton<GameEvents>.Instance.OnEndDragOrMoveItem -= OnEndDragOrMove;
            }
        }

        /// <summary>
        /// The null checks keep the invocation from running when no listener is attached; each
        /// overload raises only its own event.
        /// </summary>
        protected void InvokeActionSplit(Slot dragElement)
        {
            if (actionSplit != null)
            {
                actionSplit(dragElement);
            }
        }
        protected void InvokeActionSplit(Slot dragElement, int value)
        {
            if (actionSplitValue != null)
            {
                actionSplitValue(dragElement, value);
            }
        }
        protected void InvokeActionDrop(Slot dragElement)
        {
            if (actionDrop != null)
            {
                actionDrop(dragElement);
            }
        }
        protected void InvokeActionDrop(Slot dragElement, int value)
        {
            if (actionDropValue != null)
            {
                actionDropValue(dragElement, value);
            }
        }
        protected void InvokeActionDoubleSubmit(Slot dragElement)
        {
            if (actionOpen != null)
            {
                actionOpen(dragElement);
            }
        }
        #endregion

        #region Overload Functions

        /// <summary>
        /// Copies the event subscribers, the holder reference, the displayed icon and stack text,
        /// the gradient, two requirement lists and the drag-effect flag into the target.
        /// </summary>
        public override void Copy(ref Slot toCopy)
        {
            base.Copy(ref toCopy);

            // Custom events 
            toCopy.actionSplit = actionSplit;
            toCopy.actionSplitValue = actionSplitValue;
            toCopy.actionDrop = actionDrop;
            toCopy.actionDropValue = actionDropValue;

            // Shares the holder but does not subscribe the copy to its Updated event, so the copy
            // does not refresh itself when the holder changes.
            toCopy.ItemHolder = this.ItemHolder;

            // Set's the Item Icon & Stacker
            toCopy.m_ItemIcon.sprite = m_ItemIcon.sprite;
            toCopy.m_StackDisplayer.text = m_StackDisplayer.text;

            toCopy.m_DurabilityBar.Copy(m_DurabilityBar);
            toCopy.m_RequiredCategories = m_RequiredCategories;
            toCopy.m_RequiredProperties = m_RequiredProperties;
            toCopy.onItemDragEffect = onItemDragEffect;

            if (m_ItemName != null)
            {
                // Assigns this slot's own Text component rather than copying its text, while the
                // decoration below copies only its text.
                toCopy.m_ItemName = m_ItemName;
            }
            if (m_ItemNameDecoration != null)
            {
                toCopy.m_ItemNameDecoration.text = m_ItemNameDecoration.text;
            }
        }

        public override bool CanConsume()
        {
            // Only the presence of the property matters, not its value.
            if (this.CurrentItem != null && this.CurrentItem.HasProperty("Can Consume"))
            {
                return true;
            }

            return false;
        }

        public override bool CanUse()
        {
            if (this.CurrentItem != null && this.CurrentItem.HasProperty("Can Use"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True only for an item named exactly "HelmetRepairingKit", using a case-sensitive Equals.
        /// </summary>
        public bool CanRepair()
        {

            if (this.CurrentItem != null && this.CurrentItem.Name.Equals("HelmetRepairingKit"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// An item needs "Can Repair". It then qualifies if its Durability is not about equal to
        /// its default and a HelmetRepairingKit sits in the main inventory or the hotbar. For
        /// example, Current 60 with Default 100 and a kit in the hotbar returns true. An item named
        /// "Broken Space Helmet" qualifies without a kit.
        /// </summary>
        public override bool CanBeRepaired()
        {
            if (this.CurrentItem != null && this.CurrentItem.HasProperty("Can Repair") )
            {
                if (this.CurrentItem.HasProperty("Durability")) {

                    if (!Mathf.Approximately(this.CurrentItem.GetPropertyValue("Durability").Float.Current, this.CurrentItem.GetPropertyValue("Durability").Float.Default))
                    {
                        if (MonoSingleton<InventoryController>.Instance.mainInventory.GetItem("HelmetRepairingKit") != null || MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarContainer.GetItem("HelmetRepairingKit") != null)
                        {
                            return true;
                        }
                    }
                }

                if (this.CurrentItem.Name.Equals("Broken Space Helmet"))
                {
                    return true;
                }

            }

            return false;
        }

        public override bool CanOpen()
        {
            if (this.CurrentItem != null && this.CurrentItem.HasProperty("Can Open"))
            {
                return true;
            }
            return false;
        }

        #endregion

        #region Main Functions

        /// <summary>
        /// Passes only when all three tests hold and the slot is not blocked. With required
        /// properties [A, B], any-of [C, D] and category [Tool], a Tool item with A, B and D
        /// passes, and one missing B fails. Empty lists pass their test; with all three empty the
        /// item is never dereferenced.
        /// </summary>
        public bool AllowsItem(SavableItem item)
        {
            if (blockSlot)
            {
                return false;
            }

            bool allowsCategory = false;
            bool allowsProperty = true;
            bool allowsPropertyOR = false;

            if (m_RequiredProperties.Count > 0)
            {
                for (int i = 0; i < m_RequiredProperties.Count; i++)
                {
                    if (!item.HasProperty(m_RequiredProperties[i]))
                    {
                        allowsProperty = false;
                        break;
                    }
                        
                }
            }
            if(m_RequiredPropertiesOR.Count > 0)
            {
                for (int i = 0; i < m_RequiredPropertiesOR.Count; i++)
                {
                    if (item.HasProperty(m_RequiredPropertiesOR[i]))
                    {
                        allowsPropertyOR = true;
                        break;
                    }
                }
            }
            else
            {
                allowsPropertyOR = true;
            }

            if (m_RequiredCategories.Count > 0)
            {
                for (int i = 0; i < m_RequiredCategories.Count; i++)
                {
                    if (m_RequiredCategories[i] == item.ItemData.Category)
                    {
                        allowsCategory = true;
                        break;
                    }
                }

            }
            else
            {
                allowsCategory = true;
            }

            return allowsCategory && allowsProperty && allowsPropertyOR;
        }
        /// <summary>
        /// Detaches from the previous holder first so its updates stop refreshing this slot.
        /// Refresh runs before the new listener is added, and a null holder fails on that
        /// AddListener call.
        /// </summary>
        public void LinkWithHolder(ItemHolder holder)
        {
            if (this.ItemHolder)
                this.ItemHolder.Updated.RemoveListener(On_ItemHolder_Updated);

            this.ItemHolder = holder;
            Refresh();

            this.ItemHolder.Updated.AddListener(On_ItemHolder_Updated);
        }

        // This function refreshes the slot (changes it's icon and it's StackDisplayer depending on the current item)
        public override void Refresh()
        {
            // Without an icon nothing is updated. A missing stack displayer logs the object,
            // parent and root names to help locate the misconfigured slot.
            if (m_ItemIcon == null)
                return;
            if (m_StackDisplayer == null)
            {
                Debug.Log("Slot displayer: " + this.gameObject.name + " :: " + this.transform.parent.name + " :: " + this.transform.root.name);
                return;
            }
                
            // These enabled flags are set first because the later blocks use m_ItemIcon.enabled,
            // m_StackDisplayer.enabled and m_DurabilityBar.Active to decide what content to fill.
            m_ItemIcon.enabled = HasItem;
            if((bool)itemIconShadow)
            {
                itemIconShadow.enabled = HasItem;
            }
            // The count shows only for stacks larger than one: a stack of 1 hides it, and a stack
            // of 5 shows "x5".
            m_StackDisplayer.enabled = HasItem ? CurrentItem.CurrentInStack > 1 : false;
            m_DurabilityBar.SetActive(HasItem && CurrentItem.HasProperty("Durability"));


            // The plain name label shows only for items in the "Resource" category. Every branch
            // hides the decoration, which the "Default Icon" check further down may turn back on.
            if (m_ItemName != null)
            {
                if (this.CurrentItem != null)
                {
                    if(this.CurrentItem.ItemData.Category == "Resource")
                    {

                        m_ItemName.text = CurrentItem.TranslationName;
                        m_ItemName.enabled = true;

                        if(m_ItemNameDecoration != null)
                        {
                            m_ItemNameDecoration.enabled = false;
                        }
                    }
                    else
                    {
                        m_ItemName.text = "";
                        m_ItemName.enabled = false;

                        if (m_ItemNameDecoration != null)
                        {
                            m_ItemNameDecoration.enabled = false;
                        }
                    }
                    
                    
                }
                else
                {
                    m_ItemName.text = "";
                    m_ItemName.enabled = false;

                    if (m_ItemNameDecoration != null)
                    {
                        m_ItemNameDecoration.enabled = false;
                    }
                }
            }
            else if (m_ItemNameDecoration != null)
            {
                m_ItemNameDecoration.enabled = false;
            }

            if (this.CurrentItem != null)
            {
                if(questItemIndicator)
                {
                    questItemIndicator.SetActive(this.CurrentItem.QuestItem);
                }
                // Runs after the hiding above, so an item with a "Default Icon" property shows its
                // translated name in the decoration.
                if (this.CurrentItem.HasProperty("Default Icon") && m_ItemNameDecoration != null)
                {
                    m_ItemNameDecoration.text = CurrentItem.TranslationName;
                    m_ItemNameDecoration.enabled = true;
                }

            }
            else if(questItemIndicator)
            {
                questItemIndicator.SetActive(false);
            }
            // Guarded by the enabled flag, which is set only when HasItem is true, so CurrentItem
            // is non-null here.
            if (m_ItemIcon.enabled)
            {
                m_ItemIcon.sprite = CurrentItem.ItemData.Icon;
                if (itemIconShadow)
                {
                    itemIconShadow.sprite = CurrentItem.ItemData.Icon;
                }
            }
            if (m_StackDisplayer.enabled)
            {
                m_StackDisplayer.text = string.Format("x{0}", CurrentItem.CurrentInStack);
            }
            if (m_DurabilityBar.Active)
            {
                // Fill uses the Ratio of the item's Durability float, and the bar's gradient picks
                // the colour from that same value.
                m_DurabilityBar.SetFillAmount(CurrentItem.GetPropertyValue("Durability").Float.Ratio);
            }


            // The suit panel reads this slot's item, so it is refreshed after the slot's own
            // display.
            if (suitElementSlot)
            {
                suitElementSlot.RefreshSuitSlot();
            }

            // Sent last, after every visual part has been updated.
            messageRefreshed.Send<Slot>(this);
        }

        /// <summary>
        /// Clones this whole slot and disables the Slot component on the clone. It turns off the
        /// clone's base image, then sets the stack count and durability bar from forItem rather
        /// than from the holder. The icon sprite comes from the cloned slot, a new CanvasGroup sets
        /// the transparency, and nothing here destroys the clone.
        /// </summary>
        public RectTransform GetDragTemplate(SavableItem forItem, float alpha)
        {
            Slot template = Instantiate(this);
            template.enabled = false;

            template.image.enabled = false;
            template.m_ItemIcon.enabled = true;

            if (template.m_ItemNameDecoration != null)
            {
                template.m_ItemNameDecoration.enabled = forItem.HasProperty("Default Icon");
            }
            template.m_StackDisplayer.enabled = forItem.CurrentInStack > 1;
            template.m_StackDisplayer.text = string.Format("x{0}", forItem.CurrentInStack);
            template.m_DurabilityBar.SetActive(forItem.HasProperty("Durability"));

            template.gameObject.AddComponent<CanvasGroup>().alpha = alpha;

            return template.GetComponent<RectTransform>();
        }

        #endregion

        #region GameEvent Functions

        /// <summary>
        /// Fires onBeginDragMove only when the dragged item has at least one of this slot's
        /// required properties; the end event below fires without any check.
        /// </summary>
        void OnBeginDragOrMove(Slot dragableItem)
        {
            if (this.checkIfHaveProperty(dragableItem.CurrentItem) == false)
                return;


            if (onBeginDragMove != null)
            {
                onBeginDragMove.Invoke();
            }
        }

        void OnEndDragOrMove(Slot dragableItem)
        {
            if (onEndDragMove != null)
            {
                onEndDragMove.Invoke();
            }
        }

        /// <summary>
        /// Any-of test over m_RequiredProperties. It returns false for a null item and for an empty
        /// list.
        /// </summary>
        bool checkIfHaveProperty(SavableItem Item)
        {
            if (Item == null)
                return false;

            foreach (string itemProperty in m_RequiredProperties)
            {
                if (Item.HasProperty(itemProperty))
                {
                    return true;
                }
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Outside play mode only the base Awake runs. In play mode the display parts start hidden,
        /// and Refresh then shows whatever the holder already contains.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // Custom initialization
            if (!Application.isPlaying)
                return;

            m_ItemIcon.enabled = false;
            if (m_StackDisplayer != null)
            {
                m_StackDisplayer.enabled = false;
            }
            m_DurabilityBar.SetActive(false);

            if (m_ItemName != null)
            {
                m_ItemName.enabled = false;
            }
            
            Refresh();
        }

        private void On_ItemHolder_Updated(ItemHolder holder)
        {
            Refresh();
        }

        // Events
        public override void OnSelect(BaseEventData data)
        {
            base.OnSelect(data);

            // Plays interface clip index 4 from the SoundManager's interface clip set each time
            // the slot is selected.
            MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, MonoSingleton<SoundManager>.Instance.interfaceClips, 4, false);
        }

        /// <summary>
        /// Split and drop calls only raise the matching event, passing this slot and, for the value
        /// overloads, the amount.
        /// </summary>
        public virtual void OnSplit()
        {
            InvokeActionSplit(this);
        }
        public virtual void OnSplit(int value)
        {
            InvokeActionSplit(this, value);
        }
        public void OnDrop()
        {
            InvokeActionDrop(this);
        }
        public void OnDrop(int value)
        {
            InvokeActionDrop(this, value);
        }
    }
}
