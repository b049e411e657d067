/*
 * Builds the in-app store from server price data, maps each product ID to the game items it
 * grants, and routes purchases either through the Soomla store or, when the player data's
 * IsPassPayment flag is set, through an immediate test path. Init subscribes to the store events,
 * asks the server for get_store_price_info or builds a local list offline, then hands the goods to
 * StoreAssets and initialises Soomla; onSoomlaStoreInitialized then sets CanBuy. A market purchase
 * is sent to the server for verification, and only a reply carrying app_purchase leads BuySuccess
 * to grant the mapped items. CanBuy acts as a one-at-a-time lock that BuyStoreItem clears and the
 * purchase or cancel handlers restore.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Soomla.Store;
/// InAppPurchase manager
public class MyInAppPurchaseManager : MonoBehaviour
{
    public static MyInAppPurchaseManager s_IAP; // static instance
    public StoreAssets m_sa;
    /// <summary>
    /// True only after the store reports initialisation; false while a purchase is in flight.
    /// </summary>
    public bool CanBuy; // whether can buy products
    public bool IsInit; // IAP Init
    public GameObject m_FakeBuyUI; // fake buy ui

    /// <summary>
    /// Stage for the purchase in progress, set by the two-argument BuyStoreItem and reset to 0 by
    /// the purchase and cancel handlers.
    /// </summary>
    private int stageID;

    /// <summary>
    /// Key is the product ID; value is the list of item ID and count pairs that buying it grants.
    /// </summary>
    public Dictionary<string, List<MyGameItem>> m_VirtualGoodMap = new Dictionary<string, List<MyGameItem>>(); //虛擬物品表

    /// <summary>
    /// 測試購買其他商品
    /// </summary>
    public void BuyTest1()
    {
        BuyStoreItem("test1");
    }

    public void BuyTest2()
    {
        BuyStoreItem("test2");
    }

    /// <summary>
    /// 初始化
    /// </summary>
    void Awake()
    {
        s_IAP = this;
    }

    /// <summary>
    /// IAP初始化設定
    /// </summary>
    public void Init()
    {
        //add override StoreEvent
        StoreEvents.OnSoomlaStoreInitialized += onSoomlaStoreInitialized;
        // Handlers are added on every Init and never removed in this class; a repeated Init would
        // also add product IDs already in m_VirtualGoodMap, which Dictionary.Add rejects with an
        // exception.
        StoreEvents.OnMarketPurchaseStarted += onMarketPurchaseStarted;
        StoreEvents.OnMarketPurchase += onMarketPurchase;
        StoreEvents.OnMarketPurchaseCancelled += onMarketPurchaseCancelled;
        StoreEvents.OnUnexpectedStoreError += onUnexpectedStoreError;		
		StoreEvents.OnRestoreTransactionsStarted += onRestoreTransactionsStarted;
        StoreEvents.OnRestoreTransactionsFinished += onRestoreTransactionsFinished;
        StoreEvents.OnMarketItemsRefreshFailed += onMarketItemsRefreshFailed;

        //init store assets
        m_sa = new StoreAssets();

        // Filled either inside the server callback or directly in the offline branch, then passed
        // to StoreAssets.Init.
        List<VirtualGood> VirtualGoodList = new List<VirtualGood>();

        if (PlayerSaveData.s_PlayerData.IsLinkInternet)
        {
            // get_store_price_info is among the methods MyAPIManager sends without user ID and
            // auth key, so this works before login; a failed request returns an empty JSONObject
            // and so lands in the failure branch below.
            MyAPIManager.s_MyAPIManager.Call(false, "get_store_price_info", (obj) =>
            {
                if (obj.HasField("inapppurchase"))
                {
                    List<JSONObject> list = obj.GetField("inapppurchase").list;
                    for (int i = 0; i < list.Count; i++)
                    {
                        string product_id = list[i].GetField("product_id").str;
                        // Each product uses its ID as item ID, name and description, priced with
                        // sell_price parsed in the invariant culture so a dot is always the
                        // decimal separator.
                        VirtualGoodList.Add(new SingleUseVG(
                            product_id,
                            product_id,
                            product_id,
                            new PurchaseWithMarket(product_id, System.Convert.ToDouble(list[i].GetField("sell_price").str, System.Globalization.CultureInfo.InvariantCulture))));

                        List<MyGameItem> list2 = new List<MyGameItem>();
                        // The item field holds ';'-separated groups of comma-separated
                        // itemID,count pairs, e.g. "10001,5;10012,1" gives (10001,5) and
                        // (10012,1); empty groups from a trailing ';' are skipped, and an odd
                        // number of values in a group throws on item[j + 1].
                        string[] itemStrs = list[i].GetField("item").str.Split(';');
                        foreach (string itemStr in itemStrs)
                        {
                            if (itemStr == string.Empty)
                                continue;

                            string[] item = itemStr.Split(',');

                            for (int j = 0; j < item.Length; j += 2)
                            {
                                list2.Add(new MyGameItem(int.Parse(item[j]), int.Parse(item[j + 1])));
                            }
                        }
                        // A product ID repeated in the server list makes Dictionary.Add throw,
                        // ending the callback before the store is initialised.
                        m_VirtualGoodMap.Add(product_id, list2);
                    }

                    // With both IsPayment and IsPassPayment set, items 20003 to 20006 are added as
                    // their own products at 0.99, each granting one of that item, unless the
                    // server already listed that ID.
                    if (PlayerSaveData.s_PlayerData.IsPayment)
                    {
                        if (PlayerSaveData.s_PlayerData.IsPassPayment)
                        {
                            //補足通關財商品
                            MyGameTools.ShowLog("測試購買：添加通關道具");
                            List<int> idlist = new List<int>() { 20003, 20004, 20005, 20006 };
                            foreach (int itemid in idlist)
                            {
                                string productid = itemid.ToString();
                                if (m_VirtualGoodMap.ContainsKey(productid))
                                    continue;

                                VirtualGoodList.Add(new SingleUseVG(
                                productid,
                                productid,
                                productid,
                                new PurchaseWithMarket(productid, System.Convert.ToDouble("0.99", System.Globalization.CultureInfo.InvariantCulture))));

                                List<MyGameItem> list3 = new List<MyGameItem>();
                                list3.Clear();
                                list3.Add(new MyGameItem(itemid, 1));
                                m_VirtualGoodMap.Add(itemid.ToString(), list3);
                            }
                        }
                    }                    

                    IsInit = true;
                    MyGameTools.ShowLog("SoomlaStore初始化成功");
                    // m_sa.Init must come first so GetGoods returns this list rather than null.
                    m_sa.Init(VirtualGoodList);
                    Soomla.Store.SoomlaStore.Initialize(m_sa);
                }
                else
                {
                    // Without the inapppurchase field the store is never initialised, so CanBuy
                    // stays false and every purchase is refused.
                    IsInit = false;
                    MyGameTools.ShowLog("SoomlaStore初始化失敗");
                }
            });
        }
        else
        {
            //測試用商品添加
            if (PlayerSaveData.s_PlayerData.IsPayment && PlayerSaveData.s_PlayerData.IsPassPayment)
            {
                MyGameTools.ShowLog("測試購買：添加通關道具");
                List<int> idlist = new List<int>() { 20003, 20004, 20005, 20006 };
                foreach (int itemid in idlist)
                {
                    string productid = itemid.ToString();
                    VirtualGoodList.Add(new SingleUseVG(
                    productid,
                    productid,
                    productid,
                    new PurchaseWithMarket(productid, System.Convert.ToDouble("0.99", System.Globalization.CultureInfo.InvariantCulture))));

                    List<MyGameItem> list3 = new List<MyGameItem>();
                    list3.Clear();
                    list3.Add(new MyGameItem(itemid, 1));
                    m_VirtualGoodMap.Add(itemid.ToString(), list3);
                }
            }
            // Offline the store is still initialised, holding only the test products or nothing at
            // all; this branch does not check for IDs already in the map.
            IsInit = true;
            MyGameTools.ShowLog("SoomlaStore初始化成功:NoInternet");
            m_sa.Init(VirtualGoodList);
            Soomla.Store.SoomlaStore.Initialize(m_sa);
        }
    }

    /// <summary>
    /// 購買指定item
    /// </summary>
    /// <param name="goodid"></param>
    public void BuyStoreItem(string goodid)
    {
        // Both checks must pass; clearing CanBuy then blocks a second purchase until a purchase or
        // cancel handler sets it back.
        if (!CanBuy)
        {
            Debug.LogError("SoomlaStore不可購買");
            return;
        }

        if (!IsInit)
        {
            Debug.LogError("SoomlaStore初始化失敗");
            return;
        }

        CanBuy = false;
        // With IsPassPayment the market is bypassed and BuySuccess runs for goodid on the next
        // frame.
        if (PlayerSaveData.s_PlayerData.IsPassPayment)
        {
            OnFakeBuyItem(goodid);
        }
        else
        {
            StoreInventory.BuyItem(goodid);
        }
        
    }

    /// <summary>
    /// 購買指定物品：章節專用
    /// </summary>
    /// <param name="goodid"></param>
    public void BuyStoreItem(string goodid,int stageID)
    {
        MyGameTools.ShowLog("購買關卡: "+stageID + ", productID: " + goodid);
        // Saved here because the market callbacks do not carry it; onMarketPurchase reads and
        // resets it.
        this.stageID = stageID;
        BuyStoreItem(goodid);
    }


    /// <summary>
    /// 取得品項名稱
    /// </summary>
    /// <returns></returns>
    public string GetPurchaseID(int requireItemID)
    {
        // Returns the first product whose grant list contains requireItemID, in the dictionary's
        // enumeration order, or an empty string when none does.
        foreach (KeyValuePair<string, List<MyGameItem>> itempair in s_IAP.m_VirtualGoodMap)
        {
            foreach (var item in itempair.Value)
            {
                if (requireItemID == item.itemID)
                { 
                return itempair.Key;
                }
            }            
        }
        return string.Empty;
    }

    //Soomla region

    //info
    void onSoomlaStoreInitialized()
    {
        CanBuy = true;
        MyGameTools.ShowLog("內購商品清單");
        foreach (KeyValuePair<string, VirtualItem> item in StoreInfo.VirtualItems)
        {
            MyGameTools.ShowLog(item.Key);
        }

    }

    // 開始購買觸發
    void onMarketPurchaseStarted(PurchasableVirtualItem pvi)
    {
        MyGameTools.ShowLog("Soomla Message: 開始購買程序... " + pvi.ItemId);
    }

    // 購買完成觸發
    void onMarketPurchase(PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra)
    {
        // The stage is copied to a local and the field reset, so the value sent to the server
        // belongs to this purchase; BuySuccess later reads the field, now 0, and falls back to the
        // unlock item's ChangeValue.
        int stageID = this.stageID;
        this.stageID = 0;

        // Expects extra to hold the store's originalJson; a missing key throws
        // KeyNotFoundException before verification.
        JSONObject jsonObj = new JSONObject(extra["originalJson"]);
        string PackageName = jsonObj.GetField("packageName").str;
        string ProductId = jsonObj.GetField("productId").str;
        string PurchaseToken = jsonObj.GetField("purchaseToken").str;
        string OrderId = jsonObj.GetField("orderId").str;

        MyGameTools.ShowLog("##ANDROID## [onMarketPurchase] originalJson:" + extra["originalJson"]);
        MyGameTools.ShowLog("##ANDROID## [onMarketPurchase] PackageName:" + PackageName);
        MyGameTools.ShowLog("##ANDROID## [onMarketPurchase] ProductId:" + ProductId);
        MyGameTools.ShowLog("##ANDROID## [onMarketPurchase] PurchaseToken:" + PurchaseToken);
        MyGameTools.ShowLog("##ANDROID## [onMarketPurchase] OrderId:" + OrderId);

        //send server to verfiy google play shop
        MyAPIManager.s_MyAPIManager.Call(false, "verify_google_play_shop", (obj) =>
        {
            // Parameters after the user ID and auth key are package name, product ID, purchase
            // token, stage ID and order ID. An error field means nothing is granted; only a reply
            // with app_purchase grants items, and a reply with neither is ignored.
            if (obj.HasField("error"))
            {
                string errorCode = obj.GetField("error").str;
                if (errorCode == "ERROR_0142")
                {
                    Debug.LogError("product_id不存在");
                }
                else
                {
                    Debug.LogError("伺服器驗證購買失敗");
                }
            }
            else if (obj.HasField("app_purchase"))
            {                
                BuySuccess(ProductId);
            }

        }, PackageName, ProductId, PurchaseToken,stageID,OrderId);

        // Runs as soon as the request starts, not when the reply comes back, so another purchase
        // may begin while verification is pending.
        CanBuy = true;
    }

    // 購買取消觸發
    void onMarketPurchaseCancelled(PurchasableVirtualItem pvi)
    {
        CanBuy = true;
        stageID = 0;

        MsgControlUI.s_MsgControlUI.setMsg("77545", false);

        // The game is resumed only when a game manager control exists; otherwise only the message
        // appears.
        if (MyGameEventManager.s_MyGameEventManager.m_GameManagerControl != null)
        { 
            MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnResumeGame();
        }
        
        MyGameTools.ShowLog("取消購買 ItemID: " + pvi.ItemId);
    }

    void onUnexpectedStoreError(int errorCode)
    {
        MyGameTools.ShowLog("Soomla Error Code: " + errorCode);
    }

    void onMarketItemsRefreshFailed(string errorMsg)
    {
        MyGameTools.ShowLog("Soomla Message: market items refresh failed... " + errorMsg);
    }

	void onRestoreTransactionsStarted(){
	    MyGameTools.ShowLog("Soomla Message: restore transactions started... ");
	}
	
    void onRestoreTransactionsFinished(bool isSuccess)
    {
        MyGameTools.ShowLog("Soomla Message: restore transactions finished... " + (isSuccess ? "success" : "fail"));
    }
    //end of soomla region

    public int GetClientPlatform()
    {
        // Platform code: 1 for Android, 2 for iPhone, 0 for anything else, including the editor.
        if (Application.platform == RuntimePlatform.Android)
        {
            return 1;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return 2;
        }
        else
        {
            return 0;
        }
    }

    void BuySuccess(string ProductId)
    {
        if (m_VirtualGoodMap.ContainsKey(ProductId))
        {

            bool isAddStage = false; // 是否增加關卡

            for (int i = 0; i < m_VirtualGoodMap[ProductId].Count; i++)
            {
                int itemid = m_VirtualGoodMap[ProductId][i].itemID;
                int itemnumber = m_VirtualGoodMap[ProductId][i].itemNumber;

                // Each granted item is looked up in s_GameItemMap, which throws for an ID missing
                // there. Unlock items go straight into the inventory and flag a stage purchase;
                // any other item goes to the game manager control and is granted only when that
                // control exists.
                if (GameItemStaticDate.s_GameItemMap[itemid].ItemType == (int)eItemType.Unlock)
                {
                    isAddStage = true;
                    // A stage passed through BuyStoreItem wins; otherwise the unlock item's
                    // ChangeValue gives the stage, and with several unlock items the first one
                    // decides.
                    if (stageID == 0){
                        stageID = (int)GameItemStaticDate.s_GameItemMap[itemid].ChangeValue;
                    }
                    MyGameTools.ShowLog("增加購買章節>> ItemID:" + itemid);
                    MyGameEventManager.s_MyGameEventManager.m_MyGameItemManager.AddGameItem(itemid, itemnumber);
                }
                else
                {
                    if (MyGameEventManager.s_MyGameEventManager.m_GameManagerControl != null)
                    {
                        MyGameEventManager.s_MyGameEventManager.m_GameManagerControl.OnBuySuccess(itemid, itemnumber);
                    }
                }
            }
            MyGameTools.ShowLog("購買成功 ProductId: " + ProductId);

            if (isAddStage)
            {
                // Called once after all items, with the stage chosen above.
                MyGameEventManager.s_MyGameEventManager.m_SceneManagerControl.OnBuyStageSuccess(stageID);
            }
        }
        else
        {
            MyGameTools.ShowLog("購買失敗 ====>找不到 ProductId: " + ProductId);
        }
    }




    //fake buying
    void OnFakeBuyItem(string goodid){
        StartCoroutine(ieFakeBuyItem(goodid));
    }
    IEnumerator ieFakeBuyItem(string goodid)
    {
        MyGameTools.ShowLog("測試購買DEMO: Success");
        yield return null;
        BuySuccess(goodid);
    }

    void IOSCallServerAddItem(string ProductId)
    {
        BuySuccess(ProductId);
    }

}
/// <summary>
/// in app purchase store assets
/// </summary>
public class StoreAssets : Soomla.Store.IStoreAssets
{
    /// <summary>
    /// Set by Init; GetGoods reads it, so Init must run before the store asks for goods or GetGoods
    /// throws on null.
    /// </summary>
    public List<Soomla.Store.VirtualGood> m_VirtualGoodList;

    public enum GOOD_ID
    {
        Test1 = 0,
        Test2 = 1,
        GameEnergy = 10001,
        Hourglass = 10012,
        GameAnger = 10008
    }

    public int GetVersion()
    {
        return 0;
    }

    /// <summary>
    /// The store defines goods only: no currencies, currency packs or categories.
    /// </summary>
    public Soomla.Store.VirtualCurrency[] GetCurrencies()
    {
        return new Soomla.Store.VirtualCurrency[0];
    }

    public Soomla.Store.VirtualGood[] GetGoods()
    {
        return m_VirtualGoodList.ToArray();
    }

    public Soomla.Store.VirtualCurrencyPack[] GetCurrencyPacks()
    {
        return new Soomla.Store.VirtualCurrencyPack[0];
    }

    public Soomla.Store.VirtualCategory[] GetCategories()
    {
        return new Soomla.Store.VirtualCategory[0];
    }

    public void Init(List<Soomla.Store.VirtualGood> GoodList)
    {
        m_VirtualGoodList = GoodList;
    }
}
