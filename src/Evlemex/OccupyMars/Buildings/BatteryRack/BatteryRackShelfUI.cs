/*
 * Mirrors one shelf on screen. Each socket UI is paired with the shelf socket that has the same
 * SocketIndex and BatteryName, and socket UIs are shown or hidden as the shelf raises its add and
 * remove events. RefreshUI re-reads the charge of the shown entries.
 */
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.Buildings.BatteryRack
{
    public class BatteryRackShelfUI : MonoBehaviour
    {
        [Space(20)][SerializeField] private List<BatteryRackSocketUI> allBatterySockets;

        [Header("Led")] [SerializeField] private Color activeLedColor;
        [SerializeField] private Color inactiveLedColor;

        private BatteryRackShelf assignedShelf;
        private BatteryRack batteryRack;

        public void Initialize(BatteryRackShelf shelf, BatteryRack rack)
        {
            assignedShelf = shelf;
            batteryRack = rack;
            // The subscriptions are not removed here, so calling Initialize twice makes each shelf
            // event update the UI twice.
            assignedShelf.OnBatteryAddedToShelf += OnBatteryAddedToShelf;
            assignedShelf.OnBatteryRemovedFromShelf += OnBatteryRemovedFromShelf;


            // When no shelf socket matches, the UI entry gets a null AssignedSocket, and
            // UpdateChargePercent would then throw.
            foreach (var socketUI in allBatterySockets)
            {
                var battery =
                    assignedShelf.AllSockets.Find(x => x.SocketIndex == socketUI.SocketIndex && x.BatteryName == socketUI.BatteryName);
                socketUI.Initialize(battery, batteryRack, activeLedColor, inactiveLedColor);
            }
        }

        public void RefreshUI()
        {
            foreach (var socketUI in allBatterySockets)
            {
                if (socketUI.IsEnabled)
                {
                    socketUI.UpdateChargePercent();
                }
            }
        }

        /// <summary>
        /// Returns the first shown entry in list order, or null when all are hidden.
        /// </summary>
        public BatteryRackSocketUI GetFirstActiveSocketBTN()
        {
            foreach (var socketUI in allBatterySockets)
            {
                if (socketUI.IsEnabled)
                {
                    return socketUI;
                }
            }

            return null;
        }

        BatteryRackSocketUI GetSocketUI(string batteryName, int slotIndex) =>
            allBatterySockets.Find(x => x.BatteryName == batteryName && x.SocketIndex == slotIndex);

        private void OnBatteryAddedToShelf(BatteryRackSocket socket, SavableItem battery)
        {
            // Matches by the item's ItemData.Name rather than the socket's BatteryName; if no UI
            // entry matches, socketBtn is null and the next line throws.
            var socketBtn = GetSocketUI(battery.ItemData.Name, socket.SocketIndex);
            socketBtn.EnableSocketUI(true);
            socketBtn.UpdateChargePercent();
        }

        private void OnBatteryRemovedFromShelf(BatteryRackSocket socket, SavableItem battery)
        {
            var socketBtn = GetSocketUI(battery.ItemData.Name, socket.SocketIndex);
            socketBtn.EnableSocketUI(false);
        }
    }
}
