/*
 * Zombie integration tests. The zombie prefab is loaded in the shared Constructor hook, and two
 * nested fixtures inherit it; each Init spawns a zombie at the origin through the container.
 * Default builds its tiles per test, either a line at z = 0..9 or a cross of five around the
 * origin, while InteractWithHuman builds the line in Init. Tests set a brain loop, let one frame
 * pass, run ProcessTurn to completion, then check tile, rotation, fall direction or eating state.
 */
using System;
using System.Collections;
using System.Linq;
using Entities.Human;
using Interactables;
using NUnit.Framework;
using UniRx;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.TestTools;
using Zenject;

public class ZombieIntegrationTest : EntityIntegrationTest_Base
{
    private Zombie zombiePrefab;
    private Zombie zombie;

    public override void Constructor()
    {
        base.Constructor();
        zombiePrefab = IntegrationTestUtil.GetZombiePrefab();
    }

    public class Default : ZombieIntegrationTest
    {
        Tile[] tiles;

        public override void Init()
        {
            base.Init();
            zombie = Container.InstantiatePrefab(zombiePrefab, Vector3.zero, Quaternion.identity, null).GetComponent<Zombie>();
        }

        [UnityTest]
        public IEnumerator ProcessTurn_Walk([Values(1, 2, 3)] int walks)
        {
            CreateTilePlatform();
            zombie.brainLoop = ZombieLoop.Create(ZombieAction.Walk(walks));
            // One frame passes after setup before the turn is run.
            yield return null;
            yield return zombie.ProcessTurn().ToAwaitableEnumerator();
            var currentTile = zombie.GetTile();
            // Starting at z=0, Walk(n) should land on tiles[n]; for example Walk(2) ends at z=2.
            var expectedTile = tiles[walks];
            Assert.AreSame(expectedTile, currentTile);
        }

        [UnityTest]
        public IEnumerator ProcessTurn_Rotate([Values(-90, 90, 180)] int angleToRotate)
        {
            CreateTilePlatform();
            var expectedRotation = Quaternion.Euler(0, angleToRotate, 0);
            zombie.brainLoop = ZombieLoop.Create(ZombieAction.Rotate(angleToRotate));
            yield return null;
            yield return zombie.ProcessTurn().ToAwaitableEnumerator();
            // Both sides are normalised euler angles, so -90 is expected as (0,270,0).
            Assert.That(zombie.transform.eulerAngles, Is.EqualTo(expectedRotation.eulerAngles).Using(Comparer.vector3));
        }

        /// <summary>
        /// Repeat runs the test five times and stops at the first failing run, since the fall
        /// direction may vary between runs.
        /// </summary>
        [UnityTest, Repeat(5)]
        public IEnumerator DieByStab_FrontIsBlocked_FallToSides()
        {
            CreateTileNeighbors();
            var collectablePrefab = IntegrationTestUtil.GetCollectablePrefab();
            // A collectable on (0,0,1) blocks the tile in front of the zombie.
            Container.InstantiatePrefab(collectablePrefab, Vector3.forward, Quaternion.identity, null);

            yield return null;

            zombie.DieByStab();
            // The fall direction is read right after DieByStab; the wait below only lets the fall
            // play out.
            var fallDir = zombie.animator.GetInteger(Zombie.AnimKeys.deathFallDirection);
            var direction = (Direction)fallDir;

            // wait until the zombie completly fall
            yield return new WaitForSeconds(3);
            Assert.AreNotEqual(Direction.Forward, direction);
        }

        [UnityTest, Repeat(5)]
        public IEnumerator DieByStab_OnlyLeftIsAvailable_FallToLeft()
        {
            CreateTileNeighbors();
            var collectablePrefab = IntegrationTestUtil.GetCollectablePrefab();
            // Forward, right and back are blocked, so left is the only free neighbour.
            Vector3[] allPos = new[]
            {
                Vector3.forward,
                Vector3.right,
                Vector3.back
            };

            foreach (var pos in allPos)
            {
                Container.InstantiatePrefab(collectablePrefab, pos, Quaternion.identity, null);
            }

            yield return null;

            zombie.DieByStab();
            var fallDir = zombie.animator.GetInteger(Zombie.AnimKeys.deathFallDirection);
            var direction = (Direction)fallDir;

            // wait until the zombie completly fall
            yield return new WaitForSeconds(3);
            Assert.AreEqual(Direction.Left, direction);
        }

        void CreateTileNeighbors()
        {
            // The origin tile plus one tile on each of its four sides.
            tiles = new[]
            {
                CreateTile(Vector3.zero),
                CreateTile(Vector3.forward),
                CreateTile(Vector3.right),
                CreateTile(Vector3.back),
                CreateTile(Vector3.left),
            };
        }

        void CreateTilePlatform()
        {
            tiles = Enumerable.Range(0, 10).Select(i =>
            {
                return CreateTile(Vector3.forward * i);
            }).ToArray();
        }
    }

    public class InteractWithHuman : ZombieIntegrationTest
    {
        private Tile[] tiles;

        public override void Init()
        {
            base.Init();
            zombie = Container.InstantiatePrefab(zombiePrefab, Vector3.zero, Quaternion.identity, null).GetComponent<Zombie>();

            tiles = Enumerable.Range(0, 10).Select(i =>
            {
                return CreateTile(Vector3.forward * i);
            }).ToArray();
        }

        [UnityTest]
        public IEnumerator ProcessTurn_FindHumanOnRightSide_DetectAndKillHuman()
        {
            // The human stands at (1,0,2), to the right of the line. Walking three tiles from z=0
            // passes beside it.
            var humanTile = CreateTile(Vector3.forward * 2 + Vector3.right);
            var humanPrefab = IntegrationTestUtil.GetHumanMeleePrefab();
            var human = Container.InstantiatePrefab(humanPrefab, humanTile.position, Quaternion.identity, null).GetComponent<HumanMelee>();

            zombie.brainLoop = ZombieLoop.Create(ZombieAction.Walk(3));
            yield return null;
            yield return zombie.ProcessTurn().ToAwaitableEnumerator();

            Assert.IsTrue(human.isDead, "human.isDead");
            Assert.IsTrue(zombie.isEating, "zombie.isEating");
        }

        [UnityTest]
        public IEnumerator ProcessTurn_AfterEatingEnds_ZombieRotatesToFit90Degree()
        {
            var humanTile = CreateTile(Vector3.forward * 2 + Vector3.right);
            var humanPrefab = IntegrationTestUtil.GetHumanMeleePrefab();
            var human = Container.InstantiatePrefab(humanPrefab, humanTile.position, Quaternion.identity, null).GetComponent<HumanMelee>();

            zombie.brainLoop = ZombieLoop.Create(ZombieAction.Walk(3));
            yield return null;
            yield return zombie.ProcessTurn().ToAwaitableEnumerator();

            Assert.IsTrue(human.isDead, "human.isDead");
            Assert.IsTrue(zombie.isEating, "zombie.isEating");

            yield return new WaitForSeconds(5);

            // After the first wait, ProcessTurn is fired once per second without waiting until
            // eating stops. The zombie must then face 90 degrees about Y, toward the human's side.
            while (zombie.isEating)
            {
                yield return new WaitForSeconds(1);
                zombie.ProcessTurn().Subscribe();
            }
            yield return new WaitForSeconds(1);

            Assert.That(zombie.transform.eulerAngles, Is.EqualTo(Quaternion.Euler(0, 90, 0).eulerAngles).Using(Comparer.vector3));
        }
    }
}
