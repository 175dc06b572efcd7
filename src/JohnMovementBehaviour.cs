/*
 * Animator state behaviour that walks the Player along the shared static path, one waypoint at a
 * time at 3 units per second, and turns it to face each next leg with a short tween. The path,
 * signal and events are static, so whatever sets path before the state starts drives the walk, and
 * Stop can end it from anywhere by emptying the path. Reaching the last waypoint clears
 * is_walking, and leaving the state raises OnPathCompleted and fires the move signal.
 */
using System;
using System.Linq;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;

public class JohnMovementBehaviour : StateMachineBehaviour 
{
    public static EntityMoveSignal entityMoveSignal;
    public static Vector3[] path;

    public static event Action OnPathCompleted;
    public static event Action <int> OnWaypointChanged;
    private static int currentPathIndex;
    private static Tweener doRotate;
    private Transform transform;
    private Player player;
    private Vector3 lastPos;

    public override void OnStateEnter (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        currentPathIndex = 0;
        transform = animator.transform;
        lastPos = transform.position;
        player = transform.GetComponent<Player>();
        // The first leg is faced only when one exists, since index 1 needs index 0 as its start.
        if (path.Length > 1)
        {
            LookToIndex(1);
        }
    }

    public override void OnStateMove (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // An empty path, for example after Stop, or a finished one only turns walking off.
        if (path.Length == 0 || currentPathIndex >= path.Length)
        {
            animator.SetBool("is_walking", false);
            return;
        }

        transform.position = Vector3.MoveTowards(transform.position,
                                                 path[currentPathIndex],
                                                 Time.deltaTime * 3f);

        float distance = Vector3.Distance(transform.position, path [currentPathIndex]);
        bool isZero = Mathf.Approximately (distance, 0);
        if(isZero) {
            if ((currentPathIndex += 1) <= path.Length)
                {
                    if (currentPathIndex + 1 < path.Length)
                    {
                        LookToIndex(currentPathIndex + 1);
                    }
                    // Reaching path[0] gives index 1 and is not reported. Reaching path[1] gives
                    // index 2, so the value passed is the index of the next waypoint.
                    if (currentPathIndex - 1 > 0)
                    {
                        OnWaypointChanged?.Invoke(currentPathIndex);
                        entityMoveSignal.Fire(player);
                    }
                }

            if (currentPathIndex == path.Length)
            {             
                animator.SetBool("is_walking", false);        
            }
        }     
    }

    public override void OnStateExit (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        OnPathCompleted?.Invoke();
        entityMoveSignal.Fire(player);
    }

    void LookToIndex (int index) {
        Vector3 thisDes = path[index];
        Vector3 lastDes = path[index - 1];
        Vector3 dir = thisDes - lastDes;
        var lookR = Quaternion.LookRotation(dir);
        var euler = lookR.eulerAngles;
        euler.z = euler.x = 0;
        // The tween is kept in the static field so that Stop can kill a turn in progress.
        doRotate = transform.DORotate(euler, 0.3f);
               
        // The first turn, made on entering, starts at once, and later turns wait 0.25 s.
        if (currentPathIndex != 0)
            {
                doRotate.SetDelay(0.25f);
            }
    }

    bool HasEnemyOnTile(Vector3 p)
    {
        Tile tile;
        if (Tile.TryGetTileAtPoint(p, out tile))
        {
            IEntity entity; 
            return tile.GetNeighbors().Any(t => t.TryGetObject(out entity) && !entity.isDead && !(entity is Player));
        }
        return false;
    }

    public static void Stop()
    {
        path = new Vector3[0];
        doRotate?.Kill();
        OnPathCompleted?.Invoke();
    }

    public static IObservable<Unit> OnPathCompletedAsObservable()
    {
        return Observable.FromEvent(e => OnPathCompleted += e, e => OnPathCompleted -= e);
    }
    public static IObservable<int> OnWaypointChangedAsObservable()
    {
        return Observable.FromEvent<int>(e => OnWaypointChanged += e, e => OnWaypointChanged -= e);
    }
}
