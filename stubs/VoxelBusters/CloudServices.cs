// Stand-in for VoxelBusters Native Plugins cloud key-value store (VoxelBusters.NativePlugins.CloudServices): the cloud is a
// JSON file (<persistentDataPath>/CloudServices.json) written on every change; Synchronise
// re-reads it and reports keys another device changed (host edits of the file) through KeyValueStoreDidChangeExternallyEvent.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public enum eCloudDataStoreValueChangeReason { SERVER }

    public class CloudServices
    {
        public delegate void InitialiseCompletion(bool _success);
        public delegate void SynchroniseCompletion(bool _success);
        public delegate void KeyValueStoreChangedExternallyResponse(eCloudDataStoreValueChangeReason _reason, string[] _changedKeys);

        public static event InitialiseCompletion KeyValueStoreDidInitialiseEvent;
        public static event SynchroniseCompletion KeyValueStoreDidSynchroniseEvent;
        public static event KeyValueStoreChangedExternallyResponse KeyValueStoreDidChangeExternallyEvent;

        Dictionary<string, object> values;
        string path;

        internal static void ResetEvents() { KeyValueStoreDidInitialiseEvent = null; KeyValueStoreDidSynchroniseEvent = null; KeyValueStoreDidChangeExternallyEvent = null; }

        public void Initialise()
        {
            path = Path.Combine(Application.persistentDataPath, "CloudServices.json");
            values = Load(path);
            KeyValueStoreDidInitialiseEvent?.Invoke(true);
        }

        public bool IsInitialised() => values != null;

        public void Synchronise()
        {
            if (values == null) { KeyValueStoreDidSynchroniseEvent?.Invoke(false); return; }
            var remote = Load(path);
            var changed = remote.Keys.Union(values.Keys).Where(k => Text(remote, k) != Text(values, k)).ToArray();
            values = remote;
            if (changed.Length > 0) KeyValueStoreDidChangeExternallyEvent?.Invoke(eCloudDataStoreValueChangeReason.SERVER, changed);
            KeyValueStoreDidSynchroniseEvent?.Invoke(true);
        }

        public bool GetBool(string _key) => Get(_key) is bool b && b;
        public long GetLong(string _key) => Get(_key) is long or double ? Convert.ToInt64(Get(_key)) : 0;
        public double GetDouble(string _key) => Get(_key) is long or double ? Convert.ToDouble(Get(_key)) : 0;
        public string GetString(string _key) => Get(_key) as string;
        public IList GetList(string _key) => Get(_key) as IList;
        public IDictionary GetDictionary(string _key) => Get(_key) as IDictionary;

        public void SetBool(string _key, bool _value) => Set(_key, _value);
        public void SetLong(string _key, long _value) => Set(_key, _value);
        public void SetDouble(string _key, double _value) => Set(_key, _value);
        public void SetString(string _key, string _value) => Set(_key, _value);
        public void SetList(string _key, IList _value) => Set(_key, _value);
        public void SetDictionary(string _key, IDictionary _value) => Set(_key, _value);

        public void RemoveKey(string _key) { Require(); values.Remove(_key); Save(); }
        public void RemoveAllKeys() { Require(); values.Clear(); Save(); }

        void Require() { if (values == null) throw new InvalidOperationException("CloudServices is not initialised."); }

        object Get(string key)
        {
            Require();
            return values.TryGetValue(key, out var v) ? v : null;
        }

        void Set(string key, object value)
        {
            Require();
            values[key] = FromJson(JsonSerializer.SerializeToElement(value));
            Save();
        }

        void Save() => File.WriteAllText(path, JsonSerializer.Serialize(values));

        static string Text(Dictionary<string, object> d, string key) => d.TryGetValue(key, out var v) ? JsonSerializer.Serialize(v) : null;

        static Dictionary<string, object> Load(string path)
        {
            if (!File.Exists(path)) return new Dictionary<string, object>();
            using (var doc = JsonDocument.Parse(File.ReadAllText(path)))
                return (Dictionary<string, object>)FromJson(doc.RootElement);
        }

        // JSON to the plain types the plugin hands out: string, bool, long, double, List<object>, Dictionary<string, object>.
        static object FromJson(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Number: return e.TryGetInt64(out var l) ? l : (object)e.GetDouble();
                case JsonValueKind.Array: return e.EnumerateArray().Select(FromJson).ToList();
                case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => FromJson(p.Value));
                default: return null;
            }
        }
    }
}
