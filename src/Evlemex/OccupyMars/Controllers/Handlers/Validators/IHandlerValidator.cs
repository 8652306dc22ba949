/*
 * Declares two boolean checks on a handler and device pair: whether they belong together, and
 * whether they are within the free-use maximum distance.
 */
using Evlemex.OccupyMars.Controllers.Devices;

namespace Evlemex.OccupyMars.Controllers.Handlers.Validators
{
    public interface IHandlerValidator
    {
        bool IsBelonging(ControllerHandler handler, ControllerDevice device);
        bool IsInMaxDistanceToFreeUse(ControllerHandler handler, ControllerDevice device);
    }
}
