/*
 * Moves the camera to frame a zombie and the player together, then returns it to where it was.
 * BeginCinematic stores the start position and enables the mode. While in the Begin state, Update
 * recomputes a viewpoint each frame and eases toward it while looking at the pair. The viewpoint
 * comes from candidates beside the midpoint, tilted until a ray clears the wall layers and kept
 * only if the camera needn't turn past maxYaw, with a circular search as fallback.
 * EndCinematicCamera tweens back and clears the mode when done.
 */
using DG.Tweening;
using Extensions;
using System;
using System.Linq;
using UnityEngine;

public class CinematicModule : CameraModule
{
    [SerializeField] private int minAngle = 60;
    [SerializeField] private int maxAngle = 75;
    [SerializeField] private float maxYaw = 91f; //If it's too much, the camera will feel awful to move. Yeah, it's a magic number;

    /// <summary>
    /// Rotation is captured once in Start; position is captured on each BeginCinematic.
    /// </summary>
    private Vector3 initialRotation;
    private Vector3 initialPosition;
    private Vector3 velocity;
    private Vector3 targetCinematicPoint;

    private enum State
    {
        Begin,
        End,
    }

    public bool inCinematicMode;

    private Transform targetZombie;
    private State state;

    public override void Start()
    {
        initialRotation = camera.transform.eulerAngles;
        state = State.Begin;
    }

    public override void Update()
    {
        if (state == State.Begin)
        {
            // targetZombie must have been set by BeginCinematic before the controller calls
            // Update.
            FindNicePointToMove(targetZombie.transform, player.transform, out var worldPoint, out var lookAtPoint);

            transform.position = Vector3.SmoothDamp(transform.position, worldPoint, ref velocity, 0.5f);
            transform.LookAt(lookAtPoint);
        }
    }

    public void BeginCinematic(Transform zombie)
    {
        targetZombie = zombie;
        initialPosition = transform.position;
        inCinematicMode = true;
        state = State.Begin;
        FindNicePointToMove(zombie.transform, player.transform, out targetCinematicPoint, out _);
    }

    public void EndCinematicCamera()
    {
        // Setting End stops Update from fighting the tween. The controller keeps calling Update
        // until the tween's completion clears inCinematicMode.
        state = State.End;
        DOTween.Sequence()
               .Append(transform.DOMove(initialPosition, 1f))
               .Join(transform.DORotate(initialRotation, 1f, RotateMode.FastBeyond360))
               .OnComplete(() => inCinematicMode = false);
    }

    private void FindNicePointToMove(Transform zombieTransform, Transform playerTransform, out Vector3 worldPoint, out Vector3 lookAtPoint)
    {
        var middlePoint = (zombieTransform.position + playerTransform.position) / 2;
        var pFix = middlePoint + Vector3.up * 4;

        // Two spots 4 units to either side along the zombie's right axis, 4 units above the
        // midpoint, tried nearest to the camera first.
        var posAlternatives = new[]
        {
            pFix + zombieTransform.right * 4,
            pFix - zombieTransform.right * 4,
        }.OrderBy(point => Vector3.Distance(point, transform.position)).ToArray();

        lookAtPoint = middlePoint + Vector3.up;
        for (int i = 0; i < posAlternatives.Length; i++)
        {
            if (FindNiceAngle(middlePoint, posAlternatives[i], minAngle, maxAngle, 6, out var finalPoint))
            {
                // The camera sits 5 units along the clear direction, inside the 6-unit ray that
                // proved it free.
                worldPoint = middlePoint + finalPoint * 5f;

                if (!IsGoodYaw(lookAtPoint, worldPoint))
                {
                    continue;
                }

                return;
            }
        }

         // Reached when neither side yields a clear direction within the yaw limit.
         worldPoint = GetProceduralPoint(lookAtPoint);
    }

    private Vector3 GetProceduralPoint(Vector3 lookAtPoint)
    {
        //Get circle points, and sort the best ones!

        var points = Enumerable.Range(0, 20)
                               .Select(i =>
                               {
                                   // Steps of π/10 radians (18°), so the 20 directions cover a
                                   // full circle. They are sorted so the one nearest the camera is
                                   // tried first.
                                   float angle = 0.31415927f * i;
                                   return new Vector3(Mathf.Sin(angle), 0f, Mathf.Cos(angle));
                               }).OrderBy(direction => Vector3.Distance(lookAtPoint + direction * 4, transform.position)).ToArray();


        for (int i = 0; i < 20; i++)
        {
            var point = lookAtPoint + points[i] * 4;
            if (FindNiceAngle(lookAtPoint, point, minAngle, maxAngle, 5f, out var good))
            {
                var finalPoint = lookAtPoint + good * 4;
                if (!IsGoodYaw(lookAtPoint, finalPoint))
                {
                    continue;
                }

                return finalPoint;
            }
        }

        // No direction passed, and the camera then eases toward the world origin.
        return Vector3.zero;
    }

    private static bool FindNiceAngle(Vector3 origin, Vector3 target, int initialIncrementalAngle, int maxIncrementalAngle, float maxDistance, out Vector3 goodDirection)
    {
        // Tries tilts from initialIncrementalAngle up to one below maxIncrementalAngle, one degree
        // at a time; with 60 and 75 that is 60° to 74°. The first tilt whose ray reaches
        // maxDistance without hitting Wall or CameraWall wins.
        for (int i = initialIncrementalAngle; i < maxIncrementalAngle; i++)
        {
            var diff = target - origin;
            var radiansAngle = Mathf.Atan2(diff.x, diff.z);
            var flatDirection = new Vector3(Mathf.Sin(radiansAngle), 0f, Mathf.Cos(radiansAngle));

            var flatRotation = Quaternion.LookRotation(flatDirection);
            // A negative angle about local X pitches the flat direction upward by i degrees.
            var tiltedRotation = flatRotation * Quaternion.AngleAxis(-i, new Vector3(1, 0, 0));
            var tiltedDirection = tiltedRotation * Vector3.forward;

            if (!Physics.Raycast(origin, tiltedDirection, maxDistance, LayerMask.GetMask("Wall", "CameraWall")))
            {
                goodDirection = tiltedDirection;
                return true;
            }
        }

        goodDirection = Vector3.zero;
        return false;
    }

    private static bool CanSee(Vector3 cameraPosition, Vector3 rootHumanPosition)
    {
        var wallMask = LayerMask.GetMask("Wall", "CameraWall");

        var point1 = rootHumanPosition + Vector3.up * 2;
        var point2 = rootHumanPosition + Vector3.up;

        if (Physics.Linecast(cameraPosition, point1, wallMask))
        {
            return false;
        }

        if (Physics.Linecast(cameraPosition, point2, wallMask))
        {
            return false;
        }
        return true;
    }

    private bool IsGoodYaw(Vector3 lookAtPoint, Vector3 finalPoint)
    {
        //Z-Axis = Forward
        var directionToFinalPoint = (lookAtPoint - finalPoint).WithY(0f).normalized;
        var cameraForward = transform.forward.WithY(0);
        // Compares horizontal directions only: the view from the candidate to the look point
        // against the camera's current heading. A candidate needing a turn of maxYaw or more is
        // rejected.
        return Vector3.Angle(directionToFinalPoint, cameraForward) < maxYaw;
    }
}
