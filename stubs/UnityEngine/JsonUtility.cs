// Stand-in for UnityEngine.JsonUtility (Unity engine): JSON of public and [SerializeField] fields, like Unity's serializer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static partial class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sb = new StringBuilder();
            WriteObject(sb, obj, prettyPrint, 0);
            return sb.ToString();
        }
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // New instances of UnityEngine.Object types are created here too, while Unity's
            // FromJson throws for MonoBehaviour and ScriptableObject types.
            object o = Engine.Create(type);
            FromJsonOverwrite(json, o);
            return o;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            using var doc = JsonDocument.Parse(json);
            ReadObject(doc.RootElement, objectToOverwrite);
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type t)
        {
            var chain = new List<Type>();
            for (var b = t; b != null && b != typeof(object) && b != typeof(Object); b = b.BaseType) chain.Insert(0, b);
            foreach (var b in chain)
                foreach (var f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType))
                        yield return f;
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializable(t.GetElementType());
            // Lists whose elements are lists or arrays pass this check here, while Unity's
            // serializer does not support nested lists or arrays.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t) || t.IsGenericTypeDefinition) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(IDictionary).IsAssignableFrom(t);
        }

        static void WriteObject(StringBuilder sb, object obj, bool pretty, int depth)
        {
            sb.Append('{');
            bool first = true;
            foreach (var f in SerializedFields(obj.GetType()))
            {
                if (!first) sb.Append(',');
                first = false;
                if (pretty) sb.Append('\n').Append(' ', (depth + 1) * 4);
                WriteString(sb, f.Name);
                sb.Append(pretty ? ": " : ":");
                WriteValue(sb, f.GetValue(obj), f.FieldType, pretty, depth + 1);
            }
            if (pretty && !first) sb.Append('\n').Append(' ', depth * 4);
            sb.Append('}');
        }

        static void WriteValue(StringBuilder sb, object v, Type t, bool pretty, int depth)
        {
            if (t == typeof(string)) WriteString(sb, (string)v ?? "");
            else if (t == typeof(bool)) sb.Append((bool)v ? "true" : "false");
            else if (t.IsEnum) sb.Append(Convert.ToInt64(v, CultureInfo.InvariantCulture));
            else if (t == typeof(float)) sb.Append(((float)v).ToString("R", CultureInfo.InvariantCulture));
            else if (t == typeof(double)) sb.Append(((double)v).ToString("R", CultureInfo.InvariantCulture));
            else if (t == typeof(char)) WriteString(sb, v.ToString());
            else if (t.IsPrimitive) sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture));
            else if (typeof(Object).IsAssignableFrom(t)) sb.Append("{\"instanceID\":").Append(v is Object o && o ? o.GetInstanceID() : 0).Append('}');
            else if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                sb.Append('[');
                bool first = true;
                if (v != null)
                    foreach (var e in (IEnumerable)v)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        if (pretty) sb.Append('\n').Append(' ', (depth + 1) * 4);
                        WriteValue(sb, e, et, pretty, depth + 1);
                    }
                if (pretty && !first) sb.Append('\n').Append(' ', depth * 4);
                sb.Append(']');
            }
            else WriteObject(sb, v ?? Engine.Create(t), pretty, depth);
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4")); else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        static void ReadObject(JsonElement e, object target)
        {
            if (e.ValueKind != JsonValueKind.Object) return;
            var fields = SerializedFields(target.GetType()).GroupBy(f => f.Name).ToDictionary(g => g.Key, g => g.Last());
            foreach (var p in e.EnumerateObject())
                if (fields.TryGetValue(p.Name, out var f) && !typeof(Object).IsAssignableFrom(f.FieldType))
                    f.SetValue(target, ReadValue(p.Value, f.FieldType, f.GetValue(target)));
        }

        static object ReadValue(JsonElement e, Type t, object existing)
        {
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ToString();
            if (t == typeof(bool)) return e.ValueKind == JsonValueKind.True;
            if (t.IsEnum) return Enum.ToObject(t, e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString()) : (object)e.GetInt64());
            if (t == typeof(char)) return (e.GetString() ?? "\0")[0];
            if (t.IsPrimitive) return Convert.ChangeType(e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText(), t, CultureInfo.InvariantCulture);
            if (typeof(Object).IsAssignableFrom(t)) return existing;
            if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                if (e.ValueKind == JsonValueKind.Array)
                    foreach (var x in e.EnumerateArray()) list.Add(ReadValue(x, et, null));
                if (!t.IsArray) return list;
                var arr = Array.CreateInstance(et, list.Count);
                list.CopyTo(arr, 0);
                return arr;
            }
            object o = existing ?? Engine.Create(t);
            ReadObject(e, o);
            return o;
        }
    }
}
