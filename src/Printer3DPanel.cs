/*
 * Drives a 3D printer's UI panel and saves and restores its crafting queue. Awake hooks save and
 * load into DataManager events. Start waits one frame, initialises the input and output slot
 * dropdown, then wires container loading and slot listeners. The counts for five raw materials
 * shown in resourcesOwn follow the input slots, either recounted in full or adjusted for one slot.
 * Saving snapshots the queue into Printer3DES2_V23, and load picks a reader by save version and
 * rebuilds the queue through Try_CraftItem. The power hooks are virtual, and the base panel always
 * reports power as present.
 */
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.ShipSystem.SpaceShip;
using Evlemex.OccupyMars.UI.ChangePanel;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static CraftsToPrint;
using static UltimateSurvival.ItemProperty;

/// <summary>
/// Older save layout as parallel arrays: index 0 is the active print and later indices are the
/// waiting entries in queue order. queueProgress is the active print's bar fill, or -1 when nothing
/// is printing.
/// </summary>
public class Printer3DES2
{
    public float queueProgress;
    public int[] queueIds;
    public int[] queueAmounts;
    
    public Printer3DES2()
    {

    }
    /// <summary>
    /// Example: one active print and two waiting entries give arrays of length 3, with the waiting
    /// entries at indices 1 and 2.
    /// </summary>
    public Printer3DES2(Printer3DPanel SPPanel)
    {
        var queue = SPPanel.craftingList.caftingQueue;
        // With entries waiting, the active element is read as well, so this branch expects one to
        // be set.
        if(queue.m_Queue.Count > 0)
        {
            queueIds = new int[queue.m_Queue.Count+1];
            queueAmounts = new int[queue.m_Queue.Count + 1];

            queueIds[0] = queue.m_ActiveElement.m_CraftData.Result.Id;
            queueAmounts[0] = queue.m_ActiveElement.m_CraftData.Amount;

            queueProgress = queue.m_ActiveElement.m_ProgressBar.fillAmount;

            for (int i = 0; i < queue.m_Queue.Count; i++)
            {
                queueIds[i+1] = queue.m_Queue[i].m_CraftData.Result.Id;
                queueAmounts[i+1] = queue.m_Queue[i].m_CraftData.Amount;
            }
        }
        else
        {
            if(queue.m_ActiveElement != null)
            {
                queueIds = new int[1];
                queueAmounts = new int[1];

                queueIds[0] = queue.m_ActiveElement.m_CraftData.Result.Id;
                queueAmounts[0] = queue.m_ActiveElement.m_CraftData.Amount;

                queueProgress = queue.m_ActiveElement.m_ProgressBar.fillAmount;
            }
            else
            {
                // Empty arrays plus a progress of -1 are what the loaders treat as nothing to
                // restore.
                queueIds = new int[0];
                queueAmounts = new int[0];

                queueProgress = -1;
            }
        }
    }


}
/// <summary>
/// Current save layout: the same index scheme as Printer3DES2, plus queueElementsData holding, for
/// each position, the required small items, the resource requirement list and the MatuseUsed flag.
/// </summary>
public class Printer3DES2_V23
{
    public float queueProgress;
    public int[] queueIds;
    public int[] queueAmounts;

    public List<OneQueueElementES2>  queueElementsData = new List<OneQueueElementES2>();
    public Printer3DES2_V23()
    {

    }
    public Printer3DES2_V23(Printer3DPanel SPPanel)
    {
        var queue = SPPanel.craftingList.caftingQueue;
        if (queue.m_Queue.Count > 0)
        {
            queueIds = new int[queue.m_Queue.Count + 1];
            queueAmounts = new int[queue.m_Queue.Count + 1];
            // queueElementsData is appended in the same order as the arrays, so entry i describes
            // queueIds[i].
            queueElementsData = new List<OneQueueElementES2>(queue.m_Queue.Count + 1);

            queueIds[0] = queue.m_ActiveElement.m_CraftData.Result.Id;
            queueAmounts[0] = queue.m_ActiveElement.m_CraftData.Amount;
            var reqSmallItems = new List<ReqSmallItemES2>();
            // Small items are copied into ReqSmallItemES2 values, so only id and amount are saved.
            foreach (var item in queue.m_ActiveElement.ReqSmallItem)
            {
                reqSmallItems.Add(new (item.id, item.amount));
            }
            queueElementsData.Add(new (reqSmallItems, new List<int>(queue.m_ActiveElement.ResourcesReq), queue.m_ActiveElement.MatuseUsed));

            queueProgress = queue.m_ActiveElement.m_ProgressBar.fillAmount;

            for (int i = 0; i < queue.m_Queue.Count; i++)
            {
                queueIds[i + 1] = queue.m_Queue[i].m_CraftData.Result.Id;
                queueAmounts[i + 1] = queue.m_Queue[i].m_CraftData.Amount;
                reqSmallItems = new List<ReqSmallItemES2>();
                foreach (var item in queue.m_Queue[i].ReqSmallItem)
                {
                    reqSmallItems.Add(new (item.id, item.amount));
                }
                queueElementsData.Add(new (reqSmallItems, new List<int>(queue.m_Queue[i].ResourcesReq), queue.m_Queue[i].MatuseUsed));
            }
        }
        else
        {
            if (queue.m_ActiveElement != null)
            {
                queueIds = new int[1];
                queueAmounts = new int[1];
                queueElementsData = new List<OneQueueElementES2>(1);

                queueIds[0] = queue.m_ActiveElement.m_CraftData.Result.Id;
                queueAmounts[0] = queue.m_ActiveElement.m_CraftData.Amount;

                var reqSmallItems = new List<ReqSmallItemES2>();
                foreach (var item in queue.m_ActiveElement.ReqSmallItem)
                {
                    reqSmallItems.Add(new (item.id, item.amount));
                }
                queueElementsData.Add(new (reqSmallItems, new List<int>(queue.m_ActiveElement.ResourcesReq), queue.m_ActiveElement.MatuseUsed));

                queueProgress = queue.m_ActiveElement.m_ProgressBar.fillAmount;
            }
            else
            {
                queueIds = new int[0];
                queueAmounts = new int[0];
                queueElementsData = new List<OneQueueElementES2>(0);

                queueProgress = -1;
            }
        }
    }
}

/// <summary>
/// Holds the saved extra data for one queue position; the constructor copies both lists, so later
/// edits to the caller's lists leave it unchanged.
/// </summary>
public class OneQueueElementES2
{
    public bool matuseUsed;
    public List<ReqSmallItemES2> reqSmallItems = new List<ReqSmallItemES2>();
    public List<int> resourcesReq = new List<int>();
    public OneQueueElementES2()
    {

    }
    public OneQueueElementES2(List<ReqSmallItemES2> reqSmallItems, List<int> resourcesReq, bool matuseUsed)
    {
        this.reqSmallItems = new List<ReqSmallItemES2>(reqSmallItems);
        this.resourcesReq = new List<int>(resourcesReq);
        this.matuseUsed = matuseUsed;
    }
}

/// <summary>
/// Required SmallItems classs.
/// SmallItem ID and quantity.
/// </summary>
[System.Serializable]
public class ReqSmallItemES2 : System.IEquatable<ReqSmallItemES2>
{
    public int id;
    public int amount;
    public ReqSmallItemES2()
    {

    }
    public ReqSmallItemES2(int id, int amount)
    {
        this.id = id;
        this.amount = amount;
    }

    /// <summary>
    /// Two entries are equal when both id and amount match; null is never equal.
    /// </summary>
    public bool Equals(ReqSmallItemES2 other) {
        return other != null && id == other.id && amount == other.amount;
    }
}

public class Printer3DPanel : MonoBehaviour
{

    #region Field Declaration

    [SerializeField]
    protected List<RectTransform> blockersToAdd = new List<RectTransform>();

    public PrinterPanelInventoryDropDown    printerPanelInventoryDropDown;
    public CraftingListRecipeAvailable      craftingList;
    [SerializeField]
    protected RecipeInspectorCustomCanvas   recipeInspector;
    public ContainerData[]              containerData;

    [Header("Sprite ref")]
    public Sprite                       iconPlayerAvatar;
    public Sprite                       iconShredder;

    public UnityEvent                   DoAfterPrinting;

    public TextMeshProUGUI[]            resourcesOwn;
    public TextMeshProUGUI[]            resourcesReq;


    /// <summary>
    /// One entry per input slot holding the id of the item last seen there, or -1 when the slot was
    /// empty; slotUpdated uses it to choose between an incremental update and a full recount.
    /// </summary>
    protected List<int>                 lastItemsInHolder = new List<int>();
    public List<ReqSmallItem>           tempReqSmallItem = new List<ReqSmallItem>();
    /// <summary>
    /// Five entries, one per tracked resource, zeroed by setReqToZero.
    /// </summary>
    public int[]                        tempResourcesReq = new int[5];

    /// <summary>
    /// toPrinterItemSlotCount also sets how many entries lastItemsInHolder gets, so it is expected
    /// to match the number of input holders.
    /// </summary>
    public int                          toPrinterItemSlotCount = 45;
    public int                          fromPrinterItemSlotCount = 45;

    [Serializable]
    public class ReqSmallItem
    {
        public int id;
        public int amount;

        public ReqSmallItem()
        {

        }
    }

    [SerializeField]
    private List<int> unprintableItemsIds = new List<int>();

    /// <summary>
    /// Read-only view of the serialized list; the property returns the list itself, not a copy.
    /// </summary>
    public List<int> UnprintableItemsIds { get => unprintableItemsIds; }

    /// <summary>
    /// Panels whose input is turned on or off with the power state.
    /// </summary>
    [SerializeField]
    protected List<ChangePanel> changePanlesToDisableInputOnNoElectricity = new List<ChangePanel>();

    public GameObject                   errorPanel;

    /// <summary>
    /// Handle of the element's C_Update coroutine, which runs on DataManager.Instance rather than
    /// on this object.
    /// </summary>
    private UnityEngine.Coroutine printingCoroutine;
    [SerializeField]
    protected TextMeshProUGUI           energyErrorPanelText;
    protected bool                      started = false;
    protected bool                      awaked = false;

    [SerializeField]
    protected PieceVitals               vitals;

    /// <summary>
    /// Suffix for this panel's save key and for each container id; it reads the building piece
    /// through vitals.
    /// </summary>
    protected virtual string ID { get => vitals.BuildingPiece.ID.ToString(); }

    public Coroutine PrintingCoroutine { get => printingCoroutine; set => printingCoroutine = value; }
    public RecipeInspectorCustomCanvas RecipeInspector => recipeInspector;

    /// <summary>
    /// Raised through PrinterInventoryFull; CanclePrinting raises it with false.
    /// </summary>
    public event Action<bool>  printerInventoryFull;

    #endregion

    #region Unity Callbacks

    /// <summary>
    /// The awaked guard means the save and load handlers are added once, even when Printer3D also
    /// calls Awake.
    /// </summary>
    public virtual void Awake()
    {
        if (awaked)
            return;
        awaked = true;
        DataManager.OnLoadFinish += load;
        DataManager.OnSaveData += save;
    }

    /// <summary>
    /// Runs as a coroutine, waits one frame before initialising the slot dropdown, then finishes in
    /// OnEndStart; started keeps a second run from repeating the setup.
    /// </summary>
    public virtual IEnumerator Start()
    {
        if (started)
            yield break;
        started = true;

        yield return null;

        printerPanelInventoryDropDown.Init(toPrinterItemSlotCount, fromPrinterItemSlotCount);

        OnEndStart();
    }
    protected virtual void OnEndStart()
    {
        foreach (var container in containerData)
        {
            // Each container id is extended once with ID, so containers are keyed per building,
            // and their loading is deferred to OnLoadDataAfterBuildings.
            container.id += ID;
            DataManager.OnLoadDataAfterBuildings += container.load;
        }

        // lastItemsInHolder is filled with -1 before any slot listener is added, because
        // slotUpdated indexes into it.
        for (int i = 0; i < toPrinterItemSlotCount; i++)
        {
            lastItemsInHolder.Add(-1);
        }

        calculateOw();

        foreach (var item in printerPanelInventoryDropDown.itemHoldersToPrinter)
        {
            item.Updated.AddListener(slotUpdated);
        }
    }

    /// <summary>
    /// The base panel reports power as always available and both power values as 0; subclasses
    /// replace these.
    /// </summary>
    public virtual bool HasPower()
    {
        return true;
    }
    protected virtual float GetPowerValueGained()
    {
        return 0;
    }
    protected virtual float GetPowerValueNeeded()
    {
        return 0;
    }
    protected virtual void Activate()
    {
        foreach (var panel in changePanlesToDisableInputOnNoElectricity)
        {
            panel.InputEnabled = true;
        }
    }

    protected virtual void Deactivate()
    {
        foreach (var panel in changePanlesToDisableInputOnNoElectricity)
        {
            panel.InputEnabled = false;
        }
        // The UI selection is cleared only when this panel is the master change panel, so focus
        // does not stay on a disabled control.
        if (GameControllerSecond.Instance && GameControllerSecond.MasterChangePanel == this)
        {
            EventSystem.current.SetSelectedGameObject(null);
        }
    }

    /// <summary>
    /// Example: with 2.5 gained and 4 needed, the error text reads 2.5/4.0 followed by the
    /// translated unit.
    /// </summary>
    protected virtual void energyChange()
    {
        if (!HasPower())
        {
            errorPanel.SetActive(true);
            energyErrorPanelText.text = GetPowerValueGained().ToString("F1") + "/" + GetPowerValueNeeded().ToString("F1") + " " + Language.Get(KeyTranslation.kWSlashH);
            foreach (var panel in changePanlesToDisableInputOnNoElectricity)
            {
                panel.InputEnabled = false;
            }
            if (GameControllerSecond.Instance && GameControllerSecond.MasterChangePanel == this)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
        }
        else
        {
            errorPanel.SetActive(false);
            foreach (var panel in changePanlesToDisableInputOnNoElectricity)
            {
                panel.InputEnabled = true;
            }
        }
    }

    public void EnablePrintingPanel()
    {

        // Blockers added here must be removed by DisablePrintingPanel with the same list.
        GameController.controllerGUI.addSelectionBlocker(blockersToAdd);
        craftingList.GenerateRecipes();
    }

    public void DisablePrintingPanel()
    {

        GameController.controllerGUI.removeSelectionBlocker(blockersToAdd);
    }

    public void EndPrintingQueue()
    {
        DoAfterPrinting?.Invoke();
    }

    /// <summary>
    /// Adds one slot's stack to resOwn at a fixed index by item name: Silicon 0, Aluminium 1, Iron
    /// 2, Calcium 3, Uranium 4; empty slots and other items add nothing.
    /// </summary>
    protected void calculateOwnInOne(ItemHolder item, ref int[] resOwn)
    {
        if (item.HasItem)
        {
            if (item.CurrentItem.Name == "Silicon")
            {
                resOwn[0] += item.CurrentItem.CurrentInStack;
                return;
            }
            if (item.CurrentItem.Name == "Aluminium")
            {
                resOwn[1] += item.CurrentItem.CurrentInStack;
                return;
            }
            if (item.CurrentItem.Name == "Iron")
            {
                resOwn[2] += item.CurrentItem.CurrentInStack;
                return;
            }
            if (item.CurrentItem.Name == "Calcium")
            {
                resOwn[3] += item.CurrentItem.CurrentInStack;
                return;
            }
            if (item.CurrentItem.Name == "Uranium")
            {
                resOwn[4] += item.CurrentItem.CurrentInStack;
                return;
            }
        }
    }

    /// <summary>
    /// Recounts all input slots in full; resourcesOwn is written by index into a five-entry array,
    /// so it needs no more than five labels.
    /// </summary>
    public void calculateOw()
    {
        int[] resOwn = new int[5];


        foreach (var item in printerPanelInventoryDropDown.itemHoldersToPrinter)
        {
            calculateOwnInOne(item, ref resOwn);
        }


        for (int j = 0; j < resourcesOwn.Length; j++)
        {
            resourcesOwn[j].text = resOwn[j].ToString();
        }
               
        // While the recipe inspector is open, requirement values are cleared and the inspector is
        // refreshed against the new counts.
        if (recipeInspector.isOpened())
        {
            setReqToZero();
            recipeInspector.refresh();
        }
    }
    /// <summary>
    /// Sums the free room each output slot reports for the item. Example: slots with room for 30
    /// and 20 satisfy a request of 45.
    /// </summary>
    public bool HasEmptyOrMatchingFromPrinterSlots(ItemData itemData, int amount)
    {
        int sumAvailableSlots = 0;
        foreach (var itemHUI in printerPanelInventoryDropDown.itemHoldersFromPrinter)
        {
            int availableStackHUI;
            if (itemHUI.CheckCanBeAdded(itemData, amount, out availableStackHUI))
            {
                sumAvailableSlots += availableStackHUI;
            }
        }

        return sumAvailableSlots >= amount;
    }
    /// <summary>
    /// Assumes every output slot is empty. Example: 45 slots with a stack size of 10 hold up to
    /// 450.
    /// </summary>
    public bool HasEnoughInventorySpaceWhenEmpty(ItemData itemData, int amount)
    {
        int sumStacksSizeAvailable = printerPanelInventoryDropDown.itemHoldersFromPrinter.Count * itemData.StackSize;
        return sumStacksSizeAvailable >= amount;
    }

    /// <summary>
    /// Handles a change in one input slot using lastItemsInHolder: a slot that held an item and is
    /// now empty or still filled gets a full recount, an empty slot that gains an item adds only
    /// that stack to the shown numbers, and empty to empty does nothing.
    /// </summary>
    public void slotUpdated(ItemHolder holder)
    {
        // The holder must be in itemHoldersToPrinter for its index to be valid.
        int index = printerPanelInventoryDropDown.itemHoldersToPrinter.IndexOf(holder);

        if (!holder.HasItem)
        {
            if (lastItemsInHolder[index] != -1)
            {
                calculateOw();
                lastItemsInHolder[index] = -1;
            }
        }
        else
        {
            if (lastItemsInHolder[index] == -1)
            {
                int[] resOwn = new int[5];
                calculateOwnInOne(holder, ref resOwn);

                for (int i = 0; i < resourcesOwn.Length; i++)
                {
                    // The incremental path parses the label text, so the labels must hold plain
                    // integers as calculateOw writes them. Example: an Iron label showing 40 plus
                    // a new 50-unit Iron stack becomes 90.
                    resourcesOwn[i].text = (int.Parse(resourcesOwn[i].text) + resOwn[i]).ToString();
                }

                lastItemsInHolder[index] = holder.CurrentItem.Id;


                if (recipeInspector.isOpened())
                {
                    setReqToZero();
                    recipeInspector.refresh();
                }
            }
            else
            {
                calculateOw();
                lastItemsInHolder[index] = holder.CurrentItem.Id;
            }
        }
    }

    /// <summary>
    /// resourcesReq is indexed alongside the five-entry tempResourcesReq, so it needs no more than
    /// five labels.
    /// </summary>
    public void setReqToZero()
    {
        for (int i = 0; i < resourcesReq.Length; i++)
        {
            resourcesReq[i].text = "0";
            tempResourcesReq[i] = 0;
        }

        tempReqSmallItem.Clear();

        for (int i = 0; i < resourcesOwn.Length; i++)
        {
            resourcesOwn[i].color = Color.white;
        }
    }

    /// <summary>
    /// Editor context-menu helper that tries to add 50 of each of the five resources to the
    /// to-printer container.
    /// </summary>
    [ContextMenu("addRes")]
    public void addresTest()
    {
        ItemDatabase database = InventoryController.Instance.Database;
        SavableItem newStack = null;
        ItemData holder;

        if (database && database.FindItemByName("Iron", out holder))
        {
            newStack = new SavableItem(holder, 50, null);
        }
        printerPanelInventoryDropDown.ContainerToPrinter.TryAddItem(newStack);

        if (database && database.FindItemByName("Uranium", out holder))
        {
            newStack = new SavableItem(holder, 50, null);
        }
        printerPanelInventoryDropDown.ContainerToPrinter.TryAddItem(newStack);

        if (database && database.FindItemByName("Aluminium", out holder))
        {
            newStack = new SavableItem(holder, 50, null);
        }
        printerPanelInventoryDropDown.ContainerToPrinter.TryAddItem(newStack);

        if (database && database.FindItemByName("Calcium", out holder))
        {
            newStack = new SavableItem(holder, 50, null);
        }
        printerPanelInventoryDropDown.ContainerToPrinter.TryAddItem(newStack);

        if (database && database.FindItemByName("Silicon", out holder))
        {
            newStack = new SavableItem(holder, 50, null);
        }
        printerPanelInventoryDropDown.ContainerToPrinter.TryAddItem(newStack);
    }

    /// <summary>
    /// The coroutine runs on DataManager.Instance, so it is not tied to this panel's object and is
    /// stopped through CanclePrinting.
    /// </summary>
    public void startQueueCor(QueueElementCustomDevice elem, UltimateSurvival.GUISystem.CraftData craftData, UltimateSurvival.GUISystem.ItemContainer inventory)
    {
        printingCoroutine = DataManager.Instance.StartCoroutine(elem.C_Update(craftData, inventory));
    }

    public void CanclePrinting()
    {
        if (printingCoroutine != null)
        {
            // Stopping the print also clears the inventory-full state for listeners.
            DataManager.Instance.StopCoroutine(printingCoroutine);
            PrinterInventoryFull(false);
        }
    }

    public virtual void save()
    {
        try
        {
            // Always writes the V23 layout; failures are logged, not thrown.
            ES2.Save(new Printer3DES2_V23(this), "BuildingSpecificData?tag=PrinterPanel" + ID);
        }
        catch (Exception ex)
        {
            Debug.LogError($"Exception caught: {ex.Message}");
            Debug.LogError($"Stack Trace: {ex.StackTrace}");
        }

    }

    /// <summary>
    /// Chooses a reader by save version: no version or 23 and above use LoadV23, below 21 uses
    /// LoadV20, and 21 or 22 uses LoadV21. Example: version 22 fails the first check and passes the
    /// second, so LoadV21 runs.
    /// </summary>
    public void load()
    {
        var version = DataManager.Instance.SaveFileManager.SaveVersion;
        try
        {
            if (version == null)
            {
                LoadV23();
                return;
            }
            if (version < 21)
            {
                LoadV20();
                return;
            }
            if (version < 23)
            {
                LoadV21();
                return;
            }

            LoadV23();
        }
        catch
        {
            // Any exception from the loaders ends here with a log line, so a failed load leaves
            // the queue partly restored or empty.
            Debug.LogError("Printer3D load error");
        }

    }
    protected virtual void LoadV20()
    {
        // Oldest format: keyed by the building piece ID read directly, not through the ID
        // property.
        if (!ES2.Exists("BuildingSpecificData?tag=PrinterPanel" + vitals.BuildingPiece.ID.ToString()))
            return;
        Printer3DES2 fromES2 = ES2.Load<Printer3DES2>("BuildingSpecificData?tag=PrinterPanel" + vitals.BuildingPiece.ID.ToString());
        LoadPrintingQueue(fromES2);

    }
    protected virtual void LoadV21()
    {
        if (!ES2.Exists("BuildingSpecificData?tag=PrinterPanel" + ID))
            return;
        Printer3DES2 fromES2 = ES2.Load<Printer3DES2>("BuildingSpecificData?tag=PrinterPanel" + ID);
        LoadPrintingQueue(fromES2);
    }
    protected virtual void LoadV23()
    {
        if (!ES2.Exists("BuildingSpecificData?tag=PrinterPanel" + ID))
            return;
        Printer3DES2_V23 fromES2 = ES2.Load<Printer3DES2_V23>("BuildingSpecificData?tag=PrinterPanel" + ID);
        LoadPrintingQueueV23(fromES2);
    }

    /// <summary>
    /// A queueProgress below 0 marks an empty save. Index 0 becomes the active print with its saved
    /// progress bar fill, then the waiting entries are added from the last index down to 1.
    /// </summary>
    protected void LoadPrintingQueue(Printer3DES2 fromES2)
    {
        if (fromES2.queueProgress >= 0)
        {

            var queue = craftingList.caftingQueue;
            var itemDataBase = InventoryController.Instance.Database;
            ItemData itemData;
            UltimateSurvival.GUISystem.CraftData craft = new UltimateSurvival.GUISystem.CraftData();
            itemDataBase.FindItemById(fromES2.queueIds[0], out itemData);
            craft.Result = itemData;
            craft.Amount = fromES2.queueAmounts[0];
            queue.Try_CraftItem(craft, false, null);
            queue.m_ActiveElement.m_ProgressBar.fillAmount = fromES2.queueProgress;


            for (int i = fromES2.queueIds.Length - 1; i >= 1; i--)
            {
                craft = new UltimateSurvival.GUISystem.CraftData();
                itemDataBase.FindItemById(fromES2.queueIds[i], out itemData);
                craft.Result = itemData;
                craft.Amount = fromES2.queueAmounts[i];
                queue.Try_CraftItem(craft, false, null);
            }
        }
    }

    /// <summary>
    /// Uses the same restore order as LoadPrintingQueue, but each call also passes the saved small
    /// items, resource list and flag, so queueElementsData must have an entry for every index of
    /// queueIds.
    /// </summary>
    protected void LoadPrintingQueueV23(Printer3DES2_V23 fromES2)
    {
        if (fromES2.queueProgress >= 0)
        {

            var queue = craftingList.caftingQueue;
            var itemDataBase = InventoryController.Instance.Database;
            UltimateSurvival.GUISystem.CraftData craft = new UltimateSurvival.GUISystem.CraftData();
            ItemData itemData;
            itemDataBase.FindItemById(fromES2.queueIds[0], out itemData);
            craft.Result = itemData;
            craft.Amount = fromES2.queueAmounts[0];
            var reqSmallItems = new List<ReqSmallItem>();
            // Saved ReqSmallItemES2 values are turned back into the panel's ReqSmallItem type that
            // Try_CraftItem expects.
            foreach (var item in fromES2.queueElementsData[0].reqSmallItems)
            {
                var newReqSmallItem = new ReqSmallItem();
                newReqSmallItem.id = item.id;
                newReqSmallItem.amount = item.amount;
                reqSmallItems.Add(newReqSmallItem);
            }
            List<int> reqResources = new List<int>(fromES2.queueElementsData[0].resourcesReq);

            bool matUsed = fromES2.queueElementsData[0].matuseUsed;

            queue.Try_CraftItem(craft, true, reqSmallItems, reqResources, matUsed);
            queue.m_ActiveElement.m_ProgressBar.fillAmount = fromES2.queueProgress;


            for (int i = fromES2.queueIds.Length - 1; i >= 1; i--)
            {
                craft = new UltimateSurvival.GUISystem.CraftData();
                itemDataBase.FindItemById(fromES2.queueIds[i], out itemData);
                craft.Result = itemData;
                craft.Amount = fromES2.queueAmounts[i];
                reqSmallItems = new List<ReqSmallItem>();
                foreach (var item in fromES2.queueElementsData[i].reqSmallItems)
                {
                    var newReqSmallItem = new ReqSmallItem();
                    newReqSmallItem.id = item.id;
                    newReqSmallItem.amount = item.amount;
                    reqSmallItems.Add(newReqSmallItem);
                }
                reqResources = new List<int>(fromES2.queueElementsData[i].resourcesReq);
                matUsed = fromES2.queueElementsData[i].matuseUsed;
                queue.Try_CraftItem(craft, true, reqSmallItems, reqResources, matUsed);
            }
        }
    }

    public void PrinterInventoryFull(bool value)
    {
        printerInventoryFull?.Invoke(value);
    }

    /// <summary>
    /// Undoes the subscriptions from Awake and OnEndStart, including each container's load handler.
    /// </summary>
    protected virtual void OnDestroy()
    {
        DataManager.OnLoadFinish -= load;
        DataManager.OnSaveData -= save;

        foreach (var container in containerData)
        {
            DataManager.OnLoadDataAfterBuildings -= container.load;
        }
    }



    #endregion
}
