// The stand-in's own host API (not Unity's): resets the world, runs simulated frames, feeds input and scenes.
using System;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Host
    {
        static string s_DataFolder;

        public static bool LogToConsole { get; set; } = true;
        public static string WebHost { get; set; }

        internal static string RewriteUrl(string url)
        {
            if (string.IsNullOrEmpty(WebHost) || !url.StartsWith("http", StringComparison.OrdinalIgnoreCase)) return url;
            var u = new Uri(url);
            return WebHost.TrimEnd('/') + u.PathAndQuery;
        }

        public static event Action WorldReset;
        public static event Action FrameStarted;
        public static event Action FixedStepped;
        public static event Action Updated;
        public static event Action LateUpdated;
        public static event Action FrameEnded;

        public static string DataFolder
        {
            get
            {
                if (s_DataFolder == null)
                {
                    s_DataFolder = Path.Combine(Path.GetTempPath(), "unity-host-" + Environment.ProcessId + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
                    Directory.CreateDirectory(s_DataFolder);
                }
                return s_DataFolder;
            }
            set
            {
                s_DataFolder = value;
                if (value != null) Directory.CreateDirectory(value);
                PlayerPrefs.Reload();
            }
        }

        public static void Reset()
        {
            if (Engine.s_InFrame) throw new InvalidOperationException("Host.Reset cannot run inside a frame.");
            Engine.DestroyAll();
            Coroutines.Reset();
            Time.Reset();
            Random.InitState(0);
            Input.Reset();
            Application.s_Focused = true;
            SceneManager.ResetScenes();
            Raise(WorldReset);
        }

        public static void Frame()
        {
            if (Engine.s_InFrame) throw new InvalidOperationException("Host.Frame cannot run inside a frame.");
            Engine.s_InFrame = true;
            try
            {
                SceneManager.ProcessRequests();
                Time.Advance();
                Input.NextFrame();
                Raise(FrameStarted);
                Engine.RunStarts();
                while (Time.NextFixedStep())
                {
                    Time.s_InFixed = true;
                    try
                    {
                        Engine.RunMessage(i => i.FixedUpdate);
                        Raise(FixedStepped);
                        Coroutines.Resume(Coroutines.Phase.Fixed);
                    }
                    finally { Time.s_InFixed = false; }
                }
                Engine.RunStarts();
                Engine.RunMessage(i => i.Update);
                Coroutines.Resume(Coroutines.Phase.Update);
                Raise(Updated);
                Engine.RunMessage(i => i.LateUpdate);
                Raise(LateUpdated);
                Coroutines.Resume(Coroutines.Phase.EndOfFrame);
                Raise(FrameEnded);
                Engine.ProcessDestroyQueue();
                SceneManager.ProcessRequests();
            }
            finally { Engine.s_InFrame = false; }
        }

        public static void RunFrames(int n) { for (int i = 0; i < n; i++) Frame(); }
        public static void RunSeconds(float seconds) => RunFrames((int)Math.Ceiling(seconds / Time.FrameLength - 1e-3));
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 60f)
        {
            int max = (int)Math.Ceiling(maxSeconds / Time.FrameLength - 1e-3);
            for (int i = 0; i < max; i++)
            {
                if (condition()) return true;
                Frame();
            }
            return condition();
        }

        public static void SetBuildScenes(params string[] names) => SceneManager.SetBuild(names);
        public static void RegisterScene(string name, Action content) => SceneManager.Register(name, content);
        public static void LoadScene(string name) => SceneManager.LoadScene(name);

        public static void PointerDown(Vector2 screen) { Input.s_Position = screen; Input.s_Pressed = true; }
        public static void PointerMove(Vector2 screen) { Input.s_Position = screen; }
        public static void PointerUp() { Input.s_Pressed = false; }
        public static void Tap(Vector2 screen) { PointerDown(screen); Frame(); PointerUp(); Frame(); }
        public static void Drag(Vector2 from, Vector2 to, int frames)
        {
            PointerDown(from);
            Frame();
            for (int i = 1; i <= Math.Max(1, frames); i++) { PointerMove(Vector2.Lerp(from, to, i / (float)Math.Max(1, frames))); Frame(); }
            PointerUp();
            Frame();
        }
        public static void Key(KeyCode key) { Input.s_HeldKeys.Add(key); Frame(); Input.s_HeldKeys.Remove(key); Frame(); }

        public static void ApplicationPause(bool paused) => Broadcast("OnApplicationPause", paused);
        public static void ApplicationFocus(bool focused) { Application.s_Focused = focused; Broadcast("OnApplicationFocus", focused); }
        static void Broadcast(string message, object arg)
        {
            foreach (MonoBehaviour mb in Engine.FindObjects(typeof(MonoBehaviour), false))
                if (!mb.m_Destroyed && mb.m_Awoken) Engine.SendArg(mb, message, arg);
        }

        internal static void Raise(Action a)
        {
            if (a == null) return;
            foreach (Action d in a.GetInvocationList())
            {
                try { d(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
