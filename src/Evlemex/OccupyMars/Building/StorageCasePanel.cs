using Evlemex.OccupyMars.UI.Notification;
using System.Collections.Generic;
using TMPro;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;
using UnityEngine.EventSystems;
using Language = global::Language;

namespace Evlemex.OccupyMars.Building
{
    using Evlemex.OccupyMars.UI.ChangePanel;
    using UltimateSurvivalMod;
    /// <summary>
    /// Storage case panel that draws power once built and blocks input while its section lacks
    /// power.
    /// </summary>
    public class StorageCasePanel : ChangePanel
    {
        protected List<ItemHolder> m_inventoryPlayer = new List<ItemHolder>();
        protected List<ItemHolder> m_ItemHolders = new List<ItemHolder>();
        [SerializeField] protected ItemContainer ContainerPlayer = null;
        [SerializeField] protected ItemContainer ContainerCase = null;
        [SerializeField] GameObject errorPanel;
        [SerializeField] TextMeshProUGUI energyErrorPanelText;
        [SerializeField] protected BuildStepByStep bStepBStep;
        [SerializeField] protected float powerNeeded;
        [SerializeField] int slotNumber;

        protected bool isActivated;
        protected bool initialized;
        protected bool updateEventSubscribed;

        PieceParameters parentPiece;

        public override void Awake()
        {
            base.Awake();
            // Subscribed in Awake and removed again in OnDestroy.
            bStepBStep.OnBuildComplete += onBuildComplete;
        }
        public override void OnDestroy()
        {
            base.OnDestroy();
            if (initialized)
            {
                unSubscribeEvent();
            }
            bStepBStep.OnBuildComplete -= onBuildComplete;
            // Power is released only if onBuildComplete added it.
            if (isActivated)
                parentPiece.powerDevice.RemovePowerUsedByDevice(powerNeeded, powerNeeded);
        }

        void energyChange()
        {
            if (!parentPiece.powerDevice.isEnoughValue())
            {
                errorPanel.SetActive(true);
                // Shows the available value over the needed value per hour. For example, 1.5 and 3
                // produce "1.5/3.0" followed by the translated unit.
                energyErrorPanelText.text = parentPiece.powerDevice.getSection().GeHowManyCanGetPerHourNow(out _, out _).ToString("F1") + "/" + parentPiece.powerDevice.getSection().GetValuePerHourNow().ToString("F1") + " " + Language.Get(KeyTranslation.kWSlashH);
                InputEnabled = false;
                // Clears the UI selection only when this panel is the master panel.
                if (MonoSingleton<GameControllerSecond>.Instance && GameControllerSecond.MasterChangePanel == this)
                    EventSystem.current.SetSelectedGameObject(null);
            }
            else
            {
                errorPanel.SetActive(false);
                InputEnabled = true;
            }
        }

        void onBuildComplete()
        {
            // The parent piece is resolved on the first build completion.
            if (parentPiece == null)
                parentPiece = GetComponentInParent<PieceParameters>();
            // Power is added on every completion, while the setup below runs only once.
            parentPiece.powerDevice.AddPowerUsedByDevice(powerNeeded, powerNeeded);
            isActivated = true;
            if (initialized)
                return;
            initialized = true;
            m_inventoryPlayer = MonoSingleton<InventoryController>.Instance.GetInventoryCollection();
            m_ItemHolders = MonoSingleton<InventoryController>.Instance.GetListHolders(slotNumber);
            ContainerPlayer.Setup(m_inventoryPlayer);
            ContainerCase.Setup(m_ItemHolders);
            StartCoroutine(GetComponent<ContainerData>().SlowLoadItems());
        }

        public virtual void subscribeEvent()
        {
            // The flag stops the energy listener from being added twice.
            if (!updateEventSubscribed)
            {
                updateEventSubscribed = true;
                if (parentPiece)
                {
                    // Updates the panel right away instead of waiting for the first power change.
                    energyChange();
                    parentPiece.powerDevice.valueGainedPer10Min.AddChangeListener(energyChange);
                }
            }
        }

        public virtual void unSubscribeEvent()
        {
            updateEventSubscribed = false;
            if (parentPiece)
            {
                parentPiece.powerDevice.valueGainedPer10Min.RemoveChangeListener(energyChange);
            }
        }
    }
}
