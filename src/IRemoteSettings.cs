/*
 * Remotely configured settings: each coin-pack purchase multiplier and the daily reward multiplier
 * pair a has-flag with its value, promotion settings include a JSON payload and a menu name, and
 * OnLocalDataInitialized accompanies the isInitialized flag.
 */
using System;

public interface IRemoteSettings
{
    event Action OnLocalDataInitialized;

    bool isInitialized { get; }
    
    bool hasPurchaseMultiplier1000coins { get; }
    bool hasPurchaseMultiplier3000coins { get; }
    bool hasPurchaseMultiplier5000coins { get; }
    float purchaseMultiplier1000coins { get; }
    float purchaseMultiplier3000coins { get; }
    float purchaseMultiplier5000coins { get; }
    
    bool hasDailyRewardMultiplier { get; }
    float dailyRewardMultiplier { get; }

    bool hasPromotion { get; }
    bool promotionShowItemPrice { get; }
    string promotionJson { get; }
    string promotionMenuToOpen { get; }
}
