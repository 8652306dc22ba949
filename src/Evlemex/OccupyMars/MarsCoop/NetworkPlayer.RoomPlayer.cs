using Evlemex.OpenCoop.MirrorAsset;

namespace Evlemex.OccupyMars.MarsCoop
{
    public partial class NetworkPlayer
    {
        /// <summary>
        /// The avatar's room player, under the base type the local player drives.
        /// </summary>
        public PyramidNetworkRoomPlayer PyramidNetworkRoomPlayer => evlemexNetworkRoomPlayer;
    }
}
