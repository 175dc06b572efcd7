/*
 * Shows the time left until life production ends, refreshing it every 500 ms, with buttons to open
 * the store, request an ad that advances production, or close.
 */
using System;
using Menus.MainMenu;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class LifeProductionMenu : SimpleMenu<LifeProductionMenu>
{
    [SerializeField] Button showAdButton;
    [SerializeField] Button buyLifeButton;
    [SerializeField] Button closeButton;

    [SerializeField] TextMeshProUGUI timerText;

    [Inject] SdkIntegration.Ads.IAdsManager adsManager;
    [Inject] LifeProduction lifeProduction;
    
    void Start()
    {
        buyLifeButton.onClick.AddListener(StoreMenu.Show);
        showAdButton.onClick.AddListener(() => adsManager.RequestAdvanceLifeProduction(lifeProduction));
        closeButton.onClick.AddListener(Close);
        
        UpdateTimerText();
        // AddTo(this) stops the timer when the menu is destroyed.
        Observable.Interval(TimeSpan.FromMilliseconds(500))
            .Subscribe(_ => UpdateTimerText())
            .AddTo(this);
    }


    void UpdateTimerText()
    {
        var endTime = lifeProduction.productionEndTime;
        var now = DateTime.Now;
        var timeLeftSpam = endTime - now;

        // Uses only the Hours and Minutes components, so days are dropped: 1 day 2 hours 5 minutes
        // shows "2H 5M". Once the end time has passed, both values go negative.
        timerText.text = $"{timeLeftSpam.Hours}H {timeLeftSpam.Minutes}M";
    }
}
