/*
 * Covariant getter, so an IHandlerGetter of a derived handler also serves as
 * IHandlerGetter<ControllerHandler>.
 */
using Evlemex.OccupyMars.Controllers.Handlers;

namespace Evlemex.OccupyMars.Controllers.Handlers.Getters
{
    public interface IHandlerGetter<out TController> where TController : ControllerHandler
    {
        TController GetController();
    }
}
