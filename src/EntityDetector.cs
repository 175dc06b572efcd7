using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

/// <summary>
/// Keeps a list of the entities that are inside this trigger, with no duplicates, and reports each
/// entry and exit once.
/// </summary>
public class EntityDetector : MonoBehaviour
{
    public event Action<Entity> OnEntityEnter;
    public event Action<Entity> OnEntityExit;
    public List<Entity> entitiesInside;

    void Reset()
    {
        // Moved to Ignore Raycast so that this trigger does not block raycasts.
        this.gameObject.layer = Layers.Ignore_Raycast;
        if (!this.GetComponent<Collider>())
        {
            var boxCollider = gameObject.AddComponent<BoxCollider>();
            boxCollider.size = new Vector3(0.8f, 1f, 0.8f);
        }
        this.GetComponent<Collider>().isTrigger = true;
    }
    
    void OnTriggerEnter(Collider other)
    {
        var entity = other.GetComponent<Entity>();
        // The Contains check stops one entity with several colliders from being added twice.
        if (entity != null && !entitiesInside.Contains(entity))
        {
            entitiesInside.Add(entity);
            OnEntityEnter?.Invoke(entity);
        }
    }
    void OnTriggerExit(Collider other)
    {
        var entity = other.GetComponent<Entity>();
        if (entity != null && entitiesInside.Contains(entity))
        {
            entitiesInside.Remove(entity);
            OnEntityExit?.Invoke(entity);
        }
    }

    public bool Contains(Entity entity)
    {
        return entitiesInside.Contains(entity);
    }

    public IObservable<Entity> OnEntityEnterAsObservable()
    {
        return Observable.FromEvent<Entity>(
            e => OnEntityEnter += e,
            e => OnEntityEnter -= e
        );
    }
    public IObservable<Entity> OnEntityExitAsObservable()
    {
        return Observable.FromEvent<Entity>(
            e => OnEntityExit += e,
            e => OnEntityExit -= e
        );
    }
}
