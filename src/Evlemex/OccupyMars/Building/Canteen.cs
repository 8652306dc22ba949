/*
 * Lets a canteen building charge the player's suit from its power device when there is enough
 * power, and shows a low-priority no-power message otherwise. It also lowers a socket's
 * placed-piece count when an upgrade attached to that socket is removed.
 */
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.UI.Notification;
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

namespace Evlemex.OccupyMars.Building
{
    /// <summary>
    /// Uses SinglePowerDevice to charge suit.
    /// Also updates socket counts when an upgrade is removed.
    /// </summary>
    public class Canteen : MonoBehaviour, BuildingRoomSystem.IErrorOffsetSnapper
    {
        public float PositionOffsetError { get => positionOffsetError; set => positionOffsetError = value; }
        public float RotationOffsetError { get => rotationOffsetError; set => rotationOffsetError = value; }

        [SerializeField] float positionOffsetError = 0.01f;

        [SerializeField] float rotationOffsetError = 0.01f;

        [SerializeField] private SinglePowerDevice siglePowerDevice;

        public void StartChargingSuit()
        {
            // Without an assigned power device the call does nothing.
            if (!siglePowerDevice) return;

            // Only the first device listed in the power device's section is checked for enough
            // power.
            if (siglePowerDevice.section.deviceInSection[0].isEnoughValue())
            {
                siglePowerDevice.startChargingSuit();
            }
            else
            {
                MonoSingleton<NotificationController>.Instance.PushConsoleMessage(
                    Language.Get(KeyTranslation.NoPower),
                    Values.NotificationValue.LOW_PRIORITY,
                    true,
                    default(UnityEngine.Color),
                    16,
                    InfoPanelManager.MType.Info
                );
            }
        }

        public void onUpgradeDeath(BuildingPiece _build)
        {
            Socket[] sockets = GetComponentsInChildren<Socket>();

            foreach (Socket socket in sockets)
            {
                Socket.PieceOffset offset;
                // A socket matches when it has an offset for the removed piece's name, and that
                // offset, converted to world space by the socket's transform, lands within
                // PositionOffsetError of the piece (under 0.01 units by default). Only the first
                // match is decremented.
                if (socket.GetPieceOffsetByName(_build.Name, out offset)
                    && Vector3.Distance(_build.transform.position, socket.transform.position + socket.transform.TransformVector(offset.PositionOffset)) < PositionOffsetError)
                {
                    socket.howManyPieceIsPlaced--;

                    return;
                }
            }
        }
    }
}
