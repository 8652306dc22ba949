/*
 * Tracks which power usage controller was built into which socket under this object. When Awake
 * runs, each child Socket gets a SocketListener that forwards its after-build event along with the
 * socket itself. Pieces that carry a DevicePowerUsageController are recorded per socket and
 * announced through OnNewPowerUsageControllerAdded. The listeners are detached again on destroy.
 */
using System;
using System.Collections.Generic;
using UltimateSurvival.Building;
using UnityEngine;

namespace Evlemex.OccupyMars.ElecSubsSystem.Electricity
{
    public class PowerUsageControllersSockets : MonoBehaviour
    {
        private Socket[] allSockets;
        private List<SocketListener> socketListeners = new List<SocketListener>();
        private Dictionary<Socket, DevicePowerUsageController> powerUsageControllers = new Dictionary<Socket, DevicePowerUsageController>();

        public event Action<DevicePowerUsageController, Socket> OnNewPowerUsageControllerAdded;

        private void Awake()
        {
            allSockets = GetComponentsInChildren<Socket>();
            foreach (Socket socket in allSockets)
            {
                SocketListener listener = new SocketListener(socket, onSomethingBuiltInSocket);
                socketListeners.Add(listener);
            }
        }

        /// <summary>
        /// Pieces without a controller are ignored. A later build into the same socket replaces the
        /// earlier entry and raises the event again.
        /// </summary>
        public void onSomethingBuiltInSocket(BuildingPiece piece, Socket socket)
        {
            DevicePowerUsageController powerUsageController = piece.GetComponent<DevicePowerUsageController>();
            if (powerUsageController == null)
                return;

            if (powerUsageControllers.ContainsKey(socket))
                powerUsageControllers[socket] = powerUsageController;
            else
                powerUsageControllers.Add(socket, powerUsageController);

            OnNewPowerUsageControllerAdded?.Invoke(powerUsageController, socket);
        }

        public DevicePowerUsageController GetPowerUsageControllerOnSocket(Socket socket)
        {
            if (powerUsageControllers.TryGetValue(socket, out DevicePowerUsageController controller) == false)
                return null;
            return controller;
        }

        /// <summary>
        /// Linear scan over the mapping that returns the first socket holding this controller, or
        /// null if there is none.
        /// </summary>
        public Socket GetSocketAssignedToPowerUsageController(DevicePowerUsageController controller)
        {
            foreach (KeyValuePair<Socket, DevicePowerUsageController> pair in powerUsageControllers)
            {
                if (pair.Value == controller)
                    return pair.Key;
            }
            return null;
        }

        private void OnDestroy()
        {
            foreach (SocketListener listener in socketListeners)
            {
                listener?.OnDestroy();
            }
        }

        /// <summary>
        /// DoAfterBuilding supplies only the piece, so each wrapper adds the socket it was created
        /// for before calling the shared handler.
        /// </summary>
        private class SocketListener
        {
            public Socket AssignedSocket;
            private Action<BuildingPiece, Socket> onSomethingBuiltInSocketListener;

            public SocketListener(Socket socket, Action<BuildingPiece, Socket> onBuiltInSocketAction)
            {
                this.AssignedSocket = socket;
                this.onSomethingBuiltInSocketListener = onBuiltInSocketAction;
                AssignedSocket.DoAfterBuilding.AddListener(onSomethingBuiltInSocket);
            }

            /// <summary>
            /// Skipped when the socket is already destroyed, since Unity's null check is true for
            /// destroyed objects. A fresh delegate to the same instance method compares equal, so
            /// the listener that was added is the one removed.
            /// </summary>
            public void OnDestroy()
            {
                if (AssignedSocket != null)
                    AssignedSocket.DoAfterBuilding.RemoveListener(onSomethingBuiltInSocket);
            }

            private void onSomethingBuiltInSocket(BuildingPiece piece)
            {
                onSomethingBuiltInSocketListener?.Invoke(piece, AssignedSocket);
            }
        }
    }
}
