// Stand-in for Zenject's installers and contexts (ProjectContext, SceneContext, GameObjectContext): a context runs its installers, injects its objects, then runs IInitializable at Start, ITickable each frame (EngineHost.Tick), ILateTickable at LateUpdate and IDisposable when destroyed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    public interface IInitializable { void Initialize(); }
    public interface ITickable { void Tick(); }
    public interface ILateTickable { void LateTick(); }
    public interface IFixedTickable { void FixedTick(); }

    public interface IInstaller
    {
        void InstallBindings();
        bool IsEnabled { get; }
    }

    public abstract class InstallerBase : IInstaller
    {
        [Inject] DiContainer _container = null;
        protected DiContainer Container => _container;
        public virtual bool IsEnabled => true;
        public abstract void InstallBindings();
    }
    public abstract class Installer : InstallerBase { }
    public abstract class Installer<TDerived> : InstallerBase where TDerived : Installer<TDerived>
    {
        public static void Install(DiContainer container) => container.Instantiate<TDerived>().InstallBindings();
    }

    public abstract class MonoInstallerBase : MonoBehaviour, IInstaller
    {
        [Inject] protected DiContainer Container { get; set; }
        internal void SetContainer(DiContainer c) => Container = c;
        public virtual bool IsEnabled => enabled;
        public virtual void InstallBindings() => throw new NotImplementedException();
    }
    public class MonoInstaller : MonoInstallerBase { }

    public class ScriptableObjectInstallerBase : ScriptableObject, IInstaller
    {
        [Inject] protected DiContainer Container { get; set; }
        internal void SetContainer(DiContainer c) => Container = c;
        public virtual bool IsEnabled => true;
        public virtual void InstallBindings() => throw new NotImplementedException();
    }
    public class ScriptableObjectInstaller : ScriptableObjectInstallerBase { }

    /// <summary>Runs a container's IInitializable, ITickable, ILateTickable, IFixedTickable and IDisposable bindings at their times.</summary>
    internal class ContextKernel
    {
        List<IInitializable> m_Init;
        List<ITickable> m_Tick;
        List<ILateTickable> m_Late;
        List<IFixedTickable> m_Fixed;
        List<IDisposable> m_Disposables;
        bool m_Initialized, m_Disposed;

        public void Collect(DiContainer c)
        {
            m_Init = c.ResolveLocal<IInitializable>();
            m_Tick = c.ResolveLocal<ITickable>();
            m_Late = c.ResolveLocal<ILateTickable>();
            m_Fixed = c.ResolveLocal<IFixedTickable>();
            m_Disposables = c.ResolveLocal<IDisposable>();
        }
        public void Initialize()
        {
            if (m_Initialized || m_Init == null) return;
            m_Initialized = true;
            foreach (var i in m_Init) i.Initialize();
            EngineHost.Tick += Tick;
        }
        void Tick() { foreach (var t in m_Tick.ToArray()) t.Tick(); }
        public void LateTick() { if (m_Initialized && !m_Disposed) foreach (var t in m_Late.ToArray()) t.LateTick(); }
        public void FixedTick() { if (m_Initialized && !m_Disposed) foreach (var t in m_Fixed.ToArray()) t.FixedTick(); }
        public void Dispose()
        {
            if (m_Disposed || m_Init == null) return;
            m_Disposed = true;
            EngineHost.Tick -= Tick;
            foreach (var d in m_Disposables) d.Dispose();
        }
    }

    public abstract class Context : MonoBehaviour
    {
        [SerializeField] List<MonoInstaller> _monoInstallers = new List<MonoInstaller>();
        [SerializeField] List<MonoInstaller> _installerPrefabs = new List<MonoInstaller>();
        [SerializeField] List<ScriptableObjectInstaller> _scriptableObjectInstallers = new List<ScriptableObjectInstaller>();
        /// <summary>
        /// Nothing in this stub adds to this list, so the first loop of InstallInstallers never
        /// runs. Zenject's Context fills it through AddNormalInstaller.
        /// </summary>
        readonly List<InstallerBase> m_NormalInstallers = new List<InstallerBase>();
        internal readonly ContextKernel m_Kernel = new ContextKernel();

        public IEnumerable<MonoInstaller> Installers { get => _monoInstallers; set { _monoInstallers.Clear(); _monoInstallers.AddRange(value); } }
        public abstract DiContainer Container { get; }

        protected void InstallInstallers(DiContainer c)
        {
            foreach (var i in m_NormalInstallers) { c.Inject(i); i.InstallBindings(); }
            // Scriptable object installers and prefab installers only get the container set and
            // are never passed to Inject. InjectGameObjectInternal also skips MonoInstallerBase,
            // so their other [Inject] members stay empty. Zenject instead injects every installer
            // before calling InstallBindings.
            foreach (var i in _scriptableObjectInstallers) if (i != null) { i.SetContainer(c); i.InstallBindings(); }
            foreach (var p in _installerPrefabs)
                if (p != null)
                {
                    var inst = c.InstantiatePrefab(p, transform).GetComponent<MonoInstaller>();
                    inst.SetContainer(c);
                    inst.InstallBindings();
                }
            foreach (var i in _monoInstallers)
                if (i != null && i.IsEnabled) { i.SetContainer(c); c.Inject(i); i.InstallBindings(); }
        }
        protected void FinishInstall(DiContainer c)
        {
            c.ResolveNonLazy();
            m_Kernel.Collect(c);
        }

        protected virtual void Start() => m_Kernel.Initialize();
        protected virtual void LateUpdate() => m_Kernel.LateTick();
        protected virtual void FixedUpdate() => m_Kernel.FixedTick();
        protected virtual void OnDestroy() => m_Kernel.Dispose();
    }

    /// <summary>The container of the whole run: made on first use (from the "ProjectContext" prefab in Resources if there is one) and kept across scenes.</summary>
    public class ProjectContext : Context
    {
        static ProjectContext s_Instance;
        DiContainer _container;
        public override DiContainer Container => _container;
        public static ProjectContext Instance
        {
            get
            {
                if (s_Instance == null) Create();
                return s_Instance;
            }
        }

        static void Create()
        {
            var prefab = Resources.Load<GameObject>("ProjectContext");
            GameObject go;
            if (prefab != null && prefab.GetComponent<ProjectContext>() != null)
            {
                var holder = new GameObject("ProjectContextHolder");
                holder.SetActive(false);
                go = Object.Instantiate(prefab, holder.transform, false);
                go.name = "ProjectContext";
                go.transform.SetParent(null, false);
                Object.DestroyImmediate(holder);
            }
            else go = new GameObject("ProjectContext", typeof(ProjectContext));
            s_Instance = go.GetComponent<ProjectContext>();
            DontDestroyOnLoad(go);
            s_Instance.Install();
        }

        void Install()
        {
            _container = new DiContainer();
            _container.BindInstance(this);
            InstallInstallers(_container);
            _container.InjectGameObjectInternal(gameObject, null);
            FinishInstall(_container);
            m_Kernel.Initialize();
        }
        protected override void Start() { }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (s_Instance == this) s_Instance = null;
        }
    }

    /// <summary>A scene's container (child of the project's): on Awake it runs its installers and injects the scene's objects.</summary>
    [DefaultExecutionOrder(-9999)]
    public class SceneContext : Context
    {
        DiContainer _container;
        public bool autoRun = true;
        public override DiContainer Container => _container;
        public bool HasResolved { get; private set; }
        public bool HasInstalled { get; private set; }

        public void Awake()
        {
            if (autoRun) Run();
        }

        public void Run()
        {
            if (HasInstalled) return;
            Install();
            Resolve();
        }
        public void Install()
        {
            if (HasInstalled) return;
            HasInstalled = true;
            _container = new DiContainer(ProjectContext.Instance.Container);
            _container.BindInstance(this);
            InstallInstallers(_container);
        }
        public void Resolve()
        {
            if (HasResolved) return;
            HasResolved = true;
            foreach (var root in gameObject.scene.GetRootGameObjects())
                _container.InjectGameObjectInternal(root, null);
            FinishInstall(_container);
        }
    }

    /// <summary>A container for one object's hierarchy (child of the container that made or found it).</summary>
    public class GameObjectContext : Context
    {
        DiContainer _container;
        public override DiContainer Container => _container;

        internal void Run(DiContainer parent, List<(Type, object)> args)
        {
            if (_container != null) return;
            _container = new DiContainer(parent);
            _container.BindInstance(this);
            InstallInstallers(_container);
            _container.InjectGameObjectInternal(gameObject, args, this);
            FinishInstall(_container);
            if (isActiveAndEnabled && m_StartCalled) m_Kernel.Initialize();
        }
        bool m_StartCalled;
        protected override void Start() { m_StartCalled = true; base.Start(); }
    }
}
