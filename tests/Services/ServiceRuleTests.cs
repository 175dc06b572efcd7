/*
 * Checks the service rules through a shared fixture: each test calls Launch to start the services,
 * fetches them with Get, and drives them directly or through dialog answers, remote config,
 * PlayerPrefs and a cloud file before asserting on the results. Remote config, PlayerPrefs and
 * cloud-file setup must come before Launch so the services read it at start-up. A second Launch in
 * a test starts the services again over what the first run left in storage.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DynamicPromotion.Service;
using NUnit.Framework;
using SdkIntegration.CloudSave;
using SdkIntegration.Store;
using UnityEngine;

/// <summary>The rules and branches the service jobs rest on, where a slip would cost the player.</summary>
public class ServiceRuleTests : ServicesFixture
{
    [Test]
    public void Inventory_KeepsTheBestScorePerLevelAndInfiniteLivesKeepTheCount()
    {
        Launch();
        var inventory = Get<Inventory>();
        // Level 7 gets three entries, and the assertion keeps only the first, so a later entry
        // with as many flags set does not replace it and a weaker one is dropped.
        inventory.AddScoreData(new StageScoreData(7, true, true, false));
        inventory.AddScoreData(new StageScoreData(7, true, false, true));
        inventory.AddScoreData(new StageScoreData(7, false, false, false));
        inventory.AddScoreData(new StageScoreData(8, true, false, false));
        Assert.AreEqual(new[] { "7 True True False", "8 True False False" },
            inventory.stageData.Select(s => $"{s.levelIndex} {s.finished} {s.clueFound} {s.killedAllEnemies}"));

        // With infinite lives on, reads give 999 and the write of 0 leaves the stored count of 2,
        // which returns once the flag is cleared.
        inventory.life = 2;
        inventory.hasInfiniteLives = true;
        inventory.life = 0;
        Assert.AreEqual(999, inventory.life);
        inventory.hasInfiniteLives = false;
        Assert.AreEqual(2, inventory.life);
    }

    [Test]
    public void CoinPurchases_NeedAYesAndEnoughCoins()
    {
        Launch();
        MenuScene();
        var inventory = Get<Inventory>();
        inventory.money = 300;
        var results = new List<bool>();
        // Each BuyLife opens a dialog that Answer then closes: 300 with No fails on the refusal,
        // 301 with Yes fails on 300 coins, and only the last buy spends all 300 coins for one
        // life.
        foreach (var (price, answer) in new[] { (300, "No"), (301, "Yes"), (300, "Yes") })
        {
            GameMoneyStore.BuyLife(1, price, inventory, results.Add);
            Answer(answer);
        }
        Assert.AreEqual(new[] { false, false, true }, results);
        Assert.AreEqual((0, 1), (inventory.money, inventory.life));
    }

    [Test]
    public void DailyReward_WaitsAFullDayAndRoundsTheRewardUp()
    {
        RemoteConfig("{'daily_reward_multiplier':'1.333'}");
        Launch();
        var inventory = Get<Inventory>();
        var daily = Get<DailyRewardSystem>();
        inventory.dailyRewardCount = 1;
        // One minute short of a full day, so no reward is given.
        inventory.lastDailyReward = DateTime.Now.AddHours(-23).AddMinutes(-59);
        daily.TryGiveReward();
        Assert.AreEqual(0, inventory.money);
        // One minute past a full day; per the test name, the 1.333 multiplier gives a fractional
        // amount that is rounded up to 134.
        inventory.lastDailyReward = DateTime.Now.AddHours(-24).AddMinutes(-1);
        daily.TryGiveReward();
        Assert.AreEqual(134, inventory.money);
    }

    [Test]
    public void RemoteSettings_ParseCommasAndIgnoreBadOrLowValues()
    {
        // '1,5' is read as 1.5, while 'abc' and the below-one '0.5' fall back to 1 with their
        // has-flags false; no promotion key is sent, so hasPromotion stays false.
        RemoteConfig("{'purchase_multiplier_1000':'1,5','purchase_multiplier_3000':'abc','purchase_multiplier_5000':'0.5','promotion_show_item_price':'True'}");
        Launch();
        var settings = Get<IRemoteSettings>();
        Assert.AreEqual(new[] { 1.5f, 1f, 1f }, new[] { settings.purchaseMultiplier1000coins, settings.purchaseMultiplier3000coins, settings.purchaseMultiplier5000coins });
        Assert.AreEqual(new[] { true, false, false, false, false },
            new[] { settings.hasPurchaseMultiplier1000coins, settings.hasPurchaseMultiplier3000coins, settings.hasPurchaseMultiplier5000coins, settings.promotionShowItemPrice, settings.hasPromotion });
        var store = Get<IStore>();
        // Two frames let the promotion service finish starting, and the store must still report
        // ready with no promotion configured.
        Host.RunFrames(2);
        Assert.IsTrue(Get<IPromotionService>().hasInitialized && store.isReadyToShowPromotion);
    }

    [Test]
    public void CloudSync_KeepsLocalDataUnlessTheCloudIsStrictlyNewerAndReadable()
    {
        var now = DateTime.Now.ToString(CultureInfo.InvariantCulture);
        PlayerPrefs.SetString("SyncCollectableProgress.lastSaveTime", now);
        PlayerPrefs.SetString("SyncInventory.lastSaveTime", now);
        PlayerPrefs.SetString("collectableProgress", "local");
        // Collectable timestamps are equal, so local wins; the inventory entry is newer but
        // truncated JSON, so it must be rejected without stopping local saves.
        File.WriteAllText(CloudFile, Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, object>
        {
            ["collectableProgress"] = new[] { "cloud" }, ["SyncCollectableProgress.lastSaveTime"] = now,
            ["inventory"] = "{\"m_money\":", ["SyncInventory.lastSaveTime"] = DateTime.Now.AddMinutes(1).ToString(CultureInfo.InvariantCulture),
        }));
        Launch();
        Assert.IsTrue(Get<ICollectableProgress>().HasKey("local"));
        Get<Inventory>().money = 10;
        StringAssert.Contains("\"m_money\":10", PlayerPrefs.GetString("inventory"), "an unreadable cloud save leaves saving on");

        // A newer cloud list that holds something other than keys is not taken either.
        Get<ICloudSave>().SetList("collectableProgress", new List<object> { "cloud", 5 });
        // Newer again, but the list holds the number 5, so the local keys must survive.
        Get<ICloudSave>().SetString("SyncCollectableProgress.lastSaveTime", DateTime.Now.AddMinutes(1).ToString(CultureInfo.InvariantCulture));
        Launch();
        Assert.IsTrue(Get<ICollectableProgress>().HasKey("local"));
        Assert.IsFalse(Get<ICollectableProgress>().HasKey("cloud"));
    }

    [Test]
    public void LifeProduction_IgnoresRepeatsAndCollectsOnceOnlyAfterTheEnd()
    {
        Launch();
        var production = Get<LifeProduction>();
        production.AdvanceProduction();
        Assert.IsFalse(production.isProducing);
        production.BeginProduction();
        var end = production.productionEndTime;
        // A repeated BeginProduction must not move the end time.
        production.BeginProduction();
        Assert.AreEqual(end, production.productionEndTime);
        Assert.IsFalse(production.FinalizeProduction());

        // The "o" round-trip format stores an end time one second ago, so the relaunched service
        // can collect once and the second attempt returns false.
        PlayerPrefs.SetString(LifeProduction.FINALIZED_TIME_KEY, DateTime.Now.AddSeconds(-1).ToString("o"));
        Launch();
        Assert.IsTrue(Get<LifeProduction>().FinalizeProduction());
        Assert.IsFalse(Get<LifeProduction>().FinalizeProduction());
        Assert.AreEqual(3, Get<Inventory>().life);
    }
}
