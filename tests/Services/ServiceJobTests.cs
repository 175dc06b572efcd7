/*
 * Runs each service of the project container on its own. Launch builds the container and Get
 * resolves from it; calling Launch a second time starts from what was saved, which is how each
 * test checks persistence. Cloud data lives in CloudFile, which tests edit directly to act as
 * another device. RemoteConfig, LocalWeb and FakeStore set up remote settings, HTTP answers and
 * purchase results before the services start.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using DynamicPromotion.Cache;
using DynamicPromotion.Service;
using NUnit.Framework;
using SdkIntegration;
using SdkIntegration.Ads;
using SdkIntegration.CloudSave;
using SdkIntegration.Store;
using UnityEngine;
using UnityEngine.Purchasing;
using AppodealAds.Unity.Api;
using VoxelBusters.NativePlugins;

/// <summary>Issue 9: each service job, run through the project container.</summary>
public class ServiceJobTests : ServicesFixture
{
    [Test]
    public void Inventory_LoadsOnceSavesOnSetAndLayersGameplayInventory()
    {
        Launch();
        var inventory = Get<Inventory>();
        // Inventory, ISaveData and Dependency all hand out the same instance. Setting money saves
        // it at once as JSON under the "inventory" key.
        Assert.AreSame(inventory, Dependency.GetInventory());
        Assert.AreSame(inventory, Get<ISaveData>());
        inventory.money = 100;
        inventory.AddScoreData(new StageScoreData(4, true, true, false));
        StringAssert.Contains("\"m_money\":100", PlayerPrefs.GetString("inventory"));

        // A level: the gameplay context layers session money and picked-up bullets over it.
        var level = Scene(ScriptableObject.CreateInstance<GameplayContext>());
        // The level's IInventory is a GameplayInventory, and the picked-up bullets sit in a
        // separate TemporaryInventory.
        var gameplay = (GameplayInventory)level.Resolve<IInventory>();
        var picked = level.Resolve<TemporaryInventory>();
        // Money passes through to the saved inventory: 100 + 30 − 50 = 80 on both. Bullets come
        // from the 2 picked up minus the 1 spent.
        gameplay.AddMoney(30);
        picked.bullets = 2;
        gameplay.SpendMoney(50);
        gameplay.SpendBullet(1);
        Assert.AreEqual(new[] { 80, 80, 1 }, new[] { gameplay.money, inventory.money, gameplay.bullets });
        // Stage completed, as GameManager ends it.
        picked.Merge(inventory);
        inventory.Save();
        gameplay.Save();
        // This flag is set after both saves yet still shows after the relaunch as 999 lives, so
        // setting it saves it.
        inventory.hasInfiniteLives = true;

        Launch();
        inventory = Get<Inventory>();
        // After the relaunch the test expects 80 coins, 1 bullet, 999 lives and the single stage
        // entry.
        Assert.AreEqual(new[] { 80, 1, 999, 2 }, new[] { inventory.money, inventory.bullets, inventory.life, inventory.stageData.Single().score });
    }

    [Test]
    public void InventorySync_NewerCloudSaveWinsAndLocalSavesArePushed()
    {
        // The cloud copy holds 700 coins and a save time one minute newer than the local one, so
        // Launch takes the cloud inventory.
        var cloudInventory = JsonUtility.ToJson(new Inventory("inventory") { m_money = 700 });
        File.WriteAllText(CloudFile, Newtonsoft.Json.JsonConvert.SerializeObject(new Dictionary<string, string>
        {
            ["inventory"] = cloudInventory, ["SyncInventory.lastSaveTime"] = DateTime.Now.AddMinutes(1).ToString(CultureInfo.InvariantCulture),
        }));
        PlayerPrefs.SetString("SyncInventory.lastSaveTime", DateTime.Now.ToString(CultureInfo.InvariantCulture));
        Launch();
        var inventory = Get<Inventory>();
        Assert.AreEqual(700, inventory.money);

        // A local change is pushed to the cloud right away, and the relaunch keeps the 650.
        inventory.money = 650;
        StringAssert.Contains("\"m_money\":650", Get<ICloudSave>().GetString("inventory"));
        Launch();
        Assert.AreEqual(650, Get<Inventory>().money);
    }

    [Test]
    public void Store_GrantsOnlyPaidPurchasesAndSellsLivesForCoins()
    {
        // The 3000 pack multiplier is written with a comma, as 1,5. The promotion gives 500 coins,
        // 5 bullets and 3 lives.
        RemoteConfig("{'purchase_multiplier_3000':'1,5','promotion':{'PID_android':'promo_1','items':{'bullets':5,'lifes':3,'coins':500}}}");
        Launch();
        MenuScene();
        var store = Get<IStore>();
        var inventory = Get<Inventory>();
        var bought = new List<string>();
        store.OnPurchaseSuccess += product => bought.Add(product.id);
        Host.RunFrames(3);
        Assert.IsTrue(store.isReadyToShowPromotion);
        Assert.AreEqual(0.01m, store.GetItemPrice("unlimited_lives"));

        // Without CompleteNextPurchase this purchase never completes and grants nothing.
        store.BuyPack3000Coins();
        Host.RunFrames(2);
        Assert.AreEqual(0, inventory.money);
        // The flag is set again before each buy because one completion is used up per purchase.
        foreach (Action buy in new Action[] { store.BuyPack3000Coins, () => store.BuyItem("promo_1") })
        {
            FakeStore.CompleteNextPurchase = true;
            buy();
            Host.RunFrames(2);
        }
        // 3000 × 1.5 = 4500, plus the promotion's 500, makes 5000.
        Assert.AreEqual(new[] { 5000, 5, 3 }, new[] { inventory.money, inventory.bullets, inventory.life });

        // Coin sales wait for a yes. Three lives for 400 and two bullets for 100 leave 5000 − 500
        // = 4500 coins, 7 bullets and 6 lives. m_life is read because hasInfiniteLives is on by
        // the time of the check.
        store.BuyLifeWithCoins(3, 400);
        Answer("Yes");
        store.BuyAmmoWithCoins(2, 100);
        Answer("Yes");
        FakeStore.CompleteNextPurchase = true;
        store.BuyUnlimitedLives();
        Host.RunFrames(2);
        // OnPurchaseSuccess is expected only for completed store purchases. It must not fire for
        // the pending first buy or for the coin sales.
        Assert.AreEqual(new[] { "pack_3000_coins", "promo_1", "unlimited_lives" }, bought);
        Assert.AreEqual(new[] { 4500, 7, 6 }, new[] { inventory.money, inventory.bullets, inventory.m_life });
        Assert.IsTrue(inventory.hasInfiniteLives);
        Assert.Contains("LogEvent purchases item=3_lifes used_coins=400", Firebase.Analytics.FirebaseAnalytics.Logged);
    }

    [Test]
    public void Ads_RewardedVideosAdvanceProductionAndRewindOrSayThereIsNoNetwork()
    {
        Launch();
        MenuScene();
        var ads = Get<IAdsManager>();
        var production = Get<LifeProduction>();
        production.BeginProduction();
        var end = production.productionEndTime;
        // One finished rewarded ad must move the end time back by exactly advanceDuration.
        ads.RequestAdvanceLifeProduction(production);
        Host.RunSeconds(Appodeal.AdSeconds + 3);
        Assert.AreEqual(end - production.advanceDuration, production.productionEndTime, "one reward per ad");

        // The proxy records every call made on IGameManager. The rewind ad must make exactly one
        // call, UndoLastTurn.
        var gameManager = DispatchProxy.Create<IGameManager, GameManagerCalls>();
        ads.RequestRewindTurn(gameManager);
        Host.RunSeconds(Appodeal.AdSeconds + 1.5f);
        Assert.AreEqual(new[] { "UndoLastTurn" }, ((GameManagerCalls)(object)gameManager).Calls);

        // Offline, no ad is shown, so the count stays at the two above, and the error menu reports
        // the missing connection.
        Application.internetReachability = NetworkReachability.NotReachable;
        ads.RequestAdvanceLifeProduction(production);
        Host.RunFrames(2);
        Assert.AreEqual(2, Appodeal.ShownCount);
        Assert.AreEqual("No internet connection. Check your network and try again.", ErrorMenu.instance.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
    }

    /// <summary>
    /// Built by DispatchProxy.Create, so every call on the interface lands in Invoke.
    /// </summary>
    public class GameManagerCalls : DispatchProxy
    {
        public readonly List<string> Calls = new List<string>();

        protected override object Invoke(MethodInfo method, object[] args)
        {
            Calls.Add(method.Name);
            // Records the member name, then answers false to members returning bool and null to
            // all others.
            return method.ReturnType == typeof(bool) ? (object)false : null;
        }
    }

    [Test]
    public void CloudSave_KeepsValuesAndReportsExternalChanges()
    {
        Launch();
        var cloud = Get<ICloudSave>();
        var changed = new List<string>();
        // Collects the keys reported as changed by another device.
        cloud.KeyValueStoreDidChangeExternallyEvent += (reason, keys) => changed.AddRange(keys);
        Assert.IsTrue(cloud.IsInitialised());
        cloud.SetLong("k", 3);
        cloud.SetList("l", new List<object> { "a" });
        Assert.AreEqual(3, cloud.GetLong("k"));

        // Another device writes k.
        File.WriteAllText(CloudFile, File.ReadAllText(CloudFile).Replace("\"k\":3", "\"k\":4"));
        cloud.Synchronise();
        Assert.AreEqual(new[] { "k" }, changed);
        Assert.AreEqual(4, cloud.GetLong("k"));
        Assert.AreEqual("a", cloud.GetList("l")[0]);
    }

    [Test]
    public void CluesProgress_MigratesLegacyKeysStoresAndSyncsWithCloud()
    {
        // A key stored the old way, as its own PlayerPrefs int, is moved into the progress at
        // launch and its old entry is deleted.
        const string legacy = "d5c91293-0458-4c31-a24d-267fd309cd35";
        PlayerPrefs.SetInt(legacy, 1);
        Launch();
        var progress = Get<ICollectableProgress>();
        Assert.IsTrue(progress.HasKey(legacy));
        Assert.IsFalse(PlayerPrefs.HasKey(legacy));
        progress.StoreKey("abc");
        // Keys are kept in one PlayerPrefs string joined by |, in the order they were stored, and
        // mirrored as a list in the cloud.
        Assert.AreEqual(legacy + "|abc", PlayerPrefs.GetString("collectableProgress"));
        Assert.AreEqual(new object[] { legacy, "abc" }, Get<ICloudSave>().GetList("collectableProgress"));

        // Another device collected "b" later.
        Get<ICloudSave>().SetList("collectableProgress", new List<object> { "b" });
        Get<ICloudSave>().SetString("SyncCollectableProgress.lastSaveTime", DateTime.Now.AddMinutes(1).ToString(CultureInfo.InvariantCulture));
        Launch();
        Assert.IsTrue(Get<ICollectableProgress>().HasKey("b"));
        Assert.IsFalse(Get<ICollectableProgress>().HasKey("abc"));
    }

    [Test]
    public void RemoteSettingsAndPromotion_LoadBannersOverHttpAndFromDiskCache()
    {
        // Decimals are written with a comma here and with a point in the daily reward test, and
        // both must read as numbers. The value yes must read as true for
        // promotion_show_item_price.
        RemoteConfig("{'purchase_multiplier_1000':'2','daily_reward_multiplier':'1,25','promotion_show_item_price':'yes','promotion_menu_to_open':'store'," +
                     "'promotion':{'outsideBannerImage':'http://cdn.example.com/p/out9.png','insideBannerImage':'http://cdn.example.com/p/in.png','PID_android':'promo_1'}}");
        // Every path answers with a 256 × 128 PNG.
        using (var web = new LocalWeb(path => (200, LocalWeb.Png(256, 128))))
        {
            Launch();
            var promotion = Get<IPromotionService>();
            Assert.IsTrue(RunUntilReal(() => promotion.hasInitialized));
            var settings = Get<IRemoteSettings>();
            Assert.AreEqual(new[] { 2f, 1.25f }, new[] { settings.purchaseMultiplier1000coins, settings.dailyRewardMultiplier });
            Assert.IsTrue(settings.promotionShowItemPrice && settings.hasPromotion);
            Assert.AreEqual(("promo_1", "store"), (promotion.promotionData.productID, settings.promotionMenuToOpen));
            // Each banner image must be fetched exactly once.
            Assert.AreEqual(new[] { "/p/out9.png", "/p/in.png" }, web.Requests);
            // The cached file name is the URL with each ':' and '/' turned into '_'.
            Assert.IsTrue(File.Exists(Path.Combine(Application.persistentDataPath, "cachero", "http___cdn.example.com_p_out9.png")));

            // Two banners asking for one new image at once both get it.
            var loaded = new List<Texture2D>();
            // Two loads of the same uncached image, started together, must both deliver a texture.
            for (var i = 0; i < 2; i++) Get<IFileCachero>().Load("http://cdn.example.com/p/twice.png").Subscribe(loaded.Add, e => { });
            Assert.IsTrue(RunUntilReal(() => loaded.Count == 2));
        }
        // Next start, offline: the banners come from the disk copy.
        Host.WebHost = "http://127.0.0.1:" + FreePort();
        Launch();
        Assert.IsTrue(RunUntilReal(() => Get<IPromotionService>().hasInitialized));
        Assert.AreEqual(128, Get<IFileCachero>().LoadTextureFromMemoryAsSprite("http://cdn.example.com/p/in.png").rect.height);
    }

    [Test]
    public void Notifications_ForProductionRewardAndLeavingTheGame()
    {
        Launch();
        var notifications = NPBinding.NotificationService;
        var production = Get<LifeProduction>();
        // Beginning and then advancing once leaves 20 of the 30 minutes. Taking the reward starts
        // the wait for the next day's reward.
        production.BeginProduction();
        production.AdvanceProduction();
        Get<DailyRewardSystem>().TryGiveReward();
        Host.Reset();
        // Left the game: the project container is disposed.
        var scheduled = notifications.Scheduled.Values.Select(n => $"{n.AndroidProperties.Tag} {Math.Round((n.FireDate - DateTime.Now).TotalMinutes)}");
        CollectionAssert.AreEquivalent(new[] { "live production 20", "daily reward 1440", "live production callback 60", "full game callback 2880" }, scheduled);
        var ready = notifications.Scheduled.Values.First(n => n.AndroidProperties.Tag == "live production");
        Assert.AreEqual(("Your lives are ready!", "Your lives are ready!", "GameIcon.png"), (ready.AndroidProperties.ContentTitle, ready.AlertBody, ready.AndroidProperties.LargeIcon));
        // The id of the full game callback is kept in PlayerPrefs, and the next launch must remove
        // it.
        Assert.IsTrue(notifications.Scheduled.ContainsKey(PlayerPrefs.GetString("full game callback notification")));

        Launch();
        Assert.IsFalse(PlayerPrefs.HasKey("full game callback notification"));
    }

    [Test]
    public void DailyReward_OncePerDayTimesTheRemoteMultiplier()
    {
        // A multiplier of 1.25 must give 125 coins per reward.
        RemoteConfig("{'daily_reward_multiplier':'1.25'}");
        Launch();
        var daily = Get<DailyRewardSystem>();
        int collected = 0;
        Get<RewardCollectedSignal>().Listen(() => collected++);
        Assert.IsTrue(daily.HaveReward());
        daily.TryGiveReward();
        // A second call on the same day must give nothing, leaving one count and one signal.
        daily.TryGiveReward();
        Assert.AreEqual((125, 1, 1), (Get<Inventory>().money, Get<Inventory>().dailyRewardCount, collected));

        // Moving the last reward one day back allows another 125 coins, making 250 in all.
        Get<Inventory>().lastDailyReward = DateTime.Now.AddDays(-1);
        Launch();
        Get<DailyRewardSystem>().TryGiveReward();
        Assert.AreEqual(250, Get<Inventory>().money);
    }

    [Test]
    public void Analytics_FirebaseRateDialogInputAndLogger()
    {
        Launch();
        // Events must reach Firebase formatted as "LogEvent name key=value".
        Get<SdkIntegration.Analytics.IAnalytics>().LogEvent("level", "index", 3);
        Assert.Contains("LogEvent level index=3", Firebase.Analytics.FirebaseAnalytics.Logged);

        // The rate dialog's texts and timing are applied just before it shows: the first prompt
        // comes after 1 hour, then again after 3 launches.
        NPBinding.Utility.RateMyApp.Delegate.OnBeforeShowingRateMyAppDialog();
        var rate = NPSettings.Utility.RateMyApp;
        Assert.AreEqual(("Enjoying the game?", "Rate it", 1, 3), (rate.Title, rate.RateItButtonText, rate.ShowFirstPromptAfterHours, rate.SuccessivePromptAfterLaunches));

        var input = Get<InputService>();
        var states = new List<string>();
        // Each frame records the input state and the last position. Pointer down gives Begin, a
        // move gives Update and release gives End; one more frame gives None while keeping the
        // last position.
        Action frame = () => { Host.Frame(); states.Add(input.state + " " + input.lastSceenPos); };
        Host.PointerDown(new Vector2(10, 20));
        frame();
        Host.PointerMove(new Vector2(30, 20));
        frame();
        Host.PointerUp();
        frame();
        frame();
        Assert.AreEqual(new[] { "Begin (10.00, 20.00)", "Update (30.00, 20.00)", "End (30.00, 20.00)", "None (30.00, 20.00)" }, states);

        var logged = new List<string>();
        Application.LogCallback log = (message, stack, type) => logged.Add(type + " " + message);
        Application.logMessageReceived += log;
        // The logger prefixes its owner's type name in red and fills in the format arguments.
        new LoggerService(this).LogErrorFormat(null, "{0} failed", "sync");
        Application.logMessageReceived -= log;
        Assert.AreEqual(new[] { "Error <color=red>ServiceJobTests: </color>sync failed" }, logged);
    }

    [Test]
    public void SerialCheck_TheLicenceServerRefusesAndItsErrorShows()
    {
        var serial = SerialPanel();
        var validated = false;
        serial.OnValidationSucess += () => validated = true;
        Host.Frame();
        // The code is entered with spaces around it. A refused code must show the server's error,
        // re-enable the button and leave the serial unvalidated.
        serial.inputField.text = " KEY-1 ";
        Host.Click(serial.tryValidateButton.gameObject);
        Assert.IsTrue(RunUntilReal(() => serial.errorText.text != ""));
        Assert.AreEqual("Invalid code", serial.errorText.text);
        Assert.IsTrue(serial.tryValidateButton.interactable);
        Assert.IsFalse(validated || serial.AlreadyValidated());
    }
}
