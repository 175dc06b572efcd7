/*
 * Runs one grid-bound enemy that takes a turn when asked. ProcessTurn either skips the turn, only
 * counts down stun and eating, or runs the current ZombieLoop, and a Move at the head of a loop
 * can be split over several turns when the tiles ahead are blocked. Walks and turns are animator
 * triggers run in coroutines and wrapped as observables, and each one ends through EndTurn, which
 * counts down stun and eating and raises OnEndTurn. The planned pos and rot move ahead of the
 * transform while it animates. OnStoreTurnData saves them with every animator parameter, and
 * OnRewindTurn puts them back. Short side raycasts look for prey during moves, after turns and on
 * move or end-turn signals, and a hit goes to AttackEnemy.
 */
using System;
using System.Collections;
using DG.Tweening;
using Extensions;
using Interactables;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

    [SelectionBase]
    [RequireComponent(typeof(ZombieAnimation))]
    public class Zombie : Human, IInteractable, IEntity, IEnemy
    {
        /// <summary>
        /// Hashes the animator parameter names once so later calls pass ints, not strings. Each
        /// name must match a parameter in the controller.
        /// </summary>
        public static class AnimKeys
        {
            public static readonly int onTurnLeft = Animator.StringToHash("onTurnLeft");
            public static readonly int onTurnRight = Animator.StringToHash("onTurnRight");
            public static readonly int onTurn180 = Animator.StringToHash("onTurn180");
            public static readonly int onWalk = Animator.StringToHash("onWalk");
            public static readonly int walkIndex = Animator.StringToHash("walkIndex");
            public static readonly int isStuned = Animator.StringToHash("isStuned");
            public static readonly int onAttack = Animator.StringToHash("onAttack");
            public static readonly int onDie = Animator.StringToHash("onDie");
            public static readonly int isDead = Animator.StringToHash("isDead");
            public static readonly int deathType = Animator.StringToHash("deathType");
            public static readonly int deathFallDirection = Animator.StringToHash("death_fall_direction");
        }

        [Header("Turn setup")]
        [SerializeField] private bool waitForTrigger;
        /// <summary>
        /// Loops are run one per turn and cycle through currentBrainLoopIndex. When the array is
        /// empty, every turn just ends.
        /// </summary>
        public ZombieLoop[] brainLoop;

        [Space]
        public bool dieOnStart;

        [Space]
        public EventType disableAfterEvent = EventType.None;

        [Inject] private IGameIcons icons;
        [Inject] private Lazy<Inventory> inventoryLazy;

        public ZombieType zombieType =>
            m_zombieType;

        public bool alreadyInteracted =>
            isDead || isEating;
        public event Action OnEndTurn;
        public event Action OnInteracted;
        /// <summary>
        /// True only while dead.
        /// </summary>
        public bool canJoinTile => isDead;

        public bool isStunned =>
            stunCount > 0;

        /// <summary>
        /// True while a split Move still owes tiles. CountAvailableTilesToMove on another zombie
        /// then treats this one as an obstacle.
        /// </summary>
        public bool isBlockedByFromFreeMove =>
            remainTilesToMove > 0;

        /// <summary>
        /// AttackEnemy sets eatingCount to 3, and each EndTurn takes one off.
        /// </summary>
        public bool isEating =>
            eatingCount > 0;

        public bool inIdleAfterEat { get; private set; }

        [Sirenix.OdinInspector.Title("Interaction stuff")]
        [SerializeField] private GameObject interactionIcon;
        [SerializeField] private GameObject stunIcon;

        [CanBeNull]
        public ZombieLoop currentBrainLoop =>
            brainLoop.Length == 0 ? null : brainLoop[currentBrainLoopIndex];

        public Animator animator { get; private set; }
        [SerializeField] [Sirenix.OdinInspector.Title("Sound")]
        private AudioSource sfc;
        [SerializeField] private AudioSystem.AudioGroup walkClip;
        [SerializeField] private AudioClip attackClip;
        [SerializeField] private AudioClip dieClip;

        [SerializeField] private AudioSystem.ScriptableAudioGroup walkSound;
        [Sirenix.OdinInspector.Title("Misc")]
        [SerializeField] private ZombieType m_zombieType;
        private ZombieAnimation anim;
        /// <summary>
        /// True while MoveRoutine runs. AttackEnemy reads it to cut the walk short.
        /// </summary>
        private bool isMoving;
        private int currentBrainLoopIndex;
        private int stunCount;
        private int eatingCount;
        public Vector3 rot { get; private set; }
        public Vector3 pos { get; private set; }

        /// <summary>
        /// Only the debug _ProcessTurn sets this, and CancelMove disposes it.
        /// </summary>
        private IDisposable turnCancellation;
        private Collider collider;
        private bool runNextTurn;
        /// <summary>
        /// Tiles a blocked leading Move still owes. While it is above zero, the same loop's move is
        /// retried on later turns before the loop index moves on.
        /// </summary>
        private int remainTilesToMove;
        /// <summary>
        /// A per-zombie copy of walkSound made in Awake, which PlayWalkSound plays.
        /// </summary>
        private AudioSystem.ScriptableAudioGroup walkSoundInstance;
        [Inject] private EntityMoveSignal entityMoveSignal;
        [Inject] private PlayerEndTurnSignal playerEndTurnSignal;

        /// <summary>
        /// Caches components and takes pos and rot from the placed transform. The first SnapToGrid
        /// and the first saved turn then start from the scene placement.
        /// </summary>
        private void Awake()
        {
            walkSoundInstance = Instantiate(walkSound);
            collider = GetComponent<Collider>();
            animator = GetComponent<Animator>();
            anim = GetComponent<ZombieAnimation>();

            rot = transform.eulerAngles;
            pos = transform.position;
            if (interactionIcon) interactionIcon.SetActive(false);
            if (stunIcon) stunIcon.SetActive(false);
        }

        /// <summary>
        /// All setup below is skipped when PassInitialEvents returns false, so a removed or
        /// already-dead zombie never subscribes to the turn signals.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            // Parents the icon object to the zombie while keeping its world pose, so it follows
            // the zombie from then on.
            icons.transform.SetParent(transform, true);
            if (PassInitialEvents())
            {
                // Another entity's move or the end of the player's turn each gives the zombie a
                // chance to attack outside its own turn.
                entityMoveSignal += _ => TryDetectAndKillHuman();
                playerEndTurnSignal += () => TryDetectAndKillHuman();
                SnapToGrid();

                if (waitForTrigger)
                {
                    triggerObject.OnPlayerInteractAsObservable()
                        .Subscribe(_ => { runNextTurn = true; })
                        .AddTo(this);
                    // Shows the question mark at once if the first loop starts with a Move that is
                    // already blocked.
                    CheckAndShowIfIsBlocked();
                }

                if (dieOnStart)
                {
                    Die(null, ZombieDeathType.Gas);
                }
            }
        }

        /// <summary>
        /// Shown in the inspector only when waitForTrigger is set.
        /// </summary>
        [SerializeField, Sirenix.OdinInspector.ShowIf(nameof(waitForTrigger), true)]
        private Interactable triggerObject;

        /// <summary>
        /// In play mode, draws a line from the animated transform to the planned pos, showing how
        /// far the motion lags the plan.
        /// </summary>
        private void OnDrawGizmos()
        {
            if (!Application.isPlaying) return;
            Gizmos.color = Color.green;
            Gizmos.DrawLine(transform.position, pos);
            Gizmos.DrawSphere(pos, 0.1f);
        }

        /// <summary>
        /// Marks the zombie dead and jumps the animator straight to normalized time 1 of a state
        /// given by a fixed hash. The death animation is skipped, and base.Die and the death sound
        /// are never reached.
        /// </summary>
        private void BeginDeadByGas()
        {
            var zombieAnimator = GetComponent<Animator>();
            isDead = true;
            zombieAnimator.SetBool("isDead", true);
            zombieAnimator.Play(1006973463, 0, 1f);
        }

        /// <summary>
        /// Returns false when the zombie must not act. With PlayerAlreadyGotAGun, once the
        /// inventory holds a pistol it is unregistered and destroyed. With StartDeadByGas, if an
        /// earlier gas death left the session key, it starts already dead with its collider off. An
        /// unknown value logs an exception and the zombie acts.
        /// </summary>
        private bool PassInitialEvents()
        {
            switch (disableAfterEvent)
            {
                case EventType.None: return true;
                case EventType.PlayerAlreadyGotAGun:
                    if (inventoryLazy.Value.gotPistol)
                    {
                        GameManager.instance.UnRegisterEnemy(this);
                        Destroy(gameObject);
                        return false;
                    }

                    return true;
                case EventType.StartDeadByGas:
                    if (SessionPlayerPrefs.HasKey("ja morri pro gas"))
                    {
                        GetComponent<Collider>().enabled = false;
                        BeginDeadByGas();
                        return false;
                    }

                    return true;

                default:
                    Debug.LogException(new IndexOutOfRangeException(nameof(disableAfterEvent)));
                    return true;
            }
        }

        /// <summary>
        /// Attacks only a living enemy when no wall stands between the zombie's tile and the
        /// enemy's tile. This tile check comes on top of the wall check done in the raycast.
        /// </summary>
        public bool DetectAndKillEnemy()
        {
            if (TryGetEnemy(out var enemy) && !enemy.isDead && !HasWall(GetTile(), Tile.GetTileAtPoint(enemy.position)))
            {
                AttackEnemy(enemy);
                return true;
            }

            return false;
        }

        /// <summary>
        /// This gate is shared by the signal handlers, the routines and RemoveStun. A stunned, dead
        /// or eating zombie never attacks.
        /// </summary>
        public bool TryDetectAndKillHuman()
        {
            if (isStunned || isDead || isEating)
                return false;
            return DetectAndKillEnemy();
        }

        public bool TryGetEnemy(out IZombieEnemy enemy)
        {
            return TryGetEnemyFromSides(transform.position, out enemy);
        }

        /// <summary>
        /// Probes front, then left, then right, and the first hit wins; behind is never checked.
        /// The position parameter lets SkipTurnAnimation probe points along a path while the
        /// directions still come from the current transform.
        /// </summary>
        public bool TryGetEnemyFromSides(Vector3 position, out IZombieEnemy enemy)
        {
            var front = TryGetEnemyFromDirection(
                position,
                transform.forward,
                out enemy
            );
            if (front) return true;

            var left = TryGetEnemyFromDirection(
                position,
                -transform.right,
                out enemy
            );
            if (left) return true;

            var right = TryGetEnemyFromDirection(
                position,
                transform.right,
                out enemy
            );
            if (right) return true;
            return false;
        }

        /// <summary>
        /// Casts a ray of length 1 from one unit above position, so only the next tile is reached.
        /// Walls are in the layer mask, so a wall collider nearer than the enemy takes the hit.
        /// </summary>
        public static bool TryGetEnemyFromDirection(Vector3 position, Vector3 direction, out IZombieEnemy enemy)
        {
            var ray = new Ray(position + Vector3.up, direction);

            Debug.DrawRay(ray.origin, ray.direction, Color.red);

            int layerMask = (1 << Layers.player) + (1 << Layers.wall) + (1 << Layers.human);
            var hit = new RaycastHit();
            if (Physics.Raycast(ray, out hit, 1f, layerMask))
            {
                // A second check against the tile wall data between position and the hit object.
                if (!Tile.HasWall(position, hit.transform.position))
                {
                    enemy = hit.transform.GetComponent<IZombieEnemy>();
                    return enemy != null;
                }
            }

            enemy = null;
            return false;
        }

        /// <summary>
        /// The order matters. It cuts the walk short, puts pos on the current tile, hides the tile
        /// ahead, arms the Kill-exit handler, then starts the attack, kills the enemy, turns to
        /// face it and sets three turns of eating.
        /// </summary>
        public void AttackEnemy(IZombieEnemy enemy)
        {
            if (isMoving) CancelMove();
            // A move cut short leaves the planned pos ahead; the zombie eats from the tile it is on.
            var currentTile = GetTile();
            if (currentTile != null) pos = currentTile.position;
            // Example: with the enemy one unit east, enemyDirection is (1,0,0) and nextTile is the
            // tile one unit east of the zombie.
            var enemyDirection = (enemy.position - position).normalized;
            var nextTile = Tile.GetTileAtPoint(position + enemyDirection);
            if (nextTile != null)
            {
                // The tile stays hidden while Kill plays. Either branch below shows it again,
                // whether the state exits or the subscription is disposed, as OnRewindTurn does.
                nextTile.gameObject.SetActive(false);
            }

            pushForwardAfterKill = animator.OnStateExitAsObservable()
                .First(s => s.StateInfo.IsName("Kill"))
                .DoOnCancel(() =>
                {
                    if (nextTile != null) nextTile.gameObject.SetActive(true);
                })
                .Subscribe(_ =>
                {
                    if (nextTile != null) nextTile.gameObject.SetActive(true);
                    // Once Kill exits, the zombie steps one unit forward, toward the enemy it now
                    // faces. pos is not updated here, which is why OnStoreTurnData adds forward
                    // while eating.
                    this.transform.position += this.transform.forward;
                });
            anim.Attack();
            enemy.DieByZombie(this);
            transform.DOLookAt(enemy.position, 0.25f)
                .SetEase(Ease.Flash);
            // Three EndTurn calls run before the eating ends.
            eatingCount = 3;
            // ProcessTurn skips normal turns while this is true. Only a rewind sets it back.
            inIdleAfterEat = true;
            AudioSource.PlayClipAtPoint(attackClip, transform.position);
        }

        /// <summary>
        /// Stops every coroutine on this behaviour, including MoveRoutine, RotateRoutine and
        /// ProcessBrainRoutine. The transform is left wherever the animation had it.
        /// </summary>
        private void CancelMove()
        {
            turnCancellation?.Dispose();
            StopAllCoroutines();
            isMoving = false;
        }

        /// <summary>
        /// Callers advance pos before starting this. For 0 tiles no walk trigger fires, but the
        /// wait still runs.
        /// </summary>
        private IEnumerator MoveRoutine(int tiles)
        {
            isMoving = true;
            switch (tiles)
            {
                case 0: break;
                case 1:
                    Walk1Tile();
                    break;
                case 2:
                    Walk2Tile();
                    break;
                case 3:
                    Walk3Tile();
                    break;
            }

            // Waits about one second of fixed steps, about 50 at a 0.02 step, and looks for prey
            // after each step. On a kill it exits without SnapToGrid, because AttackEnemy has
            // already cleared isMoving and set pos.
            var secsToWait = 1f;
            while ((secsToWait -= Time.fixedDeltaTime) > 0)
            {
                yield return new WaitForFixedUpdate();
                if (TryDetectAndKillHuman()) yield break;
            }

            SnapToGrid();
            isMoving = false;
            // After stopping, shows the question mark if the next leading Move is blocked.
            if (waitForTrigger) CheckAndShowIfIsBlocked();
        }

        /// <summary>
        /// Fires the turn trigger and waits 1.15 s. SnapToGrid then rounds the yaw to a multiple of
        /// 90 and copies it into rot. Any other direction value only waits.
        /// </summary>
        private IEnumerator RotateRoutine(ZombieAction.RotateDirection rotateDirection)
        {
            switch (rotateDirection)
            {
                case ZombieAction.RotateDirection.Right:
                    TurnRight();
                    break;
                case ZombieAction.RotateDirection.Left:
                    TurnLeft();
                    break;
                case ZombieAction.RotateDirection._180:
                    Turn180();
                    break;
            }

            yield return new WaitForSeconds(1.15f);
            SnapToGrid();
            TryDetectAndKillHuman();
        }

        /// <summary>
        /// Runs the loop's actions in order, after a first check for prey that can end the loop at
        /// once. A Move here takes only the tiles free at that moment and drops the rest, unlike
        /// the split handling for a leading Move.
        /// </summary>
        private IEnumerator ProcessBrainRoutine(ZombieLoop loop)
        {
            if (TryDetectAndKillHuman())
            {
                yield break;
            }

            foreach (var action in loop.actions)
            {
                switch (action.actionType)
                {
                    case ZombieAction.ActionType.Sleep:
                        if (action.actionType == ZombieAction.ActionType.Sleep)
                            yield return new WaitForSeconds(action.sleepSeconds);
                        continue;
                    case ZombieAction.ActionType.Move:
                        var availableTilesToMove = CountAvailableTilesToMove(action.tilesToMove);
                        // The plan moves forward before the walk plays, so pos leads the
                        // transform.
                        pos += transform.forward * availableTilesToMove;
                        yield return StartCoroutine(MoveRoutine(availableTilesToMove));
                        continue;
                    case ZombieAction.ActionType.Turn:
                        // rot takes the action's angle before the turn animation plays.
                        rot += action.AngleToEuler();
                        yield return StartCoroutine(RotateRoutine(action.AngleToDir()));
                        continue;
                    default:
                        // Logs and goes on to the next action.
                        Debug.LogError(new ArgumentOutOfRangeException(nameof(loop)));
                        break;
                }
            }
        }

        /// <summary>
        /// Counts stun and eating down by one turn each. Stun ends through RemoveStun, and the end
        /// of eating re-squares the zombie to the grid.
        /// </summary>
        private void EndTurn()
        {
            if (isStunned)
            {
                if (--stunCount <= 0)
                {
                    RemoveStun();
                }
            }

            if (isEating)
            {
                if (--eatingCount <= 0)
                {
                    anim.isEating = false;
                    // Example: a yaw of 97 gives 97/90 ≈ 1.08, which rounds to 1, so the target
                    // yaw is 90.
                    var currentRoundedEulerAngleY = Mathf.RoundToInt(transform.eulerAngles.y / 90) * 90;
                    var newRotation = transform.eulerAngles.WithY(currentRoundedEulerAngleY);

                    transform.DORotate(newRotation, 0.15f);
                    SnapToGrid();
                }
            }

            OnEndTurn?.Invoke();
        }

        /// <summary>
        /// Observable.Create defers the checks until subscription. A dead zombie, or one still
        /// waiting for its trigger, does not call EndTurn, so OnEndTurn is not raised for it. A
        /// stunned, eating or idle-after-eat zombie only calls EndTurn.
        /// </summary>
        public IObservable<Unit> ProcessTurn()
        {
            return Observable.Create<Unit>(observer =>
            {
                // Clears the question mark each turn before it is worked out again.
                icons.ShowQuestionMarkIcon(false);
                if (isDead || (waitForTrigger && !runNextTurn))
                {
                    return Observable.ReturnUnit()
                        .Do(_ => { CheckAndShowIfIsBlocked(); })
                        .Subscribe(observer);
                }

                if (isStunned || isEating || inIdleAfterEat)
                {
                    return Observable.ReturnUnit()
                        .Do(_ => EndTurn())
                        .Subscribe(observer);
                }

                runNextTurn = false;
                return DoTheFuckingTurn().Subscribe(observer);
            });
        }

        public void DieByFallOnHole()
        {
            Die(null, ZombieDeathType.FallOnHole);
        }

        /// <summary>
        /// Looks only at the first action of the current loop. Example: Move 3 with a wall after
        /// one tile gives 1 available, which is less than 3, so the icon shows.
        /// </summary>
        private void CheckAndShowIfIsBlocked()
        {
            if (isDead || brainLoop.Length == 0) return;
            var currentLoop = brainLoop[currentBrainLoopIndex];
            if (currentLoop.actions[0].actionType == ZombieAction.ActionType.Move)
            {
                var tryMoveAmount = currentLoop.actions[0].tilesToMove;
                var availableTilesToMove = CountAvailableTilesToMove(tryMoveAmount);
                if (availableTilesToMove < tryMoveAmount)
                {
                    icons.ShowQuestionMarkIcon(true);
                }
            }
        }

        /// <summary>
        /// An empty brain, a dead zombie or a stunned zombie ends the turn at once without moving.
        /// </summary>
        public IObservable<Unit> DoTheFuckingTurn()
        {
            if (brainLoop.Length == 0 || isDead || isStunned)
            {
                return Observable.ReturnUnit()
                    .Do(_ => EndTurn());
            }

            var currentLoop = brainLoop[currentBrainLoopIndex];
            return DoTheFuckingTurn(currentLoop);
        }

        /// <summary>
        /// Splits a blocked leading Move over turns. Example: tilesToMove 3 with 1 free sets
        /// remainTilesToMove to 2 and walks 1, and the index stays. Next turn, with 3 free, it
        /// walks 2, clears the remainder and advances. With 0 free the turn just ends. The loop
        /// must hold at least one action.
        /// </summary>
        public IObservable<Unit> DoTheFuckingTurn(ZombieLoop loop)
        {
            if (loop.actions[0].actionType == ZombieAction.ActionType.Move)
            {
                var tryMoveAmount = loop.actions[0].tilesToMove;
                var availableTilesToMove = CountAvailableTilesToMove(tryMoveAmount);

                if (availableTilesToMove < tryMoveAmount)
                {
                    icons.ShowQuestionMarkIcon(true);
                }

                if (remainTilesToMove > 0)
                {
                    int moveToTiles;

                    if (availableTilesToMove <= 0)
                    {
                        return Observable.ReturnUnit()
                            .Do(_ => { EndTurn(); });
                    }

                    if (availableTilesToMove >= remainTilesToMove)
                    {
                        moveToTiles = remainTilesToMove;
                        remainTilesToMove = 0;
                    }
                    else
                    {
                        moveToTiles = availableTilesToMove;
                        remainTilesToMove -= availableTilesToMove;
                    }

                    pos += transform.forward * moveToTiles;

                    if (remainTilesToMove <= 0)
                        currentBrainLoopIndex = ++currentBrainLoopIndex % brainLoop.Length;

                    return Observable.FromCoroutine(() =>
                            MoveRoutine(moveToTiles))
                        .Do(_ => { EndTurn(); });
                }

                if (availableTilesToMove < tryMoveAmount)
                {
                    remainTilesToMove = tryMoveAmount - availableTilesToMove;
                    pos += transform.forward * availableTilesToMove;
                    return Observable.FromCoroutine(() =>
                            MoveRoutine(availableTilesToMove))
                        .Do(_ => { EndTurn(); });
                }
            }

            // Normal path: the index moves forward before the loop runs and wraps to 0 after the
            // last loop.
            if (++currentBrainLoopIndex >= brainLoop.Length) currentBrainLoopIndex = 0;

            return Observable.FromCoroutine(() =>
                    ProcessBrainRoutine(loop))
                .Do(_ => { EndTurn(); });
        }

        /// <summary>
        /// Walks forward tile by tile from the transform and stops before a missing tile, a wall
        /// between consecutive tiles, a BoxDraggable, or a zombie that is stunned or owes tiles.
        /// Other interactables and other zombies are passable. Example: desired 3 with a box on
        /// tile 2 returns 1. Zero or negative input returns 0.
        /// </summary>
        public int CountAvailableTilesToMove(int desiredAmount)
        {
            if (desiredAmount <= 0) return 0;
            for (var i = 1; i <= desiredAmount; i++)
            {
                if (!Tile.TryGetTileAtPoint(transform.position + transform.forward * i, out Tile tile))
                {
                    return i - 1;
                }

                if (Tile.HasWall(tile.position - transform.forward, tile.position))
                {
                    return i - 1;
                }

                var interactable = tile.GetInteractable();
                if (interactable == null) continue;
                var zombie = interactable as Zombie;
                var boxDraggable = interactable as BoxDraggable;
                if (zombie == null && boxDraggable == null) continue;
                if (zombie != null && !zombie.isStunned && !zombie.isBlockedByFromFreeMove) continue;
                return i - 1;
            }

            return desiredAmount;
        }


        private void SnapToGrid()
        {
            var tile = GetTile();
            if (tile)
            {
                // The position tweens over 0.25 s, while the rotation below snaps at once. The
                // planned pos and rot follow, so a later save starts from here.
                transform.DOMove(pos = tile.position, .25f);
            }

            // Example: a yaw of 268 gives 268/90 ≈ 2.98, which rounds to 3, so the yaw becomes
            // 270.
            var yValue = Mathf.RoundToInt(transform.eulerAngles.y / 90f);
            transform.eulerAngles = rot = transform.eulerAngles.WithY(yValue * 90f);
        }

        /// <summary>
        /// With no death type given, the zombie dies by Stab.
        /// </summary>
        public override void Die(GameObject origin)
        {
            Die(origin, ZombieDeathType.Stab);
        }

        /// <summary>
        /// A Gas death sets the session key. Zombies with StartDeadByGas then begin already dead
        /// when PassInitialEvents checks it in their Start.
        /// </summary>
        public void Die(GameObject origin, ZombieDeathType deathType)
        {
            base.Die(origin);
            if (interactionIcon) interactionIcon.SetActive(false);
            if (stunIcon) stunIcon.SetActive(false);
            if (deathType == ZombieDeathType.Gas)
            {
                SessionPlayerPrefs.SetKey("ja morri pro gas");
            }

            collider.enabled = false;
            // Stops any walk or turn so the death animation starts from where the zombie stands.
            CancelMove();
            animator.SetTrigger(AnimKeys.onDie);
            animator.SetInteger(AnimKeys.deathType, (int)deathType);
            animator.SetBool(AnimKeys.isDead, true);
            sfc.PlayOneShot(dieClip);
        }

        [ButtonGroup("Death")]
        [DisableIf(nameof(isDead))]
        [DisableInEditorMode]
        public void GetShot()
        {
            base.Die(null);
            sfc.PlayOneShot(dieClip);
            if (interactionIcon) interactionIcon.SetActive(false);
            if (stunIcon) stunIcon.SetActive(false);
            collider.enabled = false;
            CancelMove();
            var deathType = (int)ZombieDeathType.GetShot;
            var deathFromFallDirection = (int)GetAllValidFallDirections().Random();
            animator.SetTrigger(AnimKeys.onDie);
            animator.SetInteger(AnimKeys.deathType, deathType);
            animator.SetInteger(AnimKeys.deathFallDirection, deathFromFallDirection);
            animator.SetBool(AnimKeys.isDead, true);
        }

        [ButtonGroup("Death")]
        [DisableIf(nameof(isDead))]
        [DisableInEditorMode]
        public void DieByStab()
        {
            base.Die(null);
            sfc.PlayOneShot(dieClip);
            if (interactionIcon) interactionIcon.SetActive(false);
            if (stunIcon) stunIcon.SetActive(false);
            collider.enabled = false;
            CancelMove();
            var deathType = (int)ZombieDeathType.Stab;
            var deathFallDirection = (int)GetAllValidFallDirections().Random();
            animator.SetTrigger(AnimKeys.onDie);
            animator.SetInteger(AnimKeys.deathType, deathType);
            animator.SetInteger(AnimKeys.deathFallDirection, deathFallDirection);
            animator.SetBool(AnimKeys.isDead, true);
        }

        [Obsolete("Evite usar essa função pois ela induz ao erro")]
        public void DieWithCombo(GameObject origin, int comboIndex)
        {
            var deathType = (ZombieDeathType)comboIndex;
            Die(origin, deathType);
        }

        /// <summary>
        /// Interacting with the zombie runs one of its turns.
        /// </summary>
        public IObservable<Unit> InteractObservable()
        {
            return ProcessTurn();
        }

        /// <summary>
        /// A dead zombie never shows the icon.
        /// </summary>
        public void ShowInteractIcon(bool state)
        {
            if (interactionIcon != null)
                interactionIcon.SetActive(state && !isDead);
        }

        /// <summary>
        /// Each subscription adds its own handler to OnEndTurn, and disposing it removes that
        /// handler.
        /// </summary>
        public IObservable<Unit> OnEndTurnAsObservable() =>
            Observable.FromEvent(
                action => OnEndTurn += action, action => OnEndTurn -= action
            );

        protected override void OnStoreTurnData(Hashtable hashtable)
        {
            hashtable["isDead"] = isDead;
            // While eating, pos is still the tile it attacked from, but the Kill push moves it one
            // unit forward. Example: pos (0,0,0) facing +z is stored as (0,0,1).
            hashtable["transform.position"] = isEating ? pos + transform.forward : pos;
            // While eating, the transform faces the eaten enemy, which rot may not.
            hashtable["transform.eulerAngles"] = isEating ? transform.eulerAngles : rot;
            hashtable["inIdleAfterEat"] = inIdleAfterEat;
            hashtable["stunLeftCount"] = stunCount;
            hashtable["eatingCount"] = eatingCount;
            hashtable["collider.enabled"] = collider.enabled;
            hashtable["remainTileToMove"] = remainTilesToMove;
            hashtable["currentBrainLoopIndex"] = currentBrainLoopIndex;
            if (isEating)
            {
                // Eating saves the Eat Loop state so a rewind resumes eating rather than a
                // half-played Kill.
                hashtable["animation/currentAnimation"] = Animator.StringToHash("Eat Loop");
            }
            else
            {
                var currentHash = animator
                    .GetCurrentAnimatorStateInfo(0)
                    .fullPathHash;
                hashtable["animation/currentAnimation"] = currentHash;
            }

            // Saves every animator parameter under its hash. Triggers are read with GetBool.
            foreach (var x in animator.parameters)
            {
                var animationSaveData = new AnimationSaveData
                {
                    nameHash = x.nameHash,
                    animatorControllerParameterType = x.type
                };
                switch (x.type)
                {
                    case AnimatorControllerParameterType.Bool:
                        animationSaveData.value = animator.GetBool(animationSaveData.nameHash);
                        break;
                    case AnimatorControllerParameterType.Float:
                        animationSaveData.value = animator.GetFloat(animationSaveData.nameHash);
                        break;
                    case AnimatorControllerParameterType.Int:
                        animationSaveData.value = animator.GetInteger(animationSaveData.nameHash);
                        break;
                    case AnimatorControllerParameterType.Trigger:
                        animationSaveData.value = animator.GetBool(animationSaveData.nameHash);
                        break;
                }

                hashtable["animation/" + animationSaveData.nameHash] = animationSaveData;
            }
        }

        protected override void OnRewindTurn(Hashtable hashtable)
        {
            // Disposing the pending Kill-exit handler stops a forward push after the restore and,
            // through its cancel branch, shows the hidden tile again.
            pushForwardAfterKill?.Dispose();
            this.isDead = (bool)hashtable["isDead"];
            this.transform.position = this.pos = (Vector3)hashtable["transform.position"];
            this.transform.eulerAngles = this.rot = (Vector3)hashtable["transform.eulerAngles"];
            this.inIdleAfterEat = (bool)hashtable["inIdleAfterEat"];
            this.stunCount = (int)hashtable["stunLeftCount"];
            this.eatingCount = (int)hashtable["eatingCount"];
            this.remainTilesToMove = (int)hashtable["remainTileToMove"];
            this.collider.enabled = (bool)hashtable["collider.enabled"];
            this.currentBrainLoopIndex = (int)hashtable["currentBrainLoopIndex"];
            this.ShowInteractIcon(false);
            this.stunIcon.SetActive(!this.isDead && this.stunCount > 0);
            // The animator is restored last, after the logical state.
            Entities.SaveTurnUtility.RestoreAnimationState(hashtable, this.animator);
        }

        /// <summary>
        /// A dead zombie never gets an outline.
        /// </summary>
        public override void SetOutline(bool state) =>
            base.SetOutline(state && !this.isDead);

        [ButtonGroup("Stun shit")]
        [DisableInEditorMode]
        private void RemoveStun()
        {
            stunCount = 0;
            stunIcon.SetActive(false);
            animator.SetBool(AnimKeys.isStuned, false);
            if (!isDead)
            {
                TryDetectAndKillHuman();
            }
        }

        /// <summary>
        /// Fast-forwards the turn. Returns false only when an attack starts on the way. Eating
        /// resumes Eat Loop at a random point so eaters do not animate in step.
        /// </summary>
        public bool SkipTurnAnimation()
        {
            if (isDead)
                return true;
            if (isEating)
            {
                animator.Play("Eat Loop", 0, UnityEngine.Random.value);
                return true;
            }

            if (currentBrainLoop == null)
                return true;
            for (int i = 0; i < 5; i++)
            {
                // Samples at fractions 0, 0.2, 0.4, 0.6 and 0.8 from the transform toward pos,
                // never pos itself. Example: transform x 0 and pos x 2 give 0, 0.4, 0.8, 1.2 and
                // 1.6.
                var position = Vector3.Lerp(transform.position, pos, i / 5f);
                if (TryGetEnemyFromSides(position, out var enemy))
                {
                    transform.position = position;
                    // Snaps to the sampled point's tile, which also moves pos there, before
                    // attacking from it.
                    SnapToGrid();
                    AttackEnemy(enemy);
                    return false;
                }
            }

            // Resets the animator, jumps to the planned pose, checks for prey, stops the routines
            // and closes the turn.
            animator.Rebind();
            this.transform.position = pos;
            this.transform.eulerAngles = rot;
            TryDetectAndKillHuman();
            StopAllCoroutines();
            EndTurn();
            return true;
        }

        [ButtonGroup("Stun shit")]
        [DisableInEditorMode]
        public void Stun()
        {
            stunCount = 3;
            animator.SetBool(AnimKeys.isStuned, true);
            Observable.Timer(TimeSpan.FromSeconds(1))
                .Subscribe(_ => { stunIcon.SetActive(true); })
                .AddTo(this);
        }

        [Button()]
        [DisableInEditorMode]
        private void _ProcessTurn()
        {
            // Keeps the subscription so CancelMove can dispose it.
            this.turnCancellation = ProcessTurn().Take(1).Subscribe();
        }

        [ButtonGroup("turnDebug")]
        [DisableInEditorMode]
        private void TurnLeft()
        {
            animator.SetTrigger(AnimKeys.onTurnLeft);
        }

        [ButtonGroup("turnDebug")]
        [DisableInEditorMode]
        private void TurnRight()
        {
            animator.SetTrigger(AnimKeys.onTurnRight);
        }

        [ButtonGroup("turnDebug")]
        [DisableInEditorMode]
        private void Turn180()
        {
            animator.SetTrigger(AnimKeys.onTurn180);
        }

        [ButtonGroup("walkDebug")]
        [DisableInEditorMode]
        private void Walk1Tile()
        {
            // MoveRoutine calls this for one tile. walkIndex is the tile count minus one, and
            // Walk2Tile and Walk3Tile use 1 and 2.
            animator.SetInteger(AnimKeys.walkIndex, 0);
            animator.SetTrigger(AnimKeys.onWalk);
        }

        [ButtonGroup("walkDebug")]
        [DisableInEditorMode]
        private void Walk2Tile()
        {
            animator.SetInteger(AnimKeys.walkIndex, 1);
            animator.SetTrigger(AnimKeys.onWalk);
        }

        [ButtonGroup("walkDebug")]
        [DisableInEditorMode]
        private void Walk3Tile()
        {
            animator.SetInteger(AnimKeys.walkIndex, 2);
            animator.SetTrigger(AnimKeys.onWalk);
        }

        /// <summary>
        /// Values for disableAfterEvent, handled in PassInitialEvents.
        /// </summary>
        public enum EventType
        {
            None,
            PlayerAlreadyGotAGun,
            StartDeadByGas
        }

        /// <summary>
        /// The pending Kill-exit subscription from AttackEnemy, disposed by OnRewindTurn.
        /// </summary>
        IDisposable pushForwardAfterKill;

        private void PlayWalkSound()
        {
            this.walkSoundInstance.audioGroup.Play();
        }

        Transform IEntity.transform => transform;

        public enum TurnMode
        {
            Default,
            Trigger
        }
    }
