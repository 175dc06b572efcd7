using System;
using UniRx;

/// <summary>
/// What the player picks up during a stage. It becomes permanent only when the stage is
/// completed, through Merge.
/// </summary>
public class TemporaryInventory
{
    private readonly Subject<bool> gotPistolSubject = new Subject<bool>();
    private readonly Subject<int> bulletsSubject = new Subject<int>();
    private bool m_gotPistol;
    private int m_bullets;

    public bool clueFound { get; set; }

    public bool gotPistol
    {
        get => m_gotPistol;
        set
        {
            if (m_gotPistol == value) return;
            m_gotPistol = value;
            gotPistolSubject.OnNext(value);
        }
    }

    public int bullets
    {
        get => m_bullets;
        set
        {
            if (m_bullets == value) return;
            m_bullets = value;
            bulletsSubject.OnNext(value);
        }
    }

    /// <summary>
    /// Moves the pistol and bullets into the permanent inventory, so they are not counted twice
    /// afterwards. clueFound stays for the stage score.
    /// </summary>
    public void Merge(Inventory inventory)
    {
        if (gotPistol) inventory.gotPistol = true;
        inventory.bullets += bullets;
        gotPistol = false;
        bullets = 0;
    }

    public IObservable<bool> GotPistolAsObservable() => gotPistolSubject;

    public IObservable<int> BulletsAsObservable() => bulletsSubject;
}
