/*
 * Animator state behaviour that slides the animated object in a straight line toward
 * targetPosition, at speed units per second, while the state runs. On entering, it caches the
 * transform and its IEntity. Each update then moves the object, fires entityMoveSignal after every
 * full unit travelled and again on arrival, and raises OnCompleted once.
 */
using System;
using UniRx;
using UnityEngine;

public class EntityMovementStateMachine : StateMachineBehaviour
{
    public EntityMoveSignal entityMoveSignal;
    public Vector3 targetPosition;
    public float speed;

    public event Action OnCompleted;

    private Transform transform;
    private IEntity hostEntity;
    private Vector3 lastPos, initialPos;

    public bool completed { get; private set; }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        completed = false;
        transform = animator.transform;
        hostEntity = transform.GetComponent<IEntity>();
        initialPos = lastPos = transform.position;

        if (entityMoveSignal == null)
        {
            Debug.LogError("entityMoveSignal não foi definido para esse EntityMovementStateMachine", transform);
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (completed)
        {
            return;
        }

        transform.position = Vector3.MoveTowards(transform.position, targetPosition, Time.deltaTime * speed);

        // Distance is measured from the last signalled point, not the start, so a 3.5-unit trip
        // fires three progress signals and then the arrival one.
        if (Vector3.Distance(lastPos, transform.position) >= 1f)
        {
            lastPos = transform.position;
            entityMoveSignal.Fire(hostEntity);
        }

        float distance = Vector3.Distance(transform.position, targetPosition);
        if (distance <= 0.01f)
        {
            completed = true;
            
            OnCompleted?.Invoke();
            
            entityMoveSignal.Fire(hostEntity);
            Debug.Log("Path Completed", transform);
        }
        
        DebugExtension.DebugPoint(targetPosition, 1, 0, depthTest: true);
    }

    public IObservable<Unit> OnCompletedAsObservable()
    {
        // Take(1) ends the stream after the first completion, which also removes the handler.
        return Observable.FromEvent(e => OnCompleted += e, e => OnCompleted -= e).Take(1);
    }
}
