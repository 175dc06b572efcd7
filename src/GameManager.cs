/*
 * Runs one stage: Awake collects enemies and turn-rewindable components from the scene and from
 * manually listed objects, and Start wires the player's end of turn to the enemy phase, handles
 * death menus and keeps player input off until an intro path finishes. That intro path is the
 * cutscenes, an optional dialog, or the camera leaving panorama mode. The enemy phase runs every
 * enemy's turn observable together and hands control back to the player when all of them
 * terminate, raising the turn-change event and signal each way. Session keys built from the scene
 * build index remember that a cutscene or dialog was already seen. Stage completion merges and
 * saves inventories, logs analytics and routes the score menu's choice to restart, continue or
 * quit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Entities.Human;
using Firebase.Analytics;
using Menus.InGame;
using Services;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using Zenject;
using Object = UnityEngine.Object;

public class GameManager : MonoBehaviour, IGameManager
{
    public enum Turn
    {
        Enemies,
        Player
    }

    public event Action OnStageCompleted;

    public event Action OnInitialCutsceneEnd;

    public event Action<Turn> OnTurnChanged;


    private FollowModule followModule;

    [SerializeField] private PlayableDirector[] initialCutscenes;

    [Title("Dialogs")] [SerializeField] private bool m_hasDialogOnStart;

    /// <summary>
    /// Both keys are built in Awake from the active scene's build index (for example "dialog:3" for
    /// build index 3), so seen-state is tracked per scene, and hasDialog and shouldSkipCutscene
    /// rely on Awake having run first.
    /// </summary>
    private string KEY_DIALOG;
    private string KEY_CUTSCENE;

    [ShowIf("m_hasDialogOnStart")] [AssetList]
    public DialogData dialogData;

    [Title("Load level setup")] [SerializeField]
    private bool loadCustomLevelOnEnd;
    [SerializeField] [ShowIf("loadCustomLevelOnEnd")] private bool loadCustomLevelByName;

    [SerializeField] [ShowIf("willLoadnextLevelByIndex")] [ValueDropdown("GetStages")]
    private int nextLevel;

    [SerializeField] [ShowIf("willLoadnextLevelByName")] [ValueDropdown("GetStagesByName")]
    private string nextLevelName;


    [SerializeField] private UnityEvent InitialCutsceneEndEvent;

    [SerializeField] private UnityEvent InitialCutsceneSkipEvent;

    /// <summary>
    /// Components on these objects are scanned in Awake along with FindObjectsOfType, so enemies
    /// that search misses, such as inactive objects, can still be registered.
    /// </summary>
    [Title("Others")] [SerializeField] private GameObject[] manualRegistredEnemies = new GameObject[0];

    [ShowInInspector] private List<IEnemy> enemies;
    private List<ITurnRewindable> turnRewindables;

    [Inject] private Player player;
    [Inject] private IInventory inventory;
    [Inject] private Inventory permanentInventory;
    [Inject] private StageCompletedSignal stageCompletedSignal;
    [Inject] private TemporaryInventory temporaryInventory;
    [Inject] private TurnChangedSignal turnChangedSignal;
    [Inject] private Services.QuitToMainMenuService quitToMainMenuTracker;
    [Inject] private SceneBuildIndexUtilService sceneBuildIndexUtilService;


    [Obsolete] public static GameManager instance { get; private set; }

    private IDisposable enemiesProcessTurnDisposable;
    /// <summary>
    /// Snapshot of enemies taken at the start of each enemy phase; each enemy removes itself when
    /// its turn observable terminates, so what remains is the set SkipEnemiesTurn still has to
    /// fast-forward.
    /// </summary>
    [ShowInInspector] [ReadOnly] private List<IEnemy> processingTurnEnemies;

    /// <summary>
    /// True only when the dialog is enabled, has data, and its key has not yet been set in this
    /// session.
    /// </summary>
    private bool hasDialog => m_hasDialogOnStart && dialogData != null && !SessionPlayerPrefs.HasKey(KEY_DIALOG);

    private bool hasCutscene => initialCutscenes != null && initialCutscenes.Length > 0;

    private bool shouldSkipCutscene => SessionPlayerPrefs.HasKey(KEY_CUTSCENE);

    public bool isStageCompleted { get; private set; }

    /// <summary>
    /// These pick nextLevel (by build index) or nextLevelName; both are false when
    /// loadCustomLevelOnEnd is off, and the inspector's ShowIf attributes read them.
    /// </summary>
    private bool willLoadnextLevelByIndex => loadCustomLevelOnEnd && !loadCustomLevelByName;

    private bool willLoadnextLevelByName => loadCustomLevelOnEnd && loadCustomLevelByName;

    /// <summary>
    /// Zenject calls this on injection, so the level start sound plays as the scene's objects are
    /// injected.
    /// </summary>
    [Inject]
    public void Constructor(AudioSystem.AudioManager audioSystem)
    {
        audioSystem.Play("level start");
    }

    private void Awake()
    {
        KEY_DIALOG = "dialog:" + SceneManager.GetActiveScene().buildIndex;
        KEY_CUTSCENE = "cutscene:" + SceneManager.GetActiveScene().buildIndex;
        instance = this;
        // Distinct drops components found both by the scene search and through
        // manualRegistredEnemies, so no enemy or rewindable is registered twice.
        var monoBehaviours =
            FindObjectsOfType<MonoBehaviour>()
                .Concat(manualRegistredEnemies.SelectMany(go => go.GetComponents<MonoBehaviour>()))
                .Distinct()
                .ToArray();


        enemies = monoBehaviours.FilterCast<IEnemy>().ToList();
        turnRewindables = monoBehaviours.FilterCast<ITurnRewindable>().ToList();

        // Every director is stopped so that nothing plays before Start decides whether to play or
        // skip the intro.
        initialCutscenes.ForEach(p => p.Stop());
    }

    private void Start()
    {
        // A CameraController must exist in the scene; the module is read only in the branch with
        // no cutscene and no dialog.
        followModule = FindObjectOfType<CameraController>().GetModule<FollowModule>();

        player.OnEndTurn += ProcessEnemiesTurn;


        //GameOver
        player.OnDieAsObservable()
            .Do(_ => inventory.life--)
            .Delay(TimeSpan.FromSeconds(3.2f))
            .Subscribe(_ =>
            {
                // Life is decremented at the moment of death and the menu is chosen 3.2 s later:
                // with 2 lives, 1 remains and GameoverMenu shows; with 1 life, 0 remains and
                // YourLifeIsOverMenu shows.
                if (inventory.life > 0)
                {
                    SimpleMenu<GameoverMenu>.Show();
                }
                else
                {
                    SimpleMenu<YourLifeIsOverMenu>.Show();
                }
            })
            .AddTo(this);

        // Records the starting state so the first undo returns the stage to it.
        SaveTurn();

        // Each branch below re-enables the player only once its intro step has finished.
        player.enabled = false;

        if (hasCutscene)
        {
            if (!shouldSkipCutscene)
            {
                PlayCutscenes();

                // Two completed clicks or touches (Buffer(2)) skip the cutscene; TakeUntil stops
                // listening once the cutscene ends on its own, so a later double tap does not call
                // SkipCutscene.
                Observable.EveryUpdate()
                    .Where(_ => Input.GetMouseButtonUp(0) ||
                                (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended)
                    )
                    .Buffer(2)
                    .First()
                    .TakeUntil(OnInitialCutsceneEndAsObservable())
                    .Subscribe(_ => SkipCutscene())
                    .AddTo(this);

                // SkipCutscene also raises OnInitialCutsceneEnd, so the cutscene is marked as seen
                // whether it ended by timer or by skip.
                var initialCutsceneEndSequence =
                    OnInitialCutsceneEndAsObservable()
                        .Do(_ => SessionPlayerPrefs.SetKey(KEY_CUTSCENE));

                if (hasDialog)
                {
                    // ContinueWith starts the dialog only after the cutscene ends, so the player
                    // is enabled after both have finished.
                    initialCutsceneEndSequence = initialCutsceneEndSequence
                        .ContinueWith(_ =>
                            DialogMenu.ShowAsObservable(dialogData)
                        )
                        .Do(_ => SessionPlayerPrefs.SetKey(KEY_DIALOG));
                }

                initialCutsceneEndSequence.Subscribe(_ => player.enabled = true).AddTo(this);
            }
            else
            {
                // The cutscene was already seen this session, so it jumps straight to the end, and
                // the dialog still shows if its key is unset.
                SkipCutscene();

                if (hasDialog)
                {
                    DialogMenu.ShowAsObservable(dialogData)
                        .Do(_ => SessionPlayerPrefs.SetKey(KEY_DIALOG))
                        .Subscribe(_ => player.enabled = true)
                        .AddTo(this);
                }
                else
                {
                    player.enabled = true;
                }
            }
        }
        else if (hasDialog)
        {
            DialogMenu.ShowAsObservable(dialogData)
                .Do(_ => SessionPlayerPrefs.SetKey(KEY_DIALOG))
                .Subscribe(_ => player.enabled = true)
                .AddTo(this);
        }
        else
        {
            // With no intro, this waits for the first false panorama value (including the current
            // one), then waits 0.15 s more before enabling the player.
            followModule.ObserveEveryValueChanged(module => module.isOnPanoramaMode)
                .First(isOnPanoramaMode => !isOnPanoramaMode)
                .Delay(TimeSpan.FromSeconds(0.15f))
                .Subscribe(_ => player.enabled = true)
                .AddTo(this);
        }
    }

    private void PlayCutscenes()
    {
        // Only called when hasCutscene is true, so Max has values; the end timer uses the longest
        // cutscene, e.g. durations 4 and 6.5 raise the end at 6.5 s.
        var maxDuration = initialCutscenes.Max(c => c.playableAsset.duration);

        foreach (var cutscene in initialCutscenes)
        {
            cutscene.Stop();
            cutscene.Play();
        }

        // TakeUntil cancels the timer when a skip has already raised the end, so the end events
        // fire once.
        Observable.Timer(TimeSpan.FromSeconds(maxDuration)).TakeUntil(OnInitialCutsceneEndAsObservable()).Do(_ =>
            {
                InitialCutsceneEndEvent.Invoke();
                OnInitialCutsceneEnd?.Invoke();
            })
            .Subscribe()
            .AddTo(this);
    }

    private void ProcessEnemiesTurn()
    {
        OnTurnChanged?.Invoke(Turn.Enemies);
        turnChangedSignal.Fire(Turn.Enemies);
        
        processingTurnEnemies = enemies.ToList();

        // Non-Zombie enemies are sorted first (false sorts before true), which sets the order
        // their turn observables reach WhenAll; once all terminate, the player's turn begins and
        // Player is announced.
        enemiesProcessTurnDisposable =
            enemies.OrderBy(enemy => enemy is Zombie).Select(enemy =>
                    enemy.ProcessTurn().DoOnTerminate(() => { processingTurnEnemies.Remove(enemy); })
                ).WhenAll()
                .DoOnTerminate(() =>
                {
                    player.BeginTurn();

                    OnTurnChanged?.Invoke(Turn.Player);
                    turnChangedSignal.Fire(Turn.Player);
                }).Subscribe();
    }

    /// <summary>
    /// Removes the enemy from later enemy phases and from save and undo.
    /// </summary>
    public void UnRegisterEnemy(IEnemy enemy)
    {
        enemies.Remove(enemy);

        if (enemy is ITurnRewindable rewindable)
        {
            turnRewindables.Remove(rewindable);
        }
    }

   
    [DisableInEditorMode]
    [ButtonGroup]
    public void SaveTurn()
    {
        for (var i = turnRewindables.Count - 1; i >= 0; i--)
        {
            var turnRewindable = turnRewindables[i];
            turnRewindable.SaveTurnData();
        }
    }

    [DisableInEditorMode]
    [ButtonGroup]
    public void UndoLastTurn()
    {
        for (var i = turnRewindables.Count - 1; i >= 0; i--)
        {
            var turnRewindable = turnRewindables[i];
            turnRewindable.UndoLastTurn();
        }
    }

    /// <summary>
    /// Returns false and changes nothing while a living Human_V2 exists. Otherwise each enemy still
    /// processing, Human_V2 first, is asked to skip its animation, and the result is true only if
    /// every one reports finished: two enemies with one returning false gives false.
    /// </summary>
    public bool SkipEnemiesTurn()
    {
        if (!CanSkipTurn()) return false;
        
        if (enemiesProcessTurnDisposable != null)
        {
            enemiesProcessTurnDisposable.Dispose();
            enemiesProcessTurnDisposable = null;
        }

        var allFinished = true;

        foreach (var enemy in processingTurnEnemies.OrderByDescending(enemy => enemy is Human_V2).ToArray())
        {
            if (!enemy.SkipTurnAnimation())
            {
                allFinished = false;
            }
        }

        return allFinished;
    }

    public bool CanSkipTurn()
    {
        // Dead Human_V2 enemies and other enemy types do not block skipping; an empty enemy list
        // gives true.
        return enemies.All(e => !(e is Human_V2 && !e.isDead));
    }

    /// <summary>
    /// Records the stage score, then loads the configured next scene or quits through the tracker
    /// with the Continue reason.
    /// </summary>
    public void ContinueToMainMenu()
    {
        permanentInventory.AddScoreData(GetStageScoreData());
        if (loadCustomLevelOnEnd)
        {
            if (loadCustomLevelByName)
            {
                SceneLoader.LoadScene(nextLevelName);
            }
            else
            {
                SceneLoader.LoadScene(nextLevel);
            }
        }
        else
        {
            quitToMainMenuTracker.Quit(QuitReason.Continue, GameMode.History,
                SceneManager.GetActiveScene().buildIndex);
        }
    }

    [Button]
    [DisableInEditorMode]
    [EnableIf("hasCutscene")]
    public void SkipCutscene()
    {
        // Setting each director's time to its duration jumps it to the end; disabling the
        // directors and raising the end events waits one frame through TimerFrame(1).
        foreach (var cutscene in initialCutscenes)
        {
            cutscene.time = cutscene.duration;
        }

        Observable.TimerFrame(1).Subscribe(_ =>
        {
            foreach (var cutscene in initialCutscenes)
            {
                cutscene.enabled = false;
            }

            InitialCutsceneSkipEvent.Invoke();
            OnInitialCutsceneEnd?.Invoke();
        });
    }

    public void StageCompleted()
    {
        // Set first so that GetStageScoreData, called below and from the menu handlers, reports
        // the stage as finished.
        isStageCompleted = true;

        temporaryInventory.Merge(permanentInventory);
        permanentInventory.Save();
        inventory.Save();

        OnStageCompleted?.Invoke();
        stageCompletedSignal.Fire();
        FirebaseAnalytics.LogEvent("gameplay", "stage_completed",
            sceneBuildIndexUtilService.Evaluate(SceneManager.GetActiveScene().buildIndex).ToString());

        // The menu's close reason chooses the next step; QuitLevel records the score itself
        // because QuitToMainMenu does not, while Continue records it inside ContinueToMainMenu.
        StageScoreReportMenuInGame.ShowAsObservable(GetStageScoreData()).Subscribe(reason =>
        {
            switch (reason)
            {
                case StageScoreReportMenuInGame.CloseReason.None:
                    break;
                case StageScoreReportMenuInGame.CloseReason.Restart:
                    Restart();
                    break;
                case StageScoreReportMenuInGame.CloseReason.Continue:
                    ContinueToMainMenu();
                    break;
                case StageScoreReportMenuInGame.CloseReason.QuitLevel:
                    permanentInventory.AddScoreData(GetStageScoreData());
                    QuitToMainMenu();
                    break;
                default:
                    break;
            }
        });
    }

    public void Restart()
    {
        var currentLevelIndex = SceneManager.GetActiveScene().buildIndex;
        FirebaseAnalytics.LogEvent("gameplay", "restart_level",
            sceneBuildIndexUtilService.Evaluate(currentLevelIndex).ToString());
        // With no lives left the store opens instead of reloading; otherwise the time scale is
        // reset to normal before the scene reloads.
        if (inventory.life <= 0)
        {
            InGameStoreMenu.Show();
        }
        else
        {
            Time.timeScale = 1f;
            SceneManager.LoadScene(currentLevelIndex);
        }
    }

    public void QuitToMainMenu()
    {
        quitToMainMenuTracker.Quit(QuitReason.Quit, GameMode.History, SceneManager.GetActiveScene().buildIndex);

        Time.timeScale = 1f;
    }

    /// <summary>
    /// killedAllEnemies scans the scene again instead of reading the enemies list, so unregistered
    /// enemies still count; it is true when no enemy is found.
    /// </summary>
    public StageScoreData GetStageScoreData()
    {
        var stageScoreData = new StageScoreData()
        {
            finished = isStageCompleted,
            levelIndex = SceneManager.GetActiveScene().buildIndex,
            clueFound = temporaryInventory.clueFound,
            killedAllEnemies = Object.FindObjectsOfType<MonoBehaviour>().FilterCast<IEnemy>().All(enemy => enemy.isDead)
        };

        return stageScoreData;
    }

    /// <summary>
    /// Both dropdown sources return empty collections, so the inspector offers no choices.
    /// </summary>
    private static ValueDropdownList<int> GetStages()
    {
        return new ValueDropdownList<int>();
    }

    private static string[] GetStagesByName()
    {
        return new string[0];
    }

    /// <summary>
    /// Take(1) completes each subscription after the first end event, which is what the TakeUntil
    /// calls above rely on.
    /// </summary>
    public IObservable<Unit> OnInitialCutsceneEndAsObservable()
    {
        return Observable.FromEvent(e => OnInitialCutsceneEnd += e, e => OnInitialCutsceneEnd -= e).Take(1);
    }
}
