/*
 * Player integration tests built on EntityIntegrationTest_Base. Init puts the player at the origin
 * on a straight line of ten tiles at z = 0..9. Tests place enemies, bricks, collectables or boxes
 * on that line and queue waypoints along it. They then run the player and check deaths, brick
 * counts, the interaction state and the tile the player ends on. Enemy tests are parameterised
 * over three enemy types. The box tests observe EntityMoveSignal to react to, or check, each step
 * of a drag.
 */
using System;
using System.Collections;
using System.Linq;
using Interactables;
using NUnit.Framework;
using UniRx;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.TestTools;
using Zenject;

public class PlayerIntegrationTest : EntityIntegrationTest_Base
{
    /// <summary>
    /// Read by name through ValueSource. A test taking two such parameters gets every combination,
    /// 3 x 3 = 9 cases.
    /// </summary>
    private static readonly System.Type[] allEnemiesTypes = new[]
    {
        typeof(Zombie),
        typeof(Entities.Human.HumanRanged),
        typeof(Entities.Human.HumanMelee),
    };

    private Tile[] tiles;

    public override void Init()
    {
        base.Init();
        player.position = Vector3.zero;
        // Tile i sits at (0,0,i) and is named with its index so failures are easy to locate in the
        // hierarchy.
        tiles = Enumerable.Range(0, 10).Select(i =>
        {
            var tile = CreateTile(Vector3.forward * i);
            tile.gameObject.name = string.Format("Tile [{0}]", i);
            return tile;
        }).ToArray();
    }

    [UnityTest]
    public IEnumerator TakeBrick()
    {
        var brickPrefab = IntegrationTestUtil.GetBrickPrefab();
        // The brick sits at z=3, the last waypoint below, so picking it up ends the path.
        Object.Instantiate(brickPrefab, Vector3.forward * 3, Quaternion.identity);

        for (int i = 0; i < 4; i++)
        {
            var tile = Tile.GetTileAtPoint(Vector3.forward * i);
            Player_AddWaypoint(tile);
        }

        yield return Player_Run();
        Assert.AreEqual(1, player.brickCount);
    }

    [UnityTest]
    public IEnumerator Kill_Enemy([ValueSource("allEnemiesTypes")] System.Type enemyType)
    {
        var enemyPrefab = IntegrationTestUtil.FindAssets(enemyType).First();
        // Enemies go through the container so their dependencies are injected. Waypoints 0..4
        // inclusive end on the enemy's tile at z=4.
        var enemy = Container.InstantiatePrefab(enemyPrefab, Vector3.forward * 4, Quaternion.identity, null).GetComponent<IEntity>();

        for (int i = 0; i <= 4; i++)
        {
            Player_AddWaypoint(tiles[i]);
        }

        yield return Player_Run();
        Assert.IsTrue(enemy.isDead);
    }

    [UnityTest]
    public IEnumerator DoubleAction_BetweenEnemies(
        [ValueSource("allEnemiesTypes")] System.Type enemieAType,
        [ValueSource("allEnemiesTypes")] System.Type enemieBType)
    {
        var enemiePrefabA = IntegrationTestUtil.FindAssets(enemieAType).First();
        var entityA = Container.InstantiatePrefab(enemiePrefabA, Vector3.forward * 4, Quaternion.identity, null).GetComponent<IEntity>();

        var enemiePrefabB = IntegrationTestUtil.FindAssets(enemieBType).First();
        var entityB = Container.InstantiatePrefab(enemiePrefabB, Vector3.forward * 6, Quaternion.identity, null).GetComponent<IEntity>();

        // The path runs z=0..6 through A at z=4 and onto B at z=6. The player must kill both and
        // finish on the tile B is found on after the run.
        for (int i = 0; i <= 6; i++)
        {
            Player_AddWaypoint(tiles[i]);
        }

        yield return Player_Run();

        var playerTile = player.GetTile();
        var entityBTile = Tile.GetTileAtPoint(entityB.position);

        Assert.IsTrue(entityA.isDead);
        Assert.IsTrue(entityB.isDead);
        Assert.AreSame(entityBTile, playerTile);
    }

    [UnityTest]
    public IEnumerator DoubleAction_EnemyToBrick([ValueSource("allEnemiesTypes")] System.Type enemyType)
    {
        var enemyPrefab = IntegrationTestUtil.FindAssets(enemyType).First();
        var entity = Container.InstantiatePrefab(enemyPrefab, Vector3.forward * 4, Quaternion.identity, null).GetComponent<IEntity>();

        var brickPrefab = IntegrationTestUtil.GetBrickPrefab();
        // Same layout as the two-enemy case, but the z=6 target is a brick that must be collected
        // after the enemy dies.
        var brick = Container.InstantiatePrefab(brickPrefab, Vector3.forward * 6, Quaternion.identity, null).GetComponent<Brick>();

        for (int i = 0; i <= 6; i++)
        {
            Player_AddWaypoint(tiles[i]);
        }

        yield return Player_Run();

        var playerTile = player.GetTile();
        var brickTile = Tile.GetTileAtPoint(brick.position);

        Assert.IsTrue(entity.isDead);
        Assert.AreEqual(1, player.brickCount);
        Assert.AreSame(brickTile, playerTile);
    }

    [UnityTest]
    public IEnumerator DoubleAction_EnemyToNonWalkableInteractable(
        [ValueSource("allEnemiesTypes")] System.Type enemyType,
        [NUnit.Framework.Range(1, 3)] int distance)
    {
        var enemyPrefab = IntegrationTestUtil.FindAssets(enemyType).First();
        var enemy = Container.InstantiatePrefab(enemyPrefab, Vector3.forward * 4, Quaternion.identity, null).GetComponent<IEntity>();

        var collectablePrefab = IntegrationTestUtil.GetCollectablePrefab();
        var collectable = Container.InstantiatePrefab(collectablePrefab, Vector3.forward * (4 + distance), Quaternion.identity, null).GetComponent<Collectable>();
        // Forces the private m_canJoinTile to false through reflection so the player cannot enter
        // the collectable's tile. Renaming that field makes GetField return null and this line
        // fail at run time.
        typeof(Collectable).GetField("m_canJoinTile",
            System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(collectable, false);

        for (int i = 0; i <= 4 + distance; i++)
        {
            Player_AddWaypoint(tiles[i]);
        }

        yield return Player_Run();

        var playerTile = player.GetTile();
        // The player should stop one tile short of the collectable. Distance 1 puts it at z=5 and
        // the stop at z=4; distance 3 puts it at z=7 and the stop at z=6.
        var expectecPlayerTile = Tile.GetTileAtPoint(Vector3.forward * (3 + distance));

        Assert.IsTrue(enemy.isDead, "enemy.isDead");
        Assert.IsTrue(collectable.alreadyInteracted, "collectable.alreadyInteracted");
        Assert.AreSame(expectecPlayerTile, playerTile, string.Format(
            "O jogador não está parando na tile correta.\nExpected: {0}\nCurrent:{1}", expectecPlayerTile.position, playerTile.position));
    }

    [UnityTest]
    public IEnumerator DoubleAction_ZombieToZombie_SecondZombieFallOnlyBackwards()
    {
        Zombie zombiePrefab = IntegrationTestUtil.GetZombiePrefab();
        Collectable collectablePrefab = IntegrationTestUtil.GetCollectablePrefab();

        // Zombies stand at z=2 and z=4 with a collectable at z=5 directly behind the second. The
        // path ends at z=4, and the death type read from the animator must be ComboB.
        var firstZombie = Container.InstantiatePrefab(zombiePrefab, Vector3.forward * 2, Quaternion.identity, null).GetComponent<Zombie>();
        var secondZombie = Container.InstantiatePrefab(zombiePrefab, Vector3.forward * 4, Quaternion.identity, null).GetComponent<Zombie>();
        Container.InstantiatePrefab(collectablePrefab, Vector3.forward * 5, Quaternion.identity, null);
        for (int i = 0; i <= 4; i++)
        {
            Player_AddWaypoint(tiles[i]);
        }

        yield return Player_Run();

        var deathType = (ZombieDeathType)secondZombie.animator.GetInteger(Zombie.AnimKeys.deathType);
        Assert.IsTrue(secondZombie.isDead, "secondZombie.isDead");
        Assert.AreEqual(ZombieDeathType.ComboB, deathType);
    }

    [UnityTest]
    public IEnumerator MoveBox_OnChangeTileIsCalledCorretly()
    {
        var boxPrefab = IntegrationTestUtil.GetGenericBoxDraggablePrefab();
        var box = Container.InstantiatePrefab(boxPrefab, player.position + (Vector3.forward), Quaternion.identity, null)
            .GetComponent<BoxDraggable>();
        // Starts at the player's tile, so the first move signal must already report a different
        // tile.
        Tile lastTile = player.GetTile();

        Container.Resolve<EntityMoveSignal>().AsObservable
            .Select((entity) => Tile.GetTileAtPoint(entity.position))
            .Subscribe((tile) =>
            {
                Assert.AreNotSame(lastTile, tile);
                lastTile = tile;
            });

        // The observable's yield instruction is returned as the test's enumerator, so the test
        // ends when the drag completes.
        return player.MoveBoxToPositionAsObservable(
            box,
            Vector3.forward * 5,
            Vector3.forward * 6
        ).ToYieldInstruction();
    }

    [UnityTest]
    public IEnumerator MoveBox_BoxStopIfPlayerDie()
    {
        player.transform.position = Vector3.zero;

        var boxPrefab = IntegrationTestUtil.GetGenericBoxDraggablePrefab();
        var box = Container.InstantiatePrefab(boxPrefab, player.position + Vector3.forward, Quaternion.identity, null)
            .GetComponent<BoxDraggable>();

        // Subscribe starts the drag without waiting for it.
        player.MoveBoxToPositionAsObservable(
            box,
            Vector3.forward * 5,
            Vector3.forward * 6
        ).Subscribe();

        // Waits for the first move signal and kills the player inside it. Then it snapshots the
        // box position and requires it unchanged one second later.
        yield return Container.Resolve<EntityMoveSignal>().AsObservable.First()
            .Do(_ =>
            {
                player.DieByFallOnHole();
            })
            .ToYieldInstruction();

        var boxPosition = box.position;
        yield return new WaitForSeconds(1);
        Assert.That(box.position, Is.EqualTo(boxPosition).Using(Comparer.vector3));
    }

    [UnityTest]
    public IEnumerator MoveBox_PlayerStopIfDie()
    {
        player.transform.position = Vector3.zero;

        var boxPrefab = IntegrationTestUtil.GetGenericBoxDraggablePrefab();
        var box = Container.InstantiatePrefab(boxPrefab, player.position + Vector3.forward, Quaternion.identity, null)
            .GetComponent<BoxDraggable>();

        player.MoveBoxToPositionAsObservable(
            box,
            Vector3.forward * 5,
            Vector3.forward * 6
        ).Subscribe();

        // Same setup as the box case, but it checks that the player's own position freezes after
        // dying mid-drag.
        yield return Container.Resolve<EntityMoveSignal>().AsObservable.First()
            .Do(_ =>
            {
                player.DieByFallOnHole();
            })
            .ToYieldInstruction();

        var playerPosition = player.position;
        yield return new WaitForSeconds(1);
        Assert.That(player.position, Is.EqualTo(playerPosition).Using(Comparer.vector3));
    }
}
