/*
 * Fills a sale window with the bundle saved in PlayerPrefs: its original price, current price and
 * percentage off, plus each bundled item as an instantiated prefab in a scrolling panel. Init
 * clears the panel and rebuilds it. While the window is enabled, it listens to the player's sale
 * timer and closes itself when the timer text becomes empty. Buying goes through
 * MainFrontController, whose callback ends the sale, grants the bundle's goods through ClaimUtil
 * and closes the window, which runs the callback given to Init.
 */
using System;
using Framework;
using Framework.SQLite3;
using Framework.Tools;
using Assets.Scripts.UIController.pop;
using Assets.Scripts.define;
using Assets.Scripts.Data;
using Assets.Scripts.Manager;
using Assets.Scripts.Utils;
using Assets.PeltaLor.Analysis;
using DragonBones;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController
{
    public class SaleController : MonoBehaviour
    {
        private GameObject bundleScroll;
        private Transform bundlePanel;
        private GameObject itemBundle0;
        private Text saleTime;
        /// <summary>
        /// Loaded by InitBundlePanel and reused by OnPurchaseCallback; stays null when no bundle is
        /// saved.
        /// </summary>
        private SaleBundle saleBundle;

        private Text priceOringin;
        private Text priceCurrent;
        private Text saleOff;

        /// <summary>
        /// Size forced on item images that load card textures.
        /// </summary>
        private Vector2 cardSize;
        private Vector2 goldSize;

        private Action callBack;

        // Use this for initialization
        void Awake()
        {
            bundleScroll = transform.Find("animator/root/BundleScroll").gameObject;
            bundlePanel = bundleScroll.transform.Find("Panel");
            itemBundle0 = (GameObject)Resources.Load("Prefab/Item_bundle");

            saleTime = transform.Find("animator/root/Text_SaleTimer").GetComponent<Text>();

            priceOringin= transform.Find("animator/root/Bundle/Button/Text_price").GetComponent<Text>();

            priceCurrent= transform.Find("animator/root/Bundle/Button/Text_current").GetComponent<Text>();

            saleOff= transform.Find("animator/root/Bundle/Text_sale").GetComponent<Text>();

            transform.Find("animator/root/Button_close").GetComponent<Button>().onClick.AddListener(OnCloseClick);
            transform.Find("animator/root/Bundle/Button").GetComponent<Button>().onClick.AddListener(OnPurchaseClick);
            cardSize = new Vector2(100,140);
        }

        // Initialize this Conditions
        public void Init(Action InCallback)
        {
            callBack = InCallback;
            Utility.clearPanel(bundlePanel);

            InitBundlePanel();
            EventTracker.Instance().Add("ButtonClick", "SaleOpen")
                .LogEvent("SaleBaoard");
        }

        #region method
        private void OnEnable()
        {
            // Registered on enable and removed on disable, so a hidden window stops reacting to
            // timer changes.
            Player.Instance.Register(PlayerEnum.SaleTime, UpdateTimeSale);
        }

        private void OnDisable()
        {
            Player.Instance.UnRegister(PlayerEnum.SaleTime, UpdateTimeSale);
        }

        private void UpdateTimeSale(object oldStr, object newStr)
        {
            // An empty timer string means the sale has ended: the window closes, and the label is
            // still set to that empty text.
            if (newStr.ToString().Equals(string.Empty))
            {
                OnCloseClick();
            }
            saleTime.text = newStr.ToString();
        }


        private void InitBundlePanel()
        {
            saleBundle = PlayerPrefsUtility.GetT<SaleBundle>();
            // With no saved bundle, the price labels, discount and item list keep their previous
            // content.
            if (saleBundle == null)
            {
                return;
            }

            priceOringin.text = "was $"+ saleBundle.CostPrice;

            priceCurrent.text = "$"+saleBundle.CurrentPrice;

            // The discount is cut down to a whole percent: a cost of 10 and a current price of 7
            // give 3 * 100 / 10 = 30, shown as "30%".
            saleOff.text = (int)((saleBundle.CostPrice - saleBundle.CurrentPrice) *100f / saleBundle.CostPrice)+"%";

            // GoodsId and GoodsNum are parallel '|'-separated lists; GoodsNum needs at least as
            // many entries as GoodsId, because strNum[i] is read for each id.
            string[] strID = saleBundle.GoodsId.Split('|');
            string[] strNum = saleBundle.GoodsNum.Split('|');
            Transform itemTrans;
            for (int i = 0; i < strID.Length; i++)
            {
                itemTrans = UnityEngine.Object.Instantiate(itemBundle0).transform;
                itemTrans.SetParent(bundlePanel, false);
                itemTrans.Find("Text_count").GetComponent<Text>().text = "x" + strNum[i];
                Item item = StaticData.GetInstance().GetItemById(int.Parse(strID[i]));
                itemTrans.Find("Text_name").GetComponent<Text>().text = item.Name;
                // Gold entries get the label "Coins" and keep the prefab's image.
                if (item.ID == Constants.ITEM_GOLD)
                {
                    itemTrans.Find("Text_name").GetComponent<Text>().text = "Coins";
                }
                if (item.ID != Constants.ITEM_GOLD)
                {
                    // These ids take their picture from the card textures and are resized to
                    // cardSize; other non-gold items use the UI textures at the prefab's size.
                    if (item.ID == 20300001 || item.ID == 20300002 || item.ID >= 20500001)
                    {
                        itemTrans.Find("Image").GetComponent<Image>().sprite = Resources.Load("Texture/Card/" + item.Icon, typeof(Sprite)) as Sprite;
                        itemTrans.Find("Image").GetComponent<RectTransform>().sizeDelta = cardSize;
                    }
                    else
                    {
                        itemTrans.Find("Image").GetComponent<Image>().sprite = Resources.Load("Texture/UI/" + item.Icon, typeof(Sprite)) as Sprite;
                    }
                }
            }
            Vector2 panelSize = bundlePanel.GetComponent<RectTransform>().sizeDelta;
            // Each entry takes 234 units of width, minus a final 17, so three entries give 3 * 234
            // - 17 = 685.
            panelSize.x = bundlePanel.childCount * 234 - 17;
            bundlePanel.GetComponent<RectTransform>().sizeDelta = panelSize;

            // The scroll view shrinks to the content when the content is narrower; otherwise it
            // keeps its width so the panel can scroll.
            if (bundleScroll.transform.GetComponent<RectTransform>().sizeDelta.x > panelSize.x)
            {
                bundleScroll.transform.GetComponent<RectTransform>().sizeDelta = panelSize;
            }
        }

        #endregion

        #region private method
        private void OnCloseClick()
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
            PopWinManager.Instance.HideWind(gameObject);
            if (callBack != null)
            {
                callBack();
            }
            EventTracker.Instance().Add("ButtonClick", "SaleClose")
                .LogEvent("SaleBaoard");
        }

        private void OnPurchaseClick()
        {
            MainFrontController.Instance.PurchaseBundle(OnPurchaseCallback);
            EventTracker.Instance().Add("ButtonClick", "SaleBuy")
               .LogEvent("SaleBaoard");
        }

        private void OnPurchaseCallback(int InID)
        {
            // Without a saved bundle or goods list, nothing is granted and the window stays open.
            if(saleBundle == null || saleBundle.GoodsId == null || saleBundle.GoodsId.Equals(string.Empty))
            {
                return;
            }
            // The bundle's end time is recorded and the sale timer text is emptied before the
            // goods are claimed under the "SaleBundle" source.
            Player.Instance.SaleActiveTime = saleBundle.EndTime;
            Player.Instance.SaleTime = String.Empty;
            MainFrontController.Instance.EndTimeSale();
            string[] strID = saleBundle.GoodsId.Split('|');
            string[] strNum = saleBundle.GoodsNum.Split('|');
            ClaimUtil.ClaimRewards(strID,strNum, "SaleBundle", this.transform, null);

            OnCloseClick();
        }

        #endregion
    }
}
