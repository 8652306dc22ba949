// Stand-in for Zenject's SignalBus (declare, subscribe, fire) and its factories (PlaceholderFactory, IFactory).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenject
{
    public class SignalBusInstaller
    {
        public static void Install(DiContainer container) => container.Bind<SignalBus>().AsSingle();
    }

    /// <summary>
    /// Zenject's declare binder offers settings such as OptionalSubscriber, RequireSubscriber and
    /// RunAsync. This one is empty, so every signal is declared without settings and those calls
    /// can't be chained.
    /// </summary>
    public class DeclareSignalBinder
    {
    }

    public static class SignalExtensions
    {
        public static DeclareSignalBinder DeclareSignal<TSignal>(this DiContainer container) => container.DeclareSignal(typeof(TSignal));
        public static DeclareSignalBinder DeclareSignal(this DiContainer container, Type signalType)
        {
            container.m_Signals.Add(signalType);
            return new DeclareSignalBinder();
        }
    }

    /// <summary>Delivers a fired signal to the callbacks subscribed to its type; a signal must be declared in this bus's container or a parent's.</summary>
    public class SignalBus
    {
        readonly DiContainer m_Container;
        readonly List<(Type type, object token, Action<object> call)> m_Subs = new List<(Type, object, Action<object>)>();
        SignalBus m_Parent;
        bool m_ParentLooked;

        public SignalBus(DiContainer container) { m_Container = container; }

        /// <summary>
        /// Zenject injects the parent bus when a bus is constructed. Here the parent container is
        /// asked once, on first use, and that answer is kept for good, including null.
        /// </summary>
        SignalBus Parent
        {
            get
            {
                if (!m_ParentLooked) { m_ParentLooked = true; m_Parent = m_Container.ParentContainer?.TryResolve<SignalBus>(); }
                return m_Parent;
            }
        }
        // The bus that holds the signal's declaration.
        SignalBus Owner(Type t) => m_Container.m_Signals.Contains(t) ? this : Parent?.Owner(t);
        SignalBus OwnerOrThrow(Type t) => Owner(t) ?? throw new ZenjectException($"Fired undeclared signal '{t.Name}'!");

        public bool IsSignalDeclared<TSignal>() => IsSignalDeclared(typeof(TSignal));
        public bool IsSignalDeclared(Type signalType) => Owner(signalType) != null;

        public void Subscribe<TSignal>(Action callback) => Subscribe(typeof(TSignal), callback, _ => callback());
        public void Subscribe<TSignal>(Action<TSignal> callback) => Subscribe(typeof(TSignal), callback, s => callback((TSignal)s));
        public void Subscribe(Type signalType, Action<object> callback) => Subscribe(signalType, callback, callback);
        void Subscribe(Type t, object token, Action<object> call)
        {
            var owner = Owner(t) ?? throw new ZenjectException($"Tried subscribing to undeclared signal '{t.Name}'!");
            if (owner.m_Subs.Any(s => s.type == t && Equals(s.token, token))) throw new ZenjectException($"Tried subscribing to the same signal '{t.Name}' with the same callback twice");
            owner.m_Subs.Add((t, token, call));
        }

        public void Unsubscribe<TSignal>(Action callback) => Remove(typeof(TSignal), callback, true);
        public void Unsubscribe<TSignal>(Action<TSignal> callback) => Remove(typeof(TSignal), callback, true);
        public void Unsubscribe(Type signalType, Action<object> callback) => Remove(signalType, callback, true);
        public void TryUnsubscribe<TSignal>(Action callback) => Remove(typeof(TSignal), callback, false);
        public void TryUnsubscribe<TSignal>(Action<TSignal> callback) => Remove(typeof(TSignal), callback, false);
        public void TryUnsubscribe(Type signalType, Action<object> callback) => Remove(signalType, callback, false);
        void Remove(Type t, object token, bool strict)
        {
            var owner = Owner(t);
            int i = owner == null ? -1 : owner.m_Subs.FindIndex(s => s.type == t && Equals(s.token, token));
            if (i >= 0) owner.m_Subs.RemoveAt(i);
            else if (strict) throw new ZenjectException($"Called unsubscribe for signal '{t.Name}' but could not find corresponding subscribe.");
        }

        public void Fire<TSignal>() => Fire(Activator.CreateInstance<TSignal>());
        public void Fire<TSignal>(TSignal signal) => Fire((object)signal);
        public void Fire(object signal) => OwnerOrThrow(signal.GetType()).Deliver(signal);
        public void TryFire<TSignal>() => TryFire(Activator.CreateInstance<TSignal>());
        public void TryFire<TSignal>(TSignal signal) => TryFire((object)signal);
        public void TryFire(object signal) => Owner(signal.GetType())?.Deliver(signal);

        void Deliver(object signal)
        {
            var t = signal.GetType();
            foreach (var s in m_Subs.Where(x => x.type == t).ToArray())
                if (m_Subs.Contains(s)) s.call(signal);
        }
    }

    // ---- factories ----

    public interface IFactory { }
    public interface IFactory<TValue> : IFactory { TValue Create(); }
    public interface IFactory<TParam1, TValue> : IFactory { TValue Create(TParam1 param); }
    public interface IFactory<TParam1, TParam2, TValue> : IFactory { TValue Create(TParam1 param1, TParam2 param2); }
    public interface IFactory<TParam1, TParam2, TParam3, TValue> : IFactory { TValue Create(TParam1 param1, TParam2 param2, TParam3 param3); }

    internal interface IPlaceholderFactory { void Setup(DiContainer container, Binding made); }

    /// <summary>A factory bound with BindFactory: Create makes the value as its binding says, passing the arguments on.</summary>
    public abstract class PlaceholderFactoryBase<TValue> : IPlaceholderFactory
    {
        DiContainer m_Container;
        Binding m_Made;
        void IPlaceholderFactory.Setup(DiContainer container, Binding made) { m_Container = container; m_Made = made; }
        protected TValue CreateInternal(params (Type, object)[] args)
        {
            if (m_Container == null) throw new ZenjectException($"Factory for '{typeof(TValue).Name}' was not bound with BindFactory");
            return (TValue)m_Container.CreateFromBinding(m_Made, args.ToList());
        }
    }
    public class PlaceholderFactory<TValue> : PlaceholderFactoryBase<TValue>, IFactory<TValue>
    {
        public virtual TValue Create() => CreateInternal();
    }
    public class PlaceholderFactory<TParam1, TValue> : PlaceholderFactoryBase<TValue>, IFactory<TParam1, TValue>
    {
        public virtual TValue Create(TParam1 param) => CreateInternal((typeof(TParam1), param));
    }
    public class PlaceholderFactory<TParam1, TParam2, TValue> : PlaceholderFactoryBase<TValue>, IFactory<TParam1, TParam2, TValue>
    {
        public virtual TValue Create(TParam1 param1, TParam2 param2) => CreateInternal((typeof(TParam1), param1), (typeof(TParam2), param2));
    }
    public class PlaceholderFactory<TParam1, TParam2, TParam3, TValue> : PlaceholderFactoryBase<TValue>, IFactory<TParam1, TParam2, TParam3, TValue>
    {
        public virtual TValue Create(TParam1 param1, TParam2 param2, TParam3 param3)
            => CreateInternal((typeof(TParam1), param1), (typeof(TParam2), param2), (typeof(TParam3), param3));
    }
}
