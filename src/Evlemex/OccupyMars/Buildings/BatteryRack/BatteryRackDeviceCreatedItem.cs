/*
 * Item holder on a rack socket that raises OnItemTaken when the player interacts with it, so the
 * shelf can release that socket. Its BatteryRackSocket is looked up in the parent hierarchy on
 * first access and then cached.
 */
using UltimateSurvival;

namespace Evlemex.OccupyMars.Buildings.BatteryRack
{
    public class BatteryRackDeviceCreatedItem : DeviceCreatedItem
    {
        private BatteryRackSocket batteryRackSocket;
        public BatteryRackSocket BatteryRackSocket
        {
            get
            {
                if (batteryRackSocket == null)
                {
                    batteryRackSocket = GetComponentInParent<BatteryRackSocket>();
                }
                return batteryRackSocket;
            }
        }

        public event System.Action<BatteryRackDeviceCreatedItem> OnItemTaken;

        public override void OnInteract(PlayerEventHandler player)
        {
            base.OnInteract(player);
            if (LastCreatedObject != null)
            {
                // At interaction start the event fires only when the base call left a
                // LastCreatedObject; at interaction end it fires unconditionally.
                OnItemTaken?.Invoke(this);
            }
        }

        public override void OnInteractEnd(PlayerEventHandler player)
        {
            base.OnInteractEnd(player);
            OnItemTaken?.Invoke(this);
        }
    }
}
