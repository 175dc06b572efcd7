/*
 * Store operations: buying three coin packs and unlimited lives, spending coins on lives or ammo,
 * restoring purchases, price lookup by item ID and buying by product ID, with OnPurchaseSuccess
 * carrying the product.
 */
namespace SdkIntegration.Store
{
    public delegate void PurchaseDelegate(MyProduct myProduct);
    
    public interface IStore
    {
        event PurchaseDelegate OnPurchaseSuccess;
        bool isReadyToShowPromotion { get; }
        void BuyPack1000Coins();
        void BuyPack3000Coins();
        void BuyPack5000Coins();
        void BuyUnlimitedLives();
        void RestorePurchases();
        decimal GetItemPrice(string itemID);
        void BuyLifeWithCoins(int lifes, int coins);
        void BuyAmmoWithCoins(int amount, int price);
        void BuyItem(string productID);
    }
}
