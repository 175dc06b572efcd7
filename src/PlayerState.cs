/// <summary>
/// Player action states, from idle through box moving and attacking to dead.
/// </summary>
public enum PlayerState
{
    Idle,
    Walking,
    BeginMoveBox,
    MovingBox,
    Attacking,
    UsingRangedWeapon,
    Dead
}
