/*
 * Side of an attack relative to the attacker; values run clockwise: Forward 0, Right 1, Backward
 * 2, Left 3.
 */
namespace Entities.Human
{
    public enum AttackDirection
    {
        Left = 3,
        Right = 1,
        Forward = 0,
        Backward = 2
    }
}
