/*
 * Runs a holiday board with four slots. For each configured Christmas event it builds a task row
 * that shows collected tools against the number needed, then sets the matching tree, gift box and
 * box button. Init loads the event list and the saved festival window, shows the current timers,
 * builds the panel and checks for a Santa bonus. Later timer changes arrive through player
 * callbacks that are registered while the board is enabled. Opening a ready box claims its rewards
 * and marks the festival finished; reset buttons spend gold to refresh a task and then rebuild the
 * panel.
 */
using Event;
using Framework.SQLite3;
using Framework.UI;
using SimpleHFSM;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Utils;
using Assets.Scripts.define;

namespace Assets.Scripts.UIController
{
    /// <summary>
    /// giftCount counts ready but unopened boxes, and its being above zero decides whether the main
    /// screen shows the holiday icon.
    /// </summary>
    public class HolidayController : MonoBehaviour
    {
        //道具id和树的对应
        int[] toolIds = new int[] { 2, 0, 1, 3 };

        /// <summary>
        /// Parent of the task rows; InitTaskPanel clears it and fills it again on every rebuild.
        /// </summary>
        private Transform panel;
        private GameObject itemTask0;
        /// <summary>
        /// textTimer shows the festival countdown text. resetTimer shows the reset text, and
        /// InitTaskPanel reads it back, treating "stop" as paused.
        /// </summary>
        private Text textTimer, resetTimer;

        /// <summary>
        /// Filled in Init. An event's index here also picks its gray cover, reset background, box
        /// and box button, so the order of entries decides which slot each event uses.
        /// </summary>
        private List<ChristmasEvent> christmasEvents;
        private bool isCountDown = false;
        private List<GameObject> resetBg;
        private List<GameObject> grayItem;

        /// <summary>
        /// Trees are reached through toolIds, while boxes use the event index directly; for example
        /// event 0 lights tree toolIds[0] = 2, which is Christmas_w3 playing "W3".
        /// </summary>
        private List<SkeletonAnimation> treeAnimations;
        private List<SkeletonAnimation> boxAnimations;
        private List<Button> boxButtons;
        private SkeletonAnimation santaAnimation;

        /// <summary>
        /// Run by OnCloseClick after the window is hidden; it stays null when Init gets no
        /// callback.
        /// </summary>
        private Action closeCallback;

        /// <summary>
        /// Read from PlayerPrefs in Init. ResetFestival does nothing while it is null, and parses
        /// its StartTime and EndTime strings as long timestamps.
        /// </summary>
        private FestivalTime festConfig;

        private bool isStop = false;

        private int giftCount;

        /// <summary>
        /// Looks up the fixed child paths once. The loop runs from 1 to 4 and appends, so list slot
        /// 0 holds the objects whose names end in 1.
        /// </summary>
        void Awake()
        {
            panel = transform.Find("animator/TaskPanel/TaskScroll/Panel");
            textTimer = transform.Find("animator/Text_timer").GetComponent<Text>();
            resetTimer = transform.Find("animator/TaskPanel/Text_reset").GetComponent<Text>();

            transform.Find("animator/Button_close").GetComponent<Button>().onClick.AddListener(OnCloseClick);
            santaAnimation = transform.Find("animator/Christmas_santa").GetComponent<SkeletonAnimation>();

            resetBg = new List<GameObject>(4);
            grayItem = new List<GameObject>(4);
            treeAnimations = new List<SkeletonAnimation>(4);
            boxAnimations = new List<SkeletonAnimation>(4);
            boxButtons = new List<Button>(4);
            for (int i = 1; i <= 4; i++)
            {
                // A per-iteration copy is needed because the lambda would otherwise capture the
                // shared loop variable, and every button would call OpenBox(4) once the loop ends.
                int index = i - 1;
                resetBg.Add(transform.Find("animator/TaskPanel/ResetItem" + i).gameObject);
                grayItem.Add(transform.Find("animator/TaskPanel/GrayItem" + i).gameObject);
                treeAnimations.Add(transform.Find("animator/Christmas_w" + i).GetComponent<SkeletonAnimation>());
                boxAnimations.Add(transform.Find("animator/Christmas_b" + i).GetComponent<SkeletonAnimation>());
                var b = transform.Find("animator/Button_" + i).GetComponent<Button>();
                b.onClick.AddListener(() => { OpenBox(index); });
                boxButtons.Add(b);
            }

            // The row prefab is loaded once here and cloned for each event in InitTaskPanel.
            itemTask0 = Resources.Load("prefab/Item_task") as GameObject;
        }

        private void Start()
        {
            transform.Find("animator/TaskPanel/Button_help").GetComponent<Button>().onClick.AddListener(() =>
            {
                MainFrontController.Instance.PopHolidayTask(null);
            });
        }

        /// <summary>
        /// Must run after Awake, which finds the UI objects. The reset text is pushed before
        /// InitTaskPanel because the panel reads resetTimer.text to detect a paused state.
        /// </summary>
        public void Init(Action callback = null)
        {
            this.closeCallback = callback;
            christmasEvents = StaticData.GetInstance().GetChristmasEvent();
            festConfig = PlayerPrefsUtility.GetT<FestivalTime>();
            // The same current value is passed as both old and new, because the handlers only use
            // the new one.
            UpdateFestivalResetTime(Player.Instance.FestivalResetTime, Player.Instance.FestivalResetTime);
            UpdateFestivalTime(Player.Instance.FestivalTime, Player.Instance.FestivalTime);
            InitTaskPanel();

            //check gift
            GetSantaGift();

            Assets.PeltaLor.Analysis.EventTracker.Instance().Add("ButtonClick", "HolidayOpen").LogEvent("HolidayBaoard");
        }

        private void OnEnable()
        {
            // The registrations are paired with UnRegister in OnDisable, so a hidden board gets no
            // timer updates.
            Player.Instance.Register(PlayerEnum.FestivalTime, UpdateFestivalTime);
            Player.Instance.Register(PlayerEnum.FestivalResetTime, UpdateFestivalResetTime);
        }
        private void OnDisable()
        {
            // This cancels pending tree and box lighting, the after-open check and a Santa
            // sequence still waiting. The Santa reward is then not claimed until GetSantaGift runs
            // again.
            StopAllCoroutines();
            isCountDown = false;
            Player.Instance.UnRegister(PlayerEnum.FestivalTime, UpdateFestivalTime);
            Player.Instance.UnRegister(PlayerEnum.FestivalResetTime, UpdateFestivalResetTime);
        }

        private void UpdateFestivalResetTime(object oldStr, object newStr)
        {
            // Skips the update when the text component or the value is missing, and leaves the old
            // text in place.
            if (resetTimer == null || newStr == null)
            {
                return;
            }

            resetTimer.text = newStr.ToString();
        }

        private void UpdateFestivalTime(object oldStr, object newStr)
        {
            textTimer.text = newStr.ToString();
            // The "close soon" text ends the festival. Resets are stopped and the rows are rebuilt
            // to show the closed state.
            if (newStr.ToString().Equals("close soon")) //关闭
            {
                isStop = true;
                MainFrontController.Instance.StopFestReset();
                InitTaskPanel();
            }
        }

        /// <summary>
        /// Rebuilds every row from stored data. Complete tasks (tools at or above need) are either
        /// waiting for their box to open or shown as finished. Incomplete tasks are paused, open to
        /// the player, or locked by planet. Tasks whose state entries are all nonzero show the
        /// reset button.
        /// </summary>
        private void InitTaskPanel()
        {
            // Reset here because the loop below recounts every unopened reward from scratch.
            giftCount = 0;

            Framework.Tools.Utility.clearPanel(panel);
            // Staggers the lighting of unopened rewards by one second each; if events 0 and 2 are
            // ready, they light after 0 s and 1 s.
            int waitTime = 0;
            for (int i = 0; i < christmasEvents.Count; i++)
            {
                int index = i;
                ChristmasEvent christmasEvent = christmasEvents[i];
                Festival festival = DynamicData.GetInstance().GetFestivalByPlanet(christmasEvent.Planet);
                int successCount = 0;
                // The first time an event is viewed, a festival record is created and stored, so
                // later lookups and resets find it.
                if (festival == null)
                {
                    festival = DynamicData.GetInstance().CreateFestival(christmasEvent);
                    DynamicData.GetInstance().Insert(festival);
                }
                // State is a pipe-separated list. Only entries that parse as nonzero integers
                // count, but every entry counts toward Length; "1|0|1" gives 2 of 3.
                string[] state = festival.State.Split('|');
                for (int j = 0; j < state.Length; j++)
                {
                    int st;
                    if (int.TryParse(state[j], out st))
                    {
                        if (st != 0)
                            successCount++;
                    }
                }
                int toolNum = DynamicData.GetInstance().GetItemData(christmasEvents[i].ToolID).Count;

                var item = GameObject.Instantiate(itemTask0);
                item.name = "GoldItem" + i;
                item.transform.SetParent(panel, false);

                var icon = Resources.Load("Texture/UI/" + StaticData.GetInstance().GetItemById(christmasEvents[i].ToolID).Icon, typeof(Sprite)) as Sprite;
                item.transform.Find("event_icon").GetComponent<Image>().sprite = icon;
                // The icon is sized from its texture only when the sprite loaded; otherwise the
                // prefab size is kept.
                if (icon != null)
                {
                    item.transform.Find("event_icon").GetComponent<RectTransform>().sizeDelta = icon.textureRect.size;
                }
                item.transform.Find("Text_process").GetComponent<Text>().text = toolNum + "/" + christmasEvents[i].NeedToolNum;

                item.transform.Find("Button_reset/Text_process").GetComponent<Text>().text = toolNum + "/" + christmasEvents[i].NeedToolNum;
                item.transform.Find("Button_reset/Text_cost").GetComponent<Text>().text = "" + christmasEvents[i].ResetCost;

                // Complete task: the reset and go buttons are hidden and the slot is grayed,
                // whether or not the reward was opened.
                if (toolNum >= christmasEvents[i].NeedToolNum)
                {
                    item.transform.Find("Button_reset").gameObject.SetActive(false);
                    item.transform.Find("Button_go").gameObject.SetActive(false);
                    grayItem[i].SetActive(true);
                    if (resetBg != null && resetBg.Count > i && resetBg[i] != null)
                    {
                        resetBg[i].SetActive(false);
                    }

                    // IsFinish 0 means the reward is still unclaimed, so the box button stays
                    // clickable until OpenBox sets it to 1.
                    if (festival.IsFinish == 0) //有奖励未开启
                    {
                        giftCount++;
                        StartCoroutine(WaitLightTree(index, waitTime));
                        StartCoroutine(WaitLightBox(index, waitTime));
                        boxButtons[i].gameObject.SetActive(true);
                        waitTime++;
                    }
                    else
                    {
                        // For a finished festival the tree and the box end pose are set at once,
                        // with no delay, and the button is hidden so the box cannot be claimed
                        // twice.
                        treeAnimations[toolIds[index]].state.SetAnimation(0, "W" + (toolIds[index] + 1), true);
                        boxAnimations[i].state.SetAnimation(0, "Box" + (i + 1) + "_end", true);
                        boxButtons[i].gameObject.SetActive(false);
                    }
                }
                else
                {
                    boxButtons[i].gameObject.SetActive(false);
                    // While paused, go is hidden and the reset background is shown, but the reset
                    // button gets no new listener on this path.
                    if (resetTimer.text.Equals("stop")) //暂停
                    {
                        item.transform.Find("Button_go").gameObject.SetActive(false);
                        grayItem[i].SetActive(true);
                        if (resetBg != null && resetBg.Count > i && resetBg[i] != null)
                        {
                            resetBg[i].SetActive(true);
                        }
                    }
                    else
                    {
                        // A level of 0 is written back as LEVEL_1 before the planet math below.
                        if (Player.Instance.Level == 0)
                        {
                            Player.Instance.Level = Constants.LEVEL_1;
                        }
                        // The level carries planet and zone together: the remainder by 10000 is
                        // the zone, and subtracting it gives the planet base. 30012 gives zone 12
                        // and planet 30000, which is then compared with the event's Planet.
                        int currentZone = Player.Instance.Level % 10000;
                        int currentPlanetNum = Player.Instance.Level - currentZone;

                        if (currentPlanetNum >= christmasEvent.Planet)
                        {
                            grayItem[i].SetActive(false);
                            // Clearing first leaves exactly one handler on the button.
                            item.transform.Find("Button_go").GetComponent<Button>().onClick.RemoveAllListeners();
                            item.transform.Find("Button_go").GetComponent<Button>().onClick.AddListener(() =>
                            {
                                PopWinManager.Instance.HideWind(gameObject, false);
                                // If the player is already on the event's planet, the map is
                                // entered directly. Otherwise the current level is set to Planet +
                                // 1 before entering.
                                if (Assets.Scripts.Data.LocalDynamicData.GetInstance().GetCurrentPlanet() == christmasEvent.Planet)
                                {
                                    MainFrontController.Instance.EnterMapAni(true);
                                }
                                else
                                {
                                    Assets.Scripts.Data.LocalDynamicData.GetInstance().CurrentLevel = christmasEvent.Planet + 1;
                                    MainFrontController.Instance.EnterMapAni(false);
                                }
                                Assets.PeltaLor.Analysis.EventTracker.Instance().Add("ButtonClick", "BtnGo").Add("Planet", "" + christmasEvent.Planet).LogEvent("HolidayBaoard");
                            });

                            //reset
                            item.transform.Find("Button_reset").GetComponent<Button>().onClick.RemoveAllListeners();
                            // The lambda captures this row's event and festival record, so the
                            // reset acts on the right slot.
                            item.transform.Find("Button_reset").GetComponent<Button>().onClick.AddListener(() => ResetFestival(christmasEvent, festival));

                        }
                        else
                        {
                            grayItem[i].SetActive(true);
                            item.transform.Find("Button_go").gameObject.SetActive(false);
                        }
                        // When every state entry is nonzero, the reset layout overrides the go and
                        // gray settings chosen just above, and the progress text is hidden.
                        if (successCount == state.Length)
                        {
                            item.transform.Find("Button_reset").gameObject.SetActive(true);
                            item.transform.Find("Button_go").gameObject.SetActive(false);
                            grayItem[i].SetActive(false);
                            item.transform.Find("Text_process").gameObject.SetActive(false);
                            if (resetBg != null && resetBg.Count > i && resetBg[i] != null)
                            {
                                resetBg[i].SetActive(true);
                            }
                        }
                        else
                        {
                            if (resetBg != null && resetBg.Count > i && resetBg[i] != null)
                            {
                                resetBg[i].SetActive(false);
                            }
                        }
                    }
                }

            }
            // The icon reflects the freshly counted unopened rewards.
            MainFrontController.Instance.ShowHolidayIcon(giftCount > 0);
        }

        /// <summary>
        /// Waits waitTime whole seconds, then loops the lit tree animation for the tree mapped
        /// through toolIds.
        /// </summary>
        IEnumerator WaitLightTree(int index, int waitTime)
        {
            yield return new WaitForSeconds(waitTime * 1f);
            treeAnimations[toolIds[index]].state.SetAnimation(0, "W" + (toolIds[index] + 1), true);
        }

        IEnumerator WaitLightBox(int index, int waitTime)
        {
            yield return new WaitForSeconds(waitTime * 1f);
            // The box keeps the event index, so it plays "Box1" to "Box4" directly.
            boxAnimations[index].state.SetAnimation(0, "Box" + (index + 1), true);
        }

        //开启宝箱
        private void OpenBox(int index)
        {
            ChristmasEvent christmasEvent = christmasEvents[index];
            Festival festival = DynamicData.GetInstance().GetFestivalByPlanet(christmasEvent.Planet);
            int toolNum = DynamicData.GetInstance().GetItemData(christmasEvent.ToolID).Count;
            // The condition is checked again against stored data, so a button left active cannot
            // claim a reward that is already finished or not yet earned.
            if (toolNum >= christmasEvent.NeedToolNum && festival.IsFinish == 0)
            {
                string[] rewardId = christmasEvent.RewardID.Split('|');
                string[] rewardNum = christmasEvent.RewardNum.Split('|');
                Assets.Scripts.Utils.ClaimUtil.ClaimRewards(rewardId, rewardNum, "Holiday", transform, null);
                festival.IsFinish = 1;
                DynamicData.GetInstance().UpdateFestival(festival);
                boxAnimations[index].state.SetAnimation(0, "Box" + (index + 1) + "_open", false);
                // The half-second delay lets the box-open animation start before the bonus-gift
                // check runs; a check still pending from an earlier box is replaced by this one.
                StopCoroutine("AfterOpenBox");
                StartCoroutine("AfterOpenBox");

                // Decremented only when a reward was actually claimed; the icon update below runs
                // either way.
                giftCount--;
            }
            MainFrontController.Instance.ShowHolidayIcon(giftCount > 0);
        }

        IEnumerator AfterOpenBox()
        {
            yield return new WaitForSeconds(0.5f);
            GetSantaGift();
        }

        /// <summary>
        /// Called when the board opens and again after each box opens. The bonus also needs
        /// GainFestivalGifts to report true and a Santa event to exist in static data.
        /// </summary>
        private void GetSantaGift()
        {
            var santa = DynamicData.GetInstance().GetItemData(Constants.ITEM_SANTA);
            // The bonus gift is granted only while the Santa item (ITEM_SANTA) has a count of zero; SantaBox
            // later sets that count to 1, so the gift comes at most once.
            if (DynamicData.GetInstance().GainFestivalGifts() && santa != null && santa.Count == 0)
            {
                ChristmasEvent santaEvents = StaticData.GetInstance().GetChristmasEventSanta();
                if (santaEvents != null)
                {
                    santaAnimation.state.SetAnimation(0, "Santa_2in", false);
                    StartCoroutine(SantaBox(santaEvents));
                }
            }
        }

        /// <summary>
        /// The 3.5 s wait lets the entry animation play before the open animation. The reward is
        /// claimed, and the Santa object is hidden 4 s later by HideSanta.
        /// </summary>
        IEnumerator SantaBox(ChristmasEvent santaEvents)
        {
            yield return new WaitForSeconds(3.5f);
            santaAnimation.state.SetAnimation(0, "Santa_4open", false);
            StartCoroutine(HideSanta());
            string[] rewardId = santaEvents.RewardID.Split('|');
            string[] rewardNum = santaEvents.RewardNum.Split('|');
            Assets.Scripts.Utils.ClaimUtil.ClaimRewards(rewardId, rewardNum, "Santa", transform, null);
            DynamicData.GetInstance().UpdateItemData(Constants.ITEM_SANTA, 1, true);

            //stop santa reset
            MainFrontController.Instance.StopFestReset();
        }

        IEnumerator HideSanta()
        {
            yield return new WaitForSeconds(4f);
            santaAnimation.gameObject.SetActive(false);
        }

        //尝试去刷新道具
        private void ResetFestival(ChristmasEvent christmasEvent, Festival festival)
        {
            // Resets are allowed only between the saved start and end timestamps, ends included;
            // outside that window, or without config, the click does nothing.
            if (festConfig == null)
            {
                return;
            }
            long startTime = Int64.Parse(festConfig.StartTime);
            long endTime = Int64.Parse(festConfig.EndTime);
            long now = Assets.Scripts.Utils.TimeUtil.GetTimeStamp();
            if (now >= startTime && now <= endTime)
            {
                // When ResetHintShow is 1 the confirm popup is skipped and the reset happens
                // straight away, but only if the cost currency is gold (ITEM_GOLD).
                if (Assets.Scripts.Data.LocalDynamicData.GetInstance().ResetHintShow == 1)
                {
                    if (christmasEvent.ResetCostCur == Constants.ITEM_GOLD)
                    {
                        if (Player.Instance.Gold >= christmasEvent.ResetCost)
                        {
                            RefreshProps(christmasEvent, festival);
                        }
                        else
                        {
                            MainFrontController.Instance.PopNeedGold();
                            Assets.PeltaLor.Analysis.EventTracker.Instance().Add("ButtonClick", "ResetFestival").Add("Status", "PopNeedGold").LogEvent("HolidayBaoard");
                        }
                    }
                }
                else
                {
                    // The popup gets RefreshProps as its callback, so confirming it runs the same
                    // refresh as the direct path.
                    MainFrontController.Instance.PopResetWind(christmasEvent, festival, RefreshProps);
                }
            }
        }

        /// <summary>
        /// 刷新道具
        /// </summary>
        /// <param name="christmasEvent"></param>
        /// <param name="festival"></param>
        private void RefreshProps(ChristmasEvent christmasEvent, Festival festival)
        {
            // Gold is taken here with no balance check of its own; the direct path in
            // ResetFestival checks the balance before calling. After the data reset, the panel and
            // the map are rebuilt so they show the new tool counts.
            Assets.PeltaLor.Analysis.EventTracker.Instance().Add("ButtonClick", "ResetFestival").Add("Status", "RefreshProps").LogEvent("HolidayBaoard");

            //扣金币
            Player.Instance.Gold -= christmasEvent.ResetCost;
            //刷新道具
            DynamicData.GetInstance().ResetFestival(christmasEvent, festival);
            InitTaskPanel();

            //刷新主界面
            MainFrontController.Instance.RefreshMapProps();
        }

        /// <summary>
        /// Logs the close, plays the click sound and hides the window, then runs the callback given
        /// to Init, if any.
        /// </summary>
        private void OnCloseClick()
        {
            Assets.PeltaLor.Analysis.EventTracker.Instance().Add("ButtonClick", "HolidayClose").LogEvent("HolidayBaoard");

            AudioManager.Instance.PlaySound(AudioName.BTNClick);
            PopWinManager.Instance.HideWind(gameObject, false);

            if (closeCallback != null)
            {
                closeCallback();
            }
        }

    }
}
