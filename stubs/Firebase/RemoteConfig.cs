// Stand-in for Firebase Remote Config (Firebase.RemoteConfig, legacy static API): a fetch reads the JSON file named by
// FirebaseRemoteConfig.ConfigFile (no file = defaults only); ContinueWith callbacks run on the main thread in the next frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.RemoteConfig
{
    public struct ConfigValue
    {
        readonly string value;
        internal ConfigValue(string value) { this.value = value; }
        public string StringValue => value ?? string.Empty;
    }

    public static class FirebaseRemoteConfig
    {
        // Host-facing: path of a JSON object file {"key": value, ...}; a string value is used as is,
        // any other value (number, bool, object) as its JSON text. Null or a missing file: no remote values.
        public static string ConfigFile { get; set; }

        static Dictionary<string, string> fetched, active = new Dictionary<string, string>();

        static FirebaseRemoteConfig()
        {
            Host.WorldReset += () => { fetched = null; active = new Dictionary<string, string>(); };
        }

        public static FetchTask FetchAsync(TimeSpan cacheExpiration) => new FetchTask(() => fetched = Read(ConfigFile));

        public static bool ActivateFetched()
        {
            if (fetched == null) return false;
            active = fetched;
            fetched = null;
            return true;
        }

        public static ConfigValue GetValue(string key) => new ConfigValue(active.TryGetValue(key, out var v) ? v : null);

        static Dictionary<string, string> Read(string path)
        {
            var values = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) return values;
            using (var doc = JsonDocument.Parse(File.ReadAllText(path)))
                foreach (var p in doc.RootElement.EnumerateObject())
                    values[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
            return values;
        }
    }

    // A task that has already run (faulted if the work threw). Its ContinueWith hands the continuation to the
    // host frame loop, so game callbacks run on the one main thread like every other timer here.
    public sealed class FetchTask : Task
    {
        static readonly List<Action> pending = new List<Action>();

        static FetchTask()
        {
            Host.Updated += () => { var run = pending.ToArray(); pending.Clear(); foreach (var a in run) a(); };
            Host.WorldReset += pending.Clear;
        }

        internal FetchTask(Action work) : base(work) { RunSynchronously(); }

        public new Task ContinueWith(Action<Task> continuation)
        {
            var done = new TaskCompletionSource<bool>();
            pending.Add(() =>
            {
                try { continuation(this); done.SetResult(true); }
                catch (Exception e) { Console.WriteLine("[FirebaseRemoteConfig] continuation threw: " + e); done.SetException(e); }
            });
            return done.Task;
        }
    }
}
