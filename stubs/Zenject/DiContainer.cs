// Stand-in for Zenject's DiContainer and binders: a small reflection-based container (bindings, scopes, conditions, [Inject] on constructors, fields, properties and methods, prefab and component instantiation).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    public enum InjectSources { Any, Local, Parent, AnyParent }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Parameter)]
    public class InjectAttribute : Attribute
    {
        public object Id;
        public bool Optional;
        public InjectSources Source;
    }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter)]
    public class InjectOptionalAttribute : InjectAttribute
    {
        public InjectOptionalAttribute() { Optional = true; }
    }

    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message) { }
    }

    /// <summary>What is being resolved, and for whom (WhenInjectedInto and When look at it).</summary>
    public class InjectContext
    {
        public DiContainer Container;
        public Type MemberType;
        public object Identifier;
        public Type ObjectType;
        public object ObjectInstance;
        public bool Optional;
        public InjectSources SourceType;
    }

    enum FromKind { New, Instance, Method, ComponentInHierarchy, ComponentInNewPrefab, NewComponentOnNewGameObject }
    enum ScopeKind { Transient, Single, Cached }

    internal class Binding
    {
        public readonly List<Type> Contracts = new List<Type>();
        public readonly List<Type> Concretes = new List<Type>();
        public object Id;
        public FromKind From = FromKind.New;
        public ScopeKind Scope = ScopeKind.Transient;
        public object Instance;
        public Object Prefab;
        public Transform Parent;
        public Func<InjectContext, object> Method;
        public bool NonLazy;
        public Func<InjectContext, bool> Condition;
        public readonly List<object> Args = new List<object>();
        public readonly Dictionary<Type, object> Singles = new Dictionary<Type, object>();

        public IEnumerable<Type> ConcretesFor(Type contract)
        {
            if (From == FromKind.Instance) return new[] { Instance?.GetType() ?? contract };
            return Concretes.Count > 0 ? (IEnumerable<Type>)Concretes : new[] { contract };
        }
    }

    public class DiContainer
    {
        readonly List<Binding> m_Bindings = new List<Binding>();
        readonly HashSet<object> m_Injected = new HashSet<object>(ReferenceEqualityComparer.Instance);
        internal readonly HashSet<Type> m_Signals = new HashSet<Type>();

        public DiContainer() { }
        public DiContainer(DiContainer parent) { ParentContainer = parent; }
        public DiContainer ParentContainer { get; }

        // ---- binding ----

        internal Binding NewBinding(params Type[] contracts)
        {
            var b = new Binding();
            b.Contracts.AddRange(contracts);
            m_Bindings.Add(b);
            return b;
        }
        public ConcreteIdBinderGeneric<TContract> Bind<TContract>() => new ConcreteIdBinderGeneric<TContract>(this, NewBinding(typeof(TContract)));
        public ConcreteIdBinderNonGeneric Bind(params Type[] contractTypes) => new ConcreteIdBinderNonGeneric(this, NewBinding(contractTypes));
        public FromBinder BindInterfacesTo<T>() => BindInterfacesTo(typeof(T));
        public FromBinder BindInterfacesTo(Type type)
        {
            var b = NewBinding(type.GetInterfaces());
            b.Concretes.Add(type);
            return new FromBinder(this, b);
        }
        public FromBinder BindInterfacesAndSelfTo<T>() => BindInterfacesAndSelfTo(typeof(T));
        public FromBinder BindInterfacesAndSelfTo(Type type)
        {
            var b = NewBinding(type.GetInterfaces().Concat(new[] { type }).ToArray());
            b.Concretes.Add(type);
            return new FromBinder(this, b);
        }
        public IdScopeConditionCopyNonLazyBinder BindInstance<TContract>(TContract instance)
        {
            var b = NewBinding(typeof(TContract));
            b.From = FromKind.Instance; b.Instance = instance;
            return new IdScopeConditionCopyNonLazyBinder(this, b);
        }
        public FactoryFromBinder<TValue> BindFactory<TValue, TFactory>() where TFactory : PlaceholderFactory<TValue> => BindFactoryOf<TValue>(typeof(TFactory));
        public FactoryFromBinder<TValue> BindFactory<TParam1, TValue, TFactory>() where TFactory : PlaceholderFactory<TParam1, TValue> => BindFactoryOf<TValue>(typeof(TFactory));
        public FactoryFromBinder<TValue> BindFactory<TParam1, TParam2, TValue, TFactory>() where TFactory : PlaceholderFactory<TParam1, TParam2, TValue> => BindFactoryOf<TValue>(typeof(TFactory));
        public FactoryFromBinder<TValue> BindFactory<TParam1, TParam2, TParam3, TValue, TFactory>() where TFactory : PlaceholderFactory<TParam1, TParam2, TParam3, TValue> => BindFactoryOf<TValue>(typeof(TFactory));

        // The factory is bound as cached; what it makes is described by a binding of its own that the From... calls fill.
        FactoryFromBinder<TValue> BindFactoryOf<TValue>(Type factoryType)
        {
            var made = new Binding();
            made.Contracts.Add(typeof(TValue));
            var fb = NewBinding(factoryType);
            fb.From = FromKind.Method;
            fb.Scope = ScopeKind.Cached;
            fb.Method = ctx =>
            {
                var f = (IPlaceholderFactory)Instantiate(factoryType);
                f.Setup(this, made);
                return f;
            };
            return new FactoryFromBinder<TValue>(this, made, fb);
        }

        public MemoryPoolBinder<TItemContract> BindMemoryPool<TItemContract, TPoolContract>() where TPoolContract : IMemoryPool
        {
            var made = new Binding();
            made.Contracts.Add(typeof(TItemContract));
            var settings = new MemoryPoolSettings();
            var pb = NewBinding(typeof(TPoolContract));
            pb.From = FromKind.Method;
            pb.Scope = ScopeKind.Cached;
            pb.Method = ctx =>
            {
                var pool = (IMemoryPoolSetup)Instantiate(typeof(TPoolContract));
                pool.Setup(this, made, settings);
                return pool;
            };
            return new MemoryPoolBinder<TItemContract>(this, made, pb, settings);
        }

        public void Unbind<TContract>() => m_Bindings.RemoveAll(b => b.Contracts.Contains(typeof(TContract)));
        public ConcreteIdBinderGeneric<TContract> Rebind<TContract>() { Unbind<TContract>(); return Bind<TContract>(); }
        public bool HasBinding<TContract>() => HasBinding(typeof(TContract), null);
        public bool HasBindingId<TContract>(object id) => HasBinding(typeof(TContract), id);
        bool HasBinding(Type t, object id) => Matches(t, id, null).Any() || ParentContainer != null && ParentContainer.HasBinding(t, id);

        // ---- resolving ----

        IEnumerable<(Binding b, Type concrete)> Matches(Type contract, object id, InjectContext ctx)
        {
            foreach (var b in m_Bindings.ToArray())
                if (b.Contracts.Contains(contract) && Equals(b.Id, id) && (b.Condition == null || ctx != null && b.Condition(ctx)))
                    foreach (var c in b.ConcretesFor(contract)) yield return (b, c);
        }

        public TContract Resolve<TContract>() => (TContract)Resolve(typeof(TContract));
        public object Resolve(Type contractType) => Resolve(new InjectContext { Container = this, MemberType = contractType });
        public TContract ResolveId<TContract>(object identifier) => (TContract)ResolveId(typeof(TContract), identifier);
        public object ResolveId(Type contractType, object identifier) => Resolve(new InjectContext { Container = this, MemberType = contractType, Identifier = identifier });
        public TContract TryResolve<TContract>() where TContract : class => (TContract)TryResolve(typeof(TContract));
        public object TryResolve(Type contractType) => Resolve(new InjectContext { Container = this, MemberType = contractType, Optional = true });
        public TContract TryResolveId<TContract>(object identifier) where TContract : class
            => (TContract)Resolve(new InjectContext { Container = this, MemberType = typeof(TContract), Identifier = identifier, Optional = true });
        public List<TContract> ResolveAll<TContract>() => ResolveAll(typeof(TContract)).Cast<TContract>().ToList();
        public IList ResolveAll(Type contractType) => ResolveAllList(new InjectContext { Container = this, MemberType = contractType }, false);

        internal IList ResolveAllList(InjectContext ctx, bool localOnly)
        {
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(ctx.MemberType));
            for (var c = this; c != null; c = localOnly ? null : c.ParentContainer)
                foreach (var m in c.Matches(ctx.MemberType, ctx.Identifier, ctx).ToList()) list.Add(c.GetInstance(m.b, m.concrete, ctx, null));
            return list;
        }

        public object Resolve(InjectContext ctx)
        {
            Type t = ctx.MemberType;
            if (t == typeof(DiContainer) && ctx.Identifier == null) return this;
            var start = ctx.SourceType == InjectSources.Parent || ctx.SourceType == InjectSources.AnyParent ? ParentContainer : this;
            for (var c = start; c != null; c = ctx.SourceType == InjectSources.Local || ctx.SourceType == InjectSources.Parent ? null : c.ParentContainer)
            {
                var found = c.Matches(t, ctx.Identifier, ctx).ToList();
                if (found.Count > 1) throw new ZenjectException($"Found multiple matches when only one was expected for type '{t.Name}'" + Whom(ctx));
                if (found.Count == 1) return c.GetInstance(found[0].b, found[0].concrete, ctx, null);
            }
            if (t.IsGenericType)
            {
                var def = t.GetGenericTypeDefinition();
                if (def == typeof(List<>) || def == typeof(IEnumerable<>) || def == typeof(IList<>) || def == typeof(IReadOnlyList<>))
                    return ResolveAllList(new InjectContext { Container = this, MemberType = t.GetGenericArguments()[0], Identifier = ctx.Identifier, ObjectType = ctx.ObjectType, ObjectInstance = ctx.ObjectInstance }, false);
            }
            if (ctx.Optional) return t.IsValueType ? Activator.CreateInstance(t) : null;
            throw new ZenjectException($"Unable to resolve '{t.Name}'" + (ctx.Identifier != null ? $" with ID '{ctx.Identifier}'" : "") + Whom(ctx));
        }
        static string Whom(InjectContext ctx) => ctx.ObjectType != null ? $" while building object with type '{ctx.ObjectType.Name}'." : ".";

        object GetInstance(Binding b, Type concrete, InjectContext ctx, List<(Type, object)> args)
        {
            // Single and Cached behave alike here. Each binding caches one object per concrete
            // type in its own Singles, so two AsSingle bindings to the same concrete type give two
            // different objects. Zenject shares one instance of that type across such bindings.
            if (b.Scope == ScopeKind.Transient || b.From == FromKind.Instance) return Create(b, concrete, ctx, args);
            if (b.Singles.TryGetValue(concrete, out var o)) return o;
            o = Create(b, concrete, ctx, args);
            b.Singles[concrete] = o;
            return o;
        }

        internal object CreateFromBinding(Binding b, List<(Type, object)> args)
        {
            var ctx = new InjectContext { Container = this, MemberType = b.Contracts[0] };
            var concrete = b.ConcretesFor(b.Contracts[0]).First();
            return b.Scope == ScopeKind.Transient ? Create(b, concrete, ctx, args) : GetInstance(b, concrete, ctx, args);
        }

        object Create(Binding b, Type concrete, InjectContext ctx, List<(Type, object)> args)
        {
            var all = b.Args.Select(a => (a.GetType(), a)).Concat(args ?? Enumerable.Empty<(Type, object)>()).ToList();
            switch (b.From)
            {
                case FromKind.Instance:
                    // A non-Unity instance is injected on its first resolve, once, as tracked in
                    // m_Injected. Zenject's FromInstance leaves the given instance uninjected
                    // unless it is queued with QueueForInject.
                    if (b.Instance != null && !m_Injected.Contains(b.Instance) && !(b.Instance is Object)) Inject(b.Instance);
                    return b.Instance;
                case FromKind.Method:
                    return b.Method(ctx);
                case FromKind.ComponentInHierarchy:
                    {
                        // Object.FindObjectOfType searches every loaded scene whatever the
                        // context. Zenject looks only in the hierarchy of the current context and
                        // its parent contexts.
                        var found = Object.FindObjectOfType(concrete, true);
                        if (found == null && !ctx.Optional) throw new ZenjectException($"Could not find component with type '{concrete.Name}' in the hierarchy" + Whom(ctx));
                        return found;
                    }
                case FromKind.ComponentInNewPrefab:
                    {
                        var go = InstantiatePrefabInternal(b.Prefab, b.Parent, null, null, all);
                        var comp = go.GetComponentInChildren(concrete, true);
                        if (comp == null) throw new ZenjectException($"Could not find component '{concrete.Name}' on prefab '{b.Prefab.name}'");
                        return comp;
                    }
                case FromKind.NewComponentOnNewGameObject:
                    {
                        var c = InstantiateComponentOnNewGameObject(concrete, concrete.Name, all);
                        if (b.Parent != null) c.transform.SetParent(b.Parent, false);
                        return c;
                    }
                default:
                    if (typeof(Component).IsAssignableFrom(concrete)) return InstantiateComponentOnNewGameObject(concrete, concrete.Name, all);
                    return InstantiateInternal(concrete, all);
            }
        }

        // ---- instantiating and injecting ----

        static List<(Type, object)> Typed(IEnumerable<object> args) => args == null ? new List<(Type, object)>() : args.Where(a => a != null).Select(a => (a.GetType(), a)).ToList();

        public T Instantiate<T>() => (T)Instantiate(typeof(T));
        public T Instantiate<T>(IEnumerable<object> extraArgs) => (T)Instantiate(typeof(T), extraArgs);
        public object Instantiate(Type concreteType) => Instantiate(concreteType, null);
        public object Instantiate(Type concreteType, IEnumerable<object> extraArgs) => InstantiateInternal(concreteType, Typed(extraArgs));

        /// <summary>Makes a plain object through its [Inject] (or widest public) constructor, then injects its members.</summary>
        internal object InstantiateInternal(Type t, List<(Type, object)> args)
        {
            if (t.IsAbstract || t.IsInterface) throw new ZenjectException($"Cannot instantiate abstract type '{t.Name}'");
            if (typeof(Object).IsAssignableFrom(t)) throw new ZenjectException($"Cannot instantiate type '{t.Name}' with new: it is a UnityEngine.Object (use InstantiateComponent or InstantiateScriptableObjectResource)");
            var ctors = t.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var ctor = ctors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute), true))
                       ?? ctors.Where(c => c.IsPublic).OrderByDescending(c => c.GetParameters().Length).FirstOrDefault()
                       ?? ctors.OrderBy(c => c.GetParameters().Length).FirstOrDefault();
            object obj;
            if (ctor == null) obj = Activator.CreateInstance(t);
            else
            {
                var ps = ctor.GetParameters();
                var values = new object[ps.Length];
                for (int i = 0; i < ps.Length; i++) values[i] = ResolveParameter(ps[i], t, null, args);
                obj = ctor.Invoke(values);
            }
            InjectInternal(obj, args);
            return obj;
        }

        public void Inject(object injectable) => Inject(injectable, null);
        public void Inject(object injectable, IEnumerable<object> extraArgs) => InjectInternal(injectable, Typed(extraArgs));

        static readonly Dictionary<Type, MemberInfo[]> s_Members = new Dictionary<Type, MemberInfo[]>();
        static MemberInfo[] InjectMembers(Type t)
        {
            if (s_Members.TryGetValue(t, out var m)) return m;
            var levels = new List<Type>();
            for (var x = t; x != null && x != typeof(object) && x != typeof(MonoBehaviour); x = x.BaseType) levels.Insert(0, x);
            const BindingFlags F = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            var list = new List<MemberInfo>();
            foreach (var l in levels)
            {
                list.AddRange(l.GetFields(F).Where(f => f.IsDefined(typeof(InjectAttribute), true)));
                list.AddRange(l.GetProperties(F).Where(p => p.IsDefined(typeof(InjectAttribute), true)));
            }
            foreach (var l in levels) list.AddRange(l.GetMethods(F).Where(x => x.IsDefined(typeof(InjectAttribute), true)));
            return s_Members[t] = list.ToArray();
        }

        /// <summary>Fills [Inject] fields and properties, then calls [Inject] methods (base classes first); extra arguments are matched by type first.</summary>
        internal void InjectInternal(object obj, List<(Type, object)> args)
        {
            if (obj == null) return;
            m_Injected.Add(obj);
            Type t = obj.GetType();
            foreach (var member in InjectMembers(t))
            {
                var attr = member.GetCustomAttribute<InjectAttribute>(true);
                switch (member)
                {
                    case FieldInfo f:
                        f.SetValue(obj, ResolveMember(f.FieldType, attr, t, obj, args, false));
                        break;
                    case PropertyInfo p:
                        var setter = p.GetSetMethod(true);
                        if (setter != null) setter.Invoke(obj, new[] { ResolveMember(p.PropertyType, attr, t, obj, args, false) });
                        else p.DeclaringType.GetField($"<{p.Name}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic)
                              ?.SetValue(obj, ResolveMember(p.PropertyType, attr, t, obj, args, false));
                        break;
                    case MethodInfo mi:
                        var ps = mi.GetParameters();
                        var values = new object[ps.Length];
                        for (int i = 0; i < ps.Length; i++) values[i] = ResolveParameter(ps[i], t, obj, args);
                        try { mi.Invoke(obj, values); }
                        catch (TargetInvocationException e) { throw e.InnerException ?? e; }
                        break;
                }
            }
        }

        object ResolveParameter(ParameterInfo p, Type owner, object obj, List<(Type, object)> args)
        {
            var attr = p.GetCustomAttribute<InjectAttribute>(true);
            // A parameter with a default value becomes optional. When it cannot be resolved, it
            // gets null or the type's zero value rather than its declared default, while Zenject
            // passes the declared default.
            return ResolveMember(p.ParameterType, attr, owner, obj, args, p.HasDefaultValue);
        }
        object ResolveMember(Type type, InjectAttribute attr, Type owner, object obj, List<(Type, object)> args, bool optional)
        {
            if (args != null && attr?.Id == null)
            {
                int i = args.FindIndex(a => type.IsAssignableFrom(a.Item1));
                if (i >= 0) { var v = args[i].Item2; args.RemoveAt(i); return v; }
            }
            return Resolve(new InjectContext
            {
                Container = this, MemberType = type, Identifier = attr?.Id, ObjectType = owner, ObjectInstance = obj,
                Optional = optional || attr != null && attr.Optional, SourceType = attr?.Source ?? InjectSources.Any
            });
        }

        // ---- game objects ----

        public GameObject InstantiatePrefab(Object prefab) => InstantiatePrefabInternal(prefab, null, null, null, null);
        public GameObject InstantiatePrefab(Object prefab, Transform parentTransform) => InstantiatePrefabInternal(prefab, parentTransform, null, null, null);
        public GameObject InstantiatePrefab(Object prefab, Vector3 position, Quaternion rotation, Transform parentTransform)
            => InstantiatePrefabInternal(prefab, parentTransform, position, rotation, null);
        public T InstantiatePrefabForComponent<T>(Object prefab) => InstantiatePrefabForComponent<T>(prefab, null, null);
        public T InstantiatePrefabForComponent<T>(Object prefab, IEnumerable<object> extraArgs) => InstantiatePrefabForComponent<T>(prefab, null, extraArgs);
        public T InstantiatePrefabForComponent<T>(Object prefab, Transform parentTransform) => InstantiatePrefabForComponent<T>(prefab, parentTransform, null);
        public T InstantiatePrefabForComponent<T>(Object prefab, Transform parentTransform, IEnumerable<object> extraArgs)
        {
            var go = InstantiatePrefabInternal(prefab, parentTransform, null, null, Typed(extraArgs));
            return go.GetComponentInChildren<T>(true);
        }
        public T InstantiatePrefabResourceForComponent<T>(string resourcePath) => InstantiatePrefabForComponent<T>(Resources.Load(resourcePath));

        /// <summary>Copies the prefab under an inactive holder so that its scripts are injected before their Awake, then puts it in place.</summary>
        internal GameObject InstantiatePrefabInternal(Object prefab, Transform parent, Vector3? position, Quaternion? rotation, List<(Type, object)> args)
        {
            GameObject src = prefab as GameObject ?? (prefab as Component)?.gameObject;
            if (src == null) throw new ZenjectException("Expected a prefab (GameObject or Component) to instantiate");
            var holder = new GameObject("ZenjectPrefabHolder");
            holder.SetActive(false);
            var clone = Object.Instantiate(src, holder.transform, false);
            clone.name = src.name + "(Clone)";
            if (position.HasValue) clone.transform.localPosition = position.Value;
            if (rotation.HasValue) clone.transform.localRotation = rotation.Value;
            InjectGameObjectInternal(clone, args);
            clone.transform.SetParent(parent, parent != null && position.HasValue);
            if (parent != null && position.HasValue) { clone.transform.position = position.Value; clone.transform.rotation = rotation ?? Quaternion.identity; }
            Object.DestroyImmediate(holder);
            return clone;
        }

        public T InstantiateComponent<T>(GameObject gameObject) where T : Component => (T)InstantiateComponent(typeof(T), gameObject, null);
        public T InstantiateComponent<T>(GameObject gameObject, IEnumerable<object> extraArgs) where T : Component => (T)InstantiateComponent(typeof(T), gameObject, extraArgs);
        public Component InstantiateComponent(Type componentType, GameObject gameObject) => InstantiateComponent(componentType, gameObject, null);
        public Component InstantiateComponent(Type componentType, GameObject gameObject, IEnumerable<object> extraArgs)
        {
            var c = gameObject.AddComponent(componentType);
            InjectInternal(c, Typed(extraArgs));
            return c;
        }
        public T InstantiateComponentOnNewGameObject<T>() where T : Component => (T)InstantiateComponentOnNewGameObject(typeof(T), typeof(T).Name, null);
        public T InstantiateComponentOnNewGameObject<T>(string gameObjectName) where T : Component => (T)InstantiateComponentOnNewGameObject(typeof(T), gameObjectName, null);
        internal Component InstantiateComponentOnNewGameObject(Type type, string name, List<(Type, object)> args)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            var c = go.AddComponent(type);
            InjectInternal(c, args);
            go.SetActive(true);
            return c;
        }

        public T InjectGameObjectForComponent<T>(GameObject gameObject) where T : Component
        {
            InjectGameObjectInternal(gameObject, null);
            return gameObject.GetComponentInChildren<T>(true);
        }

        /// <summary>Injects every script of the hierarchy; a GameObjectContext below runs its own installers and injects its own part.</summary>
        internal void InjectGameObjectInternal(GameObject root, List<(Type, object)> args, GameObjectContext self = null)
        {
            var ctx = root.GetComponent<GameObjectContext>();
            if (ctx != null && ctx != self) { ctx.Run(this, args); return; }
            foreach (var mb in root.GetComponents<MonoBehaviour>())
            {
                if (mb is Context || mb is MonoInstallerBase || m_Injected.Contains(mb)) continue;
                InjectInternal(mb, args != null ? new List<(Type, object)>(args) : null);
            }
            foreach (Transform child in root.transform) InjectGameObjectInternal(child.gameObject, args);
        }

        internal void ResolveNonLazy()
        {
            foreach (var b in m_Bindings.ToArray().Where(x => x.NonLazy))
                foreach (var contract in b.Contracts.Take(1))
                    foreach (var c in b.ConcretesFor(contract))
                        GetInstance(b, c, new InjectContext { Container = this, MemberType = contract }, null);
        }
        internal List<T> ResolveLocal<T>() => ResolveAllList(new InjectContext { Container = this, MemberType = typeof(T) }, true).Cast<T>().Distinct().ToList();
    }
}
