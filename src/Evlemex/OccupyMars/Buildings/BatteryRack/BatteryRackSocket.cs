/*
 * One battery slot on a rack. Storing a battery shows its item holder and disables other rack
 * sockets whose colliders fall inside a box around this socket, so overlapping slots cannot be
 * filled at the same time. Removing the battery re-enables exactly the sockets it disabled.
 * Initialize caches the Socket and Collider components and must run before EnableSocket or any
 * battery change.
 */
using System.Collections.Generic;
using Evlemex.OccupyMars.DragBuilder;
using static Evlemex.OccupyMars.Utils.Keys.Values;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.Buildings.BatteryRack
{
    public class BatteryRackSocket : MonoBehaviour
    {
        /// <summary>
        /// Compared against item names by the shelf and the UI when finding sockets.
        /// </summary>
        [SerializeField] private string batteryName;

        [SerializeField] private int socketIndex;
        [SerializeField] private cakeslice.Outline outline;
        [SerializeField] private BatteryRackDeviceCreatedItem deviceCreatedItem;

        /// <summary>
        /// Local-space box that BlockOtherSockets queries and OnDrawGizmosSelected draws.
        /// </summary>
        [Header("Bounds")]
        [SerializeField]
        private Vector3 boundsCenterOffset;
        [SerializeField]
        private Vector3 boundsSize;

        private BatteryRack batteryRack;
        /// <summary>
        /// Null when this socket is not blocking anything; the non-null list doubles as the guard
        /// against blocking twice.
        /// </summary>
        private List<BatteryRackSocket> blockedSockets;
        private UltimateSurvival.Building.Socket socket;
        public Socket Socket => socket;
        public string BatteryName => batteryName;
        private int shelfIndex;
        private bool isEnabled;
        public int ShelfIndex => shelfIndex;
        public int SocketIndex => socketIndex;
        public DragBuilderPart DragBuilderInside { get; private set; }
        public SavableItem BatteryInside { get; private set; }
        public Vector3 BoundsCenterOffset => boundsCenterOffset;
        public Vector3 BoundsSize => boundsSize;
        public bool IsEnabled => isEnabled;
        public BatteryRackDeviceCreatedItem DeviceCreatedItem => deviceCreatedItem;
        private new Collider collider;
        private List<string> batteryNames => BatteryType.GetValues();

        public void SetBatteryInside(SavableItem battery)
        {
            BatteryInside = battery;
            BlockOtherSockets();
            // The item holder is given the battery, so taking from the holder yields this same
            // item.
            deviceCreatedItem.ItemToAdd = battery;
            deviceCreatedItem.gameObject.SetActive(true);
        }

        public void RemoveBatteryInside()
        {
            BatteryInside = null;
            // Skips SetActive when the holder is already inactive or disabled.
            if (deviceCreatedItem.isActiveAndEnabled)
            {
                deviceCreatedItem.gameObject.SetActive(false);
            }
            StopBlockingOtherSockets();
        }


        private void BlockOtherSockets()
        {
            // A second call while already blocking logs an error and keeps the old list, even
            // though SetBatteryInside has already replaced BatteryInside.
            if (blockedSockets != null)
            {
                Debug.LogError("Battery Rack - Already blocking sockets!");
                return;
            }

            blockedSockets = new List<BatteryRackSocket>();

            // The mask contains only the DEFAULT layer, so sockets on other layers are never
            // blocked.
            LayerMask mask = new LayerMask();
            mask |= (1 << Values.LayerValue.DEFAULT);
            // OverlapBox takes half extents, hence the division by 2. For example, a boundsSize of
            // (0.4, 0.2, 0.3) gives (0.2, 0.1, 0.15). The centre offset is scaled by the
            // transform, but the size is not. Trigger colliders count. Results go into a shared
            // buffer, so hitCount is capped by its length.
            int hitCount = Physics.OverlapBoxNonAlloc(transform.position + transform.TransformVector(boundsCenterOffset),
                boundsSize / 2f, GameControllerSecond.MemoryBuffer.OverlapCast, transform.rotation, mask,
                QueryTriggerInteraction.Collide);
            for (int index = 0; index < hitCount; ++index)
            {
                // Unfilled slots in the shared buffer are skipped, as are hits with no
                // BatteryRackSocket.
                if (GameControllerSecond.MemoryBuffer.OverlapCast[index] != null)
                {
                    BatteryRackSocket otherSocket = GameControllerSecond.MemoryBuffer.OverlapCast[index]
                        .GetComponent<BatteryRackSocket>();
                    if (!(otherSocket == null))
                    {
                        blockedSockets.Add(otherSocket);
                    }
                }
            }
            // Sockets are disabled only after the whole hit list has been collected.
            foreach (BatteryRackSocket blockedSocket in this.blockedSockets)
            {
                blockedSocket.EnableSocket(false);
            }
        }

        private void StopBlockingOtherSockets()
        {
            // Does nothing when this socket is not blocking.
            if (blockedSockets == null) return;
            foreach (BatteryRackSocket blockedSocket in blockedSockets)
            {
                blockedSocket.EnableSocket(true);
            }

            // Resetting to null allows BlockOtherSockets to run again for the next battery.
            blockedSockets = null;
        }

        public void EnableSocket(bool enable)
        {
            // Outline, collider and isEnabled change together, while notSnap is set to false
            // whether the socket is being enabled or disabled.
            outline.enabled = enable;
            collider.enabled = enable;
            isEnabled = enable;
            socket.notSnap = false;
        }

        public void Initialize(int shelfIndex)
        {
            this.shelfIndex = shelfIndex;
            socket = GetComponent<UltimateSurvival.Building.Socket>();
            batteryRack = GetComponentInParent<BatteryRack>();
            collider = GetComponent<Collider>();
            EnableSocket(true);
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.blue;
            // Scaling the matrix by the full boundsSize turns the unit cube into the same box that
            // OverlapBox receives as half extents.
            Gizmos.matrix = Matrix4x4.TRS(transform.position + transform.TransformVector(boundsCenterOffset),
                transform.rotation, boundsSize);
            Gizmos.DrawWireCube(Vector3.zero, Vector3.one);
        }
    }
}
