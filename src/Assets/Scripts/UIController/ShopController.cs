/*
 * Runs the shop window that survives scene loads, with a gold tab (coin packs, a timed sale
 * bundle, an ad reward) and a subscription tab (perks, price, help page). Awake keeps one instance
 * and builds the UI, and Init must run each time the window opens to reload data, pick a tab and
 * rebuild the gold list. Click handlers store what is being bought in shared fields and pass a
 * product code to InAppPurchaseSup. The store answers through PurchaseResult, which reads those
 * fields to grant gold, props or subscription perks, so each new click overwrites the context of a
 * pending purchase.
 */
using UnityEngine;
using Assets.PeltaLor.support;
using UnityEngine.UI;
using Assets.PeltaLor.Analysis;
using Framework.SQLite3;
using System.Collections.Generic;
using DG.Tweening;
using Framework.Tools;
using System;
using Assets.PeltaLor.listner;
using Assets.PeltaLor.utils;
using Assets.Scripts.Data;
using Assets.Scripts.define;
using Assets.Scripts.Utils;

namespace Assets.Scripts.UIController
{
    public class ShopController : MonoBehaviour, PurchaseListner
    {
        private Transform root;
        private Transform subscribe;
        private Transform goldPanel;
        private Transform helpPanel;

        private GameObject goldImage;
        private GameObject subImage;

        private GameObject tabSub;
        private GameObject tabSub2;
        private GameObject tabgold;
        private GameObject tabgold2;

        private Transform shopBundle;
        private Transform panel;

        /// <summary>
        /// Transform of the last gold pack clicked; PurchaseResult plays the purchase effect on it.
        /// </summary>
        private Transform curTarget;

        private Button buttonClose;
        private Text saleTime;
        private Text priceOringin;
        private Text priceCurrent;
        private Text saleOff;

        private InAppPurchaseSup inappSup;

        /// <summary>
        /// Context of the pending purchase: the click handlers set these fields and PurchaseResult
        /// reads them when the store answers.
        /// </summary>
        private ItemBuyInfo curBuyInfo;
        private Item curItem;
        private PURCHASE_TYPE purchaseType;

        /// <summary>
        /// Caller's handler for prop and bundle purchases, called with the bought item's ID on
        /// success.
        /// </summary>
        private Action<int> callback;
        private GameObject itemPrefab;
        /// <summary>
        /// True from OnSubscriptionClick until a successful subscription result consumes it, which
        /// marks that the one-off subscription rewards should be granted.
        /// </summary>
        private bool subPurchase = false;

        private Subscription subData;

        /// <summary>
        /// Run when the window closes. Init sets it, and a successful shop subscription clears it
        /// before closing.
        /// </summary>
        private Action windback;

        /** 单例对象. */
        public static ShopController Instance;
        /// <summary>
        /// Only the first instance survives scene loads and builds its UI, so InitUI runs once; any
        /// later copy destroys its own GameObject.
        /// </summary>
        void Awake()
        {
            //静态变量
            if (Instance == null)
            {
                //记录实例
                Instance = this;
                GameObject.DontDestroyOnLoad(gameObject);
                InitUI();
            }
            else
            {
                GameObject.Destroy(gameObject);
            }
        }
        private void InitUI()
        {
            // Every lookup below uses a fixed child path; if a child is renamed, Find returns null
            // and the next call throws.
            root = transform.Find("animator/root");
            subscribe = root.Find("Subscribe");
            goldPanel = root.Find("Gold");
            helpPanel = root.Find("Help");

            goldImage = root.Find("Image_gold").gameObject;
            subImage = root.Find("Image_sub").gameObject;

            tabSub = root.Find("Tab_sub").gameObject;
            // Each tab has two objects whose names differ only by case, and the code always
            // toggles both together.
            tabSub2 = root.Find("tab_sub").gameObject;
            tabgold = root.Find("Tab_gold").gameObject;
            tabgold2 = root.Find("tab_gold").gameObject;

            panel = goldPanel.Find("GoldScroll/Panel");
            shopBundle = goldPanel.Find("Shop_bundle");
            saleTime = goldPanel.Find("Shop_bundle/Text_time").GetComponent<Text>();
            buttonClose = root.Find("Button_close").GetComponent<Button>();
            goldPanel.Find("Shop_ad/Text_reward").GetComponent<Text>().text = Constants.AD_REWARD_GOLD + string.Empty;
            priceOringin = shopBundle.Find("Text_price1").GetComponent<Text>();
            priceCurrent = shopBundle.Find("Text_price2").GetComponent<Text>();
            saleOff = shopBundle.Find("Text_sale").GetComponent<Text>();

            // The close button also backs out of the help page; see OnGoldPurchaseClose.
            buttonClose.onClick.AddListener(OnGoldPurchaseClose);

            purchaseType = PURCHASE_TYPE.Gold;

            //Subscribe
            subscribe.Find("Button").GetComponent<Button>().onClick.AddListener(OnSubscriptionClick);
            subscribe.Find("Button_help").GetComponent<Button>().onClick.AddListener(OnHelpClick);


            // Tab 1 is the gold panel and tab 2 the subscription panel, matching OnTabClick.
            root.Find("Tab_gold").GetComponent<Button>().onClick.AddListener(()=> 
            {
                OnTabClick(1);
            });
            root.Find("Tab_sub").GetComponent<Button>().onClick.AddListener(() =>
            {
                OnTabClick(2);
            });

            this.itemPrefab = Resources.Load("prefab/Item_gold") as GameObject;

            // Needs a scene object named PeltaLor carrying InAppPurchaseSup. Registering as
            // listener sends every store result to PurchaseResult.
            this.inappSup = GameObject.Find("PeltaLor").GetComponent<InAppPurchaseSup>();
            this.inappSup.SetPurchaseListner(this);

            // Invoke looks the method up by this name on this MonoBehaviour and calls it half a
            // second later.
            base.Invoke("DelayCheckSub", 0.5f);


            // Shows the AD_PLAY_OFFSET limit after a slash; ChangeAdCount fills the current count
            // into the separate Text_count label.
            goldPanel.Find("Shop_ad/Button/Text").GetComponent<Text>().text = "[  /" + Constants.AD_PLAY_OFFSET +"]";
        }

        // Use this for initialization
        void Start()
        {
            shopBundle.Find("Button").GetComponent<Button>().onClick.AddListener(() => 
            {
                MainFrontController.Instance.OnSaleClick(null);
            });

            goldPanel.Find("Shop_ad/Button").GetComponent<Button>().onClick.AddListener(() =>
            {
                // Passing ChangeAdCount as the callback refreshes the ad counter once the ad
                // finishes.
                MainFrontController.Instance.PlayAd(true,ChangeAdCount);
            });

            // Loads the first Subscription row. Init loads it again, so the data is fresh each
            // time the window opens.
            subData = StaticData.Handle.SelectTByIndex<Subscription>(0);
        }

        /// <summary>
        /// Without callAction the gold tab opens; with one, the subscription tab opens and the
        /// action runs when the window closes.
        /// </summary>
        public void Init(Action callAction = null)
        {
            subData = StaticData.Handle.SelectTByIndex<Subscription>(0);
            // Needs subData to be non-null, because InitSubInfo reads its fields straight away.
            InitSubInfo();

            helpPanel.gameObject.SetActive(false);

            // Gold tabs are re-enabled first because a previous ShowSubscribe(false) may have
            // hidden them.
            tabgold.SetActive(true);
            tabgold2.SetActive(true);

            OnTabClick((callAction == null) ? 1 : 2);
            this.windback = callAction;
            // Clears any leftover flag so that only a purchase started after this open counts as a
            // shop subscription.
            this.subPurchase = false;
            this.ChangeAdCount();
            this.InitGoldList();

             // IsSubscriber 0 means not subscribed, so the subscription tab and its price show.
             // Otherwise all tabs and the gold header image hide, leaving whichever panel
             // OnTabClick chose.
             ShowSubscribe(LocalDynamicData.GetInstance().IsSubscriber==0);

            SaleBundlePanel();
        }

        /// <summary>
        /// UnlockRewardID and UnlockRewardNum are parallel '|'-separated lists. Entries that fail
        /// to parse are skipped, and the first entry whose ID equals ITEM_GOLD sets the daily gold
        /// line. For example, with nums '1|200', where the second ID is the gold ID, the text reads
        /// 200. The nums list needs at least as many entries as the ID list.
        /// </summary>
        private void InitSubInfo()
        {
            string[] lockRewardIDs = this.subData.UnlockRewardID.Split('|');
            string[] lockRewardNums = this.subData.UnlockRewardNum.Split('|');
            int itemid = 0;
            int itemNum = 0;
            for (int i = 0; i < lockRewardIDs.Length; i++)
            {
                if (!int.TryParse(lockRewardIDs[i], out itemid))
                {
                    continue;
                }
                if (!int.TryParse(lockRewardNums[i], out itemNum))
                {
                    continue;
                }

                if (itemid == Constants.ITEM_GOLD)
                {
                    subscribe.Find("panel1/Text").GetComponent<Text>().text = "RECEIVE " + itemNum + " GOLD COINS DAILY";
                    break;
                }
            }

            // A positive SubscribeReward shows the instant-gold perk with the gold icon. Otherwise
            // panel3 shows the battery perk, where LiveCd is a fraction: '0.25' gives 0.25*100 =
            // 25%. If LiveCd does not parse, the old text stays but the battery icon still shows.
            if (this.subData.SubscribeReward > 0)
            {
                subscribe.Find("panel3/Text").GetComponent<Text>().text = "IMMEDIATELY GET " + this.subData.SubscribeReward + " GOLD";
                subscribe.Find("panel3/battery").gameObject.SetActive(false);
                subscribe.Find("panel3/gold").gameObject.SetActive(true);
            }
            else
            {
                float cdNum = 0;
                if (float.TryParse(this.subData.LiveCd, out cdNum))
                {
                    subscribe.Find("panel3/Text").GetComponent<Text>().text = "BATTERY RECOVERY TIME REDUCED BY " + cdNum * 100 + "%";
                }
                subscribe.Find("panel3/battery").gameObject.SetActive(true); ;
                subscribe.Find("panel3/gold").gameObject.SetActive(false);
            }
        }


        /// <summary>
        /// Any value other than 1 selects the subscription panel.
        /// </summary>
        public void OnTabClick(int tab)
        {
            if (tab == 1)
            {
                goldPanel.gameObject.SetActive(true);
                subscribe.gameObject.SetActive(false);
                goldImage.SetActive(true);
                subImage.SetActive(false);
            }
            else
            {
                goldPanel.gameObject.SetActive(false);
                subscribe.gameObject.SetActive(true);
                goldImage.SetActive(false);
                subImage.SetActive(true);
            }
        }

        private void ShopSalePanel()
        {
            ShopSale shopSale = PlayerPrefsUtility.GetT<ShopSale>();
            if (shopSale == null)
            {
                shopSale = new ShopSale(
                    "1517888781",
                    "1518888781",
                    30);
                PlayerPrefsUtility.SetT<ShopSale>(shopSale);
            }

            long startTime = long.Parse(shopSale.StartTime);
            long endTime = long.Parse(shopSale.EndTime);
           
            string saveTime = Player.Instance.SaleActiveTime;
            long payTime;
            long curTime = TimeUtil.GetTimeStamp();
            if (long.TryParse(saveTime, out payTime) )
            {
                if (Player.Instance.Level <= Constants.LEVEL_2_12 && curTime > startTime && curTime < endTime && payTime < startTime)
                {
                    //设置可购买状态消失
                    payTime = curTime;
                    Player.Instance.SaleActiveTime = payTime + string.Empty;
                }
            }
            if(curTime - payTime >= 0 && curTime - payTime < shopSale.TimeLimit*60)
            {
                MainFrontController.Instance.StartShopSale(shopSale.TimeLimit*60  - curTime + payTime);
            }
            else
            {
                Player.Instance.ShopSaleTime = string.Empty;
            }
        }
        /// <summary>
        /// First sets bundle visibility and layout from the current SaleTime, then fills prices
        /// from the stored SaleBundle. For example, CostPrice 10 and CurrentPrice 4 give
        /// (10-4)*100/10 = 60, shown as '+60%'.
        /// </summary>
        private void SaleBundlePanel()
        {
            UpdateTimeSale(Player.Instance.SaleTime, Player.Instance.SaleTime);
            SaleBundle saleBundle = PlayerPrefsUtility.GetT<SaleBundle>();
            if (saleBundle != null)
            {
                this.priceOringin.text = saleBundle.CostPrice + string.Empty;
                this.priceCurrent.text = saleBundle.CurrentPrice + string.Empty;
                this.saleOff.text = "+" + (int)((saleBundle.CostPrice - saleBundle.CurrentPrice) * 100 / saleBundle.CostPrice) + "%";
            }

        }

        /// <summary>
        /// While the shop is enabled, every change to Player SaleTime calls UpdateTimeSale, so the
        /// countdown and bundle visibility stay current; OnDisable removes the same handler.
        /// </summary>
        void OnEnable()
        {
            Player.Instance.Register(PlayerEnum.SaleTime, UpdateTimeSale);
        }
        void OnDisable()
        {
            Player.Instance.UnRegister(PlayerEnum.SaleTime, UpdateTimeSale);

        }

        private void UpdateShopTime(object oldStr, object newStr)
        {
            this.saleTime.text = newStr.ToString();
            if (newStr.ToString().Equals(string.Empty))
            {
            }
            else if (!this.shopBundle.gameObject.activeSelf)
            {
            }
        }

        /// <summary>
        /// An empty SaleTime means no sale: the bundle hides and the two fixed gold packs centre at
        /// x -200 and 200. A non-empty value shows the bundle and moves the packs to -3 and 384.
        /// Because of the activeSelf check, the packs move only when the bundle goes from hidden to
        /// shown, not on every tick.
        /// </summary>
        private void UpdateTimeSale(object oldStr, object newStr)
        {
            this.saleTime.text = newStr.ToString();
            if (newStr.ToString().Equals(string.Empty))
            {
                shopBundle.gameObject.SetActive(false);
                goldPanel.Find("Shop_gold1").localPosition = new Vector3(-200, 138, 0);
                goldPanel.Find("Shop_gold2").localPosition = new Vector3(200, 138, 0);
            }
            else if (!this.shopBundle.gameObject.activeSelf)
            {
                shopBundle.gameObject.SetActive(true);
                goldPanel.Find("Shop_gold1").localPosition = new Vector3(-3, 138, 0);
                goldPanel.Find("Shop_gold2").localPosition = new Vector3(384, 138, 0);
            }
        }


        public void ChangeAdCount()
        {
            // AD_PLAY_COUNT defaults to 0 when it has never been stored.
            string adCount = PlayerPrefs.GetInt("AD_PLAY_COUNT", 0) + string.Empty;
            goldPanel.Find("Shop_ad/Button/Text_count").GetComponent<Text>().text = adCount;

        }

        /// <summary>
        /// 获取是否显示订阅，订阅产品上线后，通过这边开关是否显示
        /// </summary>
        private void ShowSubscribe(bool isActive)
        {
            // Returning subscribers (SubscribeCounts > 0) see Price, and first-time buyers see
            // SalePrice. Nothing is written if subData is null.
            if (isActive)
            {
                this.tabSub.SetActive(true);
                this.tabSub2.SetActive(true);
                if (this.subData != null)
                {
                    if (Player.Instance.SubscribeCounts > 0)
                    {
                        subscribe.Find("Text_price").GetComponent<Text>().text = "$" + subData.Price + "/week";
                    }
                    else
                    {
                        subscribe.Find("Text_price").GetComponent<Text>().text = "$" + this.subData.SalePrice+ "/week";
                    }
                }
            }
            else
            {
                this.tabSub.SetActive(false);
                this.tabSub2.SetActive(false);
                this.tabgold.SetActive(false);
                this.tabgold2.SetActive(false);
                goldImage.SetActive(false);
            }
        }

        #region init Gold
        /// <summary>
        /// Clears the scroll panel first. The first two items with BuyType 2 fill the fixed
        /// Shop_gold1 and Shop_gold2 slots, and every other item is instantiated from the prefab
        /// into the scroll panel.
        /// </summary>
        private void InitGoldList()
        {
            Utility.clearPanel(this.panel);
           
            List<Item> itemList = StaticData.GetInstance().GetGoldItem();
            int cur = 0;
            for (int i = 0; i < itemList.Count; i++)
            {
                ItemBuyInfo itemBuy = StaticData.GetInstance().GetItemBuyInfoById(itemList[i].ItemBuyInfo);

                if (itemBuy.BuyType == 2 && cur < 2)
                {
                    cur++;
                    Transform item = this.goldPanel.Find("Shop_gold" + cur);
                    this.InitGoldItem(item,itemBuy, itemList[i]);
                }
                else
                {
                    GameObject go = GameObject.Instantiate<GameObject>(this.itemPrefab);
                    go.name = "GoldItem" + i;
                    go.transform.SetParent(this.panel, false);
                    this.InitGoldItem(go.transform, itemBuy, itemList[i]);

                }
            }

            #region Set RectTransform
            Vector2 panelSize = this.panel.GetComponent<RectTransform>().sizeDelta;
            // Height assumes two items went into the fixed slots: 7 items give (7-2)*120 = 600.
            // The panel is then placed at y -300, which puts its top at the parent's origin when
            // the pivot is centred.
            panelSize.y = (itemList.Count-2) * 120;

            this.panel.localPosition = new Vector3(0, -panelSize.y / 2, 0);
            this.panel.GetComponent<RectTransform>().sizeDelta = panelSize;
            #endregion
        }

        /// <summary>
        /// Text_count shows the base amount and Text_add the bonus ItemNum - ItemActualNum. For
        /// example, 100 and 120 show '+20', and for BuyType 2 Text_sale shows (120-100)*100/100 =
        /// '+20%'. Text_add hides when there is no bonus.
        /// </summary>
        private void InitGoldItem(Transform goldTransform, ItemBuyInfo itembuy, Item goldItem)
        {
            goldTransform.Find("Text_count").GetComponent<Text>().text = itembuy.ItemActualNum + string.Empty;
            if (itembuy.BuyType == 2)
            {
                goldTransform.Find("Text_sale").GetComponent<Text>().text = "+" + ((itembuy.ItemNum - itembuy.ItemActualNum) * 100 / itembuy.ItemActualNum) + "%";
            }
            if (itembuy.ItemNum == itembuy.ItemActualNum)
            {
                goldTransform.Find("Text_add").gameObject.SetActive(false);
            }
            else
            {
                goldTransform.Find("Text_add").gameObject.SetActive(true);
                goldTransform.Find("Text_add").GetComponent<Text>().text = "+" + (itembuy.ItemNum - itembuy.ItemActualNum);
            }
            goldTransform.Find("Button/Text_coin").GetComponent<Text>().text =  "$" + itembuy.Price;
            

            // The sprite comes from Resources at Texture/UI/ plus Icon, and the image is resized
            // to the sprite's native rect.
            Sprite s = Resources.Load("Texture/UI/" + goldItem.Icon, typeof(Sprite)) as Sprite;
            goldTransform.Find("coin_icon").GetComponent<Image>().sprite = s;
            goldTransform.Find("coin_icon").GetComponent<RectTransform>().sizeDelta = s.textureRect.size;
            // The listener captures this item's buy info and transform, so PurchaseResult can
            // grant the right amount and play the effect on this slot.
            goldTransform.Find("Button").GetComponent<Button>().onClick.AddListener(() =>
            {
                this.OnGoldItemClick(itembuy, goldTransform);
            });
            
        }

        /// <summary>
        /// Only stores the context and starts the store purchase; the gold is granted later in
        /// PurchaseResult.
        /// </summary>
        public void OnGoldItemClick(ItemBuyInfo itembuy, Transform target)
        {
            this.purchaseType = PURCHASE_TYPE.Gold;
            this.curTarget = target;
            if (itembuy == null)
            {
                return;
            }
            this.curBuyInfo = itembuy;
            this.inappSup.PurchaseProduct(itembuy.AndroidCode, "shop");

        }

        /// <summary>
        /// Returns silently if the item or its buy info is missing. The callback is stored before
        /// the buy info is checked.
        /// </summary>
        public void OnPropItemClick(int itemId,Action<int> purchaseCallback = null)
        {
            this.purchaseType = PURCHASE_TYPE.Prop;

            
            Item item = StaticData.GetInstance().GetItemById(itemId);
            if (item == null)
            {
                return;
            }
            this.curItem = item;
            ItemBuyInfo buyInfo = StaticData.GetInstance().GetItemBuyInfoById(item.ItemBuyInfo);
            this.callback = purchaseCallback;
            if (buyInfo == null)
            {
                return;
            }
            this.curBuyInfo = buyInfo;
            EventTracker.Instance().Add("ButtonClick", "OnPropItemClick").Add("Item", this.curBuyInfo.AndroidCode).LogEvent("ShopBaoard");  //统计点击购买Prop道具按钮事件
            this.inappSup.PurchaseProduct(curBuyInfo.AndroidCode, "shop");
            
        }

        /// <summary>
        /// The store calls this for every product. A result for the subscription product grants
        /// perks on success or revokes them on failure. For any other product, success grants by
        /// purchaseType, and failure logs it and, for a bundle, changes the bundle's TimeLimit.
        /// </summary>
        public void PurchaseResult(bool success, string productId)
        {
            Debug.Log("PurchaseResult:" + success + "," + productId);
            // A null subData means Init has not run yet; Init loads it and sets up the shop UI
            // before the AndroidCode is read.
            if (this.subData == null)
            {
                Init();
            }

            string subId = this.subData.AndroidCode;
            if (subId.Equals(productId))
            {
                // Hides the subscription tab after a success and shows it again after a failure.
                ShowSubscribe(!success);

                if (success)
                {
                    // The flag is read before it is set to 1, so CheckSubscribeState runs only
                    // when the user was already marked as a subscriber.
                    if (LocalDynamicData.GetInstance().IsSubscriber == 1)
                    {
                        MainFrontController.Instance.CheckSubscribeState();
                    }
                    LocalDynamicData.GetInstance().IsSubscriber = 1;

                    // One-off rewards are granted only for a purchase started in this shop or
                    // during a store restore; any other success only marks the user as a
                    // subscriber.
                    if (subPurchase || InAppPurchaseSup.RestorePurchase) //修改订阅后当天不拿钱bug，是否是商店购买
                    {

                        this.subPurchase = false;
                        if (this.subData.SubscribeReward > 0)
                        {
                            StartCoroutine(MainFrontController.Instance.ScrollGold(this.subData.SubscribeReward));
                            MainFrontController.Instance.PlayEffect("Effect", this.transform);
                        }

                        // Counts the subscription and resets SubCltNums, the claim counter that
                        // SubRewardController increments.
                        Player.Instance.SubscribeCounts ++;
                        Player.Instance.SubCltNums = 0;
                        //设置每日奖励解锁道具
                        string[] lockRewardIDs = this.subData.UnlockRewardID.Split('|');
                        string[] lockRewardNums = this.subData.UnlockRewardNum.Split('|');
                        int itemid;
                        int itemNum;
                        for (int i = 0; i < lockRewardIDs.Length; i++)
                        {
                            if (!int.TryParse(lockRewardIDs[i], out itemid))
                            {
                                continue;
                            }
                            if (!int.TryParse(lockRewardNums[i], out itemNum))
                            {
                                continue;
                            }
                            if (itemid != Constants.ITEM_GOLD)
                            {
                                DynamicData.GetInstance().UpdateTmpItemData(itemid, 1);
                            }                           
                            
                        }

                        // Clears windback so that closing after a subscription does not run the
                        // opener's action.
                        this.windback = null;
                        OnGoldPurchaseClose();
                        MainFrontController.Instance.AddSubscriptionToTop();
                    }

                }
                else
                {
                   
                    // A failed subscription result clears the subscriber flag, hides the top icon
                    // and sets each unlock item back to 0. If one of them is the card back in use,
                    // the card back reverts to CARDBACK_DEFAULT.
                    LocalDynamicData.GetInstance().IsSubscriber = 0;
                    MainFrontController.Instance.ChangeTopItem((int) Constants.TopItem.Subscription, false);
                   
                    if (this.subData != null )
                    {
                        string[] lockRewardIDs = this.subData.UnlockRewardID.Split('|');
                        string[] lockRewardNums = this.subData.UnlockRewardNum.Split('|');
                        int itemid;
                        int itemNum;
                        for (int i = 0; i < lockRewardIDs.Length; i++)
                        {
                            if (!int.TryParse(lockRewardIDs[i], out itemid))
                            {
                                continue;
                            }
                            if (!int.TryParse(lockRewardNums[i], out itemNum))
                            {
                                continue;
                            }

                            if (itemid != Constants.ITEM_GOLD)
                            {
                                 DynamicData.GetInstance().UpdateTmpItemData(itemid, 0);

                                if (Player.Instance.CardBack == itemid)
                                {
                                    Player.Instance.CardBack = Constants.CARDBACK_DEFAULT;
                                }
                            }
                        }
                    }
                   
                }
            }
            else if (success)
            {
                // Any successful purchase other than the subscription marks the user as a paying
                // user.
                LocalDynamicData.GetInstance().IsPayUser = 1;
                Debug.Log("purchaseType:" + this.purchaseType);
                if (this.purchaseType == PURCHASE_TYPE.Gold)
                {
                    if (this.curBuyInfo == null)
                    {
                        return;
                    }
                    // Grants ItemNum, the amount including the bonus, not ItemActualNum, rounded
                    // to an int.
                    Player.Instance.Gold = Player.Instance.Gold + Mathf.RoundToInt(this.curBuyInfo.ItemNum);
                    PeltaLorLog.Instance.GpLogPurchase();
                    MainFrontController.Instance.PlayEffect("Effect", this.curTarget);

                }
                else if (this.purchaseType == PURCHASE_TYPE.Prop)
                {
                    if (this.curItem == null)
                    {
                        return;
                    }
                    // Adds one to the bought prop's stored count.
                    int propNum = DynamicData.GetInstance().GetItemData(this.curItem.ID).Count;
                    DynamicData.GetInstance().UpdateItemData(this.curItem.ID, propNum+1,true);
                    PeltaLorLog.Instance.GpLogPurchase();
                   
                    if (this.callback != null)
                    {
                        this.callback(this.curItem.ID);
                    }
                    
                }
                else if (this.callback != null)  //GemExchange
                {
                    
                    this.callback(this.curItem.ID);
                }
            }
            else
            {
                PeltaLorLog.Instance.GpLogPurchaseFail();
                if(this.purchaseType == PURCHASE_TYPE.Bundle)
                {
                    SaleBundle saleBundle = PlayerPrefsUtility.GetT<SaleBundle>();
                    saleBundle.TimeLimit += 10;
                }
            }
            // Logged for every outcome, including subscription results.
            EventTracker.Instance().Add("ButtonClick", "PurchaseResult").Add("Item", productId).Add("Status", string.Empty + success).LogEvent("ShopBaoard");  //统计购买结果事件
        }

        /// <summary>
        /// Does nothing if no SaleBundle is stored; the result then arrives through the Bundle
        /// paths in PurchaseResult.
        /// </summary>
        public void OnBundleClick(Action<int> purchaseCallback = null)
        {
            this.purchaseType = PURCHASE_TYPE.Bundle;
            this.callback = purchaseCallback;
            SaleBundle saleBundle = PlayerPrefsUtility.GetT<SaleBundle>();
            if (saleBundle == null)
            {
                return;
            }
            this.inappSup.PurchaseProduct(saleBundle.BundleId, "shop");


        }

        public void OnSubscriptionClick()
        {
            if (this.subData == null)
            {
                return;
            }

            // Set just before the purchase so that PurchaseResult grants the immediate reward for
            // this purchase.
            this.subPurchase = true;

            this.inappSup.PurchaseProduct(this.subData.AndroidCode, "shop");


        }


        /// <summary>
        /// Also acts as a back button. While help is shown, it returns to the subscription tab with
        /// all tabs visible. Otherwise it hides the window through PopWinManager, tells CardHandle
        /// the gold UI is closed and runs windback.
        /// </summary>
        public void OnGoldPurchaseClose()
        {
            if (helpPanel.gameObject.activeSelf)
            {
                helpPanel.gameObject.SetActive(false);

                this.tabSub.SetActive(true);
                this.tabSub2.SetActive(true);
                this.tabgold.SetActive(true);
                this.tabgold2.SetActive(true);
                OnTabClick(2);
            }
            else
            {
                MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
                PopWinManager.Instance.HideWind(gameObject, false);
                if (CardHandle.Instance != null)
                {
                    CardHandle.Instance.IsGoldUIActive(false);
                }

                if (this.windback != null)
                {
                    this.windback();
                }
            }

        }

        /// <summary>
        /// Hides the subscription panel and every tab so only the help page shows;
        /// OnGoldPurchaseClose restores them.
        /// </summary>
        private void OnHelpClick()
        {
            helpPanel.gameObject.SetActive(true);
            subscribe.gameObject.SetActive(false);
            this.tabSub.SetActive(false);
            this.tabSub2.SetActive(false);
            subImage.SetActive(false);
            this.tabgold.SetActive(false);
            this.tabgold2.SetActive(false);
        }

        #endregion
    }
}
