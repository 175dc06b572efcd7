/*
 * Offers ways on after the player runs out of lives: buying coin packs, buying 1 or 3 lives with
 * coins, restarting, or quitting to the main menu. Button states follow the inventory observables,
 * so the life buttons and the reload button update as money and lives change.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using SdkIntegration.Store;
using UniRx;

namespace Menus.InGame
{
    public class YourLifeIsOverMenu : SimpleMenu<YourLifeIsOverMenu>
    {
        [Title("Actions")]
        [SerializeField]
        private Button homeButton = default;
        [SerializeField]
        private Button reloadButton = default;

        [Title("Coins Button")]
        [SerializeField]
        private Button coins1000Button = default;
        [SerializeField]
        private Button coins3000Button = default;
        [SerializeField]
        private Button coins5000Button = default;

        [Space, SerializeField]
        private Button life1Button = default;
        [SerializeField]
        private Button life3Button = default;

        [Inject]
        private IStore store;

        [Inject]
        private IInventory inventory;

        [Inject]
        private IGameManager gameManager;

        [Title("Prices")]
        [SerializeField]
        private int price1Life = 200;
        [SerializeField]
        private int price3Lifes = 400;

        private void Start()
        {
            BindButtons();
            UpdateCoinsButton();

            inventory
                .MoneyAsObservable()
                .Subscribe(_ => UpdateCoinsButton())
                .AddTo(this);
        }

        private void BindButtons()
        {
            //coins
            coins1000Button.onClick.AddListener(store.BuyPack1000Coins);
            coins3000Button.onClick.AddListener(store.BuyPack3000Coins);
            coins5000Button.onClick.AddListener(store.BuyPack5000Coins);

            //lifes with coins
            life1Button.onClick.AddListener(() => store.BuyLifeWithCoins(1, price1Life));
            // The lambdas read the price fields at click time, so the serialized inspector values
            // are the ones passed.
            life3Button.onClick.AddListener(() => store.BuyLifeWithCoins(3, price3Lifes));

            //others buttons
            inventory
                .LifeAsObservable()
                .Subscribe(lifes => reloadButton.interactable = lifes > 0)
                .AddTo(this);

            // Restart is clickable only while at least one life remains; the subscription above
            // updates this as lives change, and this line sets it at once.
            reloadButton.interactable = inventory.life > 0;
            reloadButton.onClick.AddListener(gameManager.Restart);

            homeButton.onClick.AddListener(() => gameManager.QuitToMainMenu());
        }

        private void UpdateCoinsButton()
        {
            //coins
            life1Button.interactable = inventory.money >= price1Life;
            life3Button.interactable = inventory.money >= price3Lifes;
        }

        /// <summary>
        /// Ignores the back action, so the player has to pick one of the buttons.
        /// </summary>
        public override void OnBackPressed()
        {
            //do nothing
        }
    }
}
