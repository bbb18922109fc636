/*
 * Drives the in-game HUD drawn above the cards: a countdown clock, a score counter with three star
 * meters, the bottom and right prop buttons, a flying score effect and a reward strip shown at the
 * start of the game. Awake caches "UIAboveTheCard", and almost every later lookup is a Find
 * relative to it. Each area has its own Init method that caches child references, and the Reset,
 * Show and Use methods of that area depend on those cached references, so the matching Init must
 * run first. Init stores the CardHandle, which button clicks, timer expiry and reward delivery
 * call back into. StartCountdown waits for the score panel's slide, so InitScore must run before
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using Framework.Tools;
using static Framework.Tools.TimeUtility;
using Framework.SQLite3;
using Assets.Scripts.define;

namespace Card.UI
{
    public class MainUI : MonoBehaviour
    {
        private Transform trans;
        /// <summary>
        /// Root for nearly every Find path in this class; the flying-score lookups and the guide
        /// overlay use other roots.
        /// </summary>
        private Transform aboveTheCard;
        /// <summary>
        /// Gameplay controller that receives prop use, the time-up game over, reward cards and the
        /// card-count events.
        /// </summary>
        private CardHandle handle;

        /// <summary>
        /// Sprite for the player's current card back; ShowReward puts it on card rewards and
        /// OnCardBackChanged swaps it on any slot already holding one.
        /// </summary>
        private Sprite cardBackSprite;
        /// <summary>
        /// Ice effect prefab, loaded on the first freeze and kept for later ones.
        /// </summary>
        private UnityEngine.Object iceObj;

        private GameObject timerGo;
        private GameObject timerGlow;
        /// <summary>
        /// Ice effect instance created under the timer on the first freeze; later freezes only
        /// toggle it.
        /// </summary>
        private GameObject iceGo;
        private Image timerImg;
        private Text timerText;
        private Text addTimeText;
        /// <summary>
        /// Fill colour of the clock. The countdown tick changes its red and green parts, and
        /// InitTimer resets it to pure green.
        /// </summary>
        private Color timerColor;
        /// <summary>
        /// Non-null only while a countdown runs. Pause, Resume, AddTime and StopTime choose their
        /// path by checking it.
        /// </summary>
        private HourMeter hourMeter;
        /// <summary>
        /// Set only when the level uses a timer, so ResetTimer never touches timer references the
        /// level did not cache.
        /// </summary>
        private bool isTimerInited = false;

        private bool isScoreInited = false;
        private Transform scoreTrans;
        private Text scoreText;

        private Image starImg0;
        private Image starImg1;
        private Image starImg2;

        private Animator starAnim0;
        private Animator starAnim1;
        private Animator starAnim2;

        /// <summary>
        /// Latest score passed to ChangeScore; the counting coroutines move displayScore toward it.
        /// </summary>
        private int trueScore;
        /// <summary>
        /// Score currently shown in the text and used to fill the star masks.
        /// </summary>
        private int displayScore;
        /// <summary>
        /// Star thresholds. DisplayScore divides by their differences, so they are expected to rise
        /// strictly from star 0 to star 2.
        /// </summary>
        private int StarScore0;
        private int StarScore1;
        private int StarScore2;
        /// <summary>
        /// These two flags stop a second coroutine of the same direction from starting. The running
        /// one rereads trueScore on every step, so later changes are still reached.
        /// </summary>
        private bool isAddScoreAnimPlaying = false;
        private bool isSubScoreAnimPlaying = false;
        /// <summary>
        /// True until the third star is reached, so its sound and animation fire once per round;
        /// InitScore and ResetScore set it back.
        /// </summary>
        private bool isThreeStarFirstUnlocked = false;
        private bool isPropsInited = false;
        private Transform propsRoot;
        /// <summary>
        /// Prop entries keyed by item id. PropItem is a struct, so a changed copy must be written
        /// back into the dictionary to take effect.
        /// </summary>
        private Dictionary<int, PropItem> propDict;
        /// <summary>
        /// UI references and usage state of one prop button. Entries for the bottom props fill only
        /// NumText.
        /// </summary>
        private struct PropItem
        {
            public Transform BtnItem;
            public Animator Anim;
            public GameObject AddGo;
            public GameObject CountGo;
            public GameObject ShadowGo;
            public Text NumText;
            /// <summary>
            /// True while the prop can still be used this round; a successful use sets it false and
            /// shows the shadow.
            /// </summary>
            public bool IsNotUsed;
            public PropItem(Transform InBtnItem, Animator InAnim, GameObject InAddGo, GameObject InCountGo, GameObject InShadowGo, Text InNumText, bool InIsNotUsed)
            {
                BtnItem = InBtnItem;
                Anim = InAnim;
                AddGo = InAddGo;
                CountGo = InCountGo;
                ShadowGo = InShadowGo;
                NumText = InNumText;
                IsNotUsed = InIsNotUsed;
            }
        }
        /// <summary>
        /// Prop id strings the right panel was last built from; InitRightProps compares against it
        /// to decide between rebuilding and reusing.
        /// </summary>
        private string[] propStrs;
        /// <summary>
        /// Parsed prop ids in the order their buttons were created; this is the order used for
        /// reset and auto-use.
        /// </summary>
        private int[] propInts;
        private bool isRabbitInited;
        private bool isLaserGunInited;
        private Animator rabbitAnim;
        private Animator laserGunAnim;
        /// <summary>
        /// Latest counts from the handle's events, kept so that when both triggers are set each
        /// event can check the other side too.
        /// </summary>
        private int upCardCount;
        private int subCardCount;

        private bool isAnimInited = false;
        /// <summary>
        /// Canvas-local start and end of the flying score. InitFlyScoreAnim makes the end's y
        /// relative to the start.
        /// </summary>
        private Vector2 flyScoreStartPos;
        private Vector2 flyScoreEndPos;
        /// <summary>
        /// The two random middle control points of the flying score path, picked anew on every
        /// ShowScoreAnim.
        /// </summary>
        private Vector3 flyPos1;
        private Vector3 flyPos2;

        private Transform rewardTrans;
        private Transform rewardTipParent;
        private Transform rewardBgParent;
        private UnityEngine.Object tipBgObj;
        private UnityEngine.Object redTipObj;
        private UnityEngine.Object blackTipObj;
        private Text rewardCountText;
        /// <summary>
        /// Four reward slots used as a ring: three visible, one waiting behind. startIndex marks
        /// the front slot.
        /// </summary>
        private Transform[] rewardParent;
        /// <summary>
        /// Reward prefabs indexed by reward type minus one: gold, card, wild.
        /// </summary>
        private UnityEngine.Object[] rewardObj;
        /// <summary>
        /// Suit tips in the order they were added, so SubRewardTip removes the newest first.
        /// </summary>
        private Stack<GameObject> tipStack;
        /// <summary>
        /// Index 0 is the front slot at full scale. Higher indices sit further up-right and
        /// smaller, and index 3 is the hidden parking spot.
        /// </summary>
        private Vector3[] rewardPos;
        private Vector3[] rewardScale;
        private Animator rewardAnim;
        /// <summary>
        /// 1 means the slots are empty and the next ShowReward fills them; 2 means they are filled
        /// and the next call rotates them. ResetReward sets it back to 1.
        /// </summary>
        private int rewardState;
        /// <summary>
        /// Ring index of the slot currently at the front; it advances modulo 4 on each rotation.
        /// </summary>
        private int startIndex = 0;

        void Awake()
        {
            // Cached here so every Init method can search under the HUD root whatever order they
            // run in.
            trans = transform;
            aboveTheCard = trans.Find("UIAboveTheCard");
        }

        public void Init(CardHandle InHandle)
        {
            // Passes the current card back straight in, because the subscription made in OnEnable
            // fires only on later changes.
            handle = InHandle;
            OnCardBackChanged(null, Player.Instance.CardBack);
        }

        #region 时钟相关

        void OnEnable()
        {
            // Listen for card-back changes only while enabled, and unsubscribe on disable so a
            // disabled HUD gets no callbacks.
            Player.Instance.Register(PlayerEnum.CardBack, OnCardBackChanged);
        }

        void OnDisable()
        {
            Player.Instance.UnRegister(PlayerEnum.CardBack, OnCardBackChanged);
        }

        void OnCardBackChanged(object InOld, object InNew)
        {
            // The new value comes in as object, so it is converted to an item id whose icon name
            // forms the resource path.
            cardBackSprite = Resources.Load<Sprite>("Texture/Card/" + StaticData.GetInstance().GetItemById(Convert.ToInt32(InNew)).Icon);
            // rewardParent is null until InitReward runs. After that, any of the four slots with a
            // child named "CardBack" (the name ShowReward gives card rewards) gets the new sprite.
            if (rewardParent != null)
            {
                Transform cardBackTrans;
                for (int i = 0; i < 4; i++)
                {
                    cardBackTrans = rewardParent[i].Find("CardBack");
                    if (null != cardBackTrans)
                    {
                        cardBackTrans.GetComponentInChildren<Image>().sprite = cardBackSprite;
                    }
                }
            }
        }

        /// <summary>
        /// World position of the clock icon, set by InitTimer.
        /// </summary>
        public Vector3 ClockPos
        {
            get;
            private set;
        }

        /// <summary>
        /// Seconds left, as last seen. Set on each tick, by Pause and StopTime, and raised by
        /// AddTime when no countdown is running.
        /// </summary>
        public int LeftTime
        {
            get;
            private set;
        }

        /// <summary>
        /// With a timer, caches the clock's parts and resets its colour to green. Without one, only
        /// hides the panel and leaves isTimerInited false, so ResetTimer skips it.
        /// </summary>
        public void InitTimer(bool InIsNeedTimer)
        {
            if (InIsNeedTimer)
            {
                isTimerInited = true;
                Transform panelParent = aboveTheCard.Find("TopCenter/Time");
                timerGo = panelParent.gameObject;
                timerGlow = panelParent.Find("TimerGlow").gameObject;
                timerImg = panelParent.Find("Image").GetComponent<Image>();
                timerText = panelParent.Find("Text").GetComponent<Text>();
                addTimeText = panelParent.Find("AddTime").GetComponent<Text>();
                ClockPos = panelParent.Find("Clock").position;
                timerColor = new Color(0, 1, 0);
            }
            else
            {
                isTimerInited = false;
                timerGo = aboveTheCard.Find("TopCenter/Time").gameObject;
                if (null != timerGo && timerGo.activeSelf)
                {
                    timerGo.SetActive(false);
                }
            }
        }

        /// <summary>
        /// 重置计时器
        /// </summary>
        public void ResetTimer()
        {
            // Stops and drops any running meter, hides the panel, glow and ice, and restores a
            // full dial that reads 00:00 in the current timerColor.
            if (isTimerInited)
            {
                if (hourMeter != null)
                {
                    hourMeter.Stop();
                    hourMeter = null;
                }

                if (timerGo.activeSelf)
                {
                    timerGo.SetActive(false);
                }

                if (timerGlow.activeSelf)
                {
                    timerGlow.SetActive(false);
                }

                if (null != iceGo)
                {
                    iceGo.SetActive(false);
                }
                timerImg.fillAmount = 1;
                timerImg.color = timerColor;
                timerText.text = "00:00";
            }
        }

        /// <summary>
        /// 开始倒计时
        /// </summary>
        /// <param name="InLevelTime">开始时剩余时间</param>
        public void StartCountdown(int InLevelTime, int InLeftTime = 0)
        {
            // Everything waits until the score panel finishes its 0.5 s slide, so InitScore and
            // InitTimer must both have run.
            PlayMoveScoreAnim(() =>
                {
                    if (!timerGo.activeSelf)
                    {
                        timerGo.SetActive(true);
                    }
                    float totalTime = InLevelTime;
                    // timeState works out to 2*time/total. For a 100 s level: at 80 s it is 1.6,
                    // giving r 0.4 and g 1 (mostly green); at 30 s it is 0.6, giving r 1 and g
                    // 0.6. The colour goes from green through yellow at half time to red.
                    float colorTime = 2f / totalTime;
                    float timeState;
                    bool timerGlowState = false;

                    if (timerGlow.activeSelf)
                    {
                        timerGlow.SetActive(false);
                    }
                    // A non-zero InLeftTime resumes from that value; 0 starts from the full level
                    // time.
                    hourMeter = new HourMeter(this, InLeftTime == 0 ? InLevelTime : InLeftTime, TimeType.mmss, (time, timeStr) =>
                    {
                        LeftTime = time;
                        // Above 10 s the gradient applies and any glow is turned off. At 10 s or
                        // less, green is cleared and the glow shown once; timerGlowState makes
                        // later ticks skip this.
                        if (time > 10)
                        {
                            timeState = colorTime * time;
                            if (timeState > 1f)
                            {
                                timerColor.r = 2 - timeState;
                                timerColor.g = 1f;
                            }
                            else
                            {
                                timerColor.r = 1f;
                                timerColor.g = timeState;
                            }
                            if (timerGlowState)
                            {
                                timerGlow.SetActive(false);
                                timerGlowState = false;
                            }
                        }
                        else if (!timerGlowState)
                        {
                            timerColor.g = 0;
                            timerGlow.SetActive(true);
                            timerGlowState = true;
                        }
                        // totalTime is a float, so the fill is a fraction, e.g. 45 of 60 gives
                        // 0.75.
                        timerImg.fillAmount = time / totalTime;
                        timerText.text = timeStr;
                        timerImg.color = timerColor;
                    }, () =>
                    {
                        // When the meter runs out, the handle's game-over coroutine runs on this
                        // component with the time-up reason.
                        StartCoroutine(handle.GameOverEnumerator(false, Constants.QuitWind.TimeUp));
                    });
                });
        }

        /// <summary>
        /// Returns the seconds left. With no meter it returns the last known LeftTime unchanged.
        /// </summary>
        public int Pause()
        {
            if (hourMeter != null)
            {
                LeftTime = hourMeter.Pause();
            }
            return LeftTime;
        }

        public void Resume()
        {
            if (hourMeter != null)
            {
                hourMeter.Resume();
            }
        }

        /// <summary>
        /// 增加时间
        /// </summary>
        /// <param name="InDelta">增加量</param>
        /// <param name="InLeftTime">当前剩余时间</param>
        public int AddTime(int InDelta, int InLeftTime, int InLevelTime)
        {
            // With no running meter (for example before the countdown starts), adds to the given
            // time and redraws directly: delta 15, left 20, level 60 shows 35 with fill 35/60.
            // With a meter, the meter's own new time is returned.
            int leftTime;
            if (hourMeter == null)
            {
                leftTime = InDelta + InLeftTime;
                LeftTime += InDelta;
                ShowTime(leftTime, InLevelTime);
            }
            else
            {
                leftTime = hourMeter.AddTime(InDelta);
            }
            return leftTime;
        }

        /// <summary>
        /// Drops the meter after stopping it, so later Pause, Resume and AddTime calls take their
        /// no-meter paths.
        /// </summary>
        public int StopTime()
        {
            if (hourMeter != null)
            {
                LeftTime = hourMeter.Stop();
                hourMeter = null;
            }
            return LeftTime;
        }

        /// <summary>
        /// The sound plays on every activation. The effect is created under the timer only once,
        /// then reused, and the low-time glow is hidden while frozen.
        /// </summary>
        public void SetIceTimerActive(bool InActive)
        {
            if (InActive)
            {
                MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.TimeFreezer);
                if (null == iceGo)
                {
                    if (null == iceObj)
                    {
                        iceObj = Resources.Load(@"dralelor/Prefab/FX_ice_time");
                    }
                    iceGo = UGUITools.AddChild(iceObj, timerGo);
                }
                else if (!iceGo.activeSelf)
                {
                    iceGo.SetActive(true);
                }

                if (timerGlow.activeSelf)
                {
                    timerGlow.SetActive(false);
                }
            }
            else if (null != iceGo && iceGo.activeSelf)
            {
                iceGo.SetActive(false);
            }
        }

        /// <summary>
        /// Redraws the dial without a meter. InTotalTime is a float, so 30 of 60 gives a fill of
        /// 0.5.
        /// </summary>
        public void ShowTime(int InTime, float InTotalTime)
        {
            timerImg.fillAmount = InTime / InTotalTime;
            timerText.text = TimeUtility.ConvertTimeFormat(InTime, TimeType.mmss);
            timerImg.color = timerColor;
        }

        /// <summary>
        /// Each call makes the label opaque white again, then after 0.5 s fades its alpha to zero
        /// over another 0.5 s.
        /// </summary>
        public void DisplayAddTime(int InAddTime)
        {
            addTimeText.text = "+" + InAddTime + "s";
            addTimeText.color = Color.white;

            TimeUtility.Timer(this, 0.5f, () =>
            {
                addTimeText.DOColor(new Color(1, 1, 1, 0), 0.5f);
            });
        }
        #endregion

        #region 分数相关

        // 初始化分数面板
        public void InitScore(params int[] InStarScore)
        {
            // Marks the score panel ready so ResetScore may use the cached references.
            isScoreInited = true;
            scoreTrans = aboveTheCard.Find("TopCenter/Score");
            scoreText = scoreTrans.Find("ScoreText").GetComponent<Text>();

            //初始化左星星
            starImg0 = scoreTrans.Find("Star/0/Mask").GetComponent<Image>();
            starAnim0 = scoreTrans.Find("Star/0").GetComponent<Animator>();
            //初始化中星星
            starImg1 = scoreTrans.Find("Star/1/Mask").GetComponent<Image>();
            starAnim1 = scoreTrans.Find("Star/1").GetComponent<Animator>();
            //初始化右星星
            starImg2 = scoreTrans.Find("Star/2/Mask").GetComponent<Image>();
            starAnim2 = scoreTrans.Find("Star/2").GetComponent<Animator>();

            // With fewer than three values the previous thresholds stay in effect.
            if (InStarScore != null && InStarScore.Length > 2)
            {
                StarScore0 = InStarScore[0];
                StarScore1 = InStarScore[1];
                StarScore2 = InStarScore[2];
            }

            scoreText.text = "0";
            trueScore = 0;
            displayScore = 0;
            isThreeStarFirstUnlocked = true;
        }

        // 重置分数
        public void ResetScore()
        {
            if (isScoreInited)
            {
                // Moves the panel back to y 122, the place PlayMoveScoreAnim slides it down from
                // to 56.
                scoreTrans.localPosition = new Vector3(0, 122, 0);
                scoreText.text = "0";
                starImg0.fillAmount = 0;
                starImg1.fillAmount = 0;
                starImg2.fillAmount = 0;
                trueScore = 0;
                displayScore = 0;
                isThreeStarFirstUnlocked = true;
            }
        }

        // 改变分数
        public void ChangeScore(int InScore)
        {
            // Direction comes from comparing with the previous target. An equal score takes the
            // subtract path, which only snaps the display.
            bool isAdd = InScore > trueScore;
            trueScore = InScore;
            if (isAdd)
            {
                if (!isAddScoreAnimPlaying)
                {
                    StartCoroutine(AddScoreEnumerator());
                }
            }
            else if (!isSubScoreAnimPlaying)
            {
                StartCoroutine(SubScoreEnumerator());
            }
        }

        /// <summary>
        /// Counts up 7 every 0.01 s while the gap is over 7, then snaps. With display 0 and target
        /// 20 it shows 7, 14, then 20.
        /// </summary>
        IEnumerator AddScoreEnumerator()
        {
            isAddScoreAnimPlaying = true;
            int step = 7;
            WaitForSeconds wait = new WaitForSeconds(0.01f);
            while (trueScore - displayScore > step)
            {
                displayScore += step;
                DisplayScore(displayScore);
                yield return wait;
            }
            displayScore = trueScore;
            DisplayScore(displayScore);
            isAddScoreAnimPlaying = false;
        }

        /// <summary>
        /// Same as counting up, but down in steps of 5; from 50 to 38 it shows 45, 40, then 38.
        /// </summary>
        IEnumerator SubScoreEnumerator()
        {
            isSubScoreAnimPlaying = true;
            int step = 5;
            WaitForSeconds wait = new WaitForSeconds(0.01f);
            while (displayScore - trueScore > step)
            {
                displayScore -= step;
                DisplayScore(displayScore);
                yield return wait;
            }
            displayScore = trueScore;
            DisplayScore(displayScore);
            isSubScoreAnimPlaying = false;
        }

        /// <summary>
        /// Picks the band the score falls in. With thresholds 100, 200 and 300, a score of 150
        /// fills star 0 and half of star 1. An empty mask on the next star marks the moment the
        /// band is entered, which plays that star's sound once.
        /// </summary>
        void DisplayScore(int InScore)
        {
            scoreText.text = InScore.ToString();
            // Below the first threshold only star 0 fills partly, and its finished animation is
            // turned off in case the score dropped.
            if (InScore < StarScore0)
            {
                starImg0.fillAmount = InScore / (StarScore0 * 1f);
                starImg1.fillAmount = 0;
                starImg2.fillAmount = 0;
                if (starAnim0.GetBool("isStarPlay"))
                {
                    starAnim0.SetBool("isStarPlay", false);
                }
            }
            else if (InScore < StarScore1)
            {
                if (starImg1.fillAmount == 0)
                {
                    MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.Star1);
                    starAnim0.SetBool("isStarPlay", true);
                }
                starImg0.fillAmount = 1;
                starImg1.fillAmount = (InScore - StarScore0) / ((StarScore1 - StarScore0) * 1f);
                starImg2.fillAmount = 0;
                if (starAnim1.GetBool("isStarPlay"))
                {
                    starAnim1.SetBool("isStarPlay", false);
                }
            }
            else if (InScore < StarScore2)
            {
                if (starImg2.fillAmount == 0)
                {
                    MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.Star2);
                    starAnim1.SetBool("isStarPlay", true);
                }
                starImg0.fillAmount = 1;
                starImg1.fillAmount = 1;
                starImg2.fillAmount = (InScore - StarScore1) / ((StarScore2 - StarScore1) * 1f);
                if (starAnim2.GetBool("isStarPlay"))
                {
                    starAnim2.SetBool("isStarPlay", false);
                }
            }
            else  if(isThreeStarFirstUnlocked)
            {
                MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.Star3);
                starAnim2.SetBool("isStarPlay", true); 
                isThreeStarFirstUnlocked = false;
            }
        }

        /// <summary>
        /// Slides the score panel to local y 56 in 0.5 s, then runs the callback.
        /// </summary>
        void PlayMoveScoreAnim(TweenCallback InTweenCallback)
        {
            scoreTrans.DOLocalMoveY(56, 0.5f).OnComplete(InTweenCallback);
        }

        #endregion
		
		#region 道具相关
        /// <summary>
        /// 初始化底部道具
        /// </summary>
        public void InitBottomProps(bool InIsInitRabbit, bool InIsInitLaserGun)
        {
            // Each bottom prop is created at most once in this component's life. They are named so
            // InitRightProps can find their "Count/Num" paths under RightBottom, so call this
            // before it.
            GameObject panelObj;
            if (InIsInitRabbit && !isRabbitInited)
            {
                isRabbitInited = true;
                Transform parent = aboveTheCard.Find("RightBottom");
                panelObj = UGUITools.AddChild(Resources.Load("FX/Prefab/RabbitJoker"), parent, new Vector3(211, -48), Vector3.one, Quaternion.identity, int.MaxValue);
                panelObj.name = "RabbitJoker";
                rabbitAnim = panelObj.GetComponent<Animator>();
            }
            if (InIsInitLaserGun && !isLaserGunInited)
            {
                isLaserGunInited = true;
                Transform parent = aboveTheCard.Find("RightBottom");
                panelObj = UGUITools.AddChild(Resources.Load("FX/Prefab/LaserGun"), parent, new Vector3(44, -48), Vector3.one, Quaternion.identity, int.MaxValue);
                panelObj.name = "LaserGun";
                laserGunAnim = panelObj.GetComponent<Animator>();
            }
        }

        /// <summary>
        /// A trigger of 0 means no limit on that side. Both 0 plays at once. One set plays while
        /// that count is at or under it. Both set need both counts at or under: with up 3 and sub
        /// 5, counts 2 and 7 give false, then sub 4 gives true.
        /// </summary>
        public void InitPropTrigger(int InUpCardTrigger, int InSubCardTrigger)
        {
            if (InUpCardTrigger == 0 && InSubCardTrigger == 0)
            {
                PlayPropTriggerAnim(true);
            }
            else if (InUpCardTrigger == 0)
            {
                handle.OnSubCardCountChange += (count) =>
                {
                    PlayPropTriggerAnim(InSubCardTrigger >= count);
                };
            }
            else if (InSubCardTrigger == 0)
            {
                handle.OnUpperCardCountChange += (count) =>
                {
                    PlayPropTriggerAnim(InUpCardTrigger >= count);
                };
            }
            else
            {
                handle.OnSubCardCountChange += (count) =>
                {
                    subCardCount = count;
                    // upCardCount stays 0 until the first upper-card event, so early sub-card
                    // events count the upper side as met.
                    if (InSubCardTrigger >= subCardCount && InUpCardTrigger >= upCardCount)
                    {
                        PlayPropTriggerAnim(true);
                    }
                    else
                    {
                        PlayPropTriggerAnim(false);
                    }
                };
                handle.OnUpperCardCountChange += (count) =>
                {
                    upCardCount = count;
                    if (InSubCardTrigger >= subCardCount && InUpCardTrigger >= upCardCount)
                    {
                        PlayPropTriggerAnim(true);
                    }
                    else
                    {
                        PlayPropTriggerAnim(false);
                    }
                };
            }
        }

        /// <summary>
        /// Sets AnimTrigger on each bottom prop that InitBottomProps created; props not created are
        /// skipped.
        /// </summary>
        void PlayPropTriggerAnim(bool InIsPlay)
        {
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                if (isRabbitInited)
                {
                    rabbitAnim.SetBool("AnimTrigger", InIsPlay);
                }
                if (isLaserGunInited)
                {
                    laserGunAnim.SetBool("AnimTrigger", InIsPlay);
                }
            }
            else
            {
                if (isRabbitInited)
                {
                    rabbitAnim.SetBool("AnimTrigger", InIsPlay);
                }
                if (isLaserGunInited)
                {
                    laserGunAnim.SetBool("AnimTrigger", InIsPlay);
                }
            }
        }

        /// <summary>
        /// Spawns the overlay and changes the stored count at once. After the first 3 s meter, a 1
        /// s window opens in which either a Mask click or the window's end finishes. btn.enabled
        /// ensures the callback runs once, with the rabbit and its anchor position.
        /// </summary>
        public void DisplayRabbitPorpAnim(UnityAction<Transform, Vector3> OnFinishedAction)
        {
            Transform panelParent = UGUITools.AddChild(Resources.Load<UnityEngine.Object>("FX/Prefab/RabbitJokerAnim"), aboveTheCard).transform;
            Button btn = panelParent.Find("Mask").GetComponent<Button>();
            Transform rabbit = panelParent.Find("RabbitJoker");
            DynamicData.GetInstance().UpdateItemCount(20300002, 1);

            new HourMeter(this, 3, () =>
            {
                HourMeter meter = new HourMeter(this, 1, () =>
                {
                    if (btn.enabled)
                    {
                        btn.enabled = false;
                        rabbit.GetComponent<Animator>().SetBool("IsPlay", false);
                        OnFinishedAction(rabbit, aboveTheCard.Find("Anchor/RabbitJokerAnchor").localPosition);
                    }
                });
                btn.onClick.AddListener(() =>
                {
                    meter.Stop();
                    btn.enabled = false;
                    rabbit.GetComponent<Animator>().SetBool("IsPlay", false);
                    OnFinishedAction(rabbit, aboveTheCard.Find("Anchor/RabbitJokerAnchor").localPosition);
                });
            });
        }

        /// <summary>
        /// Same flow as the rabbit animation, but with a 2 s lead-in and the laser gun's item and
        /// anchor.
        /// </summary>
        public void DisplayLaserGunPorpAnim(UnityAction<Transform, Vector3> OnFinishedAction)
        {
            Transform panelParent = UGUITools.AddChild(Resources.Load<UnityEngine.Object>("FX/Prefab/LaserGunAnim"), aboveTheCard).transform;
            Button btn = panelParent.Find("Mask").GetComponent<Button>();
            Transform laserGun = panelParent.Find("LaserGun");
            DynamicData.GetInstance().UpdateItemCount(20300001, 1);

            new HourMeter(this, 2, () =>
            {
                HourMeter meter = new HourMeter(this, 1, () =>
                {
                    if (btn.enabled)
                    {
                        btn.enabled = false;
                        laserGun.GetComponent<Animator>().SetBool("IsPlay", false);
                        OnFinishedAction(laserGun, aboveTheCard.Find("Anchor/LaserGunAnchor").localPosition);
                    }
                });
                btn.onClick.AddListener(() =>
                {
                    meter.Stop();
                    btn.enabled = false;
                    laserGun.GetComponent<Animator>().SetBool("IsPlay", false);
                    OnFinishedAction(laserGun, aboveTheCard.Find("Anchor/LaserGunAnchor").localPosition);
                });
            });
        }

        /// <summary>
        /// Same prop list as before: reuses the buttons, making each usable again without its
        /// shadow and replaying its animation, then auto-uses saved props. New list: clears old
        /// buttons, wires the bottom buttons, builds the right ones 0.2 s apart, may start the
        /// guide, then auto-uses saved props.
        /// </summary>
        public IEnumerator InitRightProps(bool InNeedShowGuide, string[] InProps, bool InIsShowRabbit, bool InIsShowLaserGun, Action InOnGuideFinishedAction)
        {
            isPropsInited = true;
            if (!Utility.IsStringArrayEqual(InProps, propStrs))
            {
                propsRoot = aboveTheCard.Find("RightCenter");
                // Old buttons exist only if a list was built before.
                if (propStrs != null)
                {
                    Utility.clearPanel(propsRoot);
                }
                propStrs = InProps;
            }
            else
            {
                // Each entry is a struct copy, so the changes are written back into the dictionary
                // at the end of the loop.
                int length = propInts.Length;
                for (int i = 0; i < length; i++)
                {
                    PropItem item = propDict[propInts[i]];
                    if (!item.IsNotUsed)
                    {
                        item.IsNotUsed = true;
                        item.ShadowGo.SetActive(false);
                    }
                    item.Anim.SetBool("IsPlay", true);
                    propDict[propInts[i]] = item;
                }

                for (int i = 0; i < length; i++)
                {
                    // Props whose saved row has a non-zero State are used again automatically, 0.5
                    // s apart.
                    PropInfo propInfo = SQLite3Utility.SelectOrInsertByID<PropInfo>(DynamicData.Handle, propInts[i]);
                    if (propInfo != null && propInfo.State != 0)
                    {
                        yield return new WaitForSeconds(0.5f);
                        UsePropByIndex(propInts[i]);
                    }
                }
                yield break;
            }

            // Rebuilt from scratch, so entries from an earlier list are dropped.
            propDict = new Dictionary<int, PropItem>(5);
            Transform propsParent = aboveTheCard.Find("RightBottom");
            if (InIsShowRabbit)
            {
                Text rabbitText = propsParent.Find("RabbitJoker/Count/Num").GetComponent<Text>();
                propsParent.Find("RabbitJoker/Count").gameObject.SetActive(true);
                rabbitText.text = DynamicData.GetInstance().GetItemData(20300002).Count.ToString();
                // Old listeners are removed first so a rebuild does not stack click handlers.
                propsParent.Find("RabbitJoker").GetComponent<Button>().onClick.RemoveAllListeners();
                propsParent.Find("RabbitJoker").GetComponent<Button>().onClick.AddListener(() =>
                {
                    // The rabbit button acts only when the handle allows it; the laser gun button
                    // has no such check.
                    if (handle.CanUseAlmightyCard())
                    {
                        // Reads the stored count on each click. A positive count is used,
                        // decremented, shown and saved. Zero opens the purchase and, once done,
                        // shows a count of 1.
                        int count = DynamicData.GetInstance().GetItemData(20300002).Count;
                        rabbitText.text = count.ToString();
                        string anTiaoStatus;
                        if (count > 0)
                        {
                            handle.UseAlmightyCard();
                            anTiaoStatus = "UserRabbitJoker";
                            rabbitText.text = (--count).ToString();
                            OnPropsCountChanged(20300002, count);
                            DynamicData.GetInstance().UpdateItemData(20300002, count, true);
                        }
                        else
                        {
                            anTiaoStatus = "PurchaseProps";
                            Assets.Scripts.UIController.MainFrontController.Instance.PurchaseProps(20300002, (int id) =>
                            {
                                OnPropsCountChanged(id, 1);
                            });
                        }
                        // Logs the click with whether it was a use or a purchase.
                        Assets.PeltaLor.Analysis.EventTracker.Instance()
                                    .Add("ButtonClick", "RabbitJoker")
                                    .Add("Status", anTiaoStatus)
                                    .LogEvent("Game");
                    }
                });
                // Only the label is filled in, so OnPropsCountChanged can update it; the
                // null-checks there handle the empty fields.
                propDict.Add(20300002, new PropItem(null, null, null, null, null, rabbitText, true));
            }
            if (InIsShowLaserGun)
            {
                Text laserGunText = propsParent.Find("LaserGun/Count/Num").GetComponent<Text>();
                propsParent.Find("LaserGun/Count").gameObject.SetActive(true);
                laserGunText.text = DynamicData.GetInstance().GetItemData(20300001).Count.ToString();
                propsParent.Find("LaserGun").GetComponent<Button>().onClick.RemoveAllListeners();
                propsParent.Find("LaserGun").GetComponent<Button>().onClick.AddListener(() =>
                {
                    int count = DynamicData.GetInstance().GetItemData(20300001).Count;
                    laserGunText.text = count.ToString();
                    string anTiaoStatus;
                    if (count > 0)
                    {
                        anTiaoStatus = "UserLaserGun";
                        handle.UseLaserGunProps(false);
                        laserGunText.text = (--count).ToString();
                        OnPropsCountChanged(20300001, count);
                        DynamicData.GetInstance().UpdateItemData(20300001, count, true);
                    }
                    else
                    {
                        anTiaoStatus = "PurchaseProps";
                        Assets.Scripts.UIController.MainFrontController.Instance.PurchaseProps(20300001, (int id) =>
                            {
                                OnPropsCountChanged(id, 1);
                            });
                    }
                    Assets.PeltaLor.Analysis.EventTracker.Instance()
                                .Add("ButtonClick", "LaserGun")
                                .Add("Status", anTiaoStatus)
                                .LogEvent("Game");
                });
                propDict.Add(20300001, new PropItem(null, null, null, null, null, laserGunText, true));
            }

            // Each id string goes through Convert.ToInt32, so a non-numeric entry throws
            // FormatException.
            int propLength = InProps.Length;
            propInts = new int[propLength];
            UnityEngine.Object propObject = Resources.Load<UnityEngine.Object>("Prefab/Card/PropBtn");
            for (int i = 0; i < propLength; i++)
            {
                int id = Convert.ToInt32(InProps[i]);
                propInts[i] = id;
                PropItem item = new PropItem();
                // Buttons stack down 200 units from y 250: index 0 at 250, 1 at 50, 2 at -150.
                item.BtnItem = UGUITools.AddChild(propObject, propsRoot, new Vector3(415, 250 - i * 200), Vector3.one, Quaternion.identity, int.MaxValue).transform;
                item.BtnItem.Find("Fontground").GetComponent<Image>().sprite = Resources.Load<Sprite>("Texture/UI/" + StaticData.GetInstance().GetItemById(id).Icon);
                item.Anim = item.BtnItem.GetComponent<Animator>();
                item.Anim.SetBool("IsPlay", true);
                // Staggers the buttons; each entry reaches propDict only after this wait.
                yield return new WaitForSeconds(0.2f);
                int count = DynamicData.GetInstance().GetItemData(id).Count;
                item.AddGo = item.BtnItem.Find("Add").gameObject;
                item.CountGo = item.BtnItem.Find("Count").gameObject;
                item.NumText = item.BtnItem.Find("Count/Num").GetComponent<Text>();
                item.NumText.text = count.ToString();
                item.ShadowGo = item.BtnItem.Find("Shadow").gameObject;
                item.IsNotUsed = true;
                // Shows the Add badge when the count is zero and the number badge otherwise.
                item.AddGo.SetActive(count == 0);
                item.CountGo.SetActive(count > 0);

                // Copies the entry at click time and writes it back, marked used with its shadow,
                // only on success. The label shows the count the handle reports either way.
                item.BtnItem.GetComponent<Button>().onClick.AddListener(() =>
                {
                    PropItem usedItem = propDict[id];
                    if (usedItem.IsNotUsed)
                    {
                        handle.UseProp(id, (isSucceed, propCount) =>
                        {
                            if (isSucceed)
                            {
                                usedItem.ShadowGo.SetActive(true);
                                usedItem.IsNotUsed = false;
                                propDict[id] = usedItem;
                            }
                            OnPropsCountChanged(id, propCount);
                        });
                    }
                });

                // The button is named after its id string.
                item.BtnItem.name = InProps[i];
                propDict.Add(id, item);
            }

            if (InNeedShowGuide)
            {
                // Runs alone so the auto-use below goes on at the same time. It guides the first
                // prop, so it needs at least one.
                StartCoroutine(ShowRightPropGuide(propInts[0], InOnGuideFinishedAction));
            }

            for (int i = 0; i < propInts.Length; i++)
            {
                PropInfo propInfo = SQLite3Utility.SelectOrInsertByID<PropInfo>(DynamicData.Handle, propInts[i]);
                if (propInfo != null && propInfo.State != 0)
                {
                    yield return new WaitForSeconds(0.5f);
                    UsePropByIndex(propInts[i]);
                }
            }
        }

        //右边道具引导
        public IEnumerator ShowRightPropGuide(int InID, Action InOnGuideFinishedAction)
        {
            // On TopCanvas: shows the icon, name and description, waits 2.5 s, hides the mask and
            // moves to the right-prop anchor in 0.5 s. Then it shows "+2", waits 1.33 s, grants 2
            // of the item, refreshes its button, destroys the overlay and calls the callback,
            // which must not be null.
            Transform propAnim = UGUITools.AddChild(Resources.Load("FX/Prefab/RightPropAnim"), GameObject.Find("TopCanvas").transform).transform;
            Item item = StaticData.GetInstance().GetItemById(InID);
            propAnim.Find("Tip_PropBtn/Fontground").GetComponent<Image>().sprite = Resources.Load<Sprite>("Texture/UI/" + StaticData.GetInstance().GetItemById(InID).Icon);
            propAnim.Find("Tip_PropBtn/Text").GetComponent<Text>().text = item.Name;
            propAnim.Find("Tip_PropBtn/Text2").GetComponent<Text>().text = item.Des;
            Animator anim = propAnim.Find("Tip_PropBtn").GetComponent<Animator>();
            yield return new WaitForSeconds(2.5f);
            anim.SetInteger("PropState", 1);
            propAnim.Find("Mask").gameObject.SetActive(false);
            anim.transform.DOLocalMove(aboveTheCard.Find("Anchor/RightPropAnchor").localPosition, 0.5f);
            yield return new WaitForSeconds(0.5f);
            var value = 2;
            propAnim.Find("Tip_PropBtn/Text3").GetComponent<Text>().text = "+" + value;
            anim.SetInteger("PropState", 2);
            yield return new WaitForSeconds(1.33f);
            DynamicData.GetInstance().UpdateItemCount(InID, value);
            OnPropsCountChanged(InID, DynamicData.GetInstance().GetItemData(InID).Count);
            UnityEngine.Object.DestroyImmediate(propAnim.gameObject);
            InOnGuideFinishedAction();
        }

        /// <summary>
        /// Takes an item id that must already be a key in propDict. With a stored count of zero it
        /// does nothing. Otherwise it uses the prop, marking it used only if the handle reports
        /// success.
        /// </summary>
        public void UsePropByIndex(int InPropID)
        {
            PropItem usedItem = propDict[InPropID];
            int count = DynamicData.GetInstance().GetItemData(InPropID).Count;
            if (count > 0)
            {
                handle.UseProp(InPropID, (isSucceed, propCount) =>
                {
                    if (isSucceed)
                    {
                        usedItem.ShadowGo.SetActive(true);
                        usedItem.IsNotUsed = false;
                        propDict[InPropID] = usedItem;
                    }
                    OnPropsCountChanged(InPropID, propCount);
                });
            }
        }

        /// <summary>
        /// Stops the button animations and refreshes each badge from the stored count. Usability
        /// and shadows stay as they are; the reuse path of InitRightProps restores them.
        /// </summary>
        public void ResetProps()
        {
            if (isPropsInited)
            { 
                int length = propInts.Length;
                int lastCount;
                PropItem item;
                for (int i = 0; i < length; i++)
                {
                    item = propDict[propInts[i]];
                    lastCount = DynamicData.GetInstance().GetItemData(propInts[i]).Count;
                    item.Anim.SetBool("IsPlay", false);
                    item.AddGo.SetActive(lastCount == 0);
                    item.NumText.text = lastCount.ToString();
                    item.CountGo.SetActive(lastCount > 0);
                }
            }
        }

        /// <summary>
        /// Ignores ids without an entry. The null-checks let label-only bottom-prop entries share
        /// this method.
        /// </summary>
        public void OnPropsCountChanged(int InPropID, int InCount)
        {
            PropItem item;
            if (propDict != null && propDict.TryGetValue(InPropID, out item))
            {
                if (null != item.AddGo)
                {
                    item.AddGo.SetActive(0 == InCount);
                }
                if (null != item.CountGo)
                {
                    item.CountGo.SetActive(InCount > 0);
                }
                if (null != item.NumText)
                {
                    item.NumText.text = InCount.ToString();
                }
            }
        }

        #endregion

        #region 计分动画
        /// <summary>
        /// Runs once. Converts the two marker positions to canvas-local coordinates; only y is made
        /// relative to the start, and x stays as converted.
        /// </summary>
        public void InitFlyScoreAnim()
        {
            if (!isAnimInited)
            {
                isAnimInited = true;

                Canvas canvas = trans.GetComponent<Canvas>();
                flyScoreStartPos = trans.Find("UIAboveTheCard/BottomCenter/ScoreEffectPos").TransformToCanvasLocalPosition(canvas);
                flyScoreEndPos = trans.Find("UIAboveTheCard/TopCenter/Score/ScoreEffectPos").TransformToCanvasLocalPosition(canvas);
                flyScoreEndPos.y -= flyScoreStartPos.y;
            }
        }

        public IEnumerator ShowScoreAnim()
        {
            // Reseeds Unity's generator with a value drawn from itself before picking control
            // points.
            UnityEngine.Random.InitState(UnityEngine.Random.Range(0, 1000));
            // Range(0, 3) gives 0, 1 or 2, so one call in three bends left. Both choices put one
            // point in the lower half and one in the upper.
            if (UnityEngine.Random.Range(0, 3) == 0)
            {
                flyPos1 = new Vector3(UnityEngine.Random.Range(-650, 0), UnityEngine.Random.Range(-410, 0));
                flyPos2 = new Vector3(UnityEngine.Random.Range(-650, 0), UnityEngine.Random.Range(0, 410));
            }
            else
            {
                flyPos1 = new Vector3(UnityEngine.Random.Range(0, 650), UnityEngine.Random.Range(-410, 0));
                flyPos2 = new Vector3(UnityEngine.Random.Range(0, 650), UnityEngine.Random.Range(0, 410));
            }
            // The effect comes from the card pool and goes back to it when the flight ends.
            CardPoolItem item = MonoSingleton<CardPools>.Instance.GetPoolItem(CardType.SubCardDisappearAnim);
            UGUITools.AddChild(item.GameObj, trans, flyScoreStartPos, Vector3.one, Quaternion.identity, int.MinValue);
            Transform root = item.Trans.Find("CardScore");

            if (null != root)
            {
                Animation anim = root.GetComponent<Animation>();
                anim.Play("cardscore");
                RectTransform target = root.Find("Target") as RectTransform;
                if (null != target)
                {
                    // Target is set to the stored end, which lies relative to the effect spawned
                    // at the start.
                    target.anchoredPosition = flyScoreEndPos;
                }

                // The fly particle leaves 0.3 s after the clip starts.
                yield return new WaitForSeconds(0.3f);
                Transform fly = root.Find("fly");

                if (null != fly)
                {
                    ParticleSystem ps = fly.GetComponent<ParticleSystem>();
                    // Follows the path CardUtility builds from the start, the two random points
                    // and the end, in 0.7 s. On completion it plays the score sound, resets the
                    // particle and returns the pooled item.
                    fly.DOLocalPath(CardUtility.CalculateThirdOrderBezierPath(10, new Vector3[] { flyScoreStartPos, flyPos1, flyPos2, flyScoreEndPos }), 0.7f).
                        OnComplete(() =>
                        {
                            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.Score);
                            fly.localPosition = Vector3.zero;
                            anim.Stop();
                            ps.Stop();
                            MonoSingleton<CardPools>.Instance.BackGameObject(item, null);
                        });
                    ps.Play();
                }
            }
        }

        #endregion

        #region 开局获得奖励

        /// <summary>
        /// Caches the reward strip, loads its prefabs, and puts the ring back in the empty state
        /// with slot 0 in front. From here on OnCardBackChanged can reskin the slots.
        /// </summary>
        public void InitReward()
        {
            rewardTrans = aboveTheCard.Find("TopRight/Reward");
            rewardTipParent = rewardTrans.Find("Left/Pos");
            rewardBgParent = rewardTrans.Find("Left/PosBg");
            tipBgObj = Resources.Load(@"Prefab/Card/RewardBg");
            redTipObj = Resources.Load(@"Prefab/Card/RedRewardTip");
            blackTipObj = Resources.Load(@"Prefab/Card/BlackRewardTip");

            Transform rewardBottomTrans = rewardTrans.Find("Bottom");
            rewardAnim = rewardBottomTrans.GetComponent<Animator>();
            rewardCountText = rewardBottomTrans.Find("Double").GetComponent<Text>();
            rewardParent = new Transform[] { rewardTrans.Find("Right/0"), rewardTrans.Find("Right/1"), rewardTrans.Find("Right/2"), rewardTrans.Find("Right/3") };
            rewardObj = new UnityEngine.Object[] { Resources.Load(@"Prefab/Card/RewardGold"), Resources.Load(@"Prefab/Card/RewardCard"), Resources.Load(@"Prefab/Card/RewardWild") };
            rewardPos = new Vector3[] { Vector3.zero, new Vector3(60, 20, 0), new Vector3(100, 50, 0), new Vector3(120, 80, 0) };
            rewardScale = new Vector3[] { Vector3.one, new Vector3(0.8f, 0.8f, 0.8f), new Vector3(0.6f, 0.6f, 0.6f), new Vector3(0.4f, 0.4f, 0.4f) };
            tipStack = new Stack<GameObject>();
            rewardState = 1;
            startIndex = 0;
        }

        /// <summary>
        /// The first call after init or reset fills slots 0 to 2 from InRewards[0..2]. Later calls
        /// rotate the ring and add only InRewards[2]. InRewards needs at least three entries, each
        /// from 1 to 3.
        /// </summary>
        public IEnumerator ShowReward(int InMaxCount, int[] InRewards)
        {
            if (rewardState == 1)
            {
                rewardTrans.DOLocalMove(new Vector3(-181, 110), 0.2f).SetEase(Ease.InQuart);
                yield return new WaitForSeconds(0.2f);

                // A reward type of 2 maps to index 1, the card prefab, which gets the current
                // card-back sprite.
                int index = InRewards[0] - 1;
                GameObject child = Instantiate(rewardObj[index]) as GameObject;
                if (index == 1)
                {
                    child.GetComponentInChildren<Image>().sprite = cardBackSprite;
                    child.name = "CardBack";
                }
                UGUITools.AddChild(child, rewardParent[0]);
                rewardParent[0].localScale = rewardScale[0];
                // The front slot flies in from slot 2's place through slot 1's, so the three
                // arrive staggered by 0.1 s.
                rewardParent[0].DOLocalPath(new Vector3[] { rewardPos[2], rewardPos[1], rewardPos[0] }, 0.3f);
                yield return new WaitForSeconds(0.1f);

                index = InRewards[1] - 1;
                child = Instantiate(rewardObj[index]) as GameObject;
                if (index == 1)
                {
                    child.GetComponentInChildren<Image>().sprite = cardBackSprite;
                    child.name = "CardBack";
                }
                UGUITools.AddChild(child, rewardParent[1]);
                rewardParent[1].localScale = rewardScale[1];
                rewardParent[1].DOLocalPath(new Vector3[] { rewardPos[2], rewardPos[1] }, 0.3f);
                yield return new WaitForSeconds(0.1f);

                index = InRewards[2] - 1;
                child = Instantiate(rewardObj[index]) as GameObject;
                if (index == 1)
                {
                    child.GetComponentInChildren<Image>().sprite = cardBackSprite;
                    child.name = "CardBack";
                }
                UGUITools.AddChild(child, rewardParent[1]);
                UGUITools.AddChild(child, rewardParent[2]);
                rewardParent[2].localScale = rewardScale[2];
                rewardParent[2].DOLocalMove(rewardPos[2], 0.3f);

                rewardState = 2;
                startIndex = 0;
            }
            else
            {
                // lastIndex is the slot hidden behind the three visible ones. With startIndex 0 it
                // is 3: slot 0 shrinks and parks at rewardPos[3], and slot 3 gets the new reward.
                int lastIndex = (startIndex + 3) % 4;
                int first = startIndex;

                rewardParent[first].DOScale(Vector3.zero, 0.2f).OnComplete(() =>
                    {
                        rewardParent[first].localPosition = rewardPos[3];
                    });


                // Removes the old reward first so a slot never holds more than one.
                if (rewardParent[lastIndex].childCount != 0)
                {
                    DestroyImmediate(rewardParent[lastIndex].GetChild(0).gameObject);
                }
                GameObject child = Instantiate(rewardObj[InRewards[2] - 1]) as GameObject;
                if (InRewards[2] - 1 == 1)
                {
                    child.GetComponentInChildren<Image>().sprite = cardBackSprite;
                    child.name = "CardBack";
                }
                UGUITools.AddChild(child, rewardParent[lastIndex]);

                // Advances the front, e.g. 0 to 1. Then slots 1, 2 and 3 move to places 0, 1 and 2
                // with scales 1, 0.8 and 0.6. Sibling indices 3, 2 and 1 draw the front slot last,
                // on top.
                startIndex = ++startIndex % 4;
                for (int i = 0; i < 3; i++)
                {
                    int index = (startIndex + i) % 4;
                    rewardParent[index].SetSiblingIndex(3 - i);
                    rewardParent[index].DOScale(rewardScale[i], 0.3f);
                    rewardParent[index].DOLocalMove(rewardPos[i], 0.3f);
                    yield return new WaitForSeconds(0.1f);
                }
            }
            // After the slots settle, the background tips are rebuilt: cleared, then InMaxCount
            // added 0.05 s apart.
            yield return new WaitForSeconds(0.2f);

            if (rewardBgParent.childCount != 0)
            {
                Utility.clearPanel(rewardBgParent);
            }
            for (int i = 0; i < InMaxCount; i++)
            {
                UGUITools.AddChild(tipBgObj, rewardBgParent);
                yield return new WaitForSeconds(0.05f);
            }
        }

        public void ResetReward()
        {
            // Only a filled strip is reset: it moves up to y 300, its slots return to full scale
            // at (180, 200) with their rewards removed, and the state goes back to 1.
            if (rewardState == 2)
            {
                rewardTrans.localPosition = new Vector3(-181, 300, 0);
                for (int i = 0; i < 4; i++)
                {
                    rewardParent[i].SetAsFirstSibling();
                    rewardParent[i].localScale = Vector3.one;
                    rewardParent[i].localPosition = new Vector3(180, 200, 0);
                    if (rewardParent[i].childCount != 0)
                    {
                        DestroyImmediate(rewardParent[i].GetChild(0).gameObject);
                    }
                }
                rewardState = 1;
            }
        }

        /// <summary>
        /// 清空提示
        /// </summary>
        public void ClearReward()
        {
            // Resets the animator, removes all tips and backgrounds, and empties the stack so no
            // destroyed tip is popped later.
            rewardAnim.SetInteger("State", 0);
            Utility.clearPanel(rewardTipParent);
            Utility.clearPanel(rewardBgParent);
            tipStack.Clear();
        }

        /// <summary>
        /// 增加花色提示
        /// </summary>
        /// <param name="InSuit">花色</param>
        public void AddRewardType(CardSuit InSuit)
        {
            // Suits before Spade get the red tip, and the rest get the black tip.
            tipStack.Push(UGUITools.AddChild(InSuit < CardSuit.Spade ? redTipObj : blackTipObj, rewardTipParent));
        }

        /// <summary>
        /// 减少花色提示
        /// </summary>
        public void SubRewardTip()
        {
            // Removes the newest tip; does nothing when none are left.
            if (tipStack.Count > 0)
            {
                DestroyImmediate(tipStack.Pop());
            }
        }

        /// <summary>
        /// 中断花色提示
        /// </summary>
        public void BreakRewardTip()
        {
            // Count is read first because each Pop lowers it.
            int count = tipStack.Count;
            for (int i = 0; i < count; i++)
            {
                DestroyImmediate(tipStack.Pop());
            }
        }

        /// <summary>
        /// 获取奖励
        /// </summary>
        /// <param name="InIsDouble">是否双倍</param>
        /// <param name="InType">奖励类型</param>
        /// <param name="InCount">奖励数量</param>
        public IEnumerator GetReward(bool InIsDouble, int InType, int InCount)
        {
            // Type 1 goes to gold here: a 0.2 s flash (state 1 if doubled, else 3), a particle
            // from the strip to the gold button, and the count added to Player.Gold. Other types
            // flash state 2 only when doubled, then go to the handle as cards.
            rewardCountText.text = "+" + InCount;
            if (InType == 1)
            {
                rewardAnim.SetInteger("State", InIsDouble ? 1 : 3);
                yield return new WaitForSeconds(0.2f);
                rewardAnim.SetInteger("State", 0);
                GameObject go = UGUITools.AddChild(Resources.Load(@"FX/Card/Effect"), trans);
                go.GetComponent<ParticleSystemMove>().Play(rewardTrans, GameObject.Find("CommonFront/Button_Gold").transform);
                Player.Instance.Gold += InCount;
            }
            else
            {
                if (InIsDouble)
                {
                    rewardAnim.SetInteger("State", 2);
                    yield return new WaitForSeconds(0.2f);
                    rewardAnim.SetInteger("State", 0);
                }

                // Waits for the handle to finish adding the cards before the shared cleanup below.
                yield return StartCoroutine(handle.AddRewardCard(InType, InCount, rewardTipParent.localPosition));
            }
            // Both paths end the same way: the handle refreshes its reward data, the tips are
            // cleared, and the handle processes its pending cards.
            handle.InitRewardUIData();
            ClearReward();
            handle.ProcessTmpCards();
        }

        #endregion
    }
}
