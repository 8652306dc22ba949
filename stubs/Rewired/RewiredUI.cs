// Stand-in for Rewired's Control Mapper canvas scaler (Rewired.UI.ControlMapper): a CanvasScaler that can be refreshed on demand (needs the UI stand-in).
using UnityEngine.UI;

namespace Rewired.UI.ControlMapper
{
    public class CanvasScalerExt : CanvasScaler
    {
        /// <summary>Applies the scale settings now; the stand-in scaler holds no pending layout, so there is nothing left to apply.</summary>
        public void ForceRefresh() { }
    }
}
