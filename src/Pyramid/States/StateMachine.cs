using System.Collections.Generic;

namespace Pyramid.States
{
    /// <summary>
    /// A stack of states of which only the top one is entered. Pushing exits the current state and
    /// enters the new one; completing exits the current state and enters the one below again.
    /// </summary>
    public class StateMachine
    {
        private readonly List<IState> states = new List<IState>();

        public IState CurrentState => states.Count == 0 ? null : states[states.Count - 1];

        public int Count => states.Count;

        public void Push(IState state)
        {
            IState previous = CurrentState;
            states.Add(state);
            previous?.Exit();
            // A state may push or complete while it is entered; it is entered only if still on top.
            if (CurrentState == state)
            {
                state.Enter();
            }
        }

        public void CompleteCurrentState()
        {
            IState current = CurrentState;
            if (current == null)
            {
                return;
            }

            states.RemoveAt(states.Count - 1);
            current.Exit();
            CurrentState?.Enter();
        }

        public void Clear()
        {
            IState current = CurrentState;
            states.Clear();
            current?.Exit();
        }
    }
}
