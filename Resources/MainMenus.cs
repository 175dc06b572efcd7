/*
 * Builds the main menu's screens, their list entries and supporting objects from code, plus the
 * default font and the what's-new pictures. Each method creates its component on a canvas or a
 * plain UI object, builds the children through UiPrefab and the local helpers, and fills the
 * fields either directly or through Set calls that name a field. Fixed labels get a
 * LocalizeTMPText key and the default font through Localized. List screens load their entry
 * prefabs with Resources.Load, so building StagesMenu builds ChapterDisplay, which in turn builds
 * StageDisplay and HardcoreStageDisplay.
 */
using System.Linq;
using AudioSystem;
using DefaultNamespace;
using DG.Tweening;
using Menus.MainMenu;
using Menus.MainMenu.Clues;
using Renbevan.LocalizationTool;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// The main menu (scene 2) and its screens, as MenuManager loads them from Resources
/// "Menus/&lt;type&gt;", with the entries the screens instantiate under "Prefabs/" and the scene
/// objects under "MainMenu/". Fixed labels follow the language through LocalizeTMPText; the rest
/// of the texts are set by the screens. The art is missing, so images are blank.
/// </summary>
public static class MainMenus
{
    // TextMesh Pro's default font asset, which every label has unless a language brings its own.
    [ResourceAsset("Fonts & Materials/LiberationSans SDF")]
    static Object DefaultFont() { return ScriptableObject.CreateInstance<TMP_FontAsset>(); }

    /// <summary>
    /// Loads the font from the path that DefaultFont is registered under, adds the key, and returns
    /// the same text so the call can chain.
    /// </summary>
    static TextMeshProUGUI Localized(TextMeshProUGUI text, string key)
    {
        text.font = Resources.Load<TMP_FontAsset>("Fonts & Materials/LiberationSans SDF");
        text.gameObject.AddComponent<LocalizeTMPText>().key = key;
        return text;
    }

    /// <summary>
    /// Makes a TextMeshPro label that carries a localization key.
    /// </summary>
    static TextMeshProUGUI Label(Component parent, string name, string key) { return Localized(UiPrefab.Tmp(parent, name), key); }

    /// <summary>
    /// Makes a TextMeshPro button whose label is localized.
    /// </summary>
    static Button Button(Component parent, string name, string key)
    {
        var button = UiPrefab.TmpButton(parent, name);
        Localized(button.GetComponentInChildren<TextMeshProUGUI>(), key);
        return button;
    }

    /// <summary>
    /// Makes a bare image that serves as an on/off marker; only its GameObject is kept.
    /// </summary>
    static GameObject Mark(Component parent, string name) { return UiPrefab.Image(parent, name).gameObject; }

    /// <summary>
    /// Each call makes a new 256×256 texture and a full-size sprite with a centred pivot, so two
    /// calls with the same name still give separate objects.
    /// </summary>
    static Sprite Blank(string name)
    {
        var sprite = Sprite.Create(new Texture2D(256, 256) { name = name }, new Rect(0, 0, 256, 256), new Vector2(0.5f, 0.5f));
        sprite.name = name;
        return sprite;
    }

    /// <summary>
    /// Makes a group holding one Audio of the given length, with the group and the Audio both named
    /// after the sound.
    /// </summary>
    static AudioGroup Sound(string name, float length)
    {
        return new AudioGroup { name = name, audios = new[] { new Audio { name = name, clip = AudioClip.Create(name, length) } } };
    }

    static NavigationButtonEntry Entry(Button button) { return new NavigationButtonEntry { button = button }; }

    [ResourceAsset("Menus/MainMenu")]
    static Object MainMenuPrefab()
    {
        var menu = UiPrefab.Canvas<MainMenu>("MainMenu");
        // The hardcore overlay, faded in while hardcore mode is on.
        menu.Set("bloodCanvasGameObject", UiPrefab.CanvasGroup(menu, "Blood").gameObject)
            .Set("currentStageImage", UiPrefab.Image(menu, "Current stage"));
        // currentStageText is public and set directly.
        menu.currentStageText = UiPrefab.Tmp(menu, "Current stage text");
        var story = Button(menu, "Story", "Main menu/story");
        var create = Button(menu, "Create", "Main menu/create");
        var store = Button(menu, "Store", "Main menu/store");
        var lives = Button(menu, "Lives", "Main menu/lives");
        var dailyReward = Button(menu, "Daily reward", "Main menu/daily reward");
        // The chest follows the Normal and Disabled triggers of the button's animation transition; from
        // an idle entry state, so that each trigger is used up by the move to its state.
        dailyReward.gameObject.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController("Daily reward chest")
            .Trigger("Normal").Trigger("Disabled").State("Idle").State("Normal").State("Disabled")
            .AnyTransition("Normal", "Normal").AnyTransition("Disabled", "Disabled");
        var settings = Button(menu, "Settings", "Main menu/settings");
        var profile = Button(menu, "Profile", "Main menu/profile");
        // The coming-soon notice is a canvas group holding one localized label.
        var comingSoon = UiPrefab.CanvasGroup(menu, "Coming soon");
        Label(comingSoon, "Text", "Main menu/coming soon");
        // Each entry wraps the same button that its Set field receives below, so the list and the
        // fields refer to one object.
        menu.navigationButtons = new MainMenu.NavigationButtonList
        {
            storyMode = Entry(story), creationMode = Entry(create), openStore = Entry(store), lifeProduction = Entry(lives),
            dailyReward = Entry(dailyReward), settings = Entry(settings), profile = Entry(profile),
        };
        // The profile button is the one given to facebookLoginButton, and the coin particles are a
        // ParticleSystem on their own child.
        menu.Set("storyModeButton", story).Set("creationModeButton", create).Set("openStoreButton", store)
            .Set("openLifeProductionButton", lives).Set("openDailyRewardButton", dailyReward).Set("settingsButton", settings)
            .Set("facebookLoginButton", profile).Set("creationModeSomingSoonImageCanvasGroup", comingSoon)
            .Set("rewardNotAvailableSound", Sound("chest locked", 0.5f))
            .Set("chaptString", new LocalizedString { key = "Generic/chapt" })
            .Set("levelString", new LocalizedString { key = "Generic/level" })
            .Set("coinParticleSystem", UiPrefab.Add<ParticleSystem>(menu, "Coin particles"));

        // The remote promotion's banner: the whole banner is its button.
        var banner = UiPrefab.Add<DynamicPromotionBanner>(menu, "Promotion");
        // The banner's button is also promotionBannerGO, and its Image is the background, so
        // deactivating that GameObject hides the button as well.
        banner.openPromotionButton = UiPrefab.Button(banner, "Banner");
        banner.promotionBannerGO = banner.openPromotionButton.gameObject;
        banner.backgroundImage = banner.openPromotionButton.GetComponent<Image>();
        // The four texts are children of the banner's button.
        banner.titleText = UiPrefab.Tmp(banner.openPromotionButton, "Title");
        banner.bodyText = UiPrefab.Tmp(banner.openPromotionButton, "Body");
        banner.bodySubText = UiPrefab.Tmp(banner.openPromotionButton, "Sub");
        banner.priceText = UiPrefab.Tmp(banner.openPromotionButton, "Price");

        // The carousel of promotion pages, with one dot per page.
        var carousel = UiPrefab.Add<ScrollRect>(menu, "Carousel");
        // Pages is the scroll content, while the dots sit outside it under Dots.
        carousel.content = (RectTransform)UiPrefab.Child(carousel, "Pages").transform;
        var dots = UiPrefab.Child(carousel, "Dots").transform;
        foreach (var page in new[] { "premium", "daily reward", "hardcore" })
        {
            // Each page is an image in the content, and each page gets a matching dot whose
            // graphic is an Image on the dot and whose active sprite is a new one.
            UiPrefab.Image(carousel.content, page).sprite = Blank("promo " + page);
            var dot = UiPrefab.Add<PaginationShit>(dots, page);
            dot.graphic = dot.gameObject.AddComponent<Image>();
            dot.activeSprite = Blank("dot on");
        }
        // ScrollSnap drives the scroll rect. PromoBanner and PaginationManager both receive this
        // one snap, and the pagination is given the dots.
        var snap = carousel.gameObject.AddComponent<ScrollSnap>();
        snap._scroll_rect = carousel;
        carousel.gameObject.AddComponent<PromoBanner>().Set("horizontalScrollSnap", snap);
        var pagination = carousel.gameObject.AddComponent<PaginationManager>();
        pagination.horizontalScrollSnap = snap;
        pagination.pagination = dots;
        return menu.gameObject;
    }

    // The walkthrough's dark overlay; the scene sets mainMenu.
    [ResourceAsset("MainMenu/TutorialMainMenu")]
    static Object TutorialMainMenuPrefab()
    {
        // Created with no parent; only the overlay image is assigned.
        var tutorial = UiPrefab.Add<TutorialMainMenu>(null, "TutorialMainMenu");
        tutorial.go = UiPrefab.Image(tutorial, "Overlay").gameObject;
        return tutorial.gameObject;
    }

    [ResourceAsset("MainMenu/LifeProductionSystem")]
    static Object LifeProductionSystemPrefab()
    {
        // A plain GameObject rather than a canvas, with the collect particles on the same object.
        var system = new GameObject("LifeProductionSystem").AddComponent<LifeProductionSystem>();
        return system.Set("lifeCollectedParticles", system.gameObject.AddComponent<ParticleSystem>())
            .Set("productionBeginSound", Sound("life production begin", 1f))
            .Set("lifeCollectedSound", Sound("life collected", 1f)).gameObject;
    }

    // The older level picker: a button per level (build index = button + 3) on pages of buttons.
    [ResourceAsset("MainMenu/MainMenuScene")]
    static Object MainMenuScenePrefab()
    {
        var picker = UiPrefab.Add<MainMenuScene>(null, "MainMenuScene");
        // There are two pages of four buttons, and the second page starts hidden.
        var pages = new[] { UiPrefab.Child(picker, "Levels 1-4"), UiPrefab.Child(picker, "Levels 5-8") };
        pages[1].SetActive(false);
        // Level i + 1 goes on page i / 4 with its number as the label, so levels 1 to 4 land on
        // the first page and 5 to 8 on the second.
        return picker.Set("scenesAvailableButtons", Enumerable.Range(0, 8).Select(i => UiPrefab.Button(pages[i / 4].transform, "Level " + (i + 1), (i + 1).ToString())).ToArray())
            .Set("loadSceneButton", Button(picker, "Play", "Misc/play")).Set("stagesList", pages)
            .Set("nextStageListButton", UiPrefab.Button(picker, "Next", ">"))
            .Set("backgrounds", new[] { Mark(picker, "Background 1"), Mark(picker, "Background 2") }).gameObject;
    }

    [ResourceAsset("Menus/StagesMenu")]
    static Object StagesMenuPrefab()
    {
        var menu = UiPrefab.Canvas<StagesMenu>("StagesMenu");
        // The chapter display comes from Resources, where ChapterDisplayPrefab below builds it.
        return menu.Set("chapterDisplayPrefab", Resources.Load<ChapterDisplay>("Prefabs/ChapterDisplay"))
            .Set("chapterDisplaysContainer", UiPrefab.Child(menu, "Chapters").transform)
            .Set("nextChapterButton", UiPrefab.Button(menu, "Next", ">"))
            .Set("previousChapterButton", UiPrefab.Button(menu, "Previous", "<"))
            .Set("closeButton", Button(menu, "Close", "Misc/close")).gameObject;
    }

    [ResourceAsset("Prefabs/ChapterDisplay")]
    static Object ChapterDisplayPrefab()
    {
        var card = UiPrefab.Add<ChapterDisplay>(null, "ChapterDisplay");
        // The controller has the bools hasClue and isOnHardcoreMode, and the triggers onEnter and
        // onExit, which move from any state to Shown and to Hidden.
        card.gameObject.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController("Chapter display")
            .Bool("hasClue").Bool("isOnHardcoreMode").Trigger("onEnter").Trigger("onExit").State("Hidden").State("Shown")
            .AnyTransition("Shown", "onEnter").AnyTransition("Hidden", "onExit");
        // The toggle gets a child knob image; the card is given separate knob sprites for hardcore
        // on and off.
        var toggle = Button(card, "Hardcore", "Stages/hardcore");
        card.purchaseChapterGameObject = UiPrefab.Image(card, "Purchase").gameObject;
        // The buy button is a child of the purchase image, not of the card.
        card.buyChapterButton = Button(card.purchaseChapterGameObject.transform, "Buy", "Stages/unlock");
        // Both entry prefabs come from Resources, built by StageDisplayPrefab and
        // HardcoreStageDisplayPrefab.
        return card.Set("titleText", UiPrefab.Tmp(card, "Title")).Set("preTitleText", UiPrefab.Tmp(card, "Pre-title"))
            .Set("stageDisplaysContainer", UiPrefab.Child(card, "Stages").transform)
            .Set("stageDisplayPrefab", Resources.Load<StageDisplay>("Prefabs/StageDisplay"))
            .Set("cluesFoundText", UiPrefab.Tmp(card, "Clues found")).Set("totalCluesText", UiPrefab.Tmp(card, "Total clues"))
            .Set("showCluesButton", Button(card, "Clues", "Stages/clues"))
            .Set("toggleHardcoreModeButton", toggle).Set("toggleHardcoreKnobImage", UiPrefab.Image(toggle, "Knob"))
            .Set("hardcoreModeEnabledKnobSprite", Blank("knob on")).Set("hardcoreModeDisabledKnobSprite", Blank("knob off"))
            .Set("audioSource", card.gameObject.AddComponent<AudioSource>())
            .Set("hardcoreModeOnClip", new Audio { name = "hardcore on", clip = AudioClip.Create("hardcore on", 1.5f) })
            .Set("hardcoreModeOffClip", new Audio { name = "hardcore off", clip = AudioClip.Create("hardcore off", 1f) })
            .Set("hardcoreStageDisplayContainer", UiPrefab.Child(card, "Hardcore stages").transform)
            .Set("hardcoreStageDisplayPrefab", Resources.Load<HardcoreStageDisplay>("Prefabs/HardcoreStageDisplay")).gameObject;
    }

    [ResourceAsset("Prefabs/StageDisplay")]
    static Object StageDisplayPrefab()
    {
        // The whole entry is one button with no parent, and its markers are children of that
        // button.
        var button = UiPrefab.Button(null, "StageDisplay");
        var stage = button.gameObject.AddComponent<StageDisplay>();
        return stage.Set("playButton", button).Set("stageNumberText", UiPrefab.Tmp(button, "Number"))
            .Set("lockedGO", Mark(button, "Locked")).Set("completedGO", Mark(button, "Completed"))
            .Set("clueFoundGO", Mark(button, "Clue found")).Set("currentStageGO", Mark(button, "Current")).gameObject;
    }

    [ResourceAsset("Prefabs/HardcoreStageDisplay")]
    static Object HardcoreStageDisplayPrefab()
    {
        // The hardcore entry follows the same pattern, with a thumbnail and the two bonus markers.
        var button = UiPrefab.Button(null, "HardcoreStageDisplay");
        var stage = button.gameObject.AddComponent<HardcoreStageDisplay>();
        return stage.Set("openButton", button).Set("levelNumberText", UiPrefab.Tmp(button, "Number"))
            .Set("thumbnailImage", UiPrefab.Image(button, "Thumbnail")).Set("lockedGO", Mark(button, "Locked"))
            .Set("timeBonusGO", Mark(button, "Time bonus")).Set("turnsBonusGO", Mark(button, "Turns bonus")).gameObject;
    }

    // The store and the out-of-lives screen share their layout.
    static T Store<T>(string titleKey) where T : StoreMenuBase<T>
    {
        // The canvas is named after the type, for example StoreMenu.
        var menu = UiPrefab.Canvas<T>(typeof(T).Name);
        Label(menu, "Title", titleKey);
        foreach (var coins in new[] { "coins1000", "coins3000", "coins5000" })
        {
            // The label is the part after "coins": "coins1000".Substring(5) is "1000".
            var button = UiPrefab.TmpButton(menu, coins, coins.Substring(5));
            // The field names follow the pattern coins1000Button and coins1000PriceText.
            menu.Set(coins + "Button", button).Set(coins + "PriceText", UiPrefab.Tmp(button, "Price"));
        }
        var unlimited = Button(menu, "Unlimited lives", "Store/unlimited lives");
        return menu.Set("unlimitedLivesButton", unlimited).Set("unlimitedLivesPriceText", UiPrefab.Tmp(unlimited, "Price"))
            .Set("life1Button", Button(menu, "1 life", "Store/1 life"))
            .Set("life3Button", Button(menu, "3 lives", "Store/3 lives"))
            .Set("closeButton", Button(menu, "Close", "Misc/close"));
    }

    [ResourceAsset("Menus/StoreMenu")]
    static Object StoreMenuPrefab()
    {
        // Only the store adds a restore button; the out-of-lives screen is the shared layout on
        // its own.
        var menu = Store<StoreMenu>("Store/title");
        return menu.Set("restorePurchasesButton", Button(menu, "Restore", "Store/restore")).gameObject;
    }

    [ResourceAsset("Menus/YourLifeIsOverMainMenu")]
    static Object YourLifeIsOverMainMenuPrefab() { return Store<YourLifeIsOverMainMenu>("Store/no lives").gameObject; }

    [ResourceAsset("Menus/PremiumPackBannerMenu")]
    static Object PremiumPackBannerMenuPrefab()
    {
        var menu = UiPrefab.Canvas<PremiumPackBannerMenu>("PremiumPackBannerMenu");
        menu.button = Button(menu, "Banner", "Store/premium pack");
        return menu.gameObject;
    }

    [ResourceAsset("Menus/SettingsMenu")]
    static Object SettingsMenuPrefab()
    {
        var menu = UiPrefab.Canvas<SettingsMenu>("SettingsMenu");
        Label(menu, "Title", "Settings/title");
        var sound = Button(menu, "Sound", "Settings/sound");
        // The On and Off markers are children of the sound button.
        return menu.Set("soundButton", sound).Set("soundOnGO", Mark(sound, "On")).Set("soundOffGO", Mark(sound, "Off"))
            .Set("languagesButton", Button(menu, "Languages", "Settings/languages"))
            .Set("closeButton", Button(menu, "Close", "Misc/close")).gameObject;
    }

    [ResourceAsset("Menus/LanguagesMenu")]
    static Object LanguagesMenuPrefab()
    {
        var menu = UiPrefab.Canvas<LanguagesMenu>("LanguagesMenu");
        // The current language is tinted (1, 0.8, 0) and the others are white.
        menu.currentLanguageColor = new Color(1f, 0.8f, 0f);
        menu.defaultColor = Color.white;
        menu.languagesContainer = UiPrefab.Child(menu, "Languages").transform;
        // The language button is a separate object with no parent, kept in the prefab field.
        menu.languageButtonPrefab = UiPrefab.TmpButton(null, "Language button");
        menu.okButton = Button(menu, "Ok", "Misc/ok");
        Label(menu, "Title", "Settings/languages");
        return menu.gameObject;
    }

    [ResourceAsset("Menus/ShowImageMenu")]
    static Object ShowImageMenuPrefab()
    {
        var menu = UiPrefab.Canvas<ShowImageMenu>("ShowImageMenu");
        return menu.Set("image", UiPrefab.Image(menu, "Image")).Set("closeButton", Button(menu, "Close", "Misc/close")).gameObject;
    }

    // The what's-new pictures ShowContentAtStartup shows, one per language.
    [ResourceAsset("doublecoins/EN")] static Object DoubleCoinsEN() { return Blank("doublecoins EN"); }
    /// <summary>
    /// There is one picture per language code, each a new 256×256 sprite named after it.
    /// </summary>
    [ResourceAsset("doublecoins/ES")] static Object DoubleCoinsES() { return Blank("doublecoins ES"); }
    [ResourceAsset("doublecoins/PT")] static Object DoubleCoinsPT() { return Blank("doublecoins PT"); }
    [ResourceAsset("doublecoins/GER")] static Object DoubleCoinsGER() { return Blank("doublecoins GER"); }
    [ResourceAsset("doublecoins/FR")] static Object DoubleCoinsFR() { return Blank("doublecoins FR"); }
    [ResourceAsset("doublecoins/IT")] static Object DoubleCoinsIT() { return Blank("doublecoins IT"); }
    [ResourceAsset("doublecoins/RU")] static Object DoubleCoinsRU() { return Blank("doublecoins RU"); }

    [ResourceAsset("Menus/AvailableCluesMenu")]
    static Object AvailableCluesMenuPrefab()
    {
        var menu = UiPrefab.Canvas<AvailableCluesMenu>("AvailableCluesMenu");
        Label(menu, "Title", "Clues/title");
        // Pages move with a 0.3 s transition using DOTween's linear ease.
        return menu.Set("nextButton", UiPrefab.Button(menu, "Next", ">")).Set("previousButton", UiPrefab.Button(menu, "Previous", "<"))
            .Set("closeButton", Button(menu, "Close", "Misc/close"))
            .Set("transitionTime", 0.3f).Set("transitionEase", Ease.Linear)
            .Set("containerTransform", UiPrefab.Child(menu, "Pages").transform).gameObject;
    }

    [ResourceAsset("Menus/ChapterCluesFoundMenu")]
    static Object ChapterCluesFoundMenuPrefab()
    {
        var menu = UiPrefab.Canvas<ChapterCluesFoundMenu>("ChapterCluesFoundMenu");
        var scroll = UiPrefab.Add<ScrollRect>(menu, "Clues");
        // Clue entries go into the scroll content, and the HorizontalScrollSnap sits on the scroll
        // rect's object.
        scroll.content = (RectTransform)UiPrefab.Child(scroll, "Content").transform;
        return menu.Set("chapterClueDisplayPrefab", Resources.Load<ChapterClueDisplay>("Prefabs/ChapterClueDisplay"))
            .Set("cluesContainer", scroll.content)
            .Set("chapterIndexText", UiPrefab.Tmp(menu, "Chapter and level"))
            .Set("scrollController", scroll.gameObject.AddComponent<HorizontalScrollSnap>()).gameObject;
    }

    [ResourceAsset("Prefabs/ChapterClueDisplay")]
    static Object ChapterClueDisplayPrefab()
    {
        var clue = UiPrefab.Add<ChapterClueDisplay>(null, "ChapterClueDisplay");
        return clue.Set("image", UiPrefab.Image(clue, "Image")).Set("titleText", UiPrefab.Tmp(clue, "Title"))
            .Set("bodyText", UiPrefab.Tmp(clue, "Body")).gameObject;
    }

    [ResourceAsset("Menus/DailyRewardMenu")]
    static Object DailyRewardMenuPrefab()
    {
        var menu = UiPrefab.Canvas<DailyRewardMenu>("DailyRewardMenu");
        // The multiplier text is a child of its marker image.
        menu.rewardMultiplierGO = Mark(menu, "Multiplier");
        menu.rewardMultiplierText = UiPrefab.Tmp(menu.rewardMultiplierGO.transform, "Text");
        return menu.Set("getRewardButton", Button(menu, "Collect", "Daily reward/collect"))
            .Set("giveRewardSound", Sound("daily reward", 1.5f)).gameObject;
    }

    [ResourceAsset("Menus/LifeProductionMenu")]
    static Object LifeProductionMenuPrefab()
    {
        var menu = UiPrefab.Canvas<LifeProductionMenu>("LifeProductionMenu");
        // The timer text is not localized; the three buttons are.
        return menu.Set("timerText", UiPrefab.Tmp(menu, "Time left"))
            .Set("showAdButton", Button(menu, "Watch ad", "Life production/advance"))
            .Set("buyLifeButton", Button(menu, "Buy", "Life production/buy"))
            .Set("closeButton", Button(menu, "Close", "Misc/close")).gameObject;
    }

    [ResourceAsset("Menus/DynamicPromotionMenu")]
    static Object DynamicPromotionMenuPrefab()
    {
        var menu = UiPrefab.Canvas<DynamicPromotionMenu>("DynamicPromotionMenu");
        // backgroundImage is the banner image, and the price text is a child of the buy button.
        menu.backgroundImage = UiPrefab.Image(menu, "Banner");
        menu.titleText = UiPrefab.Tmp(menu, "Title");
        menu.bodyText = UiPrefab.Tmp(menu, "Body");
        menu.bodySubText = UiPrefab.Tmp(menu, "Sub");
        menu.buyButton = Button(menu, "Buy", "Promotion/buy");
        menu.priceText = UiPrefab.Tmp(menu.buyButton, "Price");
        return menu.gameObject;
    }

    [ResourceAsset("Menus/FacebookConnectMenu")]
    static Object FacebookConnectMenuPrefab()
    {
        var menu = UiPrefab.Canvas<FacebookConnectMenu>("FacebookConnectMenu");
        // The screen has only a localized connect button.
        return menu.Set("connectButton", Button(menu, "Connect", "Facebook/connect")).gameObject;
    }

    [ResourceAsset("Menus/HardcoreScoreReportMenu")]
    static Object HardcoreScoreReportMenuPrefab()
    {
        var menu = UiPrefab.Canvas<HardcoreScoreReportMenu>("HardcoreScoreReportMenu");
        menu.levelIndexText = UiPrefab.Tmp(menu, "Level");
        menu.turnsText = UiPrefab.Tmp(menu, "Turns");
        menu.timerText = UiPrefab.Tmp(menu, "Time");
        menu.turnsLineGO = Mark(menu, "Turns bonus");
        menu.timerLineGO = Mark(menu, "Time bonus");
        menu.playButton = Button(menu, "Play", "Misc/play");
        // The play sound has its own child object with a 2 s clip.
        menu.playSound = UiPrefab.Add<AudioSource>(menu, "Play sound");
        menu.playSound.clip = AudioClip.Create("hardcore play", 2f);
        return menu.gameObject;
    }
}
