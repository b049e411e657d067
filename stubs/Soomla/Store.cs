// Stand-in for the Soomla store plugin's billing (Soomla.Store: StoreEvents, SoomlaStore, StoreInfo,
// StoreInventory). It answers unpaid: a purchase is cancelled unless a test called
// StoreInventory.MarkNextPurchasePaid() first.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store
{
    public static class StoreEvents
    {
        public static event Action OnSoomlaStoreInitialized;
        public static event Action<PurchasableVirtualItem> OnMarketPurchaseStarted;
        public static event Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase;
        public static event Action<PurchasableVirtualItem> OnMarketPurchaseCancelled;
        public static event Action<int> OnUnexpectedStoreError;
        public static event Action OnRestoreTransactionsStarted;
        public static event Action<bool> OnRestoreTransactionsFinished;
        public static event Action<string> OnMarketItemsRefreshFailed;

        internal static void RaiseInitialized()
        {
            if (OnSoomlaStoreInitialized != null)
            {
                OnSoomlaStoreInitialized();
            }
        }

        internal static void RaisePurchaseStarted(PurchasableVirtualItem item)
        {
            if (OnMarketPurchaseStarted != null)
            {
                OnMarketPurchaseStarted(item);
            }
        }

        internal static void RaisePurchase(PurchasableVirtualItem item, string payload, Dictionary<string, string> extra)
        {
            if (OnMarketPurchase != null)
            {
                OnMarketPurchase(item, payload, extra);
            }
        }

        internal static void RaisePurchaseCancelled(PurchasableVirtualItem item)
        {
            if (OnMarketPurchaseCancelled != null)
            {
                OnMarketPurchaseCancelled(item);
            }
        }

        // Non-Unity (tests): drop every subscriber.
        internal static void Clear()
        {
            OnSoomlaStoreInitialized = null;
            OnMarketPurchaseStarted = null;
            OnMarketPurchase = null;
            OnMarketPurchaseCancelled = null;
            OnUnexpectedStoreError = null;
            OnRestoreTransactionsStarted = null;
            OnRestoreTransactionsFinished = null;
            OnMarketItemsRefreshFailed = null;
        }
    }

    public static class StoreInfo
    {
        public static Dictionary<string, VirtualItem> VirtualItems = new Dictionary<string, VirtualItem>();
    }

    public static class SoomlaStore
    {
        public static bool Initialized { get; private set; }

        public static IStoreAssets StoreAssets { get; private set; }

        public static bool Initialize(IStoreAssets storeAssets)
        {
            StoreAssets = storeAssets;
            StoreInfo.VirtualItems.Clear();
            foreach (VirtualCurrency item in storeAssets.GetCurrencies())
            {
                StoreInfo.VirtualItems[item.ItemId] = item;
            }
            foreach (VirtualGood item in storeAssets.GetGoods())
            {
                StoreInfo.VirtualItems[item.ItemId] = item;
            }
            foreach (VirtualCurrencyPack item in storeAssets.GetCurrencyPacks())
            {
                StoreInfo.VirtualItems[item.ItemId] = item;
            }
            Initialized = true;
            StoreEvents.RaiseInitialized();
            return true;
        }

        // Non-Unity (tests): forget the assets, the items, the subscribers and a pending paid mark.
        public static void Reset()
        {
            Initialized = false;
            StoreAssets = null;
            StoreInfo.VirtualItems.Clear();
            StoreEvents.Clear();
            StoreInventory.ClearPaidMark();
        }
    }

    public static class StoreInventory
    {
        private static bool s_NextPurchasePaid;
        private static int s_OrderCount;

        // Non-Unity (tests only): the next BuyItem succeeds and raises OnMarketPurchase.
        public static void MarkNextPurchasePaid()
        {
            s_NextPurchasePaid = true;
        }

        internal static void ClearPaidMark()
        {
            s_NextPurchasePaid = false;
        }

        public static void BuyItem(string itemId)
        {
            BuyItem(itemId, string.Empty);
        }

        public static void BuyItem(string itemId, string payload)
        {
            VirtualItem found;
            PurchasableVirtualItem item = null;
            if (itemId != null && StoreInfo.VirtualItems.TryGetValue(itemId, out found))
            {
                item = found as PurchasableVirtualItem;
            }
            // Unlike the Soomla plugin, whose BuyItem throws VirtualItemNotFoundException for an
            // item id it does not know, this stub makes up a single-use good whose name, item id
            // and market product id are all the given id, at price 0.
            if (item == null)
            {
                // An item the store does not know still gets an answer, so the caller's flow resumes.
                item = new SingleUseVG(itemId, string.Empty, itemId, new PurchaseWithMarket(itemId, 0));
            }

            // Here the started event and then the cancelled or purchased event all fire
            // synchronously inside BuyItem, whereas the real plugin reports the outcome later,
            // when the platform store answers.
            StoreEvents.RaisePurchaseStarted(item);
            if (!s_NextPurchasePaid)
            {
                StoreEvents.RaisePurchaseCancelled(item);
                return;
            }

            s_NextPurchasePaid = false;
            s_OrderCount++;
            PurchaseWithMarket market = item.PurchaseType as PurchaseWithMarket;
            string productId = market != null ? market.MarketItem.ProductId : item.ItemId;
            string packageName = Application.identifier ?? string.Empty;
            // The receipt is made up: the first paid purchase since load gets test-token-1 and
            // test-order-1, and the count keeps rising across SoomlaStore.Reset, since Reset does
            // not zero it.
            string originalJson = "{\"packageName\":\"" + packageName + "\",\"productId\":\"" + productId
                + "\",\"purchaseToken\":\"test-token-" + s_OrderCount + "\",\"orderId\":\"test-order-" + s_OrderCount + "\"}";
            Dictionary<string, string> extra = new Dictionary<string, string>();
            extra["originalJson"] = originalJson;
            StoreEvents.RaisePurchase(item, payload, extra);
        }
    }
}
