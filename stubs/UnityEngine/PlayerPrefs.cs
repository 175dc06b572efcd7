// Stand-in for UnityEngine.PlayerPrefs (Unity engine): typed key-value store saved to a file in Host.DataFolder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static partial class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;
        static string FilePath => Path.Combine(Host.DataFolder, "playerprefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                {
                    using var doc = JsonDocument.Parse(File.ReadAllText(FilePath));
                    foreach (var p in doc.RootElement.EnumerateObject())
                    {
                        string t = p.Value[0].GetString();
                        var v = p.Value[1];
                        s_Values[p.Name] = t == "i" ? v.GetInt32() : t == "f" ? (object)v.GetSingle() : v.GetString();
                    }
                }
                return s_Values;
            }
        }

        internal static void Reload() { s_Values = null; }

        /// <summary>
        /// Every change is written to the file at once, unlike Unity, which keeps changes in memory
        /// until Save is called or the application quits.
        /// </summary>
        static void Set(string key, object value) { Values[key] = value; Save(); }
        static T Get<T>(string key, T def) => Values.TryGetValue(key, out var v) && v is T t ? t : def;

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key) => Get(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public static float GetFloat(string key) => Get(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
        public static string GetString(string key) => Get(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }

        public static void Save()
        {
            using var ms = new MemoryStream();
            using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                foreach (var kv in Values)
                {
                    w.WriteStartArray(kv.Key);
                    if (kv.Value is int i) { w.WriteStringValue("i"); w.WriteNumberValue(i); }
                    else if (kv.Value is float f) { w.WriteStringValue("f"); w.WriteNumberValue(f); }
                    else { w.WriteStringValue("s"); w.WriteStringValue((string)kv.Value); }
                    w.WriteEndArray();
                }
                w.WriteEndObject();
            }
            File.WriteAllBytes(FilePath, ms.ToArray());
        }
    }
}
