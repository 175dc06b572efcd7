/*
 * Result menu shown after a hardcore stage. It lists the level number, the elapsed time and the
 * turns used against the stage's maximum, and it shows a bonus line only for each bonus earned.
 * Show opens the menu and then fills the stage, score and level fields; Start reads them later, so
 * they must be set through Show. Play reloads the stage scene while lives remain and opens the
 * life-over menu otherwise.
 */
using System;
using ApplicationSetup.Stages;
using Firebase.Analytics;
using HardcoreMode;
using JetBrains.Annotations;
using Menus.MainMenu;
using Project;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Zenject;

public class HardcoreScoreReportMenu : Menu<HardcoreScoreReportMenu>
{
	public TMPro.TextMeshProUGUI levelIndexText;


	[Header("Score Atual")]
	[FormerlySerializedAs("movesCounterText")]
	public TMPro.TextMeshProUGUI turnsText;

	public TMPro.TextMeshProUGUI timerText;


	[Header("Premios")]
	public TMPro.TextMeshProUGUI movesPrizeText;
	public TMPro.TextMeshProUGUI timerPrizeText;


	[Header("Linhas")]
	[FormerlySerializedAs("moveCounterLineGo")]
	public GameObject turnsLineGO;
	[FormerlySerializedAs("timerLineGo")]
	public GameObject timerLineGO;


	[Header("Acões")]
	public Button playButton;


	[Header("Audio")]
	public AudioSource playSound;


	[NonSerialized]
	public HardcoreStage hardcoreStage;
	[NonSerialized]
	public HardcoreScoreData scoreData;
	[NonSerialized]
	public int levelNumber;

	[Inject] private Inventory inventory;
	[Inject] private SceneBuildIndexUtilService sceneBuildIndexUtilService;


	public static void Show(HardcoreStage hardcoreStage, HardcoreScoreData hardcoreScore, int levelNumber)
	{
		Open(true);

		instance.hardcoreStage = hardcoreStage;
		instance.scoreData = hardcoreScore;
		instance.levelNumber = levelNumber;
	}


	void Start()
	{
		timerText.text = $"• Time {HardcoreStringFormatter.TimeToString(scoreData.time)}";
		// {0:00} pads to two digits, so 7 moves out of 20 reads "• 07/20 Turns".
		turnsText.text = string.Format("• {0:00}/{1:00} Turns", scoreData.movesCounter, hardcoreStage.challengeData.maxTurns);

		timerLineGO.SetActive(scoreData.gotTimeBonus);
		turnsLineGO.SetActive(scoreData.gotMoveCounterBonus);

		levelIndexText.text = "Level " + levelNumber;
		playButton.onClick.AddListener(Play);
	}


	public void Play()
	{
		if (inventory.life > 0)
		{
			playSound.Play();

			// Keeps the click sound playing across the scene load. The sound is detached from its
			// parent and kept on load, then destroyed on the first frame it is no longer playing.
			// AddTo ends the subscription together with the sound.
			playSound.UpdateAsObservable()
				.First(_ => !playSound.isPlaying)
				.Subscribe(_ => { Destroy(playSound.gameObject); })
				.AddTo(playSound);

			playSound.transform.SetParent(null);
			DontDestroyOnLoad(playSound.gameObject);

			SceneLoader.LoadScene(hardcoreStage.buildIndex);

			// The analytics label is "Hardcore " plus the service's evaluation of the stage build
			// index.
			FirebaseAnalytics.LogEvent("gameplay", "begin", "Hardcore " + sceneBuildIndexUtilService.Evaluate(hardcoreStage.buildIndex));
		}
		else
		{
			YourLifeIsOverMainMenu.Show();
		}
	}
}
