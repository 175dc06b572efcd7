/*
 * Implements IStore by changing the inventory directly, with no payment. Coin packs add their
 * coins and unlimited lives sets its flag, and each of these raises OnPurchaseSuccess with a
 * product carrying a fixed USD price. Coin-priced life and ammo purchases add the item without
 * charging any coins and raise no event, while RestorePurchases and BuyItem only log.
 */
using UnityEngine;

namespace SdkIntegration.Store
{
    public class MockStore : IStore
    {
        readonly Inventory inventory;
        
        public MockStore(Inventory inventory)
        {
            this.inventory = inventory;
        }
        
        public bool isReadyToShowPromotion => true;

        public event PurchaseDelegate OnPurchaseSuccess;

        void InvokePurchaseSuccess(string itemId, double price)
        {
            // With no subscribers, no product is built.
            if (OnPurchaseSuccess == null)
            {
                return;
            }
            
            var product = new MyProduct(itemId, price, 1, "USD", string.Empty, string.Empty);
            OnPurchaseSuccess.Invoke(product);
        }

        public void BuyUnlimitedLives()
        {
            inventory.hasInfiniteLives = true;
            InvokePurchaseSuccess("unlimited lives", 90d);
        }
		
		public decimal GetItemPrice(string itemID) 
		{
			// This decimal constructor with value 1 and scale 2 gives 0.01, whatever item ID is
			// passed.
			return new decimal(1, 0, 0, false, 2);
		}

        public void RestorePurchases()
        {
            Debug.Log("MockStore.RestorePurchases()");
        }

        public void BuyPack1000Coins()
        {
            inventory.money += 1000;
            InvokePurchaseSuccess("pack 1000 coins", 1.99);
        }

        public void BuyPack3000Coins()
        {
            inventory.money += 3000;
            InvokePurchaseSuccess("pack 3000 coins", 3.99);
        }

        public void BuyPack5000Coins()
        {
            inventory.money += 5000;
            InvokePurchaseSuccess("pack 5000 coins", 5.99);
        }

        public void BuyLifeWithCoins(int lifes, int coins)
        {
            // The coins argument is ignored, so no money is deducted.
            inventory.life += lifes;
        }

        public void BuyAmmoWithCoins(int amount, int price)
        {
            inventory.bullets += amount;
        }

        public void BuyItem(string itemId)
        {
            Debug.LogFormat("Buy Item ID \"{0}\" called", itemId);
        }
    }
}
