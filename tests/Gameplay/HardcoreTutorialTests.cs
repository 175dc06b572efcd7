// Hardcore mode and the tutorial (issue 10), each run from its level built as its scene is.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Entities.Human;
using HardcoreMode;
using HardcoreMode.Internal;
using Interactables;
using Menus.InGame;
using NUnit.Framework;
using Project.HardcoreMode;
using SdkIntegration;
using Tutorial;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;
using Object = UnityEngine.Object;

/// <summary>
/// These tests build their own levels in code, through registered scene builders, and check the
/// live game objects.
/// </summary>
public class HardcoreTutorialTests
{
    const string HardcoreLevel = "Chapter 1 Hardcore 1";
    Inventory saved;
    LoggedErrors errors;

    [SetUp]
    public void SetUp()
    {
        // The reset comes first, so nothing left from the previous test runs while the state is
        // prepared.
        Host.Reset();
        errors = new LoggedErrors();
        PlayerPrefs.DeleteAll();
        Host.SetBuildScenes(ScenesFromBuildSettings.scenes);
        // The shared inventory is seeded: 3 lives that count down, 100 money, no hardcore scores
        // and the tutorial not done. The money figures asserted later start from this 100.
        saved = Dependency.GetInventory();
        saved.hasInfiniteLives = false;
        saved.life = 3;
        saved.money = 100;
        saved.hardcoreStageData = new HardcoreScoreData[0];
        saved.tutorialGameMechanics = false;
    }

    [TearDown]
    public void TearDown()
    {
        errors.Dispose();
        Host.Reset();
        // Any error logged during the test fails it here, after the scenes are torn down.
        CollectionAssert.IsEmpty(errors);
    }

    static Zombie AddZombie(Vector3 at)
    {
        var zombie = Object.Instantiate(Resources.Load<Zombie>("Prefabs/Zombie"), at, Quaternion.identity);
        // The brain loop repeats a single action: one step forward each enemy turn, so the
        // corridor zombie moves from (1,2) to (1,3) on the first turn.
        zombie.brainLoop = ZombieLoop.Create(ZombieAction.Walk(1));
        return zombie;
    }

    static HardcoreGameManager LoadHardcore(int maxTurns = 10, float seconds = 120f)
    {
        // The registered builder replaces the level's content, and the scene context with
        // HardcoreContext is added after the objects it injects.
        Host.RegisterScene(HardcoreLevel, () =>
        {
            DemoLevel.BuildCorridor();
            var challenge = ScriptableObject.CreateInstance<HardcoreChallengeData>();
            challenge.maxTurns = maxTurns;
            challenge.maxTimeInSeconds = seconds;
            new GameObject("HardcoreGameManager").AddComponent<HardcoreGameManager>().challengeData = challenge;
            Object.Instantiate(Resources.Load<GameObject>("Prefabs/HardcoreGameUI"));
            new GameObject("SceneContext").AddComponent<SceneContext>().ScriptableObjectInstallers = new[] { ScriptableObject.CreateInstance<HardcoreContext>() };
        });
        Host.LoadScene(HardcoreLevel);
        // One frame lets Start run before the manager is returned. After a reload this reference
        // compares equal to null.
        Host.Frame();
        return Object.FindObjectOfType<HardcoreGameManager>();
    }

    // With a second zombie, the controller lists only the corridor's one.
    static TutorialGameManager LoadTutorial(bool secondZombie = false)
    {
        Host.RegisterScene("Tutorial", () =>
        {
            var zombie = DemoLevel.BuildCorridor();
            new GameObject("TutorialGameManager").AddComponent<TutorialGameManager>().Set("fadeImage", UiPrefab.Image(null, "Fade"));
            var controller = new GameObject("TutorialController").AddComponent<TutorialController>();
            // With a second zombie at (2,4), the controller's list holds only the corridor's
            // zombie.
            if (secondZombie)
            {
                AddZombie(At(2, 4));
                controller.Set("zombies", new[] { zombie });
            }
            var context = new GameObject("SceneContext");
            var installer = context.AddComponent<TutorialContext>().Set("iconsPrefab", Resources.Load<GameIcons>("Prefabs/GameIcons"));
            context.AddComponent<SceneContext>().Installers = new MonoInstaller[] { installer };
        });
        Host.LoadScene("Tutorial");
        Host.Frame();
        return Object.FindObjectOfType<TutorialGameManager>();
    }

    /// <summary>
    /// The scene context is looked up again on every call, so after a reload this reads the new
    /// scene's container.
    /// </summary>
    static T Scene<T>() => Object.FindObjectOfType<SceneContext>().Container.Resolve<T>();
    static Player Player => Object.FindObjectOfType<Player>();
    static Vector3 At(float x, float z) => new Vector3(x, 0f, z);
    static void AreAt(Vector3 player, params Vector3[] zombies)
    {
        var at = Object.FindObjectsOfType<Zombie>().Select(z => z.transform.position).ToArray();
        // The player's position must match exactly, and each expected zombie position must exist
        // somewhere among the zombies. Extra zombies and their order are ignored.
        Assert.IsTrue(Player.position == player && zombies.All(z => at.Any(a => a == z)), $"player at {Player.position}, zombies at {string.Join(" ", at)}");
    }
    static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
    // Clicks a menu's button a frame after the menu opens (its Start adds the listeners).
    static void Click(object menu, string button)
    {
        Host.Frame();
        Host.Click(Field<Button>(menu, button).gameObject);
    }

    static void Walk(params Vector3[] tiles)
    {
        DemoLevel.WalkPath(tiles);
        // The walk ends when the player has the turn again or has died, with 10 s at most.
        Assert.IsTrue(Host.RunUntil(() => Player.isMyTurn || Player.isDead, 10f));
    }

    // The corridor played to the exit: the zombie is killed from behind on the second move.
    static void WalkToExit(HardcoreGameManager manager)
    {
        // Three turns in all: one step, then two steps that end behind the zombie, then two steps
        // into the exit. This is the 3 in the moves counts checked below.
        Walk(At(1, 1));
        Walk(At(1, 2), At(1, 3));
        DemoLevel.WalkPath(At(1, 4), At(1, 5));
        Assert.IsTrue(Host.RunUntil(() => manager.isStageCompleted, 10f));
    }

    [Test]
    public void Hardcore_ShowsMovesAndCountdownFromTheFirstMove()
    {
        LoadHardcore();
        var ui = Object.FindObjectOfType<HardcoreGameUI>();
        var timer = Scene<StopWatch>();
        Host.RunSeconds(1f);
        // Nothing has moved after 1 s, so the counter shows 0 of 10, the clock still shows the
        // full 120 s and the stopwatch has not started.
        Assert.AreEqual("0/10 Turns", ui.moveCounterText.text);
        Assert.AreEqual("02:00:00", ui.timerText.text);
        Assert.IsFalse(timer.isRunning);

        Walk(At(1, 1));
        Assert.AreEqual("1/10 Turns", ui.moveCounterText.text);
        Assert.AreEqual(1, Scene<MovementCounter>().count);
        Assert.IsTrue(timer.isRunning);
        for (var i = 0; i < 60; i++, Host.Frame())
        {
            var left = timer.time;
            // The clock shows minutes, seconds and hundredths. For example, 1:59.370 left appears
            // as "01:59:37".
            Assert.AreEqual($"{left.Minutes:00}:{left.Seconds:00}:{left.Milliseconds / 10:00}", ui.timerText.text);
        }
    }

    [Test]
    public void Hardcore_OutOfMovesRestartsAndDeathTakesALife()
    {
        var manager = LoadHardcore(maxTurns: 1);
        Walk(At(1, 1));
        // With a limit of 1, the first move uses the last turn and the player dies. The stopwatch
        // stops with it.
        Assert.IsTrue(Player.isDead);
        Assert.IsFalse(Scene<StopWatch>().isRunning);
        Host.RunSeconds(2.1f);
        Assert.IsNotNull(HardcoreOutOfMovesMenu.instance);
        Host.RunSeconds(1.6f);
        Assert.IsTrue(manager == null && !Player.isDead, "the level reloads");
        // Running out of moves reloads the level, and no life is taken: still 3.
        Assert.AreEqual(3, saved.life);

        LoadHardcore();
        // (0,2) is beside the zombie's tile at (1,2).
        Walk(At(0, 0), At(0, 1), At(0, 2)); // beside the zombie, which kills
        Assert.IsTrue(Player.isDead);
        // A death from the zombie takes one life: 3 becomes 2.
        Assert.AreEqual(2, saved.life);
        Host.RunSeconds(2.1f);
        Assert.IsNotNull(GameoverMenu.instance);
    }

    [Test]
    public void Hardcore_CompletionPaysBonusesStoresTheScoreAndShowsTheReport()
    {
        var manager = LoadHardcore();
        WalkToExit(manager);
        // The time taken is the 120 s limit minus what the stopwatch has left.
        var elapsed = TimeSpan.FromSeconds(120) - Scene<StopWatch>().time;
        // Completing within both limits adds 25 to the starting 100.
        Assert.AreEqual(125, saved.money);
        var score = saved.hardcoreStageData[0];
        // The score is stored for build 19 with 3 moves, and both bonuses are marked as paid.
        Assert.AreEqual((19, 3, true, true), (score.levelBuildIndex, score.movesCounter, score.gotMoveCounterBonus, score.gotTimeBonus));
        Assert.AreEqual(elapsed.TotalSeconds, score.time.TotalSeconds, 0.01);
        var menu = HardcoreLevelCompletedMenu.instance;
        Host.Frame();
        // The report shows the moves with two digits against the limit.
        Assert.AreEqual("• 03/10 Turns", menu.turnsText.text);
        Assert.IsTrue(menu.turnsLineGO.activeSelf && menu.timerLineGO.activeSelf);
        Click(menu, "continueButton");
        Host.Frame();
        Assert.AreEqual("load screen", SceneManager.GetActiveScene().name);
        var quit = ProjectContext.Instance.Container.Resolve<Services.QuitToMainMenuService>();
        // Continue hands the quit service reason Continue and build 19.
        Assert.AreEqual((Services.QuitReason.Continue, 19), (quit.lastQuitReason, quit.lastBuildIndex));
    }

    [Test]
    public void GameTurnManager_RunsEnemiesThenThePlayerSkipsAndRewinds()
    {
        LoadHardcore();
        var turns = new List<GameManager.Turn>();
        Scene<TurnChangedSignal>().Listen(turns.Add);
        Walk(At(0, 0), At(0, 1), At(0, 2)); // killed on the first turn
        Host.RunSeconds(2.1f);
        var left = Scene<StopWatch>().time;
        // The rewind is clicked on the game-over menu that opens about 2 s after the death.
        Click(GameoverMenu.instance, "rewindTurnButton");
        Assert.IsTrue(Host.RunUntil(() => GameoverMenu.instance == null, 10f));
        Assert.IsFalse(Player.isDead);
        // The rewind puts back the state saved before the fatal move: the player at (1,0) and the
        // zombie at (1,2).
        AreAt(At(1, 0), At(1, 2));
        // The stopwatch runs again, and the time left is no more than before, so the rewind gives
        // no time back.
        Assert.IsTrue(Scene<StopWatch>().isRunning && Scene<StopWatch>().time <= left);

        turns.Clear();
        Walk(At(1, 1));
        // One move runs the enemies' phase and then hands the turn back to the player.
        CollectionAssert.AreEqual(new[] { GameManager.Turn.Enemies, GameManager.Turn.Player }, turns);
        AreAt(At(1, 1), At(1, 3));
        turns.Clear();
        DemoLevel.WalkPath(At(1, 2));
        Assert.IsTrue(Host.RunUntil(() => turns.Count > 0, 10f));
        Host.RunFrames(5);
        // Five frames in, the zombie's walk is still under way and the player is waiting.
        Assert.IsFalse(Player.isMyTurn);
        Host.Tap(DemoLevel.ScreenPoint(At(2, 0))); // a tap skips the zombie's walk
        // The tap finishes the enemy phase at once: the turn is back with the player and the
        // zombie is already at (1,4).
        Assert.IsTrue(Player.isMyTurn);
        AreAt(At(1, 2), At(1, 4));
    }

    [Test]
    public void Tutorial_RunsRegisteredZombiesRestartsAndQuitsAtTheExit()
    {
        var manager = LoadTutorial();
        Walk(At(1, 1));
        AreAt(At(1, 1), At(1, 3));
        Host.Click(InGameUI.instance.restartGameButton.gameObject);
        // The restart asks first, and the yes is clicked a frame after the dialog opens.
        Click(YesNoDialogMenu.instance, "yesButton");
        var fade = Field<Image>(manager, "fadeImage");
        Host.RunSeconds(1f);
        Assert.AreEqual(1f, fade.color.a, 0.05f);
        Host.RunSeconds(1.1f);
        // The fade reaches black at about 1 s and clears again about 1.1 s later. Then the
        // starting positions are back.
        Assert.AreEqual(0f, fade.color.a, 0.05f);
        AreAt(At(1, 0), At(1, 2));

        Walk(At(1, 1));
        Walk(At(1, 2), At(1, 3));
        DemoLevel.WalkPath(At(1, 4), At(1, 5));
        Assert.IsTrue(Host.RunUntil(() => SceneManager.GetActiveScene().name == "load screen", 10f));
        // Leaving through the exit marks the tutorial as done in the saved inventory.
        Assert.IsTrue(saved.tutorialGameMechanics);
    }

    // The rules and branches the jobs rest on.

    [Test]
    public void Hardcore_ExitOnTheLastTurnFinishesLateAndPaysABonusOnce()
    {
        // An earlier score for build 19: 2 moves in 0.5 s, with the move bonus already paid.
        saved.AddScoreData(new HardcoreScoreData(19, 2, TimeSpan.FromSeconds(0.5)) { gotMoveCounterBonus = true });
        // With 3 turns and 1 s, the three-move walk uses the last turn and runs past the time
        // limit.
        var manager = LoadHardcore(maxTurns: 3, seconds: 1f);
        WalkToExit(manager);
        // Past the limit, the clock shows a negative time, and the player still wins.
        StringAssert.StartsWith("-00:0", Object.FindObjectOfType<HardcoreGameUI>().timerText.text);
        Assert.IsFalse(Player.isDead);
        // Money stays at 100. The move bonus was already paid, and the time bonus is missed.
        Assert.AreEqual(100, saved.money);
        var score = saved.hardcoreStageData.Single();
        // Only the better earlier record is kept (2 moves, 0.5 s), and no second entry is added.
        Assert.AreEqual((2, 0.5, true, false), (score.movesCounter, score.time.TotalSeconds, score.gotMoveCounterBonus, score.gotTimeBonus));
        var menu = HardcoreLevelCompletedMenu.instance;
        Click(menu, "restartButton");
        Host.Frame();
        // Restart reloads the level: the old menu and manager are destroyed, and a new manager
        // exists.
        Assert.IsTrue(menu == null && manager == null && Object.FindObjectOfType<HardcoreGameManager>() != null);
    }

    [Test]
    public void Hardcore_WithNoLifeLeftTheLifeOverMenuShowsAndNothingRestarts()
    {
        saved.life = 1;
        var manager = LoadHardcore();
        Walk(At(0, 0), At(0, 1), At(0, 2));
        Host.RunSeconds(2.1f);
        // With one life, the death leaves 0, and the life-over menu shows instead of the game-over
        // menu.
        Assert.AreEqual(0, saved.life);
        Assert.IsTrue(YourLifeIsOverMenu.instance != null && GameoverMenu.instance == null);
        manager.Restart();
        // Restart with no life opens the store, and the level is not reloaded: the same manager is
        // still alive.
        Assert.IsTrue(manager != null && InGameStoreMenu.instance != null);

        manager = LoadHardcore(maxTurns: 1);
        Walk(At(1, 1));
        Host.RunSeconds(4f);
        // Running out of moves with no life left also shows the life-over menu, and no life is
        // taken below 0.
        Assert.IsTrue(manager != null && YourLifeIsOverMenu.instance != null && HardcoreOutOfMovesMenu.instance == null);
        Assert.AreEqual(0, saved.life);
    }

    [Test]
    public void Tutorial_OnlyListedZombiesPlayAndRestartRevivesThePlayer()
    {
        var manager = LoadTutorial(secondZombie: true);
        // Listed again, the corridor's zombie still plays once a turn: a step, not its next turn too.
        var corridor = Object.FindObjectsOfType<Zombie>().First(z => z.position.x == 1f);
        // The loop is a step and then a 180° turn. If the zombie ran twice in one turn it would
        // also turn round.
        corridor.brainLoop = ZombieLoop.Create(ZombieAction.Walk(1), ZombieAction.Rotate(180));
        manager.RegisterZombie(new[] { corridor });
        var facing = corridor.transform.forward;
        Walk(At(1, 1));
        // The facing is unchanged after one turn, so only the step ran.
        Assert.AreEqual(facing, corridor.transform.forward);
        // The unlisted zombie at (2,4) stays where it is.
        AreAt(At(1, 1), At(1, 3), At(2, 4));
        // (0,3) is beside the corridor zombie, which now stands at (1,3).
        Walk(At(0, 1), At(0, 2), At(0, 3)); // beside the zombie, which kills
        Assert.IsTrue(Player.isDead);
        manager.Restart();
        Host.RunSeconds(2.1f);
        Assert.IsFalse(Player.isDead);
        // After the restart and 2.1 s, the player is alive again and both zombies are back at
        // their starting tiles.
        AreAt(At(1, 0), At(1, 2), At(2, 4));
    }
}
