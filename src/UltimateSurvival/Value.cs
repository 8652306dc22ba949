using System;
using System.Collections.Generic;

namespace UltimateSurvival
{
    /// <summary>
    /// A value that tells its listeners when it changes. The value before the last change is kept (GetLastValue).
    /// </summary>
    public class Value<T>
    {
        private T m_CurrentValue;
        private T m_LastValue;
        private readonly List<Action> m_Listeners = new List<Action>();

        public Value(T initialValue)
        {
            m_CurrentValue = initialValue;
            m_LastValue = initialValue;
        }

        public void AddChangeListener(Action callback)
        {
            if (callback != null)
                m_Listeners.Add(callback);
        }

        public void RemoveChangeListener(Action callback)
        {
            m_Listeners.Remove(callback);
        }

        public T Get()
        {
            return m_CurrentValue;
        }

        public T GetLastValue()
        {
            return m_LastValue;
        }

        public bool Is(T value)
        {
            return EqualityComparer<T>.Default.Equals(m_CurrentValue, value);
        }

        /// <summary>
        /// Listeners are told only when the new value differs from the current one.
        /// </summary>
        public void Set(T value)
        {
            bool changed = !Is(value);
            m_LastValue = m_CurrentValue;
            m_CurrentValue = value;
            if (changed)
                Notify();
        }

        /// <summary>
        /// Listeners are told even when the value stays the same.
        /// </summary>
        public void SetAndForceUpdate(T value)
        {
            m_LastValue = m_CurrentValue;
            m_CurrentValue = value;
            Notify();
        }

        /// <summary>
        /// Stores the value without telling the listeners.
        /// </summary>
        public void SetAndDontUpdate(T value)
        {
            m_LastValue = m_CurrentValue;
            m_CurrentValue = value;
        }

        private void Notify()
        {
            foreach (var listener in m_Listeners.ToArray())
                listener();
        }
    }
}
