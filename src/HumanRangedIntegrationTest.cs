/*
 * Integration tests for a ranged human's turn logic on top of Zenject's integration fixture. The
 * prefab is loaded once per fixture. Before each test a fresh instance is spawned and the
 * container is installed. Each test gives the human a brain loop of rotate steps, runs ProcessTurn
 * to completion as a coroutine, and then checks either its facing or the rotation stored in
 * skipTurn.prevTurnData.
 */
using System.Collections;
using Entities.Human;
using NUnit.Framework;
using UniRx;
using UnityEngine;
using UnityEngine.TestTools;
using Zenject;

[TestFixture]
public class HumanRangedIntegrationTest : ZenjectIntegrationTestFixture
{
    HumanRanged prefab;
    HumanRanged humanRanged;
    
    [OneTimeSetUp]
    public void Up()
    {
        prefab = IntegrationTestUtil.GetHumanRangedPrefab();
    }

    [SetUp]
    public void Init()
    {
        // The human is spawned with plain Object.Instantiate before the container is installed,
        // not through the container.
        humanRanged = CreateHuman();
        CommonInstall();
    }

    void CommonInstall()
    {
        GameIcons gameIconsPrefab = (GameIcons)IntegrationTestUtil.GetGameIconsPrefab();
        PreInstall();
        // Bindings have to sit between PreInstall and PostInstall, because PostInstall finishes
        // the container and later bindings would be too late.
        Container.DeclareSignal<EntityMoveSignal>();
        Container.Bind<GameIcons>().FromComponentInNewPrefab(gameIconsPrefab).AsSingle();
        PostInstall();
    }
    
    HumanRanged CreateHuman()
    {
        return Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
    }
    
    [UnityTest]
    public IEnumerator ProcessTurn_RotatesToRight()
    {
        humanRanged.brainLoop = new HumanBrain(new [] {Loop.Rotate(Loop.RotateDirection.Right) });
        yield return humanRanged.ProcessTurn().ToYieldInstruction();
        // A right turn should face +90 degrees about Y, so forward (0,0,1) becomes (1,0,0);
        // Comparer.vector3 absorbs float error.
        Assert.That(humanRanged.transform.forward, Is.EqualTo(Quaternion.Euler(0, 90, 0) * Vector3.forward).Using(Comparer.vector3));
    }

    [UnityTest]
    public IEnumerator ProcessTurn_RotatesToLeft()
    {
        humanRanged.brainLoop = new HumanBrain(new[] { Loop.Rotate(Loop.RotateDirection.Left) });
        yield return humanRanged.ProcessTurn().ToYieldInstruction();
        // A left turn maps forward (0,0,1) to (-1,0,0).
        Assert.That(humanRanged.transform.forward, Is.EqualTo(Quaternion.Euler(new Vector3(0, -90, 0)) * Vector3.forward).Using(Comparer.vector3));
    }


    [UnityTest]
    public IEnumerator NextTurn_PassNextTurnForSkipTurnCorrectlyAfterProcessTurn()
    {
        var loop = new[] { Loop.Rotate(Loop.RotateDirection.Right) };
        humanRanged.brainLoop = new HumanBrain(loop);
        // The expected rotation is taken from the pose before the turn; from identity it equals
        // Euler(0,90,0).
        Quaternion nextRotation = humanRanged.transform.rotation * Quaternion.AngleAxis(90, Vector3.up);
        yield return humanRanged.ProcessTurn().ToYieldInstruction();
        // After a turn, skipTurn.prevTurnData must hold the rotation that the turn produced, to
        // within rounding (its facing is compared, so 0 and 360 degrees are the same).
        Assert.That(Quaternion.Euler(humanRanged.skipTurn.prevTurnData.eulerAngles) * Vector3.forward, Is.EqualTo(nextRotation * Vector3.forward).Using(Comparer.vector3));
    }

    [UnityTest]
    public IEnumerator NextTurn_PassNextTurnForSkipTurnCorrectlyAfter10Turns()
    {
        var loops = new[] { Loop.Rotate(Loop.RotateDirection.Right), Loop.Rotate(Loop.RotateDirection.Left) };
        humanRanged.brainLoop = new HumanBrain(loops);
        Quaternion targetNextRotation = Quaternion.identity;
        int brainLoopIndex = 0;
        // The expected rotation is accumulated alongside the brain, which is expected to cycle its
        // two steps. After turn 1 it is +90, after turn 2 it is back to 0, after turn 3 it is +90
        // again, and so on.
        for (int i = 0; i < 10; i++)
        {
            Loop.RotateDirection targetRotationDirection = loops[brainLoopIndex].rotateDirection;
            int incrementalY = targetRotationDirection == Loop.RotateDirection.Right ? 90 : -90;
            targetNextRotation *= Quaternion.AngleAxis(incrementalY, Vector3.up);
            // Pre-increment then wrap, so with two loops the index runs 0,1,0,1.
            if(++brainLoopIndex >= loops.Length)
                brainLoopIndex = 0;
            yield return humanRanged.ProcessTurn().ToYieldInstruction();
            Assert.That(Quaternion.Euler(humanRanged.skipTurn.prevTurnData.eulerAngles) * Vector3.forward, Is.EqualTo(targetNextRotation * Vector3.forward).Using(Comparer.vector3));
        }
    }
}
