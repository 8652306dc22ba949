/*
 * Runs a powered table that decodes pendrive items from its case container into tech tree
 * experience over game time. While decoding, minute and ten-minute timer events drain the current
 * pendrive's "Durability", and each tick adds experience for this table's activity type. A drained
 * pendrive is removed and the next one with durability left becomes current. Finished pendrives
 * and reported experience collect in pendrivesInfo, which PendrivesDecodingInfoPanel shows once
 * when the panel opens before it is cleared. The table can borrow the shared tech tree panel and
 * saves its state per building piece.
 */
using System;
using System.Collections.Generic;
using LeTai.Asset.TranslucentImage;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.UI.ChangePanel;
using TMPro;
using Zenject;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvival.GUISystem;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using BuildingPiece = UltimateSurvival.Building.BuildingPiece;

namespace Evlemex.OccupyMars.TechTree
{
    public class TechnologyTableChangePanel : MonoBehaviour, IPoweredDevice
    {
        [SerializeField] private BuildingPiece piece;
        [SerializeField] private ChangePanelGroup mainChangePanel;
        [SerializeField] protected ChangePanel mainPanelUI;


        [SerializeField] private string mainPanelName;
        [SerializeField] protected DevicePowerUsageController powerUsageController;
        [SerializeField] private string inventoryPanelName;
        [SerializeField] private ItemContainer ContainerPlayer;
        [SerializeField] private ItemContainer ContainerCase;
        [SerializeField] private int slotNumber;
        [SerializeField] private string technologyPanelName;
        [SerializeField] private RectTransform remotePanelsParent;
        [SerializeField] private TechTreePanel.CategoryType categoryTypeToEnable;
        [SerializeField] private RectTransform toolTipHolder;
        [SerializeField] private string decodingPanelName;
        [SerializeField] private string infoPanelName;
        [SerializeField] private Image progressBar;
        [SerializeField] private Image itemIcon;
        [SerializeField] private TMP_Text itemName;
        [SerializeField] private PendrivesDecodingInfoPanel decodingInfoPanel;


        private bool initialized;
        private bool isActivated;
        private bool updateEventSubscribed;
        private TechTreePanel techTreePanel;
        private PieceParameters parentPiece;
        private bool inRemote;
        private List<ItemHolder> m_inventoryPlayer = new List<ItemHolder>();
        private List<ItemHolder> m_ItemHolders = new List<ItemHolder>();
        private List<SavableItem> pendriveElements = new List<SavableItem>();
        private List<PendriveInfoHolders> pendrivesInfo = new List<PendriveInfoHolders>();
        /// <summary>
        /// The activity type credited with experience; Awake sets it from the category this table
        /// enables.
        /// </summary>
        private TechTreeEnums.ActivityType activityType;

        /// <summary>
        /// True while a decoding run is in progress; it stays true across power loss so that
        /// Activate can resume the run.
        /// </summary>
        private bool decoding;

        private SavableItem currentPendrive;

        /// <summary>
        /// Whether the current pendrive's category matches this table's; a mismatch quarters the
        /// experience per tick.
        /// </summary>
        private bool correctType;
        /// <summary>
        /// True from OnEnablePanel until StopUseRemotePanel. It decides whether the progress bar
        /// updates, and whether a finished pendrive is recorded for the summary or the summary is
        /// cleared.
        /// </summary>
        private bool panelActive;
        public event Action OnDeviceActivated;
        public event Action OnDeviceDeactivated;

        public TechTreePanel.CategoryType CategoryTypeToEnable
        {
            get => categoryTypeToEnable;
        }

        public void Awake()
        {
            switch (CategoryTypeToEnable)
            {
                case TechTreePanel.CategoryType.BOTANY:
                    activityType = TechTreeEnums.ActivityType.BotanyPendriveUsed;
                    break;
                case TechTreePanel.CategoryType.CHEMISTRY:
                    activityType = TechTreeEnums.ActivityType.ChemistryPendriveUsed;
                    break;
                case TechTreePanel.CategoryType.ELECTRICITY:
                    activityType = TechTreeEnums.ActivityType.ElectricityPendriveUsed;
                    break;
                case TechTreePanel.CategoryType.MATERIALS:
                    activityType = TechTreeEnums.ActivityType.MaterialsPendriveUsed;
                    break;
                case TechTreePanel.CategoryType.MECHANICS:
                    activityType = TechTreeEnums.ActivityType.MechanicsPendriveUsed;
                    break;
            }

            // Listens to every experience event so that OnExpAdded can credit experience to the
            // current pendrive's category while decoding.
            GameControllerSecond.Instance.DevPointsManager.InformationExpEvent.AddListener(OnExpAdded);
        }

        public void onBuildComplete()
        {
            // The parent lookup and power controller setup run on every build completion;
            // everything after the initialized check runs only once.
            if (parentPiece == null)
            {
                parentPiece = GetComponentInParent<PieceParameters>();
            }

            powerUsageController.Initialize(this, GetComponentInParent<PieceVitals>());
            if (initialized) return;
            initialized = true;
            techTreePanel = GameControllerSecond.TechTreeController.TreePanel;

            m_inventoryPlayer = MonoSingleton<InventoryController>.Instance.GetInventoryCollection();
            // The case container gets its own holder list, separate from the player inventory list
            // used by ContainerPlayer.
            m_ItemHolders = MonoSingleton<InventoryController>.Instance.GetListHolders(10);

            ContainerPlayer.Setup(m_inventoryPlayer);
            ContainerCase.Setup(m_ItemHolders);
            StartCoroutine(GetComponent<ContainerData>().SlowLoadItems());


            // OnDestroy removes these save and load hooks again.
            DataManager.OnLoadDataAfter2xBuildings += onLoad;
            DataManager.OnSaveData += onSave;
        }


        public void Activate(bool activate)
        {
            if (activate)
            {
                this.Activate();
                return;
            }

            this.Deactivate();
        }

        private void Activate()
        {
            isActivated = true;
            mainPanelUI.InputEnabled = true;

            if (OnDeviceActivated != null)
            {
                OnDeviceActivated();
            }

            // A run interrupted by deactivation resumes here, re-reading the pendrives from the
            // case.
            if (decoding)
            {
                StartGatheringPoints();
            }
        }

        private void Deactivate()
        {
            isActivated = false;
            mainPanelUI.InputEnabled = false;

            // Clears the UI selection only when the game controller exists and this table is the
            // master change panel.
            if (MonoSingleton<GameControllerSecond>.Instance && GameControllerSecond.MasterChangePanel == this)
                EventSystem.current.SetSelectedGameObject(null);

            if (OnDeviceDeactivated != null)
            {
                OnDeviceDeactivated();
            }

            // StopGatheringPoints clears decoding and unsubscribes the timers. Setting decoding
            // back to true marks the run as paused, so the next Activate restarts it.
            if (decoding)
            {
                StopGatheringPoints();
                decoding = true;
            }
        }


        public void OnEnablePanel()
        {
            // CheckIfInfoShowed is false when some category has decoded pendrives not yet shown.
            // In that case the summary is displayed once and its counts are cleared, so it does
            // not appear again.
            if (!CheckIfInfoShowed())
            {
                mainPanelUI.DisableNextSelection = true;
                
                decodingInfoPanel.GenerateItemsInfo(pendrivesInfo);
                mainChangePanel.EnableGroup(infoPanelName);
                ClearInfo();
            }
            else if (decoding)
            {
                // With no pending summary and a run in progress, the panel opens straight on the
                // decoding view with a fresh progress bar.
                mainPanelUI.DisableNextSelection = true;
                UpdateProgessBar();
                ChangeIntercationsWithTechTable(true);
            }

            panelActive = true;
        }

        public void EnableInventoryPanel()
        {
            mainChangePanel.EnableGroup(inventoryPanelName);
        }

        public void EnableTechnologyPanel()
        {
            StartRemotePanel();
            mainChangePanel.EnableGroup(technologyPanelName);
            GetSelectionFromTechTreePanel();
        }

        public void GetSelectionFromTechTreePanel()
        {
            // Restores the tech tree panel's last selection and copies it to the remote panel, so
            // navigation continues from the same node.
            techTreePanel.GetComponent<ChangePanel>().SelectLastSelected();
            remotePanelsParent.GetComponent<ChangePanel>()
                .SetLastSelected(techTreePanel.GetComponent<ChangePanel>().LastSelected);
            remotePanelsParent.GetComponent<ChangePanel>().SelectLastSelected();
        }

        public void EnableMainPanel()
        {
            // While decoding, the main group is not shown; the main panel's cancel runs instead.
            if (decoding)
            {
                mainPanelUI.OnCancel();
            }
            else
            {
                mainChangePanel.EnableGroup(mainPanelName);
            }
        }

        public void OnInventoryLeaveEvent()
        {
            MonoSingleton<GameEvents>.Instance.CallOnTechTreeInventoryExit();
        }

        public void DisableInfoPanel()
        {
            // After the summary closes, a running decode returns to the decoding view; otherwise
            // the main group is shown.
            if (decoding)
            {
                UpdateProgessBar();
                ChangeIntercationsWithTechTable(true);
            }
            else
            {
                EnableMainPanel();
            }
        }

        public void StartRemotePanel()
        {
            // If the panel is already borrowed, only the progress is refreshed and the remote
            // setup is not repeated.
            if (inRemote)
            {
                techTreePanel.techTreeController.RefreshProgress();
                return;
            }

            inRemote = true;
            // Hands the shared tech tree panel to this table's parent and tooltip holder, then
            // opens it on this table's category.
            techTreePanel.RemoteUse(remotePanelsParent, this);
            techTreePanel.SetToolTipWindow(toolTipHolder);
            techTreePanel.EnableTechTreePanel(CategoryTypeToEnable);

            OnInventoryLeaveEvent();
        }


        public void StopUseRemotePanel()
        {
            // panelActive is cleared even when the tree panel was never borrowed.
            panelActive = false;
            if (!inRemote) return;
            inRemote = false;

            techTreePanel.BackFromRemoteUse();
        }

        public void ChangeToolTipCanvas(bool value)
        {
            techTreePanel.ToolTipCanvas.overrideSorting = value;
        }

        private void ChangeIntercationsWithTechTable(bool blocked)
        {
            // Blocked shows the decoding group; unblocked returns to the inventory group.
            if (blocked)
            {
                mainChangePanel.EnableGroup(decodingPanelName);
            }
            else
            {
                mainChangePanel.EnableGroup(inventoryPanelName);
            }
        }


        public int getItemCount(string itemName)
        {
            int itemCount = 0;
            // Counts over all case holders, summing the stack sizes of items whose name matches
            // exactly; e.g. stacks of 3 and 2 give 5.
            foreach (ItemHolder holder in m_ItemHolders)
            {
                if (holder.CurrentItem != null)
                {
                    if (itemName == holder.CurrentItem.Name)
                    {
                        itemCount += holder.CurrentItem.CurrentInStack;
                    }
                }
            }

            return (itemCount);
        }


        public void RemoveItemFromInventory(string itemName, int quantity)
        {
            int quantityRemoved = quantity;
            int removedFromStack = 0;
            foreach (ItemHolder holder in m_ItemHolders)
            {
                if (holder.CurrentItem != null)
                {
                    // Reset for each occupied holder, so holders with a different item subtract
                    // nothing.
                    removedFromStack = 0;
                    if (itemName == holder.CurrentItem.Name)
                    {
                        // removedFromStack reports how many actually left this stack, and the rest
                        // carries to the next matching holder; e.g. asking for 5 from stacks of 3
                        // and 4 removes 3, then 2.
                        holder.RemoveFromStack(quantityRemoved, out removedFromStack);
                    }

                    quantityRemoved -= removedFromStack;
                    if (quantityRemoved == 0)
                    {
                        break;
                    }
                }
            }
        }

        public void StartGatheringPoints()
        {
            // Does nothing without power; Activate calls this again once power returns.
            if (!isActivated)
                return;
            decoding = true;
            ChangeIntercationsWithTechTable(true);
            MonoSingleton<SoundManager>.Instance.PlayClip(
                MonoSingleton<SoundManager>.Instance.interfaceSounds,
                MonoSingleton<SoundManager>.Instance.interfaceClips, 14, false);
            // Pendrives are the case items that carry the "TechtreePendrive" property; if there
            // are none, the run ends at once.
            pendriveElements = ContainerCase.GetItemsWithProperty("TechtreePendrive");
            if (pendriveElements.Count == 0)
            {
                StopGatheringPoints();
                return;
            }

            // Minute ticks drain one unit and the ten-minute event drains ten; StopGatheringPoints
            // and OnDestroy remove both handlers.
            MainTimeControler.OneMinuteUpdateEvent += ReducePointsX1;
            MainTimeControler.forceAfter10MinuteEvent += ReducePointsX10;
            SelectNextPendrive();
        }

        public void SelectNextPendrive()
        {
            foreach (SavableItem pendrive in pendriveElements)
            {
                float internalEnergy = pendrive.GetPropertyValue("Durability").Float.Current;
                string elecType = pendrive.GetPropertyValue("TechtreePendrive").String;
                // The first pendrive in list order with durability left becomes current, drained
                // ones are skipped, and the run stops when none remain.
                if (internalEnergy != 0)
                {
                    itemIcon.sprite = pendrive.ItemData.Icon;
                    itemName.text = pendrive.TranslationName;
                    currentPendrive = pendrive;
                    // Compared case-insensitively with the enum name of this table's category.
                    correctType = elecType.ToUpper() == categoryTypeToEnable.ToString().ToUpper();
                    if (panelActive)
                        UpdateProgessBar();
                    return;
                }
            }

            StopGatheringPoints();
        }

        public void StopGatheringPoints()
        {
            decoding = false;
            MainTimeControler.OneMinuteUpdateEvent -= ReducePointsX1;
            MainTimeControler.forceAfter10MinuteEvent -= ReducePointsX10;
            ChangeIntercationsWithTechTable(false);
        }

        private void ReducePointsX1()
        {
            ReducePointsOverTime(1);
        }

        private void ReducePointsX10()
        {
            ReducePointsOverTime(10);
        }

        private void ReducePointsOverTime(int numberOfUpdates)
        {
            ItemProperty.Float energyFloat = currentPendrive.GetPropertyValue("Durability").Float;
            // Progress is tracked in whole time units. fullTIme is the pendrive's default research
            // time, and timeLeft is derived from the durability fraction; e.g. Default 100,
            // Current 50 and time 60 give timeLeft 30.
            int fullTIme = Mathf.RoundToInt(currentPendrive.GetPropertyValue("TechTreeTimeToResearchPackage").Float
                .Default);
            float timeLeft = Mathf.RoundToInt(fullTIme * energyFloat.Current / energyFloat.Default);
            // fullTIme / numberOfUpdates is integer division, so a 60-unit pendrive gives 1/60 per
            // minute tick and 1/6 per ten-minute tick, about 1 experience over its whole life.
            float expValue = 1.0f / (fullTIme / numberOfUpdates);
            if (!correctType)
            {
                // A wrong-category pendrive gives a quarter, e.g. 1/240 per minute.
                expValue /= 4.0f;
            }

            timeLeft -= numberOfUpdates;
            if (timeLeft < 0)
            {
                timeLeft = 0;
            }

            // Durability is rewritten from the reduced time, and the clamp above keeps it from
            // going negative; e.g. timeLeft 29 of 60 with Default 100 gives Current about 48.33.
            energyFloat.Current = energyFloat.Default * (timeLeft / fullTIme);
            currentPendrive.GetPropertyValue("Durability")
                .SetValue(ItemProperty.Type.Float, energyFloat);
            GameControllerSecond.Instance.DevPointsManager.AddExp(activityType, expValue);
            if (panelActive)
                UpdateProgessBar();
            if (timeLeft == 0)
            {
                // A drained pendrive leaves the run list and the case. With the panel closed it is
                // counted for the next summary; with the panel open the summary is cleared
                // instead.
                pendriveElements.Remove(currentPendrive);
                ContainerCase.TryRemoveItem(currentPendrive);
                if (!panelActive)
                    AddNewPendrivesInfo(currentPendrive);
                else
                    ClearInfo();
                SelectNextPendrive();
            }
        }

        private void UpdateProgessBar()
        {
            if (currentPendrive == null)
                return;
            ItemProperty.Float energyFloat = currentPendrive.GetPropertyValue("Durability").Float;
            // The fill grows as durability drains, e.g. Current 48.33 of 100 gives about 0.52.
            progressBar.fillAmount = 1 - (energyFloat.Current / energyFloat.Default);
        }

        private void AddNewPendrivesInfo(SavableItem pendrive)
        {
            // Entries are keyed by the pendrive's "TechtreePendrive" string; a category seen for
            // the first time starts with one decoded pendrive and zero experience.
            string technickCategoryName = pendrive.GetPropertyValue("TechtreePendrive").String;
            PendriveInfoHolders foundPendrive = GetPendriveInfo(technickCategoryName);

            if (foundPendrive != null)
            {
                foundPendrive.AddNewPendrive();
            }
            else
            {
                foundPendrive = new PendriveInfoHolders(technickCategoryName, 1, 0f);
                pendrivesInfo.Add(foundPendrive);
            }
        }

        private void AddPendriveExp(SavableItem pendrive, float expValue)
        {
            string technickCategoryName = pendrive.GetPropertyValue("TechtreePendrive").String;
            PendriveInfoHolders foundPendrive = GetPendriveInfo(technickCategoryName);

            if (foundPendrive != null)
            {
                foundPendrive.AddExp(expValue);
            }
            else
            {
                // A category first seen through experience starts with zero decoded pendrives.
                foundPendrive = new PendriveInfoHolders(technickCategoryName, 0, expValue);
                pendrivesInfo.Add(foundPendrive);
            }
        }

        private PendriveInfoHolders GetPendriveInfo(string categoryName)
        {
            // A linear search on the exact category string; returns null when the list is empty or
            // has no match.
            if (pendrivesInfo == null || pendrivesInfo.Count == 0)
            {
                return null;
            }

            foreach (PendriveInfoHolders pendriveInfo in pendrivesInfo)
            {
                if (pendriveInfo.PendriveCategory == categoryName)
                {
                    return pendriveInfo;
                }
            }

            return null;
        }

        private bool CheckIfInfoShowed()
        {
            // True means nothing is pending: the list is empty, or every entry has zero decoded
            // pendrives.
            if (pendrivesInfo == null || pendrivesInfo.Count == 0)
            {
                return true;
            }

            foreach (PendriveInfoHolders pendriveInfo in pendrivesInfo)
            {
                if (pendriveInfo.PendrivesDecoded != 0)
                {
                    return false;
                }
            }

            return true;
        }

        private void ClearInfo()
        {
            foreach (PendriveInfoHolders pendriveInfo in pendrivesInfo)
            {
                pendriveInfo.ClearData();
            }
        }

        private void OnExpAdded(TechTreeEnums.Category tech, PlayerActivity activity, float exp)
        {
            // Counts only while decoding a current pendrive, and only experience of this table's
            // activity type, credited to that pendrive's category.
            if (!decoding)
                return;
            if (currentPendrive == null)
                return;
            string elecType = currentPendrive.GetPropertyValue("TechtreePendrive").String;

            if (activity.Type == activityType)
            {
                AddPendriveExp(currentPendrive, exp);
            }
        }


        public void onSave()
        {
            // Stores the decoding flag and the summary under a key built from the building piece
            // ID.
            ES2.Save(new TechtreeTableES2(decoding, pendrivesInfo), "BuildingSpecificData?tag=" + piece.ID + "TechTreeTable");
        }

        public void onLoad()
        {

            if (!ES2.Exists("BuildingSpecificData?tag=" + piece.ID + "TechTreeTable"))
            {
                return;
            }

            // Saves older than version 44 hold only the decoding flag under this key, so the
            // summary is left as it is.
            if (DataManager.Instance.SaveFileManager.SaveVersion is < 44)
            {
                decoding = ES2.Load<bool>("BuildingSpecificData?tag=" + piece.ID + "TechTreeTable");
                return;
            }
            TechtreeTableES2 TechtreeES2 = ES2.Load<TechtreeTableES2>("BuildingSpecificData?tag=" + piece.ID + "TechTreeTable");
            // A loaded run resumes only when Activate finds decoding set.
            decoding = TechtreeES2.Decoding;
            pendrivesInfo = new List<PendriveInfoHolders>(TechtreeES2.PendriveInfoHolders);
        }

        public void OnDestroy()
        {
            DataManager.OnLoadDataAfter2xBuildings -= onLoad;
            DataManager.OnSaveData -= onSave;

            // The timer handlers are removed here too, so a destroyed table stops receiving ticks.
            MainTimeControler.OneMinuteUpdateEvent -= ReducePointsX1;
            MainTimeControler.forceAfter10MinuteEvent -= ReducePointsX10;
            GameControllerSecond.Instance.DevPointsManager.InformationExpEvent.RemoveListener(OnExpAdded);
        }

        public DevicePowerUsageController PowerUsageController => powerUsageController;
        public bool IsActivated => isActivated;
    }
}
