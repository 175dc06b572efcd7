/*
 * Shows the end-of-stage report: skulls for the score, a score message, one line each for
 * finishing, killing all enemies and finding the clue, and buttons to quit, restart or continue.
 * Each way out goes through Close(CloseReason), which pushes the reason into a subject before
 * closing, so ShowAsObservable callers learn how the report was left. Show stores the score data
 * after Open, and Start reads it to build the report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AudioSystem;
using Renbevan.LocalizationTool;
using Sirenix.OdinInspector;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class StageScoreReportMenuInGame : Menu<StageScoreReportMenuInGame>
{
    public enum CloseReason
    {
        None,
        Restart,
        Continue,
        QuitLevel
    }

    [Title("Skulls")]
    [DrawWithUnity]
    [SerializeField]
    private GameObject[] skulls = default;

    [Header("Score Message")]
    [SerializeField]
    private TextMeshProUGUI scoreText = default;
    [SerializeField]
    private LocalizedString[] scoreMessages = default;

    [Title("Sounds")]
    [SerializeField]
    private AudioSource audioSource = default;
    [SerializeField]
    private AudioGroup[] audios = default;
    [Header("Skull clip")]
    [SerializeField]
    private AudioClip[] skullsClips = default;
    [SerializeField, FormerlySerializedAs("onOpenClip")]
    private AudioClip endStageClip = default;

    [Header("Stage Report texts")]
    [SerializeField]
    private GameObject levelFinishLineGo = default;
    [SerializeField]
    private GameObject clueFoundLineGo = default;
    [SerializeField]
    private GameObject allEnemiesDeadLineGo = default;

    [Header("Actions")]
    [SerializeField]
    private Button homeButton = default;
    [SerializeField]
    private Button restartButton = default;
    [SerializeField]
    private Button continueButton = default;

    /// <summary>
    /// Emits the reason just before the menu closes; it is created in Awake and disposed in
    /// OnDestroy.
    /// </summary>
    private Subject<CloseReason> onClose;
    private StageScoreData scoreData;

    private int skullSoundCount;
    private GameObject[] linesToActivate;

    protected override void Awake()
    {
        base.Awake();

        onClose = new Subject<CloseReason>();

        homeButton.onClick.AddListener(() =>
            Close(CloseReason.QuitLevel));

        restartButton.onClick.AddListener(() =>
            Close(CloseReason.Restart));

        continueButton.onClick.AddListener(() =>
            Close(CloseReason.Continue));
    }

    private void Start()
    {
        audioSource.PlayOneShot(endStageClip);

        var lines = new List<GameObject>();
        if (scoreData.finished)
            lines.Add(levelFinishLineGo);

        if (scoreData.killedAllEnemies)
            lines.Add(allEnemiesDeadLineGo);

        if (scoreData.clueFound)
            lines.Add(clueFoundLineGo);

        // The order of this array decides which line each skull sound reveals in PlaySound.
        linesToActivate = lines.ToArray();

        UpdateProgressUI();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        onClose.Dispose();
    }

    public override void OnBackPressed()
    {
        Close(CloseReason.Continue);
    }

    public static void Show(StageScoreData scoreData)
    {
        Open();
        instance.scoreData = scoreData;
    }

    public static IObservable<CloseReason> ShowAsObservable(StageScoreData scoreData)
    {
        // Opening waits for subscription, and the observer then receives the reason the subject
        // emits on close.
        return Observable.Create<CloseReason>(observer =>
        {
            Show(scoreData);

            return instance
                .OnCloseAsObservable()
                .Subscribe(observer);
        });
    }

    private void Close(CloseReason reason)
    {
        onClose.OnNext(reason);
        Close();
    }

    private void UpdateProgressUI()
    {
        // Skull i shows when score is above i, and the message uses score - 1, so score is
        // expected to start at 1. For example, score 2 lights skulls 0 and 1 and picks
        // scoreMessages[1].
        for(int i = 0; i < 3; i++)
        {
            skulls[i].SetActive(scoreData.score > i);
        }

        scoreText.text = scoreMessages[scoreData.score - 1];
    }

    private void PlaySound(string soundName)
    {
        // Each "caveira" call plays the next skull clip and reveals the line at the same index, at
        // most score times. With score 2 and lines [finished, clue], two calls play clips 0 and 1
        // and show both lines, and a third call returns early.
        if (soundName == "caveira")
        {
            if(skullSoundCount >= scoreData.score)
                return;

            var index = skullSoundCount++;
            var clip = skullsClips[index];

            audioSource.PlayOneShot(clip);

            if(linesToActivate.Length > index)
                linesToActivate[index].SetActive(true);

            return;
        }

        // Any other name is looked up among the audio groups; First throws when no group has that
        // name.
        var audioGroup = audios.First(a => a.name == soundName);

        audioSource.PlayOneShot(audioGroup);
    }

    public IObservable<CloseReason> OnCloseAsObservable()
    {
        return onClose;
    }
}
