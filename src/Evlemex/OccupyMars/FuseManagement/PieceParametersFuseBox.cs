/*
 * Serializable fuse-box link for a building piece: it pairs sockets with power directions and
 * decides whether power may pass through a given socket. A socket passes only when both the box's
 * fuse at index 0 and the fuse for that socket's direction are undamaged, seated and switched on.
 * Initialization and outside switching are forwarded to the FusePanel.
 */
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;
using UltimateSurvival.Building;
using UltimateSurvival.SaveSystem;
using Zenject;
using UltimateSurvivalMod;
using VehicleBehaviour;
using Evlemex.Iventory;

namespace Evlemex.OccupyMars.FuseManagement
{
    [System.Serializable]
    public class PieceParametersFuseBox : IFusePanel
    {
        [SerializeField] private FusePanel fusePanel;
        [SerializeField] private List<FuseDirection> fuseDirections;

        public FusePanel FusePanel => fusePanel;
        public List<FuseDirection> FuseDirections => fuseDirections;
        [System.Serializable]
        public class FuseDirection
        {
            [SerializeField] private PowerDirection powerDirection;
            [SerializeField] private Socket socket;
            public PowerDirection PowerDirection => powerDirection;
            public Socket Socket => socket;
        }
        protected List<PowerDirection> GetDirections()
        {
            List<PowerDirection> directions = new List<PowerDirection>();
            foreach (var fuseDirection in FuseDirections) directions.Add(fuseDirection.PowerDirection);
            return directions;
        }
        protected PowerDirection GetPowerDirectionBySocket(Socket socket)
        {
            foreach (var fuseDirection in FuseDirections) if (socket == fuseDirection.Socket) return fuseDirection.PowerDirection;
            // Sockets not listed in fuseDirections map to None.
            return PowerDirection.None;
        }
        public void InitFuse(FuseBox.EventAfterChange eventToPin, bool _isOnStartAllFusesAreRequied)
        {
            // Passes the box's full fuse count along with the listed directions.
            fusePanel.InitFuse(GetDirections(), eventToPin, _isOnStartAllFusesAreRequied, fusePanel.FuseBox.fuses.Length);
        }
        public void SwitchFuseAction(int fuseId)
        {
            fusePanel.FuseSwitchActionByOutside(fuseId);
        }
        protected bool CheckCanBeConnectedToSection(Socket socket)
        {
            if (fusePanel.FuseBox.fuses[0].damaged == true ||
                fusePanel.FuseBox.fuses[0].IsInSlot() == false ||
                fusePanel.FuseBox.fuses[0].fuseSwitch.IsOn == false)
                return false;
            // The result is used without a null check, so every socket reaching here needs a
            // matching fuse.
            Fuse fuse = fusePanel.FuseBox.GetFuseByDirection(GetPowerDirectionBySocket(socket));
            if (fuse.damaged == true ||
                fuse.IsInSlot() == false ||
                fuse.fuseSwitch.IsOn == false)
                return false;
            return true;
        }
        public bool HasFuse()
        {
            return fusePanel != null;
        }
        /// <summary>
        /// Both pieces must pass. A piece without a FusePanel passes any socket, so a panel-less
        /// piece joined to one whose index-0 fuse is off gives false.
        /// </summary>
        public static bool CheckIsConnectionBetweenPieces(PieceParameters firstPiece, Socket firstSocket, PieceParameters secondPiece, Socket secondSocket)
        {
            if (!firstPiece.PieceParametersFuseBox.FusePanel || firstPiece.PieceParametersFuseBox.CheckCanBeConnectedToSection(firstSocket))
            {
                if (!secondPiece.PieceParametersFuseBox.FusePanel || secondPiece.PieceParametersFuseBox.CheckCanBeConnectedToSection(secondSocket)) return true;
            }
            return false;
        }
    } 
}
