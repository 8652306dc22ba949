using System;
using Zenject;

namespace Pyramid.States
{
    /// <summary>
    /// Makes a state whose controller is the one the container binds to TController.
    /// </summary>
    public abstract class ControllerStateFactory<TController> : IStateFactory where TController : IInitializable, IDisposable
    {
        public IState Create(DiContainer container)
        {
            TController controller = container.Resolve<TController>();
            return new ControllerState(controller, controller);
        }
    }
}
