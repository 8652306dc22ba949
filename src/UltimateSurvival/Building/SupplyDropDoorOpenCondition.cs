/*
 * Locks a door until the piece's vitals show damage, and tells a player who tries too early to
 * grind the container.
 */
using DuloGames.UI;
using Mirror;
using Evlemex.OpenCoop;
using Evlemex.OccupyMars.UI.Notification;
using UltimateSurvivalMod;
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;


namespace UltimateSurvival.Building
{
    public class SupplyDropDoorOpenCondition : DoorOpenCondition
    {
        [SerializeField] private PieceVitals vitals;

        public override bool CanOpenDoor(PlayerEventHandler player)
        {
            // The door opens only below 95 percent of maximum health; with m_MaxHealth 200, health
            // must drop under 190.
            return vitals.Entity.Health.Get() < vitals.m_MaxHealth * 0.95f;
        }

        public override void OnFailedToOpenDoor(PlayerEventHandler player)
        {
            NotificationController.Instance.PushConsoleMessage("The door is locked, grind a container to unlock it", Values.NotificationValue.LOW_PRIORITY, false, default(Color), 16, InfoPanelManager.MType.Info);
        }
    }
}
