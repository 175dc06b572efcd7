/// <summary>
/// Grid direction relative to a facing. The values are the animators' fall and attack direction
/// integers, as in AttackDirection.
/// </summary>
public enum Direction
{
    Forward = 0,
    Right = 1,
    Backward = 2,
    Left = 3
}
