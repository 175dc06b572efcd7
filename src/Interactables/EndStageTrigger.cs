using System;
using Extensions;
using UniRx;
using UnityEngine;
using Zenject;

namespace Interactables
{
    /// <summary>
    /// Ends the stage once a player turn finishes while the player stands inside this trigger.
    /// </summary>
    [RequireComponent(typeof(BoxCollider))]
    public class EndStageTrigger : MonoBehaviour
    {
        public event Action OnPlayerExit;
        [SerializeField] private Transform exitPos;
        
        [Inject] private Player player;
        [Inject] private IGameManager gameManager;
        [Inject] private PlayerStopsAtEndTriggerSignal playerStopsAtEndSignal;

        public bool hasPlayerInside { get; private set; }


        /// <summary>
        /// First() completes after the first matching turn end, so the stage can end only once per
        /// trigger. After the signal fires, there is a 0.35 s pause before the walk to the exit.
        /// </summary>
        private void Start()
        {
            player
                .OnEndTurnAsObservable()
                .First(_ => hasPlayerInside)
                .Do(_ =>
                {
                    playerStopsAtEndSignal.Fire();
                })
                .Delay(0.35f.ToTimeSpan())
                .Subscribe(_ =>
                {
                    End();
                })
                .AddTo(this);
        }

        /// <summary>
        /// Editor defaults: a 0.8 trigger box and an exit point one unit along this object's
        /// forward axis.
        /// </summary>
        private void Reset()
        {
            GetComponent<BoxCollider>().isTrigger = true;
            GetComponent<BoxCollider>().size = Vector3.one * 0.8f;

            exitPos = new GameObject("Player final point").transform;
            exitPos.position += transform.forward;
            exitPos.SetParent(transform, false);
        }

        /// <summary>
        /// The walk to the exit gets 0.5 s before StageCompleted and OnPlayerExit run.
        /// </summary>
        private void End()
        {
            MovePlayerToExit();
            Observable
                .Timer(TimeSpan.FromSeconds(0.5f))
                .Subscribe(_ =>
                {
                    gameManager.StageCompleted();
                    OnPlayerExit?.Invoke();
                })
                .AddTo(this);
        }


        void MovePlayerToExit()
        {
            if (exitPos)
            {
                player.MovePathObservable(player.position, exitPos.position).Subscribe().AddTo(this);
            }
        }

        /// <summary>
        /// Any collider that carries a Player component counts as the player.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            if (other.GetComponent<Player>())
            {
                hasPlayerInside = true;
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.GetComponent<Player>())
            {
                hasPlayerInside = false;
            }
        }

        public IObservable<Unit> OnPlayerExitAsObservable()
        {
            return Observable.FromEvent(
                e => OnPlayerExit += e,
                e => OnPlayerExit -= e
            );
        }
    }
}
