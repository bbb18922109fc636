/*
 * Runs a popup with two tabs: a daily login gift strip and a mail list. Init stores the close
 * callback, sets the two badges, builds the mail rows and opens the daily tab. Mail comes in two
 * kinds. Broadcast (global) emails count as claimed when their key is in the '|'-separated
 * Player.Instance.EmailKey. Personal emails count as claimed once ReceiveTime is set. Clicking a
 * row highlights it and fills the detail pane, and the claim button grants its rewards and records
 * the claim. A daily gift can be claimed only from the slot matching Player.Instance.DailyId;
 * claiming advances that counter and closes the window through the callback.
 */
using System;
using System.Collections.Generic;
using Framework;
using Framework.SQLite3;
using Framework.Tools;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Utils;
using Assets.PeltaLor.Analysis;
using Assets.Scripts.define;

 namespace Assets.Scripts.UIController.popwind { 
	public class EmailController : MonoBehaviour {

		private Transform dailyGift;
		private Transform email;
		private Transform dailyPanel;
		private Transform emailPanel;
		private Text textTitle;
		private Text textTime;
		private Text textContent;
		private Text textDate;
		private Text textStr;

		private Button claimButton;
		private Transform rewardPanel;

		private GameObject dailyImage;
		private GameObject emailImage;

		/// <summary>
		/// The current selection. After a row click exactly one of currenEmail and
		/// currenGlobalEmail is set, which tells OnClaimBtnClick which kind to claim.
		/// currenTransform is the highlighted row.
		/// </summary>
		private Email currenEmail;
		private GlobalEmail currenGlobalEmail;
		private Transform currenTransform;

		private List<DailyLogin> datas;
		private List<Email> emails;
		private List<GlobalEmail> globalEmails;

		private Sprite emailBgL;
		private Sprite emailBgU;
		private Sprite emailOpen;
		private Sprite emailClose;

		/// <summary>
		/// Icon sizes: card rewards use 100x140 and other rewards 100x96. Reward slots divide these
		/// by 1.5, so a card shows at about 66.7x93.3.
		/// </summary>
		private Vector2 cardSize;
		private Vector2 goldSize;

		private GameObject dailyIcon;
		private GameObject emailIcon;
		private GameObject emailPrefab;

		/// <summary>
		/// A flat row descriptor for both email kinds. id is the position in its source list. Type
		/// becomes the row's GameObject name, and the click handlers find the row again by that
		/// name. Ids restart at 0 for each kind, so the "Global_" and "Email_" prefixes keep the
		/// names apart.
		/// </summary>
		private struct EmailStruct {
			public int id;
			public string Name;
			public string SendTime;
			public string Type;
			public Action<int> OnClickAction;
			public EmailStruct(int inId, GlobalEmail inEmail, Action<int> inOnClickAction) {
				this.id = inId;
				this.Name = inEmail.Name;
				this.SendTime = inEmail.SendTime;
				this.OnClickAction = inOnClickAction;
				this.Type = "Global_" + inId;
			}

			public EmailStruct(int inId, Email inEmail,   Action<int> inOnClickAction) {
				this.id = inId;
				this.Name = inEmail.Name;
				this.SendTime = inEmail.SendTime;
				this.OnClickAction = inOnClickAction;
				this.Type = "Email_" + inId;
			}
		}

		/// <summary>
		/// Resolves fixed child paths under animator/root. A missing path throws as soon as
		/// .gameObject or GetComponent is used on it. It also wires the claim and tab buttons and
		/// loads the envelope sprites and the row prefab, all of which the later methods expect to
		/// be ready.
		/// </summary>
		void Awake () {
			this.dailyGift = transform.Find ("animator/root/DailyGift");
			this.email = transform.Find ("animator/root/Email");
			this.dailyImage = transform.Find ("animator/root/Image_select1").gameObject;
			this.emailImage = transform.Find ("animator/root/Image_select2").gameObject;
			this.dailyPanel = dailyGift.Find ("Panel");
			this.emailPanel = email.Find ("EmailScroll/Panel");
			this.textDate = dailyGift.Find ("Text_date").GetComponent<Text> ();
			this.textStr = dailyGift.Find ("Text_str").GetComponent<Text> ();
			this.textTitle = this.email.Find ("Email_content/Text_title").GetComponent<Text> ();
			this.textTime = this.email.Find ("Email_content/Text_time").GetComponent<Text> ();
			this.textContent = this.email.Find ("Email_content/Panel/Text_content").GetComponent<Text> ();

			this.rewardPanel = email.Find ("Email_content/reward_panel");
			this.claimButton = email.Find ("Email_content/Button").GetComponent<Button> ();
			this.claimButton.onClick.AddListener (this.OnClaimBtnClick);
			this.dailyIcon = transform.Find ("animator/root/dailyMsg").gameObject;
			this.emailIcon = transform.Find ("animator/root/emailMsg").gameObject;

			this.emailBgL = Resources.Load ("Texture/UI/email_bg_select", typeof(Sprite)) as Sprite;
			this.emailBgU = Resources.Load ("Texture/UI/email_bg_u", typeof(Sprite)) as Sprite;
			this.emailOpen = Resources.Load ("Texture/UI/email_open", typeof(Sprite)) as Sprite;
			this.emailClose = Resources.Load ("Texture/UI/email_close", typeof(Sprite)) as Sprite;
			this.InitEvent ();
			this.cardSize = new Vector2 (100, 140);
			this.goldSize = new Vector2 (100, 96);
			this.emailPrefab = Resources.Load("prefab/Item_Email") as GameObject;
		}

		/// <summary>
		/// The callback is stored first because AutoCloseWindow calls it. The mail rows are built
		/// here, so switching to tab 2 only toggles visibility.
		/// </summary>
		public void Init(Action emailcallback) {
			this.callback = emailcallback;
			// The daily badge shows only when the last claim was not today. EmailWind reads it.
			this.dailyIcon.SetActive (!TimeUtil.IsSameDay (Player.Instance.DailyTime));
			this.EmailWind ();
			this.InitEmailPanel ();
			this.OnTabClick (1);
		}

		/// <summary>
		/// Sets the mail badge. It stays on if any global key is missing from EmailKey or any
		/// personal email has an empty ReceiveTime. Example: EmailKey "a|b" with global keys a, b
		/// and c finds c missing, so the badge shows. Empty lists leave isEmail true, which turns
		/// the badge off.
		/// </summary>
		private void EmailWind() {
			bool isEmail = true;
			globalEmails = DynamicData.GetInstance ().GetGlobalEmails ();
			for (int i = 0; i < globalEmails.Count; i++) {
				// The claimed check looks for the whole key among the '|'-separated claimed keys.
				if (Array.IndexOf (Player.Instance.EmailKey.Split ('|'), globalEmails [i].EmailKey) < 0) {
					isEmail = false;
					break;
				}
			}

			if (!isEmail) {
				emailIcon.SetActive (true);
				return;
			}

			// Personal emails are read only once every global email is claimed, because one
			// unclaimed global email already decides the badge.
			emails = DynamicData.GetInstance ().GetEmailDatas ();
			for (int i = 0; i < emails.Count; i++) {
				if (emails [i].ReceiveTime == null || emails [i].ReceiveTime.Equals (string.Empty)) {
					isEmail = false;
					break;
				}
			}

			if (!isEmail) {
				emailIcon.SetActive (true);
			} else {
				emailIcon.SetActive (false);
				// The top-bar Mail icon covers both badges. It is hidden only when the daily badge
				// is off too, and this method never shows it.
				if (!dailyIcon.activeSelf) {
					MainFrontController.Instance.SetTopIconActive((int)Constants.TopItem.Mail,false);
				}
			}
		}

		/// <summary>
		/// Prunes stored mail and then reloads the DynamicData cache. A personal email is deleted
		/// once it was claimed more than seven days ago, while unclaimed ones are kept at any age.
		/// A global email is deleted once the current timestamp passes its EndTime. An empty or
		/// non-numeric EndTime is skipped, but ReceiveTime is read with long.Parse.
		/// </summary>
		private void DeleteEmails() {
			emails = DynamicData.GetInstance ().GetEmailDatas ();
			globalEmails = DynamicData.GetInstance ().GetGlobalEmails ();
			Debug.Log ("globalEmails:" + globalEmails.Count + "");
			Debug.Log ("emails:" + emails.Count + "");

			if (emails != null && emails.Count > 0) {//personal
				for (int i = 0; i < emails.Count; i++) {
					if (emails [i].ReceiveTime != null && !emails [i].ReceiveTime.Equals (string.Empty)) {
					    // Example: at 12:00 on day D the cutoff is 12:00 on day D-7, and any
					    // ReceiveTime stamp earlier than that is deleted.
					    DateTime cutoff = DateTime.Now.AddDays (-7);   
						long cutoffTime = TimeUtil.GetTimeStampByDate (cutoff);
						if (cutoffTime > long.Parse (emails [i].ReceiveTime)) {
							Debug.Log ("deleteEmails presonal");
							DynamicData.GetInstance ().Delete<Email> (emails[i]);
						}
					}
				}
			}	

			if (globalEmails != null && globalEmails.Count > 0) {//global
				for (int i = 0; i < globalEmails.Count; i++) {
					if (globalEmails [i].EndTime == null || globalEmails [i].EndTime.Equals (string.Empty)) {
						continue;
					}
					long endTimeStamp = 0;
					if (long.TryParse (globalEmails [i].EndTime, out  endTimeStamp)) {
						Debug.Log ("globalEmails[i].EndTime:" + endTimeStamp);
						if (TimeUtil.GetTimeStamp() > endTimeStamp) {
							Debug.Log ("deleteEmails global");
							RemoveUnusedEmail (globalEmails [i]);
						}
					}
				}
			}

			DynamicData.GetInstance ().ReloadEmails ();
		}

		/// <summary>
		/// Deletes the record, and if its key was recorded as claimed, also drops that key from
		/// EmailKey.
		/// </summary>
		private void RemoveUnusedEmail(GlobalEmail inEmail) {
			DynamicData.GetInstance ().Delete<GlobalEmail> (inEmail);
			if (inEmail.EmailKey != null && Array.IndexOf (Player.Instance.EmailKey.Split ('|'), inEmail.EmailKey) >= 0) {
				string emailKeys = Player.Instance.EmailKey;
				Debug.Log (emailKeys);
				// Every whole copy of the key is dropped with its separator; other keys stay as they are.
				emailKeys = string.Join ("|", Array.FindAll (emailKeys.Split ('|'), key => key != inEmail.EmailKey));
				// A leading separator can only come from an empty first segment, for example "|b",
				// which Split and Join keep as "|b". This loop trims it to "b".
				while (emailKeys.Length > 0 && emailKeys[0].Equals ('|')) {
					emailKeys = emailKeys.Remove (0, 1);
				}
				Player.Instance.EmailKey = emailKeys;
				Debug.Log (emailKeys);
			}
		}

		/// <summary>
		/// Tab 1 is the daily gift and tab 2 is mail.
		/// </summary>
		private void InitEvent () {
			transform.Find ("animator/root/Tab_daily").GetComponent<Button> ().onClick.AddListener (() => {
				this.OnTabClick (1) ;
			}) ;
			transform.Find ("animator/root/Tab_email").GetComponent<Button> ().onClick.AddListener (() => {
				this.OnTabClick (2) ;
			}) ;
			transform.Find ("animator/root/Button_close").GetComponent<Button> ().onClick.AddListener (this.OnCloseClick) ;
		}

		/// <summary>
		/// Any value other than 1 opens mail. On the daily tab the panel is turned off and on
		/// again, which re-runs enable handling for it and its children, such as their Animators.
		/// Only then does InitDailyPanel set their states, and it rebuilds them each time this tab
		/// is picked.
		/// </summary>
		public void OnTabClick(int tab) {
			if (tab == 1) {
				this.dailyGift.gameObject.SetActive (false);
				this.dailyGift.gameObject.SetActive (true);
				this.email.gameObject.SetActive (false);
				this.dailyImage.SetActive (true);
				this.emailImage.SetActive (false);
				this.InitDailyPanel ();
			} else {
				this.dailyGift.gameObject.SetActive (false);
				this.email.gameObject.SetActive (true);
				this.dailyImage.SetActive (false);
				this.emailImage.SetActive (true);
			}

		}

		/// <summary>
		/// Clears the rows and resets the detail pane to the "Empty" placeholder, with the claim
		/// button and rewards hidden. It then lists unclaimed rows first with a closed envelope and
		/// claimed rows after with an open one. Within each group, global emails come before
		/// personal ones.
		/// </summary>
		private void InitEmailPanel() {
			Utility.clearPanel (this.emailPanel);
			this.textContent.text = "Empty";
			this.textTime.text = string.Empty;
			this.textTitle.text = string.Empty;
			this.claimButton.gameObject.SetActive (false);
			this.rewardPanel.gameObject.SetActive (false);

			globalEmails = DynamicData.GetInstance ().GetGlobalEmails ();
			emails = DynamicData.GetInstance ().GetEmailDatas ();

			int globalCount = globalEmails.Count;
			int emailCount = emails.Count;
			List<EmailStruct> claimedItems = new List<EmailStruct> (globalCount + emailCount);
			List<EmailStruct> unclaimedItems = new List<EmailStruct>(globalCount + emailCount);


			for (int i = 0; i < globalCount; i++) {
				if (Array.IndexOf (Player.Instance.EmailKey.Split ('|'), globalEmails [i].EmailKey) >= 0) {
					claimedItems.Add (new EmailStruct (i, globalEmails[i], this.OnGlobalEmailClick));
				} else {
					unclaimedItems.Add (new EmailStruct (i, globalEmails[i], this.OnGlobalEmailClick));
				}
			}
			for (int i = 0; i < emailCount; i++) {
				if (string.IsNullOrEmpty (emails[i].ReceiveTime)) {
					unclaimedItems.Add (new EmailStruct (i, emails[i], this.OnEmailClick));
				} else {
					claimedItems.Add (new EmailStruct (i, emails[i], this.OnEmailClick));
				}
			}

			// index and action are copied to locals on each pass, so each row's listener calls its
			// own handler with its own id.
			for (int i = 0; i < unclaimedItems.Count; i++) {
				int index = unclaimedItems[i].id;
				var row = GameObject.Instantiate(this.emailPrefab);
				row.name = unclaimedItems[i].Type;
				Transform rowTrans = row.transform;
				rowTrans.SetParent(this.emailPanel, false);
				rowTrans.Find ("Text_title").GetComponent<Text> ().text = unclaimedItems [i].Name;
				// SendTime must be a numeric timestamp, because long.Parse throws on anything
				// else.
				rowTrans.Find ("Text_time").GetComponent<Text> ().text = TimeUtil.ConvertLongToDateTime (long.Parse(unclaimedItems [i].SendTime)).ToString ("yyyy-MM-dd");
				rowTrans.Find ("Image_ball").GetComponent<Image> ().sprite = this.emailClose;
				Action<int> action = unclaimedItems[i].OnClickAction;
				rowTrans.GetComponent<Button>().onClick.AddListener (() => {
					MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
					action (index);
				});
			}

			for (int i = 0; i < claimedItems.Count; i++) {
				int index = claimedItems[i].id;
				var row = GameObject.Instantiate(this.emailPrefab);
				row.name = claimedItems[i].Type;
				Transform rowTrans = row.transform;
				rowTrans.SetParent(this.emailPanel, false);
				rowTrans.Find ("Text_title").GetComponent<Text> ().text = claimedItems [i].Name;
				rowTrans.Find ("Text_time").GetComponent<Text> ().text = TimeUtil.ConvertLongToDateTime (long.Parse(claimedItems [i].SendTime)).ToString ("yyyy-MM-dd");
				rowTrans.Find ("Image_ball").GetComponent<Image> ().sprite = this.emailOpen;

				Action<int> action = claimedItems[i].OnClickAction;
				rowTrans.GetComponent<Button>().onClick.AddListener (() => {
					MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
					action (index);
				});
			}

			// The scroll content grows 140 per row. For example, 3 global and 2 personal emails
			// give 700.
			Vector2 size = this.emailPanel.GetComponent<RectTransform> ().sizeDelta;
			size.y = (this.emails.Count + this.globalEmails.Count) * 140;
			this.emailPanel.GetComponent<RectTransform> ().sizeDelta = size;
		}


		/// <summary>
		/// Moves the highlight: the old row goes back to emailBgU and the new one gets emailBgL.
		/// The row is found by the same "Global_" name InitEmailPanel gave it. The claim button
		/// shows only while the key is absent from EmailKey.
		/// </summary>
		private void OnGlobalEmailClick(int index) {
			if (this.currenTransform == null) {
				this.currenTransform = this.emailPanel.Find ("Global_" + index);
				this.currenTransform.Find ("bg").GetComponent<Image> ().sprite = this.emailBgL;
			} else {
				this.currenTransform.Find ("bg").GetComponent<Image> ().sprite = this.emailBgU;
				this.currenTransform = this.emailPanel.Find ("Global_" + index);
				this.currenTransform.Find ("bg").GetComponent<Image> ().sprite = this.emailBgL;
			}

			this.currenGlobalEmail = this.globalEmails [index];
			this.currenEmail = null;
			if (Array.IndexOf (Player.Instance.EmailKey.Split ('|'), this.currenGlobalEmail.EmailKey) >= 0) {
				this.claimButton.gameObject.SetActive (false);
			} else {
				this.claimButton.gameObject.SetActive (true);
			}
			this.textTitle.text = this.currenGlobalEmail.Name;
			this.textTime.text = TimeUtil.ConvertLongToDateTime (long.Parse(this.currenGlobalEmail.SendTime)).ToString("hh:mm:ss");
			this.rewardPanel.gameObject.SetActive (true);
			this.textContent.text = this.currenGlobalEmail.Description;
			// ItemID and ItemNum are paired by position after splitting on '|'. An empty ItemID
			// leaves both arrays empty, so InitRewardItems hides every slot.
			string[] rewardId = new string[0], rewardNum = new string[0];
			if (this.currenGlobalEmail.ItemID != null && !this.currenGlobalEmail.ItemID.Equals (string.Empty)) {
				rewardId = this.currenGlobalEmail.ItemID.Split ('|');
				rewardNum = this.currenGlobalEmail.ItemNum.Split ('|');
			}
			this.InitRewardItems (rewardId, rewardNum);
		}

		/// <summary>
		/// Fills the fixed slots of rewardPanel. Slot i is shown only when i &lt; rewardId.Length,
		/// so rewards beyond childCount are not displayed. Ids 20300001 and 20300002, and ids of
		/// 20500001 or more, load from Texture/Card at card size. All others load from Texture/UI
		/// at gold size.
		/// </summary>
		private void InitRewardItems(string[] rewardId, string[] rewardNum) {
			for (int i = 0; i < this.rewardPanel.childCount; i++) {
				if (i < rewardId.Length) {
					this.rewardPanel.GetChild (i).gameObject.SetActive (true);
					Item item = StaticData.GetInstance().GetItemById(int.Parse(rewardId[i]));
					this.rewardPanel.GetChild (i).Find ("Text").GetComponent<Text> ().text = rewardNum [i];
					int itemId = int.Parse (rewardId [i]);
					if (itemId == 20300001 || itemId == 20300002 || itemId >= 20500001) {
						this.rewardPanel.GetChild (i).Find ("Image").GetComponent<Image> ().sprite =
							Resources.Load ("Texture/Card/" + item.Icon, typeof(Sprite)) as Sprite;
						this.rewardPanel.GetChild (i).Find ("Image").GetComponent<RectTransform> ().sizeDelta =
							this.cardSize / 1.5f;
					} else {
						this.rewardPanel.GetChild (i).Find ("Image").GetComponent<Image> ().sprite =
							Resources.Load ("Texture/UI/" + item.Icon, typeof(Sprite)) as Sprite;
						this.rewardPanel.GetChild (i).Find ("Image").GetComponent<RectTransform> ().sizeDelta = 
							this.goldSize / 1.5f;
					}

				} else {
					this.rewardPanel.GetChild (i).gameObject.SetActive (false);
				}
			}
		}

		/// <summary>
		/// Mirrors OnGlobalEmailClick for personal emails. Claimed status here is a non-empty
		/// ReceiveTime, and rows are found by their "Email_" name.
		/// </summary>
		private void OnEmailClick(int index) {
			if (this.currenTransform == null) {
				this.currenTransform = this.emailPanel.Find ("Email_" + index);
				this.currenTransform.Find ("bg").GetComponent<Image> ().sprite = this.emailBgL;
			} else {
				this.currenTransform.Find ("bg").GetComponent<Image> ().sprite = this.emailBgU;
				this.currenTransform = this.emailPanel.Find ("Email_" + index);
				this.currenTransform.Find ("bg").GetComponent<Image> ().sprite = this.emailBgL;
			}
				
			this.currenEmail = this.emails [index];
			this.currenGlobalEmail = null;
			if (this.currenEmail.ReceiveTime == null || this.currenEmail.ReceiveTime.Equals (string.Empty)) {
				this.claimButton.gameObject.SetActive (true);
			} else {
				this.claimButton.gameObject.SetActive (false);
			}
				
			this.textTitle.text = this.currenEmail.Name;
			this.textTime.text = TimeUtil.ConvertLongToDateTime (long.Parse(this.currenEmail.SendTime)).ToString("hh:mm:ss");
			this.rewardPanel.gameObject.SetActive (true);
			this.textContent.text = this.currenEmail.Description;
			string[] rewardId = new string[0], rewardNum = new string[0];
			if (this.currenEmail.ItemID != null && !this.currenEmail.ItemID.Equals (string.Empty)) {
				rewardId = this.currenEmail.ItemID.Split ('|');
				rewardNum = this.currenEmail.ItemNum.Split ('|');
			}
			this.InitRewardItems (rewardId, rewardNum);
		}

		/// <summary>
		/// Shows the weekday name and a tip string chosen by the saved GameStringIndex. Slots
		/// beyond the data count are skipped. DailyId is the 1-based day that can be claimed next.
		/// Example, not yet claimed today with DailyId=3: days 1 and 2 get state 4 with check and
		/// cover, day 3 gets state 2, and later days get state 1. Claimed today with DailyId=3: day
		/// 1 is checked and covered, day 2 (just claimed) is checked without a cover, and days 3
		/// and on get state 1.
		/// </summary>
		public void InitDailyPanel() {
			textDate.text = DateTime.Now.ToString ("dddd");
			this.textStr.text = StaticData.GetInstance().GetGameStringsByIndex(PlayerPrefs.GetInt("GameStringIndex",0)).Content;
			this.datas = DynamicData.GetInstance ().GetDailyLogins ();
			if (this.datas == null || this.datas.Count == 0) {
				return;
			}


			bool isSameDay = TimeUtil.IsSameDay (Player.Instance.DailyTime);
			for (int i = 0; i < this.dailyPanel.childCount; i++) {
				if (this.datas.Count <= i) {
					continue;
				}
				int index = i;
				Item item = StaticData.GetInstance().GetItemById(datas[i].ItemID);
				Transform gift = this.dailyPanel.GetChild (i);
				Animator animator = gift.GetComponent<Animator> ();
				gift.Find ("Text").GetComponent<Text> ().text = "DAY " + (i + 1);
				gift.GetComponent<Button> ().onClick.AddListener (() => {
					this.OnDailyClick (index, item);
				});


				if (datas [i].ItemID == 20300001 || datas [i].ItemID == 20300002 || datas [i].ItemID >= 20500001) {
					gift.Find ("Image").GetComponent<Image> ().sprite =
						Resources.Load ("Texture/Card/" + item.Icon, typeof(Sprite)) as Sprite;
					gift.Find ("Image").GetComponent<RectTransform> ().sizeDelta = this.cardSize;
				} else {
					gift.Find ("Image").GetComponent<Image> ().sprite =
						Resources.Load ("Texture/UI/" + item.Icon, typeof(Sprite)) as Sprite;
					gift.Find ("Image").GetComponent<RectTransform> ().sizeDelta = this.goldSize;
				}

				// Ids below 20300000 show the count and name under Text_count. Ids strictly
				// between 20300000 and 20500000 show "count name" in Text_card. Every other id
				// shows Text_card with its existing text.
				if (datas [i].ItemID < 20300000) {
					gift.Find ("Text_count").gameObject.SetActive (true);
					gift.Find ("Text_card").gameObject.SetActive (false);
					gift.Find ("Text_count").GetComponent<Text> ().text = datas [i].ItemNum + string.Empty;
					gift.Find("Text_count/Text (2)").GetComponent<Text>().text = datas [i].ItemName;
				} else if (datas [i].ItemID < 20500000 && datas [i].ItemID > 20300000) {
					gift.Find ("Text_count").gameObject.SetActive (false);
					gift.Find ("Text_card").gameObject.SetActive (true);
					gift.Find("Text_card").GetComponent<Text>().text = datas [i].ItemNum + " " + datas [i].ItemName;
				} else {
					gift.Find ("Text_count").gameObject.SetActive (false);
					gift.Find ("Text_card").gameObject.SetActive (true);
				}

				if (isSameDay) {
					if (Player.Instance.DailyId <= i + 1) {
						gift.Find ("Image_check").gameObject.SetActive (false);
						gift.Find ("bg_cover").gameObject.SetActive (false);
						if (animator.isInitialized)
							animator.SetInteger ("state", 1);
					} else {
						if (animator.isInitialized)
							animator.SetInteger ("state", 4);
						gift.Find ("Image_check").gameObject.SetActive (true);
						if (Player.Instance.DailyId -1 == i + 1) {
							gift.Find ("bg_cover").gameObject.SetActive (false);
						} else {
							gift.Find ("bg_cover").gameObject.SetActive (true);
						}
					}
				} else {
					if (Player.Instance.DailyId <= i + 1) {
						gift.Find ("Image_check").gameObject.SetActive (false);
						gift.Find ("bg_cover").gameObject.SetActive (false);
						if (Player.Instance.DailyId == i + 1) {
							if (animator.isInitialized)
								animator.SetInteger ("state",2);
						} else {
							if (animator.isInitialized)
								animator.SetInteger ("state",1);
						}
					} else {
						if (animator.isInitialized)
							animator.SetInteger ("state", 4);
						gift.Find ("Image_check").gameObject.SetActive (true);
						gift.Find ("bg_cover").gameObject.SetActive (true);
					}
				}
			}
		}

		/// <summary>
		/// If DailyTime is missing or not numeric, TryParse leaves time at 0, which takes the
		/// new-user path. Otherwise a claim goes through when the day of the month differs, or when
		/// it matches but a full day or more has passed. Example: last claim on 5 March at 10:00
		/// and now 5 April at 09:00 is the same day number but 31 days apart, so the claim goes
		/// through. The same day within 24 hours does nothing.
		/// </summary>
		private void OnDailyClick(int index, Item item) {
			long time;
			long.TryParse (Player.Instance.DailyTime, out time);
			DateTime date = TimeUtil.ConvertLongToDateTime (time);
			if (time > 0) {
				if (DateTime.Now.Day != date.Day) {
					this.ReceiveDailyGift (index, item);
				} else if ((DateTime.Now - date).Days < 1) {
				} else  {
					this.ReceiveDailyGift (index, item);
				}
			} else {
				this.ReceiveDailyGift (index, item, true);
			}
		}

		/// <summary>
		/// The new-user flag survives only at Constants.LEVEL_1 or below. Clicking any slot other
		/// than DailyId's does nothing. A valid claim grants the item and plays the collect
		/// animation. It then advances GiftDays and DailyId, stamps DailyTime, hides the daily
		/// badge, and hides the top icon if the mail badge is also off. Finally it closes the
		/// window.
		/// </summary>
		private void ReceiveDailyGift(int index, Item item, bool isNewUser = false) {
			if(Player.Instance.Level > Constants.LEVEL_1){
				isNewUser = false;
			}else{
			}
			if (Player.Instance.DailyId == index + 1) {
				Player.Instance.GiftDays += 1;
				AudioManager.Instance.PlaySound (AudioName.Dailyreward); 
				ClaimUtil.ClaimItem (item, datas [index].ItemNum, "DailyGift", dailyPanel.GetChild (index));
				this.dailyPanel.GetChild (index).GetComponent<Animator> ().SetBool ("collect", true);
				Player.Instance.DailyId += 1;
				Player.Instance.DailyTime = TimeUtil.GetTimeStamp ().ToString ();
				this.dailyIcon.SetActive (false);
				if (!emailIcon.activeSelf) {
					MainFrontController.Instance.SetTopIconActive ((int)Constants.TopItem.Mail, false);
				}
				
				this.AutoCloseWindow ();

				if(isNewUser){
					StartCoroutine(MainFrontController.Instance.JumpPlanet());
				}
			}
		}

		/// <summary>
		/// Set by Init and invoked by AutoCloseWindow.
		/// </summary>
		private Action callback;
		/// <summary>
		/// A player who never claimed a gift (DailyTime non-positive or not numeric) and is at
		/// level LEVEL_1 or below still gets the JumpPlanet step, just as the new-user claim path
		/// does.
		/// </summary>
		private void OnCloseClick() {
			AudioManager.Instance.PlaySound (AudioName.BTNClick);
			this.AutoCloseWindow ();
			long time;
			long.TryParse (Player.Instance.DailyTime, out time);
			if(time <= 0 && Player.Instance.Level <= Constants.LEVEL_1){
					StartCoroutine(MainFrontController.Instance.JumpPlanet());
			}
		}



		/// <summary>
		/// Shared by the close button and the daily claim: it hides this window through
		/// PopWinManager, then runs the Init callback if one was given.
		/// </summary>
		private void AutoCloseWindow() {
			PopWinManager.Instance.HideWind (this.gameObject);
			if (this.callback != null) {
				this.callback ();
			}
		}

		/// <summary>
		/// A global claim grants the rewards and appends the key. A personal claim grants the
		/// rewards, stamps ReceiveTime and saves it through UpdateEmail. The row then switches to
		/// an open envelope but keeps its place until InitEmailPanel rebuilds the list. EmailWind
		/// re-evaluates the badges afterwards.
		/// </summary>
		private void OnClaimBtnClick() {
			if (this.currenEmail == null && this.currenGlobalEmail != null) {
				this.ReceiveEmail (this.currenGlobalEmail.ItemID, this.currenGlobalEmail.ItemNum);
				if (Player.Instance.EmailKey == null || Player.Instance.EmailKey.Equals (string.Empty)) {
					Player.Instance.EmailKey = this.currenGlobalEmail.EmailKey;
				} else {
					// Claimed broadcast keys are kept as one '|'-separated string. EmailWind and
					// the row builder look for the whole key in it.
					Player.Instance.EmailKey = Player.Instance.EmailKey + "|" + this.currenGlobalEmail.EmailKey;
				}

			} else if (this.currenEmail != null) {
				this.ReceiveEmail (this.currenEmail.ItemID, this.currenEmail.ItemNum);
				this.currenEmail.ReceiveTime = TimeUtil.GetTimeStamp().ToString();
				DynamicData.GetInstance ().UpdateEmail (this.currenEmail);
			}

			this.claimButton.gameObject.SetActive (false);
			this.currenTransform.Find ("Image_ball").GetComponent<Image> ().sprite = this.emailOpen;
			EmailWind ();
		}

		/// <summary>
		/// Does nothing for an empty or null ItemID. Otherwise it splits ids and counts on '|',
		/// grants them with "Email" as the source at this transform, and logs an analytics event
		/// with both arrays.
		/// </summary>
		private void ReceiveEmail(string itemId, string itemNum) {
			if (itemId != null && !itemId.Equals (string.Empty)) {
				string[] itemIds = itemId.Split ('|');
				string[] itemNums = itemNum.Split ('|');
				ClaimUtil.ClaimRewards (itemIds, itemNums, "Email", this.transform);
				EventTracker.Instance().Add("ButtonClick","ReceiveEmail").Add("Id",itemIds).Add("Count",itemNums).LogEvent("EmailBaoard");
			}
		}

	}

}
