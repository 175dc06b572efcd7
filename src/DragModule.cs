/*
 * Pans the camera across the ground by following a finger or pointer, with inertia after release.
 * Update reads the input service's state each frame and runs a begin, update, end or coasting
 * step. It stands down when camera movement is disabled, when panorama is active, or when the
 * gesture started on the player. Screen points become ground points by raycasting the tile layer,
 * and the camera moves by their difference so the touched ground stays under the finger. Drag
 * begin, update and end are raised as events and also exposed as observables.
 */
using Extensions;
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class DragModule : CameraModule
{
    [Sirenix.OdinInspector.ShowInInspector] public bool isPlayerDragging { get; private set; }

    public Vector3 lastWorldPos;

    /// <summary>
    /// World units per second, carried into the coasting phase after release and decayed by
    /// SmoothDamp.
    /// </summary>
    public Vector3 inputDragSpeed;
    public Vector3 dragSpeedSmoothDamp;

    private readonly FollowModule followModule;
    private readonly InputService inputService;

    /// <summary>
    /// Set when a gesture begins on the player and kept until the input ends, so the whole gesture
    /// is ignored for panning.
    /// </summary>
    public bool hasIntentionToClickAtJohn = false;

    public DragModule(FollowModule followModule, InputService inputService)
    {
        this.followModule = followModule;
        this.inputService = inputService;
    }

    public override void Start()
    {
        // Clears the player-touch flag on every camera frame, including frames when the controller
        // skips this module's Update.
        camera.UpdateAsObservable()
              .Subscribe(_ =>
              {
                  if (inputService.state == InputService.State.End || inputService.state == InputService.State.None)
                  {
                      hasIntentionToClickAtJohn = false;
                  }
              })
              .AddTo(camera);
    }

    public override void Update()
    {
        if (inputService.state == InputService.State.End || inputService.state == InputService.State.None)
        {
            hasIntentionToClickAtJohn = false;
        }

        // Panning is blocked by the setup flag, by panorama, and by a touch on the player.
        if (!setup.playerCanMoveCamera || followModule.isOnPanoramaMode || IsTouchingOnPlayer())
        {
            return;
        }

        switch (inputService.state)
        {
            // With no input, the camera coasts on its remaining speed.
            case InputService.State.None:
                SmoothDamp();
                break;
            case InputService.State.Begin:
                InputBegin(inputService.lastSceenPos);
                break;
            case InputService.State.Update:
                InputUpdate(inputService.lastSceenPos);
                break;
            case InputService.State.End:
                InputEnd(inputService.lastSceenPos);
                break;
        }
    }

    private bool IsTouchingOnPlayer()
    {
        if (player.isCreatingWalkPath)
        {
            return true;
        }

        if (hasIntentionToClickAtJohn)
        {
            return true;
        }

        // Only the first frame of a gesture is tested; later frames rely on the stored flag.
        if (inputService.state != InputService.State.Begin)
        {
            return false;
        }

        var distancePlayerAndCamera = Vector3.Distance(player.position, camera.transform.position);
        Vector3 nextClickBeforeChange = inputService.lastSceenPos;
        nextClickBeforeChange.z = distancePlayerAndCamera;
        // Unprojects the touch at the player's depth and counts it as a touch on the player when
        // within 0.7 units. For example, a touch landing 0.5 units from the player blocks panning
        // for the whole gesture.
        var worldTouchPos = camera.ScreenToWorldPoint(nextClickBeforeChange);
        var distanceBetweenTouchPointAndPlayer = Vector3.Distance(worldTouchPos, player.position);
        return hasIntentionToClickAtJohn = distanceBetweenTouchPointAndPlayer <= 0.7f;
    }

    private Vector3 ClampThisShit(Vector3 v, Vector3 min, Vector3 max)
    {
        return Vector3.Min(Vector3.Max(v, max), min);
    }

    private void SmoothDamp()
    {
        Vector3 inputDrag = inputDragSpeed * Time.deltaTime;
        // Coasting is horizontal only. The speed decays toward zero with a 0.25-second smoothing
        // time.
        inputDrag.y = 0;

        camera.transform.position += inputDrag;

        inputDragSpeed = Vector3.SmoothDamp(inputDragSpeed, Vector3.zero, ref dragSpeedSmoothDamp, 0.25f);
    }

    private void InputBegin(Vector2 screenPoint)
    {
        lastWorldPos = GetWorldPoint(screenPoint);
        inputDragSpeed = Vector3.zero;
    }

    private void InputUpdate(Vector2 screenPoint)
    {
        Vector3 worldPoint = GetWorldPoint(screenPoint);
        // lastWorldPos is not set in the inputBegin, so happens
        if (lastWorldPos == Vector3.zero)
        {
            lastWorldPos = worldPoint;
        }

        var dragAmount = lastWorldPos - worldPoint;
        dragAmount.y = 0;

        // A 0.2-unit dead zone separates taps from drags; once dragging, any movement counts. For
        // example, a ground shift of 0.15 does nothing, while 0.25 raises OnDragBegin, then
        // OnDragUpdate.
        var threshold = isPlayerDragging ? float.Epsilon : 0.2f;

        if (dragAmount.magnitude > threshold)
        {
            if (!isPlayerDragging)
            {
                OnDragBegin?.Invoke(screenPoint);
            }

            OnDragUpdate?.Invoke(dragAmount);
            isPlayerDragging = true;

            // Moving the camera by lastWorldPos minus worldPoint puts the originally touched
            // ground point back under the finger.
            camera.transform.position += dragAmount;
            // After the move, the same screen point hits ground about dragAmount further on. The
            // speed therefore comes out near dragAmount divided by the frame time, which feeds the
            // coast.
            lastWorldPos = GetWorldPoint(screenPoint);
            inputDragSpeed = ((lastWorldPos - worldPoint) / Time.deltaTime);
        }
    }

    private void InputEnd(Vector2 screenPoint)
    {
        if (isPlayerDragging)
        {
            OnDragEnd?.Invoke(screenPoint);
        }

        isPlayerDragging = false;
        // inputDragSpeed is kept so the camera keeps coasting after release; only the damping
        // velocity is reset.
        dragSpeedSmoothDamp = Vector3.zero;
    }

    private void ClampToKeepPlayerInView()
    {
        var viewportPlayerPoint = camera.WorldToViewportPoint(player.position);
        var minPoint = viewportPlayerPoint;
        var maxPoint = viewportPlayerPoint;
        var topPoint = viewportPlayerPoint;
        var bellowPoint = viewportPlayerPoint;

        minPoint.x = 0.1f;
        maxPoint.x = 0.9f;
        topPoint.y = 0.1f;
        bellowPoint.y = 0.9f;

        Vector3 worldMinPoint = camera.ViewportToWorldPoint(minPoint);
        Vector3 worldMaxPoint = camera.ViewportToWorldPoint(maxPoint);

        Vector3 worldTop = camera.ViewportToWorldPoint(topPoint);
        Vector3 worldBottom = camera.ViewportToWorldPoint(bellowPoint);


        var a = ClampThisShit(player.position, worldMinPoint, worldMaxPoint);
        var b = ClampThisShit(player.position, worldTop, worldBottom);

        b.y = a.y = player.position.y;

        DebugExtension.DebugPoint(b, Color.red);
        DebugExtension.DebugPoint(a, Color.blue);

        Debug.DrawLine(a, player.position);
        Debug.DrawLine(b, player.position);
        
        var playerToA = player.position - a;
        var playerToB = player.position - b;

        var playerViewOffset = playerToA + playerToB;

        if (playerViewOffset.magnitude > 1f)
        {
            inputDragSpeed = dragSpeedSmoothDamp = Vector3.zero;
        }
    
        camera.transform.position += playerViewOffset;
    }

    private Vector3 GetWorldPoint(Vector2 screenPoint)
    {
        var ray = camera.ScreenPointToRay(screenPoint);
        // Ground hits come from the tile layer only. Otherwise the point is unprojected at a depth
        // equal to the camera's height.
        if (Physics.Raycast(ray, out var hit, float.PositiveInfinity, 1 << Layers.tile))
        {
            return hit.point;
        }
        //can't do this point that way
        return camera.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, camera.transform.position.y));
    }

    public event Action<Vector3> OnDragBegin;
    public event Action<Vector3> OnDragUpdate;
    public event Action<Vector3> OnDragEnd;

    /// <summary>
    /// Each subscription attaches a handler to the event and detaches it on dispose.
    /// </summary>
    public IObservable<Vector3> OnDragBeginAsObservable() => Observable.FromEvent<Vector3>(e => OnDragBegin += e, e => OnDragBegin -= e);
    public IObservable<Vector3> OnDragUpdateObservable() => Observable.FromEvent<Vector3>(e => OnDragUpdate += e, e => OnDragUpdate -= e);
    public IObservable<Vector3> OnDragEndAsObservable() => Observable.FromEvent<Vector3>(e => OnDragEnd += e, e => OnDragEnd -= e);
}
