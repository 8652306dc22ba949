/*
 * Contract for a rover controller: camera lock, connection state, mode switching and an end-of-use
 * call.
 */
namespace Evlemex.OccupyMars.Controllers.Additional
{
    public interface IRoverController
    {
        bool LockedCamera { get; set; }

        bool DeviceConnected { get; }

        void ChangeMode();

        void OnEndUsage();
    }
}
