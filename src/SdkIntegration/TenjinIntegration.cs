/*
 * Connects the Tenjin SDK and reports each store purchase to it as a transaction. It subscribes to
 * the store's purchase event and reconnects whenever the app resumes from pause. Both handlers
 * check the static current field, so older instances stay subscribed but do nothing.
 */
using System;
using SdkIntegration.Store;
using UniRx;
using UnityEngine;
using PurchaseDelegate = SdkIntegration.Store.PurchaseDelegate;

namespace SdkIntegration 
{
    public class TenjinIntegration
    {
        private const string API_KEY = "YOUR_TENJIN_API_KEY";
        // The main menu builds one on each visit while the store outlives it: only the newest reports.
        private static TenjinIntegration current;
        private BaseTenjin tenjin;
            
        public TenjinIntegration(IStore store)
        {
            current = this;
            store.OnPurchaseSuccess += Store_OnPurchaseSucess;
            
            tenjin = Tenjin.getInstance(API_KEY);
            tenjin.Connect();
            
            Observable.EveryApplicationPause()
                .Where(isPaused => !isPaused && current == this)
                .Subscribe(_ => tenjin.Connect());
        }

        private void Store_OnPurchaseSucess(MyProduct myProduct)
        {
            if (current != this) return;
            tenjin.Transaction (
                myProduct.id,
                myProduct.currencyCode,
                myProduct.quantity,
                myProduct.unitPrice,
                myProduct.transactionId,
                myProduct.receipt,
                string.Empty
            );
        }
    }
}
