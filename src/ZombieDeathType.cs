/// <summary>
/// Ways a zombie dies; GetShot aliases Pistol's value 3, so the two compare equal.
/// </summary>
public enum ZombieDeathType 
{
    ComboA,
    ComboB,
    Stab,
    Pistol,
    Gas,
    FallOnHole,
    GetShot = Pistol
}
