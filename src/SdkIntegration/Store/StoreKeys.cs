/*
 * Product ID strings for the three coin packs and the unlimited-lives purchase.
 */
namespace SdkIntegration.Store
{
    public static class StoreKeys
    {
        public const string _1000Coins = "pack_1000_coins";
        public const string _3000Coins = "pack_3000_coins";
        public const string _5000Coins = "pack_5000_coins";

        public const string unlimitedLives = "unlimited_lives";
    }
}
