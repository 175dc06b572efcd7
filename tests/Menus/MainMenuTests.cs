// Issue 7: each job of the main menu and its screens, run from the main menu scene.
using System;
using System.Linq;
using ApplicationSetup.Stages;
using Firebase.Analytics;
using Menus.MainMenu;
using Menus.MainMenu.Clues;
using NUnit.Framework;
using Renbevan.LocalizationTool;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Each test first sets up the saved player, through ReturningPlayer, the shared inventory from
/// Dependency or PlayerPrefs, and only then calls LoadMainMenu, so the menu reads that state as it
/// opens. It then drives buttons with Click or Host and checks by reference which menu is Top.
/// Relaunch between two LoadMainMenu calls is how a test proves something was stored rather than
/// held in memory.
/// </summary>
public class MainMenuTests : MainMenuSceneFixture
{
    /// <summary>
    /// The asset is loaded on every access. The ChapterCard test edits its arrays and the menu sees
    /// those edits, which is why that test restores them in a finally block.
    /// </summary>
    static Chapter[] Chapters => Resources.Load<AllStages>("AllStages").chapters;

    /// <summary>
    /// Adds one completed score entry for each of the first stages stages of a chapter, in order. A
    /// count of 0 adds nothing, and a count beyond the chapter's stage array throws. With chapter 0
    /// and a count of 3, stages one to three get entries, so the main menu's current stage becomes
    /// Level 4.
    /// </summary>
    static void Finish(Inventory inventory, int chapter, int stages, bool clues = false)
    {
        for (int stage = 0; stage < stages; stage++)
            inventory.AddScoreData(new StageScoreData(Chapters[chapter].stages[stage].buildIndex, true, clues, false));
    }

    [Test]
    public void MainMenu_OpensOnTheFirstStageLeftAndRunsItsButtons()
    {
        var inventory = ReturningPlayer();
        inventory.money = 250;
        // Three finished stages of chapter 1 make the fourth the next one, which is the text
        // checked below.
        Finish(inventory, 0, 3);
        // The review is due: first asked over an hour ago, three launches since.
        PlayerPrefs.SetString("np-rate-next-prompt", DateTime.UtcNow.AddHours(-1).ToString("o"));
        PlayerPrefs.SetInt("np-rate-launches", 3);
        LoadMainMenu();

        var menu = MainMenu.instance;
        // Nothing may open over the main menu at this launch, neither news nor tour.
        Assert.AreSame(menu, Top);
        Assert.AreEqual("Chapter 1 / Level 4", menu.currentStageText.text);
        // The coin count reaches analytics as the string form of the money value.
        Assert.AreEqual("250", FirebaseAnalytics.UserProperties["inventory_coins"]);
        // Single fails on zero prompts or on two, so the rate dialog must have been asked exactly
        // once.
        StringAssert.StartsWith("Enjoying the game?", NPBinding.Utility.RateMyApp.Prompts.Single());
        // Each menu is closed with its own button before the next one opens, so the main menu's
        // buttons are always clicked while it is back on top.
        Click(menu, "storyModeButton");
        Assert.AreSame(StagesMenu.instance, Top);
        Click(StagesMenu.instance, "closeButton");
        Click(menu, "openStoreButton");
        Assert.AreSame(StoreMenu.instance, Top);
        Click(StoreMenu.instance, "closeButton");
        Click(menu, "settingsButton");
        Assert.AreSame(SettingsMenu.instance, Top);

        // The first Escape closes the settings menu. The second, on the main menu itself, asks to
        // leave the game.
        Host.Key(KeyCode.Escape);
        Host.Key(KeyCode.Escape);
        Assert.AreEqual("Do you really want to leave?", Text(YesNoDialogMenu.instance, "messageText"));
        Click(YesNoDialogMenu.instance, "yesButton");
        // A yes to the leave dialog must produce the Application.Quit entry in the fixture's logs.
        CollectionAssert.Contains(logs, "Application.Quit");
    }

    [Test]
    public void Stages_CardsOpenUpToTheCurrentStageSellPaidChaptersAndPlayAStage()
    {
        var inventory = ReturningPlayer();
        // 600 coins cover the 500 that the second chapter costs, leaving the 100 checked after the
        // purchase.
        inventory.money = 600;
        inventory.life = 3;
        // Two finished stages open three cards, the two done and the next one, while the fourth
        // stays shut.
        Finish(inventory, 0, 2);
        LoadMainMenu();
        StagesMenu.Show(0, GameMode.History);
        Host.Frame();

        var card = StagesMenu.instance.currentChapterDisplay;
        Assert.AreEqual(new[] { "The House", "Chapter 1" }, new[] { Text(card, "titleText"), Text(card, "preTitleText") });
        Assert.AreEqual(new[] { true, true, true, false }, card.stageDisplays.Take(4).Select(stage => stage.canBePlayed));
        Click(StagesMenu.instance, "nextChapterButton");
        var paid = StagesMenu.instance.currentChapterDisplay;
        Assert.IsTrue(paid.purchaseChapterGameObject.activeSelf);
        // The buy button only opens the dialog; the coins are taken on its yes.
        Click(paid, "buyChapterButton");
        Click(YesNoDialogMenu.instance, "yesButton");
        Assert.AreEqual(100, inventory.money);

        // After the relaunch the second chapter must open without the purchase panel, proving the
        // purchase was saved.
        Relaunch();
        LoadMainMenu();
        StagesMenu.Show(1, GameMode.History);
        Host.Frame();
        Assert.IsFalse(StagesMenu.instance.currentChapterDisplay.purchaseChapterGameObject.activeSelf, "bought for good");
        // The third card of chapter 1 is playable because two stages are finished. With three
        // lives, the click loads that level through the loading screen.
        Host.Click(StagesMenu.instance.chapterDisplays[0].stageDisplays[2].gameObject);
        Assert.IsTrue(Host.RunUntil(() => ActiveScene == "Chapter 1 Level 3", 5), "played through the loading screen");
    }

    [Test]
    public void OldLevelPicker_PlaysTheChosenLevelWhileLivesLast()
    {
        var inventory = ReturningPlayer();
        LoadMainMenu();
        // The old picker prefab is built through the container so that its injected fields are
        // filled, as they would be in the scene.
        var picker = Resolve<Zenject.DiContainer>().InstantiatePrefab(Resources.Load<GameObject>("MainMenu/MainMenuScene"), Vector3.zero, Quaternion.identity, null).GetComponent<MainMenuScene>();
        Host.Frame();
        // Moving to the next list and then picking button 5 chooses the level loaded at the end,
        // Chapter 1 Level 6.
        Click(picker, "nextStageListButton");
        Click(picker, "scenesAvailableButtons", 5);
        // The chosen button is marked by turning white.
        Assert.AreEqual(Color.white, Field<Button[]>(picker, "scenesAvailableButtons")[5].GetComponent<Image>().color);
        // A returning player starts here without lives, so the load button stays off until a life
        // is given and a frame lets the button refresh.
        Assert.IsFalse(Field<Button>(picker, "loadSceneButton").interactable, "no lives");
        inventory.life = 1;
        Host.Frame();
        Click(picker, "loadSceneButton");
        Assert.IsTrue(Host.RunUntil(() => ActiveScene == "Chapter 1 Level 6", 5));
    }

    [Test]
    public void Store_SellsPacksForMoneyAndLivesForCoins()
    {
        var inventory = ReturningPlayer();
        inventory.money = 500;
        inventory.life = 1;
        LoadMainMenu();
        // The premium pack banner leads to the store. Two frames let it appear before its button
        // is clicked.
        PremiumPackBannerMenu.Show();
        Host.RunFrames(2);
        Click(PremiumPackBannerMenu.instance, "button");

        var store = StoreMenu.instance;
        Assert.AreSame(store, Top);
        Assert.AreEqual("0.01", Text(store, "coins5000PriceText"));
        // Only the next purchase completes, so the 1000 pack is paid while the 3000 pack stays
        // pending: 500 + 1000 = 1500.
        FakeStore.CompleteNextPurchase = true;
        Click(store, "coins1000Button");
        Click(store, "coins3000Button");
        Host.Frame();
        Assert.AreEqual(1500, inventory.money, "only the paid purchase counts");
        Click(store, "closeButton");

        // Three lives bought with coins: 1500 − 400 = 1100 coins and 1 + 3 = 4 lives, taken only
        // after the yes.
        YourLifeIsOverMainMenu.Show();
        Host.Frame();
        Click(YourLifeIsOverMainMenu.instance, "life3Button");
        Click(YesNoDialogMenu.instance, "yesButton");
        Assert.AreEqual(new[] { 1100, 4 }, new[] { inventory.money, inventory.life });
    }

    [Test]
    public void SettingsAndLanguages_ToggleSoundAndSwitchTheMenusLanguage()
    {
        ReturningPlayer();
        LoadMainMenu();
        // The stages menu is opened first so the language switch is seen reaching menus that are
        // already open.
        StagesMenu.Show(0, GameMode.History);
        Host.Frame();
        SettingsMenu.Show();
        Host.Frame();
        Click(SettingsMenu.instance, "soundButton");
        // Turning sound off sets both the listener volume and the saved "game volume" to 0.
        Assert.AreEqual(new[] { 0f, 0f }, new[] { AudioListener.volume, PlayerPrefs.GetInt("game volume") });
        Click(SettingsMenu.instance, "languagesButton");

        var buttons = LanguagesMenu.instance.languagesContainer.GetComponentsInChildren<Button>();
        Assert.AreEqual(new[] { "English", "Portuguese" }, buttons.Select(b => b.GetComponentInChildren<TMPro.TextMeshProUGUI>().text));
        // Picking the second button saves the language and retranslates, all at once, the main
        // menu's stage text, the chapter titles and the languages menu's own labels. The picked
        // button takes currentLanguageColor.
        Host.Click(buttons[1].gameObject);
        Assert.AreEqual("Portuguese", PlayerPrefs.GetString("Saved Language"));
        Assert.AreEqual("Capítulo 1 / Fase 1", MainMenu.instance.currentStageText.text);
        Assert.AreEqual("A Casa", Text(StagesMenu.instance.chapterDisplays[0], "titleText"));
        Assert.AreEqual("Idioma", LanguagesMenu.instance.GetComponentsInChildren<LocalizeTMPText>().Last().text.text);
        Assert.AreEqual(LanguagesMenu.instance.currentLanguageColor, buttons[1].GetComponentInChildren<TMPro.TextMeshProUGUI>().color);
    }

    [Test]
    public void StartupContent_ShowsTheNewsOncePerVersion()
    {
        // With both tutorial flags set, the player is past the tour, so the first launch shows the
        // news image instead.
        Dependency().tutorialGameMechanics = Dependency().tutorialMenuNavigation = true;
        LoadMainMenu();
        Assert.AreSame(ShowImageMenu.instance, Top);
        Assert.AreEqual("doublecoins EN", Field<Image>(ShowImageMenu.instance, "image").sprite.name);
        Click(ShowImageMenu.instance, "closeButton");

        // After the news is closed once, the relaunch opens straight on the main menu, so the news
        // is remembered across launches.
        Relaunch();
        LoadMainMenu();
        Assert.AreSame(MainMenu.instance, Top);
    }

    [Test]
    public void Clues_BrowseTheFoundCluesOfAChapterAndTheTutorialPages()
    {
        var inventory = ReturningPlayer();
        // Two finished stages with their clues found give "02" of the chapter's eight. A clue in
        // chapter 2 is added for the later Show.
        Finish(inventory, 0, 2, clues: true);
        inventory.AddScoreData(new StageScoreData(Chapters[1].stages[2].buildIndex, true, true, false));
        LoadMainMenu();
        StagesMenu.Show(0, GameMode.History);
        Host.Frame();
        var card = StagesMenu.instance.currentChapterDisplay;
        Assert.AreEqual(new[] { "02", "/08" }, new[] { Text(card, "cluesFoundText"), Text(card, "totalCluesText") });
        // hasClue must stay on until the clues are viewed.
        Assert.IsTrue(card.GetComponent<Animator>().GetBool("hasClue"));
        Click(card, "showCluesButton");

        var clues = ChapterCluesFoundMenu.instance;
        Assert.AreEqual("Kitchen note", clues.GetComponentsInChildren<ChapterClueDisplay>()[1].clueFile.titleText);
        Assert.AreEqual("Chapter 1 / Level 1", Text(clues, "chapterIndexText"));
        // Dragging from x 900 to x 300 moves to the next clue page, and viewing the clues clears
        // the card's hasClue flag.
        Host.Drag(new Vector2(900, 900), new Vector2(300, 900), 4);
        Assert.AreEqual("Chapter 1 / Level 2", Text(clues, "chapterIndexText"));
        Assert.IsFalse(card.GetComponent<Animator>().GetBool("hasClue"), "seen");
        // Shown again for another chapter, the menu lists that chapter's clue alone.
        ChapterCluesFoundMenu.Show(Chapters[1], inventory);
        // The same menu instance is reused, so clues still refers to it after Show.
        Assert.AreEqual("Chapter 2 / Level 3", Text(clues, "chapterIndexText"));

        AvailableCluesMenu.Show();
        // Half a second lets the tutorial pages appear; ten of them are built.
        Host.RunSeconds(0.5f);
        var pages = Field<Transform>(AvailableCluesMenu.instance, "containerTransform").GetComponentsInChildren<CanvasGroup>();
        Assert.AreEqual(10, pages.Length);
        // From the first page, previous wraps to the last one: page 0 fades to alpha 0 and page 9
        // to alpha 1.
        Click(AvailableCluesMenu.instance, "previousButton");
        Host.RunSeconds(0.5f);
        Assert.AreEqual(new[] { 0f, 1f }, new[] { pages[0].alpha, pages[9].alpha });
    }

    [Test]
    public void DailyReward_GivesTheRemoteMultipliedRewardOnceADay()
    {
        // The remote multiplier of 2 must turn the reward into the 200 coins checked below.
        RemoteConfig("{'daily_reward_multiplier':'2'}");
        var inventory = ReturningPlayer();
        LoadMainMenu();
        var chest = Field<Button>(MainMenu.instance, "openDailyRewardButton");
        // The chest's button animator is in the Normal state while a reward is waiting.
        Assert.IsTrue(chest.animator.GetCurrentAnimatorStateInfo(0).IsName("Normal"));
        Click(MainMenu.instance, "openDailyRewardButton");

        Assert.AreEqual("x2", DailyRewardMenu.instance.rewardMultiplierText.text);
        Click(DailyRewardMenu.instance, "getRewardButton");
        Assert.AreEqual(200, inventory.money);
        // Collecting plays the coin particles. After 1.6 seconds the reward menu has closed and
        // the chest shows Disabled.
        Assert.IsTrue(Field<ParticleSystem>(MainMenu.instance, "coinParticleSystem").isPlaying);
        Host.RunSeconds(1.6f);
        Assert.AreSame(MainMenu.instance, Top);
        Assert.IsTrue(chest.animator.GetCurrentAnimatorStateInfo(0).IsName("Disabled"));
        // A second press on the same day opens nothing and plays rewardNotAvailableSound instead.
        Click(MainMenu.instance, "openDailyRewardButton");
        Assert.AreSame(MainMenu.instance, Top);
        Assert.IsTrue(Field<AudioSystem.AudioGroup>(MainMenu.instance, "rewardNotAvailableSound").isPlaying);
    }

    [Test]
    public void LifeProduction_BeginsAdvancesByAdsAndIsCollected()
    {
        var inventory = ReturningPlayer();
        inventory.life = 1;
        LoadMainMenu();
        var production = Resolve<LifeProduction>();
        // With one life, the first press starts a production and the second press opens its menu.
        Click(MainMenu.instance, "openLifeProductionButton");
        Assert.IsTrue(production.isProducing);
        Click(MainMenu.instance, "openLifeProductionButton");

        var menu = LifeProductionMenu.instance;
        // The half hour shows as 29 or 30 minutes, depending on how much of the first minute has
        // already passed.
        StringAssert.IsMatch("0H (29|30)M", Text(menu, "timerText"));
        // Each ad is waited out for its length plus 1.5 seconds. Three ads take the half hour down
        // to zero, so each one advances about ten minutes; the minus sign allows for a zero just
        // past the end.
        for (int ad = 0; ad < 3; ad++)
        {
            Click(menu, "showAdButton");
            Host.RunSeconds(AppodealAds.Unity.Api.Appodeal.AdSeconds + 1.5f);
        }
        StringAssert.IsMatch("0H -?0M", Text(menu, "timerText"));
        // buyLifeButton only opens the store. Both menus are hidden before the collecting press.
        Click(menu, "buyLifeButton");
        Assert.AreSame(StoreMenu.instance, Top);
        StoreMenu.Hide();
        LifeProductionMenu.Hide();
        Host.Frame();
        // With the time used up, this press collects: 1 + 3 = 4 lives, and the production stops.
        Click(MainMenu.instance, "openLifeProductionButton");
        Assert.AreEqual(4, inventory.life);
        Assert.IsFalse(production.isProducing);
    }

    [Test]
    public void Promotions_TheRemotePromotionIsShownAndSold()
    {
        // The promotion adds 5 bullets, 3 lives and 500 coins. promotion_show_item_price makes the
        // banner show the product price.
        RemoteConfig("{'promotion':{'PID_android':'promo_1','titleText':'Survival kit','items':{'bullets':5,'lifes':3,'coins':500}},'promotion_show_item_price':'true'}");
        var inventory = ReturningPlayer();
        LoadMainMenu();
        // Three frames let the store and the promotion come up before the banner is looked for.
        Host.RunFrames(3);
        var banner = Object.FindObjectOfType<DynamicPromotionBanner>();
        Assert.IsTrue(banner.promotionBannerGO.activeInHierarchy);
        Assert.AreEqual(new[] { "Survival kit", "0.01" }, new[] { banner.titleText.text, banner.priceText.text });
        Host.Click(banner.openPromotionButton.gameObject);
        Host.Frame();

        var menu = DynamicPromotionMenu.instance;
        Assert.AreEqual("Survival kit", menu.titleText.text);
        FakeStore.CompleteNextPurchase = true;
        Host.Click(menu.buyButton.gameObject);
        Host.RunFrames(2);
        // The completed purchase must hand over every item, turning the returning player's zero
        // coins, lives and bullets into 500, 3 and 5.
        Assert.AreEqual(new[] { 500, 3, 5 }, new[] { inventory.money, inventory.life, inventory.bullets });
        DynamicPromotionMenu.Hide();

        var carousel = Object.FindObjectOfType<UnityEngine.UI.Extensions.ScrollSnap>();
        // The carousel turns its pages by itself. After 6.1 seconds it is expected back on page 0,
        // with the first pagination dot on.
        Host.RunSeconds(6.1f);
        Assert.AreEqual(0, carousel.CurrentPage(), "wrapped after the third page");
        Assert.IsTrue(carousel.GetComponentsInChildren<DefaultNamespace.PaginationShit>()[0].isOn);
        Host.Click(carousel.gameObject);
        Host.Frame();
        Assert.AreSame(DynamicPromotionMenu.instance, Top, "a tap opens the promotion");
    }

    [Test]
    public void FacebookConnect_SaysWhenOfflineAndClosesOnceLoggedIn()
    {
        ReturningPlayer();
        LoadMainMenu();
        // Offline, connect shows the no-connection error. Online, the same button logs the player
        // in and the connect menu closes.
        Click(MainMenu.instance, "facebookLoginButton");
        Application.internetReachability = NetworkReachability.NotReachable;
        Click(FacebookConnectMenu.instance, "connectButton");
        Assert.AreEqual("No internet connection. Check your network and try again.", Text(ErrorMenu.instance, "messageText"));
        Click(ErrorMenu.instance, "okButton");

        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Click(FacebookConnectMenu.instance, "connectButton");
        Assert.IsTrue(Facebook.Unity.FB.IsLoggedIn);
        Assert.AreSame(MainMenu.instance, Top);
    }

    [Test]
    public void TutorialMainMenu_SendsANewPlayerToTheTutorialThenToursTheMenu()
    {
        // A new player, set up without ReturningPlayer, sees Tutorial as the current stage, and
        // story mode loads the Tutorial scene.
        LoadMainMenu();
        Assert.AreEqual("Tutorial", MainMenu.instance.currentStageText.text);
        Click(MainMenu.instance, "storyModeButton");
        Assert.IsTrue(Host.RunUntil(() => ActiveScene == "Tutorial", 5));

        // Once the game mechanics tutorial is done, the relaunch starts the menu tour: story mode
        // is locked and only the lives button leads on.
        Dependency().tutorialGameMechanics = true;
        Relaunch();
        LoadMainMenu();
        var lives = Field<Button>(MainMenu.instance, "openLifeProductionButton");
        Assert.AreEqual(new[] { false, true }, new[] { Field<Button>(MainMenu.instance, "storyModeButton").interactable, lives.interactable });
        Click(MainMenu.instance, "openLifeProductionButton");
        // The tour's production lasts five seconds, checked against the wall clock to within one
        // second.
        Assert.AreEqual(5, (Resolve<LifeProduction>().productionEndTime - DateTime.Now).TotalSeconds, 1);
        // The production runs on the wall clock, so after five simulated seconds the second press
        // shows its timer rather than collecting.
        Host.RunSeconds(5);
        Click(MainMenu.instance, "openLifeProductionButton");
        LifeProductionMenu.Hide();
        Host.RunSeconds(3);
        // The tour then moves on to the daily reward. Collecting it sets tutorialMenuNavigation
        // and hides the tour, and the production length is back to 30 minutes.
        Click(MainMenu.instance, "openDailyRewardButton");
        Click(DailyRewardMenu.instance, "getRewardButton");
        Assert.IsTrue(Dependency().tutorialMenuNavigation);
        Assert.IsFalse(Object.FindObjectOfType<TutorialMainMenu>().go.activeSelf);
        Assert.AreEqual(TimeSpan.FromMinutes(30), Resolve<LifeProduction>().productionDuration);
    }

    [Test]
    public void HardcoreScoreReport_OpensFromItsTileAndPlaysTheLevel()
    {
        var inventory = ReturningPlayer();
        inventory.life = 1;
        // Eight finished stages with their clues open only the first hardcore tile, and the one
        // life lets that level start.
        Finish(inventory, 0, 8, clues: true);
        LoadMainMenu();
        StagesMenu.Show(0, GameMode.Hardcore);
        Host.Frame();
        var tiles = StagesMenu.instance.currentChapterDisplay.hardcoreStageDisplays;
        Assert.AreEqual(new[] { true, false }, tiles.Take(2).Select(tile => tile.canBePlayed));
        Host.Click(tiles[0].gameObject);
        Host.Frame();

        var report = HardcoreScoreReportMenu.instance;
        // An unplayed level reports 00 of 12 turns and a full hour on its timer.
        Assert.AreEqual(new[] { "Level 1", "• 00/12 Turns", "• Time 01:00:00" }, new[] { report.levelIndexText.text, report.turnsText.text, report.timerText.text });
        Click(report, "playButton");
        Assert.IsTrue(Host.RunUntil(() => ActiveScene == "Chapter 1 Hardcore 1", 5));
        // Starting the level logs a gameplay begin event naming the mode, the chapter and the
        // level.
        CollectionAssert.Contains(FirebaseAnalytics.Logged, "LogEvent gameplay begin=Hardcore Chapter 1, Level 1");
    }

    // The rules and branches the jobs rest on.

    [Test]
    public void ReturnFromALevel_ContinueOpensTheNextStagesChapterAndAQuitLowOnLivesOffersThePremiumPack()
    {
        var inventory = ReturningPlayer();
        inventory.life = 2;
        LoadMainMenu();
        // Continue from the eighth stage of chapter 1, index 7, must open the stages menu on
        // chapter index 1, which holds the next stage.
        Resolve<Services.QuitToMainMenuService>().Quit(Services.QuitReason.Continue, GameMode.History, Chapters[0].stages[7].buildIndex);
        Assert.IsTrue(Host.RunUntil(() => StagesMenu.instance != null, 5));
        Assert.AreEqual(1, StagesMenu.instance.currentChapterIndex);

        // Quitting with two lives must bring up the premium pack banner.
        Resolve<Services.QuitToMainMenuService>().Quit(Services.QuitReason.Quit, GameMode.History, Chapters[0].stages[0].buildIndex);
        Assert.IsTrue(Host.RunUntil(() => PremiumPackBannerMenu.instance != null, 5));
    }

    [Test]
    public void StageRules_PaidChaptersNeedCoinsAndAYesHardcoreTilesFollowTheCluesAndNoLivesMeansTheStore()
    {
        var inventory = ReturningPlayer();
        // 499 coins are one short of the chapter's price. Then, at 500, answering no must leave
        // both the coins and the lock as they were.
        inventory.money = 499;
        Finish(inventory, 0, 8, clues: true);
        // One hardcore result on the first hardcore stage opens the second tile while the third
        // stays shut. The paid chapter, having no hardcore levels, shows none playable.
        inventory.AddScoreData(new HardcoreMode.HardcoreScoreData(Chapters[0].hardcoreStages[0].buildIndex, 10, TimeSpan.FromSeconds(50)));
        LoadMainMenu();
        StagesMenu.Show(1, GameMode.History);
        Host.Frame();
        var paid = StagesMenu.instance.currentChapterDisplay;
        Click(paid, "buyChapterButton");
        Click(YesNoDialogMenu.instance, "yesButton");
        inventory.money = 500;
        Click(paid, "buyChapterButton");
        Click(YesNoDialogMenu.instance, "noButton");
        Assert.AreEqual(500, inventory.money);
        Assert.IsTrue(paid.purchaseChapterGameObject.activeSelf);

        var tiles = StagesMenu.instance.chapterDisplays[0].hardcoreStageDisplays;
        Assert.AreEqual(new[] { true, true, false }, tiles.Take(3).Select(tile => tile.canBePlayed));
        Assert.IsFalse(paid.hardcoreStageDisplays[0].canBePlayed, "a chapter without hardcore levels");
        // With no lives, picking a stage leads to the out-of-lives menu instead of the level.
        Host.Click(StagesMenu.instance.chapterDisplays[0].stageDisplays[0].gameObject);
        Host.Frame();
        Assert.AreSame(YourLifeIsOverMainMenu.instance, Top);
    }

    [Test]
    public void ChapterCard_TakesAnEmptyStageSlotAndFewerThanEightHardcoreStages()
    {
        // The chapter asset is shared by every test, so its arrays are swapped here and always
        // restored in finally.
        var chapter = Chapters[0];
        var (stages, hardcoreStages) = (chapter.stages, chapter.hardcoreStages);
        try
        {
            (chapter.stages, chapter.hardcoreStages) = (stages.Take(7).Append(null).ToArray(), hardcoreStages.Take(2).ToArray());
            var inventory = ReturningPlayer();
            Finish(inventory, 0, 7, clues: true);
            inventory.AddScoreData(new HardcoreMode.HardcoreScoreData(hardcoreStages[0].buildIndex, 10, TimeSpan.FromSeconds(50)));
            LoadMainMenu();
            StagesMenu.Show(0, GameMode.Hardcore);
            Host.Frame();
            var card = StagesMenu.instance.currentChapterDisplay;
            // With two hardcore stages and one result, tiles 0 and 1 open, and tile 2, which has
            // no stage, stays shut.
            Assert.AreEqual(new[] { true, true, false }, card.hardcoreStageDisplays.Take(3).Select(tile => tile.canBePlayed));
            Assert.AreEqual("07", Text(card, "cluesFoundText"));
            Click(card, "showCluesButton");
            Assert.AreEqual(7, ChapterCluesFoundMenu.instance.GetComponentsInChildren<ChapterClueDisplay>().Length);
        }
        finally
        {
            (chapter.stages, chapter.hardcoreStages) = (stages, hardcoreStages);
        }
    }

    [Test]
    public void HardcoreMode_FollowsTheToggleOnEveryCardAndEndsWithTheStagesMenu()
    {
        ReturningPlayer();
        LoadMainMenu();
        StagesMenu.Show(0, GameMode.History);
        Host.Frame();
        var cards = StagesMenu.instance.chapterDisplays;
        // The toggle on one card switches a static flag, so card 1 follows it. After three seconds
        // the blood overlay is fully shown.
        Click(cards[0], "toggleHardcoreModeButton");
        Host.RunSeconds(3);
        var blood = Field<GameObject>(MainMenu.instance, "bloodCanvasGameObject").GetComponent<CanvasGroup>();
        Assert.AreEqual(1f, blood.alpha);
        Assert.IsTrue(ChapterDisplay.isHardcoreModeEnabled && cards[1].GetComponent<Animator>().GetBool("isOnHardcoreMode"));

        // Escape leaves hardcore mode, closes the stages menu and fades the overlay back to 0.
        Host.Key(KeyCode.Escape);
        Host.RunSeconds(3);
        Assert.AreEqual(new[] { false, true }, new[] { ChapterDisplay.isHardcoreModeEnabled, StagesMenu.instance == null });
        Assert.AreEqual(0f, blood.alpha);
    }

    [Test]
    public void PromotionBanner_OpensTheMenuTheRemoteSettingsName()
    {
        // promotion_menu_to_open names the menu the banner opens, here the connect menu instead of
        // the promotion menu.
        RemoteConfig("{'promotion':{'PID_android':'promo_1'},'promotion_menu_to_open':'facebook connect'}");
        ReturningPlayer();
        LoadMainMenu();
        Host.RunFrames(3);
        Host.Click(Object.FindObjectOfType<DynamicPromotionBanner>().openPromotionButton.gameObject);
        Host.Frame();
        Assert.AreSame(FacebookConnectMenu.instance, Top);
    }

    [Test]
    public void MenuTour_StartsAProductionFromIdleEvenIfOneWasRunning()
    {
        var inventory = Dependency();
        inventory.tutorialGameMechanics = true;
        // A saved production with 20 minutes left is put in PlayerPrefs, and Relaunch makes it
        // read on load.
        PlayerPrefs.SetInt(LifeProduction.IS_PRODUCING_KEY, 1);
        PlayerPrefs.SetString(LifeProduction.FINALIZED_TIME_KEY, DateTime.Now.AddMinutes(20).ToString("o"));
        Relaunch();
        LoadMainMenu();
        // The tour still starts its own five-second production over the saved one, and no menu
        // opens.
        Click(MainMenu.instance, "openLifeProductionButton");
        Assert.AreEqual(5, (Resolve<LifeProduction>().productionEndTime - DateTime.Now).TotalSeconds, 1);
        Assert.AreSame(MainMenu.instance, Top);
    }

    /// <summary>
    /// Tests that skip ReturningPlayer set their flags on this inventory before loading.
    /// ServiceJobTests shows it is the same instance as the container's Inventory.
    /// </summary>
    static Inventory Dependency() => SdkIntegration.Dependency.GetInventory();
}
