// Armed guards (issue 4), each job played in a level built as DemoLevel builds it (the first
// commit's guard tests cover chase, attack, holes, falls, ranged turns); then the jobs' rules.
using System;
using System.Collections.Generic;
using System.Linq;
using Entities.Human;
using NUnit.Framework;
using SdkIntegration;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;
using Rot = Entities.Human.Loop.RotateDirection;

public class GuardTests
{
    [SetUp]
    public void SetUp()
    {
        Host.Reset();
        PlayerPrefs.DeleteAll();
        var i = Dependency.GetInventory();
        (i.hasInfiniteLives, i.gotPistol, i.life, i.bullets) = (false, true, 3, 2);
    }

    [TearDown]
    public void TearDown() => Host.Reset();

    static Player Player => Object.FindObjectOfType<Player>();
    static Vector3 V(float x, float z) => new Vector3(x, 0f, z);
    static string At(Component c) => $"{c.transform.position.x:0},{c.transform.position.z:0} {Mathf.RoundToInt(c.transform.eulerAngles.y) % 360}";
    static bool Icon(Component c, string name) => c.GetComponentInChildren<GameIcons>(true).transform.Find(name).gameObject.activeSelf;
    static bool In(Human_V2 guard, string state) => guard.animator.GetCurrentAnimatorStateInfo(0).IsName(state);
    static HumanBrain Turns(params Rot[] turns) => new HumanBrain(turns.Select(Loop.Rotate).ToArray());

    // Rows from z = 0: '.' a tile, ' ' a hole; on a tile 'p' the player, 'm' ('M') a melee guard facing
    // down (up), 'r' a ranged guard, 'z' a zombie, 'x' a box, 'k' a brick. Returns the (idle) guards.
    static Human_V2[] Load(params string[] rows)
    {
        var guards = new List<Human_V2>();
        DemoLevel.Load(() =>
        {
            DemoLevel.BuildCameraAndHud();
            for (var z = 0; z < rows.Length; z++)
                for (var x = 0; x < rows[z].Length; x++)
                {
                    var i = "pmMrzxk.".IndexOf(rows[z][x]);
                    if (i < 0) continue;
                    Object.Instantiate(Resources.Load<Tile>("Prefabs/Tile"), V(x, z), Quaternion.identity);
                    if (i < 7 && Object.Instantiate(Resources.Load<GameObject>("Prefabs/" + "Player HumanMelee HumanMelee HumanRanged Zombie BoxDraggable Brick".Split()[i]),
                            V(x, z), Quaternion.Euler(0f, i == 2 ? 0f : 180f, 0f)).GetComponent<Human_V2>() is Human_V2 guard) guards.Add(guard);
                }
            DemoLevel.BuildStoryManagers();
        });
        Assert.IsTrue(Player.enabled);
        return guards.ToArray();
    }

    // Walks a path (if any), then the enemies' turn, up to the player's next turn (or death).
    static void Turn(params Vector3[] path)
    {
        if (path.Length > 0) DemoLevel.WalkPath(path);
        Assert.IsTrue(Host.RunUntil(() => Player.isMyTurn || Player.isDead, 10f));
        Host.RunSeconds(0.5f);
    }

    static void Click(Component ui, string name) => Host.Click(ui.GetComponentsInChildren<UnityEngine.UI.Button>(true).First(b => b.name == name).gameObject);

    // Uses an item of the HUD on the enemy at target (until is seen), then the enemies' turn.
    static void Use(string button, Vector3 target, Func<bool> until = null)
    {
        Host.Frame();
        Click(Object.FindObjectOfType<InGameUI>(), button);
        Host.Tap(DemoLevel.ScreenPoint(target));
        Assert.IsTrue(until == null || Host.RunUntil(until, 3f));
        Turn();
    }

    // The game over menu's rewind (a watched ad) undoes the fatal turn.
    static void Rewind()
    {
        Assert.IsTrue(Host.RunUntil(() => GameoverMenu.instance != null, 5f));
        Host.Frame();
        Click(GameoverMenu.instance, "Rewind turn");
        Assert.IsTrue(Host.RunUntil(() => !Player.isDead, 10f));
    }

    static List<string> Log(Human_V2 guard)
    {
        var log = new List<string>();
        ((dynamic)guard).OnDie += (DeathDelegate)(d => log.Add(d.ToString()));
        return log;
    }

    // Job 1: walk, turn right, held up twice by a box, then on.
    [Test]
    public void MeleePatrol_StepsByItsLoop_WaitsBlockedUnderAQuestionMark_AndFlourishes()
    {
        var guard = Load("p....", ".....", ".....", "...x.", "....m")[0];
        guard.brainLoop = new HumanBrain(Loop.Walk(), Loop.Rotate(Rot.Right), Loop.Walk());
        foreach (var step in new[] { "4,3 180 False 1", "4,3 270 False 2", "4,3 270 True 2", "4,3 270 True 2", "3,3 270 False 0" })
        {
            if (step[0] == '3') Object.Destroy(Object.FindObjectOfType<Interactables.BoxDraggable>().gameObject);
            Turn(V(1 - Player.position.x, 0));
            Assert.AreEqual(step, $"{At(guard)} {Icon(guard, "Question Mark")} {guard.brainLoop.loopIndex}");
        }
        Assert.IsTrue(Host.RunUntil(() => In(guard, "Idle Variation"), 30f));
    }

    // Job 2: b sees the player on Start, a warns of the path and sees the move (past a brick; c and d
    // see nothing past a box and a hole).
    [Test]
    public void Detection_OnStartAndEachMove_AndAWarningForAPathThroughTheView()
    {
        var guards = Load("p....", ".xk..", "... .", ".mmm.", "m....").Cast<HumanMelee>().ToArray();
        var (a, b) = (guards[1], guards[3]);
        Assert.AreEqual((true, true, false, false), (b.inAlert, Icon(b, "Alert"), a.inAlert, Icon(a, "Alert")));
        var seen = new List<string>();
        a.OnDetectPlayer += () => seen.Add($"{a.inAlert} {a.playerLastDetectedPoint} {Icon(a, "Alert")} {a.GetComponent<AudioSource>().isPlaying}");
        Host.PointerDown(DemoLevel.ScreenPoint(Player.position));
        foreach (var (x, warned) in new[] { (1, false), (2, true), (1, false), (2, true), (3, true) })
        {
            Host.RunFrames(2);
            Host.PointerMove(DemoLevel.ScreenPoint(V(x, 0)));
            Host.RunFrames(2);
            Assert.AreEqual(warned, Icon(a, "Alert"));
        }
        Host.PointerUp();
        Assert.IsTrue(Host.RunUntil(() => Player.isDead, 10f));
        Assert.AreEqual(("True (2.00, 0.00, 0.00) True True", false, false), (seen.First(), guards[0].inAlert, guards[2].inAlert));
    }

    // Job 4: a's first shot takes the helmet (the next turn reacts), the second kills; b shoots.
    [Test]
    public void RangedGuard_LosesItsHelmetFirst_AndShootsThePlayerInItsLine()
    {
        var guards = Load(".....", ".....", ".....", ".....", "p.r.r");
        var (a, b) = ((HumanRanged)guards[0], (HumanRanged)guards[1]);
        a.brainLoop = Turns(Rot.Left);
        var log = Log(a);
        Use("Use pistol", V(2, 4), () => In(a, "Turn Left With Shot Reaction"));
        Assert.AreEqual(("2,4 90", false, "2,4 180"), (At(a), a.transform.Find("Helmet").gameObject.activeSelf, At(GameObject.Find("Dropped Helmet(Clone)").transform)));
        Use("Use pistol", V(2, 4));
        Assert.IsTrue(a.isDead && In(a, "Shot"));

        var flash = b.transform.Find("Muzzle Flash").gameObject;
        b.OnAttackPlayer += (player, ranged, direction) => log.Add($"{ranged} {direction} {flash.activeSelf}");
        Player.OnDie += d => log.Add(d + " " + b.GetComponent<AudioSource>().isPlaying);
        Turn(V(0, 3), V(1, 3), V(2, 3), V(3, 3), V(3, 2), V(4, 2));
        CollectionAssert.AreEqual(new[] { "Shot", "Shot False", "True Forward True" }, log);
        Assert.IsTrue(b.GetComponent<AudioSource>().isPlaying && !flash.activeSelf);
    }

    // Job 5 (the ranged guard has no sound for a zombie and logs so, as its audio says).
    [Test]
    public void Deaths_PlayTheirAnimation_FireOnDieWithTheCause_AndItsSound()
    {
        var guards = Load("p......", ".m.m.m.", ".m.m...", ".r.r.r.", ".r.....", "......z");
        var zombie = Object.FindObjectOfType<Zombie>();
        var (logs, logged) = (guards.Select(Log).ToArray(), new List<string>());
        Application.LogCallback log = (message, _, type) => logged.Add(type + message);
        Application.logMessageReceived += log;
        new Action<Human_V2>[]
        {
            g => g.DieBySuffocated(), g => g.DieByKnife(), g => g.DieByZombie(zombie), g => g.GetShot(), g => g.DieByFallOnHole(),
            g => g.DieBySuffocated(), g => g.DieByZombie(zombie), g => { g.GetShot(); g.GetShot(); }, g => g.DieByKnife(),
        }.Zip(guards).ToList().ForEach(kill => kill.First(kill.Second));
        Host.RunSeconds(1f);
        Application.logMessageReceived -= log;
        CollectionAssert.AreEqual(new[]
        {
            "Suffocated Suffocated True", "Shot Knife True", "By Zombie Zombie True", "Shot Shot True", "Fall In Hole FallInHole True",
            "Suffocated Suffocated True", "By Zombie Zombie False", "Shot Shot True", "Shot Knife True",
        }, guards.Select((g, i) => $"{new[] { "Suffocated", "Shot", "By Zombie", "Fall In Hole" }.First(n => In(g, n))} {string.Join(",", logs[i])} {g.GetComponent<AudioSource>().isPlaying}"));
        Assert.AreEqual(1, logged.Count(l => l.StartsWith("Exception") && l.Contains("Ranged")));
    }

    // Job 6: the guards' turn skipped as it starts (as SkipEnemiesTurn would), then the rewind.
    [Test]
    public void SkipAndUndo_PutTheGuardsOnTheirPredictedPoseAtOnce_AndBackOnTheSavedTurn()
    {
        var guards = Load("p....", ".....", ".....", "M...r", "..m..", ".....");
        var (walker, turner, killer) = (guards[0], guards[1], (HumanMelee)guards[2]);
        walker.brainLoop = new HumanBrain(Loop.Walk(), Loop.Walk());
        turner.brainLoop = Turns(Rot.Right, Rot.Left);
        Turn(V(1, 0));
        var saved = guards.Select(At).ToArray();
        DemoLevel.WalkPath(V(2, 0));
        Assert.IsTrue(Host.RunUntil(() => turner.brainLoop.loopIndex == 0, 5f));
        CollectionAssert.AreEqual(new[] { true, true, false }, guards.Select(guard => guard.SkipTurnAnimation()));
        CollectionAssert.AreEqual(new[] { "0,5 0", "4,3 180", "2,1 180" }, guards.Select(At));
        Assert.IsTrue(Player.isDead && killer.inAlert);

        Rewind();
        CollectionAssert.AreEqual(saved, guards.Select(At));
        Assert.AreEqual((1, 1), (walker.brainLoop.loopIndex, turner.brainLoop.loopIndex));
        Assert.IsFalse(killer.inAlert || Icon(killer, "Alert") || !In(killer, "Idle"));
    }

    // Job 7: GlobalContext's transient icons, one set per entity.
    [Test]
    public void GameIcons_OneSetPerEntity_TheBubbleOnWhileAnIconIs()
    {
        var guards = Load("p....", ".m.r.", "....z");
        var container = Object.FindObjectOfType<SceneContext>().Container;
        var set = (GameIcons)container.Resolve<IGameIcons>();
        var icons = new Component[] { guards[0], guards[1], Object.FindObjectOfType<Zombie>(), container.Resolve<GameIcons>(), set };
        Assert.AreEqual((5, 5), (icons.Select(c => c.GetComponentInChildren<GameIcons>()).Distinct().Count(), Object.FindObjectsOfType<GameIcons>().Length));
        var names = new[] { "Question Mark", "Alert", "Stun", "Interaction", "Kill", "Padlock" };
        foreach (var name in names)
        {
            typeof(IGameIcons).GetMethod($"Show{name.Replace(" ", "")}Icon").Invoke(set, new object[] { true });
            Host.Frame();
            Assert.IsTrue(Icon(set, name) && Icon(set, "Bubble") && set.GetComponent<Animation>().isPlaying, name);
        }
        // Each icon hidden on its own takes the bubble with the last one.
        foreach (var name in names) typeof(IGameIcons).GetMethod($"Show{name.Replace(" ", "")}Icon").Invoke(set, new object[] { false });
        Host.Frame();
        Assert.IsFalse(Icon(set, "Bubble") || set.GetComponent<Animation>().isPlaying);
        set.ShowKillIcon(true);
        Host.Frame();
        set.HideAll();
        Host.Frame();
        Assert.IsFalse(names.Append("Bubble").Any(n => Icon(set, n)) || set.GetComponent<Animation>().isPlaying);
    }

    // Rules of jobs 3 and 4: a melee attack from behind suffocates, from the side it hits; a ranged
    // guard strikes a player beside it instead of shooting.
    [TestCase("..M..|.....|.p...|.....", "2,2 2,3", "Suffocated Attack")]
    [TestCase("p....|.....|.....|..m..", "1,0 2,0", "HitByHuman Attack")]
    [TestCase(".....|...p.|..r..", "3,2", "Shot Melee Attack")]
    public void Attack_FromBehindSuffocates_FromTheSideHits_BesideARangedGuardStrikes(string rows, string path, string expected)
    {
        var guard = Load(rows.Split('|'))[0];
        var (deaths, attacks) = (new List<DeathType>(), 0);
        Player.OnDie += deaths.Add;
        (guard as HumanMelee)?.OnAttackPlayerAsObservable().Subscribe(_ => attacks++);
        Turn(path.Split().Select(p => V(p[0] - '0', p[2] - '0')).ToArray());
        Assert.AreEqual(expected, $"{deaths.Single()} {new[] { "Attack", "Melee Attack", "Shoot" }.First(n => In(guard, n))}");
        Assert.AreEqual(guard is HumanMelee ? 1 : 0, attacks);
    }

    // Rules of jobs 1 to 3 (no idle flourish while alerted).
    [Test]
    public void Guard_AlertedByItsOwnStep_RunsToWhereItSawThePlayer_AndGivesUp()
    {
        var guard = (HumanMelee)Load("......", "......", "......", "..m...", "....p.")[0];
        guard.brainLoop = Turns(Rot.Left);
        var attacks = 0;
        guard.OnAttackPlayerAsObservable().Subscribe(_ => attacks++);
        Turn(V(4, 3));
        Assert.AreEqual((true, true, "2,3 90", 0), (guard.inAlert, Icon(guard, "Alert"), At(guard), attacks));
        Assert.IsFalse(Host.RunUntil(() => In(guard, "Idle Variation"), 30f));
        Turn(V(4, 4), V(5, 4));
        Host.RunSeconds(1f);
        Assert.AreEqual((false, false, "4,3 90"), (guard.inAlert, Player.isDead, At(guard)));
    }

    // Rule of jobs 5 and 6: a zombie that kills a guard beside its path stops there to eat; a
    // rewind puts it back where it ate, both after the meal and while it eats.
    [Test]
    public void Zombie_EatingAGuardBesideItsPath_IsRewoundToWhereItAte()
    {
        var guard = Load("...p", "....", "m...", ".z..")[0];
        var zombie = Object.FindObjectOfType<Zombie>();
        zombie.brainLoop = ZombieLoop.Create(ZombieAction.Walk(2));
        foreach (var x in new[] { 2, 3, 2, 3, 2 }) Turn(V(x, 0));
        Assert.IsTrue(guard.isDead && !zombie.isEating);
        var rewound = Enumerable.Range(0, 4).Select(_ => { Object.FindObjectOfType<GameManager>().UndoLastTurn(); return At(zombie); });
        CollectionAssert.AreEqual(new[] { "0,2 270", "0,2 270", "0,2 252", "0,2 252" }, rewound);
    }

    // Rules of jobs 5 and 6 (the third guard kills the player for the rewind).
    [Test]
    public void Stun_HoldsEachGuardThreeTurnsUnderItsIcon_AndAnUndoKeepsTheCount()
    {
        var guards = Load(".p.r.", ".....", ".....", ".M...", ".....", "m....");
        var (ranged, melee) = (guards[0], guards[1]);
        melee.brainLoop = new HumanBrain(Loop.Walk());
        ranged.brainLoop = Turns(Rot.Left);
        Player.brickCount = 2;
        var log = new List<string>();
        foreach (var turn in new Action[] { () => Use("Use brick", V(3, 0)), () => Use("Use brick", V(1, 4)), () => { Turn(V(0, 0)); Rewind(); }, () => Turn(V(1, 1)), () => Turn(V(1, 0)) })
        {
            turn();
            log.Add(string.Join(" ", new[] { melee, ranged }.Select(g => $"{At(g)} {g.isStunned} {Icon(g, "Stun")}")));
        }
        CollectionAssert.AreEqual(new[]
        {
            "1,4 0 False False 3,0 180 True True", "1,4 0 True True 3,0 180 True True", "1,4 0 True True 3,0 180 True True",
            "1,4 0 True True 3,0 180 False False", "1,4 0 False False 3,0 90 False False",
        }, log);
    }
}
