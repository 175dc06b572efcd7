using System;
using SdkIntegration.Store;
using Sirenix.OdinInspector;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

/// <summary>
/// Store screen: coin packs and unlimited lives for real money, lives for coins. The main menu, the
/// level and the out-of-lives screen each have their own menu built on it.
/// </summary>
public abstract class StoreMenuBase<T> : SimpleMenu<T> where T : StoreMenuBase<T>
{
    [Title("Coins")]
    [SerializeField] Button coins1000Button;
    [SerializeField] Button coins3000Button;
    [SerializeField] Button coins5000Button;

    [Title("Lives")]
    [SerializeField] Button unlimitedLivesButton;
    [SerializeField] Button life1Button;
    [SerializeField] Button life3Button;

    [Title("Prices")]
    [SerializeField] TextMeshProUGUI coins1000PriceText;
    [SerializeField] TextMeshProUGUI coins3000PriceText;
    [SerializeField] TextMeshProUGUI coins5000PriceText;
    [SerializeField] TextMeshProUGUI unlimitedLivesPriceText;
    [SerializeField] int price1Life = 200;
    [SerializeField] int price3Lifes = 400;

    [Space, SerializeField] Button closeButton;

    [Inject] protected IStore store;
    [Inject] protected IInventory inventory;

    protected virtual void Start()
    {
        coins1000Button.onClick.AddListener(store.BuyPack1000Coins);
        coins3000Button.onClick.AddListener(store.BuyPack3000Coins);
        coins5000Button.onClick.AddListener(store.BuyPack5000Coins);
        unlimitedLivesButton.onClick.AddListener(store.BuyUnlimitedLives);
        life1Button.onClick.AddListener(() => store.BuyLifeWithCoins(1, price1Life));
        life3Button.onClick.AddListener(() => store.BuyLifeWithCoins(3, price3Lifes));
        closeButton.onClick.AddListener(Close);

        coins1000PriceText.text = store.GetItemPrice(StoreKeys._1000Coins).ToString();
        coins3000PriceText.text = store.GetItemPrice(StoreKeys._3000Coins).ToString();
        coins5000PriceText.text = store.GetItemPrice(StoreKeys._5000Coins).ToString();
        unlimitedLivesPriceText.text = store.GetItemPrice(StoreKeys.unlimitedLives).ToString();

        // Follows the balance and the lives bought while the menu is open.
        inventory.ObserveEveryValueChanged(inv => (inv.money, inv.life, inv.hasInfiniteLives))
            .Subscribe(_ => UpdateButtons())
            .AddTo(this);
    }

    protected virtual void UpdateButtons()
    {
        // Lives are not sold to a player who already has unlimited ones.
        unlimitedLivesButton.interactable = !inventory.hasInfiniteLives;
        life1Button.interactable = !inventory.hasInfiniteLives && inventory.money >= price1Life;
        life3Button.interactable = !inventory.hasInfiniteLives && inventory.money >= price3Lifes;
    }
}

public class StoreMenu : StoreMenuBase<StoreMenu>
{
    [SerializeField] Button restorePurchasesButton;

    protected override void Start()
    {
        base.Start();
        restorePurchasesButton.onClick.AddListener(store.RestorePurchases);
    }
}
