/*
 * Runs life production and Tenjin reporting from the main menu scene. The first test starts a
 * production, relaunches with the saved end time moved one minute into the past, and then
 * collects. The second test loads the menu twice, buys one pack and pauses once, then checks the
 * order of what Tenjin was sent.
 */
using System;
using System.Linq;
using NUnit.Framework;
using UnityEngine;

/// <summary>Issue 9, from the main menu scene: job 10 and the purchase reports of job 11.</summary>
public class MainMenuServiceTests : MainMenuSceneFixture
{
    [Test]
    public void LifeProduction_TheMainMenuButtonBeginsShowsTheTimeLeftAndCollects()
    {
        ReturningPlayer().life = 1;
        LoadMainMenu();
        Click(MainMenu.instance, "openLifeProductionButton");
        Assert.IsTrue(Resolve<LifeProduction>().isProducing);
        Click(MainMenu.instance, "openLifeProductionButton");
        StringAssert.IsMatch("0H (29|30)M", Text(LifeProductionMenu.instance, "timerText"));

        // The game is closed while the half hour passes.
        Relaunch();
        // This is set after Relaunch and before the menu loads, so the production reads as already
        // finished when the button is pressed.
        PlayerPrefs.SetString(LifeProduction.FINALIZED_TIME_KEY, DateTime.Now.AddMinutes(-1).ToString("o"));
        LoadMainMenu();
        Click(MainMenu.instance, "openLifeProductionButton");
        Assert.AreEqual(4, Resolve<Inventory>().life);
        Assert.IsFalse(Resolve<LifeProduction>().isProducing);
        Assert.IsTrue(Field<ParticleSystem>(UnityEngine.Object.FindObjectOfType<LifeProductionSystem>(), "lifeCollectedParticles").isPlaying);
    }

    [Test]
    public void Tenjin_ReportsEachPurchaseOnceHoweverOftenTheMainMenuLoads()
    {
        ReturningPlayer();
        LoadMainMenu();
        LoadMainMenu();
        UnityEngine.Purchasing.FakeStore.CompleteNextPurchase = true;
        Resolve<SdkIntegration.Store.IStore>().BuyPack1000Coins();
        Host.RunFrames(2);
        Host.ApplicationPause(true);
        Host.ApplicationPause(false);
        // Entries are compared by their first word. There must be one Transaction for the single
        // purchase, however many menu loads came before it.
        Assert.AreEqual(new[] { "Connect", "Connect", "Transaction", "Connect" }, Tenjin.Sent.Select(s => s.Split(' ')[0]));
    }
}
