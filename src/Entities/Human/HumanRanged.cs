/*
 * Runs a stationary enemy that can only rotate, spots the player through its Detector and kills it
 * with a shot, or with a melee strike when the player stands on a neighbouring tile. ProcessTurn
 * wraps one brain-loop step in an observable coroutine, and isProcessingMyTurn mutes the
 * move-signal detection while that step runs. A helmet absorbs the first shot and sets
 * gotShotLastTurn, so the next turn plays shot-reaction turns instead. nextTurn holds the pose
 * predicted for the current turn: GetVisibleTiles reads it, and its result feeds the player-alert
 * subscription. The skip-turn path jumps straight to the predicted pose, and store/rewind save and
 * restore helmet, stun and animator state.
 */
using System;
using System.Collections;
using System.Linq;
using Extensions;
using Interactables;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;
using Sirenix.OdinInspector;
using DG.Tweening;
using Entities.Human.SkipTurn;

namespace Entities.Human {
    using Animation;

    [RequireComponent(typeof (Detector))]
    [RequireComponent(typeof (HumanRangedAnimation))]
    public class HumanRanged : Human_V2 {
        [Title("Helmet")]
        [SerializeField] private GameObject selfHelmetGameObject;
        [SerializeField] private GameObject helmetPrefab;
        /// <summary>
        /// Shown when a shot is fired and hidden again 15 frames later by AttackPlayer.
        /// </summary>
        [SerializeField, Space] private GameObject shotSpashGameObject;

        /// <summary>
        /// Bounds in seconds (x = min, y = max) for the random wait between idle-variation
        /// animations; the default waits 10 to 30 seconds.
        /// </summary>
        [MinMaxSlider(0, 60)] [SerializeField]
        private Vector2 idleVariationMinMax = new Vector2(10, 30);

        /// <summary>
        /// Merged stream of state-exit events from every ObservableStateMachineTrigger on the
        /// animator; RebindAnimator rebuilds it after each rebind.
        /// </summary>
        private IObservable<ObservableStateMachineTrigger.OnStateInfo> onExitAnimation;

        /// <summary>
        /// Copy spawned when the helmet absorbs a shot; OnRewindTurn destroys it once the worn
        /// helmet is active again.
        /// </summary>
        private GameObject dropedHelmet;
        /// <summary>
        /// Set only when the helmet absorbs a shot, and cleared by the next ProcessTurn, which then
        /// runs RunLoopAfterGetShot instead of RunLoop.
        /// </summary>
        private bool gotShotLastTurn;


        /// <summary>
        /// Result of the last GetVisibleTiles call, which the alert subscription tests the player's
        /// waypoints against; it starts empty, so no alert can fire before the first call.
        /// </summary>
        private Tile[] lastVisibleTiles;
        /// <summary>
        /// Pose predicted for the turn; it is seeded from the transform in Awake and recomputed at
        /// the start of each processed turn.
        /// </summary>
        public SkipTurnData nextTurn;

        [Inject] private EntityMoveSignal entityMoveSignal;
        /// <summary>
        /// True while this entity's own turn runs; TryDetectEntity and OnEntityDetected return
        /// early on it, so move signals raised mid-turn trigger no extra attack. The DoOnTerminate
        /// in ProcessTurn clears it.
        /// </summary>
        private bool isProcessingMyTurn;

        public HumanRangedAnimation anim { get; private set; }
        public HumanRangedSkipTurn skipTurn { get; private set; }

        public event AttackPlayerDelegate OnAttackPlayer;
        public event DeathDelegate OnDie;
        public override event Action OnInteracted;

        protected override void Awake() {
            base.Awake();
            lastVisibleTiles = new Tile[] {};
            anim = GetComponent<HumanRangedAnimation>();
            skipTurn = GetComponent<HumanRangedSkipTurn>();
            // Seeding from the current transform lets GetVisibleTiles work before any turn has
            // been processed.
            nextTurn = new SkipTurnData(transform.position, transform.eulerAngles, this);
            onExitAnimation = this.anim
                .animator
                .GetBehaviours<ObservableStateMachineTrigger>()
                .Select(trigger => trigger.OnStateExitAsObservable())
                .Merge();
        }

        [Inject]
        public void Constructor([InjectOptional] Player player) {
            if (player == null) {
                return;
            }

            lastVisibleTiles = new Tile[] {};
            player.waypointList
                .ObserveCountChanged()
                .Where(_ => !isDead && !isStunned)
                .Select(count => count > 0 && player.waypointList.Any(tile => lastVisibleTiles.Contains(tile)))
                .Subscribe((playerWillBeDetected => {
                    icons.ShowAlertIcon(playerWillBeDetected);
                }))
                .AddTo(this);
        }

        protected override void Start() {
            base.Start();
            // Every entity move signal re-runs detection, so a player stepping into view is
            // attacked at once.
            entityMoveSignal.Listen(_ => { TryDetectEntity(); });
            StartCoroutine(IdleVariationRoutine());
        }

        /// <summary>
        /// Loops for as long as the coroutine runs; each pass waits a random time inside
        /// idleVariationMinMax and then plays an idle variation.
        /// </summary>
        private IEnumerator IdleVariationRoutine() {
            while (true) {
                var randomWaitSec = UnityEngine.Random.Range(idleVariationMinMax.x, idleVariationMinMax.y);
                yield return new WaitForSeconds(randomWaitSec);
                anim.RunIdleVariation();
            }
        }

        private void TryDetectEntity() {
            if (isStunned || isDead || isProcessingMyTurn) {
                return;
            }

            if (detector.TryDetect(out Player player)) {
                OnEntityDetected(player);
            }
        }

        private void OnEntityDetected(IEntity entity) {
            if (isStunned || isDead || entity.isDead || isProcessingMyTurn) {
                return;
            }

            switch (entity) {
                case Player player:
                    AttackPlayer(player);
                    break;
            }
        }

        /// <summary>
        /// The player dies whatever the range; only the animation and event differ. With no
        /// neighbour tile holding the player, it plays a shot and reports a ranged Forward attack;
        /// otherwise it plays a melee strike whose side comes from the player's facing relative to
        /// this entity.
        /// </summary>
        private void AttackPlayer(Player player) {
            if (player.isDead || isStunned || isDead) {
                return;
            }

            RotateToEnemy(player);
            player.DieByShot();
            if (GetTile()
                .GetNeighbors()
                .All(t => !t.GetObject<Player>())) {
                anim.AttackShoot();
                shotSpashGameObject.SetActive(true);
                Observable
                    .TimerFrame(15)
                    .Subscribe((_ => { shotSpashGameObject.SetActive(false); }));
                OnAttackPlayer?.Invoke(player, true, Direction.Forward);
            }
            else { // the player is near to me
                // Picks the local axis that points at the adjacent player: right or left when the
                // detector finds the player on that side, otherwise forward.
                Vector3 newForward;
                var playerForward = player.transform.forward;
                if (detector.GetEntityFromDirection<Player>(Direction.Right))
                {
                    newForward = transform.right;
                }
                else if (detector.GetEntityFromDirection<Player>(Direction.Left))
                {
                    newForward = -transform.right;
                }
                else
                {
                    newForward = transform.forward;
                }
                // Quarter turns from newForward to the player's forward. For example, newForward
                // (0,0,1) and player forward (1,0,0) give +90 degrees, which is 1, and so a Right
                // strike; opposite facings give ±180, which is ±2.
                var angle = Mathf.RoundToInt(Vector3.SignedAngle(newForward, playerForward, Vector3.up) / 90f);

                // Same or opposite facing both count as a forward strike.
                switch (angle) {
                    case 0:
                    case -2:
                    case 2:
                        anim.AttackMelee(HumanRangedAnimation.AttackDirection.Forward);
                        OnAttackPlayer?.Invoke(player, false, Direction.Forward);
                        break;

                    case -1:
                        anim.AttackMelee(HumanRangedAnimation.AttackDirection.Left);
                        OnAttackPlayer?.Invoke(player, false, Direction.Left);
                        break;

                    case 1:
                        anim.AttackMelee(HumanRangedAnimation.AttackDirection.Right);
                        OnAttackPlayer?.Invoke(player, false, Direction.Right);
                        break;
                }
            }
        }

        /// <summary>
        /// Tweens over 0.3 s to the angles GetEuler returns for the enemy's position.
        /// </summary>
        private void RotateToEnemy(IEntity enemy) {
            var newRot = GetEuler(enemy.position);
            transform.DORotate(newRot, 0.3f);
        }

        /// <summary>
        /// Observable.Create defers every check until subscription. A dead entity completes at
        /// once, and a stunned one spends the turn counting down its stun. Any other turn marks
        /// itself as processing, fetches the loop, recomputes nextTurn and runs the fitting
        /// coroutine; DoOnTerminate clears the flag on completion or error.
        /// </summary>
        public override IObservable<Unit> ProcessTurn() {
            return Observable.Create<Unit>(observer => {
                    if (isDead) {
                        return Observable.ReturnUnit().Subscribe(observer);
                    }

                    if (isStunned) {
                        // With Stun's count of 3, the decrements give 2, 1, then 0, and the stun
                        // animation and icon clear on the call that reaches 0.
                        if ((stunCount -= 1) <= 0) {
                            anim.Stunned(false);
                            icons.ShowStunIcon(false);
                        }

                        return Observable.ReturnUnit().Subscribe(observer);
                    }

                    isProcessingMyTurn = true;

                    var loop = brainLoop.GetLoop();
                    // Recomputed before the coroutine starts, so GetVisibleTiles during this turn
                    // uses the pose the turn ends on.
                    nextTurn = skipTurn.CalculateNextTurn();
                    if (gotShotLastTurn) {
                        gotShotLastTurn = false;
                        return Observable.FromCoroutine(() => RunLoopAfterGetShot(loop))
                            .Subscribe(observer);
                    }

                    // Walk loops are not run: an error is logged and the turn completes without
                    // acting.
                    if (loop.loopType == Loop.Type.Walk) {
                        Debug.LogError("Esse humano pode somente rotacionar", this);
                        return Observable.ReturnUnit().Subscribe(observer);
                    }

                    OnInteracted?.Invoke();
                    return Observable.FromCoroutine(() => RunLoop(loop))
                        .Subscribe(observer);
                })
                .DoOnTerminate(() => {
                    isProcessingMyTurn = false;
                    Debug.Log("onTerminate", this);
                });
        }

        /// <summary>
        /// Works like RunLoop but plays the shot-reaction turn animations, waits 0.3 s instead of
        /// 0.5 s and does not snap the heading. A loop that is not a rotation plays the reaction in
        /// place, and a 180 loop logs an error and ends without touching prevTurnData.
        /// </summary>
        private IEnumerator RunLoopAfterGetShot(Loop loop) {
            if (detector.TryDetect(out Player playerInstance)) {
                AttackPlayer(playerInstance);
                yield break;
            }

            if (loop.loopType == Loop.Type.Rotate) {
                switch (loop.rotateDirection) {
                    case Loop.RotateDirection._180:
                        Debug.LogError("Esse humano não pode girar 180 graus");
                        yield break;
                    case Loop.RotateDirection.Left:
                        anim.TurnLeftWithShotReaction();
                        break;
                    case Loop.RotateDirection.Right:
                        anim.TurnRightWithShotReaction();
                        break;
                }

                yield return new WaitForSeconds(0.3f);
                // Records the finished pose so the next skip-turn calculation starts from it.
                skipTurn.prevTurnData = nextTurn;
                if (detector.TryDetect(out playerInstance)) {
                    AttackPlayer(playerInstance);
                }

                yield break;
            }

            skipTurn.prevTurnData = nextTurn;
            anim.ShotReactionWithoutTurn();
        }

        /// <summary>
        /// Attacks at once if the player is already detected. Otherwise only Left and Right
        /// rotations act: it plays the turn, waits 0.5 s, snaps the heading, records the pose and
        /// checks detection again from the new facing.
        /// </summary>
        private IEnumerator RunLoop(Loop loop) {
            if (detector.TryDetect(out Player playerInstance)) {
                AttackPlayer(playerInstance);
                yield break;
            }

            if (loop.loopType != Loop.Type.Rotate) {
                if (loop.loopType == Loop.Type.Walk) {
                    Debug.LogError("HumanoRanged não pode andar");
                }
                yield break;
            }
            switch (loop.rotateDirection) {
                case Loop.RotateDirection._180:
                    Debug.LogError("Esse humano não pode girar 180 graus");
                    yield break;
                case Loop.RotateDirection.Left:
                    anim.TurnLeft();
                    break;
                case Loop.RotateDirection.Right:
                    anim.TurnRight();
                    break;
            }
            yield return new WaitForSeconds(0.5f);
            // Rounds yaw to the nearest multiple of 90, for example 267.8 to 270, so detection and
            // later turns use an exact grid heading.
            transform.eulerAngles = transform.eulerAngles.WithY(Mathf.RoundToInt(transform.eulerAngles.y / 90f) * 90);
            skipTurn.prevTurnData = nextTurn;
            if (detector.TryDetect(out playerInstance)) {
                AttackPlayer(playerInstance);
            }
        }

        [DisableInEditorMode, Button]
        private void _ProcessTurn() {
            ProcessTurn().Subscribe();
        }

        /// <summary>
        /// A dead entity sees nothing; otherwise tiles come from nextTurn's pose and are cached for
        /// the alert check.
        /// </summary>
        public override Tile[] GetVisibleTiles() {
            if (isDead) {
                return new Tile[] { };
            }

            lastVisibleTiles = CalculateVisibleTiles(nextTurn.position, nextTurn.forward);
            return lastVisibleTiles;
        }


        /// <summary>
        /// The count is set at once, while the stun animation and icon appear after 0.6 s.
        /// </summary>
        public override void Stun() {
            stunCount = 3;
            Observable
                .Timer(TimeSpan.FromSeconds(0.6f))
                .Subscribe(_ => {
                    anim.Stunned(true);
                    icons.ShowStunIcon(true);
                })
                .AddTo(this);
        }

        [ButtonGroup("death"), DisableInEditorMode]
        public override void GetShot() {
            if (selfHelmetGameObject.activeSelf) {
                dropedHelmet = Instantiate(helmetPrefab, transform.position, transform.rotation);
                selfHelmetGameObject.SetActive(false);
                gotShotLastTurn = true;
                return;
            }

            isDead = true;
            var direction = GetAllValidFallDirections().Random();
            anim.DieShot(direction);
            OnDie?.Invoke(DeathType.Shot);
        }

        [ButtonGroup("death"), DisableInEditorMode]
        public override void DieBySuffocated() {
            base.DieBySuffocated();
            anim.DieSuffocated();
            OnDie?.Invoke(DeathType.Suffocated);
        }

        /// <summary>
        /// OnDie fires at once, and the fall animation follows 0.75 s later.
        /// </summary>
        public override void DieByKnife() {
            base.DieByKnife();
            OnDie?.Invoke(DeathType.Knife);
            Observable
                .Timer(TimeSpan.FromSeconds(0.75f))
                .Subscribe(_ => {
                    var direction = GetAllValidFallDirections().Random();
                    anim.DieShot(direction);
                })
                .AddTo(this);
        }

        public override void DieByZombie(global::Zombie zombie) {
            base.DieByZombie(zombie);
            isDead = true;
            anim.DieZombie();
            // Turns toward the zombie about the Y axis only.
            transform.DOLookAt(zombie.position, 0.3f, AxisConstraint.Y);
            OnDie?.Invoke(DeathType.Zombie);
        }

        /// <summary>
        /// These keys must match the ones OnRewindTurn reads back.
        /// </summary>
        protected override void OnStoreTurnData(Hashtable hashtable) {
            base.OnStoreTurnData(hashtable);
            hashtable["helmetEnabled"] = selfHelmetGameObject.activeSelf;
            hashtable["stunCount"] = stunCount;
            SaveTurnUtility.SaveAnimationData(hashtable, animator);
        }

        protected override void OnRewindTurn(Hashtable hashtable) {
            base.OnRewindTurn(hashtable);
            selfHelmetGameObject.SetActive((bool) hashtable["helmetEnabled"]);
            stunCount = (int) hashtable["stunCount"];
            // A helmet restored to the head means the dropped copy from the shot no longer
            // belongs.
            if (selfHelmetGameObject.activeSelf) {
                if (dropedHelmet != null) {
                    Destroy(dropedHelmet.gameObject);
                }
            }

            skipTurn.Save();
            // All icons are cleared, and only the stun icon is shown again to match the restored
            // stun state.
            icons.HideAll();
            icons.ShowStunIcon(isStunned);
            SaveTurnUtility.RestoreAnimationState(hashtable, animator);
        }

        /// <summary>
        /// Resets the animator bindings and rebuilds onExitAnimation from the behaviours present
        /// after the rebind.
        /// </summary>
        private void RebindAnimator() {
            anim.animator.Rebind();
            onExitAnimation = this.anim
                .animator
                .GetBehaviours<ObservableStateMachineTrigger>()
                .Select(trigger => trigger.OnStateExitAsObservable())
                .Merge();
        }

        [Button, DisableInEditorMode]
        public override bool SkipTurnAnimation()
        {
            if (isDead) {
                return true;
            }
            RebindAnimator();
            var skipData = skipTurn.CalculateNextTurn();
            transform.position = skipData.position;
            transform.eulerAngles = skipData.eulerAngles;
            if (skipData.shouldKillPlayer)
            {
                AttackPlayer(skipData.playerInstance);
            }

            skipTurn.prevTurnData = skipData;
            return !skipData.shouldKillPlayer;
        }

        /// <summary>
        /// hasRangedAttack is true for a shot and false for a melee strike; direction is the strike
        /// side, or Forward for shots.
        /// </summary>
        public delegate void AttackPlayerDelegate(Player player, bool hasRangedAttack, Direction direction);
    }
}
