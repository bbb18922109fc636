/*
 * Runs the Facebook reward popup. Awake loads the first FBCnctRwd row, and InitBundlePanel lays
 * out its rewards. The connect or collect button is shown depending on whether Facebook is logged
 * in. Connect starts a network check whose result returns through HttpUtils.PingPass and, on
 * success, asks LoginController to bind Facebook, after which FacebookSup.FbLoginHandler refreshes
 * the buttons. Collect grants the rewards through ClaimUtil and sets EverBindFB, while isFbRequest
 * blocks repeated connect attempts until a result arrives.
 */
using System;
using Assets.PeltaLor.Analysis;
using Assets.PeltaLor.FireBaseManager;
using Assets.PeltaLor.support;
using Assets.PeltaLor.utils;
using Assets.Scripts.Utils;
using Facebook.Unity;
using Firebase;
using Firebase.Auth;
using Firebase.Database;
using Framework.SQLite3;
using Framework.Tools;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController.popwind
{
	/// <summary>
	/// FB奖励面板控制器.
	/// </summary>
	public class FbRewardController : MonoBehaviour
	{
		GameObject bundleScroll;//绑定面板
		Transform bundlePanel;//绑定面板
		Transform buttionCollect;//领取按钮
		Transform buttionConnect;//连接按钮

		GameObject itemFb0;//奖励容器
		/// <summary>
		/// Rewards are stored as two '|'-separated strings, RewardID and RewardNum, matched by
		/// position.
		/// </summary>
		FBCnctRwd info;//源数据

		Vector2 cardSize;
		Vector2 goldSize;

		bool isFbRequest;    
		Action callback;

		void Awake()
		{
			bundleScroll = transform.Find("animator/root/BundleScroll").gameObject;
			bundlePanel = bundleScroll.transform.Find("Panel");

			itemFb0 = (GameObject)Resources.Load("Prefab/Item_fb");

			buttionCollect = transform.Find("animator/root/Button_collect");
			buttionConnect = transform.Find("animator/root/Button_connect");

			transform.Find("animator/root/Button_close").GetComponent<Button>().onClick.AddListener(OnCloseClick);
			buttionCollect.GetComponent<Button>().onClick.AddListener(OnCollectClick);
			buttionConnect.GetComponent<Button>().onClick.AddListener(OnConnectClick);

			// Card rewards are drawn at 100 by 140 and all other rewards at 100 by 96.
			cardSize = new Vector2(100, 140);
			goldSize = new Vector2(100, 96);
			transform.Find("animator/root/Button_collect").gameObject.SetActive(false);

			info = StaticData.Handle.SelectTByIndex<FBCnctRwd>(0);
		}

		/// <summary>
		/// Init the FB request window
		/// </summary>
		/// <param name="closeCallback">Close callback.</param>
		public void Init(Action closeCallback)
		{
			EventTracker.Instance().Add("ButtonClick","FbRewardOpen").LogEvent("FbrewardBaoard");

			callback = closeCallback;
			//判断是否绑定过FB帐号
			buttionConnect.gameObject.SetActive(!FB.IsLoggedIn);
			// Exactly one of the two buttons shows, chosen by the current Facebook login state.
			buttionCollect.gameObject.SetActive(FB.IsLoggedIn);

			isFbRequest = false;

			callback = closeCallback;

			Utility.clearPanel(bundlePanel);
			InitBundlePanel();
		}

		/// <summary>
		/// Subscribing here and unsubscribing in OnDisable keeps a hidden popup from reacting to
		/// ping results or logins.
		/// </summary>
		void OnEnable()
		{
			HttpUtils.PingPass += NetDetectUtils_PingPass;
			FacebookSup.FbLoginHandler += FbLoginSuccess;
		}

		void OnDisable()
		{
			HttpUtils.PingPass -= NetDetectUtils_PingPass;
			FacebookSup.FbLoginHandler -= FbLoginSuccess;
		}

		void InitBundlePanel()
		{
			// Without a reward row or reward IDs, nothing is built and the panel stays empty.
			if (info == null || info.RewardID == null || info.RewardID.Equals(string.Empty)) return;

			string[] arr_RewardId = info.RewardID.Split('|');
			string[] arr_RewardNum = info.RewardNum.Split('|');

			for (int i = 0; i < arr_RewardId.Length; i++)
			{
				Transform item_fb = GameObject.Instantiate(itemFb0).transform;
				item_fb.SetParent(bundlePanel, false);

				Item itemData = StaticData.GetInstance().GetItemById(int.Parse(arr_RewardId[i]));

				// These two IDs and any ID from 20500001 up load from the card texture folder at
				// card size. All other IDs load from the UI folder at the smaller size.
				if (itemData.ID == 20300001 || itemData.ID == 20300002 || itemData.ID >= 20500001) 
				{
					item_fb.Find("Image").GetComponent<Image>().sprite = Resources.Load("Texture/Card/" + itemData.Icon, typeof(Sprite)) as Sprite;
					item_fb.Find("Image").GetComponent<RectTransform>().sizeDelta = cardSize;
				}
				else
				{
					item_fb.Find("Image").GetComponent<Image>().sprite = Resources.Load("Texture/UI/" + itemData.Icon, typeof(Sprite)) as Sprite;
					item_fb.Find("Image").GetComponent<RectTransform>().sizeDelta = goldSize;
				}
				// RewardNum must have at least as many entries as RewardID, or this index throws.
				item_fb.Find("Text_count").GetComponent<Text>().text = "x" + arr_RewardNum[i];
			}
			Vector2 p_size = bundlePanel.GetComponent<RectTransform>().sizeDelta;
			// Each item takes 234 units, with 17 taken off the total: 3 items give 3 × 234 − 17 =
			// 685.
			p_size.x = bundlePanel.childCount * 234 - 17; 
			bundlePanel.GetComponent<RectTransform>().sizeDelta = p_size;
			// The scroll view shrinks to the content when it is wider, so a few rewards are not
			// left in a wide empty frame.
			if(bundleScroll.transform.GetComponent<RectTransform>().sizeDelta.x > p_size.x)
			{
				bundleScroll.transform.GetComponent<RectTransform>().sizeDelta = p_size;
			}
		}

		/// <summary>
		/// Raises the close click event.
		/// </summary>
		void OnCloseClick()
		{
			EventTracker.Instance().Add("ButtonClick","FbRewardClose").LogEvent("FbrewardBaoard");

			MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
			PopWinManager.Instance.HideWind(gameObject,false);
			//关闭后的效果
			if (callback != null) callback();
		}

		/// <summary>
		/// On the FB connect successed by press the collect buttion 
		/// </summary>
		void OnCollectClick()
		{
			if (info == null || info.RewardID == null || info.RewardID.Equals(string.Empty)) return;

			EventTracker.Instance().Add("ButtonClick","OnCollectClick").LogEvent("FbrewardBaoard");

			string[] arr_RewardId = info.RewardID.Split('|');
			string[] arr_RewardNum = info.RewardNum.Split('|');
			ClaimUtil.ClaimRewards(arr_RewardId, arr_RewardNum, "FBReward", transform, null);

			// Both buttons are hidden, so the reward can be collected only once while this popup
			// is open.
			buttionCollect.gameObject.SetActive(false);
			buttionConnect.gameObject.SetActive(false);
            Player.Instance.EverBindFB = 1;
		}

		/// <summary>
		/// FB绑定后的动作
		/// </summary>
		void OnConnectClick()
		{
			EventTracker.Instance().Add("ButtonClick","OnConnectClick").LogEvent("FbrewardBaoard");

			if (isFbRequest) return;
			isFbRequest = true;
			// Request code 101 tags this check, so NetDetectUtils_PingPass handles only its own
			// result.
			StartCoroutine(HttpUtils.Detect("http://console.firebase.google.com", 101, 2));
		}

		/// <summary>
		/// 网络检测回调事件
		/// </summary>
		void NetDetectUtils_PingPass(bool success, int requestCode)
		{
			// Results with other request codes are ignored.
			if (requestCode == 101)
			{ 
                if (success)
                {
                    isFbRequest = true;
                    LoginController.Instance.BindFacebook();
                }
                else
                {
                    // Failure clears the flag, so the player can press connect again.
                    isFbRequest = false;
                    MainFrontController.Instance.PopNetworkError();
                }
			}
		}

		/// <summary>
		/// FB连接结果,从外调的,peltaLor
		/// </summary>
		void FbLoginSuccess()
		{
			// If the player has never collected the reward, a login opens the reward popup.
			if (Player.Instance.EverBindFB == 0) MainFrontController.Instance.PopFbReward(null);

			isFbRequest = false;
			buttionConnect.gameObject.SetActive(!FB.IsLoggedIn);
			buttionCollect.gameObject.SetActive(FB.IsLoggedIn);
		}
	}
}
