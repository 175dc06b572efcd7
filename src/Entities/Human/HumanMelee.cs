/*
 * A grid-based melee enemy that acts once per turn. Depending on its state it counts down a stun,
 * chases toward a predicted position, or plays the next brain-loop step (walk, rotate or idle),
 * and it kills the player when standing next to them. Detection runs at start and again whenever
 * the move signal fires. The alert icon also previews whether the player's planned waypoints cross
 * the tiles it last reported as visible. ProcessTurn returns an observable that completes when the
 * turn's motion ends. SkipTurnAnimation jumps straight to the skip-turn prediction held in
 * nextTurn, and the store/rewind overrides save and restore alert, stun and detection state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Entities.Human.Animation;
using Entities.Human.SkipTurn;
using Extensions;
using Sirenix.OdinInspector;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

namespace Entities.Human
{
    [RequireComponent(typeof(Detector))]
    [RequireComponent(typeof(HumanMeleeAnimation))]
    [RequireComponent(typeof(HumanMeleeSkipTurn))]
    public class HumanMelee : Human_V2
    {
        private HumanMeleeAnimation anim;
        private EntityMovementStateMachine entityMovement;

        /// <summary>
        /// Seconds to wait between idle variation animations: x is the minimum and y the maximum of
        /// the random wait, both limited to 0–60 by the slider.
        /// </summary>
        [SerializeField, MinMaxSlider(0, 60f)]
        private Vector2 idleVariationMinMax = new Vector2(10f, 30f);
        
        [Inject]
        private Player player;
        [Inject]
        private EntityMoveSignal entityMoveSignal;

        public event DeathDelegate OnDie;
        /// <summary>
        /// Raised after the enemy has killed the player, with the side the blow came from as seen
        /// by the enemy.
        /// </summary>
        public event AttackPlayerDelegate OnAttackPlayer;
        public event Action OnDetectPlayer;

        /// <summary>
        /// Set when the player is seen but not adjacent. While set, GetVisibleTiles uses the
        /// predicted nextTurn pose and ProcessTurn chases. Cleared when a chase ends with no player
        /// beside the enemy, or overwritten from the prediction in SkipTurnAnimation.
        /// </summary>
        [ShowInInspector, ReadOnly, TitleGroup("Debug")]
        public bool inAlert { get; private set; }

        [ShowInInspector, ReadOnly, TitleGroup("Debug")]
        public bool isWalking { get; private set; }

        /// <summary>
        /// Set on the first alerted turn. Once it is true and the alert has ended, ProcessTurn ends
        /// every turn without patrolling.
        /// </summary>
        [ShowInInspector, ReadOnly, TitleGroup("Debug")]
        public bool hasPlayerFoundOnce { get; private set; }

        /// <summary>
        /// Centre of the tile the player stood on when last seen, or the predicted seek point after
        /// a skip. The gizmo treats Vector3.zero as unset.
        /// </summary>
        [ShowInInspector, ReadOnly, TitleGroup("Debug")]
        public Vector3 playerLastDetectedPoint { get; set; }

        public override event Action OnInteracted;

        public HumanMeleeSkipTurn skipTurn { get; private set; }

        /// <summary>
        /// Predicted pose and outcome of the coming turn from skipTurn. It is seeded with the
        /// current pose in Start, so vision has a pose before the first turn.
        /// </summary>
        [ShowInInspector, HideInEditorMode]
        public SkipTurnData nextTurn { get; private set; }

        /// <summary>
        /// Cache of the last GetVisibleTiles result, read by the waypoint preview in Start. It
        /// stays null until tiles are first requested, and the preview then shows no alert.
        /// </summary>
        private Tile[] lastVisibleTiles;
        /// <summary>
        /// True from the start of a processed turn until its termination. While true, only the
        /// player's moves trigger re-detection, so the enemy's own move signals are ignored.
        /// </summary>
        private bool isProcessingTurn;
        
        protected override void Awake()
        {
            base.Awake();

            anim = GetComponent<HumanMeleeAnimation>();
            skipTurn = GetComponent<HumanMeleeSkipTurn>();
        }

        protected override void Start()
        {
            base.Start();

            // On every change to the player's waypoint count, shows the alert icon if any waypoint
            // lies on a tile this enemy last saw, and hides it otherwise. A count of 0 always
            // hides it. Dead or stunned enemies ignore changes and leave the icon as it is.
            player.waypointList.ObserveCountChanged()
                .Where(_ => !isDead && !isStunned)
                .Select(count =>
                {
                    return count > 0 && lastVisibleTiles != null &&
                        player.waypointList.Any(tile => lastVisibleTiles.Contains(tile));
                })
                .Subscribe(playerWillBeDetected => { icons.ShowAlertIcon(playerWillBeDetected); })
                .AddTo(this);

            // The movement behaviour sits on the animator's state machine and needs the signal
            // handed to it. It is fetched again after every Rebind in SkipTurnAnimation and
            // OnRewindTurn.
            entityMovement = anim.animator.GetBehaviour<EntityMovementStateMachine>();
            entityMovement.entityMoveSignal = entityMoveSignal;
            
            // detect player
            if (detector.TryDetect(out Player _))
            {
                // Covers a player who is already in view when the level starts.
                PlayerDetected();
            }

            // Re-checks sight after an entity moves, because a move can bring the player into
            // view.
            entityMoveSignal.AsObservable
                .Where(entity => !isProcessingTurn || entity is Player)
                .Subscribe(_ =>
                {
                    if (detector.TryDetect(out Player _))
                    {
                        PlayerDetected();
                    }
                })
                .AddTo(this);

            StartCoroutine(IdleVariationRoutine());

            nextTurn = new SkipTurnData(transform.position, transform.eulerAngles, this);
        }

        /// <summary>
        /// Loops for the life of the object. When alerted it skips the variation for that cycle but
        /// keeps waiting, so variations resume once the alert drops.
        /// </summary>
        private IEnumerator IdleVariationRoutine()
        {
            while (true)
            {
                float randomWaitSec = Random.Range(idleVariationMinMax.x, idleVariationMinMax.y);
                yield return new WaitForSeconds(randomWaitSec);

                if (inAlert) continue;

                anim.OnIdleVariation();
            }
        }

        public override Tile[] GetVisibleTiles()
        {
            // A dead or stunned enemy sees nothing, which also turns off the waypoint preview.
            if (isDead || isStunned) return new Tile[] { };

            if (inAlert)
            {
                // When alerted, vision is taken from where the chase will end rather than from the
                // current pose.
                lastVisibleTiles = CalculateVisibleTiles(nextTurn.position, nextTurn.forward);
                return lastVisibleTiles;
            }

            lastVisibleTiles = CalculateVisibleTiles(transform.position, transform.forward);
            return lastVisibleTiles;
        }

        /// <summary>
        /// Kills at once if the player is on a neighbouring tile. Otherwise it enters alert and
        /// records the player's tile. The detect animation plays only on the change into alert,
        /// while OnDetectPlayer fires on every detection.
        /// </summary>
        private void PlayerDetected()
        {
            if (isStunned || player.isDead || isDead) return;

            icons.ShowAlertIcon(true);

            if (CanAttackPlayer())
            {
                OnDetectPlayer?.Invoke();
                AttackPlayer(player);
            }
            else
            {
                if (!inAlert)
                {
                    inAlert = true;
                    anim.OnDetectEnemy(EnemyDetectedDirection.Forward);
                }

                playerLastDetectedPoint = Tile.GetTileAtPoint(player.position).position;

                OnDetectPlayer?.Invoke();
            }
        }

        /// <summary>
        /// Returns true whenever the detector sees the player, even if PlayerDetected then returns
        /// early because someone is dead or stunned.
        /// </summary>
        private bool TryDetectPlayer()
        {
            if (detector.TryDetect(out Player player))
            {
                PlayerDetected();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Chooses a reference facing: toward an entity on the right if there is one, else on the
        /// left, else straight ahead. It then compares the player's facing with that reference in
        /// quarter turns to pick the attack animation and how the player dies.
        /// </summary>
        private void AttackPlayer(Player player)
        {
            if (player == null || player.isDead || isDead || isStunned) return;

            Vector3 enemyForward;
            var entityOnRight = detector.GetEntityFromDirection(Direction.Right);
            var entityOnLeft = detector.GetEntityFromDirection(Direction.Left);

            if (entityOnRight != null)
            {
                enemyForward = transform.right;
            }
            else if (entityOnLeft != null)
            {
                enemyForward = -transform.right;
            }
            else
            {
                enemyForward = transform.forward;
            }

            // The turn toward the player runs over 0.2s and is not awaited. The side test below
            // uses the facing computed before this turn.
            Vector3 euler = GetEuler(position, player.position);

            transform.DORotate(euler, 0.2f);
            var playerForward = player.transform.forward;
            // Signed quarter turns from the reference facing to the player's facing. Example:
            // reference +z and player facing −z gives 180/90 = 2, so Forward (face to face).
            // Player facing +x gives +90, so 1 and Right. Player facing +z gives 0, so Backward:
            // the enemy is behind the player, and the player dies by suffocation.
            int angle = Mathf.RoundToInt(Vector3.SignedAngle(enemyForward, playerForward, Vector3.up) / 90f);
            AttackDirection attackDirection = AttackDirection.Forward;
            switch (angle)
            {
                case -2:
                case 2:
                    attackDirection = AttackDirection.Forward;
                    break;
                case -1:
                    attackDirection = AttackDirection.Left;
                    break;
                case 1:
                    attackDirection = AttackDirection.Right;
                    break;
                case 0:
                    attackDirection = AttackDirection.Backward;
                    break;
            }

            if (player.isDead)
            {
                return;
            }

            anim.Attack(attackDirection);
            if (attackDirection == AttackDirection.Backward)
            {
                player.DieByHumanSuffocated();
            }
            else
            {
                player.DieByHumanHit();
            }

            switch (attackDirection)
            {
                case AttackDirection.Left:
                    OnAttackPlayer?.Invoke(player, Direction.Left);
                    break;
                case AttackDirection.Right:
                    OnAttackPlayer?.Invoke(player, Direction.Right);
                    break;
                case AttackDirection.Forward:
                    OnAttackPlayer?.Invoke(player, Direction.Forward);
                    break;
                case AttackDirection.Backward:
                    OnAttackPlayer?.Invoke(player, Direction.Backward);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Standing on a breakable tile with more than one break step left blocks the attack.
        /// Otherwise the result is true if any neighbouring tile holds the player.
        /// </summary>
        public bool CanAttackPlayer()
        {
            var enemyTile = GetTile();

            if (enemyTile is BreakableTile breakableTile && breakableTile.breakSteps > 1)
            {
                return false;
            }

            var playerNeighbourTile = enemyTile.GetNeighbors().FirstOrDefault(y => y.GetObject<Player>());
            return playerNeighbourTile != null;
        }

        /// <summary>
        /// Looks one unit ahead along the facing. It fails when there is no tile or a wall lies
        /// between. An interactable on the tile decides by canJoinTile and takes priority over the
        /// breakable check. A fully broken breakable tile blocks, and any other tile allows the
        /// move.
        /// </summary>
        public bool CanWalk()
        {
            Vector3 nextTilePoint = transform.position + transform.forward;
            var nextTile = Tile.GetTileAtPoint(nextTilePoint);

            if (nextTile == null || HasWall(transform.position, nextTile.position))
            {
                return false;
            }

            if (nextTile.TryGetInteractable(out Interactables.IInteractable interactable))
            {
                return interactable.canJoinTile;
            }

            if (nextTile is BreakableTile breakable)
            {
                return !breakable.isFullyBreaked;
            }

            return true;
        }

        /// <summary>
        /// An inactive object finishes its turn at once. Otherwise the checks run lazily at
        /// subscription, in this order: dead, stunned, alerted chase, found-once rest, blocked
        /// walk, and finally a brain-loop step.
        /// </summary>
        public override IObservable<Unit> ProcessTurn()
        {
            if (!gameObject.activeSelf)
            {
                return Observable.ReturnUnit();
            }
            
            return Observable.Create<Unit>(observer =>
                {
                    if (isDead)
                    {
                        return Observable.ReturnUnit().Subscribe(observer);
                    }

                    // Set only after the dead check, so the cleanup in DoOnTerminate runs only for
                    // turns that actually started.
                    isProcessingTurn = true;
                    icons.ShowQuestionMarkIcon(false);
                    icons.ShowAlertIcon(false);

                    if (isStunned)
                    {
                        // Each stunned turn uses up one count. With the 3 set by Stun, the visuals
                        // clear on the third stunned turn. Every stunned turn ends without moving.
                        stunCount--;
                        if (stunCount <= 0)
                        {
                            icons.ShowStunIcon(false);
                            anim.Stunned(false);
                        }

                        return Observable.ReturnUnit().Subscribe(observer);
                    }

                    if (inAlert)
                    {
                        // The chase target comes from the skip-turn prediction, so the real move
                        // and a skipped turn land on the same tile.
                        nextTurn = skipTurn.CalculateNextTurn();

                        hasPlayerFoundOnce = true;

                        // If the player is straight ahead in the current facing, or the "detected"
                        // animation is still playing, the enemy waits 0.2s before running so the
                        // reaction shows. Death is checked again after the wait.
                        if (detector.DetectWithoutTransform<Player>(Direction.Forward, float.PositiveInfinity,
                            transform.position, transform.forward) != null ||
                            anim.animator.GetCurrentAnimatorStateInfo(0).IsTag("detected"))
                        {
                            return
                                Observable
                                    .Timer(TimeSpan.FromSeconds(0.2f))
                                    .ContinueWith(_ =>
                                    {
                                        return isDead
                                                   ? Observable.ReturnUnit()
                                                   : Observable.FromCoroutine(ChasePlayerRoutine);
                                    })
                                    .Subscribe(observer);
                        }
                        else
                        {
                            return Observable.FromCoroutine(ChasePlayerRoutine).Subscribe(observer);
                        }
                    }
                    else if (hasPlayerFoundOnce)
                    {
                        return Observable.ReturnUnit().Subscribe(observer);
                    }
                    else if (brainLoop.currentLoop.loopType == Loop.Type.Walk && !CanWalk())
                    {
                        icons.ShowQuestionMarkIcon(true);
                        return Observable.ReturnUnit().Subscribe(observer);
                    }

                    Loop loop = brainLoop.GetLoop();

                    nextTurn = skipTurn.CalculateNextTurn();

                    // Fired only on turns that run a brain-loop step, after nextTurn has been
                    // recalculated.
                    OnInteracted?.Invoke();

                    return RunLoopRoutine(loop).Subscribe(observer);
                })
                .DoOnTerminate(() =>
                {
                    // Runs on completion or error. It resets walking and running and pins the
                    // movement target to the current position, so the behaviour holds where the
                    // enemy ended up.
                    if (!isProcessingTurn) return;
                    isProcessingTurn = false;
                    isWalking = false;
                    anim.isRunning = false;

                    if (entityMovement != null)
                    {
                        entityMovement.targetPosition = transform.position;
                    }
                    else
                    {
                        Debug.LogException(new NullReferenceException(nameof(entityMovement)), gameObject);
                    }
                });
        }

        /// <summary>
        /// Runs to the predicted position and waits for the movement behaviour to report
        /// completion. If the enemy dies or the move is cancelled, it resets and stops. After
        /// arriving it attacks an adjacent player, or turns a quarter toward a player on either
        /// side and stays alerted, or drops the alert after 0.8s.
        /// </summary>
        private IEnumerator ChasePlayerRoutine()
        {
            if (isDead) yield break;

            entityMovement.targetPosition = nextTurn.position;
            anim.BeginRun();

            var movementRoutine = entityMovement
                .OnCompletedAsObservable()
                .Do(_ => { anim.isRunning = false; }).
                ToYieldInstruction();

            isWalking = true;
            while (!movementRoutine.IsDone)
            {
                if (isDead || movementRoutine.IsCanceled)
                {
                    // Disposing the wait and pinning the target to the current position stops the
                    // run where the enemy stands.
                    movementRoutine.Dispose();

                    isWalking = false;
                    anim.isRunning = false;
                    entityMovement.targetPosition = transform.position;

                    yield break;
                }

                yield return null;
            }
            isWalking = false;

            if (isDead) yield break;

            Player player;
            if (detector.TryDetect(out player) && CanAttackPlayer())
            {
                AttackPlayer(player);
            }
            else if (detector.TryGetEntityFromDirection(Direction.Left, out player))
            {
                anim.OnDetectEnemy(EnemyDetectedDirection.Forward);

                var playerPosition = player.position;
                icons.ShowAlertIcon(true);

                // rotate to left
                Quaternion rotToLeft = transform.rotation * Quaternion.AngleAxis(-90, Vector3.up);
                yield return transform.DORotate(rotToLeft.eulerAngles, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
                // Snaps the yaw to the nearest multiple of 90 to remove tween drift. Example: 89.6
                // / 90 rounds to 1, which gives 90.
                transform.eulerAngles = transform.eulerAngles.WithY(Mathf.RoundToInt(transform.eulerAngles.y / 90f) * 90);

                playerLastDetectedPoint = playerPosition;
                // Stores this turn's prediction as the base for skipTurn's next calculation.
                skipTurn.prevTurnData = nextTurn;
            }
            else if (detector.TryGetEntityFromDirection(Direction.Right, out player))
            {
                anim.OnDetectEnemy(EnemyDetectedDirection.Forward);
                var playerPosition = player.position;
                icons.ShowAlertIcon(true);

                // rotate to right
                Quaternion rotToRight = transform.rotation * Quaternion.AngleAxis(90, Vector3.up);
                yield return transform.DORotate(rotToRight.eulerAngles, 0.3f).SetEase(Ease.Linear).WaitForCompletion();
                transform.eulerAngles = transform.eulerAngles.WithY(Mathf.RoundToInt(transform.eulerAngles.y / 90f) * 90);

                playerLastDetectedPoint = playerPosition;
                skipTurn.prevTurnData = nextTurn;
                anim.inAlert = true;
            }
            else
            {
                anim.inAlert = false;
                // Drops the alert animation first, waits 0.8s, then squares the facing and ends
                // the alert.
                yield return new WaitForSeconds(0.8f);
                transform.eulerAngles = transform.eulerAngles.WithY(Mathf.RoundToInt(transform.eulerAngles.y / 90f) * 90);
                inAlert = false;
            }
        }

        /// <summary>
        /// Detection runs first, and a detected player ends the turn without moving. Idle ends
        /// immediately. Walk and rotate start their animation and finish at whichever comes first:
        /// exit from a state tagged "turn" or "walk", or a 0.5s timer. A turn therefore lasts at
        /// most about 0.5s after its animation starts.
        /// </summary>
        private IObservable<Unit> RunLoopRoutine(Loop loop)
        {
            return Observable.Create<Unit>(observer =>
                {
                    if (TryDetectPlayer())
                    {
                        return Observable.ReturnUnit().Subscribe(observer);
                    }

                    switch (loop.loopType)
                    {
                        case Loop.Type.Idle:
                            return Observable.ReturnUnit().Subscribe(observer);
                        case Loop.Type.Walk:
                            anim.Walk();
                            break;
                        case Loop.Type.Rotate:
                            switch (loop.rotateDirection)
                            {
                                case Loop.RotateDirection.Left:
                                    anim.TurnLeft();
                                    break;
                                case Loop.RotateDirection.Right:
                                    anim.TurnRight();
                                    break;
                                case Loop.RotateDirection._180:
                                    anim.Turn180();
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }

                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    IObservable<Unit> turnStateObservable = animator
                        .OnStateExitAsObservable()
                        .First(s => s.StateInfo.IsTag("turn") || s.StateInfo.IsTag("walk"))
                        .AsUnitObservable();

                    IObservable<Unit> timerObservable = Observable.Timer(TimeSpan.FromSeconds(0.5f)).AsUnitObservable();

                    return Observable.Merge(timerObservable, turnStateObservable)
                        .First()
                        .Do(_ =>
                        {
                            // After the step, the facing is squared to 90°. The move signal lets
                            // other entities re-check sight, then this enemy looks again and
                            // stores the prediction as the base for the next one.
                            transform.eulerAngles = transform.eulerAngles.WithY(Mathf.RoundToInt(transform.eulerAngles.y / 90f) * 90);
                            entityMoveSignal.Fire(this);
                            TryDetectPlayer();

                            skipTurn.prevTurnData = nextTurn;
                        })
                        .AsUnitObservable()
                        .Subscribe(observer);
                });
        }

        /// <summary>
        /// Stun lasts three of this enemy's turns, and its visuals appear after a 0.6s delay.
        /// </summary>
        public override void Stun()
        {
            stunCount = 3;
            Observable.Timer(TimeSpan.FromSeconds(0.6f)).Subscribe(_ =>
            {
                anim.Stunned(true);
                icons.ShowStunIcon(true);
            }).AddTo(this);
        }

        public override void GetShot()
        {
            Die();
            // With the detector off, later move signals can no longer trigger detection.
            detector.enabled = false;

            // The body falls in a random direction chosen from the valid ones.
            Direction randomDirection = GetAllValidFallDirections().Random();
            anim.GotShot(randomDirection);
            OnDie?.Invoke(DeathType.Shot);
        }

        protected override void Die()
        {
            base.Die();
            icons.HideAll();
        }

        public override void DieBySuffocated()
        {
            Die();
            anim.DieSuffocated();
            detector.enabled = false;


            OnDie?.Invoke(DeathType.Suffocated);
        }

        public override void DieByKnife()
        {
            Die();
            OnDie?.Invoke(DeathType.Knife);
            // The death is reported at once, and the fall animation follows 0.75s later. The timer
            // is tied to this object's lifetime.
            Observable.Timer(TimeSpan.FromSeconds(0.75f))
                .Subscribe(_ =>
                {
                    Direction randomDirection = GetAllValidFallDirections().Random();

                    anim.GotShot(randomDirection);
                })
                .AddTo(this);
        }

        public override void DieByZombie(Zombie zombie)
        {
            Die();
            anim.DieZombie();
            // Turns to face the zombie on the horizontal plane only, over 0.3s.
            transform.DOLookAt(zombie.position, 0.3f, AxisConstraint.Y);
            OnDie?.Invoke(DeathType.Zombie);
        }

        public override void DieByFallOnHole()
        {
            Die();
            anim.DieFallingHole();
            OnDie?.Invoke(DeathType.FallInHole);
        }

        /// <summary>
        /// Inspector button that runs one turn by hand in play mode.
        /// </summary>
        [Button, DisableInEditorMode]
        private void _ProcessTurn()
        {
            ProcessTurn().Subscribe().AddTo(this);
        }

        private void OnDrawGizmosSelected()
        {
            // Vector3.zero counts as "never detected", so no line is drawn.
            if (playerLastDetectedPoint == Vector3.zero) return;

            Gizmos.color = Color.red;
            Gizmos.DrawLine(transform.position, playerLastDetectedPoint);
            DebugExtension.DrawPoint(playerLastDetectedPoint, 1f);
        }

        /// <summary>
        /// Applies the predicted turn at once without animation. It rebinds the animator,
        /// re-fetches the movement behaviour, teleports to nextTurn, then sets alert and the seek
        /// point from the prediction. It returns false when the prediction says the player dies
        /// this turn, whether or not the attack ran.
        /// </summary>
        [Button, DisableInEditorMode]
        public override bool SkipTurnAnimation()
        {
            if (isDead) return true;
            anim.animator.Rebind();
            isWalking = false;
            entityMovement = anim.animator.GetBehaviour<EntityMovementStateMachine>();
            entityMovement.entityMoveSignal = entityMoveSignal;
            entityMovement.targetPosition = transform.position;

            nextTurn = skipTurn.CalculateNextTurn();

            transform.position = nextTurn.position;
            transform.eulerAngles = nextTurn.eulerAngles;

            // Other listeners run on the move signal, so death is checked again afterwards.
            entityMoveSignal.Fire(this);
            if (isDead) return true;

            if (inAlert)
            {
                // An enemy that was alerted but is predicted to lose the player jumps to the
                // "DontFound" state.
                if (!nextTurn.playerHasDetected)
                {
                    anim.animator.Play("DontFound");
                }
            }

            // The alert flags on this component and on the animation are both taken from the
            // prediction.
            anim.inAlert = inAlert = nextTurn.playerHasDetected;

            if (nextTurn.playerHasDetected)
            {
                if (!nextTurn.shouldKillPlayer)
                    anim.OnDetectEnemy(EnemyDetectedDirection.Forward);
            }

            if (nextTurn.playerHasDetected)
            {
                // Next position of the player
                playerLastDetectedPoint = nextTurn.meleeNextSeekPoint;

            }

            // The attack uses the player instance recorded in the prediction, and runs only if the
            // player is still alive.
            if (nextTurn.shouldKillPlayer && !player.isDead)
            {
                AttackPlayer(nextTurn.playerInstance);
            }

            skipTurn.prevTurnData = nextTurn;

            return !nextTurn.shouldKillPlayer;
        }

        /// <summary>
        /// Inactive objects store nothing. The keys must match those read in OnRewindTurn, because
        /// the rewind casts them directly.
        /// </summary>
        protected override void OnStoreTurnData(Hashtable hashtable)
        {
            if (!gameObject.activeSelf) return;
            
            base.OnStoreTurnData(hashtable);

            hashtable["inAlert"] = inAlert;
            hashtable["stunCount"] = stunCount;
            hashtable["playerLastDetectedPoint"] = playerLastDetectedPoint;
            hashtable["hasPlayerFoundOnce"] = hasPlayerFoundOnce;
            SaveTurnUtility.SaveAnimationData(hashtable, animator);
        }

        /// <summary>
        /// Restores the saved fields. It then saves skipTurn and recalculates nextTurn from the
        /// restored state, rebinds the animator only when alive, and reapplies the stored animation
        /// state. The movement behaviour is fetched again afterwards so it matches the animator.
        /// </summary>
        protected override void OnRewindTurn(Hashtable hashtable)
        {
            if (!gameObject.activeSelf) return;
            
            base.OnRewindTurn(hashtable);

            isWalking = false;
            inAlert = (bool) hashtable["inAlert"];
            
            stunCount = (int) hashtable["stunCount"];
            playerLastDetectedPoint = (Vector3) hashtable["playerLastDetectedPoint"];
            hasPlayerFoundOnce = (bool) hashtable["hasPlayerFoundOnce"];
            entityMovement = GetComponent<Animator>().GetBehaviour<EntityMovementStateMachine>();
            entityMovement.entityMoveSignal = entityMoveSignal;

            skipTurn.Save();
            nextTurn = skipTurn.CalculateNextTurn();

            icons.HideAll();
            // Icons are rebuilt from scratch, and only the stun icon returns, when the restored
            // state is stunned.
            icons.ShowStunIcon(isStunned);

            if (!isDead)
                anim.animator.Rebind();

            SaveTurnUtility.RestoreAnimationState(hashtable, animator);

            entityMovement = anim.animator.GetBehaviour<EntityMovementStateMachine>();
            entityMovement.entityMoveSignal = entityMoveSignal;
        }
        
        /// <summary>
        /// Turns each attack into a Unit, dropping the player and the direction. The handler is
        /// attached on subscribe and detached on dispose.
        /// </summary>
        public IObservable<Unit> OnAttackPlayerAsObservable()
        {
            return Observable.FromEvent<AttackPlayerDelegate, Unit>(
                e => (player, direction) => e(Unit.Default),
                e => OnAttackPlayer += e,
                e => OnAttackPlayer -= e);
        }
            
        public delegate void AttackPlayerDelegate(Player player, Direction direction);
    }
}
