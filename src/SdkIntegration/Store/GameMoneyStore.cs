/*
 * Spends in-game coins on lives and bullets through an IInventory. The confirmed purchases show a
 * localized yes/no dialog and act inside its subscription callback, so they return before the
 * player answers. Funds are checked only after a yes; then coins are spent, the item is added and
 * a Firebase "purchases" event is logged with the item and the coin cost.
 * BuyLifeWithoutConfirmation does the same check and spend synchronously and returns the result
 * directly, without analytics.
 */
using System;
using Firebase.Analytics;
using Renbevan.LocalizationTool;
using UniRx;

namespace SdkIntegration.Store {
    public static class GameMoneyStore {
        public static void BuyLife(int amount, int price, IInventory inventory, StorePurchaseResult purchaseResult = null) {
            var prompt = LocalizationService.GetString("YesNo Dialog/purchase");
            YesNoDialogMenu
                .ShowAsObservable(prompt)
                .Subscribe(success => {
                    // Declining and lacking coins both report false, e.g. money 50 against price
                    // 100; purchaseResult may be null.
                    if (success && CanSpendMoney(price, inventory)) {
                        inventory.SpendMoney(price);
                        inventory.life += amount;

                        // The result callback runs before the analytics event is logged.
                        purchaseResult?.Invoke(true);

                        FirebaseAnalytics.LogEvent(
                            "purchases",
                            new Parameter("item", amount + "_lifes"),
                            new Parameter("used_coins", price)
                        );
                    }
                    else {
                        purchaseResult?.Invoke(false);
                    }
                });
        }

        /// <summary>
        /// Used for usually for in-game purchases through the life rain mechanic.
        /// </summary>
        public static bool BuyLifeWithoutConfirmation(int amount, int price, IInventory inventory) {
            if (CanSpendMoney(price, inventory)) {
                inventory.SpendMoney(price);
                inventory.life += amount;

                return true;
            }

            return false;
        }

        public static bool CanSpendMoney(int amount, IInventory inventory) {
            // Equal funds are enough: money 100 at price 100 passes and leaves 0 after spending.
            return inventory.money >= amount;
        }

        public static void BuyBullet(int amount, int price, IInventory inventory) {
            var prompt = LocalizationService.GetString("YesNo Dialog/purchase");
            YesNoDialogMenu
                .ShowAsObservable(prompt)
                .Subscribe(success => {
                    // Unlike BuyLife there is no result callback, so declining or lacking coins
                    // gives the caller no signal.
                    if (success && CanSpendMoney(price, inventory)) {
                        inventory.SpendMoney(price);
                        inventory.AddBullet(amount);

                        FirebaseAnalytics.LogEvent(
                            "purchases",
                            new Parameter("item", amount + "_bullets"),
                            new Parameter("used_coins", price)
                        );
                    }
                });
        }
    }
}
