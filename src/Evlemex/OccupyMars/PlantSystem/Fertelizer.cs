/*
 * A grinder panel that turns items into nitrogen and soil for a building with plants. Items
 * dropped into eight holders are valued by their "GHWaste" and "GHWasteEarth" properties times
 * their stack size. The pending totals are shown and kept current by `slotUpdated`, and
 * `grindAllObjects` moves them into the building's pools, empties the holders and raises quest and
 * game events. Setup happens once the building step completes: save and load hooks, power usage,
 * then `Init`, which links the inventory holders. The panel also converts stored nitrogen into a
 * collectable WasteTank and persists whether one is waiting.
 */
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.UI.ChangePanel;
using System;
using System.Collections;
using System.Collections.Generic;
using TechTree.Features;
using TMPro;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.PlantSystem
{
    public class Fertelizer : ChangePanel, IPoweredDevice
    {
        /// <summary>
        /// Must be assigned through `AssignBuildingWithPlants` before grinding, starting or
        /// temperature subscription, because those methods dereference it.
        /// </summary>
        protected IBuildingWithPlants buildingWithPlants;
        public IBuildingWithPlants BuildingWithPlants { get => buildingWithPlants; }

        public void AssignBuildingWithPlants(IBuildingWithPlants buildingWithPlants)
        {
            this.buildingWithPlants = buildingWithPlants;
        }


        /// <summary>
        /// Replaced in `Init` by eight holders from the inventory controller. Index positions match
        /// `lastItemsInHolder`.
        /// </summary>
        List<ItemHolder> m_ItemHolders = new List<ItemHolder>();
        public List<ItemHolder> m_inventoryPlayer;

        public ItemContainer ContainerPlayer;
        public ItemContainer ContainerFertiziler;

        public TextMeshProUGUI actualNitrogen;
        public TextMeshProUGUI actualEarth;

        public TextMeshProUGUI reciveNitrogen;
        public TextMeshProUGUI reciveEarth;

        /// <summary>
        /// These pending totals are what the next grind adds. Earth is kept as a float and
        /// truncated only when applied or displayed.
        /// </summary>
        private float reciveNitrogenFloat = 0;
        private float reciveEarthFloat = 0;


        /// <summary>
        /// Stores the item Id last seen in each holder, with -1 meaning empty. `slotUpdated` uses
        /// it to tell inserts from replacements.
        /// </summary>
        private List<int> lastItemsInHolder = new List<int>();

        protected bool lookingAtPlayer = false;

        /// <summary>
        /// `OnSoilCreate` receives the whole number of soil units produced by a grind.
        /// </summary>
        public delegate void FertelizerAction(int value);

        public FertelizerAction OnSoilCreate;

        public event Action OnSiliconeProcess;

        public event Action OnWasteTankProcess;


        /// <summary>
        /// `Init` is run first when needed, since the holders and slot list exist only after it.
        /// </summary>
        public void grindAllObjects()
        {
            if (!initialized)
            {
                Init();
            }

            // Nitrogen is added as a float while soil gets the truncated integer. For example, 2.9
            // earth adds 2.
            buildingWithPlants.Nitrogen.Set(buildingWithPlants.Nitrogen.Get() + reciveNitrogenFloat);
            buildingWithPlants.Soil.Set(buildingWithPlants.Soil.Get() + (int)reciveEarthFloat);

            // The quest checks run before the holders are cleared, because both read the holders'
            // contents.
            if (botanicBingoIsActive)
            {
                BingoQuestBotanic();
            }

            if (processQuestIsActive)
            {
                ProcessFertelizerQuest();
            }

            // Both loops assume exactly eight holders, matching the count requested in `Init`.
            // Clearing the stored Ids first keeps the resulting slot updates from triggering a
            // full recalculation.
            for (int i = 0; i < 8; i++)
            {
                lastItemsInHolder[i] = -1;
            }

            for (int i = 0; i < 8; i++)
            {
                m_ItemHolders[i].SetItem(null);
            }

            if (OnSoilCreate != null)
                OnSoilCreate((int)reciveEarthFloat);

            // The amounts are truncated to whole numbers for the event.
            UltimateSurvival.MonoSingleton<GameEvents>.Instance.CallOnRecycleClicked(
                (ulong)reciveNitrogenFloat,
                (ulong)reciveEarthFloat);

            reciveNitrogenFloat = 0;
            reciveEarthFloat = 0;
            reciveNitrogen.text = "0";
            reciveEarth.text = "0";

            // Returns the UI to the idle view after the pending values are reset.
            idlePanel.gameObject.SetActive(true);
            productionPanel.gameObject.SetActive(false);
        }
        public BuildStepByStep BStepBStep;
        protected bool initialized = false;
        public override void Awake()
        {
            base.Awake();

            // Further setup waits for the build to finish.
            BStepBStep.OnBuildComplete += onBuildComplete;
        }

        public void onBuildComplete()
        {
            if (parentPiece == null)
            {
                parentPiece = GetComponentInParent<PieceParameters>();
            }
            // Save and load are hooked only once the building exists. `OnDestroy` removes these
            // hooks.
            DataManager.OnLoadDataAfter2xBuildings += OnLoad;
            DataManager.OnSaveData += OnSave;

            powerUsageController.Initialize(this, vitals);

            Init();
        }

        /// <summary>
        /// Runs once. It is shared by build completion and grinding.
        /// </summary>
        private void Init()
        {
            if (initialized)
                return;

            initialized = true;

            m_inventoryPlayer = MonoSingleton<InventoryController>.Instance.GetInventoryCollection();

            m_ItemHolders = MonoSingleton<InventoryController>.Instance.GetListHolders(8);

            ContainerPlayer.Setup(m_inventoryPlayer);
            ContainerFertiziler.Setup(m_ItemHolders);

            for (int i = 0; i < 8; i++)
            {
                // One -1 entry per holder, in the same order as `m_ItemHolders`.
                lastItemsInHolder.Add(-1);
            }

            foreach (ItemHolder itemHolder in m_ItemHolders)
            {
                itemHolder.Updated.AddListener(slotUpdated);
            }

            // Saved container items are loaded gradually by a coroutine on this object.
            StartCoroutine(GetComponent<ContainerData>().SlowLoadItems());
        }

        public event Action OnDeviceActivated;
        public event Action OnDeviceDeactivated;

        protected bool isActivated = false;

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

        private void Activate()
        {
            InputEnabled = true;
            isActivated = true;

            OnDeviceActivated?.Invoke();
        }

        private void Deactivate()
        {
            InputEnabled = false;

            // When this panel holds UI focus, the selection is cleared so input stops reaching it.
            if (MonoSingleton<GameControllerSecond>.Instance && GameControllerSecond.MasterChangePanel == this)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }

            isActivated = false;
            OnDeviceDeactivated?.Invoke();
        }

        private void calculateReciveInOne(ItemHolder item, ref float tmpNitrogen, ref float tmpEarth)
        {
            // Properties missing from an item contribute nothing. Each property value is
            // multiplied by the stack size, so 3 items with "GHWasteEarth" 0.5 add 1.5.
            if (item.HasItem)
            {
                if (item.CurrentItem.HasProperty("GHWaste"))
                {
                    tmpNitrogen += item.CurrentItem.CurrentInStack * item.CurrentItem.GetPropertyValue("GHWaste").Float.Current;
                }
                if (item.CurrentItem.HasProperty("GHWasteEarth"))
                {
                    tmpEarth += item.CurrentItem.CurrentInStack * item.CurrentItem.GetPropertyValue("GHWasteEarth").Float.Current;
                }
            }
        }

        /// <summary>
        /// Recomputes both totals from scratch over every holder. This is used whenever a stored
        /// item leaves or is replaced.
        /// </summary>
        public void calculateRecive()
        {
            float tmpNitrogen = 0;
            float tmpEarth = 0;

            foreach (ItemHolder itemHolder in m_ItemHolders)
            {
                calculateReciveInOne(itemHolder, ref tmpNitrogen, ref tmpEarth);
            }

            reciveEarthFloat = tmpEarth;
            reciveNitrogenFloat = tmpNitrogen;
            reciveNitrogen.text = reciveNitrogenFloat.ToString("F2");
            reciveEarth.text = ((int)reciveEarthFloat).ToString();

        }

        public void slotUpdated(ItemHolder holder)
        {
            // The holder's index keys into `lastItemsInHolder`.
            int index = m_ItemHolders.IndexOf(holder);

            if (!holder.HasItem)//item is out
            {
                // A full recalculation happens only if the slot previously held a tracked item.
                if (lastItemsInHolder[index] != -1)
                {
                    calculateRecive();
                    lastItemsInHolder[index] = -1;
                }

                // Once every holder is empty, the idle panel replaces the production panel.
                bool allAreEmpty = true;
                foreach (ItemHolder itemHolder in m_ItemHolders)
                {
                    if (itemHolder.HasItem)
                    {
                        allAreEmpty = false;
                        break;
                    }
                }

                if (allAreEmpty)
                {
                    idlePanel.gameObject.SetActive(true);
                    productionPanel.gameObject.SetActive(false);
                }
            }
            else
            {
                // Filling an empty slot adds just that holder's value incrementally. A different
                // item replacing one triggers a full recalculation, so the old item's share is
                // dropped.
                if (lastItemsInHolder[index] == -1)//item recive, last item not stored
                {
                    idlePanel.gameObject.SetActive(false);
                    productionPanel.gameObject.SetActive(true);

                    float tmpNitrogen = 0;
                    float tmpEarth = 0;

                    calculateReciveInOne(holder, ref tmpNitrogen, ref tmpEarth);

                    reciveNitrogenFloat += tmpNitrogen;
                    reciveEarthFloat += tmpEarth;
                    reciveNitrogen.text = reciveNitrogenFloat.ToString("F2");
                    reciveEarth.text = ((int)reciveEarthFloat).ToString();

                    lastItemsInHolder[index] = holder.CurrentItem.Id;
                }
                else
                {
                    calculateRecive();

                    lastItemsInHolder[index] = holder.CurrentItem.Id;
                }
            }


        }

        /// <summary>
        /// Accumulates silicon counts across grinds. The event fires once the running total reaches
        /// 3.
        /// </summary>
        private int numberOfSilicone;

        [HideInInspector]
        public bool botanicBingoIsActive;
        [HideInInspector]
        public bool processQuestIsActive;

        private void BingoQuestBotanic()
        {
            foreach (ItemHolder item in m_ItemHolders)
            {
                if (item.HasItem)
                {
                    if (item.CurrentItem.Name == "Silicon")
                    {
                        numberOfSilicone += item.CurrentItem.CurrentInStack;
                    }
                }
            }

            if (numberOfSilicone >= 3)
            {
                if (OnSiliconeProcess != null)
                    OnSiliconeProcess.Invoke();
            }
        }

        private void ProcessFertelizerQuest()
        {
            foreach (ItemHolder item in m_ItemHolders)
            {
                if (item.HasItem)
                {
                    // The event fires once for every holder that contains a WasteTank.
                    if (item.CurrentItem.Name == "WasteTank")
                    {
                        if (OnWasteTankProcess != null)
                            OnWasteTankProcess.Invoke();
                    }
                }
            }
        }

        public void startFertelizer()
        {
            // Both pool changes refresh the displayed totals, and an immediate call shows the
            // current values.
            buildingWithPlants.Soil.AddChangeListener(onChangeActual);
            buildingWithPlants.Nitrogen.AddChangeListener(onChangeActual);

            onChangeActual();
        }

        /// <summary>
        /// Must mirror `startFertelizer` so that the listeners are not left on the pools.
        /// </summary>
        public void stopFertelizer()
        {
            buildingWithPlants.Soil.RemoveChangeListener(onChangeActual);
            buildingWithPlants.Nitrogen.RemoveChangeListener(onChangeActual);
        }

        public void onChangeActual()
        {
            actualNitrogen.text = buildingWithPlants.Nitrogen.Get().ToString("F2");
            actualEarth.text = buildingWithPlants.Soil.Get().ToString();
        }

        public bool IsActivated => isActivated;

        public DeviceCreatedItem WasteCreatedItem => wasteCreatedItem;

        #region Serialized Unity Fields

        [SerializeField]
        protected DevicePowerUsageController powerUsageController;

        public DevicePowerUsageController PowerUsageController => powerUsageController;

        [SerializeField]
        protected DeviceCreatedItem wasteCreatedItem;


        [SerializeField]
        protected Image progress;
        [SerializeField]
        protected TextMeshProUGUI progressText;

        [SerializeField]
        private UltimateSurvival.PieceVitals vitals;

        #endregion
        public TextMeshProUGUI temperatureText;

        protected bool updateEventSubscribed;

        public virtual void subscribeEvent()
        {
            // The flag prevents registering the temperature listener twice. Without a room,
            // nothing is registered, but the flag still stays set.
            if (!updateEventSubscribed)
            {
                updateEventSubscribed = true;

                if (buildingWithPlants.BasePlantController.GetRoom())
                {
                    buildingWithPlants.BasePlantController.GetRoom().setTemperatureListener(onChangeTemperatur);
                    onChangeTemperatur();
                }

            }
        }

        public virtual void unSubscribeEvent()
        {
            // Clears the flag first, so a later `subscribeEvent` can register again.
            updateEventSubscribed = false;

            if (buildingWithPlants.BasePlantController.GetRoom())
            {
                buildingWithPlants.BasePlantController.GetRoom().removeTemperatureListener(onChangeTemperatur);
            }
        }

        public GameObject idlePanel;
        public GameObject productionPanel;

        /// <summary>
        /// The static data hooks are removed before base cleanup. The temperature listener is
        /// removed only if `Init` ran.
        /// </summary>
        public override void OnDestroy()
        {
            DataManager.OnLoadDataAfter2xBuildings -= OnLoad;
            DataManager.OnSaveData -= OnSave;

            base.OnDestroy();

            if (initialized)
            {
                unSubscribeEvent();
            }

            BStepBStep.OnBuildComplete -= onBuildComplete;
        }

        protected virtual void onChangeTemperatur()
        {
            // The room temperature is shown truncated to a whole number.
            temperatureText.text = ((int)buildingWithPlants.BasePlantController.GetRoom().getTemperature()).ToString();
        }

        private PieceParameters parentPiece;

        public void OnLoad()
        {
            try
            {
                // The save key combines a fixed prefix with the building piece ID, matching
                // `OnSave`.
                if (ES2.Exists("BuildingSpecificData?tag=Fertelizer" + vitals.BuildingPiece.ID.ToString()))
                {
                    global::Evlemex.OccupyMars.Greenhouses.FertelizerES2 fertilizerES2 = ES2.Load<global::Evlemex.OccupyMars.Greenhouses.FertelizerES2>("BuildingSpecificData?tag=Fertelizer" + vitals.BuildingPiece.ID.ToString());

                    // A true first flag restores one WasteTank, ready to collect, with no fill
                    // animation.
                    if (fertilizerES2.createdItem[0])
                    {
                        ItemData item;
                        MonoSingleton<InventoryController>.Instance.Database.FindItemByName("WasteTank", out item);

                        wasteCreatedItem.ItemToAdd = new SavableItem(item, 1);
                        wasteCreatedItem.gameObject.SetActive(true);
                    }
                }
            }
            catch (Exception e)
            {

                Debug.LogError("Exception caught: " + e.Message);
                Debug.LogError("Stack Trace: " + e.StackTrace);
            }
        }

        public void OnSave()
        {
            try
            {
                ES2.Save<global::Evlemex.OccupyMars.Greenhouses.FertelizerES2>(new global::Evlemex.OccupyMars.Greenhouses.FertelizerES2(this), "BuildingSpecificData?tag=Fertelizer" + vitals.BuildingPiece.ID.ToString());
            }
            catch (Exception e)
            {

                Debug.LogError("Exception caught: " + e.Message);
                Debug.LogError("Stack Trace: " + e.StackTrace);
            }
        }

        /// <summary>
        /// The nitrogen cost of a tank is read from the WasteTank item's own "GHWaste" property.
        /// </summary>
        public void CreateWasteTank()
        {
            ItemData item;
            MonoSingleton<InventoryController>.Instance.Database.FindItemByName("WasteTank", out item);
            SavableItem savableItem = new SavableItem(item, 1);

            float WasteTankValue = savableItem.GetPropertyValue("GHWaste").Float.Current;

            // Only one tank may wait at a time, so an uncollected tank blocks a new one.
            if (wasteCreatedItem.gameObject.activeSelf)
            {
                MonoSingleton<GameControllerSecond>.Instance.StartCoroutine(ErrorEnumerator(KeyTranslation.FertelizerTakeFilledTank));
                return;
            }

            if (buildingWithPlants.Nitrogen.Get() >= WasteTankValue)
            {
                wasteCreatedItem.ItemToAdd = savableItem;
                wasteCreatedItem.gameObject.SetActive(true);
                // The tank cannot be picked up until the fill animation finishes and re-enables
                // its collider.
                wasteCreatedItem.GetComponent<Collider>().enabled = false;
                buildingWithPlants.Nitrogen.Set(buildingWithPlants.Nitrogen.Get() - WasteTankValue);

                // Coroutines run on the `GameControllerSecond` instance, so they do not depend on
                // this object staying active.
                MonoSingleton<GameControllerSecond>.Instance.StartCoroutine(ProgressEnumerator());
                MonoSingleton<GameEvents>.Instance.CallOnWasteTankProduced(1);
            }
            else
            {
                MonoSingleton<GameControllerSecond>.Instance.StartCoroutine(ErrorEnumerator(KeyTranslation.NotEnoughNitrogenColon));
            }
        }

        protected void ActivateCreatedWasteTank()
        {
            wasteCreatedItem.GetComponent<Collider>().enabled = true;

        }

        private IEnumerator ProgressEnumerator()
        {
            progressText.text = Language.Get(KeyTranslation.CO2ScrubberFilling).ToUpper();
            progress.gameObject.SetActive(true);
            // 100 steps with a 0.01 s wait each take at least about one second before the tank
            // becomes collectable.
            for (int i = 0; i < 100; i++)
            {
                progress.fillAmount = i / 100f;
                yield return new WaitForSeconds(0.01f);
            }

            progress.gameObject.SetActive(false);
            ActivateCreatedWasteTank();
        }

        private IEnumerator ErrorEnumerator(KeyTranslation key)
        {
            progressText.text = Language.Get(key).ToUpper();
            progress.gameObject.SetActive(true);
            progress.fillAmount = 0;

            // The error text stays visible for one second.
            yield return new WaitForSeconds(1F);

            progress.gameObject.SetActive(false);
        }
    }
}
