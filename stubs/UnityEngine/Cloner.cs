// Stand-in for Unity's Instantiate copy (Unity engine): deep copy of a hierarchy or object with references into the copy remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (original is GameObject || original is Component)
            {
                GameObject srcGo = original as GameObject ?? ((Component)original).m_GameObject;
                Engine.BeginBatch();
                GameObject copy;
                try
                {
                    copy = CopyHierarchy(srcGo, map);
                    var t = copy.transform;
                    if (parent != null) t.SetParent(parent, worldSpace);
                    if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
                    else if (parent == null || worldSpace) { t.position = srcGo.transform.position; t.rotation = srcGo.transform.rotation; }
                    copy.name = srcGo.name + "(Clone)";
                    foreach (var kv in map.ToArray())
                        if (kv.Key is Component c && !(c is Transform)) CopyFields(c, kv.Value, map);
                    foreach (var kv in map.ToArray())
                        if (kv.Value is Component nc && !(nc is Transform)) Engine.ComponentAdded(nc);
                }
                finally { Engine.EndBatch(); }
                return original is GameObject ? copy : (Object)map[original];
            }
            var o = (Object)Engine.Create(original.GetType());
            map[original] = o;
            CopyFields(original, o, map);
            o.name = original.name + "(Clone)";
            if (o is ScriptableObject so) ScriptableObject.Init(so);
            return o;
        }

        static GameObject CopyHierarchy(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            map[src] = go;
            map[src.transform] = go.transform;
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.layer = src.layer; go.tag = src.tag; go.hideFlags = src.hideFlags;
            var st = src.transform; var t = go.transform;
            t.m_LocalPosition = st.m_LocalPosition; t.m_LocalRotation = st.m_LocalRotation; t.m_LocalScale = st.m_LocalScale;
            if (st is RectTransform sr && t is RectTransform r) { r.anchorMin = sr.anchorMin; r.anchorMax = sr.anchorMax; r.pivot = sr.pivot; r.sizeDelta = sr.sizeDelta; }
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var nc = (Component)Engine.Create(c.GetType());
                nc.m_GameObject = go;
                go.m_Components.Add(nc);
                map[c] = nc;
                if (c is Behaviour b) ((Behaviour)nc).m_Enabled = b.m_Enabled;
            }
            foreach (var ch in st.m_Children)
            {
                var cc = CopyHierarchy(ch.m_GameObject, map);
                cc.transform.m_Parent = t;
                t.m_Children.Add(cc.transform);
            }
            return go;
        }

        static FieldInfo[] Fields(Type type)
        {
            if (s_Fields.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            // Every instance field without [NonSerialized] is collected, private ones included.
            // Unity's Instantiate copies through serialization, so there a private field lacking
            // [SerializeField] comes back at its initializer value instead of the original's
            // value.
            for (var b = type; b != null && b != typeof(object); b = b.BaseType)
                foreach (var f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && !f.IsLiteral) list.Add(f);
            return s_Fields[type] = list.ToArray();
        }

        // A field holding a plain object that Unity would not serialize (a service, subject, disposable...) keeps the copy's own value.
        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in Fields(src.GetType()))
            {
                object v = f.GetValue(src);
                // Delegates and dictionaries pass this filter and are copied. Unity's serializer
                // writes neither, so in Unity such fields keep the clone's own initial values.
                if (v != null && !(v is Object) && !(v is Delegate) && !(v is string) && !v.GetType().IsValueType && !v.GetType().IsArray
                    && !(v is IList || v is IDictionary) && !SerializableChain(v.GetType())) continue;
                f.SetValue(dst, Copy(v, map));
            }
        }

        static bool SerializableChain(Type t)
        {
            for (var b = t; b != null && b != typeof(object); b = b.BaseType)
                if (b.IsDefined(typeof(SerializableAttribute), false)) return true;
            return false;
        }

        static bool IsPlain(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t.IsPointer;

        internal static object Copy(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            Type t = v.GetType();
            if (IsPlain(t)) return v;
            if (t.IsValueType)
            {
                var fs = Fields(t);
                if (fs.All(f => IsPlain(f.FieldType) || f.FieldType.IsValueType && f.FieldType.Namespace == "UnityEngine")) return v;
                object box = RuntimeHelpers.GetUninitializedObject(t);
                foreach (var f in fs) f.SetValue(box, Copy(f.GetValue(v), map));
                return box;
            }
            if (map.TryGetValue(v, out var mapped)) return mapped;
            if (v is Object) return v;
            if (v is Delegate d) return CopyDelegate(d, map);
            if (v is Type || v is MemberInfo || v is Assembly) return v;
            if (t.IsArray)
            {
                var a = (Array)v;
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map), i);
                return na;
            }
            if (t.IsGenericType && (v is IList || v is IDictionary) && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var n = Activator.CreateInstance(t);
                map[v] = n;
                if (v is IList l) foreach (var e in l) ((IList)n).Add(Copy(e, map));
                else foreach (DictionaryEntry e in (IDictionary)v) ((IDictionary)n).Add(Copy(e.Key, map), Copy(e.Value, map));
                return n;
            }
            if (!SerializableChain(t) && !IsClosure(t)) return v;
            var o = RuntimeHelpers.GetUninitializedObject(t);
            // Recording the copy before its fields are filled keeps shared references shared and
            // lets cycles end. Unity's serializer, without [SerializeReference], writes each such
            // object inline, so two fields pointing at one object end up with two separate copies
            // there.
            map[v] = o;
            foreach (var f in Fields(t)) f.SetValue(o, Copy(f.GetValue(v), map));
            return o;
        }

        static bool IsClosure(Type t) => t.IsDefined(typeof(CompilerGeneratedAttribute), false);

        static Delegate CopyDelegate(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (var part in d.GetInvocationList())
            {
                object target = part.Target;
                object nt = target == null ? null : target is Object uo ? (map.TryGetValue(uo, out var m) ? m : uo) : Copy(target, map);
                var nd = ReferenceEquals(nt, target) ? part : Delegate.CreateDelegate(part.GetType(), nt, part.Method);
                result = Delegate.Combine(result, nd);
            }
            return result;
        }
    }
}
