/// <summary>
/// Entity that can be killed by a given zombie instance.
/// </summary>
public interface IZombieEnemy : IEntity
{
    void DieByZombie(Zombie zombie);
}
