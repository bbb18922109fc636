/*
 * Runs the profile popup, which shows the player's name, face, border, level planet and star
 * total, plus two scrolling tabs of front and back cards the player can pick or unlock. While
 * enabled, it listens to Player property changes and to Facebook login, logout and network-check
 * events. Init fills in the user info and builds the front tab. Each tab rebuild clears its panel,
 * recounts owned cards into an achievement record, then creates one card prefab per sorted item.
 * Cards newly reachable through stars or festival gifts are collected in newItemIds and written to
 * item data only by OnProfileClose.
 */
using System;
using System.Collections.Generic;
using Assets.PeltaLor.Analysis;
using Assets.PeltaLor.FireBaseManager;
using Assets.PeltaLor.support;
using Assets.PeltaLor.utils;
using Assets.Scripts.Data;
using Assets.Scripts.define;
using Assets.Scripts.UIController.deliver;
using Assets.Scripts.UIController.map;
using Assets.Scripts.UIController.social;
using Assets.Scripts.Utils;
using Facebook.Unity;
using Framework.SQLite3;
using Framework.Tools;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController.popwind
{
    public class ProfileController : MonoBehaviour
    {
        //ui
        private GameObject cardFrontScroll;
        private GameObject cardBackScroll;
        private Transform frontPanel;
        private Transform backPanel;
        private Text textFullLv;
        private Text textStar;
        private Text textName;
        private Image imagePlanet;
        private Image imageFace;
        private Image imageBorder;
        private Button buttonTab1;
        private Button buttonTab2;
        private int currentIndex;

        private List<Item> frontList = new List<Item>();
        private List<Item> backList = new List<Item>();
        private GameObject itemCard0;
        private GameObject achiIcon;

        /// <summary>
        /// Loaded once in Awake and reused as the lock icon on every locked card: gold for cards
        /// with a gold price, star for cards with a star threshold.
        /// </summary>
        private Sprite goldSprite;
        private Sprite starSprite;

        private Text fbText;
        private Text fbDesc;
        /// <summary>
        /// Set only after the network check passes and binding starts; while it is true, Facebook
        /// clicks are ignored. It is cleared by login, by logout and by Init when logged out.
        /// </summary>
        private bool isFbRequest;
        /// <summary>
        /// Ids of cards shown with the new badge during this opening; the Contains checks keep
        /// duplicates out when tabs are rebuilt.
        /// </summary>
        private List<int> newItemIds = new List<int>();

        public int CurrentIndex
        {
            get { return currentIndex; }
            set { currentIndex = value; }
        }

        /// <summary>
        /// Every subscription here has a matching removal in OnDisable, so a disabled popup gets no
        /// Player or Facebook callbacks.
        /// </summary>
        private void OnEnable()
        {
            Player.Instance.Register(PlayerEnum.Name, UpdateName);
            Player.Instance.Register(PlayerEnum.IconId, UpdatePhoto);
            Player.Instance.Register(PlayerEnum.AchiList, UpdateAchi);
            Player.Instance.Register(PlayerEnum.BorderId, UpdateBorder);

            // Both login events go to the same handler, which takes a token and a Facebook id.
            FacebookSup.FbLoginHandler2 += FbLoginSuccess;
            FacebookSup.FbLoginHandler += FbLoginSuccess;
            FacebookSup.FbLogoutHandler += FbLogoutHandler;
            HttpUtils.PingPass += NetDetectUtils_PingPass;
        }

        private void OnDisable()
        {
            Player.Instance.UnRegister(PlayerEnum.Name, UpdateName);
            Player.Instance.UnRegister(PlayerEnum.IconId, UpdatePhoto);
            Player.Instance.UnRegister(PlayerEnum.AchiList, UpdateAchi);
            Player.Instance.UnRegister(PlayerEnum.BorderId, UpdateBorder);

            FacebookSup.FbLoginHandler2 -= FbLoginSuccess;
            FacebookSup.FbLoginHandler -= FbLoginSuccess;
            FacebookSup.FbLogoutHandler -= FbLogoutHandler;
            HttpUtils.PingPass -= NetDetectUtils_PingPass;
        }

        /// <summary>
        /// Caches widgets by path under animator, and loads the card prefab and lock sprites. Every
        /// other method relies on these fields, so renaming a child in the prefab hierarchy leaves
        /// a field null.
        /// </summary>
        private void Awake()
        {
            cardFrontScroll = transform.Find("animator/CardFrontScroll").gameObject;
            cardBackScroll = transform.Find("animator/CardBackScroll").gameObject;
            frontPanel = cardFrontScroll.transform.Find("Panel");
            backPanel = cardBackScroll.transform.Find("Panel");
            textFullLv = transform.Find("animator/Button_level/Text_full_lv").GetComponent<Text>();
            textStar = transform.Find("animator/Button_level/Text_star").GetComponent<Text>();
            textName = transform.Find("animator/Button_edit/Text_name").GetComponent<Text>();
            imagePlanet = transform.Find("animator/Button_level/theme_icon").GetComponent<Image>();
            imageFace = transform.Find("animator/Image_Face").GetComponent<Image>();
            imageBorder = transform.Find("animator/Image_Border").GetComponent<Image>();
            buttonTab1 = transform.Find("animator/Button_tab1").GetComponent<Button>();
            buttonTab2 = transform.Find("animator/Button_tab2").GetComponent<Button>();
            achiIcon = transform.Find("animator/Button_achieve/redIcon").gameObject;
            fbText = transform.Find("animator/Button_fb/Text").GetComponent<Text>();
            fbDesc = transform.Find("animator/Button_fb/fbtxt").GetComponent<Text>();

            transform.Find("animator/Button_level").GetComponent<Button>().onClick
                .AddListener(OnCurrentLevelClick);
            buttonTab1.onClick.AddListener(() => { OnTabClick(1); });
            buttonTab2.onClick.AddListener(() => { OnTabClick(2); });
            itemCard0 = (GameObject)Resources.Load("Prefab/Item_card");
            goldSprite = Resources.Load("Texture/UI/det_gold_101", typeof(Sprite)) as Sprite;
            starSprite = Resources.Load("Texture/UI/det_star1", typeof(Sprite)) as Sprite;
        }

        private void FbLogoutHandler()
        {
            isFbRequest = false;
            fbDesc.text = "Log in to Facebook to save your game progress";
            fbText.text = "Connect Facebook";
            // Reapplies the stored icon and border so any Facebook picture shown after login is
            // replaced. Passing the same id twice works because the handlers read only the new
            // value.
            UpdatePhoto(Player.Instance.IconId, Player.Instance.IconId);
            UpdateBorder(Player.Instance.BorderId, Player.Instance.BorderId);
        }

        /// <summary>
        /// A login event that arrives without an active session is handled as a logout. On success
        /// the face image is loaded from the Facebook id, not from the stored icon.
        /// </summary>
        private void FbLoginSuccess(string actoken, string fbid)
        {
            isFbRequest = false;
            if (FB.IsLoggedIn)
            {
                fbText.text = "Log out";
                fbDesc.text = string.Empty;
                ImageUtil.Instance.SetHeadImage(fbid, imageFace);
            }
            else
            {
                FbLogoutHandler();
            }

            EventTracker.Instance().Add("Status", "FbLoginSuccess").LogEvent("ProfileBaoard");
        }

        private int starCount;

        public void Init()
        {
            // Cached once per Init. Both the sort order and the STAR unlock check read it, so
            // stars gained while the popup is open take effect only on the next Init.
            starCount = DynamicData.GetInstance().GetAchievementDataByIndex((int)Constants.AchieveInfo.StarCount).Count;
            // A new list is made on each open, before the front tab collects the ids it shows as
            // new; ids collected before it are kept only if OnProfileClose ran.
            newItemIds = new List<int>();
            InitUserInfo();
            OnTabClick(1);
            // Passes the current value back through the property setter instead of calling
            // UpdateAchi directly; the red achievement icon is driven only by the AchiList handler
            // registered in OnEnable.
            Player.Instance.AchiList = Player.Instance.AchiList;
            if (FB.IsLoggedIn)
            {
                fbText.text = "Log out";
                fbDesc.text = string.Empty;
            }
            else
            {
                isFbRequest = false;
                fbDesc.text = "Log in to Facebook to save your game progress";
                fbText.text = "Connect Facebook";
            }
        }

        /// <summary>
        /// Tab 1 shows front cards, and any other value shows back cards. The chosen tab is rebuilt
        /// on every click, and the light and gray images are swapped so exactly one button looks
        /// selected. Init also calls this, so the click sound plays when the popup opens.
        /// </summary>
        public void OnTabClick(int tab)
        {
            AudioManager.Instance.PlaySound(AudioName.BTNClick);
            if (tab == 1)
            {
                InitFrontCards();
                cardFrontScroll.SetActive(true);
                cardBackScroll.SetActive(false);
                buttonTab1.transform.Find("Image_light").gameObject.SetActive(true);
                buttonTab1.transform.Find("Image_gray").gameObject.SetActive(false);
                buttonTab2.transform.Find("Image_light").gameObject.SetActive(false);
                buttonTab2.transform.Find("Image_gray").gameObject.SetActive(true);
            }
            else
            {
                InitBackCards();
                cardFrontScroll.SetActive(false);
                cardBackScroll.SetActive(true);
                buttonTab1.transform.Find("Image_light").gameObject.SetActive(false);
                buttonTab1.transform.Find("Image_gray").gameObject.SetActive(true);
                buttonTab2.transform.Find("Image_light").gameObject.SetActive(true);
                buttonTab2.transform.Find("Image_gray").gameObject.SetActive(false);
            }

            EventTracker.Instance().Add("ButtonClick", "OnTabClick").Add("Status", string.Empty + tab)
                .LogEvent("ProfileBaoard");
        }


        private void InitUserInfo()
        {
            UpdatePhoto(Player.Instance.IconId, Player.Instance.IconId);
            UpdateBorder(Player.Instance.BorderId, Player.Instance.BorderId);
            textName.text = Player.Instance.Name;
            // Level 0 is treated as unset and saved as the first level, so the level name and
            // planet lookups below get a valid level.
            if (Player.Instance.Level == 0)
            {
                Player.Instance.Level = Constants.LEVEL_1;
            }

            textFullLv.text = StaticData.GetInstance().GetLevelFullName(Player.Instance.Level);
            imagePlanet.sprite = Resources.Load(StaticData.GetInstance().GetPlanetImage(Player.Instance.Level),
                typeof(Sprite)) as Sprite;
            // Shows the same star total as Init, read here from the star count achievement.
            textStar.text = DynamicData.GetInstance().GetAchievementDataByIndex((int)Constants.AchieveInfo.StarCount).Count + string.Empty;
        }

        private void InitFrontCards()
        {
            // Cleared first because SetCardData only appends children and sizes the panel from the
            // child count.
            Utility.clearPanel(frontPanel);
            frontList = StaticData.GetInstance().GetCardFront();
            CalcCardsCount(frontList, (int)Constants.AchieveInfo.CardFrontCount);
            SetCardData(frontList, frontPanel, true);
        }

        private void InitBackCards()
        {
            Utility.clearPanel(backPanel);
            backList = StaticData.GetInstance().GetCardBack();
            CalcCardsCount(backList, (int)Constants.AchieveInfo.CardBackCount);
            SetCardData(backList, backPanel, false);
        }

        public void InitCardList()
        {
            InitFrontCards();
            InitBackCards();
        }

        /// <summary>
        /// Counts the items in the list that ContainsItemTmp reports as owned, and stores that
        /// count in the achievement record at the given index. Example: 12 front cards with 5 owned
        /// set the front count to 5, replacing the old value rather than adding to it.
        /// </summary>
        private void CalcCardsCount(List<Item> itemList, int achieveInfo)
        {
            int count = 0;
            for (int i = 0; i < itemList.Count; i++)
            {
                if (DynamicData.GetInstance().ContainsItemTmp(itemList[i].ID))
                {
                    count++;
                }
            }

            AchievementData achievementData = DynamicData.GetInstance().GetAchievementDataByIndex(achieveInfo);
            achievementData.Count = count;
            DynamicData.GetInstance().UpdateAchievementData(achievementData, true);
        }

        /// <summary>
        /// Each card gets its art, a border when it matches the player's current front or back
        /// card, and either a select handler (owned) or a lock state taken from its unlock record.
        /// </summary>
        private void SetCardData(List<Item> itemList, Transform panel, bool isFront)
        {
            itemList = SortUtil.SortItems(itemList, starCount);
            for (int i = 0; i < itemList.Count; i++)
            {
                Transform itemTrans = Instantiate(itemCard0).transform;
                Item item = itemList[i];
                itemTrans.SetParent(panel, false);
                itemTrans.Find("bg").GetComponent<Image>().sprite =
                    Resources.Load("Texture/Card/" + item.Icon, typeof(Sprite)) as Sprite;
                if (isFront)
                {
                    itemTrans.Find("card_border").gameObject.SetActive(Player.Instance.CardFront == item.ID);
                }
                else
                {
                    itemTrans.Find("card_border").gameObject.SetActive(Player.Instance.CardBack == item.ID);
                }

                // Badges start hidden on each new card; only the branches below turn them on.
                itemTrans.Find("icon_hot").gameObject.SetActive(false);
                itemTrans.Find("icon_new").gameObject.SetActive(false);
                itemTrans.Find("icon_fest").gameObject.SetActive(false);

                if (DynamicData.GetInstance().ContainsItemTmp(item.ID))
                {
                    itemTrans.Find("cover").gameObject.SetActive(false);
                    itemTrans.GetComponent<Button>().onClick.RemoveAllListeners();
                    // The lambda captures the loop-local item, so each card selects its own id and
                    // not the last one in the list.
                    itemTrans.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        AudioManager.Instance.PlaySound(AudioName.BTNClick);
                        OnCardSelected(item.ID, isFront);
                    });
                }
                else
                {
                    ItemUnlockInfo unlockItem = StaticData.GetInstance().GetUnlockInfoById(item.UnlockInfo);

                    itemTrans.Find("icon_hot").gameObject.SetActive(unlockItem.Type == 1);
                    itemTrans.Find("cover").gameObject.SetActive(true);
                    // The cover shows ActualNeedNum, which is also the cost passed on by the gold
                    // lock handler; PropsController prices with NeedINum instead.
                    itemTrans.Find("cover/Text_num").GetComponent<Text>().text = unlockItem.ActualNeedNum + string.Empty;
                    itemTrans.Find("icon_fest").gameObject.SetActive(unlockItem.UnlockType == GameConstants.Unlock_Type.FESTIVALSEND);
                    InitUnlockItem(unlockItem, itemTrans, item, isFront);
                }
            }

            // Each card takes 172 units of width, so 10 cards make the panel 1720 wide and the
            // scroll view reaches every card.
            Vector2 sizeDelta = panel.GetComponent<RectTransform>().sizeDelta;
            sizeDelta.x = panel.childCount * 172;
            panel.GetComponent<RectTransform>().sizeDelta = sizeDelta;
        }

        /// <summary>
        /// Finishes a locked card according to its unlock type. A type not listed here leaves the
        /// cover as SetCardData set it.
        /// </summary>
        private void InitUnlockItem(ItemUnlockInfo unlockItem, Transform itemTrans, Item item, bool isFront)
        {
            switch (unlockItem.UnlockType)
            {
                // Clicking opens the gold check in OnGoldLockClick, with ActualNeedNum as the
                // cost.
                case GameConstants.Unlock_Type.GOLD:
                    itemTrans.Find("cover/Text_fest").gameObject.SetActive(false);
                    itemTrans.Find("cover/Image_lock").GetComponent<Image>().sprite = goldSprite;
                    itemTrans.GetComponent<Button>().onClick.RemoveAllListeners();
                    itemTrans.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        AudioManager.Instance.PlaySound(AudioName.BTNClick);
                        OnGoldLockClick(unlockItem.ActualNeedNum, item, isFront);
                    });
                    break;
                case GameConstants.Unlock_Type.STAR:
                    itemTrans.Find("cover/Text_fest").gameObject.SetActive(false);
                    // Example: with 30 stars and a threshold of 25, the cover is removed, the new
                    // badge shows and the card can be picked even though ContainsItemTmp is false.
                    // With 20 stars the card stays locked behind the star icon.
                    if (starCount >= unlockItem.ActualNeedNum)
                    {
                        itemTrans.Find("cover").gameObject.SetActive(false);
                        itemTrans.Find("icon_new").gameObject.SetActive(true);
                        if (!newItemIds.Contains(item.ID))
                        {
                            newItemIds.Add(item.ID);
                        }

                        itemTrans.GetComponent<Button>().onClick.RemoveAllListeners();
                        itemTrans.GetComponent<Button>().onClick.AddListener(() =>
                        {
                            AudioManager.Instance.PlaySound(AudioName.BTNClick);
                            OnCardSelected(item.ID, isFront);
                        });
                    }
                    else
                    {
                        itemTrans.Find("cover/Image_lock").GetComponent<Image>().sprite = starSprite;
                    }

                    break;
                case GameConstants.Unlock_Type.FESTIVALSEND:
                    // The new badge shows only when HaveFinalGift is false and GainFestivalGifts
                    // is true. Otherwise the cover stays, showing the finish-events text without a
                    // number or lock icon.
                    if (!DynamicData.GetInstance().HaveFinalGift() && DynamicData.GetInstance().GainFestivalGifts())
                    {
                        itemTrans.Find("cover/Text_fest").gameObject.SetActive(true);
                        itemTrans.Find("cover/Text_num").gameObject.SetActive(false);
                        itemTrans.Find("cover/Image_lock").gameObject.SetActive(false);
                        itemTrans.Find("icon_new").gameObject.SetActive(true);
                        itemTrans.Find("icon_hot").gameObject.SetActive(false);
                        if (!newItemIds.Contains(item.ID))
                        {
                            newItemIds.Add(item.ID);
                        }
                    }
                    else
                    {
                        itemTrans.Find("cover/Image_lock").gameObject.SetActive(false);
                        itemTrans.Find("cover/Text_num").gameObject.SetActive(false);
                        itemTrans.Find("cover/Text_fest").GetComponent<Text>().text = "Finish Festival Events";
                    }

                    break;
                // These cards get only text on the cover; no click handler is attached here.
                case GameConstants.Unlock_Type.EMAILSEND:
                    itemTrans.Find("cover/Image_lock").gameObject.SetActive(false);
                    itemTrans.Find("cover/Text_num").gameObject.SetActive(false);
                    itemTrans.Find("cover/Text_fest").GetComponent<Text>().text = "Subscriber unique";
                    break;
            }
        }

        /// <summary>
        /// Rebuilds both tabs, not just the clicked one, so the selected border moves and both
        /// achievement counts are refreshed. Ids already in newItemIds are not added again during
        /// the rebuild.
        /// </summary>
        private void OnCardSelected(int id, bool isFront)
        {
            if (isFront)
            {
                Player.Instance.CardFront = id;
            }
            else
            {
                Player.Instance.CardBack = id;
            }

            InitCardList();

            EventTracker.Instance().Add("ButtonClick", "OnCardSelected").Add("Type", string.Empty + isFront)
                .Add("Item", string.Empty + id)
                .LogEvent("ProfileBaoard");
        }

        /// <summary>
        /// No gold is taken here. When gold is enough, the confirm panel receives the cost, the
        /// item id, the card side and InitCardList as its callback; otherwise the need-gold popup
        /// opens.
        /// </summary>
        private void OnGoldLockClick(int cost, Item item, bool isFront)

        {
            string status;
            if (Player.Instance.Gold >= cost)
            {
                MainFrontController.Instance.PopMakeSureCostPanel(cost, item.ID,
                    isFront ? MakeSureCostController.CostType.CardFront : MakeSureCostController.CostType.CardBack,
                    InitCardList);
                status = "PopMakeSureCostPanel";
            }
            else
            {
                MainFrontController.Instance.PopNeedGold();
                status = "PopNeedGold";
            }

            EventTracker.Instance().Add("ButtonClick", "OnGoldLockClick").Add("Type", string.Empty + isFront)
                .Add("Item", string.Empty + item.ID).Add("Status", status)
                .LogEvent("ProfileBaoard");
        }

        /// <summary>
        /// Player change handlers receive old and new values as objects; only the new value is
        /// used.
        /// </summary>
        private void UpdateName(object oldName, object newName)
        {
            textName.text = newName.ToString();
        }

        private void UpdateBorder(object oldBorderId, object newBorderId)
        {
            // The cast needs a boxed int. An id with no item leaves the current border unchanged.
            int borderId = (int)newBorderId;
            Item item = StaticData.GetInstance().GetItemById(borderId);
            if (item != null)
            {
                imageBorder.sprite = Resources.Load("Texture/figure/" + item.Icon, typeof(Sprite)) as Sprite;
            }
        }

        private void UpdatePhoto(object oldIconId, object newIconId)
        {
            int iconId = (int)newIconId;
            Debug.Log("newIconId:" + newIconId);
            // Icon id 0 means the face comes from the first friend record's Facebook id. If there
            // is no record, or its id is empty, the face is left as it is.
            if (iconId == 0)
            {
                FriendData friendData = DynamicData.GetInstance().GetFriendDataByIndex(0);
                if (friendData != null)
                {
                    if (!friendData.fb_id.Equals(string.Empty))
                    {
                        ImageUtil.Instance.SetHeadImage(friendData.fb_id, imageFace);
                    }
                }
            }
            else
            {
                Item item = StaticData.GetInstance().GetItemById(iconId);
                if (item != null)
                {
                    imageFace.sprite = Resources.Load("Texture/figure/" + item.Icon, typeof(Sprite)) as Sprite;
                }
            }
        }

        private void UpdateAchi(object oldIAchi, object newAchi)
        {
            // The new value must be a boxed bool, and it directly shows or hides the red
            // achievement icon.
            achiIcon.SetActive((bool)newAchi);
        }

        #region event listener

        private void OnItemClick(int index)
        {
            currentIndex = index;
        }

        #endregion

        #region ui event

        /// <summary>
        /// Passed to the quit dialog. It closes the profile, which saves the new-item flags, before
        /// jumping to the map.
        /// </summary>
        private void OnJumpCallback()
        {
            this.OnProfileClose();
            MainFrontController.Instance.JumpMap();
        }

        public void OnEditProfileClick()
        {
            MainFrontController.Instance.OnPhotoClick();
            EventTracker.Instance().Add("ButtonClick", "OnEditProfileClick").LogEvent("ProfileBaoard");
        }

        public void OnEditNameClick()
        {
            MainFrontController.Instance.OnEditNameClick();
            EventTracker.Instance().Add("ButtonClick", "OnEditNameClick").LogEvent("ProfileBaoard");
        }

        public void OnCurrentLevelClick()
        {
            EventTracker.Instance().Add("ButtonClick", "OnCurrentLevelClick").LogEvent("ProfileBaoard");
            // Set before the branch so both the Main scene path and the other path see the
            // player's level.
            LocalDynamicData.GetInstance().CurrentLevel = Player.Instance.Level;
            // In the Main scene the quit dialog runs first, with OnJumpCallback as its callback;
            // in other scenes the profile closes and the map animation plays at once.
            if (GameSceneManager.Instance.CurrentSceneStr.Equals(Constants.Scene.Main.ToString()))
            {
                MainFrontController.Instance.OnQuitClick(Constants.QuitWind.Exit, 0, OnJumpCallback);
            }
            else
            {
                this.OnProfileClose();
                MainFrontController.Instance.EnterMapAni(false);
            }
        }

        public void OnAchieveClick()
        {
            MainFrontController.Instance.OnAchievementClick();

            EventTracker.Instance().Add("ButtonClick", "OnAchieveClick").LogEvent("ProfileBaoard");
        }

        /// <summary>
        /// Ignored while a bind is in progress. When logged out, a network check with request code
        /// 100 runs first, and its result comes back through NetDetectUtils_PingPass.
        /// </summary>
        public void OnFacebookClick()
        {
            EventTracker.Instance().Add("Status", "OnFacebookClick").LogEvent("ProfileBaoard");
            if (isFbRequest)
            {
                return;
            }

            if (FB.IsLoggedIn)
            {
                FacebookSup.Instance.Logout();
            }
            else
            {
                StartCoroutine(HttpUtils.Detect("http://console.firebase.google.com", 100, 2));
            }
        }


        private void NetDetectUtils_PingPass(bool success, int requestCode)
        {
            // PingPass is a shared static event, so only code 100, the one OnFacebookClick uses,
            // is handled here.
            if (requestCode == 100)
            {
                if (success)
                {
                    isFbRequest = true;
                    LoginController.Instance.BindFacebook();
                }
                else
                {
                    MainFrontController.Instance.PopNetworkError();
                }
            }
        }

        private void FbLoginSuccess()
        {
        }

        #endregion

        /// <summary>
        /// Writes each collected id to item data before hiding, then clears the list so a second
        /// close writes nothing. Example: cards 7 and 9 shown as new lead to two UpdateItemData
        /// calls.
        /// </summary>
        public void OnProfileClose()
        {
            for (int i = 0; i < newItemIds.Count; i++)
            {
                DynamicData.GetInstance().UpdateItemData(newItemIds[i], 1, true);
            }

            newItemIds.Clear();

            PopWinManager.Instance.HideWind(gameObject, false);
        }
    }
}
