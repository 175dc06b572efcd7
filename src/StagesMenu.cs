using System.Linq;
using ApplicationSetup.Stages;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// One ChapterDisplay card per chapter, a single one shown at a time; the cards hold the story and
/// hardcore stages.
/// </summary>
public class StagesMenu : Menu<StagesMenu>
{
    [SerializeField] ChapterDisplay chapterDisplayPrefab;
    [SerializeField] Transform chapterDisplaysContainer;

    [Space]
    [SerializeField] Button nextChapterButton;
    [SerializeField] Button previousChapterButton;
    [SerializeField] Button closeButton;

    [Inject] AllStages allStages;
    [Inject] Inventory inventory;
    [Inject] DiContainer container;

    public ChapterDisplay[] chapterDisplays { get; private set; }
    public int currentChapterIndex { get; private set; }
    public ChapterDisplay currentChapterDisplay => chapterDisplays[currentChapterIndex];

    void Start()
    {
        nextChapterButton.onClick.AddListener(() => ShowChapter(currentChapterIndex + 1));
        previousChapterButton.onClick.AddListener(() => ShowChapter(currentChapterIndex - 1));
        closeButton.onClick.AddListener(Close);
    }

    /// <summary>
    /// An index out of range, such as -1 after the last stage, shows the nearest chapter.
    /// </summary>
    public static void Show(int chapterIndex, GameMode mode)
    {
        Open();
        instance.Constructor(chapterIndex, mode);
    }

    void Constructor(int chapterIndex, GameMode mode)
    {
        if (chapterDisplays == null)
            CreateChapterDisplays();

        // Each card sets its own look; all of them share the static mode.
        foreach (var chapterDisplay in chapterDisplays)
        {
            if (mode == GameMode.Hardcore)
                chapterDisplay.SetHardcoreMode();
            else
                chapterDisplay.SetHistoryMode();
        }

        ShowChapter(chapterIndex);
    }

    void CreateChapterDisplays()
    {
        // The first stage not completed, in chapter order, is the furthest one open; every stage
        // up to its build index can be played. With all completed it is null and all are open.
        Stage currentStage = allStages.chapters
            .SelectMany(chapter => chapter.stages)
            .FirstOrDefault(stage => stage != null && !stage.IsCompleted(inventory));

        chapterDisplays = new ChapterDisplay[allStages.chapters.Length];
        for (int i = 0; i < chapterDisplays.Length; i++)
        {
            var chapterDisplay = chapterDisplays[i] = container.InstantiatePrefab(chapterDisplayPrefab,
                chapterDisplaysContainer.position, chapterDisplaysContainer.rotation, chapterDisplaysContainer).GetComponent<ChapterDisplay>();
            chapterDisplay.Constructor(allStages.chapters[i], inventory, i, currentStage);
        }
    }

    public void ShowChapter(int chapterIndex)
    {
        chapterIndex = Mathf.Clamp(chapterIndex, 0, chapterDisplays.Length - 1);

        currentChapterDisplay.RunExitAnimation();
        currentChapterIndex = chapterIndex;
        currentChapterDisplay.RunEnterAnimation();

        previousChapterButton.interactable = chapterIndex > 0;
        nextChapterButton.interactable = chapterIndex < chapterDisplays.Length - 1;
    }
}
