/*
 * Turns food items placed in four processing slots into ProcessedFood packages that appear on
 * three shelf slots. After the building finishes, onBuildComplete binds the player inventory and
 * the four processing holders to UI containers. It also hooks each holder's update to
 * slotUpdatedProcessing, which reruns calculateReciveProcessing to work out the batch size and
 * hunger bonus range. startProcessing turns that batch into left, center or right created items
 * and takes it out of the slots. Shelf contents are saved per building ID through ES2 on the save
 * event and restored by OnLoad, while Activate toggles panel input.
 */
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival;
using UltimateSurvivalMod;
using Evlemex.OccupyMars.UI;
using Evlemex.OccupyMars.UI.ChangePanel;
using TMPro;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using UnityEngine.EventSystems;

public class FoodProcessingUnit : ChangePanel, IPoweredDevice
{
    /// <summary>
    /// Player inventory holders, fetched from InventoryController after the build completes and
    /// shown in ContainerPlayer.
    /// </summary>
    public List<ItemHolder> m_inventoryPlayer;

    public UltimateSurvival.GUISystem.ItemContainer ContainerPlayer;
    public UltimateSurvival.GUISystem.ItemContainer ContainerProcessing;

    public delegate void FoodProcessingAction(int value);

    /// <summary>
    /// Four processing holders bound to ContainerProcessing; holder i pairs with
    /// lastItemsInHolderProcessing[i].
    /// </summary>
    List<ItemHolder> m_ItemHoldersProcessing = new List<ItemHolder>();
    /// <summary>
    /// Last item Id seen in each processing holder, with -1 meaning empty; filled with four -1
    /// entries in onBuildComplete.
    /// </summary>
    List<int> lastItemsInHolderProcessing = new List<int>();

    /// <summary>
    /// Distinct item data Ids among the filled slots, rebuilt on every calculation; its count
    /// drives the variety multiplier.
    /// </summary>
    List<int> typesToCalculate = new List<int>();

    public Drawer drawer;

    public TextMeshProUGUI countTextProcessing;
    public TextMeshProUGUI healthBonusText;

    /// <summary>
    /// Batch size: the smallest stack among filled slots, or 0 when nothing can be processed.
    /// </summary>
    int proccesMaxItems;

    float hungerChangeMin;
    float hungerChangeMax;
    
    /// <summary>
    /// A shelf slot counts as occupied while its game object is active, which shelfIsEmpty relies
    /// on.
    /// </summary>
    public FoodProcessingUnitCreatedItem leftCreatedItem;
    public FoodProcessingUnitCreatedItem centerCreatedItem;
    public FoodProcessingUnitCreatedItem rightCreatedItem;

    /// <summary>
    /// When set through foodPackegoPickupQuestActive, every item startProcessing creates is flagged
    /// as a quest item.
    /// </summary>
    bool foodPackagePickupQuestActive = false;
    //quest switch
    public bool foodPackegoPickupQuestActive { get { return foodPackagePickupQuestActive; } set { foodPackagePickupQuestActive = value; } }

    [SerializeField] private DevicePowerUsageController powerUsageController = null;

    private PieceParameters parentPiece;
    [SerializeField] private BuildStepByStep buildStepByStep;

    private bool isActivated = true;

    public event System.Action OnDeviceActivated;
    public event System.Action OnDeviceDeactivated;

    /// <summary>
    /// Invoked by startProcessing with the number of full 400-unit packages, which is 0 for a batch
    /// under 400.
    /// </summary>
    public FoodProcessingAction OnFoodCreate;
    [SerializeField]
    UltimateSurvival.PieceVitals vitals;

    public DevicePowerUsageController PowerUsageController {
        get {
            return powerUsageController;
        }
    }

    public bool IsActivated {
        get {
            return isActivated;
        }
    }

    //save part
    void onSave() 
    {
        // The ES2 key joins a fixed prefix with the building piece ID, so each unit saves under
        // its own key and OnLoad must build the identical key; failures are logged and not
        // rethrown.
        try {
            FoodProcessingUnitES2 es2Unit = new FoodProcessingUnitES2(this);
            ES2.Save(es2Unit, "BuildingSpecificData?tag=FoodProc" + vitals.BuildingPiece.ID.ToString());
        } catch(System.Exception e) {
            Debug.LogError("Exception caught: " + e.Message);
            Debug.LogError("Stack Trace: " + e.StackTrace);
        }
    }

    void OnLoad()
    {
        try {
            if (ES2.Exists("BuildingSpecificData?tag=FoodProc" + vitals.BuildingPiece.ID.ToString()))
            {
                FoodProcessingUnitES2 unitLoad = ES2.Load<FoodProcessingUnitES2>("BuildingSpecificData?tag=FoodProc" + vitals.BuildingPiece.ID.ToString());
                
                // Saved arrays are indexed 0 left, 1 center, 2 right; each active entry rebuilds
                // its item by name and restores its stack and hunger bonus.
                if(unitLoad.activedMagazines[0])
                {
                    ItemData itemData = new ItemData();
                    InventoryController.Instance.Database.FindItemByName(unitLoad.itemNames[0], out itemData);
                    SavableItem savItem = new SavableItem(itemData, unitLoad.stack[0]);
                    leftCreatedItem.ItemToAdd = savItem;
                    leftCreatedItem.gameObject.SetActive(true);

                    leftCreatedItem.SetBonus(unitLoad.hungerMin[0], unitLoad.hungerMax[0]);
                    leftCreatedItem.ItemToAdd.CurrentInStack = unitLoad.stack[0];
                }

                if(unitLoad.activedMagazines[1])
                {
                    ItemData itemData = new ItemData();
                    InventoryController.Instance.Database.FindItemByName(unitLoad.itemNames[1], out itemData);
                    SavableItem savItem = new SavableItem(itemData, unitLoad.stack[1]);
                    centerCreatedItem.ItemToAdd = savItem;
                    centerCreatedItem.gameObject.SetActive(true);

                    centerCreatedItem.SetBonus(unitLoad.hungerMin[1], unitLoad.hungerMax[1]);
                    centerCreatedItem.ItemToAdd.CurrentInStack = unitLoad.stack[1];
                }

                if(unitLoad.activedMagazines[2])
                {
                    ItemData itemData = new ItemData();
                    InventoryController.Instance.Database.FindItemByName(unitLoad.itemNames[2], out itemData);
                    SavableItem savItem = new SavableItem(itemData, unitLoad.stack[2]);
                    rightCreatedItem.ItemToAdd = savItem;
                    rightCreatedItem.gameObject.SetActive(true);

                    rightCreatedItem.SetBonus(unitLoad.hungerMin[2], unitLoad.hungerMax[2]);
                    rightCreatedItem.ItemToAdd.CurrentInStack = unitLoad.stack[2];
                }
            }


        } catch(System.Exception e) {
            Debug.LogError("Exception caught: " + e.Message);
            Debug.LogError("Stack Trace: " + e.StackTrace);
        }
    }
    // end save part

    public override void Awake() {
        base.Awake();
        // OnLoad runs on DataManager's load event that follows building restoration; the save hook
        // is only added once the build completes.
        DataManager.OnLoadDataAfter2xBuildings += this.OnLoad;
        buildStepByStep.OnBuildComplete += this.onBuildComplete;
    }

    private void Activate() {
        InputEnabled = true;

        isActivated = true;

        if (OnDeviceActivated != null)
            OnDeviceActivated();
    }

    private void Deactivate() {
        InputEnabled = false;

        // Drops the UI selection only when this panel is the current master change panel.
        if (GameControllerSecond.Instance && GameControllerSecond.MasterChangePanel == this) {
            EventSystem.current.SetSelectedGameObject(null);
        }

        isActivated = false;

        if (OnDeviceDeactivated != null)
            OnDeviceDeactivated();
    }
    /// <summary>
    /// true enables input, sets isActivated and raises OnDeviceActivated; false does the reverse
    /// and raises OnDeviceDeactivated.
    /// </summary>
    public void Activate(bool activate) {
        if (activate)
            Activate();
        else
            Deactivate();
    }

    public void onBuildComplete() 
    {   
         if(parentPiece == null) {
            parentPiece = this.GetComponentInParent<PieceParameters>();
        }
        powerUsageController.Initialize(this, vitals);
        //inventory part
        m_inventoryPlayer = InventoryController.Instance.GetInventoryCollection();
        // Requests four holders, matching the four -1 tracking entries added below.
        m_ItemHoldersProcessing = InventoryController.Instance.GetListHolders(4);

        ContainerPlayer.Setup(m_inventoryPlayer);
        ContainerProcessing.Setup(m_ItemHoldersProcessing);

        // The tracking list must be filled before listeners are attached, because
        // slotUpdatedProcessing indexes it on the first update.
        for (int i = 0; i < 4; i++)
        {
            lastItemsInHolderProcessing.Add(-1);
        }

        foreach (ItemHolder holder in m_ItemHoldersProcessing)
        {
            holder.Updated.AddListener(slotUpdatedProcessing);
        }
        // Items are restored by a coroutine, so holder updates may arrive over several frames,
        // each reaching slotUpdatedProcessing.
        StartCoroutine(GetComponent<ContainerData>().SlowLoadItems());
        // Saving is hooked only here, so a unit whose build never completes writes no ES2 data.
        DataManager.OnSaveData += this.onSave;
    }

    /// <summary>
    /// Recomputes the batch whenever a holder changes, except when it was empty and still is, then
    /// records the new item Id or -1. The holder must be in m_ItemHoldersProcessing, since its
    /// index selects the tracking entry.
    /// </summary>
    public void slotUpdatedProcessing(ItemHolder holder)
    {
        int currentHolder = m_ItemHoldersProcessing.IndexOf(holder);
        if (!holder.HasItem)
        {
            if (lastItemsInHolderProcessing[currentHolder] != -1)
            {
                calculateReciveProcessing();
                lastItemsInHolderProcessing[currentHolder] = -1;
            }
            return;
        }
        else
        {
            if (lastItemsInHolderProcessing[currentHolder] == -1)
            {
                calculateReciveProcessing();
                lastItemsInHolderProcessing[currentHolder] = holder.CurrentItem.Id;
                return;
            }
            else
            {
                calculateReciveProcessing();
                lastItemsInHolderProcessing[currentHolder] = holder.CurrentItem.Id;
                return;
            }

        }

    }
    /// <summary>
    /// Sums each filled slot's Hunger Change min and max, counts distinct item types and takes the
    /// smallest stack as the batch, then refreshes the count and bonus texts.
    /// </summary>
    public void calculateReciveProcessing()
    {
        typesToCalculate.Clear();
        hungerChangeMin = 0;
        hungerChangeMax = 0;
        proccesMaxItems = 0;
        for (int i = 0; i < m_ItemHoldersProcessing.Count; i++)
        {
            if (m_ItemHoldersProcessing[i].HasItem)
            {
                // Все предметы, которые нужно наложить, должны иметь ненулевое текущее состояние.

                if (m_ItemHoldersProcessing[i].CurrentItem.GetPropertyValue("Durability").Float.Current == 0) {
                    hungerChangeMin = 0;
                    hungerChangeMax = 0;
                    proccesMaxItems = 0;
                    break;
                }

                float minHungerBonus = m_ItemHoldersProcessing[i].CurrentItem.GetPropertyValue("Hunger Change").RandomFloat.getMin();
                float maxHungerBonus = m_ItemHoldersProcessing[i].CurrentItem.GetPropertyValue("Hunger Change").RandomFloat.getMax();
                bool type = false;
                for (int j = 0; j < typesToCalculate.Count; j++)
                {
                    if (typesToCalculate[j] == m_ItemHoldersProcessing[i].CurrentItem.ItemData.Id)
                    {
                        type = true;
                        break;
                    }
                }
                if (!type)
                {
                    typesToCalculate.Add(m_ItemHoldersProcessing[i].CurrentItem.ItemData.Id);
                }
                hungerChangeMin += minHungerBonus;
                hungerChangeMax += maxHungerBonus;
                // The first filled slot sets the batch and later slots can only lower it: stacks
                // 300, 500 and 200 give 200.
                if (proccesMaxItems == 0)
                {
                    if (m_ItemHoldersProcessing[i].CurrentItem.CurrentInStack > proccesMaxItems)
                    {
                        proccesMaxItems = m_ItemHoldersProcessing[i].CurrentItem.CurrentInStack;
                    }
                }
                else
                {
                    if (m_ItemHoldersProcessing[i].CurrentItem.CurrentInStack < proccesMaxItems)
                    {
                        proccesMaxItems = m_ItemHoldersProcessing[i].CurrentItem.CurrentInStack;
                    }
                }

            }
        }
        if (typesToCalculate.Count > 1)
        {
            // Each extra distinct type adds 20 percent: two types give 1.2, three give 1.4, four
            // give 1.6.
            float modifier = 1f + ((typesToCalculate.Count - 1) / 5f);
            hungerChangeMin *= modifier;
            hungerChangeMax *= modifier;
        }
        // The count text shows the batch; the bonus text below shows each total times 6 with one
        // decimal, so totals 2.5 and 4 read 15.0-24.0.
        countTextProcessing.text = proccesMaxItems.ToString();
        // Значение в 6 было вычислено эмпирическим путем для максимально конкретного отображения значения.
        healthBonusText.text = (hungerChangeMin*6F).ToString("F1") + "-" + (hungerChangeMax*6F).ToString("F1");
        
    }

    public bool shelfIsEmpty()
    {
        // True only when none of the three shelf objects is active.
        return !leftCreatedItem.gameObject.activeSelf && !centerCreatedItem.gameObject.activeSelf && !rightCreatedItem.gameObject.activeSelf; 
    }

    /// <summary>
    /// Runs only with an empty shelf, a nonzero batch and the drawer closed. An exact multiple of
    /// 400 or a batch under 400 goes to the center shelf, and any other batch is split between left
    /// and right.
    /// </summary>
    public void startProcessing()
    {
        bool canDoIt = true;
        if (!shelfIsEmpty())
        {
            canDoIt = false;
        }
        if (proccesMaxItems == 0)
        {
            canDoIt = false;
        }
        if (drawer.Open) 
        {
            canDoIt = false;
        }
        if (canDoIt)
        {
            string foodProduct = "ProcessedFood";
            // Example: 850 gives 2 full packages and 50 left over, 800 gives 2 and 0, and 150
            // gives 0 and 150.
            int foodProductStacks = proccesMaxItems / 400;
            int lastItems = proccesMaxItems % 400;
            ItemData foodData = new ItemData();
            InventoryController.Instance.Database.FindItemByName(foodProduct, out foodData);
            if (lastItems == 0)
            {
                SavableItem centerItem = new SavableItem(foodData, foodProductStacks);
                centerCreatedItem.ItemToAdd = centerItem;
                if (foodPackagePickupQuestActive)
                {
                    centerCreatedItem.ItemToAdd.QuestItem = true;
                }
                centerCreatedItem.gameObject.SetActive(true);
                centerCreatedItem.SetBonus(hungerChangeMin, hungerChangeMax);
                // The stack is then set to the whole batch, so 800 shows as 800.
                centerCreatedItem.ItemToAdd.CurrentInStack = proccesMaxItems;
            }
            else if (foodProductStacks != 0)
            {
                // With a remainder and at least one full package, the left item gets the full
                // packages as its stack and the right item gets the remainder. For example, 450
                // gives 400 and 50, and 850 gives 800 and 50.
                SavableItem leftItem = new SavableItem(foodData, foodProductStacks);
                ItemData foodData1 = new ItemData();
                InventoryController.Instance.Database.FindItemByName(foodProduct, out foodData1);
                SavableItem rightItem = new SavableItem(foodData, 1);
                leftCreatedItem.ItemToAdd = leftItem;
                leftCreatedItem.gameObject.SetActive(true);

                leftCreatedItem.SetBonus(hungerChangeMin, hungerChangeMax);
                leftCreatedItem.ItemToAdd.CurrentInStack = foodProductStacks * 400;
                rightCreatedItem.ItemToAdd = rightItem;
                rightCreatedItem.gameObject.SetActive(true);

                rightCreatedItem.SetBonus(hungerChangeMin, hungerChangeMax);
                rightCreatedItem.ItemToAdd.CurrentInStack = lastItems;
                if (foodPackagePickupQuestActive)
                {
                    leftCreatedItem.ItemToAdd.QuestItem = true;
                    rightCreatedItem.ItemToAdd.QuestItem = true;
                }
            }
            else
            {
                // Batch below 400: a single center item whose stack is the whole batch, for
                // example 150.
                SavableItem centerItem = new SavableItem(foodData, 1);
                centerCreatedItem.ItemToAdd = centerItem;
                if (foodPackagePickupQuestActive)
                {
                    centerCreatedItem.ItemToAdd.QuestItem = true;
                }
                centerCreatedItem.gameObject.SetActive(true);

                centerCreatedItem.SetBonus(hungerChangeMin, hungerChangeMax);
                centerCreatedItem.ItemToAdd.CurrentInStack = proccesMaxItems;
            }
            if (OnFoodCreate != null)
                OnFoodCreate(foodProductStacks);
            // Each filled slot reports its GHSpecies and the batch to GameEvents, then loses the
            // batch from its stack or is cleared when its stack equals it; stacks 300 and 200 with
            // batch 200 leave 100 and an empty slot.
            int count = proccesMaxItems;
            for (int i = 0; i < lastItemsInHolderProcessing.Count; i++)
            {
                if (m_ItemHoldersProcessing[i].HasItem)
                {
                    GameEvents.Instance.CallOnProcessedFruit(m_ItemHoldersProcessing[i].CurrentItem.GetPropertyValue("GHSpecies").String, (ulong)count);
                    if (m_ItemHoldersProcessing[i].CurrentItem.CurrentInStack == count)
                    {
                        m_ItemHoldersProcessing[i].SetItem(null);
                    }
                    else
                    {
                        m_ItemHoldersProcessing[i].CurrentItem.CurrentInStack -= count;
                    }
                }
            }
            // Recomputes from the reduced slots so the batch and texts match what remains.
            calculateReciveProcessing();
        }
    }

    /// <summary>
    /// Only sets updateEventSubscribed; no listener is attached here.
    /// </summary>
    public virtual void subscribeEvent() {
        if (!updateEventSubscribed) {
            updateEventSubscribed = true;
        }
    }

    public virtual void unSubscribeEvent() {
        updateEventSubscribed = false;
    }

    protected bool updateEventSubscribed;

    /// <summary>
    /// Removes the load, save and build-complete hooks added in Awake and onBuildComplete, and
    /// clears the subscription flag.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();
        DataManager.OnSaveData -= this.onSave;
        DataManager.OnLoadDataAfter2xBuildings -= this.OnLoad;

        unSubscribeEvent();
        buildStepByStep.OnBuildComplete -=  this.onBuildComplete;
    }
}
