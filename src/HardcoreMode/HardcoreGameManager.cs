/*
 * Holds hardcore mode's score record, time formatting, dependency bindings and game manager.
 * HardcoreContext binds scene components, the HUD texts by id, the stopwatch, the move counter and
 * the signals. HardcoreGameManager receives these and builds a GameTurnManager from the scene's
 * enemies and rewindables. It then drives the HUD from the counter and timer streams. A level ends
 * in game over when turns run out or the player dies. It can also end in StageCompleted, which
 * turns the counter and timer into a HardcoreScoreData, pays first-time bonuses and stores the
 * score.
 */
using System;
using System.Linq;
using Extensions;
using HardcoreMode;
using Interactables;
using Menus.InGame;
using Renbevan.LocalizationTool;
using Services;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.SceneManagement;
using Zenject;
using Project.HardcoreMode;

namespace HardcoreMode
{
	[Serializable]
    public struct HardcoreScoreData
    {
	    public int levelBuildIndex;
	    public int movesCounter;
        /// <summary>
        /// Time is serialized as float seconds, and the time property converts it to and from
        /// TimeSpan.
        /// </summary>
        [SerializeField] private float m_time;

        public TimeSpan time
        {
            get => TimeSpan.FromSeconds(m_time);
            set => m_time = (float)value.TotalSeconds;
        }

        public bool gotTimeBonus;
        public bool gotMoveCounterBonus;

        public HardcoreScoreData(
	        int levelBuildIndex,
	        int movesCounter,
	        TimeSpan time)
        {
            // Resetting the whole struct first leaves both bonus flags false, so every new score
            // starts without bonuses.
            this = new HardcoreScoreData();

            this.levelBuildIndex = levelBuildIndex;
            this.movesCounter = movesCounter;
            this.time = time;
        }

        public static HardcoreScoreData Merge(
            HardcoreScoreData a, 
            HardcoreScoreData b)
        {
            var merge = new HardcoreScoreData();

            // Takes a's index when it is positive, otherwise b's. If neither is positive, the
            // index stays 0 and an error is logged.
            if (a.levelBuildIndex > 0)
                merge.levelBuildIndex = a.levelBuildIndex;
            else if (b.levelBuildIndex > 0)
                merge.levelBuildIndex = b.levelBuildIndex;
            else
            {
                Debug.LogError(
                    $"Impossivel definir \"levelBuildIndex\" ao resultado do merge, já que ambos \"a\"({a.levelBuildIndex}) e \"b\"({b.levelBuildIndex}) tem valores invalidos");
            }

            var smallerProcessedTime = Mathf.Min(a.m_time, b.m_time);
            var biggerProcessedTime = Mathf.Max(a.m_time, b.m_time);
			// Takes the smaller time unless it is negative, and then the larger one. Times 30 and
			// 45 give 30, and times 30 and -1 also give 30.
			merge.m_time = smallerProcessedTime >= 0 ? smallerProcessedTime : biggerProcessedTime;
            // The fewest moves win, and a bonus is kept if either record holds it, so a merge
            // never drops a bonus.
            merge.movesCounter = Mathf.Min(a.movesCounter, b.movesCounter);
            merge.gotTimeBonus = a.gotTimeBonus || b.gotTimeBonus;
            merge.gotMoveCounterBonus = a.gotMoveCounterBonus || b.gotMoveCounterBonus;

            return merge;
        }

        public override string ToString()
        {
            return $"levelBuildIndex: {levelBuildIndex}, movesCounter: {movesCounter}, time: {time}";
        }
    }
    
    public static class HardcoreStringFormatter
    {
	    public static string TimeToString(TimeSpan time)
	    {
		    var text = new System.Text.StringBuilder();

		    var isNegative = time.TotalSeconds < 0;
		    if (isNegative)
		    {
			    text.Append('-');
		    }

		    // Milliseconds run 0 to 999, padded to three digits of which the first two are kept:
		    // 457 ms shows as "45", 50 ms as "05".
		    var millisecond = Mathf.Abs(time.Milliseconds).ToString("000");
		    if (millisecond.Length > 2)
			    millisecond = millisecond.Remove(2);

		    // Shows only minutes, seconds and hundredths. TimeSpan.Minutes is just the minutes
		    // part, so 61 min 5 s reads "01:05:00" and -1.5 s reads "-00:01:50".
		    text.AppendFormat(
			    "{0:00}:{1:00}:{2}",
			    Mathf.Abs(time.Minutes),
			    Mathf.Abs(time.Seconds),
			    millisecond
		    );

		    return text.ToString();
	    }

	    public static string TurnCounterToString(int turns, int maxTurns)
	    {
		    return $"{turns}/{maxTurns} Turns";
	    }
    }
}

namespace HardcoreMode.Internal
{
	[CreateAssetMenu(fileName = "HardcoreContext", menuName = "Installers/HardcoreContext")]
	public class HardcoreContext : ScriptableObjectInstaller<HardcoreContext>
	{
		public override void InstallBindings()
		{
			// These components are taken from the loaded scene as single instances, and Camera is
			// read from Camera.main when it is first resolved.
			Container.Bind<IGameManager>().To<HardcoreGameManager>().FromComponentInHierarchy().AsSingle();
			Container.Bind<MenuManager>().FromComponentInHierarchy().AsSingle();
			Container.Bind<CameraController>().FromComponentInHierarchy().AsSingle();
			Container.Bind<Camera>().FromMethod(_ => Camera.main).AsSingle();
			Container.Bind<TemporaryInventory>().AsSingle();
			Container.BindInterfacesAndSelfTo<GameplayInventory>().AsSingle();
			Container.Bind<Player>().FromComponentInHierarchy().AsSingle();
			Container.Bind<HardcoreGameUI>().FromComponentInHierarchy().AsSingle();
			
			// These ids match the Inject ids on HardcoreGameManager, so the manager gets the HUD
			// texts without referring to HardcoreGameUI.
			Container.Bind<TextMeshProUGUI>().WithId("timerText").FromMethod(context =>
				context.Container.Resolve<HardcoreGameUI>().timerText);
			Container.Bind<TextMeshProUGUI>().WithId("moveCounterText").FromMethod(context =>
				context.Container.Resolve<HardcoreGameUI>().moveCounterText);

			Container.BindInterfacesAndSelfTo<StopWatch>().AsSingle();
			Container.BindInterfacesAndSelfTo<MovementCounter>().AsSingle();
			
			Container.DeclareSignal<EntityMoveSignal>();
			Container.DeclareSignal<TurnChangedSignal>();
			Container.DeclareSignal<PlayerDieSignal>();
			Container.DeclareSignal<PlayerEndTurnSignal>();
			Container.DeclareSignal<PlayerStopsAtEndTriggerSignal>();
		}
	}
	
    public class HardcoreGameManager : MonoBehaviour, IGameManager
    {
	    [AssetList] public HardcoreChallengeData challengeData;

	    [Inject] MovementCounter moveCounter;
	    [Inject] StopWatch timer;

	    [Inject] Player player;
	    [Inject] Inventory inventory;

	    [Inject] QuitToMainMenuService quit;
	    [Inject(Id = "moveCounterText")] TextMeshProUGUI moveCounterText;
	    [Inject(Id = "timerText")] TextMeshProUGUI timerText;

	    GameTurnManager turnManager;

	    EndStageTrigger[] endStageTriggers;
	    
	    string localizedStringTurns;

	    public event Action OnOutOfMoves;
	    public event Action OnStageCompleted;
	    public bool isStageCompleted { get; set; }

	    /// <summary>
	    /// Scans the scene's MonoBehaviours once at injection time. Enemies and rewindables that
	    /// appear later are not part of the turn manager.
	    /// </summary>
	    [Inject]
        public void Constructor(DiContainer container)
        {
	        var allMonoBehaviours = FindObjectsOfType<MonoBehaviour>();
	        var enemies = allMonoBehaviours.FilterCast<IEnemy>().ToArray();
	        var turnRewindables = allMonoBehaviours.FilterCast<ITurnRewindable>().ToArray();
	        
	        turnManager = new GameTurnManager(player, turnRewindables, enemies);
	        
	        // The turn manager gets its own dependencies from the container before Initialize
	        // runs.
	        container.Inject(turnManager);

	        turnManager.Initialize();
        }

		void Start()
		{
			localizedStringTurns = LocalizationService.GetString("Generic/turns");
			endStageTriggers = FindObjectsOfType<EndStageTrigger>();

			moveCounter.OnCountChangedAsObservable.Subscribe(count =>
			{
				moveCounterText.text = $"{count}/{challengeData.maxTurns} {localizedStringTurns}";
			}).AddTo(this);

			#region OutOfMovesGameover
			// Game over fires once the count reaches maxTurns, unless the player is inside an end
			// trigger. With maxTurns 10, the tenth move ends the game when no trigger holds the
			// player.
			moveCounter.OnCountChangedAsObservable
				.Where(count => count >= challengeData.maxTurns && endStageTriggers.All(trigger => !trigger.hasPlayerInside))
				.Subscribe(_ => GameoverByOutOfMoves()).AddTo(this);
			#endregion

			timer.OnTickAsObservable.Subscribe(time =>
			{
				timerText.text = HardcoreStringFormatter.TimeToString(time);
			}).AddTo(this);
			
			// The timer starts from the full allowance, and the HUD shows that time and
			// "0/maxTurns" before any move.
			timer.initialTime = TimeSpan.FromSeconds(challengeData.maxTimeInSeconds);
			moveCounterText.text = $"{0}/{challengeData.maxTurns} {localizedStringTurns}";
			timerText.text = HardcoreStringFormatter.TimeToString(timer.initialTime);

			player.OnDie += GameoverByPlayerDeath;

			// Saves a turn before the player acts. Below, Take(1) starts the timer only on the
			// first move or item use.
			turnManager.SaveTurn();

			// start timer if player moves
			player.OnBeginMoveAsObservable()
				.AsUnitObservable()
				.Merge(player.OnItemUsedAsObservable().AsUnitObservable())
				.Take(1)
				.Subscribe(_ => BeginLevel())
				.AddTo(this);
		}

		void GameoverByOutOfMoves()
		{
			// Kills the player with the out-of-moves type, which GameoverByPlayerDeath ignores, so
			// this path costs no life.
			player.DieByOutOfMoves();
			timer.Stop();

			// With lives left, the out-of-moves menu appears after 2 s and the level reloads 1.5 s
			// later. With none left, the life-over menu appears after 2 s.
			if (inventory.life > 0)
			{
				Observable.Timer(TimeSpan.FromSeconds(2))
					.Do(_ => SimpleMenu<HardcoreOutOfMovesMenu>.Show())
					.Delay(TimeSpan.FromSeconds(1.5f))
					.Subscribe(_ => Restart())
					.AddTo(this);
			}
			else
			{
				Observable.Timer(TimeSpan.FromSeconds(2))
					.Subscribe(_ => SimpleMenu<YourLifeIsOverMenu>.Show())
					.AddTo(this);
			}

			OnOutOfMoves?.Invoke();
		}

        void GameoverByPlayerDeath(Entities.Human.DeathType deathType)
        {
	        if (deathType == Entities.Human.DeathType.OutOfMoves) return;
	        
	        // The life is spent before the menu is chosen, so a death on the last life shows the
	        // life-over menu.
	        inventory.life--;
	        
	        timer.Stop();

	        Observable.Timer(TimeSpan.FromSeconds(2))
		        .Subscribe(_ =>
		        {
			        if (inventory.life > 0)
			        {
				        SimpleMenu<GameoverMenu>.Show();
			        }
			        else
			        {
				        SimpleMenu<YourLifeIsOverMenu>.Show();
			        }
		        }).AddTo(this);
        }

        void BeginLevel()
        {
	        timer.Begin();
        }

		public void StageCompleted()
        {
	        timer.Stop();
	        isStageCompleted = true;
	        
	        var levelBuildIndex = SceneManager.GetActiveScene().buildIndex;
	        var scoreData = ProcessPlayerScore(levelBuildIndex);

	        inventory.AddScoreData(scoreData);
	        HardcoreLevelCompletedMenu.Show(scoreData, challengeData);
	        OnStageCompleted?.Invoke();
        }

        public HardcoreScoreData ProcessPlayerScore(int levelBuildIndex)
        {
	        // With no earlier record, the baseline is maxTurns moves at the full time with no
	        // bonuses, so both bonuses are still open.
	        var previousScoreIndex =
		        inventory.hardcoreStageData.FindIndex(data => data.levelBuildIndex == levelBuildIndex);
	        var challengeTime = TimeSpan.FromSeconds(challengeData.maxTimeInSeconds);

	        var previousScoreData = previousScoreIndex < 0 
		        ? new HardcoreScoreData(levelBuildIndex, challengeData.maxTurns, challengeTime)
		        : inventory.hardcoreStageData[previousScoreIndex];

	        // Elapsed time is the allowance minus timer.time: a 120 s challenge with a timer.time
	        // of 45 s gives 75 s.
	        var timeCompleted = challengeTime - (timer.time);

	        // The bonus flags carry over from the earlier record, so each bonus pays only the
	        // first time it is earned on a level.
	        var scoreData = new HardcoreScoreData(levelBuildIndex, moveCounter.count, timeCompleted)
	        {
		        gotTimeBonus = previousScoreData.gotTimeBonus,
		        gotMoveCounterBonus = previousScoreData.gotMoveCounterBonus
	        };
	        
	        // For example, a first clear with 8 of 10 turns in 75 of 120 s sets both flags and
	        // adds 10 plus 15 money. A later clear adds nothing.
	        if (!previousScoreData.gotMoveCounterBonus && scoreData.movesCounter <= challengeData.maxTurns)
	        {
		        scoreData.gotMoveCounterBonus = true;
		        inventory.AddMoney(10);
	        }

	        if (!previousScoreData.gotTimeBonus && scoreData.time <= challengeTime)
	        {
		        scoreData.gotTimeBonus = true;
		        inventory.AddMoney(15);
	        }

	        return scoreData;
        }
	    
	    public void SaveTurn() => turnManager.SaveTurn();

	    public void UndoLastTurn()
	    {
		    turnManager.UndoLastTurn();
		    // The stopwatch resumes after the rollback, since the game-over paths above stop it.
		    timer.Continue();
	    }

	    public bool SkipEnemiesTurn() => turnManager.SkipEnemiesTurn();

	    public bool CanSkipTurn() => turnManager.CanSkipTurn();

        public void QuitToMainMenu()
        {
	        quit.Quit(QuitReason.Quit, GameMode.Hardcore, SceneManager.GetActiveScene().buildIndex);
        }

        public void Restart()
        {
	        // With no lives left, restart opens the in-game store instead of reloading the scene.
	        if (inventory.life <= 0)
	        {
		        InGameStoreMenu.Show();
	        }
	        else
	        {
		        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
	        }
        }

        public void ContinueToMainMenu()
        {
	        quit.Quit(QuitReason.Continue, GameMode.Hardcore, SceneManager.GetActiveScene().buildIndex);
        }
    }
}
