using System;
using System.Globalization;
using SdkIntegration.Analytics;
using UnityEngine;

/// <summary>
/// Produces lives over real time: begin starts a production that ends after productionDuration,
/// finalize collects the lives once the end time has passed. State is kept in PlayerPrefs so a
/// production goes on while the game is closed.
/// </summary>
public class LifeProduction
{
    public const string FINALIZED_TIME_KEY = "life production: finalized time";
    public const string IS_PRODUCING_KEY = "life production: is producing life";

    private readonly Inventory inventory;
    private readonly IAnalytics analytics;

    public int livesPerProduction = 3;
    public TimeSpan productionDuration = TimeSpan.FromMinutes(30);
    /// <summary>
    /// How much a watched rewarded ad brings the end time closer.
    /// </summary>
    public TimeSpan advanceDuration = TimeSpan.FromMinutes(10);

    public event Action<DateTime> OnProductionBegin;
    public event Action<DateTime> OnAdvanceProduction;

    public bool isProducing { get; private set; }
    public DateTime productionEndTime { get; private set; }
    public bool isProductionFinalized => isProducing && DateTime.Now >= productionEndTime;

    public LifeProduction(Inventory inventory, IAnalytics analytics)
    {
        this.inventory = inventory;
        this.analytics = analytics;
    }

    public void Load()
    {
        isProducing = PlayerPrefs.GetInt(IS_PRODUCING_KEY, 0) == 1;
        DateTime endTime;
        productionEndTime = DateTime.TryParse(PlayerPrefs.GetString(FINALIZED_TIME_KEY), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out endTime)
            ? endTime
            : DateTime.Now;
    }

    private void Save()
    {
        PlayerPrefs.SetInt(IS_PRODUCING_KEY, isProducing ? 1 : 0);
        PlayerPrefs.SetString(FINALIZED_TIME_KEY, productionEndTime.ToString("o", CultureInfo.InvariantCulture));
    }

    public void BeginProduction()
    {
        if (isProducing)
            return;

        isProducing = true;
        productionEndTime = DateTime.Now + productionDuration;
        Save();
        analytics.LogEvent("life_production_begin");
        OnProductionBegin?.Invoke(productionEndTime);
    }

    /// <summary>
    /// Collects the produced lives; before the end time it does nothing and returns false.
    /// </summary>
    public bool FinalizeProduction()
    {
        if (!isProductionFinalized)
            return false;

        isProducing = false;
        Save();
        inventory.life += livesPerProduction;
        analytics.LogEvent("life_production_finalize");
        return true;
    }

    /// <summary>
    /// Reward of the rewarded ad: the production ends advanceDuration sooner.
    /// </summary>
    public void AdvanceProduction()
    {
        if (!isProducing)
            return;

        productionEndTime -= advanceDuration;
        Save();
        analytics.LogEvent("life_production_advance");
        OnAdvanceProduction?.Invoke(productionEndTime);
    }
}
