/*
 * Integration tests for StopWatch in a Zenject container. Each test gets a fresh singleton with a
 * 60 s initial time. Binding the interfaces registers it as ITickable, which is what drives Tick
 * during the real-time waits. Checks allow one second of error because frame times don't line up
 * with the waits.
 */
using System.Collections;
using Project.HardcoreMode;
using NUnit.Framework;
using UnityEngine.TestTools;
using Zenject;

[TestFixture, Category("HardcoreMode")]
public class StopWatchIntegrationTest : ZenjectIntegrationTestFixture
{
	[Inject] private StopWatch stopWatch;

	[SetUp]
	public void Init()
	{
	    PreInstall();

		Container.BindInterfacesAndSelfTo<StopWatch>().AsSingle();

	    PostInstall();

		// Injecting after PostInstall fills the [Inject] field with the container's singleton.
		Container.Inject(this);

	    stopWatch.initialTime = System.TimeSpan.FromSeconds(60);
	}


	[Test]
	public void Begin_ChangesIsRunning_SetsTrue()
	{
		Assert.IsFalse(stopWatch.isRunning);

		stopWatch.Begin();

		Assert.IsTrue(stopWatch.isRunning);
	}

	[UnityTest]
	public IEnumerator Clear_ResetTimerToZero()
	{
		stopWatch.Begin();

		yield return new UnityEngine.WaitForSeconds(3f);

		Assert.That(stopWatch.time.TotalSeconds, Is.EqualTo(57).Within(1));

		stopWatch.Clear();

		// TotalSeconds is the whole time left, so a whole minute is not taken for zero.
		Assert.AreEqual(0, stopWatch.time.TotalSeconds);
	}


	[UnityTest]
	public IEnumerator timeSpan_UpdatesCorretly(
        [Values(1, 5, 10)] int secondsToWait)
    {
        stopWatch.Begin();

        yield return new UnityEngine.WaitForSeconds(secondsToWait);

        stopWatch.Stop();

        // Counting down from 60 s, a 5 s wait should leave about 55 s.
        var expectedSeconds = 60 - secondsToWait;

        Assert.That(stopWatch.time.TotalSeconds, Is.EqualTo(expectedSeconds).Within(1));
    }
}
