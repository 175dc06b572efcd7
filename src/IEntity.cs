using System;
using UniRx;
using UnityEngine;

/// <summary>
/// Anything that stands on the grid, takes turns and can die: the player, zombies and guards.
/// </summary>
public interface IEntity
{
    Transform transform { get; }
    Vector3 position { get; }
    bool isDead { get; }

    IObservable<Unit> ProcessTurn();
    void DieByFallOnHole();
}
