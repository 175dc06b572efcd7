/*
 * Presents the persistent Inventory and a TemporaryInventory as one inventory during play. Money
 * earned is held in internalMoney, and a pistol in internalGotPistol, until Save folds them into
 * the persistent inventory; reads combine all sources. Bullets read as the sum of both
 * inventories, are added only to the persistent one and are spent from the temporary one first.
 * The observable methods merge the relevant change streams and map every signal to the combined
 * value, so subscribers receive totals.
 */
using System;
using UniRx;
using UnityEngine;
using Zenject;
using Sirenix.OdinInspector;

public class GameplayInventory : IInventory, IDisposable
{
    [ShowInInspector]
    private readonly Inventory inventory;

    [ShowInInspector]
    private readonly TemporaryInventory temporaryInventory;

    [ShowInInspector]
    public int internalMoney;

    [ShowInInspector]
    public bool internalGotPistol;

    private readonly Subject<int> moneySubject;
    private readonly Subject<bool> gotPistolSubject;

    public GameplayInventory(Inventory inventory, TemporaryInventory temporaryInventory)
    {
        this.inventory = inventory;
        this.temporaryInventory = temporaryInventory;
        internalGotPistol = inventory.gotPistol;

        moneySubject = new Subject<int>();
        gotPistolSubject = new Subject<bool>();
    }

    public int bullets {
        get
        {
            return inventory.bullets + temporaryInventory.bullets;
        }
    }
    public int life
    {
        get
        {
            return inventory.life;
        }
        set
        {
            inventory.life = value;
        }
    }

    public int money
    {
        get
        {
            // Uncommitted earnings plus the persistent field; after Save the first term is 0 and
            // the total is unchanged.
            return internalMoney + inventory.m_money;
        }
    }

    public bool gotPistol
    {
        get
        {
            return inventory.gotPistol || internalGotPistol || temporaryInventory.gotPistol;
        }
        set
        {
            internalGotPistol = value;
            // Emits the combined flag, which stays true while either of the other sources holds a
            // pistol.
            gotPistolSubject.OnNext(gotPistol);
        }
    }

    public bool hasInfiniteLives => inventory.hasInfiniteLives;

    public void Save()
    {
        // A pistol only in the temporary inventory stays there until the stage merges it.
        inventory.gotPistol = inventory.gotPistol || internalGotPistol;
        // Writes the field directly, which bypasses Inventory's money setter, its notification and
        // its auto-save; the value reaches PlayerPrefs when the inventory is next saved. This must
        // run before internalMoney is reset, since money includes it.
        inventory.m_money = money;

        internalMoney = 0;
    }

    public void AddMoney(int amount)
    {
        internalMoney += amount;

        moneySubject.OnNext(money);
    }

    public void SpendMoney(int amount)
    {
        var slatedForSpending = internalMoney;
        slatedForSpending -= amount;
        if(slatedForSpending < 0)
        {
            // Example: internalMoney 5 and a spend of 8 give -3, so 3 is taken from the persistent
            // money and the uncommitted amount becomes 0.
            inventory.money -= Mathf.Abs(slatedForSpending);
            internalMoney = 0;
        }
        else
        {
            internalMoney = slatedForSpending;
        }
        moneySubject.OnNext(money);
    }

    public void AddBullet(int amount)
    {
        inventory.bullets += amount;
    }

    public void SpendBullet(int amount)
    {
        // Temporary bullets are used before persistent ones, one bullet at a time.
        for (var i = 0; i < amount; i++)
        {
            if (temporaryInventory.bullets > 0)
            {
                temporaryInventory.bullets--;
            }
            else
            {
                inventory.bullets--;
            }
        }
    }

    public IObservable<int> LifeAsObservable()
    {
        return inventory.LifeAsObservable();
    }

    public IObservable<int> MoneyAsObservable()
    {
        return Observable.Merge(
            moneySubject,
            inventory.MoneyAsObservable()
            ).Select(_ => money);
    }

    public IObservable<bool> GotPistolAsObservable()
    {
        return Observable.Merge(
            gotPistolSubject,
            inventory.GotPistolAsObservable(),
            temporaryInventory.GotPistolAsObservable()
            ).Select(_ => gotPistol);
    }

    public IObservable<int> BulletsAsObservable()
    {
        return Observable.Merge(
            inventory.BulletsAsObservable(),
            temporaryInventory.BulletsAsObservable()
            ).Select(_ => bullets);
    }

    public void Dispose()
    {
        moneySubject.Dispose();
        gotPistolSubject.Dispose();
    }
}
