/*
 * Runs the main menu: at injection it finds the first uncompleted stage and shows its chapter and
 * level label with the chapter's thumbnail. Start wires the hardcore-mode blood overlay, the
 * review prompt, saved volume, the return flow chosen by how the player last left a level, the
 * daily reward chest state, every button and analytics user properties. The chapter and stage
 * numbers are kept so the label can be rebuilt in the new language when the language changes.
 * Event and signal subscriptions are tied to the object's lifetime through AddTo, OnDisable and
 * OnDestroy.
 */
using System;
using System.Linq;
using AudioSystem;
using ApplicationSetup.Stages;
using DG.Tweening;
using Facebook.Unity;
using Renbevan.LocalizationTool;
using Services;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;
using TMPro;
using Sirenix.OdinInspector;
using SdkIntegration.Analytics;

public class MainMenu : Menu<MainMenu>
{
    [System.Serializable]
    public class NavigationButtonList : global::NavigationButtonList<MainMenu>
    {
        public NavigationButtonEntry storyMode;
        public NavigationButtonEntry creationMode;
        public NavigationButtonEntry openStore;
        public NavigationButtonEntry lifeProduction;
        public NavigationButtonEntry dailyReward;
        public NavigationButtonEntry settings;
        public NavigationButtonEntry profile;

        /// <summary>
        /// Builds a new array on each access, in this fixed order.
        /// </summary>
        public override NavigationButtonEntry[] entries => new[]
        {
            storyMode,
            creationMode,
            openStore,
            lifeProduction,
            dailyReward,
            settings,
            profile
        };
    }

    [Title("Navigation")] [SerializeField] Button storyModeButton;
    [SerializeField] Button openAccountButton;
    public NavigationButtonList navigationButtons;

    [Title("Actions"), SerializeField] Button openDailyRewardButton;
    [SerializeField] Button openStoreButton;
    [SerializeField] Button openLifeProductionButton;

    [Title("Coming Soon"), SerializeField]
    Button creationModeButton;

    [SerializeField] CanvasGroup creationModeSomingSoonImageCanvasGroup;

    [Title("NavBar Actions"), SerializeField]
    Button facebookLoginButton;

    [SerializeField] Button settingsButton;

    [Title("Audios"), SerializeField] AudioGroup rewardNotAvailableSound;

    [Title("Localization"), SerializeField]
    LocalizedString chaptString;

    [SerializeField] LocalizedString levelString;

    [Space]
    [SerializeField] ParticleSystem coinParticleSystem;
    [SerializeField] GameObject bloodCanvasGameObject;

    public TextMeshProUGUI currentStageText;
    [SerializeField] UnityEngine.UI.Image currentStageImage;

    public enum CurrentMenu
    {
        NewsAndGameModes,
        StageList,
    }

    public CurrentMenu currentMenu;
    public static CurrentMenu initialMenu;

    [Inject] LifeProductionSystem lifeProductionSystem;
    [Inject] LifeProduction lifeProduction;
    [Inject] DailyRewardSystem dailyRewardSystem;

    TutorialMainMenu tutorialMainMenu;
    [Inject] AllStages allStages;
    [Inject] Inventory inventory;
    [Inject] HardcoreModeChangedSignal hardcoreModeChanged;
    [Inject] MenuStateChangedSignal menuStateChanged;
    [Inject] IAnalytics analytics;
    [Inject] QuitToMainMenuService quitToMainMenuService;
    [Inject] SceneBuildIndexUtilService sceneBuildIndexUtilService;

    int currentStage;
    int currentChapter;

    /// <summary>
    /// Reads the injected inventory field, which Zenject sets before calling inject methods.
    /// </summary>
    [Inject]
    public void Constructor(AllStages allStages)
    {
        for (int chapterIndex = 0; chapterIndex < allStages.chapters.Length; chapterIndex++)
        {
            for (int stageIndex = 0; stageIndex < allStages.chapters[chapterIndex].stages.Length; stageIndex++)
            {
                // An empty stage slot is passed over.
                var stage = allStages.chapters[chapterIndex].stages[stageIndex];
                if (stage != null && !stage.IsCompleted(inventory))
                {
                    // Stored as 1-based numbers: chapter index 0 and stage index 2 give "chapter 1
                    // / level 3".
                    currentStage = stageIndex + 1;
                    currentChapter = chapterIndex + 1;
                    
                    currentStageText.text =
                        $"{chaptString} {chapterIndex + 1} / {levelString} {stageIndex + 1}";
                    currentStageImage.sprite = allStages.chapters[chapterIndex].thumbnailImage;
                    
                    return;
                }
            }
        }

        // Reached only when every non-null stage is completed. The last chapter is shown at a
        // fixed level 8, and Last throws if there are no chapters.
        var lastChapter = allStages.chapters.Last();
        currentStage = 8;
        currentChapter = lastChapter.index + 1;
        currentStageText.text = $"{chaptString} {lastChapter.index + 1} / {levelString} 8";
        currentStageImage.sprite = lastChapter.thumbnailImage;
    }


    void Start()
    {
        CanvasGroup bloodCanvas = bloodCanvasGameObject.GetComponent<CanvasGroup>();
        // The overlay starts invisible and is faded only through the hardcore signal below.
        bloodCanvas.alpha = 0;

        // When the signal reports a StagesMenu with a false second value, hardcore mode is
        // switched off, which fades the overlay out through the next subscription.
        menuStateChanged.AsObservable
            .Where(tuple => !tuple.Item2 && tuple.Item1 is StagesMenu)
            .Subscribe(_ => hardcoreModeChanged.Fire(false))
            .AddTo(this);

        // Fades fully in or out over 3 seconds.
        hardcoreModeChanged.AsObservable.Subscribe(isHardcoreMode => bloodCanvas.DOFade(isHardcoreMode ? 1 : 0, 3f))
            .AddTo(this);

        NPBinding.Utility.RateMyApp.AskForReview();

        // Saved as an int with default 1, so the default volume is full.
        AudioListener.volume = PlayerPrefs.GetInt("game volume", 1);

        Open(false);
        
        
        tutorialMainMenu = FindObjectOfType<TutorialMainMenu>();

        if (quitToMainMenuService.lastQuitReason == QuitReason.Continue)
        {
            // The chapter comes from the build index after the one last left, and the stage list
            // reopens in the same game mode.
            int chapterIndex =
                sceneBuildIndexUtilService.GetChapterIndex(quitToMainMenuService.lastBuildIndex + 1);

            StagesMenu.Show(chapterIndex, quitToMainMenuService.lastGameMode);
        }
        else if (quitToMainMenuService.lastQuitReason == QuitReason.Quit && !inventory.hasInfiniteLives &&
                 inventory.life <= 2)
        {
            PremiumPackBannerMenu.Show();
        }

        creationModeSomingSoonImageCanvasGroup.alpha = 0;

        // Set once now, then again every time a reward is given; the handler is removed in
        // OnDestroy.
        CheckDailyRewardChestAnimation();
        dailyRewardSystem.OnGiveReward += CheckDailyRewardChestAnimation;

        openStoreButton.onClick.AddListener(StoreMenu.Show);
        storyModeButton.onClick.AddListener(OpenStoryMode);
        facebookLoginButton.onClick.AddListener(Menus.MainMenu.FacebookConnectMenu.Show);
        settingsButton.onClick.AddListener(Menus.MainMenu.SettingsMenu.Show);
        creationModeButton.onClick.AddListener(OpenCreationMode);
        openLifeProductionButton.onClick.AddListener(LifeProductionButtonInteracted);
        openDailyRewardButton.onClick.AddListener(() =>
        {
            if (dailyRewardSystem.HaveReward())
            {
                DailyRewardMenu.Show();
            }
            else
            {
                // Without a reward, the button only plays a sound.
                rewardNotAvailableSound.Play();
            }
        });
        
        // Uses the same key and default as the volume setting above.
        analytics.SetUserProperty("preferences_game_volume", PlayerPrefs.GetInt("game volume", 1).ToString());
        
        analytics.SetUserProperty("inventory_coins", inventory.money.ToString());
        // Infinite lives are reported as "infinite" instead of a count.
        analytics.SetUserProperty("inventory_lifes", inventory.hasInfiniteLives ? "infinite" : inventory.life.ToString());
        analytics.SetUserProperty("inventory_bullets", inventory.bullets.ToString());
    }


    void OnEnable()
    {
        // Subscribed only while enabled, so a disabled menu ignores language changes.
        LocalizationService.instance.OnCurrentLanguageChange += OnCurrentLanguageChange;
    }

    void OnDisable()
    {
        LocalizationService.instance.OnCurrentLanguageChange -= OnCurrentLanguageChange;
    }

    void OnCurrentLanguageChange(Renbevan.LocalizationTool.Language language)
    {
        // Rebuilds the label from the stored numbers so the localized words follow the new
        // language.
        currentStageText.text = $"{chaptString} {currentChapter} / {levelString} {currentStage}";
    }

    void LoadTutorialScene()
    {
        SceneLoader.LoadScene("Tutorial");
    }

    [Button(ButtonSizes.Small)]
    void OpenCreationMode()
    {
        // Shows the coming-soon image: fade in over 0.3 s, hold for 1 s, fade out over 0.9 s, for
        // 2.2 s in all.
        DOTween.Sequence()
            .Append(creationModeSomingSoonImageCanvasGroup.DOFade(1f, 0.3f))
            .AppendInterval(1f)
            .Append(creationModeSomingSoonImageCanvasGroup.DOFade(0f, 0.9f));
    }


    void OpenStoryMode()
    {
        // The tutorial scene loads only while the mechanics tutorial is unfinished and the menu
        // tutorial is not skipped; otherwise the stage list opens at chapter 0 in History mode.
        if (!inventory.tutorialGameMechanics && !tutorialMainMenu.skipMenuTutorial)
        {
            LoadTutorialScene();
        }
        else
        {
            StagesMenu.Show(0, GameMode.History);
        }
    }


    protected override void OnDestroy()
    {
        base.OnDestroy();
        dailyRewardSystem.OnGiveReward -= CheckDailyRewardChestAnimation;
    }


    public void CheckDailyRewardChestAnimation()
    {
        // The trigger names match the button animator's Normal and Disabled states.
        openDailyRewardButton.animator.SetTrigger(dailyRewardSystem.HaveReward() ? "Normal" : "Disabled");
    }

    void LifeProductionButtonInteracted()
    {
        // Not producing starts production, finalized production is collected, and production still
        // running opens the timer menu.
        if (!lifeProduction.isProducing)
        {
            lifeProductionSystem.BeginLifeProduction();
        }
        else if (lifeProduction.isProductionFinalized)
        {
            lifeProductionSystem.FinalizeLifeProduction();
        }
        else
        {
            LifeProductionMenu.Show();
        }
    }


    public void PlayParticles()
    {
        coinParticleSystem.Play();
    }


    public override void OnBackPressed()
    {
        var msg = LocalizationService.GetString("YesNo Dialog/exit level");
        // Only a yes answer quits the application.
        YesNoDialogMenu.Show(msg, (bool b) => {if (b) Application.Quit(); });
    }
}
