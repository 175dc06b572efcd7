using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Entities.Human;
using Extensions;
using Interactables;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// The hero. On its turn a touch that starts on its tile draws a path over neighbouring tiles,
/// and releasing walks it: enemies on the way are killed from behind (two in one walk make a
/// combo), objects on the way are used, and the turn ends when the walk does.
/// </summary>
[RequireComponent(typeof(Animator))]
public class Player : Entity, IEntity, IZombieEnemy
{
    public static class Keys
    {
        public static readonly int isWalking = Animator.StringToHash("is_walking");
        public static readonly int onInteract = Animator.StringToHash("onInteract");
        public static readonly int interactionType = Animator.StringToHash("interactionType");
        public static readonly int onAttack = Animator.StringToHash("onAttack");
        public static readonly int attackType = Animator.StringToHash("attackType");
        public static readonly int onUseItem = Animator.StringToHash("onUseItem");
        public static readonly int itemType = Animator.StringToHash("itemType");
        public static readonly int isPushing = Animator.StringToHash("isPushing");
        public static readonly int onDie = Animator.StringToHash("onDie");
        public static readonly int deathType = Animator.StringToHash("deathType");
        public static readonly int isDead = Animator.StringToHash("isDead");
    }

    /// <summary>
    /// Default is the idle state, the only one in which the player takes input.
    /// </summary>
    public static class State
    {
        public const PlayerState Default = PlayerState.Idle;
    }

    public event Action<PlayerMovementPreviewData> OnBeginMove;
    public event Action OnEndTurn;
    public event DeathDelegate OnDie;
    public event Action<PlayerUsedItem> OnItemUsed;

    [SerializeField] private float attackDuration = 0.6f;
    [SerializeField] private float useItemDuration = 0.8f;
    [SerializeField] private float pushTileDuration = 0.4f;

    [Inject] private IGameManager gameManager;
    [Inject] private IInventory inventory;
    [Inject] private InputService input;
    [Inject] private EntityMoveSignal entityMoveSignal;
    [Inject] private PlayerEndTurnSignal playerEndTurnSignal;
    [Inject] private PlayerDieSignal playerDieSignal;
    [Inject] private PlayerKillsSignal playerKillsSignal;
    [Inject] private DoubleKillSignal doubleKillSignal;

    public Animator anim { get; private set; }

    /// <summary>
    /// The planned path; its first tile is the player's own.
    /// </summary>
    public ReactiveCollection<Tile> waypointList { get; } = new ReactiveCollection<Tile>();

    [ShowInInspector, ReadOnly] public PlayerState state { get; private set; }
    [ShowInInspector, ReadOnly] public bool isMyTurn { get; private set; } = true;
    [ShowInInspector, ReadOnly] public bool isDead { get; private set; }
    [ShowInInspector, ReadOnly] public bool isCreatingWalkPath { get; private set; }
    [ShowInInspector] public int brickCount { get; set; }
    [ShowInInspector] public int keyCount { get; set; }

    private Tile[] visibleByEnemyTiles = new Tile[0];
    private Dictionary<Tile, IEnemy> targets = new Dictionary<Tile, IEnemy>();
    private PlayerUsedItem aimingItem;
    private bool isEnemiesTurn;

    private void Awake()
    {
        anim = GetComponent<Animator>();
    }

    private void Update()
    {
        if (isDead || input.state == InputService.State.None) return;
        var tile = Tile.FromScreenPoint(input.lastSceenPos);
        var began = input.state == InputService.State.Begin;

        // A touch during the enemies' turn skips their animations when the game manager allows
        // it. A skip cancels the turn's own ending, so the player's turn begins here.
        if (!isMyTurn)
        {
            if (began && isEnemiesTurn && gameManager.SkipEnemiesTurn()) BeginTurn();
            return;
        }

        if (state == PlayerState.UsingRangedWeapon)
        {
            if (began) Aim(tile);
            return;
        }

        if (state != State.Default) return;
        switch (input.state)
        {
            case InputService.State.Begin:
                // A path starts on the player's own tile. With a path started by a tap, a tap on a
                // neighbour extends it and a tap anywhere else drops it.
                if (waypointList.Count == 0)
                {
                    if (tile != null && tile == GetTile()) BeginWalkPath(tile);
                }
                else if (tile != waypointList.Last() && !TryAddWaypoint(tile))
                {
                    ClearWaypoints();
                }
                break;
            case InputService.State.Update:
                if (isCreatingWalkPath && tile != waypointList.Last()) TryAddWaypoint(tile);
                break;
            case InputService.State.End:
                if (waypointList.Count > 1) RunWaypointActionsObservable().Subscribe().AddTo(this);
                break;
        }
    }

    #region Path planning

    private void BeginWalkPath(Tile tile)
    {
        // The tiles the guards see are shown while planning; computing them also arms each guard's
        // warning for a path that crosses them.
        visibleByEnemyTiles = FindObjectsOfType<Human_V2>().Where(h => !h.isDead).SelectMany(h => h.GetVisibleTiles()).ToArray();
        foreach (var visibleTile in visibleByEnemyTiles) visibleTile.ShowWithAnimation(Tile.Animation.Eye);

        isCreatingWalkPath = true;
        AddWaypoint(tile);
    }

    /// <summary>
    /// Going back onto the previous waypoint removes the last one.
    /// </summary>
    private bool TryAddWaypoint(Tile tile)
    {
        if (waypointList.Count > 1 && tile == waypointList[waypointList.Count - 2])
        {
            RemoveLastWaypoint();
            return true;
        }

        if (!CanAddWaypoint(tile)) return false;
        AddWaypoint(tile);
        return true;
    }

    /// <summary>
    /// A path goes to a neighbouring tile with no wall between, never twice over a tile, never into
    /// a hole, and never past an object that cannot be entered (enemies can: they are killed).
    /// </summary>
    private bool CanAddWaypoint(Tile tile)
    {
        if (tile == null || waypointList.Contains(tile)) return false;
        var last = waypointList.Last();
        if (!last.HasNeighbor(tile) || Tile.HasWall(last, tile)) return false;
        if (tile is BreakableTile breakableTile && breakableTile.isFullyBreaked) return false;

        var blocker = last.GetInteractable();
        return blocker == null || blocker.canJoinTile || blocker is IEnemy;
    }

    private void AddWaypoint(Tile tile)
    {
        if (waypointList.Count > 0) tile.SetDirection(tile.position - waypointList.Last().position);

        // An enemy is a target; a second enemy on the same path is a combo.
        var animation = waypointList.Count == 0 ? Tile.Animation.Selected : Tile.Animation.Arrow;
        if (waypointList.Count > 0 && tile.GetObject<IEnemy>() != null)
        {
            animation = waypointList.Any(t => t.GetObject<IEnemy>() != null) ? Tile.Animation.Combo : Tile.Animation.Target;
        }

        tile.ShowWithAnimation(animation);
        waypointList.Add(tile);
        tile.GetInteractable()?.ShowInteractIcon(true);
    }

    private void RemoveLastWaypoint()
    {
        var tile = waypointList.Last();
        waypointList.RemoveAt(waypointList.Count - 1);
        tile.Hide();
        tile.GetInteractable()?.ShowInteractIcon(false);
    }

    private void ClearWaypoints()
    {
        while (waypointList.Count > 0) RemoveLastWaypoint();
        foreach (var tile in visibleByEnemyTiles) tile.Hide();
        visibleByEnemyTiles = new Tile[0];
        isCreatingWalkPath = false;
    }

    #endregion

    #region Walking the path

    private IObservable<Unit> RunWaypointActionsObservable()
    {
        var path = waypointList.ToArray();
        ClearWaypoints();
        isMyTurn = false;
        OnBeginMove?.Invoke(new PlayerMovementPreviewData(path.Select(t => t.position).ToArray()));

        return Observable.FromCoroutine(() => WaypointActionsRoutine(path))
            .Do(_ => EndTurn());
    }

    private IEnumerator WaypointActionsRoutine(Tile[] path)
    {
        IEnemy firstKill = null;
        var walk = new List<Vector3> {position};

        for (var i = 1; i < path.Length && !isDead; i++)
        {
            var tile = path[i];
            var interactable = tile.GetInteractable();
            if (interactable == null || interactable.alreadyInteracted && interactable.canJoinTile)
            {
                walk.Add(tile.position);
                continue;
            }

            // Something to act on: walk up to it, act, and step onto its tile if it lets us.
            if (walk.Count > 1) yield return MovePathObservable(walk.ToArray()).ToYieldInstruction();
            if (isDead) yield break;

            if (interactable is IEnemy enemy)
            {
                var isCombo = firstKill != null || path.Skip(i + 1).Any(t => t.GetObject<IEnemy>() != null);
                yield return StartCoroutine(KillRoutine(enemy, isCombo, firstKill));
                firstKill = firstKill ?? enemy;
            }
            else
            {
                yield return interactable.InteractObservable().ToYieldInstruction();
                if (!interactable.canJoinTile || !interactable.alreadyInteracted) yield break;
            }

            walk = new List<Vector3> {position, tile.position};
        }

        if (walk.Count > 1 && !isDead) yield return MovePathObservable(walk.ToArray()).ToYieldInstruction();
    }

    /// <summary>
    /// A lone kill is a stab; in a combo the first enemy takes combo A and the next ones combo B.
    /// A guard is taken down by interacting with it, and the second one in a combo by the knife.
    /// </summary>
    private IEnumerator KillRoutine(IEnemy enemy, bool isCombo, IEnemy firstKill)
    {
        state = PlayerState.Attacking;
        var target = (Entity)enemy;
        LookAtAnimated(target.position, 0.2f);
        anim.SetInteger(Keys.attackType, !isCombo ? 0 : firstKill == null ? 1 : 2);
        anim.SetTrigger(Keys.onAttack);

        switch (enemy)
        {
            case Zombie zombie when !isCombo:
                zombie.DieByStab();
                break;
            case Zombie zombie:
                zombie.Die(gameObject, firstKill == null ? ZombieDeathType.ComboA : ZombieDeathType.ComboB);
                break;
            case Human_V2 human when firstKill != null:
                human.DieByKnife();
                break;
            case Human_V2 human:
                yield return human.InteractObservable().ToYieldInstruction();
                break;
        }

        playerKillsSignal.Fire(target);
        if (firstKill != null) doubleKillSignal.Fire(new DoubleKillData(firstKill, enemy));
        yield return new WaitForSeconds(attackDuration);
        if (!isDead) state = PlayerState.Idle;
    }

    /// <summary>
    /// Walks through the points with the walking state's JohnMovementBehaviour, which fires the
    /// move signal on every point. Completes when the walk ends or is stopped.
    /// </summary>
    public IObservable<Unit> MovePathObservable(params Vector3[] path)
    {
        return Observable.Create<Unit>(observer =>
        {
            state = PlayerState.Walking;
            JohnMovementBehaviour.entityMoveSignal = entityMoveSignal;
            JohnMovementBehaviour.path = path;
            anim.SetBool(Keys.isWalking, true);

            return JohnMovementBehaviour.OnPathCompletedAsObservable()
                .First()
                .Do(_ =>
                {
                    anim.SetBool(Keys.isWalking, false);
                    if (!isDead) state = PlayerState.Idle;
                })
                .Subscribe(observer);
        });
    }

    public void LookAtAnimated(Vector3 target, float duration = 0.3f)
    {
        transform.DORotate(GetEuler(target), duration);
    }

    private void EndTurn()
    {
        if (isDead) return;
        state = PlayerState.Idle;
        isMyTurn = false;
        isEnemiesTurn = true;
        playerEndTurnSignal.Fire();
        OnEndTurn?.Invoke();
    }

    /// <summary>
    /// Gives the turn back to the player and saves the turn, so an undo returns to this point.
    /// </summary>
    public void BeginTurn()
    {
        if (isDead) return;
        isMyTurn = true;
        isEnemiesTurn = false;
        gameManager.SaveTurn();
    }

    /// <summary>
    /// The player's side of a turn: it begins now and completes when the player ends it.
    /// </summary>
    public IObservable<Unit> ProcessTurn()
    {
        return Observable.Create<Unit>(observer =>
        {
            BeginTurn();
            return OnEndTurnAsObservable().First().Subscribe(observer);
        });
    }

    #endregion

    #region Box

    /// <summary>
    /// Pushes the box away from the player as far as it slides: up to a wall, a hole, the edge of
    /// the grid or anything standing on the next tile.
    /// </summary>
    public IObservable<Unit> MoveBoxObservable(BoxDraggable box)
    {
        var direction = (box.position - position).WithY(0).normalized;
        var boxTile = box.GetTile();
        Tile next;
        while (boxTile.TryGetNeighborFromDirection(direction, out next) && !Tile.HasWall(boxTile, next) && next.canJoin &&
               !(next is BreakableTile breakable && breakable.isFullyBreaked))
        {
            boxTile = next;
        }

        state = PlayerState.BeginMoveBox;
        return MoveBoxToPositionAsObservable(box, boxTile.position - direction, boxTile.position);
    }

    /// <summary>
    /// Pushes the box tile by tile to boxTarget while the player follows to playerTarget, firing
    /// the move signal on every tile. Both stop where they are when the player dies.
    /// </summary>
    public IObservable<Unit> MoveBoxToPositionAsObservable(BoxDraggable box, Vector3 playerTarget, Vector3 boxTarget)
    {
        return Observable.FromCoroutine(() => MoveBoxRoutine(box, playerTarget, boxTarget));
    }

    private IEnumerator MoveBoxRoutine(BoxDraggable box, Vector3 playerTarget, Vector3 boxTarget)
    {
        var direction = (boxTarget - box.position).WithY(0).normalized;
        var tileCount = Mathf.RoundToInt(Vector3.Distance(box.position.WithY(0), boxTarget.WithY(0)));
        state = PlayerState.MovingBox;
        anim.SetBool(Keys.isPushing, true);
        box.BeginDrag();

        for (var i = 1; i <= tileCount && !isDead; i++)
        {
            var boxPosition = box.position + direction;
            var playerPosition = i == tileCount ? playerTarget : position + direction;
            box.transform.DOMove(boxPosition, pushTileDuration).SetEase(Ease.Linear);
            yield return transform.DOMove(playerPosition, pushTileDuration).SetEase(Ease.Linear).WaitForCompletion();
            if (!isDead) entityMoveSignal.Fire(this);
        }

        box.EndDrag();
        anim.SetBool(Keys.isPushing, false);
        if (!isDead) state = PlayerState.Idle;
    }

    #endregion

    #region Items

    public void UsePistol()
    {
        if (inventory.bullets > 0) BeginAim(PlayerUsedItem.Pistol);
    }

    public void UseBrick()
    {
        if (brickCount > 0) BeginAim(PlayerUsedItem.Brick);
    }

    /// <summary>
    /// The targets are the first enemy in each straight line from the player's tile, with no wall,
    /// gap or object in between; their tiles are shown until one is tapped.
    /// </summary>
    private void BeginAim(PlayerUsedItem item)
    {
        var tile = GetTile();
        if (tile == null) return;
        targets = new[] {Vector3.forward, Vector3.back, Vector3.left, Vector3.right}
            .Select(direction =>
            {
                var line = tile.GetSequencialValidTiles(direction);
                var last = line.Length > 0 ? line.Last() : tile;
                var next = last.GetNeighborFromDirection(direction);
                return next == null || Tile.HasWall(last, next) ? null : next;
            })
            .Where(t => t != null && t.GetObject<IEnemy>() != null)
            .ToDictionary(t => t, t => t.GetObject<IEnemy>());

        if (targets.Count == 0) return;
        foreach (var target in targets.Keys) target.ShowWithAnimation(Tile.Animation.Target);
        aimingItem = item;
        state = PlayerState.UsingRangedWeapon;
    }

    private void Aim(Tile tile)
    {
        foreach (var target in targets.Keys) target.Hide();
        state = State.Default;
        if (tile != null && targets.TryGetValue(tile, out var enemy))
        {
            StartCoroutine(UseItemRoutine(aimingItem, tile, enemy));
        }
    }

    private IEnumerator UseItemRoutine(PlayerUsedItem item, Tile tile, IEnemy enemy)
    {
        isMyTurn = false;
        state = PlayerState.UsingRangedWeapon;
        LookAtAnimated(tile.position);
        anim.SetInteger(Keys.itemType, (int)item);
        anim.SetTrigger(Keys.onUseItem);
        yield return new WaitForSeconds(useItemDuration / 2);

        if (item == PlayerUsedItem.Pistol)
        {
            inventory.SpendBullet(1);
            enemy.GetShot();
        }
        else
        {
            brickCount--;
            enemy.Stun();
        }

        OnItemUsed?.Invoke(item);
        yield return new WaitForSeconds(useItemDuration / 2);
        EndTurn();
    }

    #endregion

    #region Death

    public void DieByZombie(Zombie zombie)
    {
        LookAtAnimated(zombie.position, 0.25f);
        Die(DeathType.Zombie);
        // The camera frames the zombie and the player until a rewind brings the player back.
        var cameraController = FindObjectOfType<CameraController>();
        if (cameraController != null) cameraController.GetModule<CinematicModule>().BeginCinematic(zombie.transform);
    }

    public void DieByHumanHit() => Die(DeathType.HitByHuman);
    public void DieByHumanSuffocated() => Die(DeathType.Suffocated);
    public void DieByShot() => Die(DeathType.Shot);
    public void DieByFallOnHole() => Die(DeathType.FallInHole);
    public void DieByOutOfMoves() => Die(DeathType.OutOfMoves);

    /// <summary>
    /// The player stops where it is; nothing kills it once the stage is completed.
    /// </summary>
    private void Die(DeathType deathType)
    {
        if (isDead || gameManager.isStageCompleted) return;

        isDead = true;
        state = PlayerState.Dead;
        ClearWaypoints();
        JohnMovementBehaviour.Stop();
        anim.SetInteger(Keys.deathType, (int)deathType);
        anim.SetTrigger(Keys.onDie);
        anim.SetBool(Keys.isDead, true);

        playerDieSignal.Fire(deathType);
        OnDie?.Invoke(deathType);
    }

    #endregion

    #region Turn rewind

    protected override void OnStoreTurnData(Hashtable hashtable)
    {
        hashtable["transform.position"] = transform.position;
        hashtable["transform.eulerAngles"] = transform.eulerAngles;
        hashtable["brickCount"] = brickCount;
        hashtable["keyCount"] = keyCount;
    }

    /// <summary>
    /// A rewind always lands on the start of a player's turn, alive and idle.
    /// </summary>
    protected override void OnRewindTurn(Hashtable hashtable)
    {
        ClearWaypoints();
        transform.position = (Vector3)hashtable["transform.position"];
        transform.eulerAngles = (Vector3)hashtable["transform.eulerAngles"];
        brickCount = (int)hashtable["brickCount"];
        keyCount = (int)hashtable["keyCount"];
        isDead = false;
        state = State.Default;
        isMyTurn = true;
        isEnemiesTurn = false;
        anim.Rebind();
        var cameraController = FindObjectOfType<CameraController>();
        var cinematic = cameraController != null ? cameraController.GetModule<CinematicModule>() : null;
        if (cinematic != null && cinematic.inCinematicMode) cinematic.EndCinematicCamera();
    }

    #endregion

    public IObservable<PlayerMovementPreviewData> OnBeginMoveAsObservable() =>
        Observable.FromEvent<PlayerMovementPreviewData>(e => OnBeginMove += e, e => OnBeginMove -= e);

    public IObservable<Unit> OnEndTurnAsObservable() =>
        Observable.FromEvent(e => OnEndTurn += e, e => OnEndTurn -= e);

    public IObservable<DeathType> OnDieAsObservable() =>
        Observable.FromEvent<DeathDelegate, DeathType>(h => h.Invoke, e => OnDie += e, e => OnDie -= e);

    public IObservable<PlayerUsedItem> OnItemUsedAsObservable() =>
        Observable.FromEvent<PlayerUsedItem>(e => OnItemUsed += e, e => OnItemUsed -= e);
}
