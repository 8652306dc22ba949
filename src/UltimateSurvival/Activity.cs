using System;
using System.Collections.Generic;

namespace UltimateSurvival
{
    /// <summary>
    /// Something an entity does for a while (run, crouch, drag an object...). Every start tryer must allow
    /// the start and every stop tryer the stop; the listeners hear of a start or stop that went through.
    /// </summary>
    public class Activity
    {
        public bool Active { get; private set; }

        private readonly List<Func<bool>> m_StartTryers = new List<Func<bool>>();
        private readonly List<Func<bool>> m_StopTryers = new List<Func<bool>>();
        private readonly List<Action> m_StartListeners = new List<Action>();
        private readonly List<Action> m_StopListeners = new List<Action>();

        public void AddStartTryer(Func<bool> tryer) { if (tryer != null) m_StartTryers.Add(tryer); }
        public void RemoveStartTryer(Func<bool> tryer) { m_StartTryers.Remove(tryer); }
        public void AddStopTryer(Func<bool> tryer) { if (tryer != null) m_StopTryers.Add(tryer); }
        public void RemoveStopTryer(Func<bool> tryer) { m_StopTryers.Remove(tryer); }
        public void RemoveStopTryerAll() { m_StopTryers.Clear(); }

        public void AddStartListener(Action listener) { if (listener != null) m_StartListeners.Add(listener); }
        public void RemoveStartListener(Action listener) { m_StartListeners.Remove(listener); }
        public void AddStopListener(Action listener) { if (listener != null) m_StopListeners.Add(listener); }
        public void RemoveStopListener(Action listener) { m_StopListeners.Remove(listener); }

        /// <summary>
        /// Starts the activity unless it already runs or a start tryer refuses.
        /// </summary>
        public bool TryStart()
        {
            if (Active)
                return false;
            foreach (var tryer in m_StartTryers.ToArray())
                if (!tryer())
                    return false;
            ForceStart();
            return true;
        }

        /// <summary>
        /// Stops the activity unless it is not running or a stop tryer refuses.
        /// </summary>
        public bool TryStop()
        {
            if (!Active)
                return false;
            foreach (var tryer in m_StopTryers.ToArray())
                if (!tryer())
                    return false;
            ForceStop();
            return true;
        }

        /// <summary>
        /// Starts without asking the tryers.
        /// </summary>
        public void ForceStart()
        {
            if (Active)
                return;
            Active = true;
            foreach (var listener in m_StartListeners.ToArray())
                listener();
        }

        /// <summary>
        /// Stops without asking the tryers.
        /// </summary>
        public void ForceStop()
        {
            if (!Active)
                return;
            Active = false;
            foreach (var listener in m_StopListeners.ToArray())
                listener();
        }
    }
}
