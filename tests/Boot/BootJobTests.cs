// Issue 8: the seven jobs of the game's start, each run from its start.
using System.Linq;
using AudioSystem;
using HardcoreMode.Internal;
using NUnit.Framework;
using Renbevan.LocalizationTool;
using SdkIntegration.Ads;
using Services;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Zenject;
using Object = UnityEngine.Object;

/// <summary>
/// Each test here drives scenes through Host, which steps frames and simulated seconds, and reads
/// services through Project and the active scene through ActiveScene, all taken from BootFixture.
/// </summary>
public class BootJobTests : BootFixture
{
    [Test]
    public void ProjectContext_InstallsOnceBeforeTheFirstScene_RunsItsServicesAndDisposesThemOnQuit()
    {
        // No ProjectContext may exist before the first load, so the one found afterwards can only
        // come from loading the scene.
        Assert.IsNull(Object.FindObjectOfType<ProjectContext>());
        Host.LoadScene("MainMenu");
        // The NonLazy services were built with no one asking: the launch is counted, the menu music fades in.
        Assert.AreEqual(1, PlayerPrefs.GetInt("my open game counter"));
        // Two simulated seconds give the fade-in time to raise the volume. Straight after the load
        // a source can be playing at volume 0.
        Host.RunSeconds(2f);
        // Any playing source with volume above zero passes, so the check does not depend on which
        // object owns the music.
        Assert.IsTrue(Object.FindObjectsOfType<AudioSource>().Any(source => source.isPlaying && source.volume > 0f));
        var nonLazy = new[] { typeof(BackgroundMusicSystem), typeof(RateMyFuckingAppMessageFixer), typeof(NotificationManager.NotificationManager),
            typeof(CollectableProgress), typeof(LifeProduction), typeof(OpenGameCounterService), typeof(InputService), typeof(global::RemoteSettings),
            typeof(InventorySyncService), typeof(CollectableProgressSyncService), typeof(IAdsManager) };
        // Each type is resolved by its Type object, and the type's name is the failure message, so
        // a missing binding names the service at fault. IAdsManager is checked through its
        // interface.
        foreach (var type in nonLazy) Assert.IsNotNull(Project.Resolve(type), type.Name);

        // Ticked every frame: the input service follows a press.
        Host.PointerDown(new Vector2(100, 200));
        // The first frame after the press must read Begin and the second must read Update. This
        // holds only if the input service is ticked once per frame and keeps the press across
        // frames.
        Host.Frame();
        Assert.AreEqual(InputService.State.Begin, Project.Resolve<InputService>().state);
        Host.Frame();
        Assert.AreEqual(InputService.State.Update, Project.Resolve<InputService>().state);
        // The pointer is released so that no held press carries into the scene change below.
        Host.PointerUp();

        // The global signals outlive scene loads: the next scene's context hands out the same ones.
        var signals = new[] { typeof(DoubleKillSignal), typeof(PlayerKillsSignal), typeof(StageCompletedSignal), typeof(RewardCollectedSignal),
            typeof(MenuStateChangedSignal), typeof(FacebookLoginChangedSignal) };
        // The project's instances are captured before the scene change, so they can be compared by
        // identity with what the next scene's container resolves.
        var declared = signals.Select(Project.Resolve).ToArray();
        var completed = 0;
        // The listener goes on the project's signal. The scene container's signal fired below
        // reaches it only if both are the same object.
        Project.Resolve<StageCompletedSignal>().Listen(() => completed++);
        var project = ProjectContext.Instance;
        Host.LoadScene("Intro");
        var scene = Object.FindObjectOfType<SceneContext>().Container;
        // AreSame, not just non-null: the project context must survive the load and not be rebuilt
        // by it.
        Assert.AreSame(project, ProjectContext.Instance);
        // The signals are compared element by element, so every one of them must be the project's
        // instance, in the same order.
        CollectionAssert.AreEqual(declared, signals.Select(scene.Resolve));
        scene.Resolve<StageCompletedSignal>().Fire();
        Assert.AreEqual(1, completed);
        // The counter is still 1 after a second scene load, so it counts launches and not scene
        // loads.
        Assert.AreEqual(1, PlayerPrefs.GetInt("my open game counter"));

        // Quitting disposes the services: the notification manager leaves its come-back reminder.
        Host.Reset();
        // Host.Reset tears the containers down and their disposables run. The notification key is
        // expected to exist only after that.
        Assert.IsTrue(PlayerPrefs.HasKey("full game callback notification"));
    }

    [Test]
    public void SceneContext_InjectsTheSceneUnderTheProjectBeforeStart_ThenRunsInjectMethods()
    {
        // This name must match both the registered builder and the load below. The builder's
        // content replaces the real scene's.
        const string level = "Chapter 1 Hardcore 1";
        Host.RegisterScene(level, () =>
        {
            // The camera is tagged MainCamera, so lookups through Camera.main find it.
            new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" }.AddComponent<CameraController>();
            new GameObject("MenuManager").AddComponent<MenuManager>();
            Object.Instantiate(Resources.Load<Tile>("Prefabs/Tile"));
            Object.Instantiate(Resources.Load<Player>("Prefabs/Player"));
            Object.Instantiate(Resources.Load<HardcoreGameUI>("Prefabs/HardcoreGameUI"));
            // The challenge data is a fresh instance, so the turn limit read later is that type's
            // default.
            new GameObject("HardcoreGameManager").AddComponent<HardcoreGameManager>().challengeData = ScriptableObject.CreateInstance<HardcoreChallengeData>();
            // The context is added last, after every object it is to inject already exists in the
            // scene.
            BootScenes.Context(ScriptableObject.CreateInstance<HardcoreContext>());
        });
        Host.LoadScene(level);
        // One frame lets the Start methods run. The assertions below read what Start wrote.
        Host.Frame();
        var scene = Object.FindObjectOfType<SceneContext>().Container;
        // Start read the scene's own bindings (counter, texts) and the project's localization.
        Assert.AreEqual("0/10 " + LocalizationService.GetString("Generic/turns"), Object.FindObjectOfType<HardcoreGameUI>().moveCounterText.text);
        // The scene container hands out the project's Inventory, so scene lookups fall through to
        // the parent container.
        Assert.AreSame(Project.Resolve<Inventory>(), scene.Resolve<Inventory>());

        // The [Inject] Constructor built the turn manager on the injected player: a turn end goes round to the player.
        var turns = new System.Collections.Generic.List<GameManager.Turn>();
        scene.Resolve<TurnChangedSignal>().Listen(turns.Add);
        scene.Resolve<PlayerEndTurnSignal>().Fire();
        Host.Frame();
        // One player turn end must produce exactly Enemies and then Player, in that order, within
        // one frame.
        CollectionAssert.AreEqual(new[] { GameManager.Turn.Enemies, GameManager.Turn.Player }, turns);
    }

    [Test]
    public void Boot_AsksForStoragePermission_ThenFetchesTheExpansionFileAndLoadsTheIntro()
    {
        // With the expansion file marked missing, Boot has to fetch it after permission is
        // granted.
        GooglePlayDownloader.MainObbInstalled = false;
        Host.LoadScene("Boot");
        Host.RunSeconds(1f);
        var screen = Object.FindObjectOfType<AndroidAskPermissionBehaviour>();
        // Only the first explanation page is showing before any answer.
        Assert.AreEqual(new[] { true, false }, screen.explanationUIs.Select(page => page.activeSelf));
        Assert.AreEqual("Boot", ActiveScene);

        Host.Click(screen.askPermissionButtons[0].gameObject);
        // RunUntilReal must reach Intro, or the test fails. The checks below confirm that
        // permission was granted and that the expansion file path now resolves.
        Assert.IsTrue(RunUntilReal(() => ActiveScene == "Intro"));
        Assert.IsTrue(AndroidPermissionsManager.IsPermissionGranted(AndroidAskPermissionBehaviour.STORAGE_PERMISSION));
        Assert.IsNotNull(GooglePlayDownloader.GetMainOBBPath(GooglePlayDownloader.GetExpansionFilePath()));
    }

    [Test]
    public void Intro_InitialisesCloudSave_SkipsTheSerialCheck_AndLoadsTheMainMenuWithItsBar()
    {
        Host.LoadScene("Intro");
        var intro = Object.FindObjectOfType<IntroScene>();
        // At 3.9 s the bar must still be hidden, and it must appear within the next 0.2 s, so it
        // shows at about 4 s.
        Host.RunSeconds(3.9f);
        Assert.IsFalse(intro.loadingBarSlider.gameObject.activeSelf);
        Assert.IsTrue(Host.RunUntil(() => intro.loadingBarSlider.gameObject.activeSelf, 0.2f));
        // The main menu must then follow within a further 0.2 s.
        Assert.IsTrue(Host.RunUntil(() => ActiveScene == "MainMenu", 0.2f));
        Assert.IsTrue(NPBinding.CloudServices.IsInitialised());
        // The serial-check key is never written, which is how the test sees that the check was
        // skipped.
        Assert.IsFalse(PlayerPrefs.HasKey("super secure code validation"));
    }

    [Test]
    public void LoadingScreen_ShowsTheLevelsHintForTwoSeconds_ThenActivatesTheLevel()
    {
        Host.LoadScene("MainMenu");
        // SceneLoader goes through the "load screen" scene instead of loading the level directly.
        SceneLoader.LoadScene("Chapter 1 Level 3");
        Host.Frame();
        Assert.AreEqual("load screen", ActiveScene);
        Host.RunSeconds(1.9f);
        // At 1.9 s the load screen must still be active, so the hint stays up for at least that
        // long.
        Assert.AreEqual("load screen", ActiveScene);
        // The hint for this level is looked up by its instantiated object's name, "(Clone)"
        // included.
        Assert.IsNotNull(GameObject.Find("Tutorial 2 - Push Box(Clone)"));
        // The bar stands at 0.9, within 1e-4, while the level waits to be activated.
        Assert.AreEqual(0.9f, Object.FindObjectOfType<Slider>().value, 1e-4f);
        // Activation must follow within 0.2 s, so it happens at about 2 s.
        Assert.IsTrue(Host.RunUntil(() => ActiveScene == "Chapter 1 Level 3", 0.2f));

        var levels = Project.Resolve<SceneBuildIndexUtilService>();
        // The current scene is evaluated after activation, so the level and not the load screen is
        // read.
        Assert.AreEqual("Chapter 1, Level 3", levels.EvaluateCurrentScene().ToString());

        var quit = Project.Resolve<QuitToMainMenuService>();
        quit.Quit(QuitReason.Continue, GameMode.History, 5);
        Assert.IsTrue(Host.RunUntil(() => ActiveScene == "MainMenu", 3f));
        // The service keeps the reason, mode and build index it was last given, and here it is
        // checked as one tuple.
        Assert.AreEqual((QuitReason.Continue, GameMode.History, 5), (quit.lastQuitReason, quit.lastGameMode, quit.lastBuildIndex));
    }

    [Test]
    public void Ending_ShowsItsLinesAndClosingText_ThenLoadsTheMainMenu()
    {
        SceneLoader.LoadScene("Ending");
        // SceneLoader passes through the load screen first, which the loading test shows holding
        // about two seconds. 2.1 s covers that, and then 10.1 s brings the ending to its first
        // line.
        Host.RunSeconds(2.1f + 10.1f);
        Assert.IsTrue(Object.FindObjectOfType<UnityEngine.Video.VideoPlayer>().isPlaying);
        var lines = new[] { "Ending/1", "Ending/2" }.Select(LocalizationService.GetString).ToArray();
        // Both keys must localize to non-empty text, or the comparisons below would pass on empty
        // strings.
        Assert.IsTrue(lines.All(line => line.Length > 0));
        var dialog = Menu<DialogMenu>.instance;
        Assert.AreEqual(lines[0], dialog.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
        Host.RunSeconds(5f);
        // The line changes after 5 s without any input.
        Assert.AreEqual(lines[1], dialog.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
        Host.RunSeconds(5f);
        // After another 5 s the dialog has closed, and the closing text's CanvasGroup is the one
        // found next.
        Assert.IsNull(Menu<DialogMenu>.instance);
        var finalText = Object.FindObjectOfType<CanvasGroup>();
        Host.RunSeconds(21f);
        // 21 s after the dialog closes, the closing text is fully shown and the scene is still
        // Ending. The main menu follows within 10 s.
        Assert.AreEqual(1f, finalText.alpha);
        Assert.AreEqual("Ending", ActiveScene);
        Assert.IsTrue(Host.RunUntil(() => ActiveScene == "MainMenu", 10f));
    }

    [Test]
    public void OpenCounterCountsEachRunInTheCloud_SessionFlagsLastOneRun_LanguageIsForcedOn()
    {
        Host.LoadScene("MainMenu");
        // A session flag is set during the first run, to see whether it survives a container
        // rebuild and a new run.
        SessionPlayerPrefs.SetKey("dialog:3");
        // The containers are rebuilt within the same run: no new launch, the session flag stays.
        Host.Reset();
        // Scenes are registered again after every reset and before the next load.
        BootScenes.Register();
        Host.LoadScene("MainMenu");
        // The cloud counter still reads 1 after the rebuild, so a reset within the same run is not
        // counted as a launch.
        Assert.AreEqual(1, NPBinding.CloudServices.GetLong("my open game counter"));
        Assert.IsTrue(SessionPlayerPrefs.HasKey("dialog:3"));

        // The next run: counted again, in the cloud too; the session flags are gone.
        Host.Reset();
        // NewRun starts the next run. The cloud counter must reach 2, and the session flag must be
        // gone.
        NewRun();
        BootScenes.Register();
        Host.LoadScene("MainMenu");
        Assert.AreEqual(2, NPBinding.CloudServices.GetLong("my open game counter"));
        Assert.IsFalse(SessionPlayerPrefs.HasKey("dialog:3"));

        // Boot sets the saved language up.
        PlayerPrefs.SetString("Saved Language", "Portuguese");
        Host.LoadScene("Boot");
        Host.Frame();
        Assert.AreEqual("Portuguese", LocalizationService.instance.currentLanguage.name);
    }
}
