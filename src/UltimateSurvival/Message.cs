/*
 * A lightweight event: listeners are kept in the order they were added, and Send calls each one,
 * with or without an argument. Send loops over a copy of the list, so a listener may add or remove
 * listeners during a send without breaking the loop; such changes take effect from the next send.
 * Null listeners are refused, a listener added twice is called twice, and RemoveListener drops
 * only its first occurrence.
 */
using System;
using System.Collections.Generic;

namespace UltimateSurvival
{
    /// <summary>
    /// A notice sent to every listener.
    /// </summary>
    public class Message
    {
        private readonly List<Action> m_Listeners = new List<Action>();

        public void AddListener(Action listener) { if (listener != null) m_Listeners.Add(listener); }
        public void RemoveListener(Action listener) { m_Listeners.Remove(listener); }

        public void Send()
        {
            foreach (var listener in m_Listeners.ToArray())
                listener();
        }
    }

    public class Message<T>
    {
        private readonly List<Action<T>> m_Listeners = new List<Action<T>>();

        public void AddListener(Action<T> listener) { if (listener != null) m_Listeners.Add(listener); }
        public void RemoveListener(Action<T> listener) { m_Listeners.Remove(listener); }

        public void Send(T message)
        {
            foreach (var listener in m_Listeners.ToArray())
                listener(message);
        }

        /// <summary>Same as Send(T), for callers that name the argument's type.</summary>
        public void Send<TMessage>(TMessage message) where TMessage : T
        {
            Send((T)message);
        }
    }
}
