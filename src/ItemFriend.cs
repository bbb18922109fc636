/*
 * A single selectable row in the friend-invite list that holds a FriendAll record and shows its
 * name. Tapping the row toggles a check mark. Inviting the friend marks them as sent in
 * DynamicData.
 */
using Assets.PeltaLor.support;
using Assets.PeltaLor.utils;
using Framework.SQLite3;
using UnityEngine;
using UnityEngine.SocialPlatforms.Impl;
using UnityEngine.UI;

/// <summary>
/// 好友item
/// </summary>
public class ItemFriend : MonoBehaviour
{
	public bool isSelect;
	
	FriendAll friendData;

	/// <summary>
	/// 取得好友fb_id
	/// </summary>
	/// <returns></returns>
	public string getFriendFBId(){
		return friendData == null ? string.Empty : friendData.fb_id;
	}

	/// <summary>
	/// 改变是否选中
	/// </summary>
	/// <param name="isSelect"></param>
	public void changeSelect(bool isSelect)
	{
		this.isSelect = isSelect;
		showCheckOk();
	}

	/// <summary>
	/// 请求好友
	/// </summary>
	public void RequestFriend()
	{
        // Needs initItem to have run first, since friendData is otherwise null.
        friendData.isSend = 1;
		DynamicData.GetInstance().Update(friendData);
	}
	
	/// <summary>
	/// 初始化item
	/// </summary>
	/// <param name="friendData"></param>
	public void initItem(FriendAll friendData)
	{
		// New rows start selected, matching the check mark made visible below.
		isSelect = true;
		this.friendData = friendData;
		transform.Find("Text_name").GetComponent<Text>().text = friendData.name;
		transform.Find("check_ok").transform.localScale = Vector3.one;
		GetComponent<Button>().onClick.AddListener(onItemFriendClick);
	}

	#region 内部事件

	/// <summary>
	/// item点击
	/// </summary>
	void onItemFriendClick()
	{
		MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
		isSelect = !isSelect;
		showCheckOk();
	}

	/// <summary>
	/// 展示选中图标
	/// </summary>
	void showCheckOk()
	{
		// The check mark is hidden by scaling it to zero rather than deactivating it.
		if (isSelect) transform.Find("check_ok").transform.localScale = Vector3.one;
		else transform.Find("check_ok").transform.localScale = Vector3.zero;
	}
    #endregion

}
