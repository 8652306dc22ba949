namespace Evlemex.OpenCoop.MirrorAsset
{
    /// <summary>
    /// Knows the local client's room player, through which objects ask the server for authority.
    /// </summary>
    public class PyramidNetworkRoomManager : PyramidNetworkManager
    {
        public PyramidNetworkRoomPlayer LocalPlayer { get; internal set; }
    }
}
