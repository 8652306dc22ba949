/*
 * Abstract base for states run by StateMachine: each caches its GameObject and Transform, and
 * LogicUpdate returns the next state's Type, or null to stay.
 */
using System;
using UnityEngine;

namespace FSM
{
    public abstract class BaseState
    {
        protected GameObject gameObject;
        protected Transform transform;
        public StateMachine FSM;
        public BaseState(GameObject gameObject)
        {
            this.gameObject = gameObject;
            this.transform = gameObject.transform;
        }

        public abstract void OnStateEnter();

        public abstract Type LogicUpdate();

        public abstract void OnStateExit();
    }
}
