/*
 * Runs a set of BaseState objects keyed by their Type on a MonoBehaviour. Initialize must be
 * called first: it links every state to this machine, stores the dictionary and enters the
 * starting state. After that, each Update polls the current state's LogicUpdate and switches when
 * it returns another type, calling OnStateExit on the old state and then OnStateEnter on the new
 * one. Two public string fields mirror the current and previous state names for the Inspector.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FSM
{
    public class StateMachine : MonoBehaviour
    {
        public string currentStateDebug, previousStateDebug;
        private BaseState currentState;
        private BaseState previousState;
        private Dictionary<System.Type, BaseState> availableStates;
        public BaseState CurrentState { get => currentState;}
        /// <summary>
        /// Falls back to the dictionary's first value until a real transition has happened, so
        /// Initialize must have run, or availableStates is still null.
        /// </summary>
        public BaseState PreviousState { get 
        {
            if(previousState == null)
            {
                previousState = availableStates.Values.First();
            }

            return previousState;
        }}
        public Dictionary<System.Type, BaseState> AvailableStates { get => availableStates; }
        public void Initialize(BaseState startingState, Dictionary<System.Type, BaseState> states)
        {
            foreach(BaseState state in states.Values)
            {
                state.FSM = this;
            }
            availableStates = states;
            currentState = startingState;
            startingState.OnStateEnter();
        }

        private void Update()
        {
            // Uses the first registered state when none is current, without calling its
            // OnStateEnter.
            if (currentState == null)
            {
                currentState = availableStates.Values.First();
            }

            var nextState = currentState.LogicUpdate();

            if (nextState != null)
            {
                ChangeState(nextState);
            }
            UpdateDebug();
        }

        public void ChangeState(System.Type nextState)
        {
            Debug.LogError($"=== {GetType()}.ChangeState() currentstate: {currentState}; nextState: {nextState}");
            // A request for the state already current is ignored, so exit and enter don't rerun. A
            // type missing from availableStates throws at the lookup, after the old state's
            // OnStateExit has already run.
            if (nextState != null && nextState != currentState.GetType())
            {
                previousState = currentState;
                currentState.OnStateExit();
                currentState = availableStates[nextState];
                currentState.OnStateEnter();
            }
        }


        private void UpdateDebug()
        {
            if(currentState != null)
            {
                currentStateDebug = currentState.GetType().Name;
            }
            else
            {
                currentStateDebug = ""; 
            }
            
            if(previousState != null)
            {
                previousStateDebug = previousState.GetType().Name;
            }
            else
            {
                previousStateDebug = "";
            }
        }
       
    }
}
