// Stand-in for Zenject 5 DiContainer: bindings, resolution through parent containers, member injection, prefab instantiation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    public class DiContainer
    {
        readonly List<BindInfo> bindings = new List<BindInfo>();
        readonly Dictionary<(Type, object, FromKind, object), object> singletons = new Dictionary<(Type, object, FromKind, object), object>();
        readonly HashSet<object> pendingInject = new HashSet<object>(ReferenceEqualityComparer.Instance);
        readonly List<object> pendingOrder = new List<object>();
        internal Func<IEnumerable<GameObject>> HierarchyRoots;

        internal DiContainer(DiContainer parentContainer = null) { ParentContainer = parentContainer; }

        internal DiContainer ParentContainer { get; }
        internal Transform DefaultParent { get; set; }

        // ---- binding ----
        BindInfo AddBinding(IEnumerable<Type> contracts, Type concrete)
        {
            var info = new BindInfo { Concrete = concrete };
            info.Contracts.AddRange(contracts);
            bindings.Add(info);
            return info;
        }

        public ConcreteIdBinderGeneric<TContract> Bind<TContract>()
        {
            return new ConcreteIdBinderGeneric<TContract>(AddBinding(new[] { typeof(TContract) }, typeof(TContract)));
        }

        public FromBinderGeneric<TContract> BindInterfacesAndSelfTo<TContract>()
        {
            var t = typeof(TContract);
            return new FromBinderGeneric<TContract>(AddBinding(t.GetInterfaces().Append(t), t));
        }

        /// <summary>
        /// Returns nothing here, so none of Zenject's signal binder options can be chained after
        /// it. The signal is just an ordinary cached binding.
        /// </summary>
        public void DeclareSignal<TSignal>() where TSignal : ISignal
        {
            Bind<TSignal>().AsCached();
        }

        internal void QueueForInject(object instance)
        {
            if (instance != null && pendingInject.Add(instance)) pendingOrder.Add(instance);
        }

        // ---- resolution ----
        public TContract Resolve<TContract>() { return (TContract)Resolve(typeof(TContract)); }
        /// <summary>
        /// Only single resolution exists here. Zenject also offers ResolveId, TryResolve and
        /// ResolveAll, and an unbound contract throws here as it does there.
        /// </summary>
        public object Resolve(Type contractType) { return Resolve(contractType, null, new InjectContext { Container = this }, false); }

        IEnumerable<BindInfo> Matches(Type type, object id)
        {
            return bindings.Where(b => Equals(b.Id, id) && b.Contracts.Contains(type));
        }

        internal object Resolve(Type type, object id, InjectContext ctx, bool optional, object defaultValue = null)
        {
            for (var c = this; c != null; c = c.ParentContainer)
            {
                var matches = c.Matches(type, id).Take(2).ToList();
                if (matches.Count > 1)
                    throw new ZenjectException($"Found multiple matches when only one was expected for type '{type}'{IdText(id)}{ForText(ctx)}.");
                if (matches.Count == 1) return c.GetInstance(matches[0], ctx);
            }
            // A List<T> contract gets no special handling here, so it resolves only if List<T>
            // itself is bound. Zenject instead fills such a list with every binding that matches
            // T.
            if (id == null && type == typeof(DiContainer)) return this;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Lazy<>))
                return typeof(DiContainer).GetMethod(nameof(MakeLazy), BindingFlags.NonPublic | BindingFlags.Instance)
                    .MakeGenericMethod(type.GetGenericArguments()[0]).Invoke(this, new[] { id, ctx.ObjectInstance });
            if (optional) return defaultValue ?? (type.IsValueType ? Activator.CreateInstance(type) : null);
            throw new ZenjectException($"Unable to resolve type '{type}'{IdText(id)}{ForText(ctx)}.");
        }

        Lazy<T> MakeLazy<T>(object id, object owner)
        {
            return new Lazy<T>(() => (T)Resolve(typeof(T), id, new InjectContext { Container = this, ObjectInstance = owner }, false));
        }

        static string IdText(object id) { return id == null ? "" : $" with ID '{id}'"; }
        static string ForText(InjectContext ctx) { return ctx.ObjectInstance == null ? "" : $" while building object with type '{ctx.ObjectInstance.GetType()}'"; }

        object GetInstance(BindInfo b, InjectContext ctx)
        {
            object result;
            switch (b.Scope)
            {
                case ScopeKind.Cached:
                    if (!b.HasCache)
                    {
                        b.Cache = Build(b, ctx);
                        b.HasCache = true;
                    }
                    result = b.Cache;
                    break;
                case ScopeKind.Single:
                    var key = (b.Concrete, b.ConcreteId, b.From, b.Arg);
                    if (b.From == FromKind.Instance) result = b.Arg;
                    else if (!singletons.TryGetValue(key, out result)) singletons[key] = result = Build(b, ctx);
                    break;
                default:
                    result = Build(b, ctx);
                    break;
            }
            if (result != null && pendingInject.Remove(result)) Inject(result);
            return result;
        }

        object Build(BindInfo b, InjectContext ctx)
        {
            if (b.Building && b.Scope != ScopeKind.Transient)
                throw new ZenjectException($"Circular dependency detected while building '{b.Concrete}'.");
            b.Building = true;
            try
            {
                switch (b.From)
                {
                    case FromKind.Instance: return b.Arg;
                    case FromKind.Method: return b.Method(ctx);
                    case FromKind.Hierarchy:
                        return FindInHierarchy(b.Concrete) ?? throw new ZenjectException($"Could not find component '{b.Concrete}' in the hierarchy{ForText(ctx)}.");
                    case FromKind.NewPrefab:
                        var go = InstantiatePrefab((Object)b.Arg);
                        return go.GetComponentsInChildren<Component>(true).FirstOrDefault(c => b.Concrete.IsInstanceOfType(c))
                            ?? throw new ZenjectException($"Could not find component '{b.Concrete}' on prefab '{go.name}'.");
                    case FromKind.Resource:
                        return Resources.Load((string)b.Arg, b.Concrete) ?? throw new ZenjectException($"Could not find resource at path '{b.Arg}' with type '{b.Concrete}'.");
                    default: return Instantiate(b.Concrete);
                }
            }
            finally { b.Building = false; }
        }

        Component FindInHierarchy(Type type)
        {
            for (var c = this; c != null; c = c.ParentContainer)
            {
                var roots = c.HierarchyRoots != null ? c.HierarchyRoots() : c.ParentContainer == null ? ZenUtil.SceneRoots() : Enumerable.Empty<GameObject>();
                foreach (var root in roots)
                {
                    var found = root.GetComponentsInChildren<Component>(true).FirstOrDefault(type.IsInstanceOfType);
                    if (found != null) return found;
                }
            }
            return null;
        }

        // Injects everything queued (scene objects, FromInstance values), then builds the NonLazy bindings.
        internal void ResolveRoots()
        {
            FlushInjectQueue();
            foreach (var b in bindings.Where(b => b.NonLazy).ToList())
                GetInstance(b, new InjectContext { Container = this });
            FlushInjectQueue();
        }

        void FlushInjectQueue()
        {
            foreach (var b in bindings.Where(b => b.From == FromKind.Instance && b.Arg != null && !b.Queued))
            {
                b.Queued = true;
                QueueForInject(b.Arg);
            }
            while (pendingOrder.Count > 0)
            {
                var items = pendingOrder.ToList();
                pendingOrder.Clear();
                foreach (var item in items)
                    if (pendingInject.Remove(item) && !(item is Object o && o == null)) Inject(item);
            }
        }

        // Instances of every local binding whose contract is T (what Zenject's managers collect).
        internal List<T> LocalInstances<T>() where T : class
        {
            var result = new List<T>();
            foreach (var b in bindings.Where(b => b.Contracts.Contains(typeof(T))).ToList())
                if (GetInstance(b, new InjectContext { Container = this }) is T t && !result.Contains(t)) result.Add(t);
            return result;
        }

        // ---- injection ----
        public void Inject(object injectable)
        {
            pendingInject.Remove(injectable);
            var info = InjectInfo.Get(injectable.GetType());
            foreach (var f in info.Fields)
            {
                var a = f.GetCustomAttribute<InjectAttribute>();
                f.SetValue(injectable, Resolve(f.FieldType, a.Id, new InjectContext { Container = this, ObjectInstance = injectable }, a.Optional, f.GetValue(injectable)));
            }
            foreach (var p in info.Properties)
            {
                var a = p.GetCustomAttribute<InjectAttribute>();
                p.SetValue(injectable, Resolve(p.PropertyType, a.Id, new InjectContext { Container = this, ObjectInstance = injectable }, a.Optional, p.GetValue(injectable)));
            }
            foreach (var m in info.Methods)
                InvokeInject(() => m.Invoke(injectable, Arguments(m.GetParameters(), injectable)));
        }

        static void InvokeInject(Action call)
        {
            try { call(); }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        object[] Arguments(ParameterInfo[] parameters, object owner)
        {
            return parameters.Select(p =>
            {
                var a = p.GetCustomAttribute<InjectAttribute>();
                bool optional = (a != null && a.Optional) || p.HasDefaultValue;
                return Resolve(p.ParameterType, a?.Id, new InjectContext { Container = this, ObjectInstance = owner }, optional, p.HasDefaultValue ? p.DefaultValue : null);
            }).ToArray();
        }

        // ---- instantiation ----
        object Instantiate(Type concreteType)
        {
            if (concreteType.IsAbstract || concreteType.IsInterface)
                throw new ZenjectException($"Cannot instantiate abstract type '{concreteType}'; bind it To<> a concrete type.");
            if (typeof(Component).IsAssignableFrom(concreteType))
                throw new ZenjectException($"Cannot use FromNew for component '{concreteType}'; use a FromComponent binding.");
            object obj = null;
            var ctor = InjectInfo.Get(concreteType).Constructor;
            if (ctor == null) obj = Activator.CreateInstance(concreteType);
            else InvokeInject(() => obj = ctor.Invoke(Arguments(ctor.GetParameters(), null)));
            Inject(obj);
            return obj;
        }

        GameObject InstantiatePrefab(Object prefab)
        {
            return Spawn(prefab, go => DefaultParent != null ? Object.Instantiate(go, DefaultParent) : Object.Instantiate(go));
        }

        public GameObject InstantiatePrefab(Object prefab, Vector3 position, Quaternion rotation, Transform parentTransform)
        {
            return Spawn(prefab, go => Object.Instantiate(go, position, rotation, parentTransform != null ? parentTransform : DefaultParent));
        }

        // Like Zenject: the copy is made while the prefab is inactive, injected, then activated so Awake sees the injected members.
        GameObject Spawn(Object prefab, Func<GameObject, GameObject> make)
        {
            var source = prefab as GameObject ?? (prefab as Component)?.gameObject;
            if (source == null) throw new ZenjectException("InstantiatePrefab: the prefab is null or not a GameObject/Component.");
            bool wasActive = source.activeSelf;
            GameObject copy;
            if (wasActive) source.SetActive(false);
            try { copy = make(source); }
            finally { if (wasActive) source.SetActive(true); }
            foreach (var mb in copy.GetComponentsInChildren<MonoBehaviour>(true)) Inject(mb);
            if (wasActive) copy.SetActive(true);
            return copy;
        }
    }

    // Reflection cache: [Inject] fields and properties, then [Inject] methods, base classes first.
    internal class InjectInfo
    {
        static readonly Dictionary<Type, InjectInfo> cache = new Dictionary<Type, InjectInfo>();
        public readonly List<FieldInfo> Fields = new List<FieldInfo>();
        public readonly List<PropertyInfo> Properties = new List<PropertyInfo>();
        public readonly List<MethodInfo> Methods = new List<MethodInfo>();
        public ConstructorInfo Constructor;

        public static InjectInfo Get(Type type)
        {
            if (cache.TryGetValue(type, out var info)) return info;
            info = new InjectInfo();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
            var seen = new HashSet<MethodInfo>();
            foreach (var t in chain)
            {
                info.Fields.AddRange(t.GetFields(flags).Where(f => f.IsDefined(typeof(InjectAttribute), true)));
                info.Properties.AddRange(t.GetProperties(flags).Where(p => p.IsDefined(typeof(InjectAttribute), true)));
            }
            foreach (var t in chain)
                foreach (var m in t.GetMethods(flags).Where(m => m.IsDefined(typeof(InjectAttribute), true)))
                    if (seen.Add(m.GetBaseDefinition())) info.Methods.Add(m);
            var ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            info.Constructor = ctors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute), true))
                ?? ctors.Where(c => c.IsPublic).OrderBy(c => c.GetParameters().Length).FirstOrDefault()
                ?? ctors.OrderBy(c => c.GetParameters().Length).FirstOrDefault();
            return cache[type] = info;
        }
    }
}
