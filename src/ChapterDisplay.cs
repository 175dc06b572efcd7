/*
 * Builds and drives one chapter card in a chapter menu, with a story-mode row and a hardcore-mode
 * row of stage tiles, a clue counter, a purchase overlay and a mode toggle. The caller must call
 * Constructor before Start runs, because Start and the language handler read the chapter it
 * stores. Constructor rebuilds the tiles and unlock states from the inventory and the last
 * finalized stage. Toggling the mode fires a shared signal and applies the mode locally. The mode
 * lives in one static flag that every ChapterDisplay reads and writes, so the last change wins for
 * all cards.
 */
using System;
using System.Linq;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using TMPro;

using Sirenix.OdinInspector;
using ApplicationSetup.Stages;
using Zenject;
using AudioSystem;
using Renbevan.LocalizationTool;
using UniRx;

public class ChapterDisplay : MonoBehaviour
{
    [Header("Title")]
    [SerializeField]
    private TextMeshProUGUI titleText;
    [SerializeField]
    private TextMeshProUGUI preTitleText;
    [Title("HistoryMode")]
    [SerializeField]
    private Transform stageDisplaysContainer;
    [SerializeField]
    private StageDisplay stageDisplayPrefab;
    [Header("Clues")]
    [SerializeField]
    private TextMeshProUGUI cluesFoundText;
    [SerializeField]
    private TextMeshProUGUI totalCluesText;
    [Header("Others")]
    [SerializeField]
    private Button showCluesButton;
    [Title("HardcoreMode")]
    [Space]
    [SerializeField]
    private Button toggleHardcoreModeButton;
    [SerializeField]
    private Image toggleHardcoreKnobImage;
    [SerializeField]
    private Sprite hardcoreModeEnabledKnobSprite;
    [SerializeField]
    private Sprite hardcoreModeDisabledKnobSprite;
    [Header("Sounds")]
    [SerializeField]
    private AudioSource audioSource;
    [SerializeField]
    private Audio hardcoreModeOnClip;
    [SerializeField]
    private Audio hardcoreModeOffClip;
    [Header("Stage Display")]
    [SerializeField]
    private Transform hardcoreStageDisplayContainer;
    [SerializeField]
    private HardcoreStageDisplay hardcoreStageDisplayPrefab;
    [Title("Availability")]
    public GameObject purchaseChapterGameObject;
    public Button buyChapterButton;
    [Inject]
    private HardcoreModeChangedSignal hardcoreModeChanged;
    [Inject]
    private ClueNotification clueNotification;
    [Inject]
    private DiContainer container;
    [Inject]
    ISaveData saveData;

    Animator anim;
    private Inventory inventory;

    public StageDisplay[] stageDisplays { get; private set; }
    public HardcoreStageDisplay[] hardcoreStageDisplays { get; private set; }

    public Chapter chapter { get; private set; }

    private int chapterIndex;
    private Stage lastFinalizedStage;

    /// <summary>
    /// Static, so it is shared by every chapter card rather than stored per card.
    /// </summary>
    public static bool isHardcoreModeEnabled { get; private set; }

    void Awake()
    {
        // Cached here because Start, the mode toggle and the enter/exit animations all use it.
        anim = GetComponent<Animator>();
    }
    public void Constructor(Chapter chapter, Inventory inventory, int chapterIndex, Stage lastFinalizedStage)
    {
        this.chapter = chapter;

        name = chapter.name;

        this.inventory = inventory;
        this.chapterIndex = chapterIndex;
        this.lastFinalizedStage = lastFinalizedStage;

        CreateDisplays();

        // The format "00" pads to two digits, so eight stages show as "/08" and three found clues
        // as "03".
        totalCluesText.text = $"/{chapter.stages.Length.ToString("00")}";
        cluesFoundText.text = chapter.stages.Count(stage => stage != null && stage.GetScoreData(inventory).clueFound).ToString("00");
        // The purchase overlay shows only for a paid chapter whose uniqueID is not yet in the
        // saved purchase list.
        purchaseChapterGameObject.SetActive(chapter.isPaidChapter && !saveData.purchacedChapter.Contains(chapter.uniqueID));
    }
    void Start()
    {
        showCluesButton.onClick.AddListener(ShowClues);
        buyChapterButton.onClick.AddListener(TryPurchaseChapter);
        toggleHardcoreModeButton.onClick.AddListener(ToggleHarcoreModePressed);
        anim.SetBool("hasClue", clueNotification.HasNotificationFor(chapter.index));

        // AddTo ties both subscriptions to this object's lifetime, so they end when the card is
        // destroyed.
        hardcoreModeChanged.AsObservable
            .Subscribe(_SetGameMode)
            .AddTo(this);

        clueNotification.OnNotificationDismissObservable
            .Subscribe(ClueNotification_OnNotificationDismiss)
            .AddTo(this);
    }

    public void TryPurchaseChapter()
    {
        // The callback receives whether the player confirmed. Money is spent only on a yes with
        // enough money; otherwise nothing changes and the overlay stays.
        YesNoDialogMenu.Show("Comprar esse capitulo?", (sucess) => {
            
            if (sucess && inventory.money >= chapter.price)
            {
                inventory.SpendMoney(chapter.price); //Remove dinheiro
                saveData.AddNewPurchacedChapter(chapter.uniqueID); //Salva esse chapter comprado
                purchaseChapterGameObject.SetActive(!saveData.purchacedChapter.Contains(chapter.uniqueID));
            }
        });
    }

    private void CreateDisplays()
    {
        // Old tiles are removed first, so calling Constructor again does not stack a second set of
        // tiles.
        ClearChilds();

        titleText.text = chapter.title;
        preTitleText.text = chapter.indexName;

        // True when every non-empty story stage has its clue. An empty slot counts as satisfied.
        bool showAllHardcoreStages = chapter.stages.All(stage => stage == null || stage.GetScoreData(inventory).clueFound);
        // LastOrDefault goes by array order, not by buildIndex. It is null when no hardcore stage
        // is completed.
        HardcoreStage lastCompletedHardcoreStage = chapter.hardcoreStages.LastOrDefault(stage => stage.IsCompleted(inventory));

        // The tile count is fixed at eight, so chapter.stages must have at least eight entries.
        // Missing hardcore stages are filled with null in the loop below.
        stageDisplays = new StageDisplay[8];
        hardcoreStageDisplays = new HardcoreStageDisplay[8];
        for (int i = 0; i < 8; i++)
        {
            StageDisplay stageDisplay = stageDisplays[i] = Instantiate(
                original: stageDisplayPrefab,
                parent: stageDisplaysContainer,
                instantiateInWorldSpace: false
            );

            HardcoreStageDisplay hardcoreStageDisplay = hardcoreStageDisplays[i] = Instantiate(
                original: hardcoreStageDisplayPrefab,
                parent: hardcoreStageDisplayContainer,
                instantiateInWorldSpace: false
            );

            // Instantiate bypasses the Zenject container, so each tile is injected by hand before
            // its Constructor is called.
            container.Inject(stageDisplay);
            container.Inject(hardcoreStageDisplay);

            Stage stage = chapter.stages[i];
            HardcoreStage hardcoreStage = null;
            if (i < chapter.hardcoreStages.Length) hardcoreStage = chapter.hardcoreStages[i];

            // A story tile is playable if its stage exists and either nothing is finalized yet or
            // its buildIndex does not exceed the last finalized one. For example, if the last
            // finalized buildIndex is 4, stages up to buildIndex 4 open.
            bool canBePlayed = stage != null && (lastFinalizedStage == null || stage.buildIndex <= lastFinalizedStage.buildIndex);
            // Hardcore tiles unlock only once every story stage (an empty slot aside) has its clue.
            // The first tile is always open. Later tiles open up to one past the last completed
            // hardcore stage: last completed buildIndex 5 opens tiles with buildIndex up to 6.
            bool canBePlayedHardcore = showAllHardcoreStages && (i == 0 || (lastCompletedHardcoreStage != null && hardcoreStage != null && hardcoreStage.buildIndex <= lastCompletedHardcoreStage.buildIndex + 1));

            // A hardcore stage with no saved score gets a fresh record: its buildIndex, 0 and its
            // challenge time limit. An empty hardcore slot gets placeholder data with fixed values
            // instead.
            var hardcoreScoreData = hardcoreStage != null ?
                hardcoreStage.GetScoreData(inventory) ?? new HardcoreMode.HardcoreScoreData(hardcoreStage.buildIndex, 0, System.TimeSpan.FromSeconds(hardcoreStage.challengeData.maxTimeInSeconds)) :
                new HardcoreMode.HardcoreScoreData(-1, 99, new System.TimeSpan(23, 59, 59))
            ;

            stageDisplay.Constructor(stage, chapter, lastFinalizedStage, chapterIndex, i, canBePlayed);
            // The tile number is 1-based, so slot 0 is shown as tile 1.
            hardcoreStageDisplay.Constructor(hardcoreStage, hardcoreScoreData, i + 1, chapter.thumbnailImage, canBePlayedHardcore);
        }
    }
    private void ClueNotification_OnNotificationDismiss(int chapterIndex)
    {
        // Re-reads the flag for this card's own chapter and ignores the argument, so any dismissal
        // refreshes this indicator.
        anim.SetBool("hasClue", clueNotification.HasNotificationFor(chapter.index));
    }
    private void ClearChilds()
    {
        // Runs backwards so that DestroyImmediate, which removes a child at once outside play
        // mode, does not shift the indices still to be visited.
        for (int i = stageDisplaysContainer.childCount - 1; i >= 0; i--)
        {
            if (Application.isPlaying) Destroy(stageDisplaysContainer.GetChild(i).gameObject);
            else DestroyImmediate(stageDisplaysContainer.GetChild(i).gameObject);
        }

        for (int i = hardcoreStageDisplayContainer.childCount - 1; i >= 0; i--)
        {
            if (Application.isPlaying) Destroy(hardcoreStageDisplayContainer.GetChild(i).gameObject);
            else DestroyImmediate(hardcoreStageDisplayContainer.GetChild(i).gameObject);
        }
    }

    private void ToggleHarcoreModePressed()
    {
        // Reads the shared static flag, so a press switches relative to the last mode set by any
        // card.
        if (isHardcoreModeEnabled)
        {
            SetHistoryMode();
            hardcoreModeOffClip.Play(audioSource);
        }
        else
        {
            SetHardcoreMode();
            hardcoreModeOnClip.Play(audioSource);
        }
    }
    public void SetHistoryMode()
    {
        // Fires the signal for other listeners, then applies the mode to this card directly.
        hardcoreModeChanged.Fire(false);
        _SetGameMode(false);
    }
    public void SetHardcoreMode()
    {
        hardcoreModeChanged.Fire(true);
        _SetGameMode(true);
    }
    private void _SetGameMode(bool isHardcore)
    {
        anim.SetBool("isOnHardcoreMode", isHardcore);

        // Overwrites the flag shared by all cards.
        isHardcoreModeEnabled = isHardcore;

        toggleHardcoreKnobImage.sprite = isHardcore ? hardcoreModeEnabledKnobSprite : hardcoreModeDisabledKnobSprite;
    }

    public void ShowClues()
    {
        // Opens the clue menu only if at least one clue is found. Otherwise the press does nothing
        // and the notification stays.
        if (chapter.stages.Any(stage => stage != null && stage.GetScoreData(inventory).clueFound))
        {
            Menus.MainMenu.Clues.ChapterCluesFoundMenu.Show(chapter, inventory);

            clueNotification.DismissNotificationFor(chapter.index);
        }
    }
    public void RunEnterAnimation()
    {
        ResetAnimTriggers();

        anim.SetTrigger("onEnter");
    }
    public void RunExitAnimation()
    {
        ResetAnimTriggers();

        anim.SetTrigger("onExit");
    }

    /// <summary>
    /// Clears any trigger not yet consumed, so a queued opposite animation cannot play after the
    /// requested one.
    /// </summary>
    void ResetAnimTriggers()
    {
        anim.ResetTrigger("onEnter");
        anim.ResetTrigger("onExit");
    }

    private void OnGameLanguageChange(Renbevan.LocalizationTool.Language language)
    {
        // Re-reads both texts from the chapter so they follow the newly selected language.
        preTitleText.text = chapter.indexName;
        titleText.text = chapter.title;
    }

    private void OnEnable()
    {
        // The handler is added on enable and removed on disable, so only active cards refresh on a
        // language change.
        LocalizationService.instance.OnCurrentLanguageChange += OnGameLanguageChange;
    }
    private void OnDisable()
    {
        LocalizationService.instance.OnCurrentLanguageChange -= OnGameLanguageChange;
    }
}
