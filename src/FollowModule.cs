/*
 * Keeps the camera at a fixed height over the player's area and eases it toward a target point
 * each frame. In Auto mode, Update picks the target from the player's walk, or recentres when the
 * player leaves a central viewport box. In Manual mode, entered on a drag and left after two ended
 * turns without one, the target is wherever the drag left the camera. UpdateFollowTarget then
 * chooses among panorama, stored or clamped targets, eases there, and derives panorama progress
 * from the camera's height. Clamping keeps the view inside the limiter box.
 */
using System;
using Extensions;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class FollowModule : CameraModule
{
    /// <summary>
    /// Viewport margins: the player is inside when x lies strictly between 0.3 and 0.7 and y
    /// strictly between 0.4 and 0.6.
    /// </summary>
    private readonly UnityEngine.Vector2 cameraBounds = new UnityEngine.Vector2(0.3f, 0.4f);
    private BoxCollider camLimiter;

    private readonly float cameraHeight;

    public bool dontFollowPlayer;

    [Sirenix.OdinInspector.ShowInInspector]
    private UnityEngine.Vector3 lastNotFollowingPoint;

    [Sirenix.OdinInspector.ShowInInspector]
    private Vector3 targetPointToMove;

    [Sirenix.OdinInspector.ShowInInspector]
    public float currentPanoramaPercent { get; private set; }

    [Sirenix.OdinInspector.ShowInInspector]
    public bool isOnPanoramaMode => currentPanoramaPercent > 0.01f;

    [Sirenix.OdinInspector.ShowInInspector]
    private Vector3 panoramaPosition;

    /// <summary>
    /// While this is set in Auto mode, no new target is chosen. It clears once the player is back
    /// inside the bounds or close to a screen edge.
    /// </summary>
    public bool dontClampUntilPlayerCentralizeSelf = true;

    public enum FollowMode
    {
        Auto,
        Manual
    }

    public FollowMode followMode { get; private set; }

    private Vector3 clampSmoothDampVel;

    private bool internalIsPanoramaMode;
    private Vector3[] playerLastMovementPath;

    private int turnsWithoutPlayerMoveCamera;
    private IObservable<bool> panoramaStageChangeStream;

    public FollowModule(BoxCollider camLimiter, float cameraHeight, Vector3 panoramaPosition)
    {
        this.camLimiter = camLimiter;
        this.panoramaPosition = panoramaPosition;
        this.cameraHeight = cameraHeight;

        // Starting at 1 makes isOnPanoramaMode true until the first UpdateFollowTarget derives the
        // real value from height.
        currentPanoramaPercent = 1f;

        camera.OnEnableAsObservable()
              .Subscribe(_ => targetPointToMove = transform.position)
              .AddTo(camera);
    }

    public override void Start()
    {
        // Stores the path each time the player starts moving; it is used to aim the camera at the
        // walk's midpoint.
        player.OnBeginMove += data => { playerLastMovementPath = data.fullMovementPath; };
        lastNotFollowingPoint = camera.transform.position;
        CentralizePlayer();

        var dragModule = GetModule<DragModule>();
        dragModule.OnDragBegin += _ => { turnsWithoutPlayerMoveCamera = 0; followMode = FollowMode.Manual; };
        // Counts ended turns since the last drag; after the second, Manual returns to Auto. For
        // example: drag, end turn (1), end turn (2) switches back.
        player.OnEndTurn += () =>
        {
            turnsWithoutPlayerMoveCamera += 1;
            if (turnsWithoutPlayerMoveCamera >= 2)
            {
                if (followMode == FollowMode.Manual)
                {
                    followMode = FollowMode.Auto;
                }
            }
        };
    }

    public override void Update()
    {
        if (followMode == FollowMode.Auto)
        {
            if (dontClampUntilPlayerCentralizeSelf)
            {
                if (IsPlayerInsideCameraBounds())
                {
                    dontClampUntilPlayerCentralizeSelf = false;
                }
                else
                {
                    // Clapming until player reach bounds
                    var playerInScreenPoints = (GetPlayerPointInBounds() - Vector2.one / 2) * 2;
                    // The viewport point is mirrored and remapped so 0 is screen centre and 1 an
                    // edge. For example, viewport x 0.97 gives 0.03, then (0.03 − 0.5) × 2 =
                    // −0.94, absolute 0.94, past 0.9, so clamping resumes.
                    playerInScreenPoints = playerInScreenPoints.Abs();
                    if (playerInScreenPoints.x > 0.9f || playerInScreenPoints.y > 0.9f)
                    {
                        dontClampUntilPlayerCentralizeSelf = false;
                    }
                }
            }
            else
            {
                if (player.state == PlayerState.Walking)
                {
                    ProcessPlayerWalkFollowBehaviour();
                }
                else if (!IsPlayerInsideCameraBounds())
                {
                    CentralizePlayer();
                }
            }
        }
        else if (!isOnPanoramaMode && internalIsPanoramaMode == false)
        {
            // In Manual mode the target follows the camera itself at the follow height, so the
            // drag position is kept and then clamped.
            targetPointToMove = camera.transform.position.WithY(cameraHeight);
        }

        UpdateFollowTarget();
    }

    private void ProcessPlayerWalkFollowBehaviour()
    {
        // No path, or a path of one point, leaves the last target unchanged.
        if (playerLastMovementPath == null || playerLastMovementPath.Length == 1)
        {
            return;
        }
        // Aims at the midpoint between the player and the path's end: a player at (0,0,0) and an
        // end at (10,0,4) give (5,0,2).
        Vector3 meanPath = (player.position + playerLastMovementPath.Last()) / 2;
        targetPointToMove = GetCameraPointToCentralize(meanPath);
        targetPointToMove.y = cameraHeight;

        DebugExtension.DebugWireSphere(targetPointToMove, Color.magenta);
        DebugExtension.DebugWireSphere(meanPath, Color.magenta);
    }

    /// <summary>
    /// Sets the target that puts the player at screen centre, clamped to the limiter and set to the
    /// follow height.
    /// </summary>
    public void CentralizePlayer()
    {
        targetPointToMove = ClampInsideCameraBounds(GetCameraPointToCentralize(player.position));
        targetPointToMove.y = cameraHeight;
    }

    public bool IsPlayerInsideCameraBounds()
    {
        Vector2 playerPosInCameraViewportPosition = camera.WorldToViewportPoint(player.transform.position);
        float horizontalLimit = cameraBounds.x;
        float verticalLimit = cameraBounds.y;

        if (playerPosInCameraViewportPosition.x <= horizontalLimit || playerPosInCameraViewportPosition.x >= 1f - horizontalLimit)
        {
            return false;
        }

        if (playerPosInCameraViewportPosition.y <= verticalLimit || playerPosInCameraViewportPosition.y >= 1f - verticalLimit)
        {
            return false;
        }

        return true;
    }

    private Vector2 GetPlayerPointInBounds()
    {
        return Vector3.one - camera.WorldToViewportPoint(player.transform.position);
    }

    public Vector3 GetCameraPointToCentralize(Vector3 targetPointToCentralize)
    {
        // Finds the world point at screen centre at the target's distance, then shifts the camera
        // horizontally by the gap while keeping its height.
        var viewportCenterPoint = camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, Vector3.Distance(targetPointToCentralize, camera.transform.position)));
        Vector3 diff = (targetPointToCentralize) - viewportCenterPoint;
        diff.y = 0;
        return camera.transform.position + diff;
    }

    public void UpdateFollowTarget()
    {
        Vector3 targetPosition = camera.transform.position;

        if (followMode == FollowMode.Auto)
        {
            if (!setup.followPlayer)
            {
                targetPosition = internalIsPanoramaMode ? panoramaPosition : lastNotFollowingPoint;
            }
            else if (dontFollowPlayer)
            {
                if (!isOnPanoramaMode)
                {
                    // Not recorded in panorama, so the camera returns to the spot it had before
                    // rising.
                    lastNotFollowingPoint = camera.transform.position;
                }

                targetPosition = internalIsPanoramaMode ? panoramaPosition : lastNotFollowingPoint;
            }
            else if (internalIsPanoramaMode)
            {
                targetPosition = panoramaPosition;
            }
            else if (isOnPanoramaMode)
            {
                targetPosition = targetPointToMove.WithY(cameraHeight);
            }
            else
            {
                targetPosition = ClampInsideCameraBounds(targetPointToMove.WithY(cameraHeight));
            }
        }
        else if (followMode == FollowMode.Manual)
        {
            if (internalIsPanoramaMode)
            {
                targetPosition = panoramaPosition;
            }
            else if (isOnPanoramaMode)
            {
                targetPosition = targetPointToMove.WithY(cameraHeight);
            }
            else
            {
                targetPosition = ClampInsideCameraBounds(targetPointToMove.WithY(cameraHeight));
            }
        }

        // Uses a 0.5-second smoothing time; clampSmoothDampVel carries the velocity between
        // frames.
        camera.transform.position = Vector3.SmoothDamp(camera.transform.position, targetPosition, ref clampSmoothDampVel, 0.5f);

        // Panorama progress comes from height: with cameraHeight 12 and panorama y 30, a camera at
        // 21 gives 0.5. isOnPanoramaMode ends once the value drops to 0.01 or below, about 0.18
        // above 12.
        currentPanoramaPercent = Mathf.Clamp01(Mathf.InverseLerp(cameraHeight, panoramaPosition.y, camera.transform.position.y));
    }

    public void ClampCamera()
    {
        camera.transform.position = ClampInsideCameraBounds(camera.transform.position);
    }

    public Vector3 ClampInsideCameraBounds(Vector3 curPos)
    {
        if (camLimiter == null)
        {
            return curPos;
        }

        float distance = cameraHeight;
        // Visible ground extent at cameraHeight. With 12 and a 60° field of view, height ≈ 2 × 12
        // × 0.577 ≈ 13.86, and at 16:9 width ≈ 24.6, so x is kept 12.3 inside each side.
        float frustumHeight = 2.0f * distance * Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
        float frustumWidth = frustumHeight * camera.aspect;

        float frustumWidthHalved = (frustumWidth / 2);

        var start = camLimiter.bounds.min;
        var end = camLimiter.bounds.max;

        // z is kept at least one full frustum height above the limiter's minimum and no further
        // than its maximum; y is left as given.
        var clampedCameraPosition = new Vector3(
            Mathf.Clamp(curPos.x, start.x + frustumWidthHalved, end.x - frustumWidthHalved),
            curPos.y,
            Mathf.Clamp(curPos.z, start.z + frustumHeight, end.z));

        return clampedCameraPosition;
    }

    public void SetPanoramaMode(bool panoramaState)
    {
        // Sets only the requested state; isOnPanoramaMode follows as the camera height changes.
        internalIsPanoramaMode = panoramaState;
    }

    public IObservable<bool> OnPanoramaStateChangeAsObservable()
    {
        // Created once and cached. The stream polls isOnPanoramaMode every frame and emits when it
        // changes.
        return panoramaStageChangeStream ?? (panoramaStageChangeStream = this.ObserveEveryValueChanged(a => a.isOnPanoramaMode));
    }
}
