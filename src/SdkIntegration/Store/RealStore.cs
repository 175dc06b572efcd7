/*
 * Unity IAP store. The constructor registers three coin packs, unlimited lives and, if already
 * known, a promotion product, then starts purchasing initialisation with itself as listener. Once
 * IAP is ready it waits for the promotion service, fetches the promotion product if it was not
 * registered up front, and only then sets isReadyToShowPromotion. ProcessPurchase credits the
 * Inventory by product id, notifies OnPurchaseSuccess subscribers and logs analytics. The Buy
 * methods use the controller stored in OnInitialized, so they need initialisation to have
 * finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DynamicPromotion.Parse.Implementation;
using DynamicPromotion.Service;
using SdkIntegration.Analytics;
using SdkIntegration.Store;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;
using Zenject;

namespace SdkIntegration.Store
{
    public class RealStore : IStoreListener, IStore
    {
        public IStoreController storeController;
        public IExtensionProvider extensions;

        private readonly Inventory inventory;
        private readonly IAnalytics analytics;
        private readonly IRemoteSettings remoteSettings;
        private readonly IPromotionService promotionService;
        /// <summary>
        /// Starts true and is cleared only when the constructor could already add the promotion
        /// product, so a promotion discovered later gets fetched in PromotionService_OnInitialized.
        /// </summary>
        private readonly bool requireFetchAdditionalProducts = true;
        
        public event PurchaseDelegate OnPurchaseSuccess;

        public bool isReadyToShowPromotion { get; private set; }

        public RealStore(Inventory inventory, IPromotionService promotionService, IAnalytics analytics, IRemoteSettings remoteSettings)
        {
            this.inventory = inventory;
            this.promotionService = promotionService;
            this.analytics = analytics; 
            this.remoteSettings = remoteSettings;

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            builder.AddProduct("pack_1000_coins", ProductType.Consumable);
            builder.AddProduct("pack_3000_coins", ProductType.Consumable);
            builder.AddProduct("pack_5000_coins", ProductType.Consumable);
            builder.AddProduct("unlimited_lives", ProductType.NonConsumable);

            // The promotion product is registered up front only when the service has already
            // initialised with a promotion; otherwise it is fetched after IAP initialises.
            if (promotionService.hasInitialized && promotionService.hasPromotion)
            {
                builder.AddProduct(promotionService.promotionData.productID, ProductType.Consumable);
                requireFetchAdditionalProducts = false;
            }
            
            UnityPurchasing.Initialize(this, builder);
        }

        public void OnInitialized(IStoreController storeController, IExtensionProvider extensions)
        {            
            this.storeController = storeController;
            this.extensions = extensions;

            // The promotion service may finish before or after IAP, so this either continues now
            // or waits for its first OnInitialized, and Take(1) detaches the handler after one
            // call.
            if (promotionService.hasInitialized)
            {
                PromotionService_OnInitialized();
            }
            else
            {
                Observable.FromEvent(e => promotionService.OnInitialized += e, e => promotionService.OnInitialized -= e)
                    .Take(1)
                    .Subscribe(_ => PromotionService_OnInitialized());
            }
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogError(error);
        }

        private void PromotionService_OnInitialized()
        {
            Debug.Log("Store: On promotion initialized, checking for fetch additional products");
            // There are three cases. A promotion not yet registered is fetched, and readiness
            // waits for the fetch to succeed. A promotion already registered, or no promotion at
            // all, is ready at once. On a failed or throwing fetch, readiness stays false.
            if (promotionService.hasPromotion && requireFetchAdditionalProducts)
            {
                try
                {
                    HashSet<ProductDefinition> additionalProducts = new HashSet<ProductDefinition>()
                    {
                        new ProductDefinition(promotionService.promotionData.productID, ProductType.Consumable)
                    };
                    storeController.FetchAdditionalProducts(additionalProducts, 
                        fetchSucceess: () =>
                        {
                            isReadyToShowPromotion = true;
                        }, 
                        fetchFailure: (failReason) =>
                        {
                            Debug.LogError(failReason);
                        }
                    );
                }
                catch (Exception err)
                {
                    Debug.LogException(err);
                }
            }
            else
            {
                isReadyToShowPromotion = true;
            }            
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEventArgs)
        {
            var product = purchaseEventArgs.purchasedProduct;
            
            // Each known id credits the inventory. Coin packs are scaled by a remote multiplier
            // and rounded up, so a multiplier of 1.25 makes the 3000 pack add 3750 coins, and
            // 1.0001 makes the 1000 pack add 1001.
            switch (product.definition.id)
            {
                case "pack_1000_coins":
                    inventory.money += Mathf.CeilToInt(1000 * remoteSettings.purchaseMultiplier1000coins);
                    break;
                case "pack_3000_coins":
                    inventory.money += Mathf.CeilToInt(3000 * remoteSettings.purchaseMultiplier3000coins);
                    break;
                case "pack_5000_coins":
                    inventory.money += Mathf.CeilToInt(5000 * remoteSettings.purchaseMultiplier5000coins);
                    break;
                case "unlimited_lives":
                    inventory.hasInfiniteLives = true;
                    break;
                default:
                    // An unknown id is accepted only if it is the current promotion product, which
                    // grants its lives, coins and bullets together.
                    if (promotionService.hasPromotion && promotionService.promotionData.productID == product.definition.id)
                    {
                        PromoItems itemsData = promotionService.promotionData.items;
                        inventory.life += itemsData.lifes;
                        inventory.money += itemsData.coins;
                        inventory.bullets += itemsData.bullets;
                    }
                    else
                    {
                        Debug.LogErrorFormat("Ação para compra do produto {0} não foi definida", product.definition.id);
                        // Pending keeps the transaction open with Unity IAP instead of completing
                        // it, and skips the success event and analytics below.
                        return PurchaseProcessingResult.Pending;
                    }
            
                    break;
            }

            // Subscribers get the id, the localized price as a double, quantity 1, the currency
            // code, the transaction id and the receipt, or an empty string when there is no
            // receipt.
            if (OnPurchaseSuccess != null)
            {
                
                decimal localizedPrice = product.metadata.localizedPrice;
                string isoCurrencyCode = product.metadata.isoCurrencyCode;
                string transactionID = product.transactionID;
                string receipt = product.hasReceipt ? product.receipt : string.Empty;

                OnPurchaseSuccess.Invoke(new MyProduct(product.definition.id, (double) localizedPrice, 1, isoCurrencyCode,
                    transactionID, receipt));
            }
            
            // Each purchase logs two events: a general one and one suffixed with the product id,
            // such as store_purchase_success_pack_1000_coins.
            analytics.LogEvent("store_purchase_success");
            analytics.LogEvent("store_purchase_success_" + product.definition.id);
            
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            Debug.LogErrorFormat("Falha ao comprar o produto {0}: {1}", product, failureReason);
        }

        public void RestorePurchases()
        {
        }

        public void BuyItem(string productId)
        {
            var product = storeController.products.WithID(productId);
            
            // The show-product events are logged on every attempt, even when the purchase then
            // fails to start.
            analytics.LogEvent("store_show_product");
            analytics.LogEvent("store_show_product_" + productId);

            // WithID yields null for an unknown id, and an unavailable product is refused too, so
            // a purchase starts only for a known, purchasable product.
            if (product != null && product.availableToPurchase)
            {
                storeController.InitiatePurchase(product);
            }
            else
            {
                Debug.LogError("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }

        /// <summary>
        /// These wrappers pass the fixed product ids registered in the constructor.
        /// </summary>
        public void BuyPack1000Coins()
        {
            BuyItem("pack_1000_coins");
        }

        public void BuyPack3000Coins()
        {
            BuyItem("pack_3000_coins");
        }

        public void BuyPack5000Coins()
        {
            BuyItem("pack_5000_coins");
        }

        public void BuyUnlimitedLives()
        { 
            BuyItem("unlimited_lives");
        }

        public decimal GetItemPrice(string itemID)
        {
            // Any exception, such as a null product for an unknown id or a missing controller
            // before initialisation, is logged, and the price falls back to 0.
            try
            {
                var product = storeController.products.WithID(itemID);
                return product.metadata.localizedPrice;
            }
            catch (Exception err)
            {
                Debug.LogException(err);
            }

            return 0;
        }

        public void BuyLifeWithCoins(int lifes, int coins)
        {
            // Coin purchases bypass Unity IAP and go through GameMoneyStore against the same
            // inventory.
            GameMoneyStore.BuyLife(lifes, coins, inventory, null);
        }

        public void BuyAmmoWithCoins(int amount, int price)
        {
            GameMoneyStore.BuyBullet(amount, price, inventory);
        }
    }
}
