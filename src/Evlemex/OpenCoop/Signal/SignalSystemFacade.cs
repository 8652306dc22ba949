/*
 * Forwards each call to the injected Zenject SignalBus. Typed callbacks are keyed by their
 * parameter type, and parameterless ones by the explicit type argument. Firing either passes the
 * given instance or constructs a new one.
 */
using System;
using Zenject;

namespace Evlemex.OpenCoop.Signal
{
    /// <summary>
    /// The co-op signals over the context's signal bus. Unsubscribing a callback that is not
    /// subscribed does nothing.
    /// </summary>
    public class SignalSystemFacade : ISignalSystemFacade
    {
        private readonly SignalBus signalBus;

        public SignalSystemFacade(SignalBus signalBus)
        {
            this.signalBus = signalBus;
        }

        public void SubscribeSignal<TSignal>(Action<TSignal> callback)
        {
            signalBus.Subscribe(callback);
        }

        /// <summary>
        /// A parameterless Action carries no signal type, so TSignal must be given to pick the
        /// signal.
        /// </summary>
        public void SubscribeSignal<TSignal>(Action callback)
        {
            signalBus.Subscribe<TSignal>(callback);
        }

        public void UnsubscribeSignal<TSignal>(Action<TSignal> callback)
        {
            signalBus.TryUnsubscribe(callback);
        }

        public void UnsubscribeSignal<TSignal>(Action callback)
        {
            signalBus.TryUnsubscribe<TSignal>(callback);
        }

        public void FireSignal<TSignal>(TSignal signal)
        {
            signalBus.Fire(signal);
        }

        /// <summary>
        /// Each call fires a fresh instance, so handlers of different fires never share one object.
        /// </summary>
        public void FireSignal<TSignal>() where TSignal : new()
        {
            signalBus.Fire(new TSignal());
        }
    }
}
