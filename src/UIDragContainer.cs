/*
 * Manages a UI container made of drag elements (slots) and relays their pointer, selection, submit
 * and drag events to its own events. Setup either builds slots from a template or collects
 * existing children, then subscribes to each slot so that every slot event passes through an
 * On_Slot_* handler. Most handlers return early when the container is not interactable. The
 * handlers also open the shared context menu or inspector, and drive the double-click, transfer
 * and repair behaviour. Explicit keyboard or gamepad navigation between slots is built from the
 * layout's column and row counts: in the editor when slots are created, or one frame after
 * OnEnable at runtime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvivalMod;
using UnityEngine.UI;
using Evlemex.OccupyMars.UI.ChangePanel;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine.EventSystems;

/// <summary>
/// Self-referencing generic base: TContainer is the concrete container type and TDragElement its
/// slot type, so slots can store their parent as TContainer and handlers receive the concrete slot
/// type.
/// </summary>
public abstract class UIDragContainer<TContainer, TDragElement> : MonoBehaviour
    where TContainer : UIDragContainer<TContainer, TDragElement>
    where TDragElement : UIDragElement<TContainer, TDragElement>
{
    /// <summary>
    /// Controls what a border slot targets in one direction: EXPANDED wraps to the opposite end of
    /// the same row or column, NONE clears the target, and CUSTOM uses the matching custom
    /// navigation list. Slots not on that border always get their grid neighbour.
    /// </summary>
    public enum NavigationMode
    {
        EXPANDED,
        NONE,
        CUSTOM,
    }

    #region Internal use only public variables
    /// <summary>
    /// Re-sent from On_Slot_Refreshed, so listeners can follow every slot's refresh through the
    /// container alone.
    /// </summary>
    public Message<TDragElement> messageRefreshed = new Message<TDragElement>();
    #endregion
    #region Protected serialized variables
    /// <summary>
    /// The created slots will be based on this template.
    /// </summary>
    [Header("Slots")]

    [SerializeField]
    [Tooltip("All the created slots will be based on this template.")]
    protected TDragElement dragElementTemplate;
    /// <summary>
    /// The parent of the slots, usually it has attached a GridLayoutGroup, HorizontalLayoutGroup, etc, so they are automatically arranged.
    /// </summary>
    [SerializeField]
    [Tooltip("The parent of the slots, usually it has attached a GridLayoutGroup, HorizontalLayoutGroup, etc, so they are automatically arranged.")]
    protected Transform dragElementsParent;
    /// <summary>
    /// Serialized so that slots built in the editor by ApplyAll stay listed in the scene. Setup
    /// only fills it from children when it is empty.
    /// </summary>
    [SerializeField]
    protected List<TDragElement> dragElements = new List<TDragElement>();
    /// <summary>
    /// When true, Setup destroys the children of dragElementsParent and instantiates new slots.
    /// When false, it reuses the existing children.
    /// </summary>
    [SerializeField]
    protected bool createElementsOnSetup = true;
    /// <summary>
    /// Slot count used by ApplyAll and by the navigation builders. Horizontal and vertical layouts
    /// take it as the column or row count, and it bounds the down wrap.
    /// </summary>
    [SerializeField]
    [Range(0, 100)]
    protected int elementsCount;
    [SerializeField]
    private Vector2 inspectorScale = new Vector2(1f, 1f);
    [SerializeField]
    private float maxHeaderSize = 20f;
    [SerializeField]
    private float maxDescriptionSize = 15f;
    [SerializeField]
    private Vector2 elementSize = new Vector2(60f, 55f);
    /// <summary>
    /// Compared with the change panel's actual level: the inspector opens only while that level is
    /// below this value. Left clicks also pass this value to RemoveFromSelectableQueue.
    /// </summary>
    [SerializeField]
    protected int selectableQueueLevel = 1;
    [SerializeField]
    private Canvas canvas;
    [SerializeField]
    private RectTransform keepOnScreenInspectorsRect;
    [SerializeField]
    [Reorderable]
    protected ReorderableContextMenuActionsList contextMenuActionType;
    [SerializeField]
    [Reorderable]
    protected ReorderableContextMenuActionsList defaultContextMenuActionType;
    /// <summary>
    /// Together with lastPointerDownLeftTime, remembers the first left click so that a second click
    /// on the same slot can be detected as a double click.
    /// </summary>
    protected TDragElement lastPointerDownLeftElement;
    protected float lastPointerDownLeftTime;
    [SerializeField]
    protected TContainer transferContainer;
    /// <summary>
    /// Exposed read-only through TransferContainers, separate from the single transferContainer
    /// used by the transfer checks.
    /// </summary>
    protected Stack<TContainer> transferContainers = new Stack<TContainer>();
    [SerializeField]
    protected Selectable leftSwitchTab;
    [SerializeField]
    protected Selectable rightSwitchTab;
    protected bool initialized;
    [SerializeField]
    protected bool setDragElementsIndex;
    [SerializeField]
    protected NavigationMode upNavigationMode;
    [SerializeField]
    protected NavigationMode rightNavigationMode;
    [SerializeField]
    protected NavigationMode downNavigationMode;
    [SerializeField]
    protected NavigationMode leftNavigationMode;
    [SerializeField]
    [Reorderable]
    protected ReorderableSelectableList customUpNavigationObjects;
    [SerializeField]
    [Reorderable]
    protected ReorderableSelectableList customRightNavigationObjects;
    [SerializeField]
    [Reorderable]
    protected ReorderableSelectableList customDownNavigationObjects;
    [SerializeField]
    [Reorderable]
    protected ReorderableSelectableList customLeftNavigationObjects;
    /// <summary>
    /// Set on a left pointer down and cleared at the end of On_Slot_Select. The selection caused by
    /// the click therefore does not also open the inspector.
    /// </summary>
    protected bool submitFromPointer;
    /// <summary>
    /// Handle of the pending deferred navigation build, kept so that a repeated CreateNavigation
    /// can stop it before starting a new one.
    /// </summary>
    protected Coroutine navigationCor;
    /// <summary>
    /// Set by the deferred build before it runs CreateNavigationMain. The four border methods need
    /// it in play mode, because they do nothing at runtime while it is false.
    /// </summary>
    protected bool navigationCreated;
    [SerializeField]
    protected bool notCreateAnyNavigation;
    /// <summary>
    /// Computed by CreateNavigationMain from the layout group and serialized, so the border methods
    /// can be called again later with the same grid shape.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    protected int column;
    [SerializeField]
    [HideInInspector]
    protected int row;
    #endregion

    #region Protected non-serialized variables
    protected bool interactable = true;
    #endregion

    #region Protected serialized colors
    [SerializeField]
    protected Color iconNotInteractableColor;
    [SerializeField]
    protected Color iconInteractableColor;

    [SerializeField]
    protected Color backgroundNotInteractableColorNormal;
    [SerializeField]
    protected Color backgroundInteractableColorNormal;
    [SerializeField]
    protected Color backgroundNotInteractableColorHighlighted;
    [SerializeField]
    protected Color backgroundInteractableColorHighlighted;
    [SerializeField]
    protected Color backgroundNotInteractableColorPressed;
    [SerializeField]
    protected Color backgroundInteractableColorPressed;
    #endregion
    #region Protected serialized
    [SerializeField]
    protected UIOnSelectInvoker uIOnSelectInvoker;
    [SerializeField]
    protected bool changeIndexInUIOnSelectInvoker;
    #endregion

    #region BaseActions
    /// <summary>
    /// Invoked before a drag has began
    /// </summary>
    public event DragAction<TContainer, TDragElement> onBeginDrag;
    /// <summary>
    /// Invoked when a drag occured
    /// </summary>
    public event DragAction<TContainer, TDragElement> onDrag;
    /// <summary>
    /// Invoked when the dragging ended
    /// </summary>
    public event DragAction<TContainer, TDragElement> onEndDrag;
    /// <summary>
    /// Given by pointer
    /// </summary>
    public event System.Action<PointerEventData, TDragElement> actionPointerDown;
    /// <summary>
    /// Given by pointer
    /// </summary>
    public event System.Action<PointerEventData, TDragElement> actionPointerUp;
    /// <summary>
    /// Like highlight
    /// </summary>
    public event System.Action<PointerEventData, TDragElement> actionPointerEnter;
    public event System.Action<PointerEventData, TDragElement> actionPointerExit;
    /// <summary>
    /// Like highlight
    /// </summary>
    public event System.Action<BaseEventData, TDragElement> actionSelect;
    /// <summary>
    /// For instance "Use"
    /// </summary>
    public event System.Action<BaseEventData, TDragElement> actionSubmit;
    public event System.Action<BaseEventData, TDragElement> actionCancel;
    public event System.Action<TDragElement> actionSplit;
    /// <summary>
    /// pass amount in int value
    /// </summary>
    public event System.Action<TDragElement, int> actionSplitValue;
    /// <summary>
    /// Lost selection
    /// </summary>
    public event System.Action<BaseEventData, TDragElement> actionDeselect;
    #endregion

    #region Getters Setters
    public Canvas Canvas
    {
        get { return this.canvas; }
        set { this.canvas = value; }
    }

    public RectTransform KeepOnScreenInspectorsRect
    {
        get { return this.keepOnScreenInspectorsRect; }
        set { this.keepOnScreenInspectorsRect = value; }
    }

    public Vector2 InspectorScale
    {
        get { return this.inspectorScale; }
        set { this.inspectorScale = value; }
    }

    public float MaxHeaderSize
    {
        get { return this.maxHeaderSize; }
    }

    public float MaxDescriptionSize
    {
        get { return this.maxDescriptionSize; }
    }

    public int SelectableQueueLevel
    {
        get { return this.selectableQueueLevel; }
    }

    public ReorderableContextMenuActionsList ContextMenuActionType
    {
        get { return this.contextMenuActionType; }
    }

    public ReorderableContextMenuActionsList DefaultContextMenuActionType
    {
        get
        {
            // Falls back to the main action list when no default list is configured. Later reads
            // then return that same object.
            if (defaultContextMenuActionType.List == null)
                defaultContextMenuActionType = contextMenuActionType;
            return this.defaultContextMenuActionType;
        }
    }
    public List<TDragElement> DragElements
    {
        get { return this.dragElements; }
        protected set { this.dragElements = value; }
    }

    public ReorderableSelectableList CustomUpNavigationObjects
    {
        get { return this.customUpNavigationObjects; }
        set { this.customUpNavigationObjects = value; }
    }
    public ReorderableSelectableList CustomRightNavigationObjects
    {
        get { return this.customRightNavigationObjects; }
        set { this.customRightNavigationObjects = value; }
    }
    public ReorderableSelectableList CustomDownNavigationObjects
    {
        get { return this.customDownNavigationObjects; }
        set { this.customDownNavigationObjects = value; }
    }
    public ReorderableSelectableList CustomLeftNavigationObjects
    {
        get { return this.customLeftNavigationObjects; }
        set { this.customLeftNavigationObjects = value; }
    }

    public TContainer TransferContainer
    {
        get { return this.transferContainer; }
        set { this.transferContainer = value; }
    }

    public Stack<TContainer> TransferContainers
    {
        get { return this.transferContainers; }
    }

    public Selectable LeftSwitchTab
    {
        get { return this.leftSwitchTab; }
        set { this.leftSwitchTab = value; }
    }

    public Selectable RightSwitchTab
    {
        get { return this.rightSwitchTab; }
        set { this.rightSwitchTab = value; }
    }

    public int ElementsCount
    {
        get { return this.elementsCount; }
        set { this.elementsCount = value; }
    }

    public virtual bool Interactable
    {
        get { return this.interactable; }
        set { this.interactable = value; }
    }

    public UIOnSelectInvoker UIOnSelectInvoker
    {
        get
        {
            return this.uIOnSelectInvoker;
        }

        set
        {
            this.uIOnSelectInvoker = value;
        }
    }

    public bool CreateElementsOnSetup
    {
        get { return createElementsOnSetup; }
    }

    public Transform DragElementsParent
    {
        get { return this.dragElementsParent; }
    }
    public Vector2 ElementSize
    {
        get { return this.elementSize; }
        set { this.elementSize = value; }
    }
    #endregion

    /// <summary>
    /// When createElementsOnSetup is true but there is no parent, the method returns without
    /// subscribing to slots or setting initialized. The count argument is used only in the create
    /// branch.
    /// </summary>
    public virtual void Setup(int count)
    {
        if (createElementsOnSetup)
        {
            if (!dragElementsParent)
                return;

            if (dragElementTemplate == null)
            {
                Debug.LogError("You tried to create slots for this container, but the slot template is null / not assigned in the inspector!", this);
                return;
            }

            CreateSlots(count);
        }
        else
        {
            // Includes inactive children. Any child component of TDragElement type, at any depth,
            // becomes a slot.
            if (DragElements.Count == 0)
                GetComponentsInChildren(true, DragElements);
        }

        // Has to run after the slot list is final: it subscribes to the slots present at this
        // moment only.
        OnSlotsCreated();

        // Appends the main actions to the default list obtained through the getter, which may
        // first substitute the main list when the default list is null.
        DefaultContextMenuActionType?.List.AddRange(this.ContextMenuActionType.List);

        initialized = true;
    }



    /// <summary>
    /// Returns false at the first slot without an item. An empty slot list counts as full.
    /// </summary>
    public virtual bool CheckIsFull()
    {
        for (int i = 0; i < DragElements.Count; i++)
            if (DragElements[i].HasItem == false)
                return false;

        return true;
    }

    /// <summary>
    /// Editor-only rebuild: in play mode it does nothing, otherwise it recreates elementsCount
    /// slots and, through CreateSlots, their navigation.
    /// </summary>
    public virtual void ApplyAll()
    {
        if (Application.isPlaying)
            return;

        CreateSlots(elementsCount);
    }
    /// <summary>
    /// Dropping is allowed only if DRAG appears in the configured context menu actions.
    /// </summary>
    public virtual bool AllowDrop()
    {
        foreach (var actionType in contextMenuActionType)
            if (actionType == global::ContextMenuActionType.DRAG)
                return true;

        return false;
    }

    /// <summary>
    /// Hooks every container handler to every current slot. Calling it twice adds each handler
    /// twice, so each slot event would be handled twice.
    /// </summary>
    protected virtual void OnSlotsCreated()
    {
        foreach (var slot in DragElements)
        {
            slot.actionPointerDown += On_Slot_PointerDown;
            slot.actionPointerUp += On_Slot_PointerUp;
            slot.actionPointerEnter += On_Slot_PointerEnter;
            slot.actionPointerExit += On_Slot_PointerExit;
            slot.actionSelect += On_Slot_Select;
            slot.actionDeselect += On_Slot_Deselect;
            slot.actionBeginDrag += On_Slot_BeginDrag;
            slot.actionDrag += On_Slot_Drag;
            slot.actionEndDrag += On_Slot_EndDrag;
            slot.actionSubmit += On_Slot_Sumbit;
            slot.actionCancel += On_Slot_Cancel;
            slot.actionSubmitHold += OnSlotSubmitHold;
            slot.actionSubmitDouble += OnSubmitDouble;
            slot.messageRefreshed.AddListener(On_Slot_Refreshed);
        }
    }

    public virtual void SwitchTabLeft()
    {
        if (leftSwitchTab != null)
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(leftSwitchTab.gameObject);
    }

    public virtual void SwitchTabRight()
    {
        if (rightSwitchTab != null)
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(rightSwitchTab.gameObject);
    }

    public virtual void SetElementNormalColor(TDragElement dragElement)
    {
    }

    public virtual void SetElementHoverColorAsNormal(TDragElement dragElement)
    {
    }

    /// <summary>
    /// The base version only reports whether a single transfer is allowed. Derived containers
    /// override it to move the item.
    /// </summary>
    public virtual bool TransferToAnotherContainer(TDragElement dragElement)
    {
        return CheckTransfer();
    }

    public virtual bool TransferAllToAnotherContainer(TDragElement dragElement)
    {
        return CheckTransferAll();
    }

    #region Public non-virtual methods

    /// <summary>
    /// A transfer needs an assigned, interactable target container and a TRANSFER entry in this
    /// container's actions. Any missing condition gives false.
    /// </summary>
    public bool CheckTransfer()
    {
        if (!transferContainer)
            return false;

        if (!transferContainer.Interactable)
            return false;

        foreach (var actionType in contextMenuActionType)
            if (actionType == global::ContextMenuActionType.TRANSFER)
                return true;

        return false;
    }

    /// <summary>
    /// Same checks as CheckTransfer, but looks for TRANSFER_ALL.
    /// </summary>
    public bool CheckTransferAll()
    {
        if (!transferContainer)
            return false;

        if (!transferContainer.Interactable)
            return false;

        foreach (var actionType in contextMenuActionType)
            if (actionType == global::ContextMenuActionType.TRANSFER_ALL)
                return true;

        return false;
    }

    /// <summary>
    /// Assumes dragElementsParent and dragElementTemplate are assigned. Setup checks both before
    /// calling, but ApplyAll does not.
    /// </summary>
    public virtual void CreateSlots(int createdCount)
    {
        if (dragElementsParent.childCount > 0)
        {
            if (Application.isPlaying)
            {
                // Runs from the last child to the first, so that removing a child does not shift
                // the indices still to visit. In the editor DestroyImmediate removes the child at
                // once.
                for (int i = dragElementsParent.childCount - 1; i >= 0; i--)
                    Object.Destroy(dragElementsParent.GetChild(i).gameObject);
            }
            else
            {
                for (int i = dragElementsParent.childCount - 1; i >= 0; i--)
                    Object.DestroyImmediate(dragElementsParent.GetChild(i).gameObject);
            }
        }

        DragElements.Clear();

        for (int i = 0; i < createdCount; i++)
        {
            // Each copy has its local position, rotation and scale reset after parenting, so the
            // layout group places it regardless of the template's transform.
            TDragElement slot = Instantiate(dragElementTemplate) as TDragElement;

            slot.transform.SetParent(dragElementsParent);
            slot.transform.localPosition = Vector3.zero;
            slot.transform.localScale = Vector3.one;
            slot.transform.localRotation = Quaternion.identity;

            // The double cast through object is needed because the compiler cannot convert this to
            // the generic TContainer directly; the class constraint makes it hold at runtime.
            slot.Parent = (TContainer)(object)this;
            slot.GetComponent<RectTransform>().sizeDelta = elementSize;

            // Index text is 1-based: the first slot shows 1.
            if (setDragElementsIndex)
                slot.SetIndexText(i + 1);

            DragElements.Add(slot);
        }

        // At runtime navigation is left to the deferred build started from OnEnable. Here it is
        // built in the editor, unless navigation is turned off.
        if (Application.isPlaying == false && notCreateAnyNavigation == false)
            CreateNavigationMain();
    }

    /// <summary>
    /// Slot index is row * column + col. For a 5 x 4 grid, the interior slot at column 2, row 1 is
    /// index 7, with up 2, right 8, down 12 and left 6. Border slots are handled by the four edge
    /// methods.
    /// </summary>
    protected virtual void CreateNavigationMain()
    {
        column = 0;
        row = 0;

        GridLayoutGroup grid = dragElementsParent.GetComponent<GridLayoutGroup>();

        // GetColumnAndRow fills column and row from the grid. Without any of the three layout
        // groups both stay 0, so the loops below and the border methods do nothing.
        if (grid)
            grid.GetColumnAndRow(out column, out row);
        else if (dragElementsParent.GetComponent<HorizontalLayoutGroup>())
        {
            row = 1;
            column = elementsCount;
        }
        else if (dragElementsParent.GetComponent<VerticalLayoutGroup>())
        {
            row = elementsCount;
            column = 1;
        }
        else
            Debug.LogError("No layout in item container", this);

        // Visits only cells off every border (columns 1 to column-2, rows 1 to row-2), where all
        // four neighbours exist.
        for (int i = 1; i < column - 1; i++)
        {
            for (int j = 1; j < row - 1; j++)
            {
                DragElements[j * column + i].SetNavigationMode(Navigation.Mode.Explicit);
                DragElements[j * column + i].SetNavigationFull(DragElements[(j - 1) * column + i], DragElements[j * column + i + 1], DragElements[(j + 1) * column + i], DragElements[j * column + i - 1]);
            }
        }

        // Corner slots are processed by two border methods. Each pass rebuilds all four directions
        // from scratch, so the result is the same.
        CreateLeftColumnNavigation();
        CreateRightColumnNavigation();
        CreateUpRowNavigation();
        CreateDownRowNavigation();
    }

    public void CreateLeftColumnNavigation()
    {
        // In play mode this runs only after navigationCreated is set by the deferred build. In the
        // editor it always runs.
        if (navigationCreated || !Application.isPlaying)
        {
            int i = 0;
            for (int j = 0; j < row; j++)
                CreateNavigationMods(i, j, column, row);
        }
    }
    public void CreateRightColumnNavigation()
    {
        if (navigationCreated || !Application.isPlaying)
        {
            int i = column - 1;
            for (int j = 0; j < row; j++)
                CreateNavigationMods(i, j, column, row);
        }
    }
    public void CreateUpRowNavigation()
    {
        if (navigationCreated || !Application.isPlaying)
        {
            for (int i = 0; i < column; i++)
            {
                int j = 0;
                CreateNavigationMods(i, j, column, row);
            }
        }
    }
    public void CreateDownRowNavigation()
    {
        if (navigationCreated || !Application.isPlaying)
        {
            for (int i = 0; i < column; i++)
            {
                int j = row - 1;
                CreateNavigationMods(i, j, column, row);
            }
        }
    }
    /// <summary>
    /// Waits one frame, marks navigation as created so the border methods run in play mode, builds
    /// it, then clears the handle.
    /// </summary>
    protected IEnumerator CreateNavigationEnumerator()
    {
        yield return null;
        navigationCreated = true;
        CreateNavigationMain();
        navigationCor = null;
    }

    /// <summary>
    /// Runs only for containers that create their own slots, only once per container, and never
    /// when navigation is turned off.
    /// </summary>
    protected virtual void CreateNavigation()
    {
        if (navigationCreated || createElementsOnSetup == false || notCreateAnyNavigation)
            return;

        if (navigationCor != null)
            StopCoroutine(navigationCor);

        navigationCor = StartCoroutine(CreateNavigationEnumerator());
    }
    /// <summary>
    /// Create Navigation so the cursor stops at the end of the rows iot columns
    /// </summary>
    protected virtual void CreateNavigationMods(int i, int j, int column, int row)
    {
        // Navigation is a struct, so it is edited as a copy and written back at the end of the
        // method.
        Navigation navigation = DragElements[j * column + i].navigation;
        navigation.mode = Navigation.Mode.Explicit;

        // The first slot of a row has index - 1 below the row start. Example with 5 columns, slot
        // (0,1) = 5: 4 < 5, so EXPANDED wraps left to 9, the row's last slot. Slots further right
        // always get index - 1.
        if (leftNavigationMode == NavigationMode.EXPANDED || (j * column + i - 1) >= j * column)
        {
            navigation.selectOnLeft = DragElements[(j * column + i - 1) < j * column ? ((j + 1) * column - 1) : (j * column + i - 1)];
        }
        else if (leftNavigationMode == NavigationMode.CUSTOM)
        {
            // Custom left and right targets are picked by row, falling back to the last list entry
            // when the list is shorter than the row count.
            if (customLeftNavigationObjects.Count > j)
                navigation.selectOnLeft = customLeftNavigationObjects[j];
            else
                navigation.selectOnLeft = customLeftNavigationObjects[customLeftNavigationObjects.Count - 1];
        }
        else if (leftNavigationMode == NavigationMode.NONE)
            navigation.selectOnLeft = null;


        if (rightNavigationMode == NavigationMode.EXPANDED || (j * column + i + 1) < (j + 1) * column)
        {
            // The last slot of a row wraps to the row's first slot under EXPANDED. With 5 columns,
            // slot 9 wraps to 5.
            navigation.selectOnRight = DragElements[(j * column + i + 1) >= (j + 1) * column ? j * column : (j * column + i + 1)];
        }
        else if (rightNavigationMode == NavigationMode.CUSTOM)
        {
            if (customRightNavigationObjects.Count > j)
                navigation.selectOnRight = customRightNavigationObjects[j];
            else
                navigation.selectOnRight = customRightNavigationObjects[customRightNavigationObjects.Count - 1];
        }
        else if (rightNavigationMode == NavigationMode.NONE)
            navigation.selectOnRight = null;


        if (upNavigationMode == NavigationMode.EXPANDED || (j - 1) * column + i >= 0)
        {
            // In the top row, EXPANDED wraps up to the same column in the last row. With 5 columns
            // and 4 rows, slot 2 goes to 17.
            navigation.selectOnUp = DragElements[(j - 1) * column + i < 0 ? (row - 1) * column + i : (j - 1) * column + i];
        }
        else if (upNavigationMode == NavigationMode.CUSTOM)
        {
            // Custom up and down targets are picked by column rather than by row, with the same
            // fallback to the last entry.
            if (customUpNavigationObjects.Count > i)
                navigation.selectOnUp = customUpNavigationObjects[i];
            else
                navigation.selectOnUp = customUpNavigationObjects[customUpNavigationObjects.Count - 1];
        }
        else if (upNavigationMode == NavigationMode.NONE)
            navigation.selectOnUp = null;

        // The bottom edge is found against elementsCount rather than the row count, and EXPANDED
        // wraps to the same column in the top row. With 18 elements and 5 columns, slot 13 (column
        // 3, row 2) has 18 ≥ 18 below it and wraps to 3.
        if (downNavigationMode == NavigationMode.EXPANDED || (j + 1) * column + i < elementsCount)
        {
            navigation.selectOnDown = DragElements[((j + 1) * column + i) >= elementsCount ? i : (j + 1) * column + i];
        }
        else if (downNavigationMode == NavigationMode.CUSTOM)
        {
            if (customDownNavigationObjects.Count > i)
                navigation.selectOnDown = customDownNavigationObjects[i];
            else
                navigation.selectOnDown = customDownNavigationObjects[customDownNavigationObjects.Count - 1];
        }
        else if (downNavigationMode == NavigationMode.NONE)
            navigation.selectOnDown = null;

        DragElements[j * column + i].navigation = navigation;
    }

    /// <summary>
    /// index must be a valid position in DragElements. The event data is passed on to the event
    /// system with the selection.
    /// </summary>
    public virtual void SelectElement(BaseEventData eventData, int index)
    {
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(DragElements[index].gameObject, eventData);
    }

    public virtual void DropElement(TDragElement element, int count)
    {

    }
    protected virtual void ConsumeUseOrEquip(TDragElement slot)
    {
    }
    #endregion

    /// <summary>
    /// Each enable asks for navigation. CreateNavigation returns once it has been built.
    /// </summary>
    protected virtual void OnEnable()
    {
        CreateNavigation();
    }
    #region Callback
    /// <summary>
    /// Covers only the slots present now. Slots created later by CreateSlots are not subscribed.
    /// </summary>
    public void CreateChangePanelSetLastSelectedOnSelectAction(ChangePanel changePanel)
    {
        for (int i = 0; i < DragElements.Count; i++)
            DragElements[i].actionSelect += changePanel.SetLastSelected<TContainer, TDragElement>;
    }

    /// <summary>
    /// Each Invoke helper raises its event only when it has subscribers. Derived containers can
    /// raise the events without null checks.
    /// </summary>
    protected void InvokeOnBeginDrag(PointerEventData data, TDragElement dragElement)
    {
        if (onBeginDrag != null)
            onBeginDrag(data, dragElement);
    }

    protected void InvokeOnDrag(PointerEventData data, TDragElement dragElement)
    {
        if (onDrag != null)
            onDrag(data, dragElement);
    }

    protected void InvokeOnEndDrag(PointerEventData data, TDragElement dragElement)
    {
        if (onEndDrag != null)
            onEndDrag(data, dragElement);
    }

    protected void InvokeActionPointerDown(PointerEventData data, TDragElement dragElement)
    {
        if (actionPointerDown != null)
            actionPointerDown(data, dragElement);
    }

    protected void InvokeActionPointerUp(PointerEventData data, TDragElement dragElement)
    {
        if (actionPointerUp != null)
            actionPointerUp(data, dragElement);
    }

    protected void InvokeActionPointerEnter(PointerEventData data, TDragElement dragElement)
    {
        if (actionPointerEnter != null)
            actionPointerEnter(data, dragElement);
    }

    protected void InvokeActionPointerExit(PointerEventData data, TDragElement dragElement)
    {
        if (actionPointerExit != null)
            actionPointerExit(data, dragElement);
    }

    protected void InvokeActionSelect(BaseEventData data, TDragElement dragElement)
    {
        if (actionSelect != null)
            actionSelect(data, dragElement);
    }

    protected void InvokeActionSubmit(BaseEventData data, TDragElement dragElement)
    {
        if (actionSubmit != null)
            actionSubmit(data, dragElement);
    }

    protected void InvokeActionCancel(BaseEventData data, TDragElement dragElement)
    {
        if (actionCancel != null)
            actionCancel(data, dragElement);
    }

    protected void InvokeActionSplit(TDragElement dragElement)
    {
        if (actionSplit != null)
            actionSplit(dragElement);
    }
    /// <summary>
    /// Same name as the single-argument overload, but it raises actionSplitValue with an amount
    /// instead of actionSplit.
    /// </summary>
    protected void InvokeActionSplit(TDragElement dragElement, int value)
    {
        if (actionSplitValue != null)
            actionSplitValue(dragElement, value);
    }
    protected void InvokeActionDeselect(BaseEventData data, TDragElement dragElement)
    {
        if (actionDeselect != null)
            actionDeselect(data, dragElement);
    }
    #endregion


    #region Callbacks
    protected virtual void On_Slot_BeginDrag(PointerEventData data, TDragElement dragElement)
    {
        if (!Interactable)
            return;

        InvokeOnBeginDrag(data, dragElement);
    }

    protected virtual void On_Slot_Drag(PointerEventData data, TDragElement dragElement)
    {
        if (!Interactable)
            return;

        InvokeOnDrag(data, dragElement);
    }

    protected virtual void On_Slot_EndDrag(PointerEventData data, TDragElement dragElement)
    {
        if (!Interactable)
            return;

        InvokeOnEndDrag(data, dragElement);
    }

    protected virtual void On_Slot_Sumbit(BaseEventData data, TDragElement dragElement)
    {
        if (!Interactable)
            return;

        InvokeActionSubmit(data, dragElement);
    }

    protected virtual void On_Slot_Cancel(BaseEventData data, TDragElement dragElement)
    {
        if (!Interactable)
            return;

        InvokeActionCancel(data, dragElement);
    }

    /// <summary>
    /// Right clicks are ignored while the container is not interactable. Otherwise they open the
    /// context menu for slots with an item, or just select empty slots. Left clicks always end by
    /// selecting the slot, except when a transfer modifier or an inactive transfer target returns
    /// early.
    /// </summary>
    protected virtual void On_Slot_PointerDown(PointerEventData data, TDragElement dragElement)
    {
        if (data.button == PointerEventData.InputButton.Right)
        {
            if (!Interactable)
                return;

            if (dragElement.HasItem)
            {
                GUIController.Instance.getContextMenu<TContainer, TDragElement>().SetInfo(dragElement);
                GUIController.Instance.getContextMenu<TContainer, TDragElement>().Open();
            }
            else
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(dragElement.gameObject);

            InvokeActionPointerDown(data, dragElement);
        }
        else if (data.button == PointerEventData.InputButton.Left)
        {
            if (Interactable)
            {
                // While the repair cursor is queued, a click on a slot whose item has the Can
                // Repair property repairs it through the main inventory. Any other click drops the
                // cursor from the queue. In both cases the cursor is cancelled and the click goes
                // on as normal.
                if (GameControllerSecond.MasterChangePanel.IsSelectableQueueElementExist(GameControllerSecond.controllerGUI.RepairCursor))
                {
                    if (ReturnClickedSlot(data) != null && ReturnClickedSlot(data).CurrentItem.HasProperty("Can Repair"))
                    {
                        MonoSingleton<InventoryController>.Instance.mainInventory.RepairElement(ReturnClickedSlot(data));
                        GameControllerSecond.controllerGUI.RepairCursor.OnCancelForce();
                    }
                    else
                    {
                        GameControllerSecond.MasterChangePanel.RemoveSelectableQueueElement(GameControllerSecond.controllerGUI.RepairCursor);
                        GameControllerSecond.controllerGUI.RepairCursor.OnCancelForce();
                    }
                }
               
                // Set before the selection at the end of this method, so On_Slot_Select skips
                // opening the inspector for this click.
                submitFromPointer = true;
                
                InvokeActionPointerDown(data, dragElement);

                GameControllerSecond.MasterChangePanel.RemoveFromSelectableQueue(selectableQueueLevel);

                // With the transfer modifier held, the click transfers the slot's item (all of it
                // with the extra modifier) and returns without the double-click tracking or
                // selection.
                if (GameControllerSecond.RewiredInput.inputVarUI.transferModifier)
                {
                    if (GameControllerSecond.RewiredInput.inputVarUI.transferAllModifier)
                        TransferAllToAnotherContainer(dragElement);
                    else
                        TransferToAnotherContainer(dragElement);
                    return;
                }
                else
                {
                    // A click on a different slot only starts a new double-click window. The
                    // recorded slot is kept afterwards, so later clicks on it are timed against
                    // the stored time.
                    if (lastPointerDownLeftElement != dragElement)
                    {
                        lastPointerDownLeftElement = dragElement;
                        lastPointerDownLeftTime = Time.unscaledTime;
                    }
                    else
                    {
                        // Measured in unscaled time, so pausing via timeScale does not affect it.
                        // Clicks at 10.0 and 10.3 give 0.3 < 0.4 and count as a double click;
                        // clicks at 10.0 and 10.5 just move the stored time to 10.5.
                        if (Time.unscaledTime - lastPointerDownLeftTime < 0.4f)
                        {
                            // The double-click action needs the raycast to hit a Slot that holds
                            // an item, regardless of which slot raised the event.
                            if (ReturnClickedSlot(data) != null)
                            {
                                if (transferContainer != null && dragElement.HasItem)
                                {
                                    // An inactive transfer target makes the double click use or
                                    // equip the item and forget the target. The method then
                                    // returns before selecting the slot.
                                    if (transferContainer.gameObject.activeSelf == false)
                                    {
                                        ConsumeUseOrEquip(dragElement);
                                        transferContainer = default;
                                        return;
                                    }
                                    else
                                        TransferToAnotherContainer(dragElement);
                                }
                                else
                                    ConsumeUseOrEquip(dragElement);
                            }
                        }
                        else
                            lastPointerDownLeftTime = Time.unscaledTime;
                    }
                }               
            }

            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(dragElement.gameObject);
        }
    }
    /// <summary>
    /// Looks at the object under the pointer, not the slot that raised the event. It returns null
    /// when nothing was hit, the hit object has no Slot, or the Slot is empty.
    /// </summary>
    protected Slot ReturnClickedSlot(PointerEventData data)
    {
        GameObject currObject = data.pointerCurrentRaycast.gameObject;
        Slot slotOfCurObj = null;
        if (currObject)
        {
            slotOfCurObj = currObject.GetComponent<Slot>();
        }
        if (slotOfCurObj && slotOfCurObj.HasItem)
        {
            return slotOfCurObj;
        }
        else
            return null;
    }
    protected virtual void On_Slot_PointerUp(PointerEventData data, TDragElement dragElement)
    {
        if (!Interactable)
            return;

        InvokeActionPointerUp(data, dragElement);
    }

    /// <summary>
    /// Not gated by Interactable: the inspector is closed first and reopened with this slot's info
    /// only for a filled slot while the change panel level is below this container's level.
    /// </summary>
    protected virtual void On_Slot_PointerEnter(PointerEventData data, TDragElement dragElement)
    {
        GUIController.Instance.getDragElementInspector<TContainer, TDragElement>().CloseByLostSelection();
        InvokeActionPointerEnter(data, dragElement);

        if (dragElement.HasItem && GameControllerSecond.MasterChangePanel.GetActualLevel() < selectableQueueLevel)
        {
            GUIController.Instance.getDragElementInspector<TContainer, TDragElement>().SetInfo(dragElement);
            GUIController.Instance.getDragElementInspector<TContainer, TDragElement>().Open();
        }
    }

    protected virtual void On_Slot_PointerExit(PointerEventData data, TDragElement dragElement)
    {
        GUIController.Instance.getDragElementInspector<TContainer, TDragElement>().CloseByLostSelection();
        InvokeActionPointerExit(data, dragElement);
    }

    /// <summary>
    /// IndexOf returns -1 when the slot is not in DragElements. That value would then be written to
    /// IntParam.
    /// </summary>
    protected virtual void On_Slot_Select(BaseEventData data, TDragElement dragElement)
    {
        if (changeIndexInUIOnSelectInvoker)
            uIOnSelectInvoker.IntParam = DragElements.IndexOf(dragElement);

        InvokeActionSelect(data, dragElement);

        // Selection from the keyboard or gamepad opens the inspector, under the same conditions as
        // pointer enter. Selection caused by a left click does not, and the flag is reset for the
        // next selection either way.
        if (!submitFromPointer)
            if (dragElement.HasItem && GameControllerSecond.MasterChangePanel.GetActualLevel() < selectableQueueLevel)
        {
            {
                GUIController.Instance.getDragElementInspector<TContainer, TDragElement>().SetInfo(dragElement);
                GUIController.Instance.getDragElementInspector<TContainer, TDragElement>().Open();
            }
        }
        submitFromPointer = false;
    }

    protected virtual void On_Slot_Deselect(BaseEventData data, TDragElement dragElement)
    {
        GUIController.Instance.getDragElementInspector<TContainer, TDragElement>().CloseByLostSelection();

        InvokeActionDeselect(data, dragElement);
    }

    /// <summary>
    /// Holding submit on a filled slot opens the context menu, as a right click does.
    /// </summary>
    protected virtual void OnSlotSubmitHold(TDragElement dragElement)
    {
        if (!Interactable)
            return;

        if (!dragElement.HasItem)
            return;

        GUIController.Instance.getContextMenu<TContainer, TDragElement>().SetInfo(dragElement);
        GUIController.Instance.getContextMenu<TContainer, TDragElement>().Open();
    }

    /// <summary>
    /// A double submit always uses or equips, even when a transfer container is set. A double click
    /// transfers instead.
    /// </summary>
    protected virtual void OnSubmitDouble(TDragElement dragElement)
    {
        if (!Interactable)
            return;

        ConsumeUseOrEquip(dragElement);
    }

    protected virtual void On_Slot_Refreshed(TDragElement dragElement)
    {
        messageRefreshed.Send(dragElement);
    }
    #endregion

}
