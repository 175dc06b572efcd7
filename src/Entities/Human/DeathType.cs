/*
 * Causes of death plus a delegate carrying one; HumanDeathType numbers differ, so Shot is 2 here
 * but 1 there.
 */
namespace Entities.Human
{
    public delegate void DeathDelegate(DeathType deathType);

    public enum DeathType
    {
        Suffocated,
        Zombie,
        Shot,
        FallInHole,
        Knife,
        Gas,
        HitByHuman,
        OutOfMoves
    }
    
    public enum HumanDeathType
    {
        Suffocated,
        Shot,
        Zombie,
        FallingHole
    }
}
