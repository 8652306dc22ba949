/*
 * Extends IPreGameListener with callbacks for the seed value changing and its editing ending.
 */
using Evlemex.OpenCoop;

namespace Evlemex.OccupyMars.MarsCoop
{
    public interface MarsCoopIPreGameListener : IPreGameListener
    {
        void OnSeedValueChanged();

        void OnSeedValueEndEdit();
    }
}
