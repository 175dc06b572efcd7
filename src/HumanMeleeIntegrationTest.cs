/*
 * Checks the melee human's behavior in a live scene. Each test builds a small grid of tiles
 * through the base fixture and places the player, the human and sometimes a zombie or
 * collectables. It then triggers a death or a chase and asserts on animator parameters, death
 * flags or the tile the human ends on. By default the human stands four units forward of the
 * player, rotated 180 degrees about Y, so it faces back toward the player at the origin.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Entities.Human;
using Entities.Human.Animation;
using NUnit.Framework;
using UniRx;
using UnityEngine;
using UnityEngine.TestTools;
using Zenject;
using Object = UnityEngine.Object;

public class HumanMeleeIntegrationTest : EntityIntegrationTest_Base
{
    HumanMelee humanMelee;
    HumanMelee humanMeleePrefab;

    public override void Constructor()
	{
		base.Constructor();
        humanMeleePrefab = IntegrationTestUtil.GetHumanMeleePrefab();
    }

    public override void Init()
    {
        base.Init();
        // Spawned through the container so Zenject injects the human; the player is then moved
        // from the base fixture's spawn point to the origin.
        humanMelee = Container.InstantiatePrefab(humanMeleePrefab, Vector3.forward * 4, Quaternion.Euler(0, 180, 0), null)
            .GetComponent<HumanMelee>();
        
        player.position = Vector3.zero;
    }

    [UnityTest]
    public IEnumerator DieByZombieAfterAlert()
    {
        // Overrides the default layout: the player is pushed ten units ahead, the human sits at
        // the origin facing forward, and a zombie stands one unit to its right.
        player.position = Vector3.forward * 10;
        humanMelee.transform.SetPositionAndRotation(Vector3.zero, Quaternion.identity);

        var zombiePrefab = IntegrationTestUtil.GetZombiePrefab();
        
        Zombie zombie = Container.InstantiatePrefab(zombiePrefab, 
                                                Vector3.right, 
                                                Quaternion.identity, 
                                                null)
                            .GetComponent<Zombie>();
        
        // Eleven tiles from z=0 to z=10 connect the human to the player, and one more tile goes
        // under the zombie at (1,0,0).
        for (int i = 0; i <= 10; i++)
        {
            CreateTile(Vector3.forward * i);
        }

        CreateTile(zombie.transform.position);

        // Waiting one frame lets the newly created objects run their Start methods before the
        // human is alerted.
        yield return null;
        PlayerDetected();
        yield return new WaitForSeconds(0.2f);
        // ToYieldInstruction subscribes to the turn at once without waiting on it, so the zombie
        // acts while the human's turn is still running; the five-second wait covers both.
        var human = humanMelee.ProcessTurn().ToYieldInstruction();
        zombie.DetectAndKillEnemy();
        yield return new WaitForSeconds(5f);

        // Passes only if the human's animator is in the "By Zombie" state on layer 0 after the
        // wait.
        Assert.IsTrue(humanMelee.animator.GetCurrentAnimatorStateInfo(0).IsName("By Zombie"));
    }

    [UnityTest]
    public IEnumerator GetShot_OnlyLeftIsAvailable_FallToLeft()
    {
		// The player is parked far away at (50,50,50) so it plays no part in the fall.
		player.position = Vector3.one * 50;
		humanMelee.transform.SetPositionAndRotation(Vector3.zero, Quaternion.identity);

        // A cross of five tiles centred on the human; the collectables below cover three of the
        // four neighbours, leaving left as the only free one.
        Tile[] tiles = new[]
        {
            CreateTile(Vector3.zero),
            CreateTile(Vector3.forward),
            CreateTile(Vector3.right),
            CreateTile(Vector3.back),
            CreateTile(Vector3.left)
        };
        var collectablePrefab = IntegrationTestUtil.GetCollectablePrefab();

        Container.InstantiatePrefab(collectablePrefab, Vector3.forward, Quaternion.identity, null);
        Container.InstantiatePrefab(collectablePrefab, Vector3.right, Quaternion.identity, null);
        Container.InstantiatePrefab(collectablePrefab, Vector3.back, Quaternion.identity, null);
        yield return null;

        // The test expects the fall to go toward the one neighbour without a collectable; the
        // two-second wait lets the death play out before the animator is read.
        humanMelee.GetShot();
        yield return new WaitForSeconds(2);

        // The animator's integer parameter is cast straight to Direction, so this relies on both
        // using the same numbering.
        var fallDirection = (Direction)humanMelee.animator.GetInteger(HumanMeleeAnimation.Key.deathFallDirection);

        Assert.AreEqual(Direction.Left, fallDirection);
    }

    [UnityTest]
    public IEnumerator GetShot_OnlyBackIsAvailable_FallToBack()
    {
        player.position = Vector3.one * 50;
        humanMelee.transform.SetPositionAndRotation(Vector3.zero, Quaternion.identity);

        Tile[] tiles = new[]
        {
            CreateTile(Vector3.zero),
            CreateTile(Vector3.forward),
            CreateTile(Vector3.right),
            CreateTile(Vector3.back),
            CreateTile(Vector3.left)
        };
        var collectablePrefab = IntegrationTestUtil.GetCollectablePrefab();

        // Here the collectables cover forward, right and left, so back is the only free neighbour
        // and Backward is expected.
        Container.InstantiatePrefab(collectablePrefab, Vector3.forward, Quaternion.identity, null);
        Container.InstantiatePrefab(collectablePrefab, Vector3.right, Quaternion.identity, null);
        Container.InstantiatePrefab(collectablePrefab, Vector3.left, Quaternion.identity, null);
        yield return null;

        humanMelee.GetShot();
        yield return new WaitForSeconds(2);

        var fallDirection = (Direction)humanMelee.animator.GetInteger(HumanMeleeAnimation.Key.deathFallDirection);

        Assert.AreEqual(Direction.Backward, fallDirection);
    }

    [UnityTest]
    public IEnumerator DieByKnife_OnlyLeftIsAvailable_FallToLeft()
    {
        player.position = Vector3.one * 50;
        humanMelee.transform.SetPositionAndRotation(Vector3.zero, Quaternion.identity);

        Tile[] tiles = new[]
        {
            CreateTile(Vector3.zero),
            CreateTile(Vector3.forward),
            CreateTile(Vector3.right),
            CreateTile(Vector3.back),
            CreateTile(Vector3.left)
        };
        var collectablePrefab = IntegrationTestUtil.GetCollectablePrefab();

        Container.InstantiatePrefab(collectablePrefab, Vector3.forward, Quaternion.identity, null);
        Container.InstantiatePrefab(collectablePrefab, Vector3.right, Quaternion.identity, null);
        Container.InstantiatePrefab(collectablePrefab, Vector3.back, Quaternion.identity, null);
        // While this flag is set, logged error messages do not fail the test.
        LogAssert.ignoreFailingMessages = true;
        yield return null;

        // Same layout as the matching GetShot test, but the death comes from DieByKnife; left is
        // again the only neighbour without a collectable.
        humanMelee.DieByKnife();
        yield return new WaitForSeconds(2);

        var fallDirection = (Direction)humanMelee.animator.GetInteger(HumanMeleeAnimation.Key.deathFallDirection);

        Assert.AreEqual(Direction.Left, fallDirection);
    }

    [UnityTest]
    public IEnumerator DieByKnife_OnlyBackIsAvailable_FallToBack()
    {
        player.position = Vector3.one * 50;
        humanMelee.transform.SetPositionAndRotation(Vector3.zero, Quaternion.identity);

        Tile[] tiles = new[]
        {
            CreateTile(Vector3.zero),
            CreateTile(Vector3.forward),
            CreateTile(Vector3.right),
            CreateTile(Vector3.back),
            CreateTile(Vector3.left)
        };
        var collectablePrefab = IntegrationTestUtil.GetCollectablePrefab();

        // Collectables cover forward, right and left, leaving back free; logged errors are
        // tolerated as in the previous test.
        Container.InstantiatePrefab(collectablePrefab, Vector3.forward, Quaternion.identity, null);
        Container.InstantiatePrefab(collectablePrefab, Vector3.right, Quaternion.identity, null);
        Container.InstantiatePrefab(collectablePrefab, Vector3.left, Quaternion.identity, null);
        LogAssert.ignoreFailingMessages = true;
        yield return null;

        humanMelee.DieByKnife();
        yield return new WaitForSeconds(2);

        var fallDirection = (Direction)humanMelee.animator.GetInteger(HumanMeleeAnimation.Key.deathFallDirection);

        Assert.AreEqual(Direction.Backward, fallDirection);
    }

    [UnityTest]
    public IEnumerator ChasePlayer_HoleOnTheWayLevel1_KillPlayer()
    {
        // Set tiles from 0 to 7 along Vector3.forward direction
        Tile[] tiles = Enumerable.Range(0, 8).Select(i => CreateTile(Vector3.forward * i)).ToArray();

        // Remove tile 1 (Vector3.forward);
        UnityEngine.Object.DestroyImmediate(tiles[1].gameObject);

        // Set broken tile
        tiles[1] = CreateBreakableTile(Vector3.forward);
        // Tile 1 is replaced in place: DestroyImmediate removes the plain tile this frame, so only
        // the breakable tile is left at (0,0,1), between the human at z=4 and the player at the
        // origin. With breakSteps 0, the test expects the human to still reach and kill the
        // player.
        var brokenTile = ((BreakableTile)tiles[1]);
        brokenTile.breakSteps = 0;

        // Alert human
        PlayerDetected();
        yield return null;
        // Timeout raises a TimeoutException if the turn has not completed within five seconds, and
        // StartAsCoroutine lets the test yield until the turn ends.
        yield return humanMelee
            .ProcessTurn()
            .Timeout(TimeSpan.FromSeconds(5))
            .StartAsCoroutine();
        yield return new WaitForSeconds(1);
        Assert.IsTrue(player.isDead, "player.isDead");
    }

    [UnityTest]
    public IEnumerator ChasePlayer_HoleOnTheWayLevel2_HumanFallInTheHole()
    {
        // Set tiles from 0 to 7 along Vector3.forward direction
        Tile[] tiles = Enumerable.Range(0, 8).Select(i => CreateTile(Vector3.forward * i)).ToArray();

        // Remove tile 1 (Vector3.forward);
        UnityEngine.Object.DestroyImmediate(tiles[1].gameObject);

        // Set broken tile
        tiles[1] = CreateBreakableTile(Vector3.forward);
        var brokenTile = ((BreakableTile)tiles[1]);
        // With breakSteps 1 on the same tile the expectation flips: the player survives and the
        // human is dead.
        brokenTile.breakSteps = 1;

        // Alert human
        PlayerDetected();
        yield return null;
        yield return humanMelee
            .ProcessTurn()
            .Timeout(TimeSpan.FromSeconds(5))
            .StartAsCoroutine();
        yield return new WaitForSeconds(1);
        Assert.IsFalse(player.isDead, "player.isDead");
        Assert.IsTrue(humanMelee.isDead, "humanMelee.isDead");
    }

    /// <summary>
    /// Baseline chase: an unbroken line of tiles from z=0 to z=7, with no breakable tile on the
    /// path.
    /// </summary>
    [UnityTest]
    public IEnumerator ChasePlayer_NothingBlockingTheWay_KillPlayer()
    {
        // Set tiles from 0 to 7 along Vector3.forward direction
        Tile[] tiles = Enumerable.Range(0, 8).Select(i => CreateTile(Vector3.forward * i)).ToArray();

        // Alert human
        PlayerDetected();
        yield return null;
        yield return humanMelee
            .ProcessTurn()
            .Timeout(TimeSpan.FromSeconds(5))
            .StartAsCoroutine();
        yield return new WaitForSeconds(1);
        Assert.IsTrue(player.isDead, "player.isDead");
    }

    /// <summary>
    /// Runs once with breakSteps 0 and once with 1 on the breakable tile under the player at the
    /// origin. In both runs the human is expected to stop on tile 1 next to the player, kill it and
    /// stay alive.
    /// </summary>
    [UnityTest]
    public IEnumerator ChasePlayer_PlayerOverTheHoleLevel_KillPlayer([Values(0, 1)]int holeLevel)
    {
        // Set tiles from 0 to 7 along Vector3.forward direction
        Tile[] tiles = Enumerable.Range(0, 8).Select(i => CreateTile(Vector3.forward * i)).ToArray();

        // Remove tile 0 (Vector3.zero);
        Object.DestroyImmediate(tiles[0].gameObject);

        // Set broken tile
        tiles[0] = CreateBreakableTile(Vector3.zero);
        var brokenTile = ((BreakableTile)tiles[0]);
        brokenTile.breakSteps = holeLevel;

        // Alert human
        PlayerDetected();
        yield return null;
        yield return humanMelee
            .ProcessTurn()
            .Timeout(TimeSpan.FromSeconds(5))
            .StartAsCoroutine();
        yield return new WaitForSeconds(1);
        // tiles[1] is the plain tile at (0,0,1); AreSame compares references, so the human must
        // report that exact Tile object.
        var humanExpectedTile = tiles[1];
        var humanCurrentTile = humanMelee.GetTile();
        Assert.IsTrue(player.isDead, "player.isDead");
        Assert.IsFalse(humanMelee.isDead, "humanMelee.isDead");
        Assert.AreSame(humanExpectedTile, humanCurrentTile, "Humano não está parado no tile esperado");
    }

    private void PlayerDetected()
    {
        // Invokes the human's non-public PlayerDetected by reflection to alert it directly; if
        // that method is renamed, GetMethod returns null and this throws NullReferenceException.
        typeof(HumanMelee).GetMethod("PlayerDetected", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(humanMelee, null);
    }
}
