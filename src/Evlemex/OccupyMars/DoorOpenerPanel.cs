/*
 * Drives a Unity UI panel that shows a door's open or closed state and lets the player split power
 * from a power hub among the devices plugged into its cable slots. Init attaches SetDoorState to
 * the door collisions' OnDoorChange event, and DeInit removes it. SubscribeEvent redraws the panel
 * once and then hooks UpdateAllPanel to the power manager's update event, so each update refreshes
 * the day and night supply readouts, the output sprites, the battery levels and the distribution
 * fields. The lists chargeOutputs, targetDistribution, outputSprites and powerHub.pluggedDragCable
 * are indexed in parallel by slot, and currentIndex picks the slot that the plus/minus and
 * text-entry handlers change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Evlemex.OccupyMars

{
    /// <summary>
    /// Serves both as a change panel and as a connection-info panel; the interface members below
    /// expose the output sprites and distribution, and return null for the input-side lists.
    /// </summary>
    public class DoorOpenerPanel : UI.ChangePanel.ChangePanel, ElecSubsSystem.UI.IElecSubsConnectionInfoPanel
    {
        [Header("Door State references")]
        [SerializeField]
        protected TMPro.TextMeshProUGUI stateText;
        [SerializeField]
        protected UnityEngine.UI.Image stateIcon;
        [SerializeField]
        protected Sprite stateOpenIcon;
        [SerializeField]
        protected Sprite stateCloseIcon;
        [SerializeField]
        protected Color stateOpenColor;
        [SerializeField]
        protected Color stateCloseColor;
        [Space]
        [SerializeField]
        protected PieceParameters piece;
        [SerializeField]
        protected ElecSubsSystem.Electricity.PowerHubManager powerHub;

        [Header("Charge Outputs references")] 

        [SerializeField]
        protected List<ChargeOutput> chargeOutputs = new List<ChargeOutput>();
        [SerializeField]
        protected Color FullyChargedColor;
        [SerializeField]
        protected Color NotChargedColor;
        /// <summary>
        /// Per-slot power value shown in each distribution field. SetDistrbution writes it after
        /// clamping, and UpdateChargeOutputValue overwrites it from each connected device, so it
        /// needs at least as many entries as chargeOutputs and pluggedDragCable.
        /// </summary>
        [SerializeField]
        protected List<float> targetDistribution = new List<float>();
        [SerializeField]
        protected List<Sprite> outputSprites = new List<Sprite>();
        [SerializeField]
        protected PlantSystem.StatusPanel.ResourceInfoPair powerInfoPair;
        /// <summary>
        /// Slot that the distribution handlers act on; nothing here checks its bounds, so it must
        /// be a valid index into targetDistribution, chargeOutputs and pluggedDragCable.
        /// </summary>
        protected int currentIndex = 0;

        [Space]
        [SerializeField]
        protected ElecSubsDataStorage dataStorage;
        /// <summary>
        /// Stops SubscribeEvent from adding UpdateAllPanel to the update event a second time.
        /// </summary>
        protected bool updateEventSubscribed = false;

        public int CurrentIndex { set => currentIndex = value; }

        /// <summary>
        /// UI references for one output slot: the editable distribution field, the output image,
        /// the actual and max battery texts with the slash between them, the battery icon, and two
        /// objects that SetBatteryLevel switches between the not-connected and battery-state views.
        /// </summary>
        [System.Serializable] public class ChargeOutput
        {
            public TMPro.TMP_InputField DistributionTMPValue => distributionTMPValue;
            public UnityEngine.UI.Image OutputImages => outputImages;
            public TMPro.TextMeshProUGUI ActualBatteryPower => actualBatteryPower;
            public TMPro.TextMeshProUGUI SlashChar => slashChar;
            public TMPro.TextMeshProUGUI MaxBatteryPower => maxBatteryPower;
            public UnityEngine.UI.Image BatteryIcon => batteryIcon;
            public GameObject NotConnectedText => notConnectedText;
            public GameObject BatteryStatePanel => batteryStatePanel;

            [SerializeField] private TMPro.TMP_InputField distributionTMPValue;
            [SerializeField] private UnityEngine.UI.Image outputImages;
            [SerializeField] TMPro.TextMeshProUGUI actualBatteryPower;
            [SerializeField] TMPro.TextMeshProUGUI slashChar;
            [SerializeField] TMPro.TextMeshProUGUI maxBatteryPower;
            [SerializeField] UnityEngine.UI.Image batteryIcon;

            [SerializeField] GameObject notConnectedText;
            [SerializeField] GameObject batteryStatePanel;
        }

        /// <summary>
        /// The panel has no input side, so it returns null here and for InDeviceNames.
        /// </summary>
        public List<Sprite> InputSprites => null;
        public List<Sprite> OutputSprites => outputSprites;
        public List<string> InDeviceNames => null;
        public List<float> TargetDistribution => targetDistribution;

        /// <summary>
        /// Every call adds SetDoorState to OnDoorChange again, so each Init needs a matching DeInit
        /// or the handler runs twice. It also resets every output sprite to the storage's default
        /// icon, and clears the inherited firstSelected when the last-used device is a joystick.
        /// </summary>
        public void Init(DoorOpenerCollisions doorOpenerCollisions)
        {
            doorOpenerCollisions.OnDoorChange += SetDoorState;

            for (int i = 0; i < outputSprites.Count; i++)
                outputSprites[i] = dataStorage.powerDefaultTabletIcon;

            if (PadDetector.Instance.GetLastUsedDevice().type == Rewired.ControllerType.Joystick)
                firstSelected = null;
        }

        public void DeInit(DoorOpenerCollisions doorOpenerCollisions)
        {
            doorOpenerCollisions.OnDoorChange -= SetDoorState;
        }

        /// <summary>
        /// True selects the opened text, icon and colour, and false the closed ones; the text comes
        /// from Language.Get.
        /// </summary>
        public void SetDoorState(bool isOpened)
        {
            if (isOpened)
            {
                stateText.text = Language.Get(KeyTranslation.DoorOpened);
                stateIcon.sprite = stateOpenIcon;
                stateText.color = stateOpenColor;
            }
            else
            {
                stateText.text = Language.Get(KeyTranslation.DoorClosed);
                stateIcon.sprite = stateCloseIcon;
                stateText.color = stateCloseColor;
            }
        }

        /// <summary>
        /// Reads day and night figures from the piece's power section and writes them with two
        /// decimals, then runs SetImages, SetBatteryLevel and UpdateChargeOutputValue in that
        /// order. The day call also returns the stored amount through an out parameter, and that
        /// value fills storeAmount.
        /// </summary>
        public void UpdateAllPanel()
        {
            float hourSupply, store;
            float nextHsSupply;
            float nightHsSupply, nightStore;
            float nextNightHsSupply;


            hourSupply = piece.powerDevice.getSection().GeHowManyCanGetPerHourDay(out nextHsSupply, out store);
            powerInfoPair.storeAmount.text = store.ToString("F2");

            // The plus text shows what the section can get per hour and the minus text shows its
            // per-hour value; for example 3.5 and 1.25 appear as "+3.50" and "-1.25".
            powerInfoPair.hourSupplyPlusAmount.text = "+" + hourSupply.ToString("F2");
            powerInfoPair.hourSupplyMinusAmount.text = "-" + piece.powerDevice.getSection().GetValuePerHourDay().ToString("F2");

            nightHsSupply = piece.powerDevice.getSection().GeHowManyCanGetPerHourNight(out nextNightHsSupply, out nightStore);
            powerInfoPair.hourSupplyNightPlusAmount.text = "+" + nightHsSupply.ToString("F2");
            powerInfoPair.hourSupplyNightMinusAmount.text = "-" + piece.powerDevice.getSection().GetValuePerHourNight().ToString("F2");

            SetImages();
            SetBatteryLevel();
            UpdateChargeOutputValue();
        }

        /// <summary>
        /// Redraws at once so the panel shows current values before the first update event fires,
        /// then subscribes only if it is not already subscribed.
        /// </summary>
        public void SubscribeEvent()
        {
            if (!updateEventSubscribed)
            {
                UpdateAllPanel();
                updateEventSubscribed = true;
                MainTimeControler.powerManager.updateEvent += UpdateAllPanel;
            }
        }

        /// <summary>
        /// Removing a handler that was never added has no effect on a C# event, so OnDestroy can
        /// call this without checking the flag.
        /// </summary>
        public void UnSubscribeEvent()
        {
            MainTimeControler.powerManager.updateEvent -= UpdateAllPanel;
            updateEventSubscribed = false;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            UnSubscribeEvent();
        }

        /// <summary>
        /// Parses a 1-based slot number from the label text, so "2" selects index 1. int.Parse
        /// throws if the text is not a whole number.
        /// </summary>
        public void SetCurrentIndex(TMPro.TextMeshProUGUI newIndex)
        {
            SetCurrentIndex(int.Parse(newIndex.text) - 1);
        }

        /// <summary>
        /// Sets the slot without a range check and plays an interface clip through the sound
        /// manager singleton.
        /// </summary>
        public void SetCurrentIndex(int newIndex)
        {
            currentIndex = newIndex;
            UltimateSurvival.MonoSingleton<SoundManager>.Instance.PlayClip(UltimateSurvival.MonoSingleton<SoundManager>.Instance.interfaceSounds, UltimateSurvival.MonoSingleton<SoundManager>.Instance.interfaceClips, 9, false);
        }

        /// <summary>
        /// Steps in tenths: a value of 1 on a slot at 2.00 requests 2.10, and SetDistrbution then
        /// clamps the result.
        /// </summary>
        public virtual void ModifyPlusMinus(int value)
        {
            SetDistrbution(targetDistribution[currentIndex] + value / 10f);
        }

        /// <summary>
        /// Uses the same tenth-per-unit scale as ModifyPlusMinus for a joystick axis value.
        /// </summary>
        public virtual void ModifyPlusMinusJoystick(float value)
        {
            SetDistrbution(targetDistribution[currentIndex] + value / 10f);
        }

        /// <summary>
        /// Empty text or a lone "-" (an unfinished entry) puts the stored value back in the field
        /// and changes nothing. Any other text goes through float.Parse, which throws on text that
        /// is not a number.
        /// </summary>
        public virtual void SetDistrbution(string value)
        {
            if (value == "" || value == "-")
            {
                chargeOutputs[currentIndex].DistributionTMPValue.text = targetDistribution[currentIndex].ToString("F2");
                return;
            }

            SetDistrbution(float.Parse(value));
        }

        /// <summary>
        /// Clamps, then applies the value. A negative value becomes 0. If the slot has a cable
        /// whose far end reaches a hub, the value becomes 0 when that device's store is full, or
        /// else is capped at the device's initial per-hour day value; with no connected device it
        /// is capped at 200. For example, 15 on a device whose initial value is 10 becomes 10. The
        /// same value is then set on the device for both day and night.
        /// </summary>
        public virtual void SetDistrbution(float value)
        {
            
            if(value < 0)
                value = 0;
            else
            {
                // The cable and its far end's connected hub are both tested for truth, so a
                // missing cable or hub takes the unconnected branch.
                if (powerHub.pluggedDragCable[currentIndex] && powerHub.pluggedDragCable[currentIndex].secondDragCable.connectedHub)
                {
                    if (Mathf.Approximately(powerHub.pluggedDragCable[currentIndex].secondDragCable.connectedHub.currentDevice.getActualStore(),
                        powerHub.pluggedDragCable[currentIndex].secondDragCable.connectedHub.currentDevice.getMaxStore()))
                            value = 0;
                    else
                        if (value > powerHub.pluggedDragCable[currentIndex].secondDragCable.connectedHub.currentDevice.GetInitialValuePerHourDay())
                            value = powerHub.pluggedDragCable[currentIndex].secondDragCable.connectedHub.currentDevice.GetInitialValuePerHourDay();
                }
                else
                    if(value > 200)
                        value = 200;
            }

            targetDistribution[currentIndex] = value;

            // Only a connected device receives the value. UpdateAllPanel below then re-reads every
            // slot's value from its device, or uses 0 for an unconnected slot.
            if (powerHub.pluggedDragCable[currentIndex] && powerHub.pluggedDragCable[currentIndex].secondDragCable.connectedHub)
            {
                powerHub.pluggedDragCable[currentIndex].secondDragCable.connectedHub.currentDevice.SetValuePerHourDay(value);
                powerHub.pluggedDragCable[currentIndex].secondDragCable.connectedHub.currentDevice.SetValuePerHourNight(value);
            }

            chargeOutputs[currentIndex].DistributionTMPValue.text = targetDistribution[currentIndex].ToString("F2");
            UpdateAllPanel();
        }

        /// <summary>
        /// Assumes outputSprites holds at least as many entries as chargeOutputs.
        /// </summary>
        protected void SetImages()
        {
            for (int i = 0; i < chargeOutputs.Count; i++)
            {
                chargeOutputs[i].OutputImages.sprite = outputSprites[i];
            }
        }

        /// <summary>
        /// For each connected slot it shows the battery panel with actual and max store to two
        /// decimals, gives the output image full opacity, and colours the texts and icon by whether
        /// the store is full. An unconnected slot gets a half-transparent image and shows the
        /// not-connected object instead.
        /// </summary>
        protected void SetBatteryLevel()
        {
            float actStore;
            float maxStore;

            for (int i = 0; i < chargeOutputs.Count; i++)
            {
                if (powerHub.pluggedDragCable[i] && powerHub.pluggedDragCable[i].secondDragCable.connectedHub)
                {
                    chargeOutputs[i].BatteryStatePanel.SetActive(true);
                    chargeOutputs[i].NotConnectedText.SetActive(false);


                    actStore = powerHub.pluggedDragCable[i].secondDragCable.connectedHub.currentDevice.getActualStoreToShow();
                    maxStore = powerHub.pluggedDragCable[i].secondDragCable.connectedHub.currentDevice.getMaxStoreToShow();

                    chargeOutputs[i].ActualBatteryPower.text = actStore.ToString("F2");
                    chargeOutputs[i].MaxBatteryPower.text = maxStore.ToString("F2");

                    Color currentColor;

                    currentColor = chargeOutputs[i].OutputImages.color;
                    currentColor.a = 1;
                    chargeOutputs[i].OutputImages.color = currentColor;


                    // Mathf.Approximately lets a store that differs from its max only by float
                    // rounding still count as fully charged.
                    if (Mathf.Approximately(actStore, maxStore))
                    {
                        chargeOutputs[i].ActualBatteryPower.color = FullyChargedColor;
                        chargeOutputs[i].SlashChar.color = FullyChargedColor;
                        chargeOutputs[i].MaxBatteryPower.color = FullyChargedColor;
                        chargeOutputs[i].BatteryIcon.color = FullyChargedColor;
                    }
                    else
                    {
                        chargeOutputs[i].ActualBatteryPower.color = NotChargedColor;
                        chargeOutputs[i].SlashChar.color = NotChargedColor;
                        chargeOutputs[i].MaxBatteryPower.color = NotChargedColor;
                        chargeOutputs[i].BatteryIcon.color = NotChargedColor;
                    }
                }
                else
                {
                    Color currentColor;

                    currentColor = chargeOutputs[i].OutputImages.color;
                    currentColor.a = 0.5f;
                    chargeOutputs[i].OutputImages.color = currentColor;
                    chargeOutputs[i].BatteryStatePanel.SetActive(false);
                    chargeOutputs[i].NotConnectedText.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Loops over pluggedDragCable rather than chargeOutputs, so chargeOutputs and
        /// targetDistribution need at least as many entries. A connected slot takes its device's
        /// current per-hour value, and any other slot takes 0.
        /// </summary>
        protected void UpdateChargeOutputValue()
        {
            for (int i = 0; i < powerHub.pluggedDragCable.Count; i++)
            {
                if (powerHub.pluggedDragCable[i] && powerHub.pluggedDragCable[i].secondDragCable.connectedHub)
                    targetDistribution[i] = powerHub.pluggedDragCable[i].secondDragCable.connectedHub.currentDevice.GetValuePerHourNow();
                else
                    targetDistribution[i] = 0;

                chargeOutputs[i].DistributionTMPValue.text = targetDistribution[i].ToString("F2");
            }
            
        }
    }
}
