using System;
using UniRx;

/// <summary>
/// Lives, money, bullets and the pistol, as the HUD, the store and the pickups use them.
/// </summary>
public interface IInventory
{
    int life { get; set; }
    int money { get; }
    int bullets { get; }
    bool gotPistol { get; }
    bool hasInfiniteLives { get; }

    void Save();
    void AddMoney(int amount);
    void SpendMoney(int amount);
    void AddBullet(int amount);
    void SpendBullet(int amount);

    IObservable<int> LifeAsObservable();
    IObservable<int> MoneyAsObservable();
    IObservable<int> BulletsAsObservable();
    IObservable<bool> GotPistolAsObservable();
}
