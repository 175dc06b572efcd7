// The scenes of the game's start and end as the host builds them (issue 8): Boot (build 0), Intro
// (build 1), "load screen" and Ending, each with only the objects and serialized fields the code reads.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NUnit.Framework;
using Renbevan.LocalizationTool;
using SdkIntegration;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Zenject;

public static class BootScenes
{
    /// <summary>The game's build list, the four scenes, and the main menu as a bare scene with its context.</summary>
    public static void Register()
    {
        Host.SetBuildScenes(ScenesFromBuildSettings.scenes);
        Host.RegisterScene("Boot", () => Boot());
        Host.RegisterScene("Intro", Intro);
        Host.RegisterScene("load screen", LoadScreen);
        Host.RegisterScene("Ending", Ending);
        Host.RegisterScene("MainMenu", () => Context());
    }

    public static SceneContext Context(params ScriptableObjectInstaller[] installers)
    {
        var context = new GameObject("SceneContext").AddComponent<SceneContext>();
        context.ScriptableObjectInstallers = installers;
        return context;
    }

    /// <summary>
    /// The language set-up, the storage-permission screen (two explanation pages, each with its ask
    /// button), the dispatcher its callbacks use, and the OBB loader.
    /// </summary>
    public static AndroidAskPermissionBehaviour Boot()
    {
        new GameObject("Localization").AddComponent<ForceInitializeLocalizationService>().instance = Resources.Load<LocalizationService>("LocalizationService");
        new GameObject("UnityMainThreadDispatcher").AddComponent<UnityMainThreadDispatcher>();
        var screen = UiPrefab.Canvas<AndroidAskPermissionBehaviour>("AskPermission");
        screen.explanationUIs = new[] { UiPrefab.Child(screen, "Explanation 1"), UiPrefab.Child(screen, "Explanation 2") };
        screen.askPermissionButtons = screen.explanationUIs.Select(page => UiPrefab.Button(page.transform, "Allow")).ToArray();
        screen.quitButton = UiPrefab.Button(screen, "Quit");
        new GameObject("ObbLoader").AddComponent<ObbLoader>();
        return screen;
    }

    /// <summary>The intro with its hidden loading bar and its hidden serial panel.</summary>
    public static void Intro()
    {
        Context();
        var intro = UiPrefab.Canvas<IntroScene>("Intro");
        intro.loadingBarSlider = UiPrefab.Add<Slider>(intro, "Loading bar");
        intro.loadingBarSlider.gameObject.SetActive(false);
        var serial = intro.serialValidation = UiPrefab.Add<SerialValidation>(intro, "Serial");
        serial.errorText = UiPrefab.Tmp(serial, "Error");
        serial.inputField = UiPrefab.Add<TMP_InputField>(serial, "Code");
        serial.tryValidateButton = UiPrefab.Button(serial, "Validate");
        serial.gameObject.SetActive(false);
    }

    public static void LoadScreen()
    {
        Context();
        new GameObject("SceneLoader").AddComponent<SceneLoader>().Set("progressSlider", UiPrefab.Add<Slider>(null, "Progress"));
    }

    /// <summary>The ending video, its two dialog lines (keys "Ending/1" and "Ending/2") and the hidden closing text.</summary>
    public static void Ending()
    {
        Context();
        new GameObject("MenuManager").AddComponent<MenuManager>();
        var ending = new GameObject("Ending").AddComponent<global::Ending>();
        ending.dialog = ScriptableObject.CreateInstance<DialogData>();
        ending.dialog.dialogs = new[] { new LocalizedString { key = "Ending/1" }, new LocalizedString { key = "Ending/2" } };
        ending.videoPlayer = new GameObject("Video").AddComponent<VideoPlayer>();
        ending.videoPlayer.clip = new VideoClip("Ending", 60);
        ending.finalTextCanvasGroup = UiPrefab.CanvasGroup(UiPrefab.Canvas<Canvas>("Final text"), "Text");
        ending.finalTextCanvasGroup.alpha = 0f;
    }
}

/// <summary>
/// A fresh install at each test: no saved data, no cloud data, the statics of a new run, the
/// expansion file in place; errors and exceptions the game logs fail the test.
/// </summary>
public abstract class BootFixture
{
    protected LoggedErrors errors;

    [SetUp]
    public void Install()
    {
        Host.Reset();
        PlayerPrefs.DeleteAll();
        System.IO.File.Delete(System.IO.Path.Combine(Application.persistentDataPath, "CloudServices.json"));
        GooglePlayDownloader.MainObbInstalled = true;
        NewRun();
        errors = new LoggedErrors();
        BootScenes.Register();
    }

    [TearDown]
    public void Quit()
    {
        errors.Dispose();
        Host.Reset();
        NewRun();
        CollectionAssert.IsEmpty(errors);
    }

    /// <summary>The app is started again on an English device: what lives for one run (statics, asset state) starts over.</summary>
    protected static void NewRun()
    {
        Application.systemLanguage = SystemLanguage.English;
        LocalizationService.instance.currentLanguage = null;
        const BindingFlags statics = BindingFlags.NonPublic | BindingFlags.Static;
        typeof(Dependency).GetField("inventory", statics).SetValue(null, null);
        typeof(Services.OpenGameCounterService).GetField("alreadyIncrementedOnce", statics).SetValue(null, false);
        typeof(SessionPlayerPrefs).GetMethod("DeleteAll", statics).Invoke(null, null);
    }

    /// <summary>Runs frames until the condition holds, giving real file reads (WWW) time to finish.</summary>
    protected static bool RunUntilReal(System.Func<bool> condition)
    {
        for (var i = 0; i < 2000 && !condition(); i++)
        {
            Host.Frame();
            System.Threading.Thread.Sleep(1);
        }
        return condition();
    }

    protected static DiContainer Project => ProjectContext.Instance.Container;

    protected static string ActiveScene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
}
