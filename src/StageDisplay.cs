using ApplicationSetup.Stages;
using Menus.MainMenu;
using SdkIntegration.Analytics;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// A story stage tile of a chapter card: number, lock, completion and clue marks. Pressing it plays
/// the stage, or opens the out-of-lives menu when no life is left.
/// </summary>
public class StageDisplay : MonoBehaviour
{
    [SerializeField] Button playButton;
    [SerializeField] TextMeshProUGUI stageNumberText;

    [Space]
    [SerializeField] GameObject lockedGO;
    [SerializeField] GameObject completedGO;
    [SerializeField] GameObject clueFoundGO;
    [Tooltip("Marks the stage the player is up to")]
    [SerializeField] GameObject currentStageGO;

    [Inject] Inventory inventory;
    [Inject] IAnalytics analytics;
    [Inject] SceneBuildIndexUtilService sceneBuildIndexUtilService;

    public Stage stage { get; private set; }
    public bool canBePlayed { get; private set; }

    /// <summary>
    /// Call after injection. A null stage is a slot with no stage yet, and never playable.
    /// </summary>
    public void Constructor(Stage stage, Chapter chapter, Stage lastFinalizedStage, int chapterIndex, int stageIndexInChapter, bool canBePlayed)
    {
        this.stage = stage;
        this.canBePlayed = canBePlayed = canBePlayed && stage != null;

        stageNumberText.text = (stageIndexInChapter + 1).ToString();
        playButton.interactable = canBePlayed;
        lockedGO.SetActive(!canBePlayed);
        completedGO.SetActive(stage != null && stage.IsCompleted(inventory));
        clueFoundGO.SetActive(stage != null && stage.GetScoreData(inventory).clueFound);
        currentStageGO.SetActive(stage != null && stage == lastFinalizedStage);

        playButton.onClick.AddListener(Play);
    }

    public void Play()
    {
        if (inventory.life > 0)
        {
            SceneLoader.LoadScene(stage.buildIndex);
            analytics.LogEvent("gameplay", "begin", "History " + sceneBuildIndexUtilService.Evaluate(stage.buildIndex));
        }
        else
        {
            YourLifeIsOverMainMenu.Show();
        }
    }
}
