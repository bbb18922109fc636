/*
 * Builds and drives a Facebook friend-invite panel. Friends loaded from DynamicData become
 * ItemFriend rows in a scroll panel. The player can toggle rows one by one or all at once. The
 * invite button sends the selected IDs through FacebookSup. Each friend's isSend flag is shared
 * with ItemFriend, which saves it when that friend is invited. Awake may clear those flags, and
 * the rows are built only by Init or after an invite.
 */
using Assets.PeltaLor;
using Assets.PeltaLor.support;
using Assets.PeltaLor.utils;
using Assets.Scripts.UIController;
using Assets.Scripts.Utils;
using Framework.SQLite3;
using Framework.Tools;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController
{
	/// <summary>
	/// FB好友列表面板控制器
	/// </summary>
	public class FriendBoradController : MonoBehaviour
	{
		/// <summary>
		/// Visible when the last select-all click chose to select, so its activeSelf is the current
		/// toggle state.
		/// </summary>
		Image IconCheckall;//全选图标
		ScrollRect Scroller;
		Transform panel;
		GameObject itemFriend0;

		List<FriendAll> friendsList;
		FacebookSup fbSup;

		void Awake()
		{
			IconCheckall = transform.Find("animator/Button_select/icon_checkall").GetComponent<Image>();
			Scroller = transform.Find("animator/ListScroll").GetComponent<ScrollRect>();
			panel = Scroller.gameObject.transform.Find("Panel");
			itemFriend0 = (GameObject)Resources.Load("Prefab/Item_friend");

			transform.Find("animator/Button_close").GetComponent<Button>().onClick.AddListener(OnFacebookClose);
			transform.Find("animator/Button_inviteall").GetComponent<Button>().onClick.AddListener(OnInviteClick);
			transform.Find("animator/Button_select").GetComponent<Button>().onClick.AddListener(OnSelectAllClick); 
			fbSup = GameObject.Find("PeltaLor").GetComponent<FacebookSup>();

			// When IS_FIRST_TODAY is 1, every stored friend's isSend is cleared and saved, so
			// friends invited earlier appear in the list again.
			int isFirst = PlayerPrefs.GetInt("IS_FIRST_TODAY", 0);

			if(isFirst == 1)
			{
				friendsList = DynamicData.GetInstance().GetFriendAll();

				for (int i = 0; i < friendsList.Count; i++)
				{
					friendsList[i].isSend = 0;
					DynamicData.GetInstance().Update(friendsList[i]);
				}
			}
		}

		/// <summary>
		/// 初始化/
		/// </summary>
		public void Init()
		{
			InitFriendsList();
		}

		/// <summary>
		/// 初始化好友列表
		/// </summary>
		public void InitFriendsList()
		{
			Utility.clearPanel(panel);
			friendsList = DynamicData.GetInstance().GetFriendAll();
			int curCount = 0;
			for (int i = 0; i < friendsList.Count; i++)
			{ 
				// Skips friends already invited, friends with no Facebook ID, and the entry
				// matching the player's own stored facebook_id.
				if (friendsList[i].isSend == 1 || friendsList[i].fb_id == null || friendsList[i].fb_id.Equals(string.Empty) || friendsList[i].fb_id.Equals(PlayerPrefs.GetString("facebook_id", string.Empty))) continue;

				// The check runs before the increment, so at most 31 rows are created.
				if (curCount > 30) break;
				GameObject item = GameObject.Instantiate(itemFriend0);
				item.transform.SetParent(panel, false);
				item.transform.GetComponent<ItemFriend>().initItem(friendsList[i]);
				ImageUtil.Instance.SetHeadImage(friendsList[i].fb_id, item.transform.Find("Image_user").GetComponent<Image>());
				curCount++;
			}
			Vector2 p_size = panel.GetComponent<RectTransform>().sizeDelta;
			// Rows sit two per line at 160 units each: 5 rows give Ceil(2.5) = 3 lines, a height
			// of 480.
			p_size.y = Mathf.Ceil(curCount * 1.0f / 2) * 160;
			panel.GetComponent<RectTransform>().sizeDelta = p_size;
		}

		/// <summary>
		/// 邀请
		/// </summary>
		public void OnInviteClick()
		{
			List<string> sendItems = new List<string>();
			// Walks the built rows in order and stops after 15 selected IDs. Each picked row is
			// marked sent and saved before the batch goes out.
			for (int i = 0; i < panel.childCount; i++)
			{
				ItemFriend item = panel.GetChild(i).transform.GetComponent<ItemFriend>();

				if (item != null && item.isSelect && !item.getFriendFBId().Equals(string.Empty))
				{
					sendItems.Add(item.getFriendFBId());
					item.RequestFriend();
					if (sendItems.Count >= 15) break;
				}
			}
			fbSup.SendRequest(sendItems);
			MainFrontController.Instance.OnRequestCallback(Mathf.Min(15, sendItems.Count));
			// Rebuilding drops the friends just invited, since their isSend is now 1.
			InitFriendsList();
		}

		/// <summary>
		/// 全选
		/// </summary>
		public void OnSelectAllClick()
		{
			// The icon's current visibility is the old state, and every row is set to its
			// opposite.
			bool allSelected = IconCheckall.gameObject.activeSelf;
			IconCheckall.gameObject.SetActive(!allSelected);

			for (int i = 0; i < panel.childCount; i++)
			{
				ItemFriend item = panel.GetChild(i).transform.GetComponent<ItemFriend>();

				if (item != null)
				{
					item.changeSelect(!allSelected);
				}
			}

			IconCheckall.gameObject.SetActive(!allSelected);
		}

		/// <summary>
		/// 好友面板关闭按钮点击
		/// </summary>
		public void OnFacebookClose()
		{
			PopWinManager.Instance.HideWind(gameObject,false);
		}
	}
}
