// Stand-in for UnityEngine.SceneManagement (Unity engine): Scene, SceneManager and loading by the host's registered scene contents.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public partial struct Scene : IEquatable<Scene>
    {
        readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }

        SceneManager.SceneData Data => SceneManager.Get(m_Handle);
        public int handle => m_Handle;
        public string name => Data?.Name ?? "";
        public int buildIndex => Data?.BuildIndex ?? -1;
        public bool IsValid() => Data != null;
        public GameObject[] GetRootGameObjects() => Engine.Roots(m_Handle).ToArray();

        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
        public bool Equals(Scene o) => m_Handle == o.m_Handle;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => m_Handle;
    }

    public static partial class SceneManager
    {
        internal sealed class SceneData { public int Handle; public string Name, Path; public int BuildIndex; public bool Loaded; }

        internal const int DontDestroyHandle = 1;
        static readonly Dictionary<int, SceneData> s_Scenes = new Dictionary<int, SceneData>();
        static readonly Dictionary<string, Action> s_Contents = new Dictionary<string, Action>();
        static string[] s_Build = new string[0];
        static int s_NextHandle, s_Active;
        static readonly List<KeyValuePair<string, AsyncOperation>> s_Requests = new List<KeyValuePair<string, AsyncOperation>>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        static SceneManager() { ResetScenes(); }

        internal static int ActiveHandle => s_Active;
        internal static SceneData Get(int handle) => s_Scenes.TryGetValue(handle, out var d) ? d : null;

        public static Scene GetActiveScene() => new Scene(s_Active);

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            string name = NameOf(sceneBuildIndex);
            if (name != null) LoadScene(name, mode);
        }
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            // Outside a frame the scene loads at once, before this call returns. Unity always
            // finishes a non-async LoadScene in the next frame.
            if (Engine.s_InFrame) s_Requests.Add(new KeyValuePair<string, AsyncOperation>(Mode(sceneName, mode), null));
            else DoLoad(sceneName, mode);
        }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            string name = NameOf(sceneBuildIndex);
            return name != null ? LoadSceneAsync(name, mode) : null;
        }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation();
            s_Requests.Add(new KeyValuePair<string, AsyncOperation>(Mode(sceneName, mode), op));
            return op;
        }

        static string Mode(string name, LoadSceneMode mode) => (mode == LoadSceneMode.Additive ? "+" : "") + name;
        static string NameOf(int index)
        {
            if (index >= 0 && index < s_Build.Length) return s_Build[index];
            Debug.LogError($"Cannot load scene: Invalid scene name (empty string) and invalid build index {index}");
            return null;
        }
        static int IndexOf(string name)
        {
            for (int i = 0; i < s_Build.Length; i++)
                if (s_Build[i] == name || System.IO.Path.GetFileNameWithoutExtension(s_Build[i]) == name) return i;
            return -1;
        }

        internal static void ProcessRequests()
        {
            foreach (var r in s_Requests.ToArray())
            {
                if (r.Value != null && !r.Value.allowSceneActivation) { r.Value.m_Progress = 0.9f; continue; }
                s_Requests.Remove(r);
                bool add = r.Key.StartsWith("+");
                DoLoad(add ? r.Key.Substring(1) : r.Key, add ? LoadSceneMode.Additive : LoadSceneMode.Single);
                r.Value?.Complete();
            }
        }

        static void Unload(int handle)
        {
            var d = Get(handle);
            if (d == null || !d.Loaded) return;
            foreach (var g in Engine.Roots(handle)) Engine.DestroyNow(g);
            d.Loaded = false;
            s_Scenes.Remove(handle);
        }

        static void DoLoad(string name, LoadSceneMode mode)
        {
            // A name that is not in the build list still produces a loaded scene here, with build
            // index -1. Unity logs an error and loads nothing for a scene that is not in the build
            // settings.
            int index = IndexOf(name);
            string shortName = index >= 0 ? System.IO.Path.GetFileNameWithoutExtension(s_Build[index]) : System.IO.Path.GetFileNameWithoutExtension(name);
            if (mode == LoadSceneMode.Single)
                foreach (var h in s_Scenes.Keys.Where(h => h != DontDestroyHandle).ToArray()) Unload(h);
            var d = new SceneData { Handle = ++s_NextHandle, Name = shortName, Path = index >= 0 ? s_Build[index] : name, BuildIndex = index, Loaded = true };
            s_Scenes[d.Handle] = d;
            if (mode == LoadSceneMode.Single) { s_Active = d.Handle; Time.s_LevelLoadTime = Time.s_Time; }
            int prev = s_Active;
            s_Active = d.Handle;
            if (s_Contents.TryGetValue(shortName, out var content) || s_Contents.TryGetValue(name, out content))
            {
                Engine.BeginBatch();
                try { content(); }
                catch (Exception e) { Debug.LogException(e); }
                finally { Engine.EndBatch(); }
            }
            s_Active = mode == LoadSceneMode.Single ? d.Handle : prev;
            sceneLoaded?.Invoke(new Scene(d.Handle), mode);
        }

        internal static void SetBuild(string[] names) { s_Build = names ?? new string[0]; }
        internal static void Register(string name, Action content) { s_Contents[name] = content; }

        internal static void ResetScenes()
        {
            s_Scenes.Clear(); s_Contents.Clear(); s_Requests.Clear(); s_Build = new string[0];
            s_Scenes[DontDestroyHandle] = new SceneData { Handle = DontDestroyHandle, Name = "DontDestroyOnLoad", Path = "", BuildIndex = -1, Loaded = true };
            s_Scenes[2] = new SceneData { Handle = 2, Name = "", Path = "", BuildIndex = -1, Loaded = true };
            s_Active = 2; s_NextHandle = 2;
            sceneLoaded = null;
        }
    }
}
