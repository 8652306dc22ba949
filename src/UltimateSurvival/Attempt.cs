/*
 * Four variants, taking zero to three arguments, share one shape: a single replaceable tryer and a
 * list of listeners. Try calls the tryer with the arguments. Only when it returns true does Try
 * pass the same arguments to every listener, in the order added, and then return true.
 */
using System;
using System.Collections.Generic;

namespace UltimateSurvival
{
    /// <summary>
    /// A one-off action. The tryer does the work and answers whether it went through; the listeners hear
    /// only of attempts that went through. With no tryer set nothing can do it, so Try answers false.
    /// </summary>
    public class Attempt
    {
        /// <summary>
        /// SetTryer replaces any earlier tryer; there is only one at a time.
        /// </summary>
        private Func<bool> m_Tryer;
        private readonly List<Action> m_Listeners = new List<Action>();

        public void SetTryer(Func<bool> tryer) { m_Tryer = tryer; }
        /// <summary>
        /// Null listeners are dropped, and the same listener added twice runs twice.
        /// </summary>
        public void AddListener(Action listener) { if (listener != null) m_Listeners.Add(listener); }
        /// <summary>
        /// Removes one occurrence, the earliest; a listener that was never added is ignored.
        /// </summary>
        public void RemoveListener(Action listener) { m_Listeners.Remove(listener); }

        public bool Try()
        {
            if (m_Tryer == null || !m_Tryer())
                return false;
            // Iterating a copy lets a listener add or remove listeners during the call without
            // breaking the loop. Such changes take effect from the next Try.
            foreach (var listener in m_Listeners.ToArray())
                listener();
            return true;
        }
    }

    /// <summary>
    /// Same as Attempt, passing one argument to the tryer and the listeners.
    /// </summary>
    public class Attempt<T>
    {
        private Func<T, bool> m_Tryer;
        private readonly List<Action<T>> m_Listeners = new List<Action<T>>();

        public void SetTryer(Func<T, bool> tryer) { m_Tryer = tryer; }
        public void AddListener(Action<T> listener) { if (listener != null) m_Listeners.Add(listener); }
        public void RemoveListener(Action<T> listener) { m_Listeners.Remove(listener); }

        public bool Try(T arg)
        {
            if (m_Tryer == null || !m_Tryer(arg))
                return false;
            foreach (var listener in m_Listeners.ToArray())
                listener(arg);
            return true;
        }
    }

    public class Attempt<T, U>
    {
        private Func<T, U, bool> m_Tryer;
        private readonly List<Action<T, U>> m_Listeners = new List<Action<T, U>>();

        public void SetTryer(Func<T, U, bool> tryer) { m_Tryer = tryer; }
        public void AddListener(Action<T, U> listener) { if (listener != null) m_Listeners.Add(listener); }
        public void RemoveListener(Action<T, U> listener) { m_Listeners.Remove(listener); }

        /// <summary>
        /// The second argument may be left out, and then it is default(U), such as null or 0.
        /// </summary>
        public bool Try(T arg1, U arg2 = default(U))
        {
            if (m_Tryer == null || !m_Tryer(arg1, arg2))
                return false;
            foreach (var listener in m_Listeners.ToArray())
                listener(arg1, arg2);
            return true;
        }
    }

    public class Attempt<T, U, V>
    {
        private Func<T, U, V, bool> m_Tryer;
        private readonly List<Action<T, U, V>> m_Listeners = new List<Action<T, U, V>>();

        public void SetTryer(Func<T, U, V, bool> tryer) { m_Tryer = tryer; }
        public void AddListener(Action<T, U, V> listener) { if (listener != null) m_Listeners.Add(listener); }
        public void RemoveListener(Action<T, U, V> listener) { m_Listeners.Remove(listener); }

        /// <summary>
        /// Likewise, the third argument defaults to default(V).
        /// </summary>
        public bool Try(T arg1, U arg2, V arg3 = default(V))
        {
            if (m_Tryer == null || !m_Tryer(arg1, arg2, arg3))
                return false;
            foreach (var listener in m_Listeners.ToArray())
                listener(arg1, arg2, arg3);
            return true;
        }
    }
}
