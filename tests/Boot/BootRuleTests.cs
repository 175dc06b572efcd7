// Issue 8: the rules and branches the start rests on, one path each.
using System;
using System.Linq;
using NUnit.Framework;
using SdkIntegration;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Each test follows a single branch of the start-up code, with Host and Project taken from
/// BootFixture.
/// </summary>
public class BootRuleTests : BootFixture
{
    /// <summary>A player's answers to the permission dialog: no, as many times as told, then yes.</summary>
    sealed class PlayerAnswers : IAndroidPermissionManager
    {
        public int denials;
        bool granted;

        public bool IsPermissionGranted(string permission) => granted;

        public void RequestPermission(string[] permissions, Action<string> onGranted, Action<string> onDenied)
        {
            // Post-decrement: with denials = 2, the calls go 2<=0 no, 1<=0 no, 0<=0 yes. So the
            // third request is the first one granted, and every request after it is granted too.
            granted = denials-- <= 0;
            // Every permission in one request gets the same answer, through onGranted or onDenied.
            foreach (var permission in permissions) (granted ? onGranted : onDenied)(permission);
        }
    }

    [Test]
    public void PermissionDenials_StepThroughTheExplanations_StayOnTheLast_UntilGranted()
    {
        // The registered Boot scene carries the scripted manager, set to two denials.
        Host.RegisterScene("Boot", () => BootScenes.Boot().androidPermissionManager = new PlayerAnswers { denials = 2 });
        Host.LoadScene("Boot");
        Host.Frame();
        var screen = Object.FindObjectOfType<AndroidAskPermissionBehaviour>();
        void Ask()
        {
            // Each explanation page has its own ask button, so Ask clicks whichever one is active
            // in the hierarchy.
            Host.Click(screen.askPermissionButtons.First(button => button.gameObject.activeInHierarchy).gameObject);
            Host.Frame();
        }
        Ask();
        Ask();
        // After two denials the second and last page is showing, and Boot has not moved on.
        Assert.AreEqual(new[] { false, true }, screen.explanationUIs.Select(page => page.activeSelf));
        Assert.AreEqual("Boot", ActiveScene);
        Ask();
        // The third ask is granted, and Intro must follow within 0.1 s.
        Assert.IsTrue(Host.RunUntil(() => ActiveScene == "Intro", 0.1f));
    }

    [Test]
    public void PermissionAlreadyGranted_AndExpansionFilePresent_GoStraightToTheIntro()
    {
        // Seeding the granted set makes Boot skip the dialog, so one frame is enough to reach
        // Intro.
        AndroidPermissionsManager.Granted.Add(AndroidAskPermissionBehaviour.STORAGE_PERMISSION);
        Host.LoadScene("Boot");
        Host.Frame();
        Assert.AreEqual("Intro", ActiveScene);
    }

    [Test]
    public void LoadingHints_ForceTheNextNewLevelsTutorial_ElseOnlyOnesAlreadyMet()
    {
        // Furthest level reached at first: build 2 (no hint key yet), where only the first hint
        // or the collectables one can show.
        Dependency.GetInventory().AddScoreData(new StageScoreData(2, true, false, false));
        SceneLoader.LoadScene("Chapter 1 Level 5");
        Host.RunFrames(3);
        var loader = Object.FindObjectOfType<SceneLoader>();
        // GetTutorialToLoad picks among candidates, so 100 draws are taken, and every distinct
        // result must be one of the two allowed hints.
        CollectionAssert.IsSubsetOf(Enumerable.Range(0, 100).Select(_ => loader.GetTutorialToLoad(0)).Distinct(),
            new[] { "Tutorial 1 - Kill Zombies from Behind", "Tutorial 10 - Double action with collectables" });

        // Furthest level reached: Chapter 1 Level 4 (build 6, hint key 4).
        Dependency.GetInventory().AddScoreData(new StageScoreData(6, true, false, false));
        SceneLoader.LoadScene("Chapter 1 Level 5");
        Host.RunFrames(3);
        // Loading the next new level after build 6 must place Tutorial 9, checked by the name of
        // its instantiated object.
        Assert.IsNotNull(GameObject.Find("Tutorial 9 - Zombie stop at boxes(Clone)"));

        loader = Object.FindObjectOfType<SceneLoader>();
        var replayHints = Enumerable.Range(0, 100).Select(_ => loader.GetTutorialToLoad(3)).Distinct();
        // On a replay, every hint drawn must have key 4 or lower, or key 6.
        CollectionAssert.IsSubsetOf(replayHints, SceneLoader.GetAllTutorialsToLoad().Where(pair => pair.Key <= 4 || pair.Key == 6).Select(pair => pair.Value));
    }

    [Test]
    public void BuildIndices_HardcoreMapsToItsStoryTwin_AChapterWithoutHardcoreIsSkipped_UnknownIsNone()
    {
        Host.LoadScene("MainMenu");
        var levels = Project.Resolve<SceneBuildIndexUtilService>();
        // The hardcore level evaluates to the story level with the same numbers.
        Assert.AreEqual("Chapter 1, Level 8", levels.Evaluate(ScenesFromBuildSettings.GetSceneIndexByName("Chapter 1 Hardcore 8")).ToString());
        Assert.AreEqual("Chapter 2, Level 2", levels.Evaluate(ScenesFromBuildSettings.GetSceneIndexByName("Chapter 2 Level 2")).ToString());
        // Build 2 is no level, so it gives (-1, -1) and logs exactly one error. That error is
        // cleared so that no later check on the list sees it.
        Assert.AreEqual(new SceneBuildIndexUtilService.ChapterAndLevel(-1, -1), levels.Evaluate(2));
        Assert.AreEqual(1, errors.Count);
        errors.Clear();
    }

    [Test]
    public void EndingLines_AreNotSkippedByATapOrTheBackKey()
    {
        Host.LoadScene("Ending");
        // Loaded directly, with no load screen, the ending reaches its first line at 10.1 s.
        Host.RunSeconds(10.1f);
        var dialog = Menu<DialogMenu>.instance;
        var text = dialog.GetComponentInChildren<TMPro.TextMeshProUGUI>();
        var line = text.text;
        Host.Click(dialog.GetComponentInChildren<Button>().gameObject);
        Host.Key(KeyCode.Escape);
        // Neither the tap on the dialog's button nor Escape may close the dialog or change its
        // line.
        Assert.AreSame(dialog, Menu<DialogMenu>.instance);
        Assert.AreEqual(line, text.text);
    }

    [Test]
    public void Language_FollowsTheDeviceWhenNoneIsSaved()
    {
        // The device language is set before Boot loads, so Boot picks it up in its first frame.
        Application.systemLanguage = SystemLanguage.Portuguese;
        Host.LoadScene("Boot");
        Host.Frame();
        Assert.AreEqual("Portuguese", Renbevan.LocalizationTool.LocalizationService.instance.currentLanguage.name);
    }
}
