// Stand-in for Zenject's memory pools (BindMemoryPool, MemoryPool, MonoMemoryPool): items are made as their binding says, kept when despawned and handed out again.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    public interface IMemoryPool
    {
        int NumTotal { get; }
        int NumActive { get; }
        int NumInactive { get; }
        Type ItemType { get; }
        void Resize(int desiredPoolSize);
        void Clear();
        void Despawn(object obj);
    }
    public interface IDespawnableMemoryPool<TValue> : IMemoryPool
    {
        void Despawn(TValue item);
    }

    internal class MemoryPoolSettings
    {
        public int InitialSize;
        public int MaxSize = int.MaxValue;
    }
    internal interface IMemoryPoolSetup { void Setup(DiContainer container, Binding made, MemoryPoolSettings settings); }

    public class MemoryPoolBinder<TItem> : ConditionCopyNonLazyBinder
    {
        readonly Binding m_Pool;
        readonly MemoryPoolSettings m_Settings;
        internal MemoryPoolBinder(DiContainer c, Binding made, Binding pool, MemoryPoolSettings settings) : base(c, made) { m_Pool = pool; m_Settings = settings; }
        public MemoryPoolBinder<TItem> WithInitialSize(int size) { m_Settings.InitialSize = size; return this; }
        public MemoryPoolBinder<TItem> To<TConcrete>() where TConcrete : TItem { B.Concretes.Clear(); B.Concretes.Add(typeof(TConcrete)); return this; }
        public TransformIdScopeConditionCopyNonLazyBinder FromComponentInNewPrefab(Object prefab) { B.Prefab = prefab; B.From = FromKind.ComponentInNewPrefab; return new TransformIdScopeConditionCopyNonLazyBinder(Container, B); }
    }

    public abstract class MemoryPoolBase<TValue> : IDespawnableMemoryPool<TValue>, IMemoryPoolSetup, IDisposable
    {
        readonly Stack<TValue> m_Inactive = new Stack<TValue>();
        DiContainer m_Container;
        Binding m_Made;
        MemoryPoolSettings m_Settings;
        int m_Active;

        protected DiContainer Container => m_Container;
        public int NumTotal => m_Active + m_Inactive.Count;
        public int NumActive => m_Active;
        public int NumInactive => m_Inactive.Count;
        public Type ItemType => typeof(TValue);

        void IMemoryPoolSetup.Setup(DiContainer container, Binding made, MemoryPoolSettings settings)
        {
            m_Container = container; m_Made = made; m_Settings = settings;
            Resize(settings.InitialSize);
        }

        TValue AllocNew()
        {
            if (m_Container == null) throw new ZenjectException($"Memory pool for '{typeof(TValue).Name}' was not bound with BindMemoryPool");
            var item = (TValue)m_Container.CreateFromBinding(m_Made, null);
            OnCreated(item);
            return item;
        }
        protected TValue GetInternal()
        {
            if (m_Inactive.Count == 0 && NumTotal >= m_Settings.MaxSize) throw new ZenjectException($"Pool for '{typeof(TValue).Name}' has reached its max size of {m_Settings.MaxSize}");
            var item = m_Inactive.Count > 0 ? m_Inactive.Pop() : AllocNew();
            m_Active++;
            OnSpawned(item);
            return item;
        }

        public void Despawn(object item) => Despawn((TValue)item);
        public virtual void Despawn(TValue item)
        {
            if (m_Inactive.Contains(item)) throw new ZenjectException($"Tried to return an item to pool {GetType().Name} twice");
            m_Active--;
            m_Inactive.Push(item);
            OnDespawned(item);
        }
        /// <summary>
        /// Zenject rejects a negative desiredPoolSize before touching the pool. This stub has no
        /// such check, so a negative size destroys every inactive item and then throws
        /// InvalidOperationException from Pop on the empty Stack.
        /// </summary>
        public void Resize(int desiredPoolSize)
        {
            while (m_Inactive.Count > desiredPoolSize) OnDestroyed(m_Inactive.Pop());
            while (m_Inactive.Count < desiredPoolSize) m_Inactive.Push(AllocNew());
        }
        public void Clear() => Resize(0);
        public virtual void Dispose() { }

        protected virtual void OnCreated(TValue item) { }
        protected virtual void OnDestroyed(TValue item) { }
        protected virtual void OnSpawned(TValue item) { }
        protected virtual void OnDespawned(TValue item) { }
    }

    public class MemoryPool<TValue> : MemoryPoolBase<TValue>
    {
        public TValue Spawn() { var item = GetInternal(); Reinitialize(item); return item; }
        protected virtual void Reinitialize(TValue item) { }
    }
    public class MemoryPool<TParam1, TValue> : MemoryPoolBase<TValue>
    {
        public TValue Spawn(TParam1 param) { var item = GetInternal(); Reinitialize(param, item); return item; }
        protected virtual void Reinitialize(TParam1 p1, TValue item) { }
    }
    public class MemoryPool<TParam1, TParam2, TValue> : MemoryPoolBase<TValue>
    {
        public TValue Spawn(TParam1 param1, TParam2 param2) { var item = GetInternal(); Reinitialize(param1, param2, item); return item; }
        protected virtual void Reinitialize(TParam1 p1, TParam2 p2, TValue item) { }
    }

    // Pooled components: inactive while in the pool, put back under their first parent when despawned.
    static class MonoPoolItems
    {
        /// <summary>
        /// Zenject's MonoMemoryPool keeps one original parent per pool, overwritten by each item it
        /// creates. This stub keeps each item's own first parent in one static map shared by every
        /// pool, and drops an entry only when that item is destroyed.
        /// </summary>
        internal static readonly Dictionary<Component, Transform> s_Parents = new Dictionary<Component, Transform>();
        internal static void Created(Component c) { s_Parents[c] = c.transform.parent; c.gameObject.SetActive(false); }
        internal static void Despawned(Component c)
        {
            c.gameObject.SetActive(false);
            if (s_Parents.TryGetValue(c, out var p) && c.transform.parent != p) c.transform.SetParent(p, false);
        }
        internal static void Destroyed(Component c) { s_Parents.Remove(c); Object.Destroy(c.gameObject); }
    }
    public class MonoMemoryPool<TValue> : MemoryPool<TValue> where TValue : Component
    {
        protected override void OnCreated(TValue item) => MonoPoolItems.Created(item);
        protected override void OnDestroyed(TValue item) => MonoPoolItems.Destroyed(item);
        protected override void OnSpawned(TValue item) => item.gameObject.SetActive(true);
        protected override void OnDespawned(TValue item) => MonoPoolItems.Despawned(item);
    }
    public class MonoMemoryPool<TParam1, TValue> : MemoryPool<TParam1, TValue> where TValue : Component
    {
        protected override void OnCreated(TValue item) => MonoPoolItems.Created(item);
        protected override void OnDestroyed(TValue item) => MonoPoolItems.Destroyed(item);
        protected override void OnSpawned(TValue item) => item.gameObject.SetActive(true);
        protected override void OnDespawned(TValue item) => MonoPoolItems.Despawned(item);
    }
    public class MonoMemoryPool<TParam1, TParam2, TValue> : MemoryPool<TParam1, TParam2, TValue> where TValue : Component
    {
        protected override void OnCreated(TValue item) => MonoPoolItems.Created(item);
        protected override void OnDestroyed(TValue item) => MonoPoolItems.Destroyed(item);
        protected override void OnSpawned(TValue item) => item.gameObject.SetActive(true);
        protected override void OnDespawned(TValue item) => MonoPoolItems.Despawned(item);
    }
}
