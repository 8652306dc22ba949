using Pyramid.States;
using UnityEngine;
using Zenject;

namespace Evlemex.OpenCoop.States
{
    /// <summary>
    /// The scene's <see cref="IRoot"/>: starts in the main menu state and keeps the states the menus
    /// open on a <see cref="StateMachine"/>. Leaving the scene exits the current state.
    /// </summary>
    public class RootFacade : MonoBehaviour, IRoot
    {
        private readonly StateMachine stateMachine = new StateMachine();

        private DiContainer container;

        [Inject]
        public void Inject(DiContainer container)
        {
            this.container = container;
        }

        private void Start()
        {
            CreateNewState<MainMenuStateFactory>();
        }

        public void CreateNewState<TFactory>() where TFactory : IStateFactory, new()
        {
            stateMachine.Push(new TFactory().Create(container));
        }

        public void CompleteCurrentState()
        {
            stateMachine.CompleteCurrentState();
        }

        private void OnDestroy()
        {
            stateMachine.Clear();
        }
    }
}
