namespace Pyramid.States
{
    /// <summary>
    /// A state of a <see cref="StateMachine"/>: entered when it becomes the current state, exited
    /// when another is pushed over it or it completes.
    /// </summary>
    public interface IState
    {
        void Enter();

        void Exit();
    }
}
