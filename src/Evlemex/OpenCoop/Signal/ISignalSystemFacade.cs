/*
 * Signal bus wrapper: subscribe and unsubscribe handlers that take the signal or take nothing, and
 * fire a given signal or a fresh default-constructed one.
 */
using System;

namespace Evlemex.OpenCoop.Signal
{
    public interface ISignalSystemFacade
    {
        void SubscribeSignal<TSignal>(Action<TSignal> callback);

        void SubscribeSignal<TSignal>(Action callback);

        void UnsubscribeSignal<TSignal>(Action<TSignal> callback);

        void UnsubscribeSignal<TSignal>(Action callback);

        void FireSignal<TSignal>(TSignal signal);

        void FireSignal<TSignal>() where TSignal : new();
    }
}
