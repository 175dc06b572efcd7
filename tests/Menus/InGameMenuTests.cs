// The menu system, the HUD and the in-game menus (issue 6), run in a story level built as its scene is.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ApplicationSetup.Stages;
using Menus.InGame;
using NUnit.Framework;
using Renbevan.LocalizationTool;
using SdkIntegration;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;
using Object = UnityEngine.Object;

/// <summary>
/// Each test starts from SetUp's host reset and fixed inventory, then builds the level scene anew
/// through LoadLevel, so no menu instance carries over between tests. A destroyed menu is seen as a
/// static instance that compares equal to null.
/// </summary>
public class InGameMenuTests
{
    /// <summary>
    /// The scene name that LoadLevel registers and loads. After a restart the game over test checks
    /// that the active scene has this name again.
    /// </summary>
    const string Level = "Chapter 1 Level 1";
    /// <summary>
    /// Collects the errors logged while a test runs. TearDown asserts it is empty, so a logged
    /// error fails a test even when all its asserts pass.
    /// </summary>
    LoggedErrors errors;
    /// <summary>
    /// The inventory the scene reads. SetUp fixes its lives, money and pistol before each load.
    /// Tests change it before LoadLevel to set how the HUD starts, or read it afterwards to see
    /// lives spent and purchases.
    /// </summary>
    Inventory saved;

    [SetUp]
    public void SetUp()
    {
        // Resetting and clearing PlayerPrefs first means nothing stored by an earlier test is read
        // by this one.
        Host.Reset();
        PlayerPrefs.DeleteAll();
        // Created before any scene is built, so errors logged while building the scene are
        // collected too.
        errors = new LoggedErrors();
        // Gives the host the cached scene names from build settings, as the tests load and check
        // scenes by name.
        Host.SetBuildScenes(Resources.Load<ScenesFromBuildSettings>(ScenesFromBuildSettings.SAVE_PATH).cachedScenesNames);
        // Baseline of 3 lives, 100 money, no pistol and no infinite lives. From these the HUD test
        // expects "3", and "110" after AddMoney(10).
        saved = Dependency.GetInventory();
        saved.hasInfiniteLives = false;
        saved.life = 3;
        saved.money = 100;
        saved.gotPistol = false;
    }

    [TearDown]
    public void TearDown()
    {
        errors.Dispose();
        // The host is reset before the assert, so a test that fails here still leaves no scene
        // behind for the next one.
        Host.Reset();
        CollectionAssert.IsEmpty(errors);
    }

    // The level's scene: its context with GameplayContext, the main camera with its controller,
    // the player, the game manager, the HUD and the menu manager.
    static void LoadLevel(Action<GameManager> setUp = null)
    {
        // The builder runs when the scene loads. The menu manager exists before the InGameUI
        // prefab is instantiated. The optional callback gets the game manager right after it is
        // built, before any frame runs, so a test can change its fields.
        Host.RegisterScene(Level, () =>
        {
            new GameObject("Main Camera", typeof(Camera), typeof(CameraController)) { tag = "MainCamera" };
            Object.Instantiate(Resources.Load<GameObject>("Prefabs/Player"));
            new GameObject("MenuManager").AddComponent<MenuManager>();
            Object.Instantiate(Resources.Load<GameObject>("Menus/InGameUI"));
            var gameManager = DemoLevel.BuildStoryManagers();
            setUp?.Invoke(gameManager);
        });
        Host.LoadScene(Level);
        // 1.2 seconds of frames let the scene start up and the HUD fill in before a test asserts.
        Host.RunSeconds(1.2f);
    }

    /// <summary>
    /// Resolves from the level's own SceneContext container, where bindings such as Player,
    /// IInventory and CameraController live.
    /// </summary>
    static T Scene<T>() => Object.FindObjectOfType<SceneContext>().Container.Resolve<T>();
    // A serialized field of a menu, declared on its type or a base type.
    static T Field<T>(object menu, string name)
    {
        // GetField with these flags does not return private fields declared on a base type, so the
        // loop walks up the chain until a type declares the name.
        var type = menu.GetType();
        while (type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) == null) type = type.BaseType;
        return (T)type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(menu);
    }
    // A frame first, as a tap cannot come in the frame a menu opens (its Start adds the listeners).
    static void Click(object menu, string button)
    {
        Host.Frame();
        // The button is read from the menu's field and its game object is clicked, so the tap goes
        // through the button's listeners.
        Host.Click(Field<Button>(menu, button).gameObject);
    }

    /// <summary>
    /// Answers whichever yes/no dialog is open, through its real yes or no button.
    /// </summary>
    static void Answer(bool yes) => Click(YesNoDialogMenu.instance, yes ? "yesButton" : "noButton");

    [Test]
    public void Menus_OpenAndCloseOnTheStack()
    {
        LoadLevel();
        // Records every open and close the menu signal reports, in order, so the end of the test
        // can check that menus close in reverse of how they opened.
        var changes = new List<(Menu, bool)>();
        ProjectContext.Instance.Container.Resolve<MenuStateChangedSignal>().Listen((menu, open) => changes.Add((menu, open)));
        var hud = InGameUI.instance;
        // Right after loading, the HUD is the only menu, so it is the top one.
        Assert.AreSame(hud, MenuManager.instance.topMenu);

        var closed = 0;
        // Opens the probe menu and counts how often its observable fires; the count is checked
        // once the probe is hidden.
        ProbeMenu.ShowAsObservable().Subscribe(_ => closed++);
        var probe = ProbeMenu.instance;
        // In this frame the probe is the top menu and gets its one MyUpdate. In the next frame the
        // error menu is on top, so the probe's count stays 1.
        Host.Frame();
        GameoverMenu.Show();
        var gameover = GameoverMenu.instance;
        // Opening the error menu on top hides every menu below it, as the next assert checks.
        ErrorMenu.Open(true);
        var error = ErrorMenu.instance;
        Host.Frame(); // MyUpdate goes to the top menu only
        Assert.AreEqual(1, probe.updates);
        Assert.IsFalse(gameover.gameObject.activeSelf || probe.gameObject.activeSelf || hud.gameObject.activeSelf);

        Host.Key(KeyCode.Escape); // closes the error menu; the game over menu ignores the next one
        Host.Key(KeyCode.Escape);
        // Unity's overloaded equality makes a destroyed object equal null, so both the held
        // reference and the static instance show that the error menu was destroyed.
        Assert.IsTrue(error == null && ErrorMenu.instance == null);
        // With the error menu gone, the game over menu and the HUD below it show again.
        Assert.IsTrue(gameover.gameObject.activeSelf && hud.gameObject.activeSelf);
        Assert.AreSame(gameover, MenuManager.instance.topMenu);

        // The game over menu is destroyed on Hide. The probe is only deactivated, because its
        // prefab sets DestroyWhenClosed to false.
        GameoverMenu.Hide();
        ProbeMenu.Hide();
        Host.Frame();
        Assert.IsTrue(gameover == null && GameoverMenu.instance == null);
        // The probe's observable fired once in the whole test, on its close.
        Assert.AreEqual(1, closed);
        Assert.IsTrue(probe != null && !probe.gameObject.activeSelf && ProbeMenu.instance == probe); // kept for the next opening
        // Closes come in the reverse order of opens: error, then game over, then probe.
        CollectionAssert.AreEqual(new (Menu, bool)[] { (probe, true), (gameover, true), (error, true), (error, false), (gameover, false), (probe, false) }, changes);
    }

    [Test]
    public void Hud_FollowsInventoryAndPlayer()
    {
        // Set before loading, so the HUD starts with the pistol button shown.
        saved.gotPistol = true;
        LoadLevel();
        var hud = InGameUI.instance;
        var player = Scene<Player>();
        Assert.IsFalse(Field<Image>(hud, "fadeImage").gameObject.activeSelf);
        // SetUp's 3 lives.
        Assert.AreEqual("3", Field<Text>(hud, "lifeText").text);

        // 100 from SetUp plus 10 gives the "110" checked after the HUD has had two seconds to
        // update.
        Scene<IInventory>().AddMoney(10);
        player.brickCount = 2;
        player.keyCount = 1;
        Host.RunSeconds(2f);
        Assert.AreEqual("110", Field<Text>(hud, "moneyText").text);
        Assert.IsTrue(hud.usePistolButton.gameObject.activeSelf && hud.usePistolButton.interactable);
        Assert.IsTrue(Field<GameObject>(hud, "brickCountContainer").activeSelf);
        Assert.AreEqual("2", Field<TextMeshProUGUI>(hud, "brickCountText").text);
        Assert.IsTrue(hud.keyImage.gameObject.activeSelf);
        // The key image is back at scale one, so whatever it plays on showing has finished within
        // the two seconds.
        Assert.AreEqual(Vector3.one, hud.keyImage.transform.localScale);

        // With no bricks the brick button hides. Holding the panorama button turns the player off
        // and puts the camera in panorama mode until release.
        player.brickCount = 0;
        Host.Press(hud.togglePanoramaModeButton.gameObject);
        Host.RunSeconds(1f);
        Assert.IsFalse(Field<Button>(hud, "useBrickButton").gameObject.activeSelf);
        Assert.IsFalse(player.enabled);
        Assert.IsTrue(Scene<CameraController>().GetModule<FollowModule>().isOnPanoramaMode);
        // Releasing ends the hold, and one frame later the player is enabled again.
        Host.Release();
        Host.Frame();
        Assert.IsTrue(player.enabled);

        // A 0.5 s fade, checked after 0.6 s, leaves the fade image fully opaque.
        hud.FadeHudToDark(0.5f);
        Host.RunSeconds(0.6f);
        Assert.AreEqual(1f, Field<Image>(hud, "fadeImage").color.a);
    }

    [Test]
    public void Dialog_ShowsTheLinesOfItsKeys()
    {
        // A dialog asset built in the test with two keys. It is shown on level start because the
        // callback sets m_hasDialogOnStart on the game manager.
        var dialog = ScriptableObject.CreateInstance<DialogData>();
        dialog.dialogs = new[] { "Dialogs/pistol found", "Generic/turns" }.Select(key => new LocalizedString { key = key }).ToArray();
        LoadLevel(gameManager => gameManager.Set("m_hasDialogOnStart", true).dialogData = dialog);
        // The text shows the localized line of the first key, and the player is disabled while the
        // dialog is up.
        var text = Field<TextMeshProUGUI>(DialogMenu.instance, "dialogText");
        Assert.AreEqual(LocalizationService.GetString("Dialogs/pistol found"), text.text);
        Assert.IsFalse(Scene<Player>().enabled);

        // Each tap on next shows the next line. The tap after the last line closes the dialog; a
        // frame later the instance is gone and the player is enabled again.
        Click(DialogMenu.instance, "nextButton");
        Assert.AreEqual(LocalizationService.GetString("Generic/turns"), text.text);
        Click(DialogMenu.instance, "nextButton");
        Host.Frame();
        Assert.IsNull(DialogMenu.instance);
        Assert.IsTrue(Scene<Player>().enabled);

        // Shown with false, the button does not advance the dialog. Next moves to the second line
        // and returns true, then returns false at the end.
        DialogMenu.Show(dialog, false);
        Click(DialogMenu.instance, "nextButton"); // only the caller moves on
        Assert.IsTrue(DialogMenu.instance.Next());
        Assert.IsFalse(DialogMenu.instance.Next());
        // Hide removes the instance at once, with no frame in between.
        DialogMenu.Hide();
        Assert.IsNull(DialogMenu.instance);
    }

    [Test]
    public void YesNoAndError_AnswerAndClose()
    {
        LoadLevel();
        var hud = InGameUI.instance;
        // The restart button asks the restart question.
        Host.Click(hud.restartGameButton.gameObject);
        Assert.AreEqual(LocalizationService.GetString("YesNo Dialog/restart"), Field<TextMeshProUGUI>(YesNoDialogMenu.instance, "messageText").text);
        Host.Key(KeyCode.Escape); // back answers no, and reaches only the dialog
        Assert.IsNull(YesNoDialogMenu.instance);
        Assert.AreSame(hud, MenuManager.instance.topMenu);

        var answers = new List<bool>();
        // The answer from the observable goes into the list; it is answered yes here.
        YesNoDialogMenu.ShowAsObservable("Sure?").Subscribe(answers.Add);
        Answer(true);
        // The error message is shown as given, not looked up as a key.
        ErrorMenu.Show("No network");
        Assert.AreEqual("No network", Field<TextMeshProUGUI>(ErrorMenu.instance, "messageText").text);
        Click(ErrorMenu.instance, "okButton");
        Assert.IsNull(ErrorMenu.instance);
        CollectionAssert.AreEqual(new[] { true }, answers);

        Host.Key(KeyCode.Escape); // back on the HUD asks before leaving
        Assert.AreEqual(LocalizationService.GetString("YesNo Dialog/exit level"), Field<TextMeshProUGUI>(YesNoDialogMenu.instance, "messageText").text);
        // Yes leaves the level; a frame later the load screen is the active scene.
        Answer(true);
        Host.Frame();
        Assert.AreEqual("load screen", SceneManager.GetActiveScene().name);
    }

    [Test]
    public void GameOver_RewindsThenSellsLivesThenRestarts()
    {
        // Trace: 2 lives, minus 1 on the first death, leaves 1. The rewind costs no life. The
        // second death leaves 0, then buying one life brings it back to 1 and 250 money falls to
        // 50.
        saved.life = 2;
        saved.money = 250;
        LoadLevel();
        var player = Scene<Player>();
        player.DieByShot();
        // 3.3 s lets the death play out and the game over menu open.
        Host.RunSeconds(3.3f);
        Assert.AreEqual(1, saved.life);
        Click(GameoverMenu.instance, "rewindTurnButton"); // the ad is watched, then the turn is undone
        // The assert fails if the game over menu is still open after 10 s.
        Assert.IsTrue(Host.RunUntil(() => GameoverMenu.instance == null, 10f));
        Assert.IsFalse(player.isDead);

        player.DieByShot();
        Host.RunSeconds(3.3f);
        // With no life left, the life-is-over menu opens instead. Reload is off, and at 250 money
        // buying one life is on while three lives is off.
        var lifeIsOver = YourLifeIsOverMenu.instance;
        Assert.IsFalse(Field<Button>(lifeIsOver, "reloadButton").interactable);
        Assert.IsTrue(Field<Button>(lifeIsOver, "life1Button").interactable);
        Assert.IsFalse(Field<Button>(lifeIsOver, "life3Button").interactable);

        Host.Click(InGameUI.instance.restartGameButton.gameObject); // no lives: restart opens the store
        Answer(true);
        var store = InGameStoreMenu.instance;
        Host.Frame();
        // The store's restart stays off until a life is bought.
        Assert.IsFalse(Field<Button>(store, "restartButton").interactable);
        // Buying asks for confirmation. After yes, the 200 price leaves 50 money and life goes
        // from 0 to 1.
        Click(store, "life1Button");
        Answer(true);
        Host.Frame();
        Assert.AreEqual((1, 50), (saved.life, saved.money));
        // Restart destroys both menus and loads the level again, with a new HUD.
        Click(store, "restartButton");
        Host.Frame();
        Assert.IsTrue(lifeIsOver == null && InGameStoreMenu.instance == null);
        Assert.AreEqual(Level, SceneManager.GetActiveScene().name);
        Assert.IsNotNull(InGameUI.instance);
    }

    [Test]
    public void FoundItemsAndStageReport_PlayAndClose()
    {
        LoadLevel();
        var camera = Camera.main;
        // The brick animation puts a model as the camera's first child, 3 units ahead, and turns
        // it each frame.
        InGameUI.instance.PlayBrickCollectedAnimation();
        var item = camera.transform.GetChild(0);
        Assert.AreEqual(new Vector3(0, 0, 3), item.localPosition);
        var rotation = item.rotation;
        Host.Frame();
        Assert.AreNotEqual(rotation, item.rotation);
        // After 2.7 s the model and its show-off menu are both destroyed.
        Host.RunSeconds(2.7f);
        Assert.IsTrue(item == null && ItemShowOffMenu.instance == null);

        var at = new Vector3(1, 0, 2);
        // Both found menus open at once at the same world point.
        LifeFoundMenu.Show(at);
        BulletFoundMenu.Show(at);
        Host.Frame();
        var heart = Field<Image>(LifeFoundMenu.instance, "hearthImage").transform;
        Assert.Less(((Vector2)camera.WorldToScreenPoint(at) - (Vector2)heart.position).magnitude, 10f); // the camera follows the player
        Host.RunSeconds(2.75f);
        // After 2.75 s the heart has reached the end transform; half a second later both menus are
        // gone.
        Assert.AreEqual(Field<Transform>(LifeFoundMenu.instance, "hearthEndTrasnform").position, heart.position);
        Host.RunSeconds(0.5f);
        Assert.IsTrue(LifeFoundMenu.instance == null && BulletFoundMenu.instance == null);

        // The clue of the first stage of the first chapter.
        var clue = Resources.Load<AllStages>("AllStages")[0].stages[0].clueFile;
        ClueFoundMenu.Show(clue);
        Assert.AreEqual(clue.titleText, Field<TextMeshProUGUI>(ClueFoundMenu.instance, "titleText").text);
        Click(ClueFoundMenu.instance, "closeButton");
        Assert.IsNull(ClueFoundMenu.instance);

        Scene<IGameManager>().StageCompleted(); // finished, no enemy left, no clue: score 2
        Host.RunSeconds(2.5f);
        var report = StageScoreReportMenuInGame.instance;
        // Score 2 shows two of three skulls, with the finish and enemy lines shown and the clue
        // line hidden.
        CollectionAssert.AreEqual(new[] { true, true, false }, Field<GameObject[]>(report, "skulls").Select(s => s.activeSelf));
        CollectionAssert.AreEqual(new[] { true, true, false }, new[] { "levelFinishLineGo", "allEnemiesDeadLineGo", "clueFoundLineGo" }.Select(f => Field<GameObject>(report, f).activeSelf));
        Assert.AreEqual(LocalizationService.GetString("Stage Report/score 2"), Field<TextMeshProUGUI>(report, "scoreText").text);
        Click(report, "continueButton");
        Host.Frame();
        // Continue stores the score in the inventory and returns to the load screen.
        Assert.AreEqual(2, Resources.Load<AllStages>("AllStages")[0].stages[0].GetScoreData(saved).score);
        Assert.AreEqual("load screen", SceneManager.GetActiveScene().name);
    }

    [Test]
    public void Menus_ReopenedGoesOnTopAndHiddenStayHiddenWhileAnyAboveHides()
    {
        LoadLevel();
        var hud = InGameUI.instance;
        // Showing game over again while the dialog is on top puts the game over menu back on top
        // and shows it.
        GameoverMenu.Show();
        ErrorMenu.Open(true);
        YesNoDialogMenu.Open(true);
        GameoverMenu.Show();
        Assert.AreSame(GameoverMenu.instance, MenuManager.instance.topMenu);
        Assert.IsTrue(GameoverMenu.instance.gameObject.activeSelf);

        // Closing the error menu from the middle of the stack leaves the HUD hidden while menus
        // are still open above it.
        ErrorMenu.Close();
        Assert.IsFalse(hud.gameObject.activeSelf);
        GameoverMenu.Hide();
        // After the top game over menu hides, the dialog is on top. Closing it, the last menu
        // above the HUD, shows the HUD again.
        Assert.AreSame(YesNoDialogMenu.instance, MenuManager.instance.topMenu);
        YesNoDialogMenu.Close();
        Assert.IsTrue(hud.gameObject.activeSelf);
    }

    [Test]
    public void YesNoDialog_AnswerThatAsksAgainKeepsTheNewQuestionOpen()
    {
        LoadLevel();
        var answers = new List<bool>();
        // The yes callback opens a second dialog. Closing the first must not close the new one, so
        // the second question is still shown a frame later.
        YesNoDialogMenu.Show("First?", yes => YesNoDialogMenu.Show("Second?", answers.Add));
        Answer(true);
        Host.Frame();
        Assert.AreEqual("Second?", Field<TextMeshProUGUI>(YesNoDialogMenu.instance, "messageText").text);
        Answer(false);
        // Only the second dialog's answer reaches the list, as the first callback adds nothing.
        CollectionAssert.AreEqual(new[] { false }, answers);
    }

    [Test]
    public void Hud_WithInfiniteLivesShowsTheInfinitySign()
    {
        // With infinite lives the infinity sign shows, and the life text is hidden and set to
        // "--".
        saved.hasInfiniteLives = true;
        LoadLevel();
        var lifeText = Field<Text>(InGameUI.instance, "lifeText");
        Assert.IsTrue(Field<GameObject>(InGameUI.instance, "infinitySignGO").activeSelf);
        Assert.IsFalse(lifeText.gameObject.activeSelf);
        Assert.AreEqual("--", lifeText.text);
    }
}

// A menu of the tests' own, with its prefab, for what no in-game menu does: work in MyUpdate and
// stay when closed.
public class ProbeMenu : SimpleMenu<ProbeMenu>
{
    /// <summary>
    /// Counts MyUpdate calls; the stack test expects 1, from the one frame the probe was on top.
    /// </summary>
    public int updates;

    public override void MyUpdate() => updates++;

    /// <summary>
    /// Builds the prefab at Menus/ProbeMenu. DestroyWhenClosed false keeps the instance after Hide,
    /// so ProbeMenu.instance still holds it.
    /// </summary>
    [ResourceAsset("Menus/ProbeMenu")]
    static Object Prefab()
    {
        var menu = UiPrefab.Canvas<ProbeMenu>("ProbeMenu");
        menu.DestroyWhenClosed = false;
        return menu.gameObject;
    }
}
