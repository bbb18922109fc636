// Stands in for the app store's billing: every purchase is cancelled unless a test marks it paid.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AppStore
{
    public enum PurchaseState
    {
        Purchased,
        Cancelled,
    }

    public static class Billing
    {
        private static readonly HashSet<string> paidNext = new HashSet<string>();
        private static readonly List<string> owned = new List<string>();

        /// <summary>
        /// Test-only: the next purchase of this product is paid.
        /// </summary>
        public static void SetPaidForTest(string productId)
        {
            paidNext.Add(productId);
        }

        public static void Purchase(string productId, Action<PurchaseState, string> callback)
        {
            PurchaseState state = PurchaseState.Cancelled;
            if (productId != null && paidNext.Remove(productId))
            {
                state = PurchaseState.Purchased;
                owned.Add(productId);
            }
            Debug.Log("Billing: purchase " + productId + " " + state);
            if (callback != null)
            {
                callback(state, productId);
            }
        }

        /// <summary>
        /// A consumed product is no longer owned, so it can be bought again.
        /// </summary>
        public static void Consume(string productId)
        {
            owned.Remove(productId);
        }

        /// <summary>
        /// The products bought and not consumed (subscriptions, for restore).
        /// </summary>
        public static List<string> QueryPurchases()
        {
            return new List<string>(owned);
        }
    }
}
