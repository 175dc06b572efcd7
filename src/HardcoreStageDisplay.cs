using ApplicationSetup.Stages;
using HardcoreMode;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A hardcore level tile of a chapter card: number, chapter picture, lock and the bonuses earned.
/// Pressing it opens the level's score report, from where it is played.
/// </summary>
public class HardcoreStageDisplay : MonoBehaviour
{
    [SerializeField] Button openButton;
    [SerializeField] TextMeshProUGUI levelNumberText;
    [SerializeField] Image thumbnailImage;

    [Space]
    [SerializeField] GameObject lockedGO;
    [SerializeField] GameObject timeBonusGO;
    [SerializeField] GameObject turnsBonusGO;

    public HardcoreStage hardcoreStage { get; private set; }
    public HardcoreScoreData scoreData { get; private set; }
    public int levelNumber { get; private set; }
    public bool canBePlayed { get; private set; }

    /// <summary>
    /// Call after injection. A null stage is a slot with no level yet, and never playable.
    /// </summary>
    public void Constructor(HardcoreStage hardcoreStage, HardcoreScoreData scoreData, int levelNumber, Sprite chapterThumbnail, bool canBePlayed)
    {
        this.hardcoreStage = hardcoreStage;
        this.scoreData = scoreData;
        this.levelNumber = levelNumber;
        this.canBePlayed = canBePlayed = canBePlayed && hardcoreStage != null;

        levelNumberText.text = levelNumber.ToString();
        thumbnailImage.sprite = chapterThumbnail;
        openButton.interactable = canBePlayed;
        lockedGO.SetActive(!canBePlayed);
        timeBonusGO.SetActive(scoreData.gotTimeBonus);
        turnsBonusGO.SetActive(scoreData.gotMoveCounterBonus);

        openButton.onClick.AddListener(() => HardcoreScoreReportMenu.Show(this.hardcoreStage, this.scoreData, this.levelNumber));
    }
}
