/*
 * Holds game settings read from Firebase Remote Config: purchase multipliers for three coin packs,
 * a daily reward multiplier and promotion data. Initialize starts an asynchronous fetch; on
 * success the fetched values are activated and parsed into the properties, then isInitialized is
 * set and OnLocalDataInitialized fires. Until then, and whenever the fetch fails or is cancelled,
 * the properties keep the constructor defaults of multiplier 1, no promotion and empty strings.
 */
using System;
using System.Globalization;
using Firebase.RemoteConfig;
using UnityEngine;
using Zenject;

public class RemoteSettings : IRemoteSettings, IInitializable
{
	public event Action OnLocalDataInitialized;
	public bool isInitialized { get; private set; }
	private const string COIN_PURCHASE_MULTIPLIER_1000COINS = "purchase_multiplier_1000";
	public bool hasPurchaseMultiplier1000coins { get; private set; }
	private const string COIN_PURCHASE_MULTIPLIER_3000COINS = "purchase_multiplier_3000";
	public bool hasPurchaseMultiplier3000coins { get; private set; }
	private const string COIN_PURCHASE_MULTIPLIER_5000COINS = "purchase_multiplier_5000";
	public bool hasPurchaseMultiplier5000coins { get; private set; }
	public float purchaseMultiplier1000coins { get; private set; }
	public float purchaseMultiplier3000coins { get; private set; }
	public float purchaseMultiplier5000coins { get; private set; }

	private const string DAILY_REWARD_MULTIPLIER = "daily_reward_multiplier";
	public bool hasDailyRewardMultiplier { get; private set; }
	public float dailyRewardMultiplier { get; private set; }

	private const string PROMOTION_JSON = "promotion";

	public bool hasPromotion { get; private set; }
	private const string PROMOTION_SHOW_ITEM_PRICE = "promotion_show_item_price";
	public bool promotionShowItemPrice { get; private set; }
	public string promotionJson { get; private set; }
	private const string PROMOTION_MENU_TO_OPEN = "promotion_menu_to_open";
	public string promotionMenuToOpen { get; private set; }

	public RemoteSettings()
	{
		purchaseMultiplier5000coins = purchaseMultiplier3000coins = purchaseMultiplier1000coins = dailyRewardMultiplier = 1;
		promotionJson = promotionMenuToOpen = string.Empty;
	}

	public void Initialize()
	{
		FetchFirebaseData();
	}

	void FetchFirebaseData()
	{
		// The TimeSpan is the cache expiration: cached values younger than five minutes are reused
		// instead of fetched again.
		FirebaseRemoteConfig.FetchAsync(TimeSpan.FromMinutes(5)).ContinueWith(task =>
		{
			// Failure paths only log, so isInitialized stays false and the event never fires for
			// this fetch.
			if (task.IsFaulted)
			{
				Debug.LogException(task.Exception);
			}
			else if (task.IsCanceled)
			{
				Debug.LogErrorFormat("{0}: Falha ao baixar dados do Firebase Remote Settings, tarefa foi cancelada de forma inesperada", GetType().Name);
			}
			else
			{
				// Activation must precede the reads, or GetValue would still return the previously
				// active values.
				FirebaseRemoteConfig.ActivateFetched();
				InitializeLocalData();
			}
		});
	}

	void InitializeLocalData()
	{
		var coinPurchaseMultiplier1000coins = FirebaseRemoteConfig.GetValue(COIN_PURCHASE_MULTIPLIER_1000COINS).StringValue;
		var coinPurchaseMultiplier3000coins = FirebaseRemoteConfig.GetValue(COIN_PURCHASE_MULTIPLIER_3000COINS).StringValue;
		var coinPurchaseMultiplier5000coins = FirebaseRemoteConfig.GetValue(COIN_PURCHASE_MULTIPLIER_5000COINS).StringValue;
		var dailyRewardMultiplier = FirebaseRemoteConfig.GetValue(DAILY_REWARD_MULTIPLIER).StringValue;
		var promotionJson = FirebaseRemoteConfig.GetValue(PROMOTION_JSON).StringValue;
		var promotionShowItemPriceText = FirebaseRemoteConfig.GetValue(PROMOTION_SHOW_ITEM_PRICE).StringValue;
		// Stored as-is, with no defaulting.
		promotionMenuToOpen = FirebaseRemoteConfig.GetValue(PROMOTION_MENU_TO_OPEN).StringValue;
		
		SetPromotionString(promotionJson, promotionShowItemPriceText);
		SetDailyRewardMultiplier(dailyRewardMultiplier);
		SetPurchaseMultipliers(coinPurchaseMultiplier1000coins, coinPurchaseMultiplier3000coins, coinPurchaseMultiplier5000coins);
		// Set only after all properties are assigned, so subscribers of the event see complete
		// data.
		isInitialized = true;
		OnLocalDataInitialized?.Invoke();
	}

	public void SetPromotionString(string promotionJson, string showItemPriceText)
	{
		// Any non-empty JSON string counts as a promotion; its content is not checked here.
		hasPromotion = !string.IsNullOrEmpty(promotionJson);

		this.promotionJson = (hasPromotion) ? promotionJson : string.Empty;

		if(string.IsNullOrEmpty(showItemPriceText))
		{
			promotionShowItemPrice = false;
			return;
		}

		// The match is exact and case-sensitive: only "true", "yes" or "1" enable it, so "True" or
		// "on" give false, as does empty text above.
		switch (showItemPriceText)
		{
			case "true":
			case "yes":
			case "1":
				promotionShowItemPrice = true;
				break;

			default:
				promotionShowItemPrice = false;
				break;
		}
	}

	public void SetPurchaseMultipliers(string _1000Coins, string _3000Coins, string _5000Coins)
	{

		// Missing values default to "1", the neutral multiplier.
		if (string.IsNullOrEmpty(_1000Coins))
		{
			_1000Coins = "1";
		}
		if (string.IsNullOrEmpty(_3000Coins))
		{
			_3000Coins = "1";
		}
		if (string.IsNullOrEmpty(_5000Coins))
		{
			_5000Coins = "1";
		}

		// Commas become dots so "1,5" parses as 1.5 under the invariant culture.
		_1000Coins = _1000Coins.Replace(',', '.');
		_3000Coins = _3000Coins.Replace(',', '.');
		_5000Coins = _5000Coins.Replace(',', '.');

		float purchaseMultiplier1000coins;
		// The has-flag is set only for a parsed value above 1; a failed parse leaves the out value
		// 0, which the clamp below raises to 1.
		if (float.TryParse(_1000Coins, NumberStyles.Float, CultureInfo.InvariantCulture, out purchaseMultiplier1000coins) && purchaseMultiplier1000coins > 1) {
			hasPurchaseMultiplier1000coins = true;
		}
		float purchaseMultiplier3000coins;
		if (float.TryParse(_3000Coins, NumberStyles.Float, CultureInfo.InvariantCulture, out purchaseMultiplier3000coins) && purchaseMultiplier3000coins > 1)
		{
			hasPurchaseMultiplier3000coins = true;
		}
		float purchaseMultiplier5000coins;
		if (float.TryParse(_5000Coins, NumberStyles.Float, CultureInfo.InvariantCulture, out purchaseMultiplier5000coins) && purchaseMultiplier5000coins > 1)
		{
			hasPurchaseMultiplier5000coins = true;
		}
		// Values below 1 are raised to 1, e.g. "0.5" gives multiplier 1 and no flag, while "2"
		// gives 2 with the flag set.
		if (purchaseMultiplier1000coins < 1)
		{
			purchaseMultiplier1000coins = 1;
		}
		if (purchaseMultiplier3000coins < 1)
		{
			purchaseMultiplier3000coins = 1;
		}
		if (purchaseMultiplier5000coins < 1)
		{
			purchaseMultiplier5000coins = 1;
		}
		
		this.purchaseMultiplier1000coins = purchaseMultiplier1000coins;
		this.purchaseMultiplier3000coins = purchaseMultiplier3000coins;
		this.purchaseMultiplier5000coins = purchaseMultiplier5000coins;
	}

	/// <summary>
	/// Same rules as SetPurchaseMultipliers for one value: empty becomes 1, comma becomes dot,
	/// unparsable or below 1 ends as 1, and only values above 1 set hasDailyRewardMultiplier.
	/// </summary>
	public void SetDailyRewardMultiplier(string dailyRewardMultiplyerString)
	{
		if(string.IsNullOrEmpty(dailyRewardMultiplyerString))
		{
			dailyRewardMultiplyerString = "1";
		}
		dailyRewardMultiplyerString = dailyRewardMultiplyerString.Replace(',', '.');
		float multiplier;
		if (float.TryParse(dailyRewardMultiplyerString, NumberStyles.Float, CultureInfo.InvariantCulture, out multiplier) && multiplier > 1)
		{
			hasDailyRewardMultiplier = true;
		}
		if (multiplier < 1)
		{
			multiplier = 1;
		}
		dailyRewardMultiplier = multiplier;
	}
}
