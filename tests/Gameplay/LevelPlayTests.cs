// Play a level (issue 3): each job run from a level built as DemoLevel builds it, played with the
// host's pointer. Jobs that the first commit's entity tests cover get tests of their rules.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Entities.Human;
using Interactables;
using Menus.InGame;
using NUnit.Framework;
using SdkIntegration;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Object = UnityEngine.Object;

public class LevelPlayTests
{
    Inventory inventory;

    [SetUp]
    public void SetUp()
    {
        Host.Reset();
        PlayerPrefs.DeleteAll();
        inventory = Dependency.GetInventory();
        inventory.hasInfiniteLives = inventory.gotPistol = false;
        inventory.life = 3;
        inventory.bullets = 0;
    }

    [TearDown]
    public void TearDown() => Host.Reset();

    static Player Player => Object.FindObjectOfType<Player>();
    static Zombie Zombie => Object.FindObjectOfType<Zombie>();
    static T Scene<T>() => Object.FindObjectOfType<SceneContext>().Container.Resolve<T>();
    static Vector3 V(float x, float z) => new Vector3(x, 0f, z);
    static Tile TileAt(float x, float z) => Tile.GetTileAtPoint(V(x, z));
    static void AreNear(Vector3 expected, Vector3 actual) => Assert.That(actual, Is.EqualTo(expected).Using(Comparer.vector3));
    static Button UiButton(Component menu, string name) => menu.GetComponentsInChildren<Button>(true).First(b => b.name == name);

    // DemoLevel's scene, its grid in rows (z = 0 first): '.' a tile, ' ' a hole, 'b' a breakable
    // tile; on a tile 'p' the player, 'z' a zombie facing up the rows with the brain given (or
    // none), 'Z' one on a cracked breakable tile, 'x' a box, 'k' a brick.
    static void Load(ZombieAction brain, Action extra, params string[] rows)
    {
        DemoLevel.Load(() =>
        {
            DemoLevel.BuildCameraAndHud();
            for (var z = 0; z < rows.Length; z++)
                for (var x = 0; x < rows[z].Length; x++)
                {
                    var c = rows[z][x];
                    if (c == ' ') continue;
                    var tile = Object.Instantiate(Resources.Load<Tile>("bZ".Contains(c) ? "Prefabs/BreakableTile" : "Prefabs/Tile"), V(x, z), Quaternion.identity);
                    if (c == 'Z') ((BreakableTile)tile).SetBreakStep(1);
                    var i = "pzZxk".IndexOf(c);
                    if (i < 0) continue;
                    var go = Object.Instantiate(Resources.Load<GameObject>("Prefabs/" + "Player Zombie Zombie BoxDraggable Brick".Split()[i]), V(x, z), Quaternion.identity);
                    if (brain != null && i is 1 or 2) go.GetComponent<Zombie>().brainLoop = ZombieLoop.Create(brain);
                }
            extra?.Invoke();
            DemoLevel.BuildStoryManagers();
        });
        Assert.IsTrue(Player.enabled);
    }

    // Presses on the player's tile and drags over the tiles, calling after at each; no release.
    static void Plan(Action after, params Vector3[] tiles)
    {
        Host.PointerDown(DemoLevel.ScreenPoint(Player.position));
        Host.Frame();
        foreach (var tile in tiles)
        {
            Host.PointerMove(DemoLevel.ScreenPoint(tile));
            Host.RunFrames(2);
            after?.Invoke();
        }
    }

    static void UntilMyTurn() => Assert.IsTrue(Host.RunUntil(() => Player.isMyTurn || Player.isDead, 10f));

    static void Release()
    {
        Host.PointerUp();
        Host.RunFrames(2);
        UntilMyTurn();
    }

    // Walks a path and runs the turns until the player's next turn (or death), snapped to the grid.
    static void Walk(params Vector3[] tiles)
    {
        DemoLevel.WalkPath(tiles);
        UntilMyTurn();
        Host.RunSeconds(0.5f);
    }

    // In DemoLevel: turn 1 the zombie walks on to (1, 3); turn 2 the player walks up to its left.
    static void WalkIntoTheZombie()
    {
        Walk(V(1, 1));
        DemoLevel.WalkPath(V(0, 1), V(0, 2), V(0, 3));
        Assert.IsTrue(Host.RunUntil(() => Player.isDead, 10f));
    }

    // Job 1
    [Test]
    public void PlannedPath_ShowsOnTheTiles_AndIsWalkedTileByTile()
    {
        DemoLevel.Load();
        var player = Player;
        var path = new[] { V(1, 0), V(0, 0), V(0, 1) };
        var tiles = path.Select(p => TileAt(p.x, p.z)).ToArray();
        var log = new List<string>();
        player.OnBeginMove += data => log.Add(string.Join(" ", data.fullMovementPath));
        Scene<EntityMoveSignal>().Listen(e => { if (e is Player) log.Add("move " + e.position); });
        Scene<PlayerEndTurnSignal>().Listen(() => log.Add("PlayerEndTurnSignal"));
        player.OnEndTurn += () => log.Add("OnEndTurn");

        Plan(null, path[1], path[2]);
        CollectionAssert.AreEqual(tiles, player.waypointList);
        Assert.IsTrue(tiles.All(t => t.showCount > 0));
        // Each arrow (its sprite's right) points the way the path goes.
        AreNear(V(-1, 0), tiles[1].GetComponentInChildren<SpriteRenderer>().transform.right);
        AreNear(V(0, 1), tiles[2].GetComponentInChildren<SpriteRenderer>().transform.right);

        Release();
        // The path, a move signal per tile (the last repeats as the walk ends), then the turn's end.
        CollectionAssert.AreEqual(new[] { string.Join(" ", path), "move " + path[1], "move " + path[2], "PlayerEndTurnSignal", "OnEndTurn" }, log.Distinct());
        Assert.IsTrue(tiles.All(t => t.showCount == 0));
        AreNear(path[2], player.position);

        // A walk to the point the player stands on ends there.
        var ended = false;
        using (var errors = new LoggedErrors())
        {
            player.MovePathObservable(player.position).Subscribe(_ => { }, () => ended = true);
            Assert.IsTrue(Host.RunUntil(() => ended, 2f));
            CollectionAssert.IsEmpty(errors);
        }
        AreNear(path[2], player.position);
    }

    // Job 2
    [Test]
    public void EnemiesTurn_RunsAfterThePlayersTurn_AndATapSkipsIt()
    {
        DemoLevel.Load();
        var zombie = Zombie;
        var turns = new List<string>();
        Scene<TurnChangedSignal>().Listen(t => turns.Add($"{t} {Player.isMyTurn} {zombie.GetTile().name}"));
        Walk(V(1, 1));
        CollectionAssert.AreEqual(new[] { "Enemies False Tile 1,2", "Player True Tile 1,3" }, turns);

        // A tap in the enemies' turn puts the zombie where its walk ends and gives the turn back.
        DemoLevel.WalkPath(V(0, 1));
        Assert.IsTrue(Host.RunUntil(() => turns.Count == 3, 10f));
        Host.Tap(DemoLevel.ScreenPoint(V(2, 0)));
        Assert.IsTrue(Player.isMyTurn);
        AreNear(V(1, 4), zombie.position);
    }

    // Job 6 (job 4 with the player as the victim): a life goes at once, 3.2 s later the menu:
    // GameoverMenu while lives are left, YourLifeIsOverMenu after the last.
    [TestCase(3), TestCase(1)]
    public void Death_TakesALife_AndShowsTheMenuAfter3_2Seconds(int lives)
    {
        inventory.life = lives;
        var deaths = new List<DeathType>();
        DemoLevel.Load();
        Player.OnDie += d => deaths.Add(d);
        WalkIntoTheZombie();
        CollectionAssert.AreEqual(new[] { DeathType.Zombie }, deaths);
        Assert.IsTrue(Zombie.isEating);
        var cinematic = Object.FindObjectOfType<CameraController>().GetModule<CinematicModule>();
        Assert.IsTrue(cinematic.inCinematicMode);
        Assert.AreEqual(lives - 1, inventory.life);
        Host.RunSeconds(3.1f);
        Assert.IsTrue(GameoverMenu.instance == null && YourLifeIsOverMenu.instance == null);
        Host.RunSeconds(0.2f);
        Assert.AreEqual((lives > 1, lives == 1), (GameoverMenu.instance != null, YourLifeIsOverMenu.instance != null));
    }

    // Job 7: the game over menu's rewind (a watched ad) undoes the fatal turn, and play goes on.
    [Test]
    public void Undo_RestoresThePlayerTheZombieAndTheTilesToTheSavedTurn()
    {
        DemoLevel.Load();
        WalkIntoTheZombie();
        Host.RunSeconds(3.5f);
        Host.Click(UiButton(GameoverMenu.instance, "Rewind turn").gameObject);
        Assert.IsTrue(Host.RunUntil(() => !Player.isDead, 10f), "the ad plays 5 s");
        Host.RunSeconds(1.1f);
        Assert.IsFalse(Object.FindObjectOfType<CameraController>().GetModule<CinematicModule>().inCinematicMode);
        var zombie = Zombie;
        AreNear(V(1, 1), Player.position);
        AreNear(V(1, 3), zombie.position);
        Assert.IsFalse(zombie.isEating || zombie.isDead);
        Assert.IsNotNull(TileAt(0, 3), "the tile hidden by the kill is back");
        Walk(V(1, 2), V(1, 3));
        Assert.IsTrue(zombie.isDead);
    }

    // Job 8: a step cracks the tile, the next one breaks it and whoever is on it falls.
    [Test]
    public void BreakableTile_CracksThenBreaks_AndTheEntityOnItFalls()
    {
        Load(null, null, ".p.", ".b.", "...", "...", "...", "Z..");
        var deaths = new List<DeathType>();
        Player.OnDie += d => deaths.Add(d);
        var tile = (BreakableTile)TileAt(1, 1);
        Walk(V(1, 1), V(1, 2));
        Assert.AreEqual(1, tile.breakSteps);
        DemoLevel.WalkPath(V(1, 1));
        Assert.IsTrue(Host.RunUntil(() => Player.isDead, 5f));
        Assert.IsTrue(tile.isFullyBreaked);
        // The hole opens a second after the step.
        var animator = tile.GetComponent<Animator>();
        Host.Frame();
        Assert.AreEqual(2, animator.GetInteger("breakLevel"));
        Host.RunSeconds(1.1f);
        Assert.AreEqual(3, animator.GetInteger("breakLevel"));
        CollectionAssert.AreEqual(new[] { DeathType.FallInHole }, deaths);

        // A zombie's step on a cracked tile, announced as the other walkers announce theirs.
        var zombie = Zombie;
        Scene<EntityMoveSignal>().Fire(zombie);
        Host.RunSeconds(0.2f);
        Assert.IsTrue(zombie.isDead && zombie.animator.GetCurrentAnimatorStateInfo(0).IsName("Die Fall On Hole"));
    }

    // Job 10
    [Test]
    public void Start_ExamplePlaysTheDemoLevelToTheExit()
    {
        var (console, output) = (Console.Out, new StringWriter());
        Console.SetOut(output);
        try { Program.Main(); } finally { Console.SetOut(console); }
        StringAssert.Contains("zombie dead: True", output.ToString());
        StringAssert.Contains("== Level completed: score 2 of 3", output.ToString());
    }

    // Rules of jobs 1 and 9: a path takes neighbours, not through a wall or a hole nor past a box,
    // and a step back drops the last waypoint; a box walked into slides to the edge.
    [Test]
    public void PathPlanning_StopsAtWallsHolesAndBoxes_AndAPushedBoxSlidesToTheEdge()
    {
        Load(null, () =>
        {
            var wall = new GameObject("Wall", typeof(BoxCollider)) { layer = Layers.wall };
            wall.transform.position = V(1.5f, 0);
            wall.GetComponent<BoxCollider>().size = new Vector3(0.1f, 2f, 1f);
        }, ".p.", " x.", "...", "...", "...", "..z");
        var counts = new List<int>();
        // wall, (0, 0), hole, not a neighbour, back to the start, the box, past the box (twice).
        Plan(() => counts.Add(Player.waypointList.Count), V(2, 0), V(0, 0), V(0, 1), V(0, 2), V(1, 0), V(1, 1), V(1, 2), V(2, 1));
        CollectionAssert.AreEqual(new[] { 1, 2, 2, 2, 1, 2, 2, 2 }, counts);
        Assert.AreEqual((3, 0), (TileAt(1, 2).GetTilesFromDirection(Vector3.forward).Length, TileAt(1, 2).GetTilesFromDirection(Vector3.zero).Length));

        Release();
        AreNear(V(1, 5), Object.FindObjectOfType<BoxDraggable>().position);
        AreNear(V(1, 4), Player.position);
    }

    // Job 3's rule: a blocked move walks what is free, shows "?" and carries the rest over.
    [Test]
    public void Zombie_BlockedMove_ShowsTheQuestionMark_AndCarriesTheRestOver()
    {
        Load(ZombieAction.Walk(3), null, "..p", "z..", "...", "x..", "...", "...");
        var zombie = Zombie;
        // The box holds it up for two turns and is taken away before the third.
        foreach (var (to, zombieAt, blocked) in new[] { (V(2, 1), V(0, 2), true), (V(2, 0), V(0, 2), true), (V(2, 1), V(0, 4), false) })
        {
            if (!blocked) Object.FindObjectOfType<BoxDraggable>().transform.position = V(2, 5);
            Walk(to);
            AreNear(zombieAt, zombie.position);
            Assert.AreEqual(blocked, zombie.GetComponentInChildren<GameIcons>().transform.Find("Question Mark").gameObject.activeSelf);
        }
    }

    // Job 5's items, from the HUD: the brick stuns the aimed zombie, the pistol kills it.
    [Test]
    public void Items_BrickStunsAndPistolShootsTheAimedEnemy()
    {
        inventory.bullets = 1;
        inventory.gotPistol = true;
        Load(ZombieAction.Walk(1), null, ".p.", ".k.", "...", ".z.", "...", "...");
        var ui = Object.FindObjectOfType<InGameUI>();
        var zombie = Zombie;
        var used = new List<PlayerUsedItem>();
        Player.OnItemUsed += used.Add;
        Walk(V(1, 1));
        Assert.AreEqual(1, Player.brickCount);

        Action<Button> useOnTheZombie = button =>
        {
            Host.Click(button.gameObject);
            Host.Tap(DemoLevel.ScreenPoint(V(1, 4)));
            UntilMyTurn();
            Host.RunSeconds(0.5f);
        };
        useOnTheZombie(UiButton(ui, "Use brick"));
        Assert.IsTrue(zombie.isStunned);
        AreNear(V(1, 4), zombie.position);
        useOnTheZombie(ui.usePistolButton);
        Assert.IsTrue(zombie.isDead);
        Assert.AreEqual((0, 0), (Player.brickCount, inventory.bullets));
        CollectionAssert.AreEqual(new[] { PlayerUsedItem.Brick, PlayerUsedItem.Pistol }, used);
    }

    // Job 7's rule: undoing past the first snapshot keeps the level's start (breakable tiles too).
    [Test]
    public void Undo_PastTheFirstSnapshot_KeepsTheLevelStart()
    {
        Load(ZombieAction.Walk(1), null, ".p.", ".b.", ".z.", "...", "...", "...");
        var tile = (BreakableTile)TileAt(1, 1);
        Walk(V(1, 1));
        Assert.AreEqual(1, tile.breakSteps);
        for (var i = 1; i <= 3; i++) Assert.DoesNotThrow(Object.FindObjectOfType<GameManager>().UndoLastTurn, "undo " + i);
        AreNear(V(1, 0), Player.position);
        AreNear(V(1, 2), Zombie.position);
        Assert.AreEqual(0, tile.breakSteps);
    }
}
