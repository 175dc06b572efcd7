/*
 * Runs one cell of the board: a highlight sprite that is shown by a reference count and scaled in
 * or out by a tween, and that plays sprite-sheet frames from a frame counter shared by all tiles.
 * Objects standing on a tile are found by casting a ray up from below it. Neighbours, straight
 * lines of tiles and combo paths are found by casting vertical segments onto the tile layer at
 * sampled points. Walls between points are found by segment casts on the wall layer.
 */
using System;
using System.Linq;
using DG.Tweening;
using Extensions;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;
using UnityEngine.Serialization;
using JetBrains.Annotations;

using Interactables;

[SelectionBase]
public class Tile : MonoBehaviour {
    #region VARIABLES

    [SerializeField]
    SpriteRenderer spriteRenderer = default;

   

    [Title("Animation")]
    [ListDrawerSettings(Expanded = false, ShowPaging = false)]
    [SerializeField]
    Sprite[] defaultAnimation = default;
    [SerializeField]
    Sprite[] selectedAnimation = default;
    [SerializeField]
    Sprite[] comboAnimation = default;
    [SerializeField]
    Sprite[] targetAnimation = default;
    [FormerlySerializedAs("visibleByEnemyAnimation")]
    [SerializeField]
    Sprite[] visibleByEnemyHuman = default;
    [SerializeField]
    [DrawWithUnity]
    Sprite[] arrowAnimation = default;

    /// <summary>
    /// A null or empty array means the default animation plays.
    /// </summary>
    Sprite[] overwriteSpriteSheet;

   
    

    /// <summary>
    /// Shared by every tile and advanced by a single interval stream, so all visible tiles show the
    /// same frame number at once.
    /// </summary>
    static int spriteIndex;
    static bool updater;

    /// <summary>
    /// Captured in Awake and used as the target scale each time the tile shows again.
    /// </summary>
    Vector3 originalScale;
    /// <summary>
    /// Becomes true only when the show tween ends, and Update advances frames only while it is
    /// true.
    /// </summary>
    bool visible;

    public Animation currentAnimation { get; private set; }
    public Vector3 position { get => transform.position; set => transform.position = value; }

    public bool isEmpty => GetObject<IInteractable>() == null && GetObject<Player>() == null;

    /// <summary>
    /// A Player alone makes isEmpty false while no interactable is found, so such a tile cannot be
    /// joined.
    /// </summary>
    public bool canJoin => isEmpty || TryGetObject<IInteractable>(out var interactable) && interactable.canJoinTile;

    public bool hasInteractable => GetInteractable() != null;

    /// <summary>
    /// Holds the number of Show calls minus Hide calls, never below zero, and the subscription in
    /// Awake reacts to it.
    /// </summary>
    readonly IntReactiveProperty showCountObservable = new IntReactiveProperty();

    [ReadOnly]
    [ShowInInspector]
    [HideInEditorMode]
    public int showCount {
        get => showCountObservable.Value;
        private set => showCountObservable.Value = value;
    }

    #endregion

    #region EDITOR

    void Reset() {
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();
    }

    void OnDrawGizmosSelected() {
        var interactable = GetInteractable();
        bool hasInteractable = interactable != null;
        DebugExtension.DrawBounds(new Bounds(transform.position, Vector3.one / 2), hasInteractable ? Color.red : Color.white);
    }

    #endregion

    #region FUNCTIONALITY

    protected virtual void Awake() {
        // The renderer stays off until the first Show, so a tile is hidden at start.
        spriteRenderer.enabled = false;
        // Only the first tile to wake starts the counter, so it advances about 30 times a second
        // however many tiles exist.
        if (!updater) {
            updater = true;
            Observable.Interval(TimeSpan.FromSeconds(1f / 30)).Subscribe(_ => spriteIndex++);
        }

        originalScale = spriteRenderer.transform.localScale;
        // Only a change between zero and a positive count starts a tween: after Show, Show, Hide
        // the count is 1 and nothing moves. Both completion callbacks read showCount again, so a
        // Show that comes during the shrink leaves the renderer on.
        showCountObservable.Select(sc => sc > 0).DistinctUntilChanged().Subscribe(show => {
            var tween = spriteRenderer.transform.DOScale(show ? originalScale : Vector3.zero, 0.1f);
            if (show) {
                //For smooth animation on show
                spriteRenderer.enabled = showCount > 0;
                tween.OnComplete(() => visible = showCount > 0);
            } else {
                visible = false;
                //For smooth animation on hide
                tween.OnComplete(() => spriteRenderer.enabled = showCount > 0);
            }
        });
    }

    protected virtual void Update() {
        if (visible) {
            UpdateSprite();
        }
    }

    void UpdateSprite() {
        // Mathf.Repeat wraps the shared counter into the sheet: with spriteIndex 7 and three
        // frames it picks frame 1.
        var newSprite = overwriteSpriteSheet == null || overwriteSpriteSheet.Length <= 0
            ? defaultAnimation[(int) Mathf.Repeat(spriteIndex, defaultAnimation.Length)]
            : overwriteSpriteSheet[(int) Mathf.Repeat(spriteIndex, overwriteSpriteSheet.Length)];

        spriteRenderer.sprite = newSprite;
    }

    public void UseDefaultAnimation() {
        SetAnimation(Animation.Default);
    }

    /// <summary>
    /// Custom and None reach the default branch and throw; Custom is set only through
    /// ShowWithCustomAnimation.
    /// </summary>
    public void SetAnimation(Animation animation) {
        currentAnimation = animation;
        switch (animation) {
            case Animation.Default:
                SetSpriteSheet(null);
                break;
            case Animation.Selected:
                SetSpriteSheet(selectedAnimation);
                break;
            case Animation.Combo:
                SetSpriteSheet(comboAnimation);
                break;
            case Animation.Target:
                SetSpriteSheet(targetAnimation);
                break;
            case Animation.Arrow:
                SetSpriteSheet(arrowAnimation);
                break;
            case Animation.Eye:
                SetSpriteSheet(visibleByEnemyHuman);
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(animation), animation, null);
        }
    }

    public enum Animation {
        Default,
        Selected,
        Combo,
        Target,
        Arrow,
        Custom,
        Eye,
        None,
    }

    void SetSpriteSheet(Sprite[] newSpritesheet) {
        overwriteSpriteSheet = newSpritesheet;
        UpdateSprite();
    }

    /// <summary>
    /// Lower values sort first in GetObject, so an enemy or a box (1) is picked before a brick
    /// (100).
    /// </summary>
    static readonly System.Collections.Generic.Dictionary<Type, int> priorityValues = new System.Collections.Generic.Dictionary<Type, int> {
        {typeof(IEnemy), 1},
        {typeof(BoxDraggable), 1},
        {typeof(Brick), 100}
    };

    /// <summary>
    /// Returns the value of the first entry whose key type the given type can be assigned to, and 1
    /// for any type with no entry.
    /// </summary>
    static int GetPriority(Type type) {
        foreach (var pair in priorityValues) {
            if (pair.Key.IsAssignableFrom(type)) {
                return pair.Value;
            }
        }
        return 1;
    }

    [CanBeNull]
    public T GetObject<T>() {
        // The ray points straight up from y -10 under the tile's x and z, with no distance limit
        // and no layer mask, so it meets everything stacked on the tile.
        var position = transform.position.WithY(-10);
        Vector3 direction = Vector3.up;
        RaycastHit[] hits = Physics.RaycastAll(position, direction, Mathf.Infinity);

        // RaycastAll returns hits in no set order and OrderBy is stable, so among equal priorities
        // the hit order decides; when nothing matches, the result is the default of T.
        var result = hits.Select(hit => hit.transform.GetComponent<T>())
            .Where(hitObject => hitObject != null)
            .OrderBy(interactable => GetPriority(interactable.GetType()))
            .FirstOrDefault();

        return result;
    }

    public bool TryGetObject<T>(out T t) {
        t = GetObject<T>();
        return t != null;
    }

    [CanBeNull]
    public Zombie GetZombie() {
        // Only the zombie layer is tested, and only the first hit is checked for a Zombie.
        if (Physics.Raycast(transform.position.WithY(-10), Vector3.up, out var hit, Mathf.Infinity,
            1 << Layers.zombie)) {
            Zombie interactable = hit.transform.GetComponent<Zombie>();
            if (interactable != null) {
                return interactable;
            }
        }
        return null;
    }

    [CanBeNull]
    public IInteractable GetInteractable() {
        return GetInteractable<IInteractable>();
    }

    public T GetInteractable<T>() where T : IInteractable {
        // An enemy wins over any other T; an enemy that is not a T (a zombie, when a padlock door
        // looks for itself on the last waypoint) is passed over.
        var enemy = GetObject<IEnemy>();
        if (enemy is T) {
            return (T) enemy;
        }
        return GetObject<T>();
    }

    public bool TryGetInteractable<T>(out T interactable) where T : IInteractable {
        interactable = GetInteractable<T>();
        return interactable != null;
    }


    [ButtonGroup("visibility")]
    public virtual void Show() {
        // Each Show needs its own Hide before the tile hides.
        showCount++;
    }

    public void ShowWithAnimation(Animation animation) {
        SetAnimation(animation);
        Show();
    }

    public void ShowWithCustomAnimation(Sprite[] spriteSheet) {
        // currentAnimation is set directly because SetAnimation throws for Custom.
        currentAnimation = Animation.Custom;
        SetSpriteSheet(spriteSheet);
        Show();
    }

    [ButtonGroup("visibility")]
    public void Hide() {
        // The clamp keeps extra Hides from pushing the count below zero, so one later Show always
        // shows the tile.
        showCount = Mathf.Max(0, showCount - 1);
    }

    #endregion

    #region MOVEMENT

    //If a cube is between this tile and the destiny tile then it detects a wall
    public static bool HasWall(Vector3 a, Vector3 b) {
        // Any collider on the wall layer that crosses the segment counts as a wall.
        const int layerMask = 1 << Layers.wall;
        return Physics.Linecast(a, b, layerMask);
    }

    public static bool HasWall(Tile a, Tile b) {
        return HasWall(a.position, b.position);
    }

    public void SetDirection(Vector3 dir) {
        // The angle is snapped to a multiple of 90 degrees: dir (0,0,1) gives atan2 90 and ratio
        // 1, so 90, and dir (1,0,-2) gives about -63.4, ratio -1, so -90. The sprite is then laid
        // flat by x 90 and turned about z.
        float angle = Mathf.Atan2(dir.z, dir.x) * Mathf.Rad2Deg;
        //To the nearest 90  multiple
        int ratio = Mathf.RoundToInt(angle / 90);
        angle = 90 * ratio;
        
        //up x= 90;
        //side angle; z y= 90; 
        dir = new Vector3(90, 0, angle);

        spriteRenderer.transform.eulerAngles = dir;
    }


    [CanBeNull]
    public Tile GetNeighborFromDirection(Vector3 dir) {
        // dir is not normalized, so its length sets how far away the neighbour is looked for.
        var neighborPosition = transform.position + dir;
        return GetTileAtPoint(neighborPosition);
    }

    public bool TryGetNeighborFromDirection(Vector3 dir, out Tile tile) {
        tile = GetNeighborFromDirection(dir);
        return tile != null;
    }

    /// <summary>
    /// Looks in the four axis directions in the order forward, back, left, right, and leaves out
    /// the directions with no tile.
    /// </summary>
    public Tile[] GetNeighbors() {
        var result = new System.Collections.Generic.List<Tile>();
        if (TryGetNeighborFromDirection(Vector3.forward, out var tile)) {
            result.Add(tile);
        }
        if (TryGetNeighborFromDirection(Vector3.back, out tile)) {
            result.Add(tile);
        }
        if (TryGetNeighborFromDirection(Vector3.left, out tile)) {
            result.Add(tile);
        }
        if (TryGetNeighborFromDirection(Vector3.right, out tile)) {
            result.Add(tile);
        }
        return result.ToArray();
    }

    public bool HasNeighbor(Tile tile) {
        return GetNeighbors().Contains(tile);
    }

    

    [CanBeNull]
    public static Tile GetTileAtPoint(Vector3 point) {
        // The segment runs from y 2000 down to y -2000 at the point's x and z on the tile layer
        // only, so the point's own y has no effect. A hit collider without a Tile also gives null.
        Vector3 startPosition = new Vector3(point.x, 2000, point.z);
        Vector3 endPosition = new Vector3(point.x, -2000, point.z);

        int layerMask = 1 << Layers.tile;

        RaycastHit hit;
        if (Physics.Linecast(startPosition, endPosition, out hit, layerMask)) {
            return hit.collider.GetComponent<Tile>();
        }
        return null;
    }

    public static bool TryGetTileAtPoint(Vector3 position, out Tile tile) {
        tile = GetTileAtPoint(position);
        return tile != null;
    }

    public Tile[] GetTilesFromDirection(Vector3 direction) {
        var result = new System.Collections.Generic.List<Tile>();
        int steps = 0;
        // Steps start at 1, so this tile is left out. The walk stops at the first gap, so tiles
        // beyond a hole are not returned. The step length is the length of direction; a zero
        // direction returns no tiles.
        while (direction != Vector3.zero && TryGetTileAtPoint(transform.position + direction * ++steps, out var tile)) {
            result.Add(tile);
        }

        return result.ToArray();
    }

    public static Tile[] GetTilesBetweenPoints(Vector3 initialPoint, Vector3 endPoint) {
        // Samples at unit steps along the normalized line, with the distance rounded: from (0,0,0)
        // to (3,0,0) it checks 4 points, both ends included. Equal points check only the start.
        // Gaps are skipped rather than ending the walk, and a tile sampled twice is added once.
        var dir = (endPoint - initialPoint).normalized;
        var distance = Mathf.RoundToInt(Vector3.Distance(initialPoint, endPoint));
        var result = new System.Collections.Generic.List<Tile>();
        for (int i = 0; i <= distance; i++) {
            Tile tile;
            if (TryGetTileAtPoint(initialPoint + dir * i, out tile) && !result.Contains(tile)) {
                result.Add(tile);
            }
        }

        return result.ToArray();
    }

    /*
     * Returns the sequencial array of tiles that can be used on a combo
     * It will stop as soon as it finds a wall or an obstacle (like bricks).
     * The last tile on the array is the one you should use.
     */
    public Tile[] GetSequencialValidTiles(Vector3 direction) {
        if (direction == Vector3.zero) {
            return new Tile[0];
        }

        var result = new System.Collections.Generic.List<Tile>();
        int steps = 0;

        // A wall right next to this tile blocks the whole direction.
        if (HasWall(transform.position, transform.position + direction)) {
            return new Tile[0];
        }

        while (TryGetTileAtPoint(transform.position + direction * ++steps, out var tile)) {

            //Loop ended, there is no more tiles on this direction
            if (result.Count > 0 && Equals(tile, result.Last())) {
                break;
            }

            //Tile could not receive an attack due to a wall between the two.
            if (result.Count > 0 && HasWall(tile, result.Last())) {
                break;
            }

            //Tile with an obstacle
            if (tile.TryGetObject<IInteractable>(out var interactable) && !interactable.canJoinTile) {
                break;
            }

            result.Add(tile);
        }

        return result.ToArray();
    }

    #endregion

    [CanBeNull]
    public static Tile FromScreenPoint(Vector2 screenPoint, Camera cam = null) {
        // With no camera given, Camera.main is used.
        if (cam == null) {
            cam = Camera.main;
        }

        var ray = cam.ScreenPointToRay(screenPoint);

        // Only the tile layer is hit, at any distance, so objects standing on a tile do not block
        // the pick.
        if (Physics.Raycast(ray, out var hit, float.MaxValue, 1 << Layers.tile)) {
            var tile = hit.collider.GetComponent<Tile>();
            if (tile != null) {
                return tile;
            }
        }

        return null;
    }
}
