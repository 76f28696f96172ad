// Stand-in for the store's in-app billing: every purchase ends unpaid, unless a test calls SucceedNextPurchase first.
// Namespace Billing, not Store: the game's global class Store (src/Store.cs) would hide a namespace of that name.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Billing
{
    public static class AppStore
    {
        public static readonly List<string> Requested = new List<string>();
        static bool succeedNext;

        // For tests only: the next purchase is paid; the one after is not.
        public static void SucceedNextPurchase() => succeedNext = true;

        public static void Purchase(string productId, Action<bool> done)
        {
            Requested.Add(productId);
            bool paid = succeedNext;
            succeedNext = false;
            Debug.Log("AppStore.Purchase " + productId + (paid ? ": paid" : ": not paid"));
            done?.Invoke(paid);
        }
    }
}
