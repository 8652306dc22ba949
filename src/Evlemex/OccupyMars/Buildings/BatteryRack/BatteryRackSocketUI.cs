/*
 * One on-screen socket entry of a rack. It shows or hides its button, fades its canvas group and
 * recolours its LEDs. It displays the stored battery's charge as the ratio of the Durability
 * property's current value to its default value. Clicks are forwarded to the rack together with
 * the socket's battery. Initialize links the entry to a BatteryRackSocket and sets the LED
 * colours, and it must run before the other members.
 */
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;
using static Evlemex.OccupyMars.Utils.Keys.Values;
using TMPro;

namespace Evlemex.OccupyMars.Buildings.BatteryRack
{
    public class BatteryRackSocketUI : MonoBehaviour
    {
        [SerializeField] private string batteryName;
        [SerializeField] private int socketIndex;
        [SerializeField] private TextMeshProUGUI chargingPercentTxt;
        [SerializeField] private Slider chargingProgressBar;
        [SerializeField] private Button button;
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private Image[] assignedLeds;
        private BatteryRack rack;
        private Color activeLedColor;
        private Color inactiveLedColor;
        public Button Button => button;
        public int SocketIndex => socketIndex;
        public bool IsEnabled { get; private set; }
        public BatteryRackSocket AssignedSocket { get; private set; }
        public string BatteryName => batteryName;
        private List<string> batteryNames => BatteryType.GetValues();
        public void Initialize(BatteryRackSocket socket, BatteryRack rack, Color activeLedColor,
            Color inactiveLedColor)
        {
            // Each call adds another listener, so calling Initialize twice makes a single click
            // run onSlotClick twice.
            button.onClick.AddListener(onSlotClick);
            AssignedSocket = socket;
            this.rack = rack;
            this.activeLedColor = activeLedColor;
            this.inactiveLedColor = inactiveLedColor;
        }

        public void EnableSocketUI(bool enable)
        {
            // Both branches set the same button, canvas and LED state, so an entry is either fully
            // usable or fully hidden and inert.
            if (enable)
            {
                button.gameObject.SetActive(true);
                canvasGroup.alpha = 1;
                canvasGroup.blocksRaycasts = true;
                canvasGroup.interactable = true;
                foreach (var image in assignedLeds)
                {
                    image.color = activeLedColor;
                }
            }
            else
            {
                button.gameObject.SetActive(false);
                canvasGroup.alpha = 0;
                canvasGroup.blocksRaycasts = false;
                canvasGroup.interactable = false;
                foreach (var image in assignedLeds)
                {
                    image.color = inactiveLedColor;
                }
            }

            IsEnabled = enable;
        }

        public void UpdateChargePercent()
        {
            // With no battery stored, the bar and text keep their previous values.
            if (AssignedSocket.BatteryInside == null) return;
            var currentDurability = AssignedSocket.BatteryInside.GetPropertyValue("Durability").Float.Current;
            var defaultDurability = AssignedSocket.BatteryInside.GetPropertyValue("Durability").Float.Default;
            // Example: Current 30 and Default 120 give 0.25, so the bar sits at 0.25 and the text
            // reads "25%"; a Default of 0 shows "0%". Mathf.RoundToInt rounds halves to even, so
            // 0.625 shows as "62%".
            var percent = defaultDurability != 0 ? currentDurability / defaultDurability : 0;
            chargingProgressBar.maxValue = 1f;
            chargingProgressBar.value = percent;
            chargingPercentTxt.text =
                $"{(Mathf.RoundToInt(percent * 100))}%";
        }

        public void onSlotClick()
        {
            // Hidden entries ignore clicks, which also guards against the handler being invoked
            // directly.
            if (!IsEnabled) return;
            rack.OnBatterySocketUIClick(AssignedSocket.BatteryInside, this);
        }

        private void enableSocketInspector()
        {
            EnableSocketUI(true);
        }

        private void disableSocketInspector()
        {
            EnableSocketUI(false);
        }
    }
}
