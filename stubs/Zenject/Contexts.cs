// Stand-in for Zenject 5 contexts: Context, ProjectContext (from Resources "ProjectContext"), SceneContext, and the kernel running IInitializable/ITickable/IDisposable.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Zenject
{
    // Initializes a container's IInitializables, ticks its ITickables on Host.Updated, disposes its IDisposables.
    internal sealed class Kernel
    {
        static readonly List<Kernel> live = new List<Kernel>();
        readonly List<ITickable> tickables;
        readonly List<IDisposable> disposables;
        bool disposed;

        static Kernel()
        {
            Host.WorldReset += () =>
            {
                for (int i = live.Count - 1; i >= 0; i--) if (i < live.Count) live[i].Dispose();
            };
        }

        public Kernel(DiContainer container)
        {
            container.ResolveRoots();
            var initializables = container.LocalInstances<IInitializable>();
            // Only ITickable is collected here, ticked in binding order. Zenject also runs
            // ILateTickable and IFixedTickable and orders them by execution-order priorities,
            // which this stub lacks.
            tickables = container.LocalInstances<ITickable>();
            disposables = container.LocalInstances<IDisposable>();
            live.Add(this);
            // Ticks are driven by Host.Updated rather than by Zenject's kernel MonoBehaviour, so
            // they run whenever the host raises that event.
            Host.Updated += Tick;
            foreach (var i in initializables) i.Initialize();
        }

        void Tick()
        {
            foreach (var t in tickables.ToArray()) t.Tick();
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            Host.Updated -= Tick;
            live.Remove(this);
            for (int i = disposables.Count - 1; i >= 0; i--) disposables[i].Dispose();
        }
    }

    internal static class ZenUtil
    {
        // Root objects of the active scene (DontDestroyOnLoad ones, like the project context, live in another scene).
        public static IEnumerable<GameObject> SceneRoots() { return SceneManager.GetActiveScene().GetRootGameObjects(); }

        public static void InjectAndInstall(DiContainer container, IInstaller installer)
        {
            container.Inject(installer);
            installer.InstallBindings();
        }
    }

    public abstract class Context : MonoBehaviour
    {
        [SerializeField] List<MonoInstaller> _monoInstallers = new List<MonoInstaller>();
        [SerializeField] List<ScriptableObjectInstaller> _scriptableObjectInstallers = new List<ScriptableObjectInstaller>();
        internal Kernel kernel;

        public IEnumerable<MonoInstaller> Installers
        {
            get => _monoInstallers;
            set => _monoInstallers = value.ToList();
        }

        public IEnumerable<ScriptableObjectInstaller> ScriptableObjectInstallers
        {
            get => _scriptableObjectInstallers;
            set => _scriptableObjectInstallers = value.ToList();
        }

        public abstract DiContainer Container { get; }

        protected void InstallInstallers()
        {
            foreach (var installer in _scriptableObjectInstallers.Where(i => i != null)) ZenUtil.InjectAndInstall(Container, installer);
            foreach (var installer in _monoInstallers.Where(i => i != null)) ZenUtil.InjectAndInstall(Container, installer);
        }

        // Queues every MonoBehaviour under the roots except contexts and installers, which Zenject handles itself.
        protected void QueueForInject(IEnumerable<GameObject> roots)
        {
            foreach (var root in roots.ToList())
                foreach (var mb in root.GetComponentsInChildren<MonoBehaviour>(true))
                    if (!(mb is Context) && !(mb is MonoInstaller)) Container.QueueForInject(mb);
        }

        protected virtual void OnDestroy() { kernel?.Dispose(); }
    }

    public class ProjectContext : Context
    {
        static ProjectContext instance;
        DiContainer container;

        static ProjectContext()
        {
            Host.WorldReset += () => instance = null;
        }

        public override DiContainer Container => container;

        public static ProjectContext Instance
        {
            get
            {
                if (instance == null) InstantiateAndInitialize();
                return instance;
            }
        }

        public void EnsureIsInitialized() { }

        static void InstantiateAndInitialize()
        {
            var asset = Resources.Load("ProjectContext");
            var prefab = asset as GameObject ?? (asset as Component)?.gameObject;
            GameObject go;
            bool activate = true;
            if (prefab == null)
            {
                go = new GameObject("ProjectContext");
                go.SetActive(false);
                instance = go.AddComponent<ProjectContext>();
            }
            else
            {
                activate = prefab.activeSelf;
                prefab.SetActive(false);
                try { go = Object.Instantiate(prefab); }
                finally { prefab.SetActive(activate); }
                go.name = "ProjectContext";
                instance = go.GetComponent<ProjectContext>() ?? throw new ZenjectException("The ProjectContext prefab has no ProjectContext component.");
            }
            Object.DontDestroyOnLoad(go);
            instance.Initialize();
            if (activate) go.SetActive(true);
        }

        void Initialize()
        {
            container = new DiContainer { DefaultParent = transform };
            container.HierarchyRoots = () => this != null ? new[] { gameObject } : new GameObject[0];
            InstallInstallers();
            QueueForInject(new[] { gameObject });
            kernel = new Kernel(container);
        }
    }

    [DefaultExecutionOrder(-9999)]
    public class SceneContext : Context
    {
        [SerializeField] bool _autoRun = true;
        DiContainer container;
        bool installed, resolved;

        public override DiContainer Container => container;

        // A SceneContext that waits for Install() and Resolve() to be called (used by the test fixture).
        public static SceneContext Create()
        {
            var go = new GameObject("SceneContext");
            go.SetActive(false);
            var context = go.AddComponent<SceneContext>();
            context._autoRun = false;
            go.SetActive(true);
            return context;
        }

        void Awake()
        {
            if (!_autoRun) return;
            Install();
            Resolve();
        }

        public void Install()
        {
            if (installed) throw new ZenjectException("SceneContext was already installed.");
            installed = true;
            // The parent is always the project context here. Zenject also lets a scene parent to
            // other scenes by contract names or be decorated by decorator contexts, which this
            // stub does not support.
            container = new DiContainer(ProjectContext.Instance.Container);
            container.HierarchyRoots = ZenUtil.SceneRoots;
            InstallInstallers();
        }

        // Injects the scene's MonoBehaviours, builds the NonLazy bindings and runs the IInitializables.
        public void Resolve()
        {
            if (resolved) throw new ZenjectException("SceneContext was already resolved.");
            resolved = true;
            QueueForInject(ZenUtil.SceneRoots());
            kernel = new Kernel(container);
        }
    }
}
