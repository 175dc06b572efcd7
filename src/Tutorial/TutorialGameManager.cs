/*
 * Runs the tutorial stage's turn loop. When the player ends a turn, the registered enemies process
 * their turns, and the player's next turn begins only after all of their observables finish.
 * Enemies join through RegisterZombie and leave through the unregister methods. Restart hides a
 * one-turn rewind of the player and of every rewindable enemy behind a fade. Several interface
 * members are empty or return constants.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Observable = UniRx.Observable;

namespace Tutorial
{
    public class TutorialGameManager : MonoBehaviour, IGameManager
    {
        [SerializeField] private Image fadeImage;

        public bool hasCutscene { get; private set; }
        public bool hasDialog { get; private set; }
        public bool isStageCompleted { get; private set; }

        public event Action OnInitialCutsceneEnd;
        public event Action OnStageCompleted;

        private Player player;

        [Inject] private Inventory inventory;

        [ShowInInspector, ReadOnly] private List<IEnemy> enemies = new List<IEnemy>();

        private void Awake()
        {
            // The player is found in Awake because Start subscribes to it and saves its first
            // turn.
            player = FindObjectOfType<Player>();
        }

        private void Start()
        {
            player.OnEndTurn += Player_OnEndTurn;
            // Saving the starting state gives the first Restart a turn to rewind to.
            player.SaveTurnData();
        }

        private void Player_OnEndTurn()
        {
            var observables = enemies.Select(z => z.ProcessTurn()).ToArray();
            Observable.WhenAll(observables).Subscribe(_ => { 
                // AddTo(this) ties the subscription to this component's lifetime.
                player.BeginTurn();
            }).AddTo(this);
        }

        public void QuitToMainMenu()
        {
            SceneLoader.LoadScene(2);
            inventory.tutorialGameMechanics = true;
        }

        public void Restart()
        {
            StartCoroutine(RestartRoutine());
        }

        private IEnumerator RestartRoutine()
        {
            // Remembers whether the player was enabled, so the rewind does not switch on a player
            // that was off.
            var hasActiveBefore = player.enabled;
            player.enabled = false;
            // Fades to full black over one second before rewinding, so the change happens out of
            // sight.
            yield return fadeImage.DOFade(1, 1).WaitForCompletion();
            player.UndoLastTurn();
            enemies.ForEach(z =>
            {
                // Only enemies that implement ITurnRewindable are rewound. The others keep their
                // current state.
                if (z is ITurnRewindable undo)
                {
                    undo.UndoLastTurn();
                }
            });

            player.enabled = hasActiveBefore;
            yield return fadeImage.DOFade(0, 1).WaitForCompletion();
        }

        public void SaveTurn() { }

        public void SkipCutscene() { }

        public bool SkipEnemiesTurn()
        {
            for (var i = 0; i < enemies.Count; i++)
            {
                var enemy = enemies[i];
                // Stops at the first enemy that cannot skip its animation. An empty list returns
                // true.
                if (!enemy.SkipTurnAnimation()) return false;
            }

            return true;
        }
        public void StageCompleted() { }

        public void UndoLastTurn() { }

        public void RegisterZombie(Zombie zombie)
        {
            // Saves turn data on every call, even when the zombie was already in the list.
            if (!enemies.Contains(zombie)) enemies.Add(zombie);
            zombie.SaveTurnData();
        }

        public void RegisterZombie(params Zombie[] zombies)
        {
            foreach (var z in zombies)
            {
                // Saves a snapshot only for zombies that have no turn data yet.
                if (z.turnData.Count == 0)
                {
                    z.SaveTurnData();        
                }
            }
            
            // A zombie already registered is not added again, so its turn runs once.
            enemies.AddRange(zombies.Except(enemies));
        }
        
        public void UnRegisterEnemy(IEnemy enemy) {
            enemies.Remove(enemy);
        }
        
        public void UnRegisterZombie(params Zombie[] zombies)
        {
            foreach (var z in zombies)
            {
                enemies.Remove(z);
            }
        }

        public bool CanSkipTurn() { return true; }

        public void ContinueToMainMenu() { }

        public IObservable<Unit> OnInitialCutsceneEndAsObservable()
        {
            // An empty observable completes without emitting, because this stage has no opening
            // cutscene.
            return Observable.Empty<Unit>();
        }
    }
}
