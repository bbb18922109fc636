/*
 * Shows a gold confirmation for buying a cosmetic item. Init stores the price, item ID, item kind
 * and an optional callback, and must run before the yes button is used. Yes spends the gold,
 * records the item and equips it on the player, then hides the window before running the callback.
 */
using Assets.Scripts.UIController;
using Assets.Scripts.Utils;
using Framework.SQLite3;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController
{
    /// <summary>
    /// 确认金币购买面板.
    /// </summary>
	public class MakeSureCostController : MonoBehaviour
    {
        int goldNum;
        int itemId;
        System.Action callBackAction; //开完宝箱后的操作

		/// <summary>
		/// The capitalised names are aliases with the same values, so either spelling reaches the
		/// same switch case.
		/// </summary>
		public enum CostType{cardFront, cardBack, photo, border, CardFront = cardFront, CardBack = cardBack, ICON = photo, ICON_BORDER = border};//这个consttype增加了个border. 所以查看下面两个类型
        CostType costType;

        void Awake()
        {
            transform.Find("animator/root/Button_yes").GetComponent<Button>().onClick.AddListener(OnQuitYesClick);
            transform.Find("animator/root/Button_no").GetComponent<Button>().onClick.AddListener(OnQuitNoClick);
        }

        public void Init(int cost, int id, CostType type, System.Action callback = null)
        {
            goldNum = cost;
            itemId = id;
            costType = type;
            callBackAction = callback;
            transform.Find("animator/root/GoldShower").GetComponent<Text>().text = cost + string.Empty;
        }

        public void OnQuitYesClick()
        {
            // The gold balance is not checked in this method; the price set by Init is taken as
            // given.
            Player.Instance.Gold -= goldNum;
            // Writes the purchased item's record with value 1 before it is equipped below.
            DynamicData.GetInstance().UpdateItemData(itemId, 1, true);
            #region FireBase
            Assets.PeltaLor.utils.PeltaLorLog.Instance.GpLogGoldSpend(goldNum, itemId + string.Empty, false);
            #endregion

            switch (costType)
            {
                case CostType.cardFront:
                    Player.Instance.CardFront = itemId;
                    break;
                case CostType.cardBack:
                    Player.Instance.CardBack = itemId;
                    break;
                case CostType.photo:
                    Player.Instance.IconId = itemId;
                    break;
				case CostType.border:
					Player.Instance.BorderId = itemId; 
					break; 
            }
            // The window is hidden before the callback runs, so the callback sees it closed.
            PopWinManager.Instance.HideWind(gameObject, false);
            if (callBackAction != null) callBackAction();
        }

        public void OnQuitNoClick()
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
            PopWinManager.Instance.HideWind(gameObject, false);
        }
    }
}
