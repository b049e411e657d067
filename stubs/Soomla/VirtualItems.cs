// Stand-in for the Soomla store plugin's item model (Soomla.Store): VirtualItem, PurchasableVirtualItem,
// VirtualGood, SingleUseVG, VirtualCurrency, VirtualCurrencyPack, VirtualCategory, PurchaseType,
// PurchaseWithMarket, MarketItem, IStoreAssets. Plain data holders.
using System.Collections.Generic;

namespace Soomla.Store
{
    /// <summary>
    /// Only the name, description and item id are kept; the real Soomla VirtualItem also has give
    /// and take operations backed by the player's stored balances, and nothing here tracks a
    /// balance.
    /// </summary>
    public abstract class VirtualItem
    {
        public string Name;
        public string Description;
        public string ItemId;

        protected VirtualItem(string name, string description, string itemId)
        {
            Name = name;
            Description = description;
            ItemId = itemId;
        }
    }

    public class MarketItem
    {
        public string ProductId;
        public double Price;

        public MarketItem(string productId, double price)
        {
            ProductId = productId;
            Price = price;
        }
    }

    public abstract class PurchaseType
    {
    }

    public class PurchaseWithMarket : PurchaseType
    {
        public MarketItem MarketItem;

        public PurchaseWithMarket(string productId, double price)
        {
            MarketItem = new MarketItem(productId, price);
        }
    }

    public abstract class PurchasableVirtualItem : VirtualItem
    {
        public PurchaseType PurchaseType;

        protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId)
        {
            PurchaseType = purchaseType;
        }
    }

    public abstract class VirtualGood : PurchasableVirtualItem
    {
        protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType)
        {
        }
    }

    public class SingleUseVG : VirtualGood
    {
        public SingleUseVG(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType)
        {
        }
    }

    public class VirtualCurrency : VirtualItem
    {
        public VirtualCurrency(string name, string description, string itemId)
            : base(name, description, itemId)
        {
        }
    }

    public class VirtualCurrencyPack : PurchasableVirtualItem
    {
        public VirtualCurrencyPack(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType)
        {
        }
    }

    public class VirtualCategory
    {
        public string Name;
        public List<string> GoodItemIds;

        public VirtualCategory(string name, List<string> goodItemIds)
        {
            Name = name;
            GoodItemIds = goodItemIds;
        }
    }

    public interface IStoreAssets
    {
        int GetVersion();
        VirtualCurrency[] GetCurrencies();
        VirtualGood[] GetGoods();
        VirtualCurrencyPack[] GetCurrencyPacks();
        VirtualCategory[] GetCategories();
    }
}
