/*
 * Shows the daily reward panel. Its button asks the injected reward system to try giving the
 * reward, and the system's OnGiveReward event plays a sound and particles, then closes the menu
 * after a delay.
 */
using System;
using AudioSystem;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class DailyRewardMenu : Menu<DailyRewardMenu>
{
    [SerializeField] private Button getRewardButton = default;

    [Space]

    [SerializeField]
    private AudioGroup giveRewardSound = default;

    [Header("Multiplier")]

    public GameObject rewardMultiplierGO;
    public TextMeshProUGUI rewardMultiplierText;

    private DailyRewardSystem dailyRewardSystem;
    private IRemoteSettings remoteSettings;

    [Inject]
    public void Constructor(DailyRewardSystem dailyRewardSystem, IRemoteSettings remoteSettings)
    {
        this.remoteSettings = remoteSettings;
        this.dailyRewardSystem = dailyRewardSystem;
        // The handler is removed in OnDestroy, so the system keeps no handler for a destroyed
        // menu.
        dailyRewardSystem.OnGiveReward += DailyRewardSystem_OnGiveReward;

        RewardMultipler();
    }

    private void Start()
    {
        getRewardButton.onClick.AddListener(dailyRewardSystem.TryGiveReward);
    }

    private void RewardMultipler()
    {
        // The object stays hidden unless remote settings enable the multiplier; the text reads,
        // for example, "x2" for a value of 2.
        rewardMultiplierGO.SetActive(remoteSettings.hasDailyRewardMultiplier);
        rewardMultiplierText.text = "x" + remoteSettings.dailyRewardMultiplier;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        dailyRewardSystem.OnGiveReward -= DailyRewardSystem_OnGiveReward;
    }

    private void DailyRewardSystem_OnGiveReward()
    {
        giveRewardSound.Play();
        MainMenu.instance.PlayParticles();

        // AddTo disposes the 1.5 second timer if the menu is destroyed first.
        Observable
            .Timer(TimeSpan.FromSeconds(1.5f))
            .Subscribe(_ => Close())
            .AddTo(this);
    }

    public static void Show()
    {
        Open();
    }
}
