// Stand-in for UnityEngine.Resources and ScriptableObject (Unity engine): assets built by [ResourceAsset] methods, cached by path.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed partial class ResourceAssetAttribute : Attribute
    {
        public string Path { get; }
        public ResourceAssetAttribute(string path) { Path = path; }
    }

    public partial class ScriptableObject : Object
    {
        public ScriptableObject() { }

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Engine.Create(type);
            Init(so);
            return so;
        }
        public static ScriptableObject CreateInstance(string className)
            => CreateInstance(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).First(t => t != null));

        internal static void Init(ScriptableObject so)
        {
            Engine.RegisterOther(so);
            if (so.m_IsAsset) Resources.s_PendingInit.Add(so);
            else { Engine.Send(so, "Awake"); Engine.Send(so, "OnEnable"); }
        }
    }

    public static partial class Resources
    {
        static Dictionary<string, MethodInfo> s_Builders;
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        internal static readonly List<ScriptableObject> s_PendingInit = new List<ScriptableObject>();

        static Dictionary<string, MethodInfo> Builders
        {
            get
            {
                if (s_Builders != null) return s_Builders;
                var seen = new HashSet<string>();
                var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
                var all = new List<Assembly>();
                while (queue.Count > 0)
                {
                    var a = queue.Dequeue();
                    if (!seen.Add(a.FullName)) continue;
                    all.Add(a);
                    if (IsSystem(a.GetName().Name)) continue;
                    foreach (var r in a.GetReferencedAssemblies())
                    {
                        if (seen.Contains(r.FullName) || IsSystem(r.Name)) continue;
                        try { queue.Enqueue(Assembly.Load(r)); } catch { }
                    }
                }
                s_Builders = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
                foreach (var a in all)
                {
                    if (IsSystem(a.GetName().Name) || a.IsDynamic) continue;
                    Type[] types;
                    try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    foreach (var t in types)
                        foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            foreach (var attr in m.GetCustomAttributes<ResourceAssetAttribute>())
                                s_Builders[attr.Path.Trim('/')] = m;
                }
                return s_Builders;
            }
        }
        static bool IsSystem(string n) => n.StartsWith("System") || n.StartsWith("Microsoft") || n == "mscorlib" || n == "netstandard"
            || n.StartsWith("nunit", StringComparison.OrdinalIgnoreCase) || n.StartsWith("testhost") || n.StartsWith("Newtonsoft");

        static Object Build(string path)
        {
            path = path.Trim('/');
            if (s_Cache.TryGetValue(path, out var o)) return o;
            if (!Builders.TryGetValue(path, out var m)) return null;
            Engine.s_AssetDepth++;
            try { o = (Object)m.Invoke(null, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); o = null; }
            finally { Engine.s_AssetDepth--; }
            if (o != null)
            {
                if (string.IsNullOrEmpty(o.name)) o.name = path.Substring(path.LastIndexOf('/') + 1);
                s_Cache[path] = o;
            }
            if (Engine.s_AssetDepth == 0)
            {
                var init = s_PendingInit.ToArray();
                s_PendingInit.Clear();
                foreach (var so in init) { Engine.Send(so, "Awake"); Engine.Send(so, "OnEnable"); }
            }
            return o;
        }

        static Object As(Object o, Type type)
        {
            if (o == null || type.IsInstanceOfType(o)) return o;
            if (o is GameObject go && (typeof(Component).IsAssignableFrom(type) || type.IsInterface)) return go.GetComponent(type);
            return null;
        }

        public static Object Load(string path) => Build(path);
        public static Object Load(string path, Type systemTypeInstance) => As(Build(path), systemTypeInstance);
        public static T Load<T>(string path) where T : Object => (T)As(Build(path), typeof(T));
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            path = path.Trim('/');
            return Builders.Keys.Where(k => path.Length == 0 || k.Equals(path, StringComparison.OrdinalIgnoreCase) || k.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase))
                .OrderBy(k => k, StringComparer.Ordinal).Select(k => As(Build(k), systemTypeInstance)).Where(o => o != null).ToArray();
        }
        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The request here is already complete when it is returned, and the asset is built
            // synchronously inside this call. Unity's ResourceRequest finishes on a later frame.
            var r = new ResourceRequest { m_Asset = As(Build(path), type) };
            r.Complete();
            return r;
        }
        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is released, and the operation is completed before it is returned. Unity's
            // UnloadUnusedAssets frees assets that are no longer referenced.
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }
}
