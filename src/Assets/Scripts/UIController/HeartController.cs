/*
 * Runs the heart purchase panel, where two buttons buy either one heart or a refill to MaxLife for
 * gold, priced from StaticData's heart entries. Each click plays a sound and checks the player's
 * gold and whether life is already at HEART_MAX. It then shows a shortage or full-life popup, or
 * starts the AddHeart coroutine, and logs the outcome through EventTracker. The clickAble flag
 * blocks further purchases while one is in progress and is restored on each branch.
 */
using Assets.PeltaLor;
using Assets.PeltaLor.Analysis;
using Assets.PeltaLor.utils;
using Assets.Scripts.Utils;
using Assets.Scripts.define;
using Framework.SQLite3;
using Framework.Tools;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController
{
	/// <summary>
	/// 体力购买面板.
	/// </summary>
	public class HeartController : MonoBehaviour
	{
		ItemUnlockInfo heartInfo;
		ItemUnlockInfo fullheartInfo;

		Transform shopHeart;
		Transform shopFullHeart;
		Text textHeart;
		Text textFullHeart;

		/// <summary>
		/// False from the moment a purchase click is accepted until its outcome is settled, so
		/// rapid taps cannot start a second purchase.
		/// </summary>
		bool clickAble;

		void Start()
		{
			shopHeart = transform.Find("animator/root/Shop_heart");
			textHeart = shopHeart.Find("Button/Text").GetComponent<Text>();
			shopHeart.Find("Button").GetComponent<Button>().onClick.AddListener(OnHeartClick);

			shopFullHeart = transform.Find("animator/root/Shop_fullheart");
			textFullHeart = shopFullHeart.Find("Button/Text").GetComponent<Text>();
			shopFullHeart.Find("Button").GetComponent<Button>().onClick.AddListener(OnFullHeartClick);

			transform.Find("animator/root/Button_close").GetComponent<Button>().onClick.AddListener(OnHeartPurchaseClose);

			fullheartInfo = StaticData.GetInstance().GetFullHeartInfo();
			heartInfo = StaticData.GetInstance().GetHeartInfo();

			// Prices are read once in Start, so the button labels keep these values for the life
			// of the panel.
			textHeart.text = heartInfo.ActualNeedNum + string.Empty;
			textFullHeart.text = fullheartInfo.ActualNeedNum + string.Empty;

			clickAble = true;
		}

		/// <summary>
		/// FB好友邀请按钮点击
		/// </summary>
		public void OnFbFriendRequest()
		{
			MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
			MainFrontController.Instance.OnFacebookRequestClick();

			EventTracker.Instance().Add("ButtonClick","OnFbFriendRequest").LogEvent("HeartBaoard");
		}

		/// <summary>
		/// 单体力点击/
		/// </summary>
		public void OnHeartClick()
		{
			if (!clickAble) return;
			clickAble = false;
			MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);

			string status = string.Empty;

			// Gold is checked before the life cap, so a player short of gold sees the gold popup
			// even when life is full.
			if (Player.Instance.Gold >= heartInfo.ActualNeedNum)
			{
				if (Player.Instance.Life == Constants.HEART_MAX)
				{
					MainFrontController.Instance.PopNeedNotLive();
					clickAble = true;
					status = "PopNeedNotLive";
				}
				else
				{
					// clickAble stays false on this path, and AddHeart re-enables it after
					// applying the heart.
					StartCoroutine(AddHeart("fx_heart1", shopHeart, heartInfo.ActualNeedNum));
					status = "AddHeart";
					PeltaLorLog.Instance.GpLogGoldSpend(heartInfo.ActualNeedNum, "AddHeart", false);
				}
			}
			else
			{
				MainFrontController.Instance.PopNeedGold();
				clickAble = true;
				status = "PopNeedGold";
			}

			EventTracker.Instance().Add("ButtonClick","OnHeartClick").Add("Status",status).LogEvent("HeartBaoard");
		}

		/// <summary>
		/// 整体力点击
		/// </summary>
		public void OnFullHeartClick()
		{
			if (!clickAble) return;
			clickAble = false;
			MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);

			string status = string.Empty;

			if (Player.Instance.Gold >= fullheartInfo.ActualNeedNum)
			{
				if (Player.Instance.Life == Constants.HEART_MAX)
				{
					MainFrontController.Instance.PopNeedNotLive();
					clickAble = true;
					status = "PopNeedNotLive";
				}
				else
				{
					StartCoroutine(AddHeart("fx_heart5", shopFullHeart, fullheartInfo.ActualNeedNum));
					status = "AddHeart";
					PeltaLorLog.Instance.GpLogGoldSpend(fullheartInfo.ActualNeedNum, "FullHeart", false);
				}
			}
			else
			{
				MainFrontController.Instance.PopNeedGold();
				clickAble = true;
				status = "PopNeedGold";
			}

			EventTracker.Instance().Add("ButtonClick","OnFullHeartClick").Add("Status",status).LogEvent("HeartBaoard");
		}

		/// <summary>
		/// Takes the gold at once and plays the effect from the pressed item, then applies life
		/// only after one second. The start transform tells which purchase it was: shopHeart adds
		/// one heart, and any other transform sets life to MaxLife.
		/// </summary>
		public IEnumerator AddHeart(string InName, Transform InStartTrans, int Cost)
		{
			Player.Instance.Gold -= Cost;
			MainFrontController.Instance.PlayEffect(InName, InStartTrans);

			yield return new WaitForSeconds(1f);

			if (InStartTrans == shopHeart)
			{
				Player.Instance.Life++;
			}
			else
			{
				Player.Instance.Life = Player.Instance.MaxLife;
			}

			// Each purchase adds one to the PurchaseHeart achievement entry.
			AchievementData achiData = DynamicData.GetInstance().GetAchievementDataByIndex((int) Constants.AchieveInfo.PurchaseHeart);
			achiData.Count += 1;
			DynamicData.GetInstance().UpdateAchievementData(achiData, true);

			clickAble = true;

			// A purchase that fills life, whether a refill or a single heart reaching MaxLife,
			// closes the panel.
			if (Player.Instance.Life == Player.Instance.MaxLife) OnHeartPurchaseClose();
		}

		public void OnHeartPurchaseClose()
		{
			MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
			PopWinManager.Instance.HideWind(gameObject, false);
		}
	}
}
