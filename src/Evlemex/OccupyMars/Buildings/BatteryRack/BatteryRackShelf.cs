/*
 * Manages one shelf of a battery rack. It initialises the shelf's sockets with its index, places
 * batteries into sockets, and raises OnBatteryAddedToShelf and OnBatteryRemovedFromShelf, which
 * BatteryRackShelfUI listens to. Batteries arrive either by socket index or by being dropped from
 * a drag builder. Removal is driven by each socket's item holder raising OnItemTaken. The rover
 * socket refuses a dropped battery while any suit socket holds one.
 */
using Evlemex.OccupyMars.DragBuilder;
using System.Collections.Generic;
using static Evlemex.OccupyMars.Utils.Keys.Values;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;

namespace Evlemex.OccupyMars.Buildings.BatteryRack
{
    public class BatteryRackShelf : MonoBehaviour
    {
        /// <summary>
        /// Passed to every socket in Initialize.
        /// </summary>
        [SerializeField] private int shelfIndex;

        [Space(20)][SerializeField] private List<BatteryRackSocket> allSockets;

        [SerializeField]
        private List<BatteryRackSocket> suitSockets = new List<BatteryRackSocket>();

        [SerializeField] private BatteryRackSocket roverSocket;

        private BatteryRack batteryRack;
        private Dictionary<BatteryRackSocket, List<BatteryRackSocket>> blockedSocketsDict = new Dictionary<BatteryRackSocket, List<BatteryRackSocket>>();
        private List<BatteryRackSocket> populatedSockets = new List<BatteryRackSocket>();
        public int ShelfIndex => shelfIndex;
        public List<BatteryRackSocket> AllSockets => allSockets;

        public event System.Action<BatteryRackSocket, SavableItem> OnBatteryAddedToShelf;
        public event System.Action<BatteryRackSocket, SavableItem> OnBatteryRemovedFromShelf;

        /// <summary>
        /// Must run before batteries are added, because each socket's Initialize caches the
        /// Collider and Socket components that blocking and EnableSocket rely on.
        /// </summary>
        public void Initialize(BatteryRack batteryRack)
        {
            this.batteryRack = batteryRack;
            foreach (var socket in allSockets)
            {
                socket.Initialize(shelfIndex);
            }
        }

        /// <summary>
        /// Returns the first socket in allSockets order that is enabled and has a matching
        /// BatteryName, or null if there is none.
        /// </summary>
        public BatteryRackSocket GetFirstEmptySocket(string batteryName)
        {
            foreach (var socket in allSockets)
            {
                if (socket.BatteryName == batteryName && socket.IsEnabled)
                {
                    return socket;
                }
            }

            return null;
        }

        public void AddBatteryToShelf(int socketIndex, SavableItem battery)
        {
            // Find returns null when no socket matches both name and index; the overload below
            // then throws NullReferenceException at SetBatteryInside.
            var socket = allSockets.Find(x => x.BatteryName == battery.Name && x.SocketIndex == socketIndex);
            AddBatteryToShelf(socket, battery);
        }

        public void AddBatteryToShelf(BatteryRackSocket socket, SavableItem battery)
        {
            // For the rover socket, notSnap is reset to false when any suit socket already holds a
            // battery.
            if (socket == roverSocket)
            {
                //check if any suit is in rover socket && set notSnap off
                foreach (var suitSocket in suitSockets)
                {
                    if (suitSocket.BatteryInside != null)
                    {
                        roverSocket.Socket.notSnap = false;
                        break;
                    }
                }
            }
            socket.SetBatteryInside(battery);
            // Subscribing here and unsubscribing in RemoveBatteryFromShelf keeps one handler per
            // stored battery; adding twice to the same socket without a removal in between
            // subscribes twice.
            socket.DeviceCreatedItem.OnItemTaken += onDeviceCreatedItemRemovedFromShelf;
            OnBatteryAddedToShelf?.Invoke(socket, battery);
        }

        public void RemoveBatteryFromShelf(BatteryRackSocket socket)
        {
            // The battery is read before RemoveBatteryInside clears it, so listeners still receive
            // the removed item.
            var battery = socket.BatteryInside;
            socket.DeviceCreatedItem.OnItemTaken -= onDeviceCreatedItemRemovedFromShelf;
            socket.RemoveBatteryInside();
            OnBatteryRemovedFromShelf?.Invoke(socket, battery);
        }

        public void onDeviceCreatedItemRemovedFromShelf(BatteryRackDeviceCreatedItem item)
        {
            RemoveBatteryFromShelf(item.BatteryRackSocket);
        }

        public void onBatteryAddedInDragBuilderSocket(int socketId, DragBuilderPart dragBuilderPart,
            IDragBuilder dragBuilder)
        {
            // socketId indexes the drag builder's socket list, and the socket's GameObject must
            // carry a BatteryRackSocket.
            var socket = dragBuilder.GetSockets()[socketId].Socket.GetComponent<BatteryRackSocket>();
            if (socket == null)
            {
                Debug.LogError("socket null");
                return;
            }

            // When the drop is refused, the dragged part is neither destroyed nor stored.
            if (SomethingBlocksRoverBattery(socket))
            {
                //suit in rover socket block it
                return;
            }
        
            var battery = dragBuilderPart.ItemToAdd;
            Destroy(dragBuilderPart.gameObject);
            AddBatteryToShelf(socket, battery);
        }

        /// <summary>
        /// Returns true only for the rover socket while any suit socket holds a battery. Along the
        /// way it sets the rover's notSnap to false when blocked and true when free; other sockets
        /// return false without any change.
        /// </summary>
        private bool SomethingBlocksRoverBattery(BatteryRackSocket socket)
        {
            //check if is in rover Socket
            if (socket == roverSocket)
            {
                //check if any suit is in rover socket
                foreach (var suitSocket in suitSockets)
                {
                    if (suitSocket.BatteryInside != null)
                    {
                        roverSocket.Socket.notSnap = false;
                        return true;
                    }
                }

                roverSocket.Socket.notSnap = true;
            }

            return false;
        }
    }
}
