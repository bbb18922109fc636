/*
 * Shows a purchase popup for one item and sells it for gold. Awake caches the name, price,
 * description and picture widgets, and Init must run after it to fill them from the static item
 * and its unlock record. OnBuyClick compares the player's gold with the unlock price. On success
 * it takes the gold, adds one to the stored item count, raises the static changeProps event and
 * passes the price to the success callback. Closing the popup calls the failure callback instead.
 */
using System;
using Assets.PeltaLor.Analysis;
using Assets.PeltaLor.utils;
using Assets.Scripts.Data;
using Assets.Scripts.UIController.popwind;
using Assets.Scripts.Utils;
using Framework.SQLite3;
using UnityEngine;
using UnityEngine.UI;


namespace Assets.Scripts.UIController
{
    public class PropsController : MonoBehaviour
    {
        /// <summary>
        /// Static, so listeners hear purchases from every popup instance; it is raised only after
        /// both the gold and the item count have been updated.
        /// </summary>
        public static event Action changeProps;
        private Action<int> buySucceedAction;
        private Action buyFailedAction;
        private Text Text_name;
        private Text Text_coin;
        private Text Text_des;
        private Image Image_prop;
        private Item item;
        private ItemUnlockInfo unlock;


        private void Awake()
        {
            transform.Find("animator/root/Button_buy").GetComponent<Button>().onClick.AddListener(OnBuyClick);
            transform.Find("animator/root/Button_close").GetComponent<Button>().onClick
                .AddListener(OnCloseClick);
            Text_name = transform.Find("animator/root/Text_Name").GetComponent<Text>();
            Text_coin = transform.Find("animator/root/Button_buy/Text_coin").GetComponent<Text>();
            Text_des = transform.Find("animator/root/Text_des").GetComponent<Text>();
            Image_prop = transform.Find("animator/root/Image_prop").GetComponent<Image>();
        }

        /// <summary>
        /// The price on the button and the amount charged both come from the unlock record, not the
        /// item. Both callbacks are replaced on each call, so a reused popup reports only to its
        /// latest caller.
        /// </summary>
        public void Init(int itemId, Action<int> InBuySucceedAction, Action InBuyFailedAction = null)
        {
            buySucceedAction = InBuySucceedAction;
            buyFailedAction = InBuyFailedAction;

            item = StaticData.GetInstance().GetItemById(itemId);
            Text_name.text = item.Name;
            Text_des.text = item.Des;

            Image_prop.sprite = Resources.Load("Texture/UI/" + item.Icon, typeof(Sprite)) as Sprite;
            unlock = StaticData.GetInstance().GetUnlockInfoById(item.UnlockInfo);

            Text_coin.text = unlock.NeedINum + string.Empty;
        }

        public void OnBuyClick()
        {
            // The popup hides before the gold check, so it closes on both outcomes. With too
            // little gold the need-gold popup opens instead, and neither callback runs.
            Assets.Scripts.Utils.PopWinManager.Instance.HideWind(gameObject, false);
            if (unlock != null)
            {
                string status;
                if (Player.Instance.Gold >= unlock.NeedINum)
                {
                    status = "succes";
  PeltaLorLog.Instance.GpLogGoldSpend(unlock.NeedINum, item.ID+"", true);                  
                    
                    // Example: with 500 gold and a price of 120, gold drops to 380 and the item
                    // count rises by one before any listener is told.
                    Player.Instance.Gold-=unlock.NeedINum;
                    DynamicData.GetInstance().UpdateItemCount(item.ID, 1);
                    if (changeProps != null)
                    {
                        changeProps();
                    }

                    if (buySucceedAction != null)
                    {
                        buySucceedAction(unlock.NeedINum);
                    }
                }
                else
                {
                    status = "PopNeedGold";
                    MainFrontController.Instance.PopNeedGold();
                }

                // Logged for both outcomes, with the outcome as the status value; nothing is
                // logged when the unlock record is null.
                EventTracker.Instance().Add("ButtonClick", "OnBuyClick").Add("Id", item.ID)
                    .Add("Count", unlock.NeedINum).Add("Status", status)
                    .LogEvent("PropsBaoard");
            }
        }

        public void OnCloseClick()
        {
            AudioManager.Instance.PlaySound(AudioName.BTNClick);
            Assets.Scripts.Utils.PopWinManager.Instance.HideWind(gameObject, false);
            if (buyFailedAction != null)
            {
                buyFailedAction();
            }
        }
    }
}
