using Pyramid.States;

namespace Evlemex.OpenCoop
{
    /// <summary>
    /// The co-op menus' state machine as the controllers see it.
    /// </summary>
    public interface IRoot
    {
        void CreateNewState<TFactory>() where TFactory : IStateFactory, new();

        void CompleteCurrentState();
    }
}
