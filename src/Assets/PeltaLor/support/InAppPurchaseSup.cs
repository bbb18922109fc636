using System.Collections.Generic;
using AppStore;
using Assets.PeltaLor.Analysis;
using Assets.PeltaLor.listner;
using Assets.Scripts.Data;
using Framework.SQLite3;
using UnityEngine;

namespace Assets.PeltaLor.support
{
    /// <summary>
    /// The app store's billing. Each outcome goes to the listener (the shop) with the product id:
    /// a purchase, the restore of owned products, and the subscription check. Bought products
    /// other than the subscription are consumed, so they can be bought again.
    /// </summary>
    public class InAppPurchaseSup : PeltaLorComponent<InAppPurchaseSup>
    {
        /// <summary>
        /// True while restored products are being reported, so the listener can tell them from
        /// a purchase.
        /// </summary>
        public static bool RestorePurchase;

        private PurchaseListner listner;

        public void SetPurchaseListner(PurchaseListner purchaseListner)
        {
            listner = purchaseListner;
        }

        /// <summary>
        /// The subscription's product id, from the static data; null when there is none.
        /// </summary>
        public static string SubscriptionId
        {
            get
            {
                Subscription sub = StaticData.Handle.SelectTByIndex<Subscription>(0);
                return sub == null ? null : sub.AndroidCode;
            }
        }

        public void PurchaseProduct(string productId, string from)
        {
            EventTracker.Instance().Add("Item", productId).Add("From", from).LogEvent("PurchaseStart");
            Billing.Purchase(productId, OnPurchased);
        }

        private void OnPurchased(PurchaseState state, string productId)
        {
            bool success = state == PurchaseState.Purchased;
            if (success && productId != SubscriptionId)
            {
                Billing.Consume(productId);
            }
            if (success)
            {
                AppsFlyer.trackRichEvent("af_purchase", new Dictionary<string, string> { { "af_content_id", productId } });
            }
            Tell(success, productId);
        }

        /// <summary>
        /// Reports the subscription as bought when the store holds it, and as ended when the
        /// player counts as a subscriber but the store does not hold it.
        /// </summary>
        public void CheckSubcription()
        {
            string subId = SubscriptionId;
            if (subId == null)
            {
                return;
            }
            if (Billing.QueryPurchases().Contains(subId))
            {
                Tell(true, subId);
            }
            else if (LocalDynamicData.GetInstance().IsSubscriber == 1)
            {
                Tell(false, subId);
            }
        }

        /// <summary>
        /// Reports each product the store holds as bought, with RestorePurchase set meanwhile.
        /// </summary>
        public void RestoreAppPurchase()
        {
            EventTracker.Instance().LogEvent("RestorePurchase");
            RestorePurchase = true;
            try
            {
                foreach (string productId in Billing.QueryPurchases())
                {
                    Tell(true, productId);
                }
            }
            finally
            {
                RestorePurchase = false;
            }
        }

        private void Tell(bool success, string productId)
        {
            Debug.Log("InAppPurchaseSup: " + productId + (success ? " bought" : " not bought"));
            if (listner != null)
            {
                listner.PurchaseResult(success, productId);
            }
        }
    }
}
