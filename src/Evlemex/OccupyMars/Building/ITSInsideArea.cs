/*
 * Inside area for a building with an inner and an outer door. It reports fixed radiation
 * protection and tracks an open state that callers set through onDoorOpenClose. OnDoorInteraction
 * links the two doors, so using one while the other is open also triggers the other.
 */
using Evlemex.OccupyMars.Helpfull;
using Evlemex.OccupyMars.Utils;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

namespace Evlemex.OccupyMars.Building
{
    public class ITSInsideArea : InsideArea
    {
        [SerializeField] OccPortalToogleDelayer doorOutside;
        [SerializeField] OccPortalToogleDelayer doorInside;

        bool doorOpened = true;
        DoOnInteract interactableDoorOutside;
        DoOnInteract interactableDoorInside;

        public override float RadiationProtection { get => 65; }

        private void Start()
        {
            // Caches each door's DoOnInteract so OnDoorInteraction can trigger it for the local
            // player.
            interactableDoorOutside = doorOutside.GetComponent<DoOnInteract>();
            interactableDoorInside = doorInside.GetComponent<DoOnInteract>();

            OxygenDevice.setActualStore(OxygenDevice.lastStoredValue);
        }
        public override void onDoorOpenClose(bool opened)
        {
            // Repeated reports of the same state are ignored, so the helmet GUI refresh and the
            // damage check run only on a change.
            if (doorOpened == opened)
                return;
            doorOpened = opened;
            GameControllerSecond.helmetGUI.PlayerStateChange();
            // Opening while the player has no helmet and the dying conditions hold applies -10000
            // health as suffocation damage.
            if (opened && !MonoSingleton<GameControllerSecond>.Instance.PlayerHasHelmet && MonoSingleton<PlayerOxygenUsage>.Instance.CheckRemoveHelmetDyingConditions())
                GameController.LocalPlayer.ChangeHealth.Try(GameControllerSecond.MemoryBuffer.HealthEventData.Set(-10000f), EntityEventHandler.DamageType.Suffocation);
        }

        public override bool DoorOpened()
        {
            return doorOpened;
        }

        public bool OutsideDoorOpened() { return doorOutside.occPort.open; }

        public void OnDoorInteraction(OccPortalToogleDelayer door)
        {
            if (door == doorInside)
            {
                if (doorOutside.occPort.open)
                {
                    interactableDoorOutside.OnInteract(GameController.LocalPlayer);
                }
            }
            else if (door == doorOutside)
            {
                if (doorInside.occPort.open)
                {
                    interactableDoorInside.OnInteract(GameController.LocalPlayer);
                }
            }
        }
    }
}
