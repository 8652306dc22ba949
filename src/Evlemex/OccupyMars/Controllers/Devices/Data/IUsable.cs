/*
 * Contract for a device that a handler user can connect to and use. It builds on the
 * restricted-use and pivot contracts and adds use time, a can-use check, an end-of-use check,
 * termination and disconnection, plus hooks for lost connection and parameter reset.
 */
using Evlemex.OccupyMars.Controllers.Additional.Properties;
using Evlemex.OccupyMars.Controllers.Handlers.Data;

namespace Evlemex.OccupyMars.Controllers.Devices.Data
{
    public interface IUsable : IUsableRestricted, IPivot
    {
        float UseTime { get; }

        void Use();

        bool CanBeUsed();

        void Terminate();

        void Disconnect();

        void SaveUseTime();

        bool ShouldEndUse();

        void OnLostConnection();

        void OnResetParameters();

        void Connect(IHandlerUser newUser);
    }
}
