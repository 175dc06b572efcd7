// Stand-in for Unity's native object registry and player loop (Unity engine): lifecycle messages, batches, destroy, find.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static partial class Engine
    {
        internal sealed class TypeInfo
        {
            public MethodInfo Awake, OnEnable, OnDisable, Start, Update, FixedUpdate, LateUpdate, OnDestroy;
            public int Order;
        }

        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Component> s_Components = new List<Component>();
        static readonly List<Object> s_Others = new List<Object>();
        static Component[] s_Sorted;
        static int s_BatchDepth;
        static readonly List<Component> s_Pending = new List<Component>();
        static readonly List<KeyValuePair<Object, double>> s_DestroyQueue = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<Type, TypeInfo> s_Types = new Dictionary<Type, TypeInfo>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Messages = new Dictionary<(Type, string, int), MethodInfo>();
        internal static int s_AssetDepth;
        internal static bool s_InFrame;

        internal static object Create(Type type)
        {
            object o = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
            if (o is Object) FillSerializedDefaults(o, 0);
            return o;
        }

        // Like Unity's serializer, a new component or ScriptableObject never holds null in a serialized
        // field of array, list, string or [Serializable] class type: it gets an empty value.
        static void FillSerializedDefaults(object o, int depth)
        {
            for (var t = o.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.GetValue(o) != null) continue;
                    var ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(o, "");
                    else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(ft));
                    else if (depth < 7 && ft.IsClass && !ft.IsAbstract && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft)
                        && ft.IsDefined(typeof(SerializableAttribute), false) && ft.GetConstructor(Type.EmptyTypes) != null)
                    {
                        // Nested [Serializable] objects are created only while depth is below 7,
                        // so a chain of such fields gets at most seven filled levels and deeper
                        // ones stay null. Unity's serializer stops at a depth of 10 instead.
                        var v = Activator.CreateInstance(ft);
                        f.SetValue(o, v);
                        FillSerializedDefaults(v, depth + 1);
                    }
                }
        }

        internal static void Register(GameObject go)
        {
            go.m_IsAsset = s_AssetDepth > 0;
            if (go.m_IsAsset) return;
            go.m_SceneHandle = SceneManagement.SceneManager.ActiveHandle;
            s_Objects.Add(go);
        }
        internal static void RegisterOther(Object o)
        {
            o.m_IsAsset = s_AssetDepth > 0;
            s_Others.Add(o);
        }

        internal static void ComponentAdded(Component c)
        {
            if (c.m_GameObject.m_IsAsset) { c.m_IsAsset = true; return; }
            s_Components.Add(c);
            s_Sorted = null;
            if (s_BatchDepth > 0) { c.m_Pending = true; s_Pending.Add(c); }
            else Refresh(c);
        }

        internal static void BeginBatch() => s_BatchDepth++;
        internal static void EndBatch()
        {
            if (--s_BatchDepth > 0) return;
            while (s_Pending.Count > 0)
            {
                var batch = s_Pending.OrderBy(c => Info(c.GetType()).Order).ToArray();
                s_Pending.Clear();
                foreach (var c in batch) c.m_Pending = false;
                foreach (var c in batch) Refresh(c);
            }
        }

        internal static TypeInfo Info(Type t)
        {
            if (s_Types.TryGetValue(t, out var i)) return i;
            i = new TypeInfo
            {
                Awake = FindMessage(t, "Awake", 0), OnEnable = FindMessage(t, "OnEnable", 0), OnDisable = FindMessage(t, "OnDisable", 0),
                Start = FindMessage(t, "Start", 0), Update = FindMessage(t, "Update", 0), FixedUpdate = FindMessage(t, "FixedUpdate", 0),
                LateUpdate = FindMessage(t, "LateUpdate", 0), OnDestroy = FindMessage(t, "OnDestroy", 0),
                Order = t.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0,
            };
            return s_Types[t] = i;
        }

        internal static MethodInfo FindMessage(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            if (s_Messages.TryGetValue(key, out var m)) return m;
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc && !x.IsGenericMethodDefinition);
                if (m != null) break;
            }
            return s_Messages[key] = m;
        }

        internal static object Call(Object target, MethodInfo m, object[] args = null)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); }
            catch (Exception e) { Debug.LogException(e, target); }
            return null;
        }

        internal static bool Send(Object target, string name, params object[] args)
        {
            var m = FindMessage(target.GetType(), name, args?.Length ?? 0);
            if (m == null) return false;
            Call(target, m, args != null && args.Length > 0 ? args : null);
            return true;
        }
        internal static bool SendArg(Object target, string name, object arg)
        {
            var m = FindMessage(target.GetType(), name, 1);
            if (m != null) { Call(target, m, new[] { arg }); return true; }
            m = FindMessage(target.GetType(), name, 0);
            if (m != null) { Call(target, m); return true; }
            return false;
        }

        internal static void Refresh(Component c)
        {
            if (c.m_Pending || c.m_IsAsset || c.m_Destroyed || c.m_GameObject == null) return;
            var info = Info(c.GetType());
            bool active = c.m_GameObject.activeInHierarchy;
            if (active && !c.m_Awoken)
            {
                c.m_Awoken = true;
                if (info.Awake != null) Call(c, info.Awake);
                if (c.m_Destroyed) return;
                active = c.m_GameObject.activeInHierarchy;
            }
            bool want = active && c.IsEnabledForLifecycle;
            if (want && !c.m_OnEnableCalled)
            {
                c.m_OnEnableCalled = true;
                if (info.OnEnable != null) Call(c, info.OnEnable);
            }
            else if (!want && c.m_OnEnableCalled)
            {
                c.m_OnEnableCalled = false;
                if (info.OnDisable != null) Call(c, info.OnDisable);
            }
            if (!active && c is MonoBehaviour mb) Coroutines.StopAll(mb);
        }

        internal static void RefreshHierarchy(GameObject go)
        {
            if (go.m_IsAsset) return;
            foreach (var c in Subtree(go).SelectMany(g => g.m_Components).ToArray()) Refresh(c);
        }

        internal static List<GameObject> Subtree(GameObject go)
        {
            var list = new List<GameObject>();
            void Walk(Transform t) { list.Add(t.m_GameObject); foreach (var ch in t.m_Children) Walk(ch); }
            Walk(go.transform);
            return list;
        }

        internal static void RunStarts()
        {
            foreach (var c in Sorted())
            {
                if (c.m_Started || !c.m_OnEnableCalled || c.m_Destroyed) continue;
                c.m_Started = true;
                var start = Info(c.GetType()).Start;
                if (start == null) continue;
                var r = Call(c, start);
                if (r is System.Collections.IEnumerator e && c is MonoBehaviour mb && !mb.m_Destroyed) mb.StartCoroutine(e);
            }
        }

        internal static void RunMessage(Func<TypeInfo, MethodInfo> pick)
        {
            foreach (var c in Sorted())
            {
                if (!c.m_Started || !c.m_OnEnableCalled || c.m_Destroyed) continue;
                var m = pick(Info(c.GetType()));
                if (m != null) Call(c, m);
            }
        }

        static Component[] Sorted()
        {
            if (s_Sorted == null)
            {
                s_Components.RemoveAll(c => c.m_Destroyed);
                s_Sorted = s_Components.OrderBy(c => Info(c.GetType()).Order).ToArray();
            }
            return s_Sorted;
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (obj.m_IsAsset) { Debug.LogError("Destroying assets is not permitted to avoid data loss.", obj); return; }
            s_DestroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t));
        }

        internal static void ProcessDestroyQueue()
        {
            var due = s_DestroyQueue.Where(p => p.Value <= Time.s_Time + 1e-6).ToArray();
            if (due.Length == 0) return;
            s_DestroyQueue.RemoveAll(p => p.Value <= Time.s_Time + 1e-6);
            foreach (var p in due) DestroyNow(p.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                var gos = Subtree(go);
                var comps = gos.SelectMany(g => g.m_Components).ToArray();
                if (!go.m_IsAsset)
                {
                    foreach (var c in comps)
                        if (c.m_OnEnableCalled && !c.m_Destroyed) { c.m_OnEnableCalled = false; var m = Info(c.GetType()).OnDisable; if (m != null) Call(c, m); }
                    foreach (var c in comps)
                        if (c.m_Awoken && !c.m_Destroyed) { var m = Info(c.GetType()).OnDestroy; if (m != null) Call(c, m); }
                }
                foreach (var c in comps) Kill(c);
                foreach (var g in gos) { g.m_Destroyed = true; s_Objects.Remove(g); }
                go.transform.m_Parent?.m_Children.Remove(go.transform);
                go.transform.m_Parent = null;
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.", obj);
            else if (obj is Component c)
            {
                if (c.m_OnEnableCalled) { c.m_OnEnableCalled = false; var m = Info(c.GetType()).OnDisable; if (m != null) Call(c, m); }
                if (c.m_Awoken) { var m = Info(c.GetType()).OnDestroy; if (m != null) Call(c, m); }
                Kill(c);
                c.m_GameObject.m_Components.Remove(c);
            }
            else
            {
                if (obj is ScriptableObject) { Send(obj, "OnDisable"); Send(obj, "OnDestroy"); }
                obj.m_Destroyed = true;
                s_Others.Remove(obj);
            }
        }

        static void Kill(Component c)
        {
            c.m_Destroyed = true;
            c.m_OnEnableCalled = false;
            if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
            s_Sorted = null;
        }

        internal static IEnumerable<GameObject> LiveObjects() => s_Objects.Where(g => !g.m_Destroyed).ToArray();
        internal static IEnumerable<GameObject> Roots(int sceneHandle)
            => s_Objects.Where(g => !g.m_Destroyed && g.transform.m_Parent == null && g.m_SceneHandle == sceneHandle).ToArray();
        internal static int RootIndex(Transform t) => Array.IndexOf(Roots(t.m_GameObject.m_SceneHandle).ToArray(), t.m_GameObject);

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            if (type == typeof(GameObject) || type == typeof(Object))
                foreach (var g in s_Objects.ToArray())
                    if (!g.m_Destroyed && (includeInactive || g.activeInHierarchy)) yield return g;
            if (type != typeof(GameObject))
            {
                foreach (var c in s_Components.ToArray())
                    if (!c.m_Destroyed && type.IsInstanceOfType(c) && (includeInactive || c.m_GameObject.activeInHierarchy)) yield return c;
                foreach (var o in s_Others.ToArray())
                    if (!o.m_Destroyed && type.IsInstanceOfType(o)) yield return o;
            }
        }

        internal static void DestroyAll()
        {
            foreach (var g in s_Objects.Where(g => !g.m_Destroyed && g.transform.m_Parent == null).ToArray()) DestroyNow(g);
            foreach (var o in s_Others.Where(o => !o.m_IsAsset).ToArray()) DestroyNow(o);
            s_Objects.Clear(); s_Components.Clear(); s_Others.RemoveAll(o => !o.m_IsAsset); s_Pending.Clear(); s_DestroyQueue.Clear();
            s_Sorted = null; s_BatchDepth = 0; s_AssetDepth = 0;
        }
    }
}
