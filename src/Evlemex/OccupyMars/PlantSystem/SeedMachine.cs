/*
 * Runs a seed machine panel with two input slots and three output shelves (left, center, right).
 * It previews the result of combining or extracting the seeds placed in the slots, then turns that
 * preview into output items when started. Setup waits for the building to finish: onBuildComplete
 * binds the inventories, slot listeners, saving and the genetic-engineering lock.
 * calculateReciveCombine writes the preview into shared fields (nameText, combineMaxItems and the
 * two calculated bonuses), and startCombine reads those fields back. Shelf contents are saved
 * under a key built from the building's ID and restored when buildings load. Activate and
 * Deactivate come from the powered-device interface and switch input on or off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using Evlemex.OccupyMars.UI.ChangePanel;
using UltimateSurvival;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Sirenix.OdinInspector;
using UltimateSurvivalMod;
using UltimateSurvival.GUISystem;
using Evlemex.OccupyMars.Greenhouses;

namespace Evlemex.OccupyMars.PlantSystem
{
    public class SeedMachine : ChangePanel, IPoweredDevice
    {
        public DevicePowerUsageController PowerController;

        /// <summary>
        /// Exactly two holders, fetched in onBuildComplete. Index 0 is the first input slot and
        /// index 1 is the second; every method here indexes them directly.
        /// </summary>
        private List<ItemHolder> m_ItemHoldersCombine = new List<ItemHolder>();
        public List<ItemHolder> m_inventoryPlayer;
        public ItemContainer ContainerPlayer;
        public ItemContainer ContainerCombine;
        public Drawer drawer;
        public TextMeshProUGUI countTextCombine;
        public TextMeshProUGUI speedBonusText;
        public TextMeshProUGUI seedBonusText;
        /// <summary>
        /// "None" is the sentinel for "no valid recipe". startCombine does nothing while it holds
        /// this value.
        /// </summary>
        protected string nameText = "None";
        /// <summary>
        /// Stored as fractions (0.335 means 33.5%), unlike the whole-percent numbers shown in the
        /// bonus texts.
        /// </summary>
        float calculatedSeedBonus;
        float calculatedSpeedBonus;

        /// <summary>
        /// Number of items startCombine removes from each input slot. It is the smaller stack when
        /// combining, or the whole stack when extracting.
        /// </summary>
        int combineMaxItems;
        public BuildStepByStep buildStepByStep;
        public GameObject infoPanel;
        public GameObject productionPanel;
        public GameObject bonusIcon;

        [SerializeField]
        private Translate extractButtonTranslate;

        public UnityEvent whenShelfIsFull;
        public UnityEvent whenShelfIsFullConstantly;
        public UnityEvent whenShelfIsEmptyConstantly;

        public SeedMachineCreatedItem leftCreatedItem;
        public SeedMachineCreatedItem centerCreatedItem;
        public SeedMachineCreatedItem rightCreatedItem;


        /// <summary>
        /// Last item Id seen in each input slot, with -1 meaning empty. slotUpdatedCombine uses it
        /// to tell an item arriving from a stack change.
        /// </summary>
        private List<int> lastItemsInHolderCombine = new List<int>();

        private PieceParameters parentPiece;
        public float powerNeeded;
        private bool isActivated = false;

        [SerializeField]
        private GameObject errorPanel;
        [SerializeField]
        private TextMeshProUGUI energyErrorPanelText;
        [SerializeField]
        private PieceVitals vitals;
        /// <summary>
        /// Left empty. subscribeEvent still calls it once and registers it as a power change
        /// listener.
        /// </summary>
        public void energyChange()
        {
        }
        public event System.Action OnDeviceActivated;
        public event System.Action OnDeviceDeactivated;

        public override void Awake()
        {
            base.Awake();

            // Load is hooked here in Awake, not in onBuildComplete, so saved shelf contents can be
            // restored on load.
            DataManager.OnLoadDataAfter2xBuildings += OnLoad;
            buildStepByStep.OnBuildComplete += onBuildComplete;

        }

        /// <summary>
        /// Called through Activate(bool). It re-enables input and notifies any OnDeviceActivated
        /// listeners.
        /// </summary>
        private void Activate()
        {
            isActivated = true;
            InputEnabled = true;
            OnDeviceActivated?.Invoke();
        }
        private void Deactivate()
        {
            isActivated = false;
            InputEnabled = false;

            // Drops the UI selection only when this panel is the current master panel, so focus is
            // not left on controls whose input is now disabled.
            if (MonoSingleton<GameControllerSecond>.Instance && GameControllerSecond.MasterChangePanel == this)
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);

            OnDeviceDeactivated?.Invoke();
        }
        /// <summary>
        /// Has to run before any slot event, startCombine or subscribeEvent, because it fills the
        /// holder lists, lastItemsInHolderCombine and parentPiece that those use.
        /// </summary>
        public void onBuildComplete()
        {
            if (parentPiece == null)
            {
                parentPiece = this.GetComponentInParent<PieceParameters>();
            }
            PowerController.Initialize(this, vitals);
            m_inventoryPlayer = InventoryController.Instance.GetInventoryCollection();
            m_ItemHoldersCombine = InventoryController.Instance.GetListHolders(2);

            ContainerPlayer.Setup(m_inventoryPlayer);
            ContainerCombine.Setup(m_ItemHoldersCombine);

            // Two -1 entries, one per input holder, so slotUpdatedCombine can index the list by
            // holder position.
            for (int i = 0; i < 2; i++)
            {
                lastItemsInHolderCombine.Add(-1);
            }
            foreach (var item in m_ItemHoldersCombine)
            {
                item.Updated.AddListener(slotUpdatedCombine);
            }

            StartCoroutine(this.GetComponent<ContainerData>().SlowLoadItems());

            DataManager.OnSaveData += onSave;

            // Reports the initial shelf state once, so listeners can match visuals to any shelf
            // items already active.
            if (shelfIsEmpty())
            {
                if (whenShelfIsEmptyConstantly != null)
                {
                    whenShelfIsEmptyConstantly.Invoke();
                }
            }
            else
            {
                if (whenShelfIsFullConstantly != null)
                {
                    whenShelfIsFullConstantly.Invoke();
                }
            }

            // The second slot stays blocked until the genetic engineering feature is learned. If
            // it is not learned yet, the unlock is deferred to the feature's unlock event, and
            // OnDestroy removes that handler.
            secondModificationSlot = ContainerCombine.DragElements[1];
            BlockSocketSecond();
            geneticEngineeringFeature = MonoSingleton<GameControllerSecond>.Instance.PossibleFeatures.FindNecessaryFeature<GeneticEngineeringFeature>();
            if (geneticEngineeringFeature.WasLearned)
            {
                UnlockSocketSecond();
            }
            else
            {
                geneticEngineeringFeature.OnFeatureUnlocked += UnlockSocketSecond;
            }
        }
        private void BlockSocketSecond()
        {
            secondModificationSlot.interactable = false;
            secondModificationSlot.BlockSlot = true;
        }
        private void UnlockSocketSecond()
        {
            secondModificationSlot.interactable = true;
            secondModificationSlot.BlockSlot = false;
        }
        /// <summary>
        /// Any exception is only logged, so a failed save of this machine does not stop the save
        /// event for other buildings.
        /// </summary>
        private void onSave()
        {
            try
            {
                // The key includes the building piece ID, so each seed machine has its own entry.
                // OnLoad must build exactly the same string.
                ES2.Save(new SeedMachineES2(this), "BuildingSpecificData" + "?tag=SeedMachine" + this.vitals.BuildingPiece.ID.ToString());
            }
            catch (System.Exception ex)
            {
                Debug.LogError("Exception caught: " + ex.Message);
                Debug.LogError("Stack Trace: " + ex.StackTrace);
            }

        }
        /// <summary>
        /// Restores each of the three shelves whose activedMagazines flag is set, using the same
        /// array order: 0 left, 1 center, 2 right. The item is found by saved name, and its bonus,
        /// volume and stack count are reapplied.
        /// </summary>
        private void OnLoad()
        {
            try
            {
                if (ES2.Exists("BuildingSpecificData" + "?tag=SeedMachine" + this.vitals.BuildingPiece.ID.ToString()))
                {
                    SeedMachineES2 SMLoad = ES2.Load<SeedMachineES2>("BuildingSpecificData" + "?tag=SeedMachine" + this.vitals.BuildingPiece.ID.ToString());
                    if (SMLoad.activedMagazines[0])
                    {
                        ItemData currItemData;
                        InventoryController.Instance.Database.FindItemByName(SMLoad.itemNames[0], out currItemData);
                        SavableItem currItem = new SavableItem(currItemData, SMLoad.stack[0], null);

                        this.leftCreatedItem.ItemToAdd = currItem;
                        this.leftCreatedItem.gameObject.SetActive(true);

                        this.leftCreatedItem.SetBonus(SMLoad.speedBonus[0], SMLoad.seedsBonus[0], SMLoad.volume[0]);

                        this.leftCreatedItem.ItemToAdd.CurrentInStack = SMLoad.stack[0];
                    }
                    if (SMLoad.activedMagazines[1])
                    {
                        ItemData currItemData;
                        InventoryController.Instance.Database.FindItemByName(SMLoad.itemNames[1], out currItemData);
                        SavableItem currItem = new SavableItem(currItemData, SMLoad.stack[1], null);

                        this.centerCreatedItem.ItemToAdd = currItem;
                        this.centerCreatedItem.gameObject.SetActive(true);

                        this.centerCreatedItem.SetBonus(SMLoad.speedBonus[1], SMLoad.seedsBonus[1], SMLoad.volume[1]);

                        this.centerCreatedItem.ItemToAdd.CurrentInStack = SMLoad.stack[1];
                    }
                    if (SMLoad.activedMagazines[2])
                    {
                        ItemData currItemData;
                        InventoryController.Instance.Database.FindItemByName(SMLoad.itemNames[2], out currItemData);
                        SavableItem currItem = new SavableItem(currItemData, SMLoad.stack[2], null);

                        this.rightCreatedItem.ItemToAdd = currItem;
                        this.rightCreatedItem.gameObject.SetActive(true);

                        this.rightCreatedItem.SetBonus(SMLoad.speedBonus[2], SMLoad.seedsBonus[2], SMLoad.volume[2]);

                        this.rightCreatedItem.ItemToAdd.CurrentInStack = SMLoad.stack[2];
                    }
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError("Exception caught: " + ex.Message);
                Debug.LogError("Stack Trace: " + ex.StackTrace);
            }
        }


        public override void Enable(bool asMaster)
        {
            base.Enable(asMaster);
            TriggerTutorialHandleGH();
        }

        /// <summary>
        /// The shelf counts as empty only when all three output items are inactive.
        /// </summary>
        bool shelfIsEmpty()
        {
            return !leftCreatedItem.gameObject.activeSelf && !centerCreatedItem.gameObject.activeSelf && !rightCreatedItem.gameObject.activeSelf;
        }

        /// <summary>
        /// Output is refused while any shelf item is still waiting or the drawer is open. In that
        /// case only whenShelfIsFull fires and the inputs are left alone.
        /// </summary>
        public void startCombine()
        {
            if (!shelfIsEmpty() || drawer.Open)
            {
                if (whenShelfIsFull != null)
                {
                    whenShelfIsFull.Invoke();
                }

                return;
            }


            if (nameText != "None")
            {
                string seedName = nameText;
                float calculatedSpeedBonus = this.calculatedSpeedBonus;
                float calculatedSeedBonus = this.calculatedSeedBonus;

                // Reads the count back from the preview text written by calculateReciveCombine.
                // That text must hold a plain integer or int.Parse throws.
                int seedCount = int.Parse(countTextCombine.text);
                // Splits the seeds into items of 100. For example, 250 gives 2 full items plus 50
                // left over.
                int maxSeedsCreationCount = seedCount / 100;
                int remainingSeedsAfterMaxCreation = seedCount % 100;

                ItemData newSeedData;
                InventoryController.Instance.Database.FindItemByName(seedName, out newSeedData);

                SavableItem newSeed = new SavableItem(newSeedData, 1, null);
                MonoSingleton<GameEvents>.Instance.CallOnSeedsMutated(newSeed.GetPropertyValue("GHSpecies").String, calculatedSeedBonus, seedCount);
                // An exact multiple of 100, such as 300, puts 3 items of volume 100 on the center
                // shelf.
                if (remainingSeedsAfterMaxCreation == 0)
                {
                    SavableItem newSeedCreationItem = new SavableItem(newSeedData, maxSeedsCreationCount, null);
                    this.centerCreatedItem.ItemToAdd = newSeedCreationItem;
                    this.centerCreatedItem.gameObject.SetActive(true);
                    this.centerCreatedItem.SetBonus(calculatedSpeedBonus, calculatedSeedBonus, 100f);
                    this.centerCreatedItem.ItemToAdd.CurrentInStack = maxSeedsCreationCount;
                }
                else if (maxSeedsCreationCount == 0)
                {
                    SavableItem newSeedCreationItem = new SavableItem(newSeedData, 1, null);
                    this.centerCreatedItem.ItemToAdd = newSeedCreationItem;
                    this.centerCreatedItem.gameObject.SetActive(true);
                    this.centerCreatedItem.SetBonus(calculatedSpeedBonus, calculatedSeedBonus, remainingSeedsAfterMaxCreation);
                    this.centerCreatedItem.ItemToAdd.CurrentInStack = 1;
                }
                else
                {
                    SavableItem newSeedCreationItem = new SavableItem(newSeedData, maxSeedsCreationCount, null);

                    this.leftCreatedItem.ItemToAdd = newSeedCreationItem;
                    ItemData currItemDatameowmeow;
                    InventoryController.Instance.Database.FindItemByName(seedName, out currItemDatameowmeow);
                    SavableItem currItemmeowmeow = new SavableItem(newSeedData, 1, null);


                    this.leftCreatedItem.gameObject.SetActive(true);
                    this.leftCreatedItem.SetBonus(calculatedSpeedBonus, calculatedSeedBonus, 100f);
                    this.leftCreatedItem.ItemToAdd.CurrentInStack = maxSeedsCreationCount;

                    this.rightCreatedItem.ItemToAdd = currItemmeowmeow;
                    this.rightCreatedItem.gameObject.SetActive(true);
                    this.rightCreatedItem.SetBonus(calculatedSpeedBonus, calculatedSeedBonus, remainingSeedsAfterMaxCreation);
                    this.rightCreatedItem.ItemToAdd.CurrentInStack = 1;
                }

                // Takes combineMaxItems from each occupied slot, emptying a slot when its stack
                // equals that amount. When extracting from one slot, combineMaxItems is that whole
                // stack, so the slot is cleared.
                int addT = combineMaxItems;
                if (m_ItemHoldersCombine[0].HasItem)
                {
                    if (m_ItemHoldersCombine[0].CurrentItem.CurrentInStack == addT)
                    {
                        m_ItemHoldersCombine[0].SetItem(null);
                    }
                    else
                    {
                        m_ItemHoldersCombine[0].CurrentItem.CurrentInStack-= addT;
                    }
                }

                if (m_ItemHoldersCombine[1].HasItem )
                {
                    if (m_ItemHoldersCombine[1].CurrentItem.CurrentInStack == addT)
                    {
                        m_ItemHoldersCombine[1].SetItem(null);
                    }
                    else
                    {
                        m_ItemHoldersCombine[1].CurrentItem.CurrentInStack -= addT;
                    }
                }
                // Recomputes the preview from what is left in the slots after consumption.
                calculateReciveCombine();
                if (whenShelfIsFullConstantly != null)
                {
                    whenShelfIsFullConstantly.Invoke();
                }
            }
        }

        /// <summary>
        /// Builds the preview shown to the player and the fields startCombine uses. If any occupied
        /// slot has durability 0, or the two items differ, it resets to "None" and zeros. Two equal
        /// items are combined; a single item goes to calculateCombineSub.
        /// </summary>
        public void calculateReciveCombine()
        {
            if ((m_ItemHoldersCombine[0].HasItem && m_ItemHoldersCombine[0].CurrentItem.GetPropertyValue("Durability").Float.Current == 0)
                || ((m_ItemHoldersCombine[1].HasItem && m_ItemHoldersCombine[1].CurrentItem.GetPropertyValue("Durability").Float.Current == 0)))
            {
                nameText = "None";
                this.countTextCombine.text = "0";
                this.speedBonusText.text = "0";
                this.seedBonusText.text = "0";
                return;
            }

            if (m_ItemHoldersCombine[0].HasItem)
            {
                if (m_ItemHoldersCombine[1].HasItem)
                {
                    if (m_ItemHoldersCombine[0].CurrentItem.Id == m_ItemHoldersCombine[1].CurrentItem.Id)
                    {
                        float first = m_ItemHoldersCombine[0].CurrentItem.GetPropertyValue("GHSeedsBonus").Float.Current;
                        float second = m_ItemHoldersCombine[1].CurrentItem.GetPropertyValue("GHSeedsBonus").Float.Current;

                        nameText = m_ItemHoldersCombine[1].CurrentItem.GetPropertyValue("GHSeedName").String;

                        // Only as many pairs as the smaller stack can be combined. With stacks of
                        // 3 and 5, 3 are used from each.
                        combineMaxItems = m_ItemHoldersCombine[0].CurrentItem.CurrentInStack < m_ItemHoldersCombine[1].CurrentItem.CurrentInStack ?
                            m_ItemHoldersCombine[0].CurrentItem.CurrentInStack : m_ItemHoldersCombine[1].CurrentItem.CurrentInStack;

                        // Each side's yield is seed count times pairs, plus its own seeds bonus
                        // rounded. For example, 10 per item times 3 with bonus 0.2 gives 30 + 6 =
                        // 36. The preview shows the smaller of the two yields.
                        int seedCountFirst = m_ItemHoldersCombine[0].CurrentItem.GetPropertyValue("GHSeedCount").Int.Current * combineMaxItems;
                        seedCountFirst = seedCountFirst + Mathf.RoundToInt(seedCountFirst * first);
                        int seedCountSecond = m_ItemHoldersCombine[1].CurrentItem.GetPropertyValue("GHSeedCount").Int.Current * combineMaxItems;
                        seedCountSecond = seedCountSecond + Mathf.RoundToInt(seedCountSecond * second);
                        
                        this.countTextCombine.text = (seedCountFirst < seedCountSecond ? seedCountFirst : seedCountSecond).ToString();

                        // Speed bonuses are averaged as percentages. Below 97, 3% of the gap to
                        // 100 is added and then scaled up by the greenhouse feature bonus. For
                        // example, 0.5 and 0.7 average 60, the gap adds 1.2, and a feature bonus
                        // of 0.5 makes it 1.8. The result is 61.8, shown as "61" and stored as
                        // 0.618.
                        float speedBonus = (
                            m_ItemHoldersCombine[0].CurrentItem.GetPropertyValue("GHSpeedBonus").Float.Current * 100 +
                            m_ItemHoldersCombine[1].CurrentItem.GetPropertyValue("GHSpeedBonus").Float.Current * 100
                            ) / 2f;
                        float additionalSpeed = speedBonus >= 97 ? 0 : 0.03f * (100 - speedBonus);
                        additionalSpeed += additionalSpeed * MonoSingleton<GameControllerSecond>.Instance.featureGreenhouse.seedMachineBonus;
                        speedBonus += additionalSpeed;
                        this.speedBonusText.text = ((int)speedBonus).ToString();
                        calculatedSpeedBonus = speedBonus/ 100;

                        // Works the same way for the seeds bonus, but with a 95 threshold and 5%
                        // of the gap. For example, 0.2 and 0.4 average 30, the gap adds 3.5, and
                        // with no feature bonus the result is 33.5, shown as "33" and stored as
                        // 0.335.
                        float seedBonus = (
                            first * 100 +
                            second * 100
                            ) / 2f;
                        float additionalSeeds = seedBonus >= 95 ? 0 : 0.05f * (100 - seedBonus);
                        additionalSeeds += additionalSeeds * MonoSingleton<GameControllerSecond>.Instance.featureGreenhouse.seedMachineBonus;
                        seedBonus += additionalSeeds;
                        this.seedBonusText.text = ((int)seedBonus).ToString();
                        calculatedSeedBonus = seedBonus/ 100;
                    }
                    else
                    {
                        nameText = "None";
                        this.countTextCombine.text = "0";
                        this.speedBonusText.text = "0";
                        this.seedBonusText.text = "0";
                    }
                }
                else
                {
                    calculateCombineSub(0);
                }
            }
            else if (m_ItemHoldersCombine[1].HasItem)
            {
                calculateCombineSub(1);
            }
            else
            {
                nameText = "None";
                this.countTextCombine.text = "0";
                this.speedBonusText.text = "0";
                this.seedBonusText.text = "0";
            }
        }

        /// <summary>
        /// Extraction from one slot uses the whole stack and copies the item's own bonuses
        /// unchanged. Unlike a combine, it adds no gap-based extra.
        /// </summary>
        private void calculateCombineSub(int index)
        {
            float first = m_ItemHoldersCombine[index].CurrentItem.GetPropertyValue("GHSeedsBonus").Float.Current;
            int seedCountFirst = m_ItemHoldersCombine[index].CurrentItem.GetPropertyValue("GHSeedCount").Int.Current * m_ItemHoldersCombine[index].CurrentItem.CurrentInStack;
            seedCountFirst = seedCountFirst + Mathf.RoundToInt(seedCountFirst * first);
            combineMaxItems = m_ItemHoldersCombine[index].CurrentItem.CurrentInStack;

            nameText = m_ItemHoldersCombine[index].CurrentItem.GetPropertyValue("GHSeedName").String;
            this.countTextCombine.text = seedCountFirst.ToString();
            this.speedBonusText.text = ((int)(m_ItemHoldersCombine[index].CurrentItem.GetPropertyValue("GHSpeedBonus").Float.Current * 100)).ToString();
            this.seedBonusText.text = ((int)(first * 100)).ToString();

            calculatedSeedBonus = (first);
            calculatedSpeedBonus = (m_ItemHoldersCombine[index].CurrentItem.GetPropertyValue("GHSpeedBonus").Float.Current);
        }


        /// <summary>
        /// Recalculates only when a slot actually changes: emptied after holding something, filled
        /// from empty, or its item changed. It also switches the info and production panels and the
        /// button label between Extract (one item) and Combine (two items).
        /// </summary>
        public void slotUpdatedCombine(ItemHolder holder)
        {
            int index = m_ItemHoldersCombine.IndexOf(holder);
            if (!holder.HasItem)
            {
                // An empty slot already recorded as -1 skips the recalculation, but the panel
                // state below is still refreshed.
                if (lastItemsInHolderCombine[index] != -1)
                {
                    calculateReciveCombine();
                    lastItemsInHolderCombine[index] = -1;
                }

                int countItems = 0;
                foreach (var item in m_ItemHoldersCombine)
                {
                    if (item.HasItem)
                    {
                        countItems++;
                    }
                }

                if (countItems == 0)
                {
                    infoPanel.gameObject.SetActive(true);
                    productionPanel.gameObject.SetActive(false);
                    bonusIcon.gameObject.SetActive(false);
                }
                else if(countItems == 1)
                {
                    infoPanel.gameObject.SetActive(false);
                    productionPanel.gameObject.SetActive(true);
                    bonusIcon.gameObject.SetActive(false);
                    extractButtonTranslate.translation = KeyTranslation.Extract;
                    extractButtonTranslate.Refresh();
                }
            }
            else
            {
                if (lastItemsInHolderCombine[index] == -1)
                {
                    calculateReciveCombine();
                    lastItemsInHolderCombine[index] = holder.CurrentItem.Id;

                    int countItems = 0;
                    foreach (var item in m_ItemHoldersCombine)
                    {
                        if (item.HasItem)
                        {
                            countItems++;
                        }
                    }

                    if (countItems == 2)
                    {
                        infoPanel.gameObject.SetActive(false);
                        productionPanel.gameObject.SetActive(true);
                        bonusIcon.gameObject.SetActive(true);
                        extractButtonTranslate.translation = KeyTranslation.Combine;
                        extractButtonTranslate.Refresh();
                    }
                    else if (countItems == 1)
                    {
                        infoPanel.gameObject.SetActive(false);
                        productionPanel.gameObject.SetActive(true);
                        bonusIcon.gameObject.SetActive(false);
                        extractButtonTranslate.translation = KeyTranslation.Extract;
                        extractButtonTranslate.Refresh();
                    }
                }
                else
                {
                    calculateReciveCombine();
                    lastItemsInHolderCombine[index] = holder.CurrentItem.Id;
                }
            }
        }



        /// <summary>
        /// Removes itself from OnBuildComplete so it runs once per subscription. It ends the
        /// tutorial quest only at step 31.
        /// </summary>
        public void TriggerTutorialBuildGH()
        {
            buildStepByStep.OnBuildComplete -= TriggerTutorialBuildGH;
            if (TutorialController.Instance.currID == 31)
            {
                TutorialController.Instance.QuestEnd();
            }
        }
        /// <summary>
        /// Called from Enable each time the panel opens. It ends the tutorial quest only at step
        /// 32.
        /// </summary>
        public void TriggerTutorialHandleGH()
        {
            if (TutorialController.Instance.currID == 32)
            {
                TutorialController.Instance.QuestEnd();
            }
        }


        #region energyConsumption
        /// <summary>
        /// The flag stops duplicate listener registration. parentPiece is assigned in
        /// onBuildComplete, so this only works after the build completes.
        /// </summary>
        public virtual void subscribeEvent()
        {
            if (!updateEventSubscribed)
            {
                updateEventSubscribed = true;
                energyChange();
                parentPiece.powerDevice.valueGainedPer10Min.AddChangeListener(energyChange);
            }

        }

        /// <summary>
        /// Resets the flag that subscribeEvent checks.
        /// </summary>
        public virtual void unSubscribeEvent()
        {

            updateEventSubscribed = false;


        }

        protected bool updateEventSubscribed = false;
        private UltimateSurvival.GUISystem.Slot secondModificationSlot;
        private GeneticEngineeringFeature geneticEngineeringFeature;

        #endregion
        /// <summary>
        /// Detaches every handler this component added to longer-lived objects: save and load
        /// events, the build event and the feature unlock.
        /// </summary>
        public override void OnDestroy()
        {

            
            base.OnDestroy();
            DataManager.OnSaveData -= onSave;
            DataManager.OnLoadDataAfter2xBuildings -= OnLoad;
            unSubscribeEvent();
            buildStepByStep.OnBuildComplete -= onBuildComplete;
            if (this.geneticEngineeringFeature != null)
            {
                geneticEngineeringFeature.OnFeatureUnlocked -= UnlockSocketSecond;
            }
        }


        public DevicePowerUsageController PowerUsageController { get { return this.PowerController; } }
        public bool IsActivated { get { return isActivated; } }

        /// <summary>
        /// Entry point for power control: true enables input, false disables it and clears a
        /// selection held by this panel.
        /// </summary>
        public void Activate(bool activate)
        {
            if (activate)
            {
                Activate();
            }
            else
            {
                Deactivate();
            }
        }
    }
}
