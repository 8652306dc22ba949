using System;
using Zenject;

namespace Pyramid.States
{
    /// <summary>
    /// A state run by one controller: entering initializes it, exiting disposes it.
    /// </summary>
    public class ControllerState : IState
    {
        private readonly IInitializable initializable;
        private readonly IDisposable disposable;

        public ControllerState(IInitializable initializable, IDisposable disposable)
        {
            this.initializable = initializable;
            this.disposable = disposable;
        }

        public void Enter()
        {
            initializable.Initialize();
        }

        public void Exit()
        {
            disposable.Dispose();
        }
    }
}
