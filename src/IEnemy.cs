using System;
using UniRx;

/// <summary>
/// An entity that plays in the enemies' turn and that the player can shoot or stun.
/// </summary>
public interface IEnemy
{
    bool isDead { get; }

    IObservable<Unit> ProcessTurn();

    /// <summary>
    /// Puts the enemy on the pose its turn would end on; false when that killed the player.
    /// </summary>
    bool SkipTurnAnimation();

    void Stun();
    void GetShot();
}
