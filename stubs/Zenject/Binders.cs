// Stand-in for Zenject's fluent binders (Bind<T>().To<>().From...().AsSingle().NonLazy() and the convention binder): each call fills the binding it was made for.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    public class ConditionCopyNonLazyBinder
    {
        internal readonly DiContainer Container;
        internal readonly Binding B;
        internal ConditionCopyNonLazyBinder(DiContainer c, Binding b) { Container = c; B = b; }

        public ConditionCopyNonLazyBinder NonLazy() { B.NonLazy = true; return this; }
        public ConditionCopyNonLazyBinder Lazy() { B.NonLazy = false; return this; }
        public ConditionCopyNonLazyBinder When(Func<InjectContext, bool> condition) { B.Condition = condition; return this; }
        public ConditionCopyNonLazyBinder WhenInjectedInto<T>() => WhenInjectedInto(typeof(T));
        public ConditionCopyNonLazyBinder WhenInjectedInto(params Type[] targets)
            => When(ctx => ctx.ObjectType != null && targets.Any(t => t.IsAssignableFrom(ctx.ObjectType)));
        public ConditionCopyNonLazyBinder WhenNotInjectedInto<T>() => When(ctx => ctx.ObjectType == null || !typeof(T).IsAssignableFrom(ctx.ObjectType));
    }

    public class ArgConditionCopyNonLazyBinder : ConditionCopyNonLazyBinder
    {
        internal ArgConditionCopyNonLazyBinder(DiContainer c, Binding b) : base(c, b) { }
    }

    public class IdScopeConditionCopyNonLazyBinder : ArgConditionCopyNonLazyBinder
    {
        internal IdScopeConditionCopyNonLazyBinder(DiContainer c, Binding b) : base(c, b) { }
        public ArgConditionCopyNonLazyBinder AsSingle() { B.Scope = ScopeKind.Single; return this; }
    }

    public class TransformIdScopeConditionCopyNonLazyBinder : IdScopeConditionCopyNonLazyBinder
    {
        internal TransformIdScopeConditionCopyNonLazyBinder(DiContainer c, Binding b) : base(c, b) { }
        public IdScopeConditionCopyNonLazyBinder UnderTransform(Transform parent) { B.Parent = parent; return this; }
    }

    public class FromBinder : IdScopeConditionCopyNonLazyBinder
    {
        internal FromBinder(DiContainer c, Binding b) : base(c, b) { }
        IdScopeConditionCopyNonLazyBinder From(FromKind kind) { B.From = kind; return this; }
        public IdScopeConditionCopyNonLazyBinder FromInstance(object instance) { B.Instance = instance; return From(FromKind.Instance); }
        /// <summary>
        /// The includeInactive argument is ignored. DiContainer.Create always searches with
        /// inactive objects included, while Zenject honours the flag.
        /// </summary>
        public IdScopeConditionCopyNonLazyBinder FromComponentInHierarchy(bool includeInactive = true) => From(FromKind.ComponentInHierarchy);
        public TransformIdScopeConditionCopyNonLazyBinder FromComponentInNewPrefab(Object prefab) { B.Prefab = prefab; B.From = FromKind.ComponentInNewPrefab; return new TransformIdScopeConditionCopyNonLazyBinder(Container, B); }
        public IdScopeConditionCopyNonLazyBinder FromResolve() { var contract = B.ConcretesFor(B.Contracts[0]).First(); B.Method = ctx => Container.Resolve(contract); return From(FromKind.Method); }
    }

    public class FromBinderGeneric<TContract> : FromBinder
    {
        internal FromBinderGeneric(DiContainer c, Binding b) : base(c, b) { }
        public IdScopeConditionCopyNonLazyBinder FromInstance(TContract instance) => base.FromInstance(instance);
    }

    public class ConcreteIdBinderGeneric<TContract> : FromBinderGeneric<TContract>
    {
        internal ConcreteIdBinderGeneric(DiContainer c, Binding b) : base(c, b) { }
        public FromBinderGeneric<TConcrete> To<TConcrete>() where TConcrete : TContract
        {
            B.Concretes.Clear(); B.Concretes.Add(typeof(TConcrete));
            return new FromBinderGeneric<TConcrete>(Container, B);
        }
        public FromBinder To(params Type[] concreteTypes) { B.Concretes.Clear(); B.Concretes.AddRange(concreteTypes); return this; }
        public FromBinder To(Action<ConventionSelectTypesBinder> generator) => ConventionTo(this, generator);

        internal static FromBinder ConventionTo(FromBinder binder, Action<ConventionSelectTypesBinder> generator)
        {
            var select = new ConventionSelectTypesBinder();
            generator(select);
            binder.B.Concretes.Clear();
            binder.B.Concretes.AddRange(select.Filter.Resolve());
            return binder;
        }
    }

    public class ConcreteIdBinderNonGeneric : FromBinder
    {
        internal ConcreteIdBinderNonGeneric(DiContainer c, Binding b) : base(c, b) { }
        public FromBinder To<TConcrete>() { B.Concretes.Clear(); B.Concretes.Add(typeof(TConcrete)); return this; }
        public FromBinder To(params Type[] concreteTypes) { B.Concretes.Clear(); B.Concretes.AddRange(concreteTypes); return this; }
        public FromBinder To(Action<ConventionSelectTypesBinder> generator) => ConcreteIdBinderGeneric<object>.ConventionTo(this, generator);
    }

    /// <summary>Says how a factory makes its objects (by default new, with the factory's arguments).</summary>
    public class FactoryFromBinder<TValue> : ArgConditionCopyNonLazyBinder
    {
        readonly Binding m_Factory;
        internal FactoryFromBinder(DiContainer c, Binding made, Binding factory) : base(c, made) { m_Factory = factory; }
        public FactoryFromBinder<TValue> To<TConcrete>() where TConcrete : TValue { B.Concretes.Clear(); B.Concretes.Add(typeof(TConcrete)); return this; }
        public TransformIdScopeConditionCopyNonLazyBinder FromComponentInNewPrefab(Object prefab) { B.Prefab = prefab; B.From = FromKind.ComponentInNewPrefab; return new TransformIdScopeConditionCopyNonLazyBinder(Container, B); }
    }

    // ---- convention binding: To(x => x.AllTypes().DerivingFrom<T>()) ----

    public class ConventionSelectTypesBinder
    {
        internal readonly ConventionFilterTypesBinder Filter = new ConventionFilterTypesBinder();
        public ConventionFilterTypesBinder AllTypes() => Filter;
    }

    public class ConventionFilterTypesBinder
    {
        readonly List<Func<Type, bool>> m_Filters = new List<Func<Type, bool>>();
        public ConventionFilterTypesBinder Where(Func<Type, bool> predicate) { m_Filters.Add(predicate); return this; }
        public ConventionFilterTypesBinder DerivingFrom<T>() => DerivingFrom(typeof(T));
        public ConventionFilterTypesBinder DerivingFrom(Type parent) => Where(t => t != parent && parent.IsAssignableFrom(t));
        public ConventionFilterTypesBinder DerivingFromOrEqual<T>() => Where(t => typeof(T).IsAssignableFrom(t));
        public ConventionFilterTypesBinder WithAttribute<T>() where T : Attribute => Where(t => t.IsDefined(typeof(T), true));

        // The game's types that a binding can make: concrete, non-generic classes.
        internal IEnumerable<Type> Resolve()
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                    if (t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && m_Filters.All(f => f(t))) yield return t;
            }
        }
    }
}
