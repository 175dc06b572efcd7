/*
 * Decides whether a daily reward is due from the inventory's reward count and last reward time. It
 * grants money scaled by a remote multiplier, then records the grant, raises OnGiveReward and
 * fires the collected signal.
 */
using System;
using UnityEngine;

public class DailyRewardSystem
{
    private readonly Inventory inventory;
    private readonly RewardCollectedSignal rewardCollectedSignal;
    private readonly IRemoteSettings remoteSettings;

    public event Action OnGiveReward;

    public DailyRewardSystem(Inventory inventory, RewardCollectedSignal rewardCollectedSignal, IRemoteSettings remoteSettings)
    {
        this.inventory = inventory;
        this.rewardCollectedSignal = rewardCollectedSignal;
        this.remoteSettings = remoteSettings;
    }


    public bool HaveReward(){
        DateTime lastDailyReward = inventory.lastDailyReward;
        DateTime now = DateTime.Now;
        // A count of zero means no reward has ever been given, so the first one is due at once.
        if(inventory.dailyRewardCount == 0)
            return true;

        // TimeSpan.Days truncates, so a full 24 hours must pass: 23h59m gives 0 and no reward.
        return (now - lastDailyReward).Days >= 1;
    }

    public void TryGiveReward(){
        if(HaveReward())
            GiveReward();
    }

    public void GiveReward(){
        // A multiplier of 1.234 gives CeilToInt(123.4) = 124 money.
        inventory.money += Mathf.CeilToInt(100 * remoteSettings.dailyRewardMultiplier);
        inventory.dailyRewardCount++;
        inventory.lastDailyReward = DateTime.Now;

        if (OnGiveReward != null)
        {
            OnGiveReward();
        }

        rewardCollectedSignal.Fire();
    }
}
