/*
 * Keeps one menu front alive across scene loads: the first copy stores itself in Instance, finds
 * its child objects and starts the startup checks, and later copies destroy themselves and
 * reactivate or reload the kept one. From startup a chain of popups runs, each step passing the
 * next as a callback: WindLogic waits, FestivalWind may pop the holiday task, DailyWind opens the
 * daily email or goes to CheckSubscribeState, which opens the shop or updates the subscription
 * icon, then CheckFbReward and finally CheckSale. Sale, shop sale, festival and festival reset
 * countdowns are coroutines that lower a long field by one each second and write a formatted
 * string into a Player property. The Player observers registered in OnEnable carry those values
 * back into the gold text, face, border, sale timer and achievement dot. Popup windows are loaded
 * from Resources on first use, kept in their fields, and handed to PopWinManager for display.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Data;
using System.Collections.Generic;
using Framework.SQLite3;
using Assets.Scripts.define;
using Assets.Scripts.SDKController;
using Assets.Scripts.Utils;
using Assets.Scripts.UIController.popwind;
using Assets.PeltaLor.FireBaseManager;
using Assets.PeltaLor.gameUtil;
using Assets.PeltaLor.utils;
using Assets.PeltaLor.Analysis;
using Assets.PeltaLor.support;
using System.Linq;
using Assets.PeltaLor.Download;
using System.Collections;
using Assets.PeltaLor.advertise;
using Assets.PeltaLor.ironsrc;
using Assets.Scripts.FireBaseManager;
using Assets.Scripts.UIController;
using Assets.Scripts.UIController.ScrollView;
using Facebook.Unity;
using DG.Tweening;
namespace Assets.Scripts.UIController
{
    public class MainFrontController: MonoBehaviour
    {
        /// <summary>
        /// Set only by the first Awake; every later copy is destroyed in its own Awake, so other
        /// code reaches the live front through this field.
        /// </summary>
        public static MainFrontController Instance;
        public float SettingMoveSpeed;

        /// <summary>
        /// Set false in InitUI and true in EnterMap. It is separate from the animator's Is_map
        /// bool, which is what RefreshMapProps, EnterMapAni and LoadMapScene read.
        /// </summary>
        public bool IsMap;

        /// <summary>
        /// Seconds left until the festival end time, set by FestivalWind and lowered by
        /// UpdateFestivalTime until it drops below zero.
        /// </summary>
        private long festivalTime;
        /// <summary>
        /// Sale settings read from PlayerPrefs; StartLoad writes a default bundle when none is
        /// stored, and CheckSale reloads it if this field is still null.
        /// </summary>
        private SaleBundle saleBundle;
        private long coolTimes;
        private bool isCountDown;
        /// <summary>
        /// True while UpdateSaleTime is looping, so CheckSale and CountSaleTimer only update
        /// saleTime instead of starting a second countdown. StartLoad resets it after
        /// StopAllCoroutines.
        /// </summary>
        private bool isCountSale;
        /// <summary>
        /// Same guard for UpdateShopTime; StartShopSale only starts the coroutine when it is false.
        /// </summary>
        private bool isShopSale;
        /// <summary>
        /// Seconds left in the timed sale; the countdown ends once it drops below zero, and
        /// EndTimeSale forces it to -1.
        /// </summary>
        private long saleTime;
        /// <summary>
        /// Seconds left in the shop sale, replaced by each StartShopSale call.
        /// </summary>
        private long shopTime;
        /// <summary>
        /// Made true only while OnWheelClick and PopSubReward open their windows, so a
        /// SetMask(true) during that time fades topMask instead of mask.
        /// </summary>
        private bool isTopMask;
       
        /// <summary>
        /// Found once in InitUI; SetMask fades one of these two overlays in and resets both when
        /// hiding.
        /// </summary>
        GameObject mask;
        GameObject topMask;
        Transform menu;
        /// <summary>
        /// Each popup field starts null and is filled once by GenerateObjUi through the ref
        /// parameter of OpenWind; later opens reuse that object. The shop field is the exception,
        /// found in the scene by InitUI, so no shop prefab is loaded while that object exists.
        /// </summary>
        GameObject heart;
        GameObject profile;
        GameObject achieve;
        GameObject photo;
        GameObject editName;
        GameObject emailBox;
        GameObject guideBoard;
        GameObject playBoard;
        GameObject fail;
        GameObject success;
        GameObject quitTool;
        GameObject friends;
        GameObject share;
        GameObject needGold;
        GameObject shop;
        GameObject needNotLives;
        GameObject networkError;
        GameObject SYN_Loading;
        GameObject optionBtn;
        GameObject props;
        GameObject contactUs;
        GameObject satellite;
        GameObject sale;
        GameObject rate;
        GameObject fbreward;
        GameObject collection;
        GameObject holidayTask;
        GameObject reset;
        GameObject holidayPanel;
        GameObject makeSureCost;
        GameObject broadSide;
        GameObject wheel;
        GameObject wheelReward;
        GameObject subReward;
        GameObject adBackground;

        GameObject buttonMap;
        GameObject buttonSale;
        GameObject buttonGold;
        GameObject borderTop;
        Text textGold;
        Text textSaleTimer;
        Text saleOff;
        GameObject achiIcon;
        /// <summary>
        /// Three counts of achievements ready to claim, one per achievement type 1 to 3, rebuilt by
        /// CheckAchievement.
        /// </summary>
        List<int> achiNewList;
        Image topFace;
        GameObject planet;
        /// <summary>
        /// Destination of the coin particle effect started by PlayEffect("Effect", ...).
        /// </summary>
        Transform goldTarget;
        Transform heartTarget;

        /// <summary>
        /// Video ad component on the scene object found in InitUI; PlayAd shows ads through it.
        /// </summary>
        GPVideoAd gpVideoAd;
        /// <summary>
        /// Callback saved by PlayAd and run by AdSuc only when the ad finished.
        /// </summary>
        System.Action adCallback;
        /// <summary>
        /// Stop flag for UpdateResetTime; set when every festival task is done, the festival has
        /// ended, or StopFestReset is called.
        /// </summary>
        bool isFestStop;
        /// <summary>
        /// True while UpdateResetTime is looping, so FestivalWind and CountResetTimer do not start
        /// a second reset countdown.
        /// </summary>
        bool isFestCount;
        /// <summary>
        /// Handle of the running UpdateFestivalTime coroutine, kept so FestivalWind can stop it
        /// before starting a new one.
        /// </summary>
        Coroutine festivalCount;

        void Awake()
        {
            // The first copy becomes the singleton and survives scene loads; its UI lookups and
            // startup checks run once here.
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
                InitUI();
                AwakeLoad();
            }
            else
            {
                // A second copy arrives when a scene containing this prefab is loaded again. It is
                // removed, and the kept front is shown and refreshed in its place.
                Destroy(gameObject);

                Instance.SetCommonfrontActive(true);
                // Coming back from the Init scene reruns the full startup, including the
                // achievement scan and the popup chain; any other previous scene only refreshes
                // the values through StartLoad.
                if (GameSceneManager.Instance.PreSceneStr.Equals(Constants.Scene.Init.ToString()))
                {
                    Instance.AwakeLoad();
                }
                else
                {
                    Instance.StartLoad();
                }

            }
        }

        void InitUI()
        {
            // Finds run once, for the first instance. A missing "PeltaLor" or "Shop" object throws
            // here and leaves every later field null.
            gpVideoAd = GameObject.Find("PeltaLor").GetComponent<GPVideoAd>();
            planet = GameObject.Find("Planet");
            mask = transform.Find("Mask").gameObject;
            topMask = transform.Find("MaskTop").gameObject;
            menu = transform.Find("Menu");
			shop = GameObject.Find("Shop").gameObject;

            // The sale and gold buttons get code listeners here; the other menu buttons are not
            // wired in this method.
            buttonMap = menu.Find("Button_Map").gameObject;
            buttonSale = menu.Find("Button_Sale").gameObject;     
            buttonSale.GetComponent<Button>().onClick.AddListener(()=>{
                OnSaleClick();
            });
            borderTop = transform.Find("ScorllList").gameObject;
            textSaleTimer = buttonSale.transform.Find("Text_SaleTimer").GetComponent<Text>();
            saleOff = buttonSale.transform.Find("ufo_little/ufo/root/Text_off").GetComponent<Text>();
            achiIcon = menu.Find("Button_Profile/redIcon").gameObject;
            topFace = menu.Find("Button_Profile/Image_Face").GetComponent<Image>();
            buttonGold = transform.Find("Button_Gold").gameObject;
            goldTarget = buttonGold.transform.Find("Image_Gold");
            textGold = buttonGold.transform.Find("Text_Gold").GetComponent<Text>();
            // The animator bool Is_map starts false; later code reads it to tell whether the map
            // view is showing.
            buttonMap.GetComponent<Animator>().SetBool("Is_map", false);
            IsMap = false;
            buttonGold.GetComponent<Button>().onClick.AddListener(() =>
            {
                OnGoldPurchaseClick();
            });
        }

        /// <summary>
        /// StartLoad calls StopAllCoroutines, so CheckAchievement and WindLogic are started after
        /// it; started before, they would be cancelled at once.
        /// </summary>
        public void AwakeLoad()
        {
            DynamicData.GetInstance().calculateStars();  
            StartLoad();
            StartCoroutine(CheckAchievement());
            DynamicData.GetInstance().JudgeLevel();
            StartCoroutine(WindLogic());
        }

        /// <summary>
        /// Unity calls Start once for this component, so it only runs for the first copy.
        /// CheckEmailState sets the mail dot, which DailyWind may later force on for a new day.
        /// </summary>
        public void Start()
        {
            borderTop.GetComponent<TopScrollController>().ChangeItem((int)Constants.TopItem.Mail,true);
            CheckEmailState();
        }

        /// <summary>
        /// 区分展示顺序:
        /// 有开新星球的动画显示，则以开新星球动画结束之后的时间为计算根据
        /// </summary>
        public IEnumerator WindLogic()
        {
            // A 0.5 s pause normally, and 4.5 s when the new-planet animation is both opened and
            // entered, so the popups come after that animation.
            float waitTime = 0.5f;
            if (Constants.open_new_planet && Constants.enter_new_planet)
            {
                waitTime = 4.5f;
            }

            yield return new WaitForSeconds(waitTime);
            FestivalWind();
        }

        public void StartLoad()
        {
            // Levels below LEVEL_1 are raised to it, for both the local copy and the Player copy,
            // before anything reads them.
            if (LocalDynamicData.GetInstance().CurrentLevel < Constants.LEVEL_1)
            {
                LocalDynamicData.GetInstance().CurrentLevel = Constants.LEVEL_1;
            }

            if (Player.Instance.Level < Constants.LEVEL_1)
            {
                Player.Instance.Level = Constants.LEVEL_1;
            }
            // Cancels every coroutine on this object: sale, shop, festival, reset, icon and
            // startup ones. The running flags are cleared just after, so the countdowns below can
            // start again.
            StopAllCoroutines();
            isCountSale = false;
            isShopSale = false;
            // A festival countdown started before goes on from the time it had left.
            if (festivalCount != null)
            {
                festivalCount = StartCoroutine(UpdateFestivalTime());
            }

            // A missing bundle is replaced by a default and saved, so CountSaleTimer and
            // CheckSale, which read PlayerPrefs again, always find one.
            saleBundle = PlayerPrefsUtility.GetT<SaleBundle>();
            if (saleBundle == null)
            {
                
                saleBundle = new SaleBundle(20.78f, 1.99f, "1508732400", "1508908800", "20000001|20300002|20300003|20500003",
                    "280|2|2|1", 30,string.Empty,string.Empty,10020010,10010005);
                PlayerPrefsUtility.SetT<SaleBundle>(saleBundle);
            }

            // A default festival schedule is saved only when none is stored; FestivalWind,
            // CountResetTimer and EnterMap all return early without one.
            if (PlayerPrefsUtility.GetT<FestivalTime>() == null)
            {
                PlayerPrefsUtility.SetT(new FestivalTime("1513918800","1514782800", "1514955600"));
            }

            // An icon id of 0 means the face comes from Facebook. FbLoginSuccess changes anything
            // only when the SDK reports a login, and it gets the id saved under facebook_id.
            if (Player.Instance.IconId == 0)
            {
                FbLoginSuccess(string.Empty, PlayerPrefs.GetString("facebook_id"));
            }

            // The update handlers are called directly with the current values, so the gold text,
            // face and border match the Player data at once.
            UpdateGold(Player.Instance.Gold, Player.Instance.Gold);
            UpdatePhoto(Player.Instance.IconId, Player.Instance.IconId);
            UpdateBorder(Player.Instance.BorderId, Player.Instance.BorderId);
            isFestCount = false;
            // Festival times are synced only when a Firebase user is signed in and the remote
            // database exists.
            if (LoginManager.Instance.CurFirebaseUser != null && RemoteDbManager.Instance.Rdb != null)
            {
                DataSynconizer.Instance.UpdateFestivalTime();
            }

            // CountResetTimer runs before isFestCount could be set, since it was cleared just
            // above, so a reset countdown can start here if one is due.
            CountResetTimer();
            StartCoroutine(CheckFestivalState());
            CountSaleTimer();         
            PeltaLorLog.Instance.RequestUserType();
            // Invoke with a delay of 0 runs the subscription check on a later frame rather than
            // inside this call.
            Invoke("DelayCheckSub", 0);
        }

        void DelayCheckSub()
        {
            InAppPurchaseSup.Instance.CheckSubcription();
        }

        public void testMission()
        {
            ClaimUtil.ClaimMission(20000011, 2, "Mission");
        }

        /// <summary>
        /// Adds an empty subscription slot to the top strip and turns its icon on.
        /// </summary>
        public void AddSubscriptionToTop()
        {
            borderTop.GetComponent<TopScrollController>().AddEmptyItem((int)Constants.TopItem.Subscription);
            Instance.SetTopIconActive((int)Constants.TopItem.Subscription, true);
        }

        /// <summary>
        /// Three time ranges are handled: from start to end the festival runs, from end to last it
        /// is closing, and outside both the festival text is cleared. With isContinue false, as
        /// from OnBackToPlanetClick, the daily popup chain is skipped, but a first-entry holiday
        /// popup still opens and chains DailyWind.
        /// </summary>
        private void FestivalWind(bool isContinue = true)
        {            
            FestivalTime info = PlayerPrefsUtility.GetT<FestivalTime>();
            if (info == null)
            {
                return;
            }
            bool isPopReset = false;
            long startTime = long.Parse(info.StartTime);
            long endTime = long.Parse(info.EndTime);
            long lastTime = long.Parse(info.LastTime);
            long curTime = TimeUtil.GetTimeStamp();
            if (curTime >= startTime && curTime <= endTime)
            {
                // Example: start 1000, end 2000, now 1500 gives 500 seconds for UpdateFestivalTime
                // to count down.
                festivalTime = (endTime - curTime);
                // A running countdown is stopped first, so only one subtracts 1 per second.
                if (festivalCount != null)
                {
                    StopCoroutine(festivalCount);
                }
                festivalCount = StartCoroutine(UpdateFestivalTime());

                string festActive = LocalDynamicData.Instance.FestActiveTime;
                long festActiveTime;
                if (long.TryParse(festActive, out festActiveTime))
                {
                    // A stored activation time earlier than this festival's start means this is
                    // the first entry into the current festival. The time is stamped with now,
                    // which also anchors the 8-hour tool resets in CountResetTimer and EnterMap,
                    // and the holiday task popup is queued.
                    if (curTime > festActiveTime && festActiveTime < startTime)
                    {
                        isPopReset = true;
                        festActiveTime = curTime;
                        LocalDynamicData.GetInstance().FestActiveTime = festActiveTime + string.Empty;

                        // The reset countdown is started here only if none is running, since
                        // CountResetTimer would start another UpdateResetTime.
                        if (!isFestCount)
                        {
                            CountResetTimer();
                        }
                    }
                }
                // The holiday slot is shown for the whole running range, whether or not a reset
                // popup follows.
                borderTop.GetComponent<TopScrollController>().ChangeItem((int)Constants.TopItem.Holiday, true);
            }
            else if (curTime >= endTime && curTime <= lastTime)
            {
                borderTop.GetComponent<TopScrollController>().ShowItems(new int[] { (int)Constants.TopItem.Holiday });
                Player.Instance.FestivalTime = "close soon";
            }
            else
            {
                Player.Instance.FestivalTime = string.Empty;
            }

            // The holiday task popup gets DailyWind as its close callback, so the daily chain
            // continues after it; otherwise DailyWind runs at once unless isContinue is false.
            if (isPopReset)
            {
                PopHolidayTask(DailyWind);
            }
            else if (isContinue)
            {
                DailyWind();
            }

        }

        public void CheckSubscribeState()
        {            
            Debug.Log("Player.Instance.SubscribeCounts:"+ Player.Instance.SubscribeCounts);
            // Subscribers see the subscription slot. Its icon is off when the reward was already
            // claimed today, and otherwise on while SubCltNums is 7 or less: 7 shows it, 8 hides
            // it.
            if (LocalDynamicData.GetInstance().IsSubscriber > 0)
            {
                borderTop.GetComponent<TopScrollController>().ChangeItem((int)Constants.TopItem.Subscription,true);
                if (TimeUtil.IsSameDay(Player.Instance.SubscribeTime))
                {
                    Instance.SetTopIconActive((int)Constants.TopItem.Subscription, false);
                }
                else
                {
                    bool isOpen = Player.Instance.SubCltNums <= 7;
                    Debug.Log("SubCltNums " + Player.Instance.SubCltNums);
                    Instance.SetTopIconActive((int)Constants.TopItem.Subscription, isOpen);
                }
                CheckFbReward();
            }
            else
            {
                // Non-subscribers get the shop popup, with CheckFbReward passed on to
                // ShopController.Init, so the chain goes on from there.
                OnGoldPurchaseClick(CheckFbReward);
            }
        }

        void CheckFbReward()
        {            
            // The Facebook reward popup appears only for players who never bound Facebook and have
            // reached the bundle's FBLevel. Either way the chain ends in CheckSale.
            if (Player.Instance.EverBindFB == 0 && saleBundle != null && Player.Instance.Level >= saleBundle.FBLevel)
            {
                PopFbReward(() =>
                {                    
                    CheckSale();
                });
            }else
            {
                CheckSale();
            }
        }

        /// <summary>
        /// Animates the gold display before the real gold is added. Each step adds a tenth of gold,
        /// at least 1, every 0.05 s. Example: gold 25 gives steps of 2, and showGold goes 25, 23 …
        /// 1, -1, which is 13 steps or about 0.65 s. A gold of 0 or less skips the loop and adds at
        /// once.
        /// </summary>
        public IEnumerator ScrollGold(int gold)
        {
            int showGold = gold;
            int deltaGold = Mathf.Max(1, (int)(gold * 0.1f));
            WaitForSeconds seconds = new WaitForSeconds(0.05f);
            while (showGold > 0)
            {
                showGold -= deltaGold;
                Player.Instance.ShowGoldOnly(Player.Instance.Gold + gold - showGold);
                yield return seconds;
            }
            Player.Instance.Gold += gold;
        }

        public void HideSettings()
        {
            // The settings panel under Menu/Set is closed through its SetBool component when that
            // component exists.
            SetBool setBoolComponent = menu.Find("Set").GetComponent<SetBool>();
            if (setBoolComponent != null)
            {
                setBoolComponent.CloseSet();
            }
        }

        /// <summary>
        /// Opens the sale popup once per sale period, for low-level players only, and then shows
        /// the sale button while the timed offer lasts. The callback is passed only to the popup;
        /// when no popup opens, this method does not call it.
        /// </summary>
        public void CheckSale(System.Action callback = null)
        {
            if (saleBundle == null)
            {                
                saleBundle = PlayerPrefsUtility.GetT<SaleBundle>();
                if (saleBundle == null)
                {
                    return;
                }
            }

            long saleStartTime = long.Parse(saleBundle.StartTime);
            long saleEndTime = long.Parse(saleBundle.EndTime);
            string saleActive = Player.Instance.SaleActiveTime;
            long saleActiveTime;
            long curTime = TimeUtil.GetTimeStamp();
            if (long.TryParse(saleActive, out saleActiveTime))
            {

                // Activation needs the level to be at most LEVEL_2_12, now to be strictly inside
                // the sale window, and the last activation to be before this window's start. The
                // stamp saved just below makes later calls in the same window skip the popup.
                if (Player.Instance.Level <= Constants.LEVEL_2_12 && curTime > saleStartTime && curTime < saleEndTime && saleActiveTime < saleStartTime)
                {
                    saleActiveTime = curTime;
                    Player.Instance.SaleActiveTime = saleActiveTime + string.Empty;
                    OnSaleClick(callback);
                }
            }

            // TimeLimit is in minutes. Example: TimeLimit 30 gives 1800 s; an activation 600 s ago
            // leaves saleTime 1200. The discount text is (CostPrice − CurrentPrice) × 100 /
            // CostPrice, cut to an int: cost 20 and price 2 give "90%".
            if (curTime - saleActiveTime >= 0 && curTime - saleActiveTime < saleBundle.TimeLimit * 60)
            {
                saleOff.text = (int)((saleBundle.CostPrice - saleBundle.CurrentPrice) * 100 / saleBundle.CostPrice)+"%";
                buttonSale.SetActive(true);
                saleTime = saleBundle.TimeLimit * 60 - (curTime - saleActiveTime);
                // While a countdown already runs, only saleTime is replaced, and the running loop
                // counts on from the new value.
                if (!isCountSale)
                {
                    StartCoroutine(UpdateSaleTime());
                }
            }
            else
            {
                // An empty SaleTime reaches UpdateTimeSale through the Player observer, which
                // hides the sale button.
                Player.Instance.SaleTime = string.Empty;
            }
        }

        /// <summary>
        /// Same display step as the second half of CheckSale, but it never activates a sale or
        /// opens a popup. It returns when there is no stored bundle or the stored activation time
        /// does not parse.
        /// </summary>
        public void CountSaleTimer()
        {
            SaleBundle bundle = PlayerPrefsUtility.GetT<SaleBundle>();
            
            if (bundle == null)
            {
                return;
            }
            string saleActive = Player.Instance.SaleActiveTime;
            long saleActiveTime;
            long currentTimestamp = TimeUtil.GetTimeStamp();
            if (!long.TryParse(saleActive, out saleActiveTime))
            {
                return;
            }

            if (currentTimestamp - saleActiveTime >= 0 && currentTimestamp - saleActiveTime < bundle.TimeLimit * 60)
            {
                saleOff.text = (int)((bundle.CostPrice - bundle.CurrentPrice) * 100 / bundle.CostPrice)+"%";
                buttonSale.SetActive(true);
                // Same remaining time as in CheckSale, written as TimeLimit × 60 − now +
                // activation time.
                saleTime = bundle.TimeLimit * 60 - currentTimestamp + saleActiveTime;
                if (!isCountSale)
                {
                    StartCoroutine(UpdateSaleTime());
                }
            }
            else
            {
                Player.Instance.SaleTime = string.Empty;
            }
        }

        public void EndTimeSale()
        {
            // The loop in UpdateSaleTime sees a negative value at its next check, up to one second
            // later, and ends.
            saleTime = -1;
        }

        /// <summary>
        /// A new length replaces the old one; if the countdown already runs, it goes on from the
        /// new value instead of starting again.
        /// </summary>
        public void StartShopSale(long time)
        {
            shopTime = time;
            if (!isShopSale)
            {
                StartCoroutine(UpdateShopTime());
            }
        }

        /// <summary>
        /// Example: shopTime 3 shows three countdown strings, then an empty string at 0, then ends
        /// at -1, four ticks of one second. The flag is set inside the loop, so a negative start
        /// leaves it untouched.
        /// </summary>
        public IEnumerator UpdateShopTime()
        {
            while (shopTime >= 0)
            {
                isShopSale = true;
                if (shopTime == 0)
                {
                    Player.Instance.ShopSaleTime = string.Empty;
                }
                else
                {
                    Player.Instance.ShopSaleTime = TimeUtil.GetCoolTimeStr(shopTime);
                }
                shopTime -= 1;
                yield return new WaitForSeconds(1);
            }
            isShopSale = false;
        }

        /// <summary>
        /// Works like UpdateShopTime: each second it writes the remaining time to Player.SaleTime,
        /// writes an empty string at zero, and clears isCountSale when the time drops below zero.
        /// </summary>
        public IEnumerator UpdateSaleTime()
        {
            while (saleTime >= 0)
            {
                isCountSale = true;
                if (saleTime == 0)
                {
                    Player.Instance.SaleTime = string.Empty;
                }
                else
                {
                    Player.Instance.SaleTime = TimeUtil.GetCoolTimeStr(saleTime);
                }
                saleTime -= 1;
                yield return new WaitForSeconds(1);
            }
            isCountSale = false;
        }

        /// <summary>
        /// No running flag is kept; festivalCount holds the handle instead. At zero the text
        /// becomes "close soon", the same as in the closing range of FestivalWind.
        /// </summary>
        public IEnumerator UpdateFestivalTime()
        {            
            while (festivalTime >= 0)
            {
                if (festivalTime == 0)
                {
                    Player.Instance.FestivalTime = "close soon";
                }
                else
                {
                    Player.Instance.FestivalTime = TimeUtil.GetCoolTimeStr(festivalTime);
                }
                festivalTime -= 1;
                yield return new WaitForSeconds(1);
            }           
        }

        /// <summary>
        /// 检查是否活动开始时间正确
        /// 检查当前节日活动是否对应的星球）是否解锁且节日id是否为空
        /// 检查节日道具
        /// 检查节日奖励
        /// </summary>
        /// <returns></returns>
        public IEnumerator CheckFestivalState()
        {
            // Waits one frame before reading the festival data.
            yield return null;
            bool iconActive = false;
            FestivalTime festConfig = PlayerPrefsUtility.GetT<FestivalTime>();            
            if (festConfig != null)
            {
                long endTime = long.Parse(festConfig.EndTime);
                long startTime = long.Parse(festConfig.StartTime);
                long currentTime = TimeUtil.GetTimeStamp();
                // During the festival, the icon shows when an unfinished festival on an available
                // planet has enough of its tool, or when the final gifts can be gained and the
                // final gift is not yet held. Before the start, old festival item data is deleted;
                // after the end, the icon stays off.
                if (currentTime >= startTime && currentTime <= endTime)
                {
                    //活动道具是否足够，显示图标提示
                    List<ChristmasEvent> events = StaticData.GetInstance().GetChristmasEvent();                    
                    for (int i = 0; i < events.Count; i++)
                    {
                        //根据星球是否解锁获得道具
                        ChristmasEvent tmpEvent = events[i];
                        // A null festival for the event's planet skips that event, as does one
                        // already finished.
                        Festival tmpFest = DynamicData.GetInstance().GetFestivalByPlanet(tmpEvent.Planet);                        
                        if (tmpFest != null && tmpFest.IsFinish == 0)
                        {
                            int toolNum = DynamicData.GetInstance().GetItemData(events[i].ToolID).Count;
                            if (toolNum >= events[i].NeedToolNum)
                            {
                                iconActive = true;
                                break;
                            }
                        }
                    }

                    //最终奖励是否足够,没有领取的情况下tooltip才展示
                    if (DynamicData.GetInstance().GainFestivalGifts() && !DynamicData.GetInstance().HaveFinalGift())
                    {
                        iconActive = true;
                    }
                }else if (currentTime < startTime)
                {
                    DynamicData.GetInstance().DeleteFestivalItemData();
                }
            }

            ShowHolidayIcon(iconActive);            
        }

        public void ShowHolidayIcon(bool isActive)
        {
            Instance.SetTopIconActive((int)Constants.TopItem.Holiday, isActive);
        }

        /// <summary>
        /// 验证是否该成就是否可领取奖励
        /// ID获取奖励列表
        /// 检查成就条件
        /// </summary>
        /// <returns></returns>
        public IEnumerator CheckAchievement()
        {
            yield return null;
            achiNewList = new List<int>();
            for (int type = 0; type < 3; type++)
            {               
                List<Achievement> achiList = StaticData.GetInstance().GetAchieveByType(type + 1);
                int achiNew = 0;
                for (int i = 0; i < achiList.Count; i++)
                {
                    Achievement tmpAchievement = achiList[i];
                    AchievementData achieData = DynamicData.GetInstance().GetAchievementDataById(tmpAchievement.ID);
                    if (achieData == null)
                    {
                        continue;
                    }

                    if (Constants.ACHI_BACK.Contains(tmpAchievement.ID) && achieData.Count == 0)
                    {
                        achieData.Count = 100;
                        DynamicData.GetInstance().UpdateAchievementData(achieData, true);
                    }

                    string[] progresses = tmpAchievement.Progress.Split('|');
                    // A negative stored level is read as 0, so counting starts from the first
                    // threshold.
                    int lastLeven = achieData.Level < 0 ? 0 : achieData.Level;
                    if (lastLeven < progresses.Length)
                    {
                        for (int k = lastLeven; k < progresses.Length; k++)
                        {
                            if (Constants.ACHI_BACK.Contains(tmpAchievement.ID) && achieData.Count <= int.Parse(progresses[k]))
                            {
                                achiNew += 1;
                            }
                            else if (!Constants.ACHI_BACK.Contains(tmpAchievement.ID) && achieData.Count >= int.Parse(progresses[k]))
                            {
                                achiNew += 1;
                            }
                        }
                    }
                    else
                    {
                        // When every level is already claimed, the stored count is clamped to the
                        // last threshold, upward for normal ids and downward for ACHI_BACK ids,
                        // and saved.
                        if (!Constants.ACHI_BACK.Contains(tmpAchievement.ID) && achieData.Count < int.Parse(progresses[progresses.Length - 1]))
                        {
                            achieData.Count = int.Parse(progresses[progresses.Length - 1]);
                            DynamicData.GetInstance().UpdateAchievementData(achieData, true);
                        }else if (Constants.ACHI_BACK.Contains(tmpAchievement.ID) && achieData.Count > int.Parse(progresses[progresses.Length - 1]))
                        {
                            achieData.Count = int.Parse(progresses[progresses.Length - 1]);
                            DynamicData.GetInstance().UpdateAchievementData(achieData, true);
                        }
                    }
                }
                achiNewList.Add(achiNew);
            }
            // The counts are stored on Player for other code to read.
            Player.Instance.AchiList = achiNewList;
        }

        //检查新邮件是否存在

        private void CheckEmailState()
        {
            // The mail dot is on when a global email key is missing from the player's
            // '|'-separated EmailKey list, or else when a personal email has a null or empty
            // ReceiveTime. Example: keys "a|b" against global keys a and c turns it on because of
            // c. isWorldPost is only reused here as a found flag.
            bool status = false;
            bool isWorldPost = true;
            List<GlobalEmail> globalEmail = DynamicData.GetInstance().GetGlobalEmails();            
            for (int i = 0; i < globalEmail.Count; i++)
            {                
                // Contains here is the LINQ exact string match on the split array, so the keys
                // must match in full.
                if (!Player.Instance.EmailKey.Split('|').Contains(globalEmail[i].EmailKey))
                {
                    isWorldPost = false;
                    break;
                }
            }
            if (!isWorldPost)
            {
                status = true;
            }
            else
            {
                List<Email> emails = DynamicData.GetInstance().GetEmailDatas();
                for (int i = 0; i < emails.Count; i++)
                {
                    if (emails[i].ReceiveTime == null || emails[i].ReceiveTime.Equals(string.Empty))
                    {
                        isWorldPost = false;
                        break;
                    }
                }
                if (!isWorldPost)
                {
                    status = true;
                }
            }
            Instance.SetTopIconActive((int)Constants.TopItem.Mail, status);
        }

        public void DailyWind()
        {
            
            // On the same day as DailyTime the chain goes to CheckSubscribeState after 0.5 s; on a
            // new day the mail dot is forced on and the first-login check runs.
            if (TimeUtil.IsSameDay(Player.Instance.DailyTime))
            {
                Invoke("CheckSubscribeState", 0.5f);
            }
            else
            {
                Instance.SetTopIconActive((int)Constants.TopItem.Mail, true);
                JudgeDayFirstLogin();
            }
        }

        /// <summary>
        /// Decides whether this is the first login of the day, from FIRST_LOGIN_TIME and
        /// IsFirstToday. A stored time of 0, the default when the key is missing, counts as first.
        /// Otherwise a different day of month, or more than one whole day since the last login,
        /// counts as first: the 5th at 23:00 followed by the 6th at 01:00 is a new day.
        /// </summary>
        private void JudgeDayFirstLogin()
        {

            string lastLoginTimeStr = PlayerPrefs.GetString("FIRST_LOGIN_TIME", "0");
            int firstLogin = LocalDynamicData.GetInstance().IsFirstToday;
            long lastLoginTime = long.Parse(lastLoginTimeStr);
            if (lastLoginTime == 0)
            {
                firstLogin = 1;
                lastLoginTime = TimeUtil.GetTimeStamp();
            }
            else if (firstLogin == 0)
            {
                //不是同一天
                if (TimeUtil.ConvertLongToDateTime(lastLoginTime).Day != DateTime.Now.Day ||
                    (DateTime.Now - TimeUtil.ConvertLongToDateTime(lastLoginTime)).Days > 1)
                {
                    firstLogin = 1;
                    lastLoginTime = TimeUtil.GetTimeStamp();
                }
            }

            if (firstLogin == 1)
            {                
                // The game string index moves on by one and wraps to 0: with 5 strings, index 4
                // becomes 0.
                int oldStringValue = PlayerPrefs.GetInt("GameStringIndex", 0);
                int totalCounts = StaticData.Handle.SelectListT<GameStrings>(string.Empty).Count;
                oldStringValue = oldStringValue + 1 >= totalCounts ? 0 : oldStringValue + 1;
                PlayerPrefs.SetInt("GameStringIndex", oldStringValue);

                // The first-day email opens on a later frame with CheckSubscribeState as its
                // callback, and the daily ad counter used by PlayAd goes back to 0.
                Invoke("FirstEmailPop", 0);
                firstLogin = 0;

                //计算每日看广告次数
                PlayerPrefs.SetInt("AD_PLAY_COUNT",0);

            }
            else
            {                
                Invoke("CheckSubscribeState", 0.5f);
            }

            // IsFirstToday is saved as 0 after a first login has been handled. FIRST_LOGIN_TIME
            // changes only when a new day was detected, and otherwise the same value is written
            // back.
            LocalDynamicData.GetInstance().IsFirstToday = firstLogin;
            PlayerPrefs.SetString("FIRST_LOGIN_TIME", lastLoginTime + string.Empty);
            

        }

        //首日弹框
        private void FirstEmailPop()
        {
            // Opens the email box so the chain continues into CheckSubscribeState when it closes.
            OnEmailClick(CheckSubscribeState);
        }

        public void InitCamera()
        {
            // The shop canvas and this front's canvas take the main camera only when they have
            // none, so a camera set elsewhere is kept.
            if (shop.GetComponent<Canvas>().worldCamera == null)
            {
                shop.GetComponent<Canvas>().worldCamera = Camera.main;
            }

            if (transform.GetComponent<Canvas>().worldCamera == null)
            {
                transform.GetComponent<Canvas>().worldCamera = Camera.main;
            }
        }


        void OnEnable()
        {
            // Each registration here is removed in OnDisable. A hidden front, hidden through
            // SetCommonfrontActive, or a destroyed copy therefore stops getting Player changes,
            // game-over, login and interstitial events. Keep the two lists matched when adding
            // one.
            Player.Instance.Register(PlayerEnum.Gold, UpdateGold);
            Player.Instance.Register(PlayerEnum.IconId, UpdatePhoto);
            Player.Instance.Register(PlayerEnum.BorderId, UpdateBorder);           
            Player.Instance.Register(PlayerEnum.SaleTime, UpdateTimeSale);
            Player.Instance.Register(PlayerEnum.AchiList, UpdateAchi);
            CardHandle.GameOverCallback += SuccessCallback;
            FacebookSup.FbLoginHandler2 += FbLoginSuccess;
            FacebookSup.FbUserNameCallback += FbUserNameCallback;
            IronsrcInterstitial.ShowResult += InterstitialCallback;
        }

        void OnDisable()
        {
            Player.Instance.UnRegister(PlayerEnum.Gold, UpdateGold);
            Player.Instance.UnRegister(PlayerEnum.IconId, UpdatePhoto);
            Player.Instance.UnRegister(PlayerEnum.BorderId, UpdateBorder);
            Player.Instance.UnRegister(PlayerEnum.SaleTime, UpdateTimeSale);
            Player.Instance.UnRegister(PlayerEnum.AchiList, UpdateAchi);
            CardHandle.GameOverCallback -= SuccessCallback;
            FacebookSup.FbLoginHandler2 -= FbLoginSuccess;
            FacebookSup.FbUserNameCallback -= FbUserNameCallback;
            IronsrcInterstitial.ShowResult -= InterstitialCallback;
        }

        void UpdateAchi(object oldIAchi, object newAchi)
        {
            // The new value is cast to bool, so the AchiList notification must carry a bool for
            // this handler.
            achiIcon.SetActive((bool)newAchi);
        }

        void UpdateTimeSale(object oldStr, object newStr)
        {
            textSaleTimer.text = newStr.ToString();
            // An empty timer string hides the sale button. A non-empty one shows it only in the
            // Lobby scene and only when it is hidden, so in the game scene the button stays off.
            if (newStr.ToString().Equals(string.Empty))
            {
                buttonSale.SetActive(false);
            }
            else
            {
                if (!buttonSale.activeSelf)
                {
                    if (GameSceneManager.Instance.CurrentSceneStr.Equals(Constants.Scene.Lobby.ToString()))
                    {
                        buttonSale.SetActive(true);
                    }
                }
            }
        }

        void UpdatePhoto(object oldIconId, object newIconId)
        {
            // Icon id 0 uses the Facebook picture of the friend record at index 0, which
            // FbLoginSuccess fills with the player's id. Without an fb_id longer than 3
            // characters, the icon falls back to the default item. Sprites load from
            // Resources/Texture/figure/<Icon>.
            int iconID = (int)newIconId;
            Debug.Log("id:"+ iconID);
            if (iconID == 0)
            {
                FriendData friendData = DynamicData.GetInstance().GetFriendDataByIndex(0);
                if (friendData != null && !friendData.fb_id.Equals(string.Empty)&&friendData.fb_id.Length > 3)
                {
                    ImageUtil.Instance.SetHeadImage(friendData.fb_id, topFace);
                }
                else
                {
                    // Writing the default id back to Player makes later reads see a real icon
                    // instead of 0.
                    Player.Instance.IconId = Constants.ICONID_DEFAULT;
                    Item item = StaticData.GetInstance().GetItemById(Constants.ICONID_DEFAULT);
                    if (item != null)
                    {
                        topFace.sprite = Resources.Load("Texture/figure/" + item.Icon, typeof(Sprite)) as Sprite;
                    }
                }
            }
            else
            {
                Item item = StaticData.GetInstance().GetItemById(iconID);
                if (item != null)
                {
                    topFace.sprite = Resources.Load("Texture/figure/" + item.Icon, typeof(Sprite)) as Sprite;
                }
            }
        }

        void UpdateBorder(object oldBorderId, object newBorderId)
        {
            int borderID = (int)newBorderId;
            // An unknown border id leaves the current sprite as it is.
            Item item = StaticData.GetInstance().GetItemById(borderID);
            if (item != null)
            {
                Image image = menu.Find("Button_Profile/border").GetComponent<Image>();
                image.sprite = Resources.Load("Texture/figure/" + item.Icon, typeof(Sprite)) as Sprite;
            }
        }

        /// <summary>
        /// Runs on every game over: gold is uploaded first, a failed game updates the festival as a
        /// loss, and the result popups wait in ProcessGameEnd.
        /// </summary>
        void SuccessCallback(bool inIsSucceed, int inScore, int inHandGold)
        {
            Player.Instance.UploadData(PlayerInfoEnum.Gold.ToString(), Player.Instance.Gold);

            if (!inIsSucceed)
            {
                DynamicData.GetInstance().ProcessFestival(false);
            }

            StartCoroutine(ProcessGameEnd(inIsSucceed, inScore, inHandGold));
        }

        void InterstitialCallback(bool isSuccess)
        {
            Debug.Log("isSuccess:" +isSuccess);
        }

        IEnumerator AdEnumerator()
        {
            OpenWind(ref adBackground, "prefab/UI/AdBackground");
            yield return new WaitForSeconds(1);
            PopWinManager.Instance.HideWind(adBackground, false);
        }
        
    IEnumerator ProcessGameEnd(bool inIsSucceed, int inScore, int inHandGold)
        {
            // Waits until no popup is open, so the interstitial and the result window do not stack
            // on other windows.
            yield return new WaitUntil(() => PopWinManager.Instance.GetWindCount() == 0);
            int spendGold = 0;
            if (PeltaLorLog.Instance != null)
            {
                spendGold = PeltaLorLog.Instance.spendGoldInGame();
            }
            Debug.Log("spendGold:" + spendGold);
            Debug.Log("LocalDynamicData.GetInstance().IsPayUser:" + LocalDynamicData.GetInstance().IsPayUser);
            Debug.Log("LocalDynamicData.GetInstance().UserRegistDays:" + LocalDynamicData.GetInstance().UserRegistDays);
            Debug.Log("Player.Instance.GiftDays:" + Player.Instance.GiftDays);
            Debug.Log("连续插屏数:" + LocalDynamicData.GetInstance().SeriesCount);
            Debug.Log("插屏间隔:" + LocalDynamicData.GetInstance().AdSpaceCount);

            StaticData.GetInstance().JudgeAdUserType(spendGold);
            AdvertisingRule rule = StaticData.GetInstance().GetAdvertisingRule();
            Debug.Log(rule);
            //如果达到插屏广告展示条件就播放
            if (rule.PlayAds > 0 && Player.Instance.Level >= rule.StageAdsID)
            {
                if (LocalDynamicData.GetInstance().SeriesCount < rule.ContinuousAdsTime)
                {
                    Debug.Log("插屏");
                    IronsrcInterstitial.ShowInterstitialButtonClicked(LocalDynamicData.GetInstance().CurrentLevel + string.Empty);
                    LocalDynamicData.GetInstance().SeriesCount++;
                }
                else
                {
                    LocalDynamicData.GetInstance().AdSpaceCount++;
                    if (LocalDynamicData.GetInstance().AdSpaceCount >= rule.SpacingTime)
                    {
                        LocalDynamicData.GetInstance().SeriesCount = 0;
                        LocalDynamicData.GetInstance().AdSpaceCount = 0;
                    }
                }
            }

            if (inIsSucceed)
            {
                OpenWind(ref success, "prefab/UI/Success");
                // OpenWind leaves the field null when the prefab is missing, so the controller is
                // reached only when the window exists.
                if (success)
                {                    
                    StartCoroutine(success.GetComponent<SuccessController>().PopSuccess(inScore, inHandGold));
                }
            }
            else
            {
                OpenWind(ref fail, "prefab/UI/Fail");
                if (fail)
                {
                    AudioManager.Instance.PlaySound(AudioName.Failure);
                    fail.GetComponent<FailController>().PopFail(inHandGold);
                }
            }

        }

        void UpdateGold(object oldGold, object newGold)
        {
            // The boxed value must be an int, or the cast throws.
            textGold.text = string.Empty + (int)newGold;
        }

        public void LoadGameScene()
        {
            // Entering a level hides the sale button and the top strip and clears the map flag on
            // the animator.
            buttonMap.GetComponent<Animator>().SetBool("Is_map", false);
            buttonSale.SetActive(false);
            ShowBorderTop(false);
        }

        public void LoadMapScene()
        {
           ShowBorderTop();
            buttonMap.GetComponent<Animator>().SetBool("Is_map", true);
            // Coming back to the map shows the sale button again only while the sale timer text is
            // not empty.
            if(!textSaleTimer.text.Equals(string.Empty))
            {
                buttonSale.SetActive(true);
            }
        }

        public void SetMask(bool status)
        {
            if (status)
            {
                // Shown masks fade to alpha 0.8 over one second with DOTween. Hiding sets both
                // masks inactive with alpha 0, so the next show fades in from clear; topMask takes
                // mask's color with alpha 0.
                if (isTopMask)
                {
                    topMask.SetActive(true);
                    topMask.GetComponent<Image>().DOFade(0.8f, 1f).SetAutoKill(true);
                }
                else
                {
                    mask.SetActive(true);
                    mask.GetComponent<Image>().DOFade(0.8f, 1f).SetAutoKill(true);
                }
            }
            else
            {
                mask.SetActive(false);
                Color tempColor = mask.GetComponent<Image>().color;
                tempColor.a = 0;
                mask.GetComponent<Image>().color = tempColor;
                topMask.SetActive(false);
                topMask.GetComponent<Image>().color = tempColor;
            }
        }

        public void StopFestReset()
        {
            // Sets the stop flag so UpdateResetTime ends at its next tick and clears the festival
            // tools.
            isFestStop = true;
            Player.Instance.FestivalResetTime = "stop";
        }

        /// <summary>
        /// 重置计算
        /// 开始时间(项目启动时间)+前8个小时都重置一下，即28800秒
        /// </summary>
        private void CountResetTimer()
        {
            FestivalTime info = PlayerPrefsUtility.GetT<FestivalTime>();
            if (info == null)
            {
                return;
            }

            long curTime = TimeUtil.GetTimeStamp();
            long startTime = long.Parse(info.StartTime);            
            long endTime = long.Parse(info.EndTime);

            if (curTime <= startTime)
            {
                return;
            }
            long countResetTime = 28800L;


            string resetTime = LocalDynamicData.GetInstance().FestActiveTime;
            long resetActiveTime;
            bool finishAllTask = DynamicData.GetInstance().FinishAllTask();
            if (finishAllTask || curTime >= endTime)
            {
                isFestStop = true;
                Player.Instance.FestivalResetTime = "stop";
                Player.Instance.FestivalTime = "close soon";
                DynamicData.GetInstance().CleartAllTools();
                RefreshMapProps();
            }
            else
            {
                isFestStop = false;
                if (long.TryParse(resetTime, out resetActiveTime))
                {
                    //成功刷新了一次之后，计数后续操作
                    if (curTime >= resetActiveTime && resetActiveTime > startTime)
                    {
                        // Example: stamp 10000, now 40000: 30000 s have passed, 30000 % 28800 =
                        // 1200, so 27600 s remain. Since more than 28800 s have passed, the tools
                        // are reset now too.
                        countResetTime = 28800L - (curTime - resetActiveTime)%28800L;
                        if (countResetTime < 0.0001f)
                        {
                            countResetTime = 28800;
                        }

                        if (curTime - resetActiveTime > 28800)
                        {
                            DynamicData.GetInstance().ResetAllTools();
                            RefreshMapProps();
                        }

                        if (!isFestCount)
                        {                            
                            StartCoroutine(UpdateResetTime(countResetTime));
                        }
                    }
                }
            }
        }

        public IEnumerator UpdateResetTime(long countTime)
        {
            // Ticks once a second until the count drops below zero or the stop flag is set.
            // Example: 27600 gives 27601 ticks.
            while (countTime >= 0 && !isFestStop)
            {
                isFestCount = true;
                Player.Instance.FestivalResetTime = TimeUtil.GetCoolTimeStr2(countTime);                
                countTime -= 1;
                yield return new WaitForSeconds(1);
            }

            isFestCount = false;
            // A stop clears the tools. A finished cycle resets them and calls CountResetTimer
            // again, which works out the next 8-hour cycle from the same stamp: one second past
            // the boundary leaves 28799.
            if (isFestStop)
            {
                DynamicData.GetInstance().CleartAllTools();
                RefreshMapProps();
            }            
            else
            {
                // Records whether the reset happened while the Main scene was loaded, for code
                // that reads this flag.
                Constants.is_reset_in_main = GameSceneManager.Instance.CurrentSceneStr.Equals(Constants.Scene.Main.ToString());
                DynamicData.GetInstance().ResetAllTools();
                RefreshMapProps();
                CountResetTimer();
            }

        }

        void OnApplicationPause(bool pauseStatus)
        {
            Debug.Log("pauseStatus:"+ pauseStatus);
        }

        public void PopBroadSide(ChristmasEvent inChristmasEvent, Festival inFestival)
        {
            StartCoroutine(WaitBroadSide(inChristmasEvent, inFestival));
        }

        /// <summary>
        /// The side panel waits for all popups to close. It is created once as a root object with
        /// its own canvas and the main camera, and is not registered with PopWinManager. It is
        /// simply set active and initialised again.
        /// </summary>
        IEnumerator WaitBroadSide(ChristmasEvent inChristmasEvent, Festival inFestival)
        {
            yield return new WaitUntil(() => PopWinManager.Instance.GetWindCount() == 0);
            if (null == broadSide)
            {
                GameObject pre = Resources.Load("prefab/UI/BroadSide") as GameObject;
                if (pre != null)
                {
                    broadSide = Instantiate(pre);
                    broadSide.transform.SetParent(null);
                    broadSide.GetComponent<Canvas>().worldCamera = Camera.main;
                    broadSide.name = pre.name;
                }
            }

            if (broadSide != null)
            {
                broadSide.SetActive(true);
                BroadSideWind comp = broadSide.GetComponent<BroadSideWind>();
                if (null == comp)
                {
                    comp = broadSide.AddComponent<BroadSideWind>();
                }
                comp.Init(inChristmasEvent, inFestival);
            }
        }


        /// <summary>
        /// Same pattern as the other pop and click methods: open or reuse the window, add the
        /// controller if the prefab lacks it, and call Init with new arguments on every open.
        /// </summary>
        public void PopResetWind(ChristmasEvent inChristmasEvent, Festival inFestival, Action<ChristmasEvent, Festival> inBuyAction = null)
        {
            OpenWind(ref reset, "prefab/UI/Reset");
            ResetController comp = reset.GetComponent<ResetController>();
            if (null == comp)
            {
                comp = reset.AddComponent<ResetController>();
            }
            comp.Init(inChristmasEvent, inFestival, inBuyAction);
        }



        public void PopHolidayTask(System.Action callback = null)
        {
            // FestivalWind passes DailyWind as the callback here, so the daily chain goes on after
            // this window.
            OpenWind(ref holidayTask, "prefab/UI/Holiday");
            EventGuideController comp = holidayTask.GetComponent<EventGuideController>();
            if (null == comp)
            {
                comp = holidayTask.AddComponent<EventGuideController>();
            }
            comp.Init(callback);
        }

        public void PopCollection(string[] rewardId,string[] rewardNum, System.Action callback = null)
        {
            
            // The only popup here opened through OpenAboveWind instead of OpenWind.
            OpenAboveWind(ref collection, "prefab/UI/Collection");
            CollectionController comp = collection.GetComponent<CollectionController>();
            if (null == comp)
            {
                comp = collection.AddComponent<CollectionController>();
            }
            comp.Init(rewardId, rewardNum, callback);
        }

        #region button events

        public void OnGoldPurchaseClick(System.Action callAction = null)
        {
            EventTracker.Instance().Add("ButtonClick", "OnGoldPurchaseClick").LogEvent("PurchaseBaoard");
            // In a running game, CardHandle is told that the gold UI is open before the shop
            // shows.
            if (null != CardHandle.Instance)
            {
                CardHandle.Instance.IsGoldUIActive(true);
            }
            OpenWind(ref shop, "prefab/UI/Shop");
            // Init goes through the ShopController singleton, not through the opened object, and
            // the callback carries on the chain that CheckSubscribeState started.
            ShopController.Instance.Init(callAction);
        }

        public void OnSaleClick(System.Action callback = null)
        {
            OpenWind(ref sale, "prefab/UI/Sale");

            SaleController comp = sale.GetComponent<SaleController>();
            if (null == comp)
            {
                comp = sale.AddComponent<SaleController>();
            }

            comp.Init(callback);
        }

        public void PopFbReward(System.Action callback = null)
        {
            OpenWind(ref fbreward, "prefab/UI/FBReward");

            FbRewardController comp = fbreward.GetComponent<FbRewardController>();
            if (null == comp)
            {
                comp = fbreward.AddComponent<FbRewardController>();
            }

            comp.Init(callback);
        }

        public void OnHeartPurchaseClick()
        {
            EventTracker.Instance().Add("ButtonClick", "OnHeartPurchaseClick").LogEvent("HeartBaoard");
            // Lives are recalculated from elapsed time before the heart window opens; this window
            // gets no Init call.
            PlayerInfoUtil.CalcLifeByTime();
            OpenWind(ref heart, "prefab/UI/Heart");

            HeartController comp = heart.GetComponent<HeartController>();
            if (null == comp)
            {
                comp = heart.AddComponent<HeartController>();
            }            
        }

        public void OnProfileClick()
        {
            OpenWind(ref profile, "prefab/UI/Profile");

            ProfileController comp = profile.GetComponent<ProfileController>();
            if (null == comp)
            {
                comp = profile.AddComponent<ProfileController>();
            }
            comp.Init();
        }

        public void OnAchievementClick()
        {
            OpenWind(ref achieve, "prefab/UI/Achieve");

            AchieveController comp = achieve.GetComponent<AchieveController>();
            if (null == comp)
            {
                comp = achieve.AddComponent<AchieveController>();
            }
            comp.Init();
        }

        public void OnPhotoClick()
        {
            OpenWind(ref photo, "prefab/UI/Photo");

            PhotoController comp = photo.GetComponent<PhotoController>();
            if (null == comp)
            {
                comp = photo.AddComponent<PhotoController>();
            }
            comp.Init();
        }

        public void OnEditNameClick()
        {
            OpenWind(ref editName, "prefab/UI/EditName");

            EditNameController comp = editName.GetComponent<EditNameController>();
            if (null == comp)
            {
                comp = editName.AddComponent<EditNameController>();
            }
            comp.Init();
        }

        public void OnSatelliteClick(bool overCount)
        {
            // overCount is true when PlayAd found the daily ad limit reached, and false when ads
            // cannot be shown at all.
            OpenWind(ref satellite, "prefab/UI/ADLimitPanel");
            if(satellite.GetComponent<ADController>() == null)
            {
                satellite.AddComponent<ADController>();
            }
            satellite.GetComponent<ADController>().Init(overCount);
        }

        public void OnEmailClick(System.Action callback = null)
        {
            EventTracker.Instance().Add("ButtonClick", "OnEmailClick").LogEvent("DailyRewardBaoard");
            OpenWind(ref emailBox, "prefab/UI/EmailBox");

            EmailController comp = emailBox.GetComponent<EmailController>();
            if (null == comp)
            {
                comp = emailBox.AddComponent<EmailController>();
            }
            comp.Init(callback);
        }

        public void OnGuideClick()
        {
            OpenWind(ref guideBoard, "prefab/UI/Guide");
        }

        public void OnOptionBtnClick()
        {
            OpenWind(ref optionBtn, "prefab/UI/ServicePanel");
        }

        public void PopRate(System.Action callback = null)
        {
            OpenWind(ref rate, "prefab/UI/Rate");
            RateController comp = rate.GetComponent<RateController>();
            if (null == comp)
            {
                comp = rate.AddComponent<RateController>();
            }
            comp.Init(callback);
        }

        public void PopPlayBoard()
        {
            OpenWind(ref playBoard, "prefab/UI/PlayBoard");
            PlayBoardController comp = playBoard.GetComponent<PlayBoardController>();           
            if (null == comp)
            {
                comp = playBoard.AddComponent<PlayBoardController>();
            }
            comp.Init();
        }

        //退出
        public void OnQuitClick(Constants.QuitWind quitType, int cost, System.Action inOnClickConfirmBtnAction = null, System.Action inOnClickCancelBtnAction = null)
        {
            OpenWind(ref quitTool, "prefab/UI/QuitTool");

            QuitController comp = quitTool.GetComponent<QuitController>();
            if (null == comp)
            {
                comp = quitTool.AddComponent<QuitController>();
            }

            // Levels without a festival always get the normal quit window, whatever quitType was
            // asked for.
            if (!DynamicData.GetInstance().ContainsFestival(LocalDynamicData.GetInstance().CurrentLevel))
            {
                quitType = Constants.QuitWind.Normal;
            }
            comp.Init(inOnClickConfirmBtnAction,inOnClickCancelBtnAction, quitType, cost);
        }

        /// <summary>
        /// 确认消费窗口
        /// </summary>
        /// <param name="num"></param>
        /// <param name="itemId"></param>
        public void PopMakeSureCostPanel(int num, int itemId, MakeSureCostController.CostType type,System.Action callback = null)
        {
            OpenWind(ref makeSureCost, "prefab/UI/MakeSureCost");

            MakeSureCostController comp = makeSureCost.GetComponent<MakeSureCostController>();
            if (null == comp)
            {
                comp = makeSureCost.AddComponent<MakeSureCostController>();
            }
            comp.Init(num, itemId, type, callback);
        }

        public void OnShareClick()
        {
            Debug.Log("OnShare");
            EventTracker.Instance().Add("ButtonClick", "OnShareClick").LogEvent("LeaderBaoard");

            // A logged-in player shares the total score from the ScoreAll achievement; otherwise
            // the Facebook login flow starts instead.
            if (FB.IsLoggedIn)
            {
                AchievementData achieveData = DynamicData.GetInstance().GetAchievementDataByIndex((int)Constants.AchieveInfo.ScoreAll);
                if (achieveData != null)
                {
                    string content = "Score:" + achieveData.Count + " ,Come to Join this fantastic journey!";
                    FacebookSup.Instance.Share(content, string.Empty);
                }
            }
            else
            {
                OnFacebookLogin();
            }
        }

        public void OnContactUsClick()
        {
            OpenWind(ref contactUs, "prefab/UI/ContactUs");          
        }

        public void PopNeedGold()
        {
            OpenWind(ref needGold, "prefab/UI/NeedGold");
            if (needGold.GetComponent<NeedGoldController>() == null)
            {
                needGold.AddComponent<NeedGoldController>();
            }
        }

        public void PopNetworkError()
        {
            OpenWind(ref networkError, "prefab/UI/NetworkLost");
            if (networkError.GetComponent<NetworkErrorController>() == null)
            {
                networkError.AddComponent<NetworkErrorController>();
            }
        }

        public void PopLoadingWnd()
        {
            // Loading goes through LoadingController and does not use a window field.
            LoadingController.Instance.StartLoading();
        }

        public void PopNeedNotLive()
        {
            OpenWind(ref needNotLives, "prefab/UI/NeedNotLives");
            if (needNotLives.GetComponent<NeedNotLiveController>() == null)
            {
                needNotLives.AddComponent<NeedNotLiveController>();
            }
        }

        public void PopPropsWind(int itemId, Action<int> inBuySucceedAction = null, Action inBuyFailedAction = null)
        {
            OpenWind(ref props, "prefab/UI/Props");

            PropsController comp = props.GetComponent<PropsController>();
            if (null == comp)
            {
                comp = props.AddComponent<PropsController>();
            }

            comp.Init(itemId, inBuySucceedAction, inBuyFailedAction);
        }

        public void OnHolidayClick(System.Action callback = null)
        {
            OpenWind(ref holidayPanel, "prefab/UI/HolidayPanel");

            HolidayController comp = holidayPanel.GetComponent<HolidayController>();
            if (null == comp)
            {
                comp = holidayPanel.AddComponent<HolidayController>();
            }

            comp.Init(callback);
        }

        public void OnWheelClick(MileStone mileStone)
        {
            // The flag is set only for the OpenWind call so that this window uses the top mask,
            // and it is cleared right after Init.
            isTopMask = true;
            OpenWind(ref wheel, "prefab/UI/Wheel");           
            WheelController comp = wheel.GetComponent<WheelController>();
            if (null == comp)
            {
                comp = wheel.AddComponent<WheelController>();
            }

            comp.Init(mileStone);
            isTopMask = false;
        }

        public void PopWheelReward(int coins)
        {
            OpenWind(ref wheelReward, "prefab/UI/WheelReward");

            WheelRewardController comp = wheelReward.GetComponent<WheelRewardController>();
            if (null == comp)
            {
                comp = wheelReward.AddComponent<WheelRewardController>();
            }

            comp.Init(coins);
        }

        public void PopSubReward(int coins)
        {
            isTopMask = true;
            OpenWind(ref subReward, "prefab/UI/SubReward");

            SubRewardController comp = subReward.GetComponent<SubRewardController>();
            if (null == comp)
            {
                comp = subReward.AddComponent<SubRewardController>();
            }

            comp.Init(coins);
            isTopMask = false;
        }

        /// <summary>
        /// Creates the window on first use and opens it through PopWinManager. A missing prefab
        /// returns quietly and leaves the field null.
        /// </summary>
        public void OpenWind(ref GameObject objUi, string resPath)
        {
            GenerateObjUi(ref objUi, resPath);
            if (null == objUi)
            {
                return;
            }
            PopWinManager.Instance.OpenWind(objUi);

            
        }
        public void OpenAboveWind(ref GameObject objUi, string resPath)
        {
            GenerateObjUi(ref objUi, resPath);
            if (null == objUi)
            {
                return;
            }
            PopWinManager.Instance.OpenAboveWind(objUi);


        }

        void GenerateObjUi(ref GameObject objUi, string resPath)
        {
            // Loads only while the field is null. That covers the first use, and also a destroyed
            // window, since Unity's null check is true for destroyed objects.
            if (null == objUi)
            {
                GameObject pre = Resources.Load(resPath) as GameObject;
                if (null == pre)
                {
                    return;
                }
                objUi = Instantiate(pre);
                // Prefabs without a Canvas become children of this front so they draw in its
                // canvas at scale 1. Prefabs with their own Canvas stay at the root and take the
                // main camera. The name is set to the prefab's name, without "(Clone)".
                if (null == objUi.GetComponent<Canvas>())
                {
                    objUi.transform.SetParent(transform);
                    objUi.transform.localScale = Vector3.one;
                }
                else
                {
                    objUi.transform.SetParent(null);
                    objUi.GetComponent<Canvas>().worldCamera = Camera.main;
                }
                
                objUi.name = pre.name;
                objUi.transform.localPosition = Vector3.zero;
                objUi.SetActive(true);
            }
        }

        public void EnterGame()
        {
            Constants.everSuccess = false;
            // Every window is closed and the lobby parts are hidden before the Main scene loads.
            // Random.Range(0, 2) on ints returns 0 or 1, so each of the two tracks has even odds.
            PopWinManager.Instance.ClearAllWind();
            LoadGameScene();
            GameSceneManager.Instance.LoadScene(Constants.Scene.Main);
            MonoSingleton<AudioManager>.Instance.PlayMusic(UnityEngine.Random.Range(0, 2) == 1 ? AudioName.MainBGM3 : AudioName.MainBGM4);
        }

        public void RefreshMapProps()
        {
            // The planet props are refreshed only while the animator says the map is showing; the
            // holiday panel is initialised again whenever it exists.
            if (buttonMap.GetComponent<Animator>().GetBool("Is_map"))
            {
                if (planet == null)
                {
                    planet = GameObject.Find("Planet");
                }
                planet.transform.GetComponent<GlobalController>().RefreshMapProps();
            }
            if (holidayPanel != null && holidayPanel.GetComponent<HolidayController>() != null)
            {
                holidayPanel.GetComponent<HolidayController>().Init();
            }
        }

        public void RefreshMailStone()
        {
            // A field pointing at a Planet from an unloaded scene reads as null and is looked up
            // again.
            if (planet == null)
            {
                planet = GameObject.Find("Planet");
            }
            planet.transform.GetComponent<GlobalController>().RefreshMailStone();
        }

        public void JumpMap()
        {            
            GameSceneManager.Instance.LoadScene(Constants.Scene.Lobby);
            // The Lobby load gets 0.3 s before the Planet object is looked up in WaitJumpPlanet.
            Invoke("WaitJumpPlanet", 0.3f);
        }

        public void WaitJumpPlanet()
        {
            PopWinManager.Instance.ClearAllWind();
            DynamicData.GetInstance().JudgeLevel();
            buttonMap.GetComponent<Animator>().SetBool("Is_map", false);
            int index = LocalDynamicData.GetInstance().GetCurrentPlanetIndex();
           
            if (planet == null)
            {
                planet = GameObject.Find("Planet");
            }
            if (planet != null)
            {
                planet.transform.GetComponent<GlobalController>().MovePanelEnter(index);
            }
        }


        public void EnterMap()
        {
            // During the festival, when more than 28800 s have passed since FestActiveTime, the
            // tools are reset before the lobby loads.
            FestivalTime info = PlayerPrefsUtility.GetT<FestivalTime>();
            if (info != null)
            {
                string resetTime = LocalDynamicData.GetInstance().FestActiveTime;
                long curTime = TimeUtil.GetTimeStamp();
                long startTime = long.Parse(info.StartTime);
                long endTime = long.Parse(info.EndTime);
                if (curTime >= startTime && curTime <= endTime)
                {
                    long resetActiveTime;
                    if (long.TryParse(resetTime, out resetActiveTime))
                    {
                        if (curTime >= resetActiveTime && curTime - resetActiveTime > 28800)
                        {
                            DynamicData.GetInstance().ResetAllTools();
                            RefreshMapProps();
                        }
                    }
                }
            }

            PopWinManager.Instance.ClearAllWind();
            GameSceneManager.Instance.LoadScene(Constants.Scene.Lobby);
            MonoSingleton<AudioManager>.Instance.PlayMusic(AudioName.MainBGM);
            // Unlike the animator's Is_map bool, this flag only records that the map was entered.
            IsMap = true;
        }

        public void ShowBorderTop(bool isActive = true)
        {
            borderTop.SetActive(isActive);
        }

        /// <summary>
        /// Does the same as WaitJumpPlanet, one frame after it is started.
        /// </summary>
        public IEnumerator JumpPlanet()
        {
            yield return null;
            PopWinManager.Instance.ClearAllWind();
            DynamicData.GetInstance().JudgeLevel();
            buttonMap.GetComponent<Animator>().SetBool("Is_map", false);            
            int index = LocalDynamicData.GetInstance().GetCurrentPlanetIndex();
            if (planet == null)
            {
                planet = GameObject.Find("Planet");
            }

            if (planet != null)
            {
                planet.transform.GetComponent<GlobalController>().MovePanelEnter(index);
            }
        }

        public void EnterMapAni(bool isCurrentPlanet = false)
        {
            // Skips the jump only when it is for the current planet and the map is already
            // showing.
            if (!isCurrentPlanet || !buttonMap.GetComponent<Animator>().GetBool("Is_map"))
            {
                StartCoroutine(JumpPlanet());                
            }
        }

        public void PlayAd(bool isShop = false,System.Action adFinishCallback = null)
        {
            // Non-shop ads outside the Main scene need the planet's GlobalController to report an
            // unlocked planet, or nothing happens.
            if (!isShop)
            {                
                if (!GameSceneManager.Instance.CurrentSceneStr.Equals(Constants.Scene.Main.ToString()))
                {
                    if (planet == null)
                    {
                        planet = GameObject.Find("Planet");
                    }
                    if(!planet.transform.GetComponent<GlobalController>().IsUnlockPlanet())
                    {
                        return;
                    }
                }
            }

            AudioManager.Instance.PlaySound(AudioName.BTNClick);
            adCallback = adFinishCallback;
            if (PlayerPrefs.GetInt("CAN_SHOW_AD", 0) == 1)
            {
                // The daily cap is REMOTE_ADD_OFFSET, or Constants.AD_PLAY_OFFSET when that key is
                // not stored. With a cap of 5 and a count of 5, the limit window opens instead of
                // an ad. The count is reset on the day's first login.
                if (PlayerPrefs.GetInt("AD_PLAY_COUNT", 0) >= PlayerPrefs.GetInt("REMOTE_ADD_OFFSET", Constants.AD_PLAY_OFFSET))
                {
                    Debug.Log("已经超过每日播放次数限制");
                    OnSatelliteClick(true);
                    return;
                }
                AudioManager.Instance.StopMusic();
                EventTracker.Instance().Add("Status", "start").LogEvent("AdsBaoard");
                gpVideoAd.ShowAd();                    
                gpVideoAd.SetCallback(AdCallbackhanler);
            }
            else
            {
                OnSatelliteClick(false);
            }

        }

        void AdCallbackhanler(ShowResult result)
        {
            // The mask is cleared only when no popup window is open.
            if (PopWinManager.Instance.WindCount() == 0)
            {
                SetMask(false);
            }
            AudioManager.Instance.BackToMusic();
            switch (result)
            {
                // Only a finished ad gives AD_REWARD_GOLD and runs AdSuc; every result is logged
                // to analytics.
                case ShowResult.Finished:
                    Debug.Log("Ad Finished. Rewarding player...");
                    Player.Instance.Gold += Constants.AD_REWARD_GOLD;
                    AdSuc();
                    break;
                default:
                    Debug.Log(result.ToString());
                    break;
            }
            EventTracker.Instance().Add("Status", result.ToString()).LogEvent("AdsBaoard");
        }

        void AdSuc()
        {
            AudioManager.Instance.PlaySound(AudioName.CoinsBuyBTN);

            PlayEffect("Effect", transform);
            // Raises the daily ad count that PlayAd checks, adds to the ad achievement, runs the
            // caller's callback, then tells the planet to update its ad count.
            int adCount = PlayerPrefs.GetInt("AD_PLAY_COUNT", 0) + 1;
            PlayerPrefs.SetInt("AD_PLAY_COUNT", adCount);

            AchievementData watchAdData = DynamicData.GetInstance().GetAchievementDataByIndex((int)Constants.AchieveInfo.WatchAdCount);
            watchAdData.Count++;
            DynamicData.GetInstance().UpdateAchievementData(watchAdData, true);
               
            if (adCallback != null)
            {
                adCallback();
            }

            if (planet == null)
            {
                planet = GameObject.Find("Planet");
            }
            if (planet != null)
            {
                planet.transform.GetComponent<GlobalController>().ChangeAdCount();
            }
        }

        public void OnBackToPlanetClick()
        {
            if(GameSceneManager.Instance.CurrentSceneStr.Equals(Constants.Scene.Lobby.ToString()))
            {
                if (planet == null)
                {
                    planet = GameObject.Find("Planet");
                }
                // Works only in the Lobby scene, and not while the planet's plantClick is false.
                if (planet != null && !planet.transform.GetComponent<GlobalController>().plantClick)
                {
                    return;
                }
                // Refreshes the festival state without the daily popup chain before going back to
                // the planet view.
                FestivalWind(false);
                ShowBorderTop();
                buttonMap.GetComponent<Animator>().SetBool("Is_map", false);
                if (planet != null)
                {
                    planet.transform.GetComponent<GlobalController>().BackToPlanet();
                }
            }
        }

        public void PurchaseProps(int itemId, System.Action<int> purchaseCallback = null)
        {            
            ShopController.Instance.OnPropItemClick(itemId, purchaseCallback);
        }

        public void PurchaseBundle(System.Action<int> purchaseCallback = null)
        {
            ShopController.Instance.OnBundleClick(purchaseCallback);
        }

        public void PlayEffect(string inName, Transform inStartTrans)
        {
            // Needs a child with this name that has a ParticleSystemMove. "Effect" flies to the
            // gold icon, and any other name flies to heartTarget.
            if(transform.Find(inName) == null || transform.Find(inName).GetComponent<ParticleSystemMove>() == null)
            {
                return;
            }
            if(inName.Equals("Effect"))
            {
                transform.Find(inName).GetComponent<ParticleSystemMove>().Play(inStartTrans, goldTarget);
            }
            else
            {
                transform.Find(inName).GetComponent<ParticleSystemMove>().Play(inStartTrans, heartTarget);
            }
            
        }


        public void OnFacebookRequestClick()
        {

            // Without a Facebook login the button starts the login flow instead of opening the
            // friends window.
            if (FB.IsLoggedIn)
            {
                OpenWind(ref friends, "prefab/UI/Friends");

                FriendBoradController comp = friends.GetComponent<FriendBoradController>();
                if (null == comp)
                {
                    comp = friends.AddComponent<FriendBoradController>();
                }
                comp.Init();
            }else
            {
                OnFacebookLogin();
            }
        }

        public void OnFacebookLogin()
        {
            EventTracker.Instance().Add("ButtonClick", "OnFacebookLogin").LogEvent("ProfileBaoard");
            // Works as a toggle: a logged-in player is logged out, and otherwise Facebook binding
            // starts through LoginController.
            if (FB.IsLoggedIn)
            {
                FacebookSup.Instance.Logout();               
            }
            else
            {

                LoginController.Instance.BindFacebook();
            }
        }

        public void OnRequestCallback(int count)
        {
            Player.Instance.Life += count;
        }

        void FbLoginSuccess(string actoken,string fbid)
        {
            // Acts only when the SDK reports a login. Icon id 0 switches the face to the Facebook
            // picture, and the id is saved on the friend record at index 0, which UpdatePhoto
            // reads.
            if (FB.IsLoggedIn)
            {
                Player.Instance.IconId = 0;
                ImageUtil.Instance.SetHeadImage(fbid, topFace);
                FriendData player = DynamicData.GetInstance().GetFriendDataByIndex(0);
                if (player != null)
                {
                    player.fb_id = fbid;
                    DynamicData.Instance.Update(player);
                }
            }
        }

        void FbUserNameCallback(string fbname)
        {
            AchievementData achieData = DynamicData.GetInstance().GetAchievementDataByIndex((int)Constants.AchieveInfo.RenameTime);
            // The Facebook name is taken only while the RenameTime achievement count is below 1
            // and the name is not empty.
            if (achieData != null && achieData.Count < 1 && !string.Empty.Equals(fbname))
            {
                FriendData player = DynamicData.GetInstance().GetFriendDataByIndex(0);
                player.name = fbname;
                Player.Instance.Name = fbname;
                DynamicData.Instance.Update(player);
            }
        }

        public void SetCommonfrontActive( bool active)
        {
            // Hiding the front runs OnDisable, which removes all the event registrations until it
            // is shown again.
            this.gameObject.SetActive(active);
        }

        /// <summary>
        /// The code argument is ignored; the subscription item is always changed.
        /// </summary>
        public void ChangeTopItem(int code,bool isActive)
        {
            borderTop.GetComponent<TopScrollController>().ChangeItem((int)Constants.TopItem.Subscription,isActive);
        }

        public void SetTopIconActive(int code,bool isActive)
        {
            // Runs as a coroutine on this object, so StopAllCoroutines in StartLoad also cancels
            // icon changes still pending.
            StartCoroutine(borderTop.GetComponent<TopScrollController>().SetIconActive(code, isActive));
        }
        #endregion

    }
}
