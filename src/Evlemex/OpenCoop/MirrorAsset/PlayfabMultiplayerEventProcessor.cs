using UnityEngine;

namespace Evlemex.OpenCoop.MirrorAsset
{
    /// <summary>
    /// Where the co-op takes PlayFab multiplayer's events in free play; the co-op manager turns it
    /// off outside free play. (The PlayFab stand-in delivers its events each frame by itself.)
    /// </summary>
    public class PlayfabMultiplayerEventProcessor : MonoBehaviour
    {
    }
}
