/*
 * Level-completed screen for hardcore mode. Show opens the menu and hands it the score and
 * challenge data. Start writes the time and turns lines, shows each bonus line only when that
 * bonus is held, and wires the buttons. Home, restart and continue call the injected game manager.
 * Share builds a native share sheet with a screenshot, and animation events play named sounds.
 */
using System;
using System.Linq;
using AudioSystem;
using Extensions;
using HardcoreMode;
using Renbevan.LocalizationTool;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Zenject;

public class HardcoreLevelCompletedMenu : Menu<HardcoreLevelCompletedMenu>
{
	[Header("Texts")]
	[FormerlySerializedAs("movesCountText")]
	public TextMeshProUGUI turnsText;
	public TextMeshProUGUI timerText;
	
	[Header("Lines")]
	[FormerlySerializedAs("moveCounterLineGo")]
	public GameObject turnsLineGO;
	[FormerlySerializedAs("timerLineGo")]
	public GameObject timerLineGO;
	
	[Header("Buttons")]
	public Button homeButton;
	public Button shareButton;
	public Button restartButton;
	public Button continueButton;
    
    [Header("Audio")]
    [SerializeField] private AudioSource source;
    [SerializeField] private Audio[] audios;
    
	[Header("Localization")]
	[SerializeField] LocalizedString turnsLocalizedString;
	[SerializeField] LocalizedString timeLocalizedString;

	[NonSerialized]
	public HardcoreScoreData scoreData;
	[NonSerialized]
	public HardcoreChallengeData challengeData;
	
	[Inject] IGameManager gameManager;
	[Inject] SceneBuildIndexUtilService sceneBuildIndexUtilService;
    
	void Start()
	{
		// Reads scoreData and challengeData, which Show assigns right after Open, so both must be
		// set before Start runs.
		timerText.text = $"• {timeLocalizedString} {HardcoreStringFormatter.TimeToString(scoreData.time)}";
		// Two-digit padding makes 7 moves of 10 read "07/10".
		turnsText.text = $"• {scoreData.movesCounter:00}/{challengeData.maxTurns:00} {turnsLocalizedString}";

		timerLineGO.SetActive(scoreData.gotTimeBonus);
		turnsLineGO.SetActive(scoreData.gotMoveCounterBonus);

		BindButtons();
	}

	public static void Show(
		HardcoreScoreData scoreData,
		HardcoreChallengeData challengeData)
	{
		Open(true);
		instance.scoreData = scoreData;
		instance.challengeData = challengeData;
	}

	void BindButtons()
	{
		homeButton.onClick.AddListener(() => gameManager.QuitToMainMenu());

		restartButton.onClick.AddListener(() => gameManager.Restart());

		continueButton.onClick.AddListener(() => gameManager.ContinueToMainMenu());

		shareButton.onClick.AddListener(ShareScore);
	}

	void ShareScore()
	{
		var shareSheet = new ShareSheet();
		var evaluation = sceneBuildIndexUtilService.EvaluateCurrentScene();
		
		var sharingMessage = LocalizationService.GetString("Share/message");
		// The +1 makes index 0 display as 1 for both the level and the chapter.
		shareSheet.Text = string.Format(sharingMessage, evaluation.levelIndex + 1, evaluation.chapterIndex + 1);
        
		shareSheet.AttachScreenShot();
		shareSheet.URL = "https://play.google.com/store/apps/details?id=com.Renbevan.UntilDead";

		NPBinding.UI.SetPopoverPointAtLastTouchPosition();
		NPBinding.Sharing.ShowView(shareSheet, result => { });
	}

    [CalledByAnimation]
    void PlaySound(string soundName)
    {
	    // The lookup ignores case, so "Click" matches an entry named "click", and the first match
	    // wins.
	    var sound = audios.FirstOrDefault(a => string.Equals(
		    a.name, soundName, StringComparison.OrdinalIgnoreCase));

	    // A missing entry, or one with no clip, is logged and skipped rather than thrown.
	    if (sound == null || sound.clip == null)
	    {
		    Debug.LogErrorFormat(this, "Audio de nome \"{0}\" não foi encontrado ou \"{0}\".clip é nulo", soundName);
		    return;	    
	    }
	    
	    source.PlayOneShot(sound.clip);
    }
}
