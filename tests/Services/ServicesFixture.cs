using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Firebase.RemoteConfig;
using NUnit.Framework;
using SdkIntegration;
using UnityEngine;
using Zenject;

/// <summary>
/// Starts the game's project context on the host the way the app starts: each Launch is an app
/// start (a new process: the inventory cache of Dependency is emptied), over the saved data of
/// the last one unless the test wipes it.
/// </summary>
public abstract class ServicesFixture
{
    protected static DiContainer Container => ProjectContext.Instance.Container;
    protected static T Get<T>() => Container.Resolve<T>();
    protected static string CloudFile => Path.Combine(Application.persistentDataPath, "CloudServices.json");

    /// <summary>A fresh install: no saved data, no cloud save, no remote config, the network on.</summary>
    [SetUp]
    [TearDown]
    public void Wipe()
    {
        Host.Reset();
        Host.WebHost = null;
        PlayerPrefs.DeleteAll();
        File.Delete(CloudFile);
        var cache = Path.Combine(Application.persistentDataPath, "cachero");
        if (Directory.Exists(cache)) Directory.Delete(cache, true);
        FirebaseRemoteConfig.ConfigFile = null;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    /// <summary>Quits the running app (its container is disposed) and starts it again.</summary>
    protected static void Launch()
    {
        Host.Reset();
        typeof(Dependency).GetField("inventory", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        ProjectContext.Instance.EnsureIsInitialized();
        // Remote config answers a frame late; the promotion service follows it.
        Host.RunFrames(3);
    }

    /// <summary>A scene whose context installs the given installers (and injects the scene).</summary>
    protected static DiContainer Scene(params ScriptableObjectInstaller[] installers)
    {
        var go = new GameObject("SceneContext");
        go.SetActive(false);
        var context = go.AddComponent<SceneContext>();
        context.ScriptableObjectInstallers = installers;
        go.SetActive(true);
        return context.Container;
    }

    /// <summary>A scene with a MenuManager, so menus can open.</summary>
    protected static DiContainer MenuScene()
    {
        new GameObject("Menus").AddComponent<MenuManager>();
        return Scene();
    }

    /// <summary>The intro scene's serial panel, with its message, code field and button.</summary>
    protected static SerialValidation SerialPanel()
    {
        var serial = new GameObject("Serial").AddComponent<SerialValidation>();
        serial.errorText = new GameObject("Error").AddComponent<TMPro.TextMeshProUGUI>();
        serial.inputField = new GameObject("Code").AddComponent<TMPro.TMP_InputField>();
        serial.tryValidateButton = new GameObject("Validate").AddComponent<UnityEngine.UI.Button>();
        return serial;
    }

    /// <summary>Presses the named button of the open yes/no dialog.</summary>
    protected static void Answer(string button)
    {
        Host.Frame();
        Host.Click(YesNoDialogMenu.instance.transform.Find(button).gameObject);
        Host.Frame();
    }

    /// <summary>Remote config values (Firebase console) for the next fetch.</summary>
    protected static void RemoteConfig(string json)
    {
        var path = Path.Combine(Application.persistentDataPath, "remote-config.json");
        File.WriteAllText(path, json.Replace('\'', '"'));
        FirebaseRemoteConfig.ConfigFile = path;
    }

    /// <summary>Runs frames until the condition holds, letting real downloads finish meanwhile.</summary>
    protected static bool RunUntilReal(Func<bool> condition, int maxMilliseconds = 10000)
    {
        var watch = Stopwatch.StartNew();
        while (!condition() && watch.ElapsedMilliseconds < maxMilliseconds)
        {
            Host.Frame();
            Thread.Sleep(1);
        }
        return condition();
    }

    /// <summary>A port of this machine where nothing listens.</summary>
    protected static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>A web server on this machine; Host.WebHost sends every WWW http url to it.</summary>
    protected sealed class LocalWeb : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly List<string> Requests = new List<string>();

        public LocalWeb(Func<string, (int status, byte[] body)> answer)
        {
            var port = FreePort();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Host.WebHost = $"http://127.0.0.1:{port}";
            Task.Run(async () =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await listener.GetContextAsync(); } catch { return; }
                    lock (Requests) Requests.Add(context.Request.Url.AbsolutePath);
                    var (status, body) = answer(context.Request.Url.AbsolutePath);
                    context.Response.StatusCode = status;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });
        }

        public static byte[] Text(string text) => System.Text.Encoding.UTF8.GetBytes(text);

        /// <summary>The head of a PNG image of the given size (enough for its width and height).</summary>
        public static byte[] Png(int width, int height)
        {
            var png = new byte[33];
            new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(png, 0);
            BitConverter.GetBytes(IPAddress.HostToNetworkOrder(width)).CopyTo(png, 16);
            BitConverter.GetBytes(IPAddress.HostToNetworkOrder(height)).CopyTo(png, 20);
            return png;
        }

        public void Dispose()
        {
            listener.Close();
            Host.WebHost = null;
        }
    }
}
