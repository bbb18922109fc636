/*
 * Runs one round of a card-matching level in Unity. It builds an upper layout, a face-down hand
 * pile and a main pile from a level asset, deals them with DOTween animations, and turns each
 * click into a match against the main pile's top card or a draw from the hand pile. Every card is
 * addressed by one index that is shared by allCardInfos, allNodes and poolItems; the dictionaries,
 * the main stack and the head and tail indices hold only those indices. Undo, extra cards and
 * props cost gold, and match streaks feed score, gold and streak bonuses. Two reference counters,
 * one for the click-blocking shadow and one for pausing, need every raise to be matched by a
 * lower. Start runs an optional guide and then InidScene, which wires the UI and calls InitData; a
 * round ends through GameOverEnumerator, which reports to GameOverCallback.
 */
#pragma warning disable 0618
#pragma warning disable 0649
using Assets.Scripts.Data;
using Assets.Scripts.define;
using Assets.Scripts.SDKController;
using Assets.Scripts.UIController;
using Card.Controller;
using Card.UI;
using DG.Tweening;
using Framework.Define;
using Framework.SQLite3;
using Framework.Tools;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 卡片控制器
/// </summary>
public class CardHandle : MonoBehaviour
{
    /// <summary>
    /// Set in OnEnable and cleared in OnDisable, so Instance is null whenever this component is
    /// disabled.
    /// </summary>
    private static CardHandle instance;

    /// <summary>
    /// 游戏结束回调
    /// 回调参数:bool 是否成功完成  score 当前分数  costoin 获得了多少个小金币
    /// </summary>
    public static System.Action<bool, int, int> GameOverCallback = null;
    /// <summary>
    /// Raised by SubUpperCard and AddUpperCard with the number of cards still in the upper layout,
    /// counting face-down ones.
    /// </summary>
    public System.Action<int> OnUpperCardCountChange;
    /// <summary>
    /// Raised by the usableCardNum setter with the new number of cards left in the hand pile.
    /// </summary>
    public System.Action<int> OnSubCardCountChange;
    /// <summary>
    /// Backing field of ContinueTime, the number of consecutive upper-card matches. Reset writes it
    /// directly, so the dynamic trigger is not re-evaluated partway through a reset.
    /// </summary>
    private int continueTime;

    /// <summary>
    /// 卡牌父物体名称
    /// </summary>
    private const string CardParentName = "CardsRoot";
    /// <summary>
    /// 上方卡牌父物体名称
    /// </summary>
    private const string UpperParentName = "Upper";
    /// <summary>
    /// 下方卡牌父物体名称
    /// </summary>
    private const string SubParentName = "Sub";
    /// <summary>
    /// 炸弹父物体名称
    /// </summary>
    private const string BombParentName = "Bomb";
    /// <summary>
    /// 上下方卡牌父物体名称
    /// </summary>
    private const string MainParentName = "Main";

    /// <summary>
    /// 计时器状态
    /// </summary>
    private enum TimerState : int
    {
        /// <summary>
        /// Chosen when the level's CountdownTime is 0. Such a level has no countdown, and StopTime
        /// returns 0 for it.
        /// </summary>
        Unused,
        /// <summary>
        /// A countdown is configured but has not started yet. Dealing must finish, and the
        /// right-prop guide if one is shown, before it becomes Running.
        /// </summary>
        Waiting,
        /// <summary>
        /// Only the Running state is paused by Pause and by the freeze prop. Both of them move it
        /// to Pause.
        /// </summary>
        Running,
        /// <summary>
        /// Pause leaves this state only when the pause counter returns to zero and the freeze prop
        /// is not active.
        /// </summary>
        Pause,
        /// <summary>
        /// Set by StopTime when the round ends. After that, Pause no longer resumes or pauses the
        /// timer.
        /// </summary>
        Stoped,

        max
    }

#region 数据声明
    #region 主UI
    /// <summary>
    /// Taken from the same GameObject in Start. It owns the timer, score, reward and prop widgets
    /// that this class drives.
    /// </summary>
    private MainUI mainUI;
    #endregion

    #region 物体声明

    #region 卡牌父物体
    /// <summary>
    /// 卡牌根节点
    /// </summary>
    private Transform cardParent;
    /// <summary>
    /// 上半牌组父物体
    /// </summary>
    private Transform upperParent;
    /// <summary>
    /// 下半牌组父物体
    /// </summary>
    private Transform subParent;
    /// <summary>    
    /// 炸弹父物体
    /// </summary>
    private Transform bombParent;
    /// <summary>
    /// 上下牌组父物体
    /// </summary>
    private Transform mainParent;
    #endregion

    /// <summary>
    /// Found by name in InidScene. Coin and streak effects and the time-over animation are parented
    /// here so that they are drawn over the cards.
    /// </summary>
    private Transform topCanvas;

    #region 物体引用
    /// <summary>
    /// Prefab for the card root. ResetTransfromRoot instantiates a fresh copy of it for each round.
    /// </summary>
    private UnityEngine.Object cardsRootObject;
    /// <summary>
    /// Bomb prefab. ShowBomb instantiates it once, then shows and hides that instance until it is
    /// destroyed.
    /// </summary>
    private UnityEngine.Object bombObject;
    /// <summary>
    /// Hand-pile counter label, kept in step with usableCardNum by its setter.
    /// </summary>
    private Text subCardNumText;
    #endregion
    #region 物体引用

    /// <summary>
    /// 自物体ID
    /// </summary>
    private Transform trans;

    /// <summary>
    /// 卡牌ID
    /// </summary>
    private Transform cardTrans;

    /// <summary>
    /// 前景
    /// </summary>
    private Transform uiAboveTheCard;
    /// <summary>
    /// 遮罩Canvas
    /// </summary>
    private Canvas shadowCanvas;

    /// <summary>
    /// 回退按钮
    /// </summary>
    private GameObject backBtn;
    /// <summary>
    /// 阴影物体
    /// </summary>
    private GameObject shadowGameObj;
    /// <summary>
    /// Shows the next undo price. The backStepTimes setter writes it.
    /// </summary>
    private Text backCostText;
    /// <summary>
    /// 结束游戏按钮
    /// </summary>
    private GameObject endGameObj;
    /// <summary>
    /// 续牌按钮
    /// </summary>
    private GameObject moreCardGameObj;
    /// <summary>
    /// 続牌费用
    /// </summary>
    private Text moreCardCosText;

    #endregion
    #endregion

    #region 动态配表
    /// <summary>
    /// 动态算法
    /// </summary>
    private DynamicAlgorithm dynamicAlgorithm;
    /// <summary>
    /// 动态触发器
    /// </summary>
    private DynamicTrigger dynamicTrigger;
    #endregion

    #region 容器类型数据
    /// <summary>
    /// 所有卡牌信息
    /// </summary>
    private List<CardInfo> allCardInfos;
    /// <summary>
    /// 所有脚本类
    /// </summary>
    private List<CardNode> allNodes;
    /// <summary>
    /// 所有牌池物体类
    /// </summary>
    private List<CardPoolItem> poolItems;

    /// <summary>
    /// 主牌堆栈
    /// </summary>
    private Stack<int> mainCardStack;

    /// <summary>
    /// 正面上半牌组字典
    /// </summary>
    private Dictionary<int, int> frontUpperCardDict;
    /// <summary>
    /// 所有上牌组字典
    /// </summary>
    private Dictionary<int, int> allUpperCardDict;
    /// <summary>
    /// 特殊牌组字典
    /// </summary>
    private Dictionary<int, CardType> propDict;
    #endregion

    #region 数组/坐标
    /// <summary>
    /// 路径
    /// </summary>
    private Vector3[] path = new Vector3[]{
        new Vector3(-330,-644),new Vector3(-319,-580),
        new Vector3(-298,-535),new Vector3(-280,-503),
        new Vector3(-255,-476),new Vector3(-225,-456),
        new Vector3(-180,-433),new Vector3(-136,-418),
        new Vector3(-105,-412),new Vector3(-90,-410)
    };
    /// <summary>
    /// 主牌组起始位置
    /// </summary>
    private Vector3 mainHeadPos;
    /// <summary>
    /// 副牌组起始位置
    /// </summary>
    private Vector3 subHeadPos;
    #endregion

    #region 关卡数据
    /// <summary>
    /// 当前关卡数据
    /// </summary>
    private LevelInfo levelInfo;

    /// <summary>
    /// 上下分割索引
    /// </summary>
    private int splitUpperAndSubIndex;
    /// <summary>
    /// 副主牌分割索引
    /// </summary>
    private int splitSubAndMainIndex;
    #endregion

    #region 副牌数据
    /// <summary>
    /// 副牌头部索引
    /// </summary>
    private int subCardInfosHead;
    /// <summary>
    /// 副牌尾部索引
    /// </summary>
    private int subCardInfosTail;
    #endregion

    #region 主牌数据
    /// <summary>
    /// 主牌头部索引
    /// </summary>
    private int mainCardInfosHead;
    #endregion

    #region 计时器数据
    /// <summary>
    /// 1 when the level row grants ExtraGetCardNum, otherwise 0. InitData adds this many special
    /// cards to the hand pile.
    /// </summary>
    private int autoAddCardCount;

    /// <summary>
    /// 关卡可用时间
    /// </summary>
    private int levelTime;
    /// <summary>
    /// 剩余时间
    /// </summary>
    private int leftTime;

    /// <summary>
    /// 计时器状态
    /// </summary>
    private TimerState timerState;
    #endregion

    #region 炸弹数据
    /// <summary>
    /// 炸弹物体
    /// </summary>
    private GameObject bombGameObj;
    /// <summary>
    /// 炸弹协成
    /// </summary>
    private Coroutine bombCoroutine;

    /// <summary>
    /// 炸弹是否可用
    /// </summary>
    private bool isBombUseful;
    /// <summary>
    /// 炸弹计时器图片
    /// </summary>
    private Image bombTimerImg;
    /// <summary>
    /// 剩余炸弹数量
    /// </summary>
    private int leftBombCount;
    /// <summary>
    /// 炸弹时间(多久爆炸)
    /// </summary>
    private int bombTime;
    /// <summary>
    /// 炸弹能量(一次可销毁牌堆数量)
    /// </summary>
    private int bombEnergy;
    #endregion

    #region 回退数据
    /// <summary>
    /// 可退步数
    /// </summary>
    private int _backStepCount;
    /// <summary>
    /// 可退步数
    /// </summary>
    private int backStepCount
    {
        // Number of steps that can still be undone. Any action that cannot be undone sets it back
        // to 0.
        get { return this._backStepCount; }
        set
        {
            this._backStepCount = value;
            // The undo button is shown exactly while at least one step can be undone.
            this.backBtn.SetActive(!(0 == this._backStepCount));
        }
    }

    /// <summary>
    /// 回退卡牌数据记录索引
    /// (用于和副牌索引比较+1 而确定可回退发牌)
    /// </summary>
    private int moveBackCardIndex;
    /// <summary>
    /// 回退次数
    /// </summary>
    private int _backStepTimes;

    /// <summary>
    /// 回退次数(用于作为回退费用计算参数)
    /// </summary>
    private int backStepTimes
    {
        get { return this._backStepTimes; }
        set
        {
            this._backStepTimes = value;
            // Undo price is BackoutCost + times × BackoutCostInterval, capped at
            // BackoutCostThreshold. For example, cost 10, interval 5 and 3 earlier undos give 25;
            // with a threshold of 20 the label shows 20.
            int tmpGold = this.currentLevelData.BackoutCost + value * this.currentLevelData.BackoutCostInterval;
            tmpGold = tmpGold > this.currentLevelData.BackoutCostThreshold ? this.currentLevelData.BackoutCostThreshold : tmpGold;
            // The label shows the price of the next undo, which GoBack recomputes with the same
            // formula before it charges.
            this.backCostText.text = tmpGold.ToString();
        }
    }
    #endregion

    #region 记牌费用数据
    /// <summary>
    /// 可用卡片数
    /// </summary>
    private int _usableCardNum;
    /// <summary>
    /// 可用卡片数
    /// </summary>
    private int usableCardNum
    {
        get { return this._usableCardNum; }
        set
        {
            this._usableCardNum = value;
            // The label follows every change, including the decrements made by draws, bombs and
            // settlement.
            this.subCardNumText.text = this._usableCardNum.ToString();
            // The hand pile counts as exhausted only while upper cards remain. Reaching 0 after
            // the layout is cleared does not show the end or extra-card buttons.
            bool isEmpty = this._usableCardNum == 0 && 0 < this.allUpperCardDict.Count;
            if (isEmpty)
            {
                // With no cards left to draw, pending bombs are removed so that none can go off on
                // an empty pile.
                this.RemoveAllBomb();

            }
            this.SetEndGameAndMoreCardBtnActivity(isEmpty);
            // The card generator's trigger depends on the hand count, so it is refreshed on every
            // change.
            this.dynamicTrigger.UpdateTrigger();
            if (this.OnSubCardCountChange != null)
            {
                this.OnSubCardCountChange(value);
            }
        }
    }
    /// <summary>
    /// 续牌次数
    /// </summary>
    private int addCardCount;
    /// <summary>
    /// 添加卡牌次數(用于作为添加卡牌费用计算参数)
    /// </summary>
    private int addCardTimes;
    #endregion

    #region 分数数据
    /// <summary>
    /// 猫咪时光
    /// </summary>
    private Stack<int> continueTimeStack;
    /// <summary>
    /// 真实分数
    /// </summary>
    private int trueScore;
    #endregion

    #region 道具数据
    /// <summary>
    /// Whether the pause counter is above zero. It lets Pause act only on the 0→1 and 1→0
    /// transitions.
    /// </summary>
    private bool isPause;
    /// <summary>
    /// 使用卡片的是否是冰道具
    /// </summary>
    private bool isNotUseFrezeProp;
    /// <summary>
    /// 当前关卡配表基础数据
    /// </summary>
    private Level currentLevelData;
    /// <summary>
    /// 是否是使用的消除所有匹配消除道具
    /// </summary>
    private bool isUseClearAllMatchProp;
    /// <summary>
    /// 是否是使用的显示所有卡牌道具
    /// </summary>
    private bool isNotUseShowAllCardProps;
    /// <summary>
    ///是否开启卡牌匹配开关
    /// </summary>
    private bool isUseTooltipProps;
    #endregion


    #region 结算数据
    /// <summary>
    /// 过关时剩余卡牌
    /// </summary>
    private int finalCardCount;
    /// <summary>
    /// 过关的时候剩余卡牌换算的金币
    /// </summary>
    private int finalCardGold;
    /// <summary>
    /// 移除卡片时候获得的金币
    /// </summary>
    private int removeCardGold;
    /// <summary>
    /// 连击获得的金币
    /// </summary>
    private int streakGold;
    #endregion

    #region 引导数据
    /// <summary>
    /// 兔子大王开关
    /// </summary>
    private bool rabbitJokerSwitch;
    /// <summary>
    /// 激光枪开关
    /// </summary>
    private bool laserGunSwitch;
    #endregion

    #region 其它
    /// <summary>
    /// 是否第一次游戏
    /// </summary>
    private bool isFirstPlay;

    #region 牌池信息
    /// <summary>
    /// Card numbers that count as in play for the dynamic algorithm. AddCardToPool and
    /// RemoveCardFromPool keep it free of duplicates and of int.MinValue, which marks a card with
    /// no number yet.
    /// </summary>
    private AlgorithmArray cardPool;
    #endregion

    #region 金钱信息
    /// <summary>
    /// 单回合奖励金额
    /// </summary>
    private int playGold;
    #endregion

    #region 提示开关
    /// <summary>
    /// Pooled hint object shown on the hand pile while the hint prop is on and no match is visible.
    /// It is null while hidden.
    /// </summary>
    private CardPoolItem toolTipItem;
    #endregion

    #endregion
    #endregion


    #region 可操作性
    #region 可行/不可行标记
    /// <summary>
    /// Set when extra cards are bought. TurnNode keeps it true for the first addCardCount cards it
    /// numbers after the purchase, which switches the generator into add-card mode.
    /// </summary>
    private bool isAddCard;
    /// <summary>
    /// Number of cards TurnNode has numbered since the last purchase of extra cards.
    /// </summary>
    private int addedCardCount;
    #endregion
    #region 可阻塞条件
    /// <summary>
    /// 是否正在点击金币或者道具按钮
    /// </summary>
    private bool isClickGoldBtn;
    /// <summary>
    /// 是否有UI已经打开
    /// </summary>
    private bool isUIOpened;
    #endregion

    /// <summary>
    /// 是否暂停
    /// </summary>
    private int pauseTime;
    #endregion
    #region 牌组尾部连击奖励提示动画
    /// <summary>
    /// Streak bonus IDs from the level row. Their order pairs each ID with the same position in
    /// originalSB.
    /// </summary>
    private int[] rewardInts;
    /// <summary>
    /// Bonus rows loaded once in InitReward, in the same order as rewardInts, so ResetReward can
    /// rebuild the dictionaries from them.
    /// </summary>
    private StreakBonus[] originalSB;
    /// <summary>
    /// Current draw weight per bonus ID. GetReward lowers a bonus's weight once it has been drawn
    /// more than its WeightTrigger times.
    /// </summary>
    private Dictionary<int, float> weightsDict;
    private Dictionary<int, StreakBonus> bonusDict;
    /// <summary>
    /// How many times each bonus has been drawn since the last ResetReward.
    /// </summary>
    private Dictionary<int, int> timesDict;
    /// <summary>
    /// Front of the three-bonus queue shown in the UI. It is the bonus currently being earned.
    /// </summary>
    private StreakBonus currentSB;
    private StreakBonus nextSB;
    private StreakBonus thirdSB;
    /// <summary>
    /// Suits of the current streak, with the last matched card on top. When its size reaches
    /// streakCount, the bonus pays out.
    /// </summary>
    private Stack<CardSuit> continueStack;
    /// <summary>
    /// Local position of the reward anchor, where reward cards begin their flight.
    /// </summary>
    private Vector3 rewardPos;
    /// <summary>
    /// Bezier points from the anchor to the hand pile head, followed by AddRewardCard.
    /// </summary>
    private Vector3[] rewardPath;
    /// <summary>
    /// True while every suit in continueStack falls in one colour group (hearts with diamonds,
    /// spades with clubs). A paid bonus is doubled while it holds.
    /// </summary>
    private bool isSingleColor;
    /// <summary>
    /// Matches in a row needed for the current bonus, computed in InitRewardUIData.
    /// </summary>
    private int streakCount;
    /// <summary>
    /// InitReward runs once per component. Later rounds only clear the streak display.
    /// </summary>
    private bool isRewardInited;
    /// <summary>
    /// Suits matched after the streak was already full. They are held here until ProcessTmpCards
    /// replays them.
    /// </summary>
    private List<CardSuit> tmpSuits;
    #endregion

    #region 遮罩处理
    /// <summary>
    /// Reference counts behind SetShadowActivity and SetShadowCanvasEnable. Each overlay is shown
    /// while its count is above zero.
    /// </summary>
    private int shadowCount;
    private int shadowCanvasCount;
    #endregion

    #region Start7
    /// <summary>
    /// Slot where one main-pile card can be parked. It is set up only when the level's NewCardSpace
    /// is 1.
    /// </summary>
    private Transform backupTrans;
    private UnityEngine.UI.Graphic backGraphic;
    private CardNode _backNode;
    private SkeletonAnimation backAnim;
    private SkeletonAnimation upAnim;
    /// <summary>
    /// True while the backup slot holds no card. MoveHeadToBack clears it, and the end of
    /// MoveBackToHead sets it again.
    /// </summary>
    private bool isBackupEmpty = true;
    #endregion

    public static CardHandle Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// 副牌数量
    /// </summary>
    public int UpperCardCount
    {
        // Counts every card still in the upper layout, face up or not. Play is won when it and the
        // face-up dictionary are both empty.
        get { return this.allUpperCardDict.Count; }
    }

    /// <summary>
    /// 可用卡片数
    /// </summary>
    public int SubCardCount
    {
        // Reads the backing field, so reading it has none of the setter's side effects.
        get { return this._usableCardNum; }
    }

    /// <summary>
    /// 猫咪时光
    /// </summary>
    public int ContinueTime
    {
        get
        {
            return this.continueTime;
        }
        private set
        {
            // Every change re-evaluates the dynamic trigger, which the card generator consults
            // when it numbers new cards.
            this.continueTime = value;
            this.dynamicTrigger.UpdateTrigger();
        }
    }

    /// <summary>
    /// 连击次数 屏幕左侧显示图标的时候使用
    /// </summary>
    public int ContinueFlopTime { get; private set; }

    /// <summary>
    /// 剩余秒数
    /// </summary>
    public int LeftTime
    {
        get
        {
            // The UI reports 0 before the countdown starts and on untimed levels. In those cases
            // the configured level time is returned.
            return this.mainUI.LeftTime == 0 ? this.levelTime : this.mainUI.LeftTime;
        }
    }

    /// <summary>
    /// 卡牌类型
    /// </summary>
    public ObjectType Type { get; private set; }

    /// <summary>
    /// 使用金币的情况的总和
    /// </summary>
    public int GoldCoastCount { get; private set; }

    #region Unity API
    private void Awake()
    {
        // Cached before Start so that the child searches in Start and InidScene can use it.
        this.trans = this.transform;
    }

    // Use this for initialization
    private IEnumerator Start()
    {
        // Makes the first InitData skip the part of Reset that touches objects which only exist
        // after a first round.
        this.isFirstPlay = true;
        #region 初始化UI
        if (null == this.mainUI)
        {
            this.mainUI = this.GetComponent<MainUI>();

        }
        // The UI must hold this reference before InidScene, since InidScene calls its prop and
        // reward setup.
        mainUI.Init(this);
        if (null != MainFrontController.Instance)
        {
            MainFrontController.Instance.InitCamera();
        }
        #endregion
        // Planet index from the level ID. For example, 10010004 / 10000 = 1001, 1001 % 1000 = 1,
        // and subtracting 1 gives index 0.
        int levelId = LocalDynamicData.GetInstance().CurrentLevel;
        Planet planet = StaticData.GetInstance().GetPlanetByIndex((levelId / 10000 % 1000) - 1);
        Transform bgTrans = trans.Find("UIUnderTheCard/Background");
        SkeletonAnimation anim = bgTrans.GetComponent<SkeletonAnimation>();
        // The background skeleton is chosen by the planet's resId and loaded from Resources.
        anim.skeletonDataAsset = Resources.Load<SkeletonDataAsset>("Spine/BGsence/BGsence_" + planet.resId + "/SkeletonData");
        anim.Initialize(true);
        MeshRenderer animRenderer = anim.GetComponent<MeshRenderer>();
        animRenderer.sortingOrder = ConstValue.TailOIL;
        anim.state.SetAnimation(0, "animation", true);
        // The intro guide plays for IDs above LEVEL_1 whose last four digits are 0001. The scene
        // is built only after the guide finishes or is skipped.
        if (levelId > Constants.LEVEL_1 && levelId % 10000 == 1)
        {
            // Cleared when the guide animation completes, so a skip pressed afterwards cannot
            // build the scene a second time.
            bool IsNotSkipGuid = true;
            Transform guide = (Instantiate(Resources.Load("Prefab/Card/Guide")) as GameObject).transform;
            guide.GetComponent<Canvas>().worldCamera = Camera.main;
            // Raises the background's sorting order while the guide overlay is up. Both ways out
            // of the guide restore UnderDeffaultOIL.
            animRenderer.sortingOrder = 8;
            anim = guide.Find("Anim").GetComponent<SkeletonAnimation>();
            anim.skeletonDataAsset = Resources.Load<SkeletonDataAsset>("Spine/Tip/" + levelId + "/" + levelId);
            // The skeleton is initialised only after this short wait, once the overlay exists.
            yield return new WaitForSeconds(0.3f);
            anim.Initialize(true);
            anim.state.SetAnimation(0, "Guide", false).Complete +=
                delegate (Spine.TrackEntry trackEntry)
                {
                    IsNotSkipGuid = false;
                    DestroyImmediate(guide.gameObject);
                    animRenderer.sortingOrder = ConstValue.UnderDeffaultOIL;
                    InidScene(levelId);
                };
            // Skipping does the same cleanup as completion and then starts the scene.
            guide.Find("SkipBtn").GetComponent<Button>().onClick.AddListener(() =>
            {
                if (IsNotSkipGuid)
                {
                    DestroyImmediate(guide.gameObject);
                    animRenderer.sortingOrder = ConstValue.UnderDeffaultOIL;
                    InidScene(levelId);
                }
            });
        }
        else
        {
            // Levels without a guide start straight away.
            InidScene(levelId);
        }
    }

    private void OnEnable()
    {
        instance = this;
        // Subscriptions to skin changes. OnDisable removes the same pair, so a disabled handle
        // gets no callbacks.
        Player.Instance.Register(PlayerEnum.CardFront, OnCardFrontChanged);
        Player.Instance.Register(PlayerEnum.CardBack, OnCardBackChanged);
    }

    private void OnDisable()
    {
        instance = null;
        Player.Instance.UnRegister(PlayerEnum.CardFront, OnCardFrontChanged);
        Player.Instance.UnRegister(PlayerEnum.CardBack, OnCardBackChanged);
    }
    /// <summary>
    /// Finds the fixed UI, wires the button handlers and runs the one-time prop introductions.
    /// InitData starts either at the end of this method or when an introduction's animation ends.
    /// </summary>
    void InidScene(int InLevelId)
    {
        // 顶栏
        this.topCanvas = GameObject.Find("TopCanvas").transform;

        #region 关联回退业务、遮罩开关
        uiAboveTheCard = trans.Find("UIAboveTheCard");
        var backTrans = uiAboveTheCard.Find("BottomCenter/Back");
        this.backBtn = backTrans.gameObject;
        // Undo goes through GoBack, which checks the step count and the gold before doing
        // anything.
        this.backBtn.GetComponent<Button>().onClick.AddListener(this.GoBack);
        this.backCostText = backTrans.Find("Coast/Text").GetComponent<Text>();
        #endregion

        // The exit button is hidden for half a second while the scene starts.
        StartCoroutine(PlayExitAim());

        if (null != MainFrontController.Instance)
        {
            #region 推出按钮
            // The exit button is wired only when MainFrontController exists, since its quit dialog
            // does the confirming.
            uiAboveTheCard.Find("TopRight/Exit").GetComponent<Button>().onClick.AddListener(() =>
            {
                MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);

                MainFrontController.Instance.OnQuitClick(Constants.QuitWind.Exit, 0, () =>
                    {
                        // Quitting through the dialog ends the round as a failure.
                        StartCoroutine(this.GameOverEnumerator(false));
                    }, null);

            });
            #endregion 
        }
        #region 关联结束游戏业务
        this.endGameObj = uiAboveTheCard.Find("BottomLeft/EndGame").gameObject;
        this.endGameObj.GetComponent<Button>().onClick.AddListener(() =>
        {
            // The game is paused while the end-game dialog is open. The cancel path below resumes
            // it.
            this.Pause(true);
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
            // Same price formula as OnClickAddCardBtn. The dialog shows the price of the next
            // extra cards.
            int tmpGold = currentLevelData.ExtraCardCost + addCardTimes * currentLevelData.CostInterval;
            tmpGold = tmpGold > currentLevelData.CostThreshold ? currentLevelData.CostThreshold : tmpGold;

            MainFrontController.Instance.OnQuitClick(Constants.QuitWind.EndGame, tmpGold, () =>
                {
                    MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
                    StartCoroutine(this.GameOverEnumerator(false));
                }, () =>
                {
                    this.Pause(false);
                    //进入活动关卡,那么如果结束游戏时出现提示窗口,并选了返回关卡,
                    //那么会出现,关卡能看到右下角续牌消失的情况,/////那么取消继续游戏对话框之后需要重新开启续牌按钮
                    if (Framework.SQLite3.DynamicData.GetInstance().ContainsFestival(LocalDynamicData.GetInstance().CurrentLevel))
                    {
                        // On festival levels, cancelling the dialog goes on to buy extra cards.
                        this.OnClickAddCardBtn();
                    }
                });
        });
        #endregion
        #region 关联添加卡牌业务
        this.moreCardGameObj = uiAboveTheCard.Find("BottomLeft/MoreCards").gameObject;
        this.moreCardGameObj.GetComponent<Button>().onClick.AddListener(this.OnClickAddCardBtn);
        this.moreCardCosText = uiAboveTheCard.Find("BottomLeft/MoreCards/Coast/Text").GetComponent<Text>();

        #endregion

        this.subCardNumText = uiAboveTheCard.Find("BottomCenter/Cards/UsableCardNum/Text").GetComponent<Text>();

        #region 获取渲染相关数据
        this.shadowGameObj = uiAboveTheCard.Find("Shadow").gameObject;
        this.shadowCanvas = GameObject.Find("ShadowCanvas").GetComponent<Canvas>();

        this.cardTrans = trans.Find("Card");
        this.cardsRootObject = Resources.Load("Prefab/Card/CardsRoot");
        this.bombObject = Resources.Load("Prefab/Card/Bomb");

        // An existing CardsRoot child is reused, or a new one is instantiated. InitData replaces
        // it again through ResetTransfromRoot.
        var card = cardTrans.Find(CardParentName);
        if (null == card)
        {
            this.cardParent = (UGUITools.AddChild(this.cardsRootObject, this.cardTrans)).transform;
        }
        else
        {
            this.cardParent = card;
        }
        #endregion

        this.upperParent = this.cardParent.Find(UpperParentName);
        this.subParent = this.cardParent.Find(SubParentName);
        this.bombParent = this.cardParent.Find(BombParentName);
        this.mainParent = this.cardParent.Find(MainParentName);

        #region 序初始化数据
        // The player's front skin, converted to the object type used when numbering and redrawing
        // card faces.
        this.Type = CardUtility.ConvertIdToObjectType(Player.Instance.CardFront.ToString());
        this.dynamicAlgorithm = new DynamicAlgorithm();
        // The trigger is created before InitData, so Reset can call dynamicTrigger.Reset from the
        // second round on.
        this.dynamicTrigger = new DynamicTrigger(this, InLevelId);
        #endregion
        bool isTurnOnGuide = false;
        rabbitJokerSwitch = false;
        laserGunSwitch = false;
        // The rabbit joker introduction runs once, kept by a PlayerPrefs flag, and only on level
        // 10010004 for a player below 10010005. A player with the flag set or past that level gets
        // the prop directly.
        if (PlayerPrefs.GetInt("10010004_Guide", 0) == 0 && Player.Instance.Level < 10010005)
        {
            if (InLevelId == 10010004)
            {
                rabbitJokerSwitch = true;
                PlayerPrefs.SetInt("10010004_Guide", 1);
                isTurnOnGuide = true;
                // InitData waits until the prop icon has flown to its slot, so the round does not
                // start under the animation.
                this.mainUI.DisplayRabbitPorpAnim(delegate (Transform rabbitTrans, Vector3 destination)
                {
                    rabbitTrans.DOLocalMove(destination, 0.6f).OnComplete(() =>
                    {
                        this.mainUI.InitBottomProps(rabbitJokerSwitch, laserGunSwitch);
                        DestroyImmediate(rabbitTrans.parent.gameObject);
                        this.InitData(InLevelId);
                    });
                });
            }
        }
        else
        {
            rabbitJokerSwitch = true;
        }
        // Same rule for the laser gun, with level 10010006, its own flag and the 10010007 bound.
        if (PlayerPrefs.GetInt("10010006_Guide", 0) == 0 && Player.Instance.Level < 10010007)
        {
            if (InLevelId == 10010006)
            {
                laserGunSwitch = true;
                PlayerPrefs.SetInt("10010006_Guide", 1);
                isTurnOnGuide = true;
                this.mainUI.DisplayLaserGunPorpAnim(delegate (Transform laserGunTrans, Vector3 destination)
                {
                    laserGunTrans.DOLocalMove(destination, 0.6f).OnComplete(() =>
                    {
                        mainUI.InitBottomProps(rabbitJokerSwitch, laserGunSwitch);
                        DestroyImmediate(laserGunTrans.parent.gameObject);
                        this.InitData(InLevelId);
                    });
                });
            }
        }
        else
        {
            laserGunSwitch = true;
        }
        // No introduction started, so the bottom props are laid out and the round begins now.
        if (!isTurnOnGuide)
        {
            this.mainUI.InitBottomProps(rabbitJokerSwitch, laserGunSwitch);
            this.InitData(InLevelId);
        }
    }

    private IEnumerator PlayExitAim()
    {
        // The exit button is hidden on entry and shown again after 0.5 s.
        uiAboveTheCard.Find("TopRight/Exit").gameObject.SetActive(false);
        yield return new WaitForSeconds(0.5f);
        uiAboveTheCard.Find("TopRight/Exit").gameObject.SetActive(true);
    }
    #endregion

    #region 初始化关卡数据

    /// <summary>
    /// 重置数据
    /// </summary>
    private void Reset()
    {
        // On the first round cardPool does not exist yet, because CreateNode makes it, so these
        // resets run only on replays.
        if (!this.isFirstPlay)
        {
            #region 初始化阻塞界面参数
            shadowCount = 0;
            this.shadowGameObj.SetActive(false);

            shadowCanvasCount = 0;
            this.shadowCanvas.enabled = false;
            #endregion

            #region 初始化猫咪时光
            this.continueTime = 0;
            #endregion

            #region 初始化购买逻辑

            this.GoldCoastCount = 0;
            #endregion


            #region 初始化连击奖励信息
            this.ContinueFlopTime = 0;
            #endregion

            this.pauseTime = 0;
            this.isPause = false;

            // Empties the card-number pool of the previous round before CreateNode fills a new
            // one.
            this.cardPool.Reset();

            dynamicTrigger.Reset();
            dynamicAlgorithm.Reset();
        }


        #region 重置计时器数据
        this.mainUI.ResetTimer();
        #endregion
        #region 重置分数
        this.mainUI.ResetScore();
        #endregion
        #region 重置奖励
        this.mainUI.ResetReward();
        #endregion
        #region 重置按钮显示信息
        this.mainUI.ResetProps();
        #endregion
        #region 重置连击奖励信息
        this.ResetReward();
        #endregion
        #region 重置冻结时间道具状态
        // The freeze prop is off at the start of a round, so Pause may pause and resume the timer.
        this.isNotUseFrezeProp = true;
        #endregion

        #region 重置特殊道具状态
        this.isUseClearAllMatchProp = false;
        this.isNotUseShowAllCardProps = true;
        #endregion

        #region 重置金加开关状态
        this.isUseTooltipProps = false;
        #endregion

        // From here on Reset also clears the objects made during a round.
        isFirstPlay = false;

        this.finalCardGold = 0;
        removeCardGold = 0;
        streakGold = 0;
        isBackupEmpty = true;
        backupNode = null;
        // -1 means no card has gone to the backup slot, so GoBack cannot take its backup branch.
        moveBackCardIndex = -1;
    }

    /// <summary>
    /// 初始化关卡数据
    /// </summary>
    /// <param name="InLevel"></param>
    public void InitData(int InLevel)
    {
        // Reset runs before the level row is read. The shadow raised next is lowered at the end of
        // this method, whatever path is taken.
        this.Reset();
        SetShadowActivity(true);
        // Start time in ticks. SaveHighScore and PlayTimeOver read it back to compute the play
        // time.
        LocalDynamicData.GetInstance().TimeCost = DateTime.Now.Ticks.ToString();
        this.currentLevelData = StaticData.GetInstance().GetLevelById(InLevel);
        if (null != this.currentLevelData)
        {
            #region 初始化关卡数据
            this.levelInfo = this.GetLevelInfo(InLevel);
            #endregion

            #region 加载关卡信息集合
            CardInfoCollection cardInfoCollection = this.LoadCollection(currentLevelData.Name);
            #endregion
            if (null != cardInfoCollection)
            {
                // Destroys the previous round's cards by replacing the whole root before new ones
                // are created.
                this.ResetTransfromRoot();

                #region 基础数据计算
                this.autoAddCardCount = currentLevelData.ExtraGetCardNum == 0 ? 0 : 1;

                // Setting the property also updates the label and the end and extra-card buttons.
                this.usableCardNum = currentLevelData.UsableCardNum;

                // Index layout: [0, splitUpperAndSubIndex) holds the upper cards, then come the
                // hand pile and then the main pile.
                this.splitUpperAndSubIndex = cardInfoCollection.SubHeadIndex;
                this.splitSubAndMainIndex = cardInfoCollection.SubHeadIndex + this.usableCardNum;

                // 失败卡片数据 + 自动获取卡片数据
                var failCards = this.GetFailCard();
                // GetFailCard returns null, so only the auto-add card and the joker cards count as
                // special.
                int specialCardNum = failCards == null ? 0 : failCards.Count;
                specialCardNum += this.autoAddCardCount + currentLevelData.JokerCardNum;
                // Special slots are drawn between 5 past the start of the hand pile and 3 before
                // its original end. CreateNode walks them in order with one cursor.
                int[] specialCardIndex = specialCardNum == 0 ? null : Utility.RandomIndex(this.splitUpperAndSubIndex + 5, this.splitSubAndMainIndex - 3, specialCardNum);

                // The hand pile grows by the special cards, which moves the start of the main pile
                // back by the same amount.
                this.splitSubAndMainIndex += specialCardNum;

                // The hand pile's head is its highest index, and draws move downward to the tail.
                // For example, SubHeadIndex 30 with 20 usable and 2 special cards gives a split of
                // 52, head 51 and tail 30.
                this.subCardInfosHead = this.splitSubAndMainIndex - 1;
                this.subCardInfosTail = cardInfoCollection.SubHeadIndex;
                // Index whose info gives the main pile's resting position, rotation and scale.
                // MoveUpperToMainHeadEnumerator snaps played cards to it.
                this.mainCardInfosHead = cardInfoCollection.MainCardInfoIndex + this.usableCardNum + specialCardNum - 1;

                mainCardStack = new Stack<int>();
                #endregion

                #region 炸弹数据
                // A bomb timer from the previous round is stopped before the bomb values are
                // reloaded.
                if (null != this.bombCoroutine)
                {
                    this.StopCoroutine(this.bombCoroutine);
                }
                this.isBombUseful = false;
                this.leftBombCount = this.currentLevelData.HandCardBombNum;
                this.bombTime = this.currentLevelData.HandCardBombTime;
                this.bombEnergy = this.currentLevelData.BombRemoveCardNum;
                #endregion

                #region 回退数据
                // The backStepCount setter hides the undo button, and the backStepTimes setter
                // writes the starting price.
                this.backStepCount = 0;
                this.backStepTimes = 0;
                #endregion

                #region 续牌数据
                // Number of cards each purchase adds. addCardTimes drives the rising price.
                this.addCardCount = currentLevelData.ExtraCardNum;
                this.addCardTimes = 0;
                #endregion

                #region 分数数据
                // StarScore holds thresholds separated by '|'. For example, "100|200|300" gives
                // [100, 200, 300].
                string[] starScoreTexts = currentLevelData.StarScore.Split('|');
                int count = starScoreTexts.Length;
                if (count > 0)
                {
                    int[] Scores = new int[count];
                    for (int i = 0; i < count; i++)
                    {
                        Scores[i] = Convert.ToInt32(starScoreTexts[i]);
                    }
                    this.mainUI.InitScore(Scores);
                }

                this.trueScore = 0;
                #endregion

                #region 结算数据
                this.playGold = 0;
                #endregion

                #region 猫咪时光
                // The setter also refreshes the dynamic trigger. The stack below records each
                // ContinueTime so that undo can restore it.
                this.ContinueTime = 0;
                this.continueTimeStack = new Stack<int>();
                #endregion

                #region 计时器数据
                this.leftTime = this.levelTime = this.currentLevelData.CountdownTime;
                // A CountdownTime of 0 means no countdown. Otherwise the timer waits until dealing
                // ends.
                this.timerState = (this.levelTime == 0 ? TimerState.Unused : TimerState.Waiting);
                this.mainUI.InitTimer(this.timerState == TimerState.Waiting);
                #endregion

                #region 道具数据
                this.isNotUseShowAllCardProps = true;
                this.isUseClearAllMatchProp = false;
                this.isUseTooltipProps = false;
                #endregion

                #region 创建卡牌物体
                // -1 means no gift. On festival levels a random upper index below
                // splitUpperAndSubIndex - 5 gets a gift.
                int GiftIndex = -1;
                if (Framework.SQLite3.DynamicData.GetInstance().ContainsFestival(InLevel))
                {
                    GiftIndex = UnityEngine.Random.Range(0, splitUpperAndSubIndex - 5);
                }
                CreateNode(cardInfoCollection.CardInfos, specialCardIndex, failCards, cardInfoCollection.DealCards, GiftIndex, cardInfoCollection.FrontCardCount);
                #endregion
                #region 初始化连击奖励信息
                // The streak bonus data is built on the first round. Later rounds only clear the
                // streak display.
                if (this.isRewardInited)
                {
                    this.ClearReward();
                }
                else
                {
                    this.InitReward();
                    this.mainUI.InitReward();
                }
                #endregion
                // Places the first bomb if the level has any and the hand pile is not empty.
                this.ShowBomb();
            }
            else
            {
                Debug.LogError("关卡 " + InLevel + "地图信息未导出！");
            }
        }
        else
        {
            Debug.LogError("关卡 " + InLevel + "数据库信息空缺！");
        }
        // Lowers the shadow raised at the top. The deal coroutines hold their own raises.
        SetShadowActivity(false);
    }

    #region 初始化卡牌信息
    /// <summary>
    /// 加载资源文件
    /// </summary>
    /// <returns></returns>
    private CardInfoCollection LoadCollection(string InLevel)
    {
        CardInfoCollection cardInfoCollection = Resources.Load<CardInfoCollection>("LevelData/" + InLevel);
        if (null != cardInfoCollection)
        {
            // Clone, then unload. CreateNode changes card infos (Type, IsShow), and working on a
            // copy leaves the asset unchanged for the next load.
            CardInfoCollection result = cardInfoCollection.Clone();
            Resources.UnloadAsset(cardInfoCollection);
            return result;
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// 根据索引创建卡牌
    /// </summary>
    /// <param name="InAlmightyCards">超级牌索引集合</param>
    /// <param name="InInfo">卡牌信息集合</param>
    /// <param name="InFailProps">免死金牌索引集合</param>
    /// <param name="InDeal">发牌顺序</param>
    private void CreateNode(IList<CardInfo> InInfo, IList<int> InAlmightyCards, IList<int> InFailProps, IList<int> InDeal, int InGiftIndex, int InFrontCardCount)
    {
        #region 初始化创建相关数据
        int AlmightyCardCount = (null == InAlmightyCards) ? 0 : InAlmightyCards.Count;

        int failPropsCount = (null == InFailProps) ? 0 : InFailProps.Count;

        // Total cards to create: the infos in the collection, the usable hand cards and the
        // special cards, minus one.
        int allCardCount = InInfo.Count + this.usableCardNum;

        // Numbers for the face-up upper cards, taken in index order by cardIndex in the loop
        // below.
        this.cardPool = dynamicAlgorithm.GetCards(InFrontCardCount);
        allCardCount += AlmightyCardCount - 1;

        // The capacities only size the collections. They do not limit them.
        this.propDict = new Dictionary<int, CardType>(allCardCount / 5);
        this.frontUpperCardDict = new Dictionary<int, int>(allCardCount);
        this.allUpperCardDict = new Dictionary<int, int>(allCardCount * 2);
        this.allNodes = new List<CardNode>(allCardCount * 2);
        this.allCardInfos = new List<CardInfo>(allCardCount * 2);
        this.poolItems = new List<CardPoolItem>();

        #region 计算上牌组动画路径 发牌顺序 贝塞尔路径
        // Bezier path per upper card, keyed by index. It is handed to UpperCardAnimEnumerator for
        // dealing.
        var AnimPath = new Dictionary<int, Vector3[]>(allCardCount);//一次循环用到的临时容器
        #endregion

        #region 循环创建卡牌信息
        // Off-screen start point for hand and main cards before SubAndMainCardAnimEnumerator
        // slides them in.
        Vector3 initPos = new Vector3(-1200, -410, 0);
        CardPlace cardPlace;
        int almightyIndex = 0;
        int cardIndex = 0;

        for (int i = 0; i < allCardCount; i++)
        {
            // An upper card uses its own info and starts at the first point of its path. It is
            // entered in allUpperCardDict, and also in frontUpperCardDict when it is dealt face
            // up.
            if (i < splitUpperAndSubIndex)
            {
                this.allCardInfos.Add(InInfo[i]);
                // CalcutePos gives four control points ending at the card's layout position, and
                // the path is sampled in 20 steps.
                AnimPath.Add(i, CardUtility.CalculateThirdOrderBezierPathCard(20, CalcutePos(allCardInfos[i].LocalPosition)));
                poolItems.Add(CreateCardGameObject(upperParent, allCardInfos[i].IsShow ? CardType.Normal : CardType.BackCard, AnimPath[i][0], allCardInfos[i].LocalScale, Quaternion.identity, allCardInfos[i].SiblingIndex));
                if (allCardInfos[i].IsShow)
                {
                    this.frontUpperCardDict.Add(i, 0);
                }
                this.allUpperCardDict.Add(i, 0);
                cardPlace = CardPlace.Upper;
            }
            else if (i < splitSubAndMainIndex)
            {
                // Every hand card is a clone of the single template info at splitUpperAndSubIndex,
                // so changing one card's Type affects only that card.
                this.allCardInfos.Add(InInfo[splitUpperAndSubIndex].Clone());
                // InAlmightyCards is walked with one cursor, so its indices must be ascending for
                // each of them to be reached.
                if (almightyIndex < AlmightyCardCount && i == InAlmightyCards[almightyIndex])
                {
                    //1:获取卡牌 2:超级牌 3:激光枪

                    if (almightyIndex < failPropsCount)
                    {
                        //免死金牌只改动物体绑定脚本初始化 打乱顺序用
                        switch (InFailProps[almightyIndex])
                        {
                            // The three listed IDs map to special types. Any other ID logs an
                            // error and leaves the cloned type unchanged.
                            case 20200001:
                                this.allCardInfos[i].Type = CardType.GetCard;
                                break;
                            case 20300001:
                                this.allCardInfos[i].Type = CardType.LaserGun;
                                break;
                            case 20300002:
                                this.allCardInfos[i].Type = CardType.AlmightyCard;
                                break;
                            default:
                                Debug.LogError("请处理ID转换为CardType！");
                                break;
                        }
                    }
                    else
                    {
                        // After the fail-card entries, the first special slot becomes
                        // FailToSuccess when the auto-add card is on. All further slots become
                        // SuccessToFail.
                        this.allCardInfos[i].Type = (failPropsCount == almightyIndex && this.autoAddCardCount != 0) ? CardType.FailToSuccess : CardType.SuccessToFail;
                    }
                    almightyIndex++;
                }
                // Hand cards start face down at initPos and are moved into place later.
                poolItems.Add(CreateCardGameObject(subParent, CardType.BackCard, initPos, allCardInfos[i].LocalScale, allCardInfos[i].LocalRotation, int.MinValue));
                cardPlace = CardPlace.Sub;
            }
            else
            {
                // Main cards share the info at splitUpperAndSubIndex + 1 without cloning, and they
                // start face down.
                this.allCardInfos.Add(InInfo[splitUpperAndSubIndex + 1]);
                allCardInfos[i].IsShow = false;
                poolItems.Add(CreateCardGameObject(mainParent, CardType.BackCard, initPos, allCardInfos[i].LocalScale, allCardInfos[i].LocalRotation, int.MinValue));
                cardPlace = CardPlace.Main;
            }
            allNodes.Add(poolItems[i].Node);
            // Only face-up numeric types (Normal, SecondElimination, TimeCard, AddNumCard,
            // SubNumCard) get a number now. Others get int.MinValue, and TurnNode numbers them
            // when they turn face up. The last argument, i - 1, links each card to the one below
            // it, which is how the hand pile steps from head to tail.
            allNodes[i].Init(i, (allCardInfos[i].IsShow && (allCardInfos[i].Type == CardType.Normal || allCardInfos[i].Type == CardType.SecondElimination || allCardInfos[i].Type == CardType.TimeCard || allCardInfos[i].Type == CardType.AddNumCard || allCardInfos[i].Type == CardType.SubNumCard)) ? cardPool[cardIndex++] : int.MinValue, allCardInfos[i], cardPlace, this, i - 1);
            // If the chosen index is not a Normal card, the gift moves on to the next index and is
            // tried there on the next iteration.
            if (InGiftIndex != -1 && i == InGiftIndex)
            {
                if (allNodes[i].Info.Type == CardType.Normal)
                {
                    this.allNodes[i].AddGift();
                }
                else
                {
                    InGiftIndex++;
                }
            }
            // Only the four pair types are kept in propDict, which the match, hint and laser logic
            // scan.
            if (allCardInfos[i].Type == CardType.MatchBackElimination || allCardInfos[i].Type == CardType.MatchFrontElimination || allCardInfos[i].Type == CardType.SecondMatchBackElimination || allCardInfos[i].Type == CardType.SecondMatchFrontElimination)
            {
                propDict.Add(i, allCardInfos[i].Type);
            }
        }

        #endregion
        #endregion

        #region 保存卡牌起始位置 发卡初始化
        // Both positions are read after the loop, because they depend on the final split indices.
        this.mainHeadPos = this.allCardInfos[this.splitSubAndMainIndex].LocalPosition;
        this.subHeadPos = this.allCardInfos[this.subCardInfosHead].LocalPosition;
        #endregion


        #region 上牌组发牌
        // Both deal coroutines run at the same time, and each raises and lowers the shadow for
        // itself.
        StartCoroutine(UpperCardAnimEnumerator(InDeal, AnimPath));
        #endregion

        #region 副牌和主牌堆生成
        StartCoroutine(SubAndMainCardAnimEnumerator());
        #endregion
    }

    /// <summary>
    /// 上牌组发牌动画
    /// </summary>
    /// <param name="InDeal">发牌顺序集合</param>
    /// <param name="InAnimPath">贝塞尔路径集合</param>
    private IEnumerator UpperCardAnimEnumerator(IList<int> InDeal, IDictionary<int, Vector3[]> InAnimPath)
    {
        // 创建的时候阻塞
        this.SetShadowActivity(true);
        float animTime = 0.8f;
        WaitForSeconds cardWait = new WaitForSeconds(0.05f);
        WaitForSeconds layerWait = new WaitForSeconds(0.4f);
        // Cards fly in InDeal order, 0.05 s apart, each along its Bezier path in 0.8 s.
        for (int oper = 0, length = InDeal.Count; oper < length; oper++)
        {
            int index = InDeal[oper];
            Transform nodeTrans = this.allNodes[index].Trans;

            // The sibling index is set before the tween, so overlapping cards stack as the level
            // asset lays them out.
            nodeTrans.SetSiblingIndex(this.allCardInfos[index].SiblingIndex);
            nodeTrans.DOLocalPath(InAnimPath[index], animTime, PathType.Linear, PathMode.Full3D, 10);
            nodeTrans.DOLocalRotateQuaternion(this.allCardInfos[index].LocalRotation, animTime);

            yield return cardWait;

            // From the third card on, a change of Level between consecutive cards adds a 0.4 s
            // pause.
            if (1 < oper && this.allCardInfos[InDeal[oper - 1]].Level != this.allCardInfos[index].Level)
            {
                yield return layerWait;
            }
        }

        yield return layerWait;

        #region 上牌组活动处理以及初始化
        // After dealing, removable face-up cards start an intro animation by type. A gift card
        // plays In and then loops Idle.
        foreach (var itor in this.frontUpperCardDict)
        {
            CardNode node = this.allNodes[itor.Key];
            if (node.CanBeEliminated())
            {
                switch (node.Info.Type)
                {
                    case CardType.SecondElimination:
                        node.PlayAnim(AnimClip.SecondAppear);
                        break;
                    case CardType.AddNumCard:
                        node.PlayAnim(AnimClip.CardUp_in);
                        break;
                    case CardType.SubNumCard:
                        node.PlayAnim(AnimClip.CardDown_in);
                        break;
                    default:
                        if (node.IsGiftCard)
                        {
                            node.PlayGiftAnim(currentLevelData.ID, CardNode.GiftAnimName.In).Complete +=
                                (Spine.TrackEntry Entry) =>
                                {
                                    node.PlayGiftAnim(currentLevelData.ID, CardNode.GiftAnimName.Idle);
                                };
                        }
                        break;
                }
            }
        }
        // Face-up pair cards start their idle or appear animation.
        foreach (var itor in this.propDict)
        {
            if (this.allCardInfos[itor.Key].IsShow)
            {
                switch (itor.Value)
                {
                    case CardType.SecondElimination:
                        this.allNodes[itor.Key].PlayAnim(AnimClip.SecondAppear);
                        break;
                    case CardType.MatchFrontElimination:
                        this.allNodes[itor.Key].PlayAnim(AnimClip.MatchMaleIdle, true);
                        break;
                    case CardType.MatchBackElimination:
                        this.allNodes[itor.Key].PlayAnim(AnimClip.MatchFemaleIdle, true);
                        break;
                    case CardType.SecondMatchFrontElimination:
                        this.allNodes[itor.Key].PlayAnim(AnimClip.SecondMatchFrontAppear);
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion

        #region 创建右侧按钮
        int currentID = currentLevelData.ID;
        // The right-prop guide runs once per level ID, kept by a PlayerPrefs key. It is limited to
        // IDs ending in 0001 whose digit at /10000 % 10 is below 6; for example, 10010001 gives
        // 1001 % 10 = 1.
        bool IsNeedGuide = currentID % 10000 == 1 && currentID / 10000 % 10 < 6 && PlayerPrefs.GetInt(currentID + "_RigthPropGuide", 0) == 0;
        var trigger = StaticData.Handle.SelectTByID<BottomPropTrigger>(currentID);

        // The callback runs when the props are in place or the guide has finished. It starts a
        // waiting timer, the reward queue and the prop triggers, and lowers the shadow raised at
        // the top.
        StartCoroutine(
            this.mainUI.InitRightProps(IsNeedGuide, currentLevelData.SelectableTool.Split('|'), rabbitJokerSwitch, laserGunSwitch, () =>
            {
                PlayerPrefs.SetInt(currentID + "_RigthPropGuide", 1);
                if (this.timerState == TimerState.Waiting)
                {
                    this.mainUI.StartCountdown(this.leftTime);
                    this.timerState = TimerState.Running;
                }
                InitRewardUIData();
                this.mainUI.InitPropTrigger(trigger.UpCardCount, trigger.SubCardCount);
                SetShadowActivity(false);
            })
            );
        #endregion

        // Without the guide, the same start-up runs here. With it, the callback does the work, so
        // the shadow is lowered once on either path.
        if (!IsNeedGuide)
        {
            #region 发牌完毕开启计时器 牌背动画 开启续牌按钮
            if (this.timerState == TimerState.Waiting)
            {
                this.mainUI.StartCountdown(this.leftTime);
                this.timerState = TimerState.Running;
                yield return new WaitForSeconds(0.5f);
            }
            #endregion

            InitRewardUIData();

            this.SetShadowActivity(false);
        }
    }
    /// <summary>
    /// 副牌和主牌发牌动画
    /// </summary>
    private IEnumerator SubAndMainCardAnimEnumerator()
    {
        //创建的时候阻塞
        this.SetShadowActivity(true);
        float animTime = 0.8f;
        WaitForSeconds wait = new WaitForSeconds(0.04f);
        // Every hand card, and the card at splitSubAndMainIndex, slides to the hand pile position
        // 0.04 s apart.
        for (int i = this.splitUpperAndSubIndex; i < this.splitSubAndMainIndex + 1; i++)
        {
            this.allNodes[i].Trans.DOLocalMove(this.subHeadPos, animTime);
            yield return wait;
        }

        yield return new WaitForSeconds(0.8f);

        // The card at splitSubAndMainIndex is then flipped onto the main pile.
        yield return base.StartCoroutine(MoveAndRotateTransEnumerator(this.splitSubAndMainIndex, true));
        // The stack receives mainCardInfosHead, whose info also supplies the main pile's resting
        // transform.
        this.StackPush(this.mainCardInfosHead);
        // Only the head of the hand pile takes clicks. Each draw passes this on to the next card.
        this.allNodes[this.subCardInfosHead].RaycastEnable = true;
        // The backup slot is set up once the piles are in place.
        this.InitStart7();
        //创建完毕解除阻塞
        this.SetShadowActivity(false);
    }

    /// <summary>
    /// 重置容器自身
    /// </summary>
    private void ResetTransfromRoot()
    {
        if (null != this.cardParent)
        {
            // The previous root is destroyed at once, so the lookups below cannot find its old
            // children.
            DestroyImmediate(this.cardParent.gameObject);
        }
        this.cardParent = UGUITools.AddChild(this.cardsRootObject, this.cardTrans).transform;
        this.upperParent = this.cardParent.Find(UpperParentName);
        this.subParent = this.cardParent.Find(SubParentName);
        this.bombParent = this.cardParent.Find(BombParentName);
        this.mainParent = this.cardParent.Find(MainParentName);
    }
    #endregion
    #endregion

    #region 卡牌游戏逻辑
    /// <summary>
    /// 卡牌点击业务逻辑
    /// </summary>
    /// <param name="InNode">目标物体</param>
    public void OnClickCard(CardNode InNode)
    {
        // Any exception is logged, and the shadow and canvas counters are forced back to zero, so
        // the board is not left blocked.
        try
        {
            ////    正面上半牌组    ////

            this.SetShadowActivity(true);
            // The clicked card ignores further clicks while it is handled. Each path that does not
            // remove it turns clicks back on.
            InNode.RaycastEnable = false;

            // Upper branch: the card must be removable and face up.
            if (InNode.CanBeEliminated() && this.frontUpperCardDict.ContainsKey(InNode.Index))
            {
                // The card on top of the main stack is the one every upper card is matched
                // against.
                int mainTopIndex = this.mainCardStack.Peek();
                CardType type = InNode.Info.Type;
                var mainNodeType = this.allCardInfos[mainTopIndex].Type;
                switch (type)
                {
                    case CardType.Normal:
                        {
                            // A Normal card matches when the top is Normal and CardUtility.IsMatch
                            // agrees. A wildcard top is handled in the next branch.
                            if (mainNodeType == CardType.Normal && CardUtility.IsMatch(InNode.Card, allNodes[mainTopIndex].Card))
                            {
                                // An ordinary match adds one undo step. A gift match clears the
                                // count, so a gift cannot be undone.
                                if (type == CardType.Normal)
                                    this.backStepCount++;
                                if (InNode.IsGiftCard)
                                {
                                    InNode.PlayGiftAnim(currentLevelData.ID, CardNode.GiftAnimName.Out);
                                    this.backStepCount = 0;
                                }

                                // Order matters here. The score comes first because it raises
                                // ContinueTime; then the streak suit; then removal from the upper
                                // dictionaries, which can end the round; then the push.
                                // ShowCardAnimation reads the new ContinueTime.
                                this.AddScore(true);
                                ContinueClick(InNode.Suit);
                                this.SubUpperCard(InNode.Index);
                                this.StackPush(InNode.Index);

                                base.StartCoroutine(this.MoveUpperToMainHeadEnumerator(InNode));

                                this.UpdateAddOrSubCardNum(true);
                                ShowCardAnimation(InNode.Index);

                                // Achievement slot 5 keeps the best ContinueTime reached.
                                var achievement = DynamicData.GetInstance().GetAchievementDataByIndex(5);
                                if (ContinueTime > achievement.Count)
                                {
                                    achievement.Count = ContinueTime;
                                    DynamicData.GetInstance().UpdateAchievementData(achievement);
                                }
                                // The sound steps up with the streak from Streaks1 and stops at
                                // Streaks10.
                                var audio = AudioName.Streaks1 + ContinueTime;

                                if (audio > AudioName.Streaks10)
                                {
                                    audio = AudioName.Streaks10;
                                }
                                MonoSingleton<AudioManager>.Instance.PlaySound(audio);

                                // A match ends the current run of draws from the hand pile.
                                this.ContinueFlopTime = 0;
                            }
                            else if (mainNodeType == CardType.AlmightyCard)
                            {
                                // A wildcard top allows the match but clears undo. Achievement
                                // slot 13 counts the use.
                                if (InNode.IsGiftCard)
                                {
                                    InNode.PlayGiftAnim(currentLevelData.ID, CardNode.GiftAnimName.Out);
                                }

                                this.AddScore(true);
                                this.backStepCount = 0;
                                ContinueClick(InNode.Suit);
                                this.SubUpperCard(InNode.Index);
                                this.StackPush(InNode.Index);

                                base.StartCoroutine(this.MoveUpperToMainHeadEnumerator(InNode));

                                this.UpdateAddOrSubCardNum(true);

                                var achievement = DynamicData.GetInstance().GetAchievementDataByIndex(13);
                                achievement.Count++;
                                DynamicData.GetInstance().UpdateAchievementData(achievement);

                                ShowCardAnimation(InNode.Index);

                                var audio = AudioName.Streaks1 + ContinueTime;

                                if (audio > AudioName.Streaks10)
                                {
                                    audio = AudioName.Streaks10;
                                }
                                MonoSingleton<AudioManager>.Instance.PlaySound(audio);
                                this.ContinueFlopTime = 0;
                            }
                            else
                            {
                                // No match: the card shakes, and clicks are turned back on when
                                // the shake ends.
                                MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.CanNotRemove);
                                InNode.PlayShakeAnim(() =>
                                {
                                    InNode.RaycastEnable = true;
                                });
                            }
                        }
                        break;
                    case CardType.SecondElimination:
                        // SecondElimination accepts a Normal or TimeCard top of matching rank, or
                        // a wildcard top. The && binds tighter than ||.
                        if ((mainNodeType == CardType.Normal || mainNodeType == CardType.TimeCard) &&
                            CardUtility.IsMatch(InNode.Card, this.allNodes[mainTopIndex].Card) ||
                            mainNodeType == CardType.AlmightyCard)
                        {
                            this.backStepCount = 0;
                            // The coroutine spends the main top card and turns this card Normal.
                            // The card stays in the upper layout.
                            StartCoroutine(this.ClearSecondEliminationCardEnumerator(InNode));
                            this.ContinueFlopTime = 0;
                        }

                        // Re-enabled in both outcomes, since the card stays on the board either
                        // way.
                        InNode.RaycastEnable = true;
                        break;
                    case CardType.MatchFrontElimination:
                    case CardType.MatchBackElimination:

                        // Pair cards need a face-up, uncovered partner of the matching type.
                        // GetMatchIndex also drops the partner from propDict.
                        int result = this.GetMatchIndex(this.allCardInfos[InNode.Index].Type);
                        if (-1 != result)
                        {
                            this.propDict.Remove(result);
                            this.propDict.Remove(InNode.Index);
                            this.backStepCount = 0;
                            this.propDict.Remove(result);
                            this.propDict.Remove(InNode.Index);
                            this.allNodes[result].RaycastEnable = false;
                            // Both cards play their animation and then leave the board.
                            this.ClearUpMatchCards(result, InNode.Index);
                            this.ContinueFlopTime = 0;
                        }
                        else
                        {
                            InNode.RaycastEnable = true;
                        }
                        break;
                    case CardType.SecondMatchFrontElimination:
                    case CardType.SecondMatchBackElimination:

                        int secondResult = this.GetMatchIndex(type);
                        if (-1 != secondResult)
                        {
                            this.propDict.Remove(secondResult);
                            this.propDict.Remove(InNode.Index);
                            this.backStepCount = 0;
                            // The front card stays, gets a new number and becomes Normal, so it
                            // keeps taking clicks. The back card leaves.
                            if (type == CardType.SecondMatchFrontElimination)
                            {
                                InNode.RaycastEnable = true;
                                this.ClearUpSecondMatchCards(InNode.Index, secondResult);
                            }
                            else
                            {
                                this.allNodes[secondResult].RaycastEnable = true;
                                this.ClearUpSecondMatchCards(secondResult, InNode.Index);
                            }
                            this.ContinueFlopTime = 0;
                        }
                        else
                        {
                            InNode.RaycastEnable = true;
                        }
                        break;
                    case CardType.TimeCard:
                        // TimeCard uses the same match test. ClearAddTimeCard handles the score,
                        // the removal and the clock, and undo is cleared.
                        if (mainNodeType == CardType.Normal && CardUtility.IsMatch(InNode.Card, this.allNodes[mainTopIndex].Card))
                        {
                            ContinueClick(InNode.Suit);
                            this.backStepCount = 0;
                            this.ClearAddTimeCard(InNode);
                            this.UpdateAddOrSubCardNum(true);

                            ShowCardAnimation(InNode.Index);

                            var achievement = DynamicData.GetInstance().GetAchievementDataByIndex(5);
                            if (ContinueTime > achievement.Count)
                            {
                                achievement.Count = ContinueTime;
                                DynamicData.GetInstance().UpdateAchievementData(achievement);
                            }
                            var audio = AudioName.Streaks1 + ContinueTime;

                            if (audio > AudioName.Streaks10)
                            {
                                audio = AudioName.Streaks10;
                            }
                            MonoSingleton<AudioManager>.Instance.PlaySound(audio);
                            this.ContinueFlopTime = 0;
                        }
                        else if (mainNodeType == CardType.AlmightyCard)
                        {
                            this.backStepCount = 0;
                            ContinueClick(InNode.Suit);
                            this.ClearAddTimeCard(InNode);
                            this.UpdateAddOrSubCardNum(true);
                            ShowCardAnimation(InNode.Index);

                            var achievement = DynamicData.GetInstance().GetAchievementDataByIndex(13);
                            achievement.Count++;
                            DynamicData.GetInstance().UpdateAchievementData(achievement);
                            this.ContinueFlopTime = 0;
                        }
                        else
                        {
                            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.CanNotRemove);
                            InNode.PlayShakeAnim(() =>
                            {
                                InNode.RaycastEnable = true;
                            });
                        }
                        break;
                    // AddNumCard and SubNumCard follow the Normal rules with a spin animation, and
                    // undo is cleared.
                    case CardType.AddNumCard:
                    case CardType.SubNumCard:
                        if (mainNodeType == CardType.Normal && CardUtility.IsMatch(InNode.Card, this.allNodes[mainTopIndex].Card))
                        {
                            this.backStepCount = 0;
                            this.AddScore(true);
                            ContinueClick(InNode.Suit);
                            this.SubUpperCard(InNode.Index);
                            this.StackPush(InNode.Index);
                            InNode.PlayAnim(type == CardType.AddNumCard ? AnimClip.CardUp_spin : AnimClip.CardDown_spin);

                            base.StartCoroutine(this.MoveUpperToMainHeadEnumerator(InNode));

                            this.UpdateAddOrSubCardNum(true);
                            ShowCardAnimation(InNode.Index);

                            var achievement = DynamicData.GetInstance().GetAchievementDataByIndex(5);
                            if (ContinueTime > achievement.Count)
                            {
                                achievement.Count = ContinueTime;
                                DynamicData.GetInstance().UpdateAchievementData(achievement);
                            }
                            this.ContinueFlopTime = 0;
                        }
                        else if (mainNodeType == CardType.AlmightyCard)
                        {
                            this.backStepCount = 0;
                            this.AddScore(true);
                            ContinueClick(InNode.Suit);
                            this.SubUpperCard(InNode.Index);
                            this.StackPush(InNode.Index);
                            InNode.PlayAnim(type == CardType.AddNumCard ? AnimClip.CardUp_spin : AnimClip.CardDown_spin);

                            base.StartCoroutine(this.MoveUpperToMainHeadEnumerator(InNode));

                            this.UpdateAddOrSubCardNum(true);
                            ShowCardAnimation(InNode.Index);

                            var achievement = DynamicData.GetInstance().GetAchievementDataByIndex(13);
                            achievement.Count++;
                            DynamicData.GetInstance().UpdateAchievementData(achievement);
                            this.ContinueFlopTime = 0;
                        }
                        else
                        {
                            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.CanNotRemove);
                            InNode.PlayShakeAnim(() =>
                            {
                                InNode.RaycastEnable = true;
                            });
                        }
                        break;
                    default:
                        break;
                }
                this.SetShadowActivity(false);                
            }
            else if (InNode.Index == this.subCardInfosHead || InNode.Trans.parent == this.subParent)
            {
                ////    正面下半牌组    ////

                MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.CardFlip);
                // Counts draws since the last upper match, for the icon on the left of the screen.
                // Undoing a draw lowers it again.
                this.ContinueFlopTime++;
                // Shakes any upper cards that match the current top before the new card is drawn.
                this.ShowTooltip();
                this.UpdateAddOrSubCardNum(true);
                // Drawing breaks the score streak and the bonus streak, and it can be undone.
                this.InterruptAddScoreContinueTime();

                this.backStepCount++;
                InterruptContinueClick();

                base.StartCoroutine(this.MoveSubToHeadEnumerator());
                this.SetShadowActivity(false);
            }
            else
            {
                // The card was neither removable in the layout nor on the hand pile, so clicks are
                // simply turned back on.
                InNode.RaycastEnable = true;
                this.SetShadowActivity(false);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("E    Card handle catch exception    E    " + ex.Message);
            this.shadowCount = this.shadowCanvasCount = 0;
            this.shadowGameObj.SetActive(false);
            this.shadowCanvas.enabled = false;
            InNode.RaycastEnable = true;
        }
    }


    private void ShowCardAnimation(int index)
    {
        bool isAddCoin = false;
        // playGold is cleared only when the streak breaks, not between plays, so each play pays the
        // running total. Example with CardRemoveInitial 1 and CardRemovePara 1: the first three
        // plays of a streak pay 1, 3 and 6 gold.
        this.playGold += Mathf.RoundToInt(currentLevelData.CardRemoveInitial *
                    Mathf.Pow(this.continueTime, this.currentLevelData.CardRemovePara));
        // Gold is paid only when the running total is positive, for example when CardRemoveInitial
        // is above zero.
        if (this.playGold > 0)
        {
            this.removeCardGold += this.playGold;
            base.StartCoroutine(this.AddGoldIEnumerator(this.playGold, index));
            isAddCoin = true;
        }
        //当连续消除次数>2时显示连动动画
        if (continueTime > 2)
        {
            // The streak effect starts from the third match in a row, once continueTime exceeds 2.
            StartCoroutine(ShowContinueEffect(index, isAddCoin));
        }
    }
    /// <summary>
    /// 展示奖励金币动画
    /// </summary>
    /// <param name="tmpGold"></param>
    /// <param name="InIndex"></param>
    /// <returns></returns>
    IEnumerator AddGoldIEnumerator(int tmpGold, int InIndex, bool isWild = false)
    {
        CardPoolItem item = MonoSingleton<CardPools>.Instance.GetPoolItem(CardType.CardGetCoin);
        // isWild doubles the credited amount and adds "x2" to the label. Settlement uses it for
        // leftover non-Normal cards.
        item.Trans.Find("coin/fnt").GetComponent<Text>().text = tmpGold + (isWild ? "x2" : string.Empty);
        item.Trans.Find("coin/Particle System").GetComponent<ParticleSystem>().Play();
        item.Trans.Find("coin").GetComponent<Animation>().Play("coin_get");
        UGUITools.AddChild(item.GameObj, topCanvas, this.allCardInfos[InIndex].LocalPosition, Vector3.one, Quaternion.identity, int.MaxValue);

        Player.Instance.ChangeLocalGold(Player.Instance.Gold + (isWild ? tmpGold * 2 : tmpGold), true);
        yield return new WaitForSeconds(2f);
        // The pooled coin effect goes back after 2 s, and the gold is already credited by then.
        MonoSingleton<CardPools>.Instance.BackGameObject(item);
    }

    /// <summary>
    /// 重置消除卡牌与上牌组的关系
    /// </summary>
    /// <param name="InNode">待重置节点</param>
    private void ResetTheRelationship(CardNode InNode)
    {
        // For each card under InNode, InNode is removed from that card's UpperNodes. A card left
        // with none is uncovered: it takes clicks, and it turns face up with an animation, or is
        // registered at once when show-all has already turned it.
        CardInfo info = InNode.Info;
        if (null != info.SubNodes)
        {
            int count;
            if (0 < (count = info.SubNodes.Count))
            {
                List<int> tmpSubNodes = info.SubNodes;
                List<int> tmpList;
                for (int i = 0; i < count; i++)
                {
                    tmpList = allCardInfos[tmpSubNodes[i]].UpperNodes;
                    tmpList.Remove(InNode.Index);
                    if (0 == tmpList.Count)
                    {
                        this.allNodes[tmpSubNodes[i]].RaycastEnable = true;
                        if (this.isNotUseShowAllCardProps)
                        {
                            base.StartCoroutine(this.TurnCardEnumerator(tmpSubNodes[i], true));
                        }
                        else
                        {
                            // Under show-all the card already shows its number, so the number goes
                            // back into the pool and the card joins the upper dictionaries without
                            // a flip.
                            this.AddCardToPool(this.allNodes[tmpSubNodes[i]].CardNum);
                            this.PlayAnim(tmpSubNodes[i]);
                            this.AddUpperCard(tmpSubNodes[i]);

                            this.CheckMatchProps(tmpSubNodes[i]);
                            if (this.isUseTooltipProps)
                            {
                                this.AddTooltipHighLight();
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// 翻牌动画
    /// </summary>
    /// <param name="InIndex">目标卡索引</param>
    /// <param name="InIsTurnBackcard">是否是翻背面为正面</param>
    private IEnumerator TurnCardEnumerator(int InIndex, bool InIsTurnBackcard)
    {
        // The card turns edge-on in 0.2 s, swaps its face at 90 degrees through TurnNode, and
        // turns back.
        float animTime = 0.2f;
        this.SetShadowCanvasEnable(true);
        var node = this.allNodes[InIndex];
        WaitForSeconds wait = new WaitForSeconds(animTime);
        Vector3 end = node.Trans.localEulerAngles;

        node.Trans.DORotate(end + Vector3.up * 90, animTime);
        yield return wait;

        // TurnNode replaces the card's object, so node is reassigned before the second half of the
        // turn.
        node = this.TurnNode(InIndex, InIsTurnBackcard);

        node.Trans.DORotate(end, animTime);
        yield return wait;


        // A card turned face up rejoins the upper dictionaries and is checked for a pair partner.
        // One turned face down is not.
        if (InIsTurnBackcard)
        {
            this.AddUpperCard(InIndex);
            this.CheckMatchProps(InIndex);
            if (this.isUseTooltipProps)
            {
                this.AddTooltipHighLight();
            }
        }

        PlayAnim(InIndex);

        this.SetShadowCanvasEnable(false);
    }

    private void PlayAnim(int InIndex)
    {
        // Starts the idle or appear animation for the card's type. GetCard and LaserGun trigger
        // their effect, and those two and AlmightyCard clear the undo count.
        switch (this.allCardInfos[InIndex].Type)
        {
            case CardType.Normal:
                // Gift animations run only on levels the static data marks as Christmas levels.
                if (this.allNodes[InIndex].IsGiftCard && Framework.SQLite3.StaticData.GetInstance().ContainsChristmas(currentLevelData.ID))
                {
                    this.allNodes[InIndex].PlayGiftAnim(currentLevelData.ID, CardNode.GiftAnimName.In).Complete +=
                    (Spine.TrackEntry Entry) =>
                    {
                        this.allNodes[InIndex].PlayGiftAnim(currentLevelData.ID, CardNode.GiftAnimName.Idle);
                    };
                }
                break;
            case CardType.SecondElimination:
                allNodes[InIndex].PlayAnim(AnimClip.SecondAppear);
                break;
            case CardType.MatchFrontElimination:
                allNodes[InIndex].PlayAnim(AnimClip.MatchMaleIdle, true);
                break;
            case CardType.MatchBackElimination:
                allNodes[InIndex].PlayAnim(AnimClip.MatchFemaleIdle, true);
                break;
            case CardType.SecondMatchFrontElimination:
                allNodes[InIndex].PlayAnim(AnimClip.SecondMatchFrontAppear);
                break;
            case CardType.SecondMatchBackElimination:
                allNodes[InIndex].PlayAnim(AnimClip.SecondMatchBackIdle);
                break;
            case CardType.AddNumCard:
                allNodes[InIndex].PlayAnim(AnimClip.CardUp_in);
                break;
            case CardType.SubNumCard:
                allNodes[InIndex].PlayAnim(AnimClip.CardDown_in);
                break;
            case CardType.AlmightyCard:
                this.backStepCount = 0;
                allNodes[InIndex].PlayAnim(AnimClip.AlmightyAppear, true);
                break;
            case CardType.GetCard:
                this.backStepCount = 0;
                // GetCard adds as many hand cards as the Num of ItemSkill row 40000001, then draws
                // one.
                base.StartCoroutine(
                    this.AddCardEnumerator(Framework.SQLite3.StaticData.Handle.SelectTByID<ItemSkill>(40000001).Num)
                    );
                break;
            case CardType.LaserGun:
                this.backStepCount = 0;
                // true makes the laser draw the next hand card when it finishes, if upper cards
                // remain.
                this.UseLaserGunProps(true);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 副牌组点击业务逻辑
    /// </summary>
    private IEnumerator MoveSubToHeadEnumerator()
    {
        // An empty pile, where head is below tail, does nothing.
        if (this.subCardInfosHead < this.subCardInfosTail)
        {
            yield break;
        }

        this.SetShadowActivity(true);

        // Lowered before the animation, so the label and the empty-pile buttons update at once.
        this.usableCardNum--;
        yield return base.StartCoroutine(this.MoveAndRotateTransEnumerator(this.subCardInfosHead, true));
        this.StackPush(this.subCardInfosHead);
        yield return null;

        // A special card's effect fires after the card lands on the main stack.
        PlayAnim(this.subCardInfosHead);
        yield return null;

        if (this.isUseTooltipProps)
        {
            this.AddTooltipHighLight();
        }

        // The head moves to the next card down through NextIndex, and that card becomes the
        // clickable one unless the pile is now empty (head below tail).
        this.subCardInfosHead = this.allNodes[this.subCardInfosHead].NextIndex;
        if (this.subCardInfosHead >= this.subCardInfosTail)
        {
            this.allNodes[this.subCardInfosHead].RaycastEnable = true;
        }

        this.SetShadowActivity(false);
    }

    /// <summary>
    /// 上牌组点击业务逻辑
    /// </summary>
    private IEnumerator MoveUpperToMainHeadEnumerator(CardNode InNode)
    {
        float animTime = 0.3f;
        this.SetShadowCanvasEnable(true);
        if (this.isUseTooltipProps)
        {
            InNode.SetTooltipHighLightActive(false);
        }

        InNode.ChangeToNormal(CardType.Normal);
        InNode.Trans.SetParent(this.mainParent);
        InNode.Trans.SetAsLastSibling();
        var nodeTrans = InNode.Trans;

        // Cards within 132 units horizontally of the main pile slide straight in. Farther ones
        // also spin a full turn toward the side they come from.
        if (Mathf.Abs(nodeTrans.localPosition.x - mainHeadPos.x) < 132)
        {
            nodeTrans.DOLocalMove(this.mainHeadPos, animTime).SetEase(Ease.InBack);

        }
        else
        {
            float delta = nodeTrans.localPosition.x < mainHeadPos.x ? -360 : 360;
            nodeTrans.DOLocalMove(this.mainHeadPos, animTime).SetEase(Ease.InBack);
            nodeTrans.DOLocalRotate(Vector3.forward * delta, animTime, RotateMode.FastBeyond360);
        }

        // Uncovering happens as the move starts, so the cards beneath begin turning while this one
        // flies.
        this.ResetTheRelationship(InNode);

        animTime *= 0.5f;
        // After half the tween time and one frame, the card is snapped to the main pile's template
        // transform.
        yield return new WaitForSeconds(animTime);

        yield return new WaitForEndOfFrame();
        var info = this.allCardInfos[this.mainCardInfosHead];
        nodeTrans.localPosition = info.LocalPosition;
        nodeTrans.localRotation = info.LocalRotation;
        nodeTrans.localScale = info.LocalScale;

        if (this.isUseTooltipProps)
        {
            this.AddTooltipHighLight();
        }

        this.SetShadowCanvasEnable(false);
    }

    /// <summary>
    /// 消除次消除卡牌
    /// </summary>
    /// <param name="InNode"></param>
    private IEnumerator ClearSecondEliminationCardEnumerator(CardNode InNode)
    {
        this.SetShadowActivity(true);
        float animTime = 0.6f;
        WaitForSeconds wait = new WaitForSeconds(animTime);

        var achievement = DynamicData.GetInstance().GetAchievementDataByIndex(6);
        if (null != achievement)
        {
            achievement.Count++;
            DynamicData.GetInstance().UpdateAchievementData(achievement);
        }

        // The main top card is the one spent on the jelly card.
        int index = this.StackPop();
        var node = this.allNodes[index];

        node.Trans.DOLocalMove(InNode.Trans.localPosition, animTime);
        node.Trans.DOLocalRotate(Vector3.forward * 390, animTime, RotateMode.FastBeyond360).SetEase(Ease.InCubic);
        yield return wait;

        // The pool item changes type at once. The node becomes Normal when the disappear animation
        // ends.
        this.poolItems[InNode.Index].ChangeType(CardType.Normal);
        MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.JellyHit);
        InNode.PlayAnim(AnimClip.SecondDisappear, false, (Spine.TrackEntry entry) =>
        {
            InNode.ChangeToNormal(CardType.Normal);
        });
        var pos = InNode.Trans.localPosition;
        // The spent card is then thrown off: straight up 1000 if it is within 264 units of the
        // main pile horizontally, otherwise 960 sideways and 200 up.
        if (Mathf.Abs(pos.x - this.mainHeadPos.x) < 264)
        {
            pos.y += 1000;
        }
        else
        {
            float delta = pos.x < this.mainHeadPos.x ? -960 : 960;
            pos.x += delta;
            pos.y += 200;
        }
        node.Trans.DOLocalMove(pos, animTime);
        node.Trans.DOLocalRotate(Vector3.forward * 720, animTime, RotateMode.FastBeyond360);
        yield return wait;

        this.BackGameObjectToPool(index);

        // If the stack is now empty, a hand card is drawn automatically so the next click has a
        // top to match.
        if (0 == this.mainCardStack.Count)
        {
            this.StartCoroutine(this.MoveSubToHeadEnumerator());
            this.UpdateAddOrSubCardNum(true);
        }
        else
        {
            if (this.isUseTooltipProps)
            {
                this.AddTooltipHighLight();
            }
        }

        this.SetShadowActivity(false);
    }

    /// <summary>
    /// 使用计时器卡牌
    /// </summary>
    /// <param name="InNode">卡牌脚本类</param>
    /// <param name="InIsUseLaserGun">是否由激光枪消除</param>
    private void ClearAddTimeCard(CardNode InNode, bool InIsUseLaserGun = false)
    {
        // The pause lasts until the clock reaches the timer, so no time ticks away while it flies.
        this.Pause(true);
        Transform card = InNode.Trans.Find("TimeCard");
        Transform clock = card.Find("Clock");
        // The clock is detached first so that it survives the destruction of the card front.
        clock.SetParent(this.upperParent, true);
        DestroyImmediate(card.gameObject);

        Transform trail = clock.Find("trail");
        if (null != trail)
        {
            trail.gameObject.SetActive(true);
        }

        clock.DOMove(this.mainUI.ClockPos, 0.4f).SetEase(Ease.InFlash).OnComplete(() =>
        {
            DestroyImmediate(clock.gameObject);
            // Bonus seconds come from AddTime. The UI returns the new remaining time, capped
            // against the level time by its own logic.
            int time = Card.Controller.AddTime.Instance.GetTime();
            this.leftTime = this.mainUI.AddTime(time, this.leftTime, this.levelTime);
            this.mainUI.DisplayAddTime(time);
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.Addtime);
            this.Pause(false);
        });

        // Scored with the streak, like a normal match, before removal can end the round.
        this.AddScore(true);
        this.SubUpperCard(InNode.Index);

        if (InIsUseLaserGun)
        {
            this.BackGameObjectToPool(InNode.Index);//如果使用了激光枪则不入栈，只是隐藏
            this.ResetTheRelationship(InNode);
        }
        else
        {
            this.StackPush(InNode.Index);

            base.StartCoroutine(this.MoveUpperToMainHeadEnumerator(InNode));
        }
    }

    /// <summary>
    /// 减/增去记牌费用
    /// </summary>
    private void UpdateAddOrSubCardNum(bool InIsPositive = true)
    {
        // +1 after a play or draw and -1 on undo. AddNumCard moves with it and SubNumCard against
        // it.
        int add = InIsPositive ? 1 : -1;
        // Normal mode changes only face-up cards. Show-all mode walks every upper card.
        if (this.isNotUseShowAllCardProps)
        {
            foreach (var item in this.frontUpperCardDict)
            {
                if (allNodes[item.Key].CanBeEliminated())
                {
                    switch (allCardInfos[item.Key].Type)
                    {
                        case CardType.AddNumCard:
                            allNodes[item.Key].ChangeCard(add);
                            allNodes[item.Key].PlayAnim(AnimClip.CardUp_spin);
                            break;
                        case CardType.SubNumCard:
                            allNodes[item.Key].ChangeCard(-add);
                            allNodes[item.Key].PlayAnim(AnimClip.CardDown_spin);
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        else
        {
            foreach (var item in this.allUpperCardDict)
            {
                if (allNodes[item.Key].CanBeEliminated())
                {
                    switch (allCardInfos[item.Key].Type)
                    {
                        case CardType.AddNumCard:
                            allNodes[item.Key].ChangeCard(add);
                            allNodes[item.Key].PlayAnim(AnimClip.CardUp_spin);
                            break;
                        case CardType.SubNumCard:
                            allNodes[item.Key].ChangeCard(-add);
                            allNodes[item.Key].PlayAnim(AnimClip.CardDown_spin);
                            break;
                        default:
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 展示连动效果特效
    /// </summary>
    /// <param name="InIndex"></param>
    /// <returns></returns>
    IEnumerator ShowContinueEffect(int InIndex, bool InAddCoin = false)
    {
        CardPoolItem item = MonoSingleton<CardPools>.Instance.GetPoolItem(CardType.ContinueEffect);
        // The label reads "N streak" for 1 and "N streaks" otherwise.
        item.Trans.Find("Streak/streak").GetComponent<Text>().text = this.ContinueTime +
            " streak" + (this.ContinueTime == 1 ? string.Empty : "s");
        item.Trans.Find("Streak/Particle System").GetComponent<ParticleSystem>().Play();
        item.Trans.Find("Streak").GetComponent<Animation>().Play("streak");
        if (InAddCoin)
        {
            // When a coin pops at the same spot, the streak label sits 85 units higher so the two
            // do not overlap.
            UGUITools.AddChild(item.GameObj, topCanvas, this.allCardInfos[InIndex].LocalPosition + new Vector3(0, 85, 0), Vector3.one, Quaternion.identity, int.MinValue);
        }
        else
        {
            UGUITools.AddChild(item.GameObj, topCanvas, this.allCardInfos[InIndex].LocalPosition, Vector3.one, Quaternion.identity, int.MinValue);
        }
        yield return new WaitForSeconds(1);
        MonoSingleton<CardPools>.Instance.BackGameObject(item);
    }

    /// <summary>
    /// 卡牌匹配提示
    /// </summary>
    private void ShowTooltip()
    {
        // Called on each draw. It shakes face-up upper cards that match the new top, removable
        // pairs of prop cards, and the backup card's matches.
        var mainCardNode = this.allNodes[this.mainCardStack.Peek()];

        foreach (var item in this.frontUpperCardDict)
        {
            if (this.allNodes[item.Key].IsMatch(mainCardNode))
            {
                this.allNodes[item.Key].PlayShakeAnim();
            }
        }
        foreach (var first in this.propDict)
        {
            if (this.allNodes[first.Key].CanBeEliminated())
            {
                foreach (var second in this.propDict)
                {
                    if (first.Key != second.Key && this.allNodes[second.Key].CanBeEliminated() && this.allNodes[first.Key].IsMatch(this.allNodes[second.Key]))
                    {
                        this.allNodes[first.Key].PlayShakeAnim();
                        this.allNodes[second.Key].PlayShakeAnim();
                    }
                }
            }
        }
        if (!isBackupEmpty)
            this.ShowStar7Tip();
    }

    /// <summary>
    /// 卡牌匹配高亮提示
    /// </summary>
    private void AddTooltipHighLight()
    {
        // Stays true only while no highlight is found. It then decides whether the draw hint is
        // shown.
        bool isSafe = true;
        if (this.mainCardStack.Count > 0)
        {
            var mainCardNode = this.allNodes[this.mainCardStack.Peek()];

            foreach (var item in this.frontUpperCardDict)
            {
                if (this.allNodes[item.Key].IsMatch(mainCardNode))
                {
                    isSafe = false;
                    this.allNodes[item.Key].SetTooltipHighLightActive(true);
                }
                else
                {
                    this.allNodes[item.Key].SetTooltipHighLightActive(false);
                }
            }
        }
        // A prop card lit as one of a pair stays lit when a later pass finds no partner for it.
        HashSet<int> litProps = new HashSet<int>();
        foreach (var first in this.propDict)
        {
            if (this.allNodes[first.Key].CanBeEliminated())
            {
                foreach (var second in this.propDict)
                {
                    // Prop pairs are matched by card type, not by rank.
                    if (first.Key != second.Key && this.allNodes[second.Key].CanBeEliminated() && CardUtility.IsMatch(this.allCardInfos[first.Key].Type, this.allCardInfos[second.Key].Type))
                    {
                        isSafe = false;
                        this.allNodes[first.Key].SetTooltipHighLightActive(true);
                        this.allNodes[second.Key].SetTooltipHighLightActive(true);
                        litProps.Add(first.Key);
                        litProps.Add(second.Key);
                    }
                    else if (!litProps.Contains(second.Key))
                    {
                        this.allNodes[second.Key].SetTooltipHighLightActive(false);
                    }
                }
            }
        }
        if (isSafe)
        {
            // With no highlight, the hint is still kept off when the layout is empty or no hand
            // cards remain; for example, 0 usable cards makes it false.
            isSafe = !(this.allUpperCardDict.Count == 0 && this.frontUpperCardDict.Count == 0 || 0 == this.usableCardNum);
        }
        if (isSafe)
        {
            // A single pooled hint is created on first need and moved to the front afterwards.
            if (null == this.toolTipItem)
            {
                this.toolTipItem = MonoSingleton<CardPools>.Instance.GetPoolItem(CardType.Tooltip);
                UGUITools.AddChild(this.toolTipItem.GameObj, this.subParent, this.subHeadPos, Vector3.one, Quaternion.identity, int.MinValue).name = "ToolTip";
            }
            else
            {
                this.toolTipItem.Trans.SetAsLastSibling();
            }
        }
        else
        {
            if (null != this.toolTipItem)
            {
                MonoSingleton<CardPools>.Instance.BackGameObject(this.toolTipItem);
                this.toolTipItem = null;
            }
        }
    }

    /// <summary>
    /// 移除卡牌匹配高亮提示
    /// </summary>
    private void ClearTooltioHighLight()
    {
        foreach (var item in this.frontUpperCardDict)
        {
            this.allNodes[item.Key].SetTooltipHighLightActive(false);
        }
        foreach (var item in this.propDict)
        {
            this.allNodes[item.Key].SetTooltipHighLightActive(false);
        }
    }
    #endregion

    #region 解决基础接口逻辑
    #region 添加卡牌
    /// <summary>
    /// 点击添加卡牌业务逻辑
    /// </summary>
    private void OnClickAddCardBtn()
    {
        // Price is ExtraCardCost + addCardTimes × CostInterval, capped at CostThreshold. For
        // example, 100 + 2 × 50 = 200 is shown as 150 with a threshold of 150.
        int tmpGold = this.currentLevelData.ExtraCardCost + this.addCardTimes * currentLevelData.CostInterval;
        tmpGold = tmpGold > this.currentLevelData.CostThreshold ? this.currentLevelData.CostThreshold : tmpGold;

        this.moreCardCosText.text = tmpGold.ToString();
        if (Player.Instance.Gold >= tmpGold)
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.CoinsBuyBTN);
            // Bought cards cannot be undone.
            this.backStepCount = 0;
            Player.Instance.Gold -= tmpGold;
            this.GoldCoastCount += tmpGold;

            this.addCardTimes++;

            this.isAddCard = true;
            this.addedCardCount = 0;
            // Tells the generator how many upper cards remain and how many cards are being added.
            this.dynamicAlgorithm.SetAddCard(this.allUpperCardDict.Count, this.addCardCount);
            base.StartCoroutine(this.AddCard(this.addCardCount));

            Assets.PeltaLor.utils.PeltaLorLog.Instance.GpLogGoldSpend(tmpGold, "AddCard", true);
        }
        else
        {
            // Not enough gold opens the need-gold prompt, and nothing is charged.
            MainFrontController.Instance.PopNeedGold();
        }
    }
    private IEnumerator AddCard(int InAddCount)
    {
        // The pause and the shadow are held across the whole animation and released at the end.
        Pause(true);
        this.SetShadowActivity(true);
        float animTime = 0.15f;
        WaitForSeconds wait = new WaitForSeconds(animTime);
        yield return wait;
        // The new cards form the whole hand pile at the end of the list. For example, Count 60 and
        // 3 cards give indices 60–62, tail 60 and head 62.
        this.subCardInfosHead = this.allCardInfos.Count;
        this.subCardInfosTail = this.subCardInfosHead;
        for (int i = this.subCardInfosHead, count = 0; count < InAddCount; i++, count++)
        {
            // Each new info is built from the template at splitUpperAndSubIndex, face down and
            // Normal.
            this.allCardInfos.Add(new CardInfo(false, CardType.Normal, this.allCardInfos[this.splitUpperAndSubIndex]));

            this.poolItems.Add(this.CreateCardGameObject(this.subParent, CardType.BackCard, this.path[0], Vector3.one, new Quaternion(0, 0, 0.7f, 0.7f), int.MinValue));
            this.allNodes.Add(this.poolItems[i].Node);
            // NextIndex i - 1 links each card to the previous one, so walking down from the head
            // ends at the tail.
            this.allNodes[i].Init(i, int.MinValue, this.allCardInfos[i], CardPlace.Sub, this, i - 1);

            this.allNodes[i].Trans.DOLocalPath(this.path, animTime, PathType.Linear, PathMode.Full3D, 10);
            this.allNodes[i].Trans.DOLocalRotate(Vector3.zero, animTime);
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.CardFlip);

            yield return wait;
            // The counter rises per card after it arrives, and each rise refreshes the label and
            // the buttons.
            this.usableCardNum++;
        }

        this.subCardInfosHead += InAddCount - 1;
        // Only the new head takes clicks.
        this.allNodes[this.subCardInfosHead].RaycastEnable = true;
        if (this.isUseTooltipProps)
        {
            this.AddTooltipHighLight();
        }
        this.SetShadowActivity(false);

        this.Pause(false);
    }
    #endregion

    #region 回退
    /// <summary>
    /// 回退
    /// </summary>
    private void GoBack()
    {
        if (0 < this.backStepCount)
        {
            // Achievement slot 18 is counted before the gold check.
            var achievement = DynamicData.GetInstance().GetAchievementDataByIndex(18);
            achievement.Count++;
            DynamicData.GetInstance().UpdateAchievementData(achievement);

            // Same formula as the backStepTimes setter. For example, BackoutCost 10, interval 5
            // and 3 earlier undos give 25, capped at the threshold.
            int tmpGold = this.currentLevelData.BackoutCost + this.backStepTimes * this.currentLevelData.BackoutCostInterval;
            tmpGold = tmpGold > this.currentLevelData.BackoutCostThreshold ? this.currentLevelData.BackoutCostThreshold : tmpGold;

            if (Player.Instance.Gold >= tmpGold)
            {
                Player.Instance.Gold -= tmpGold;
                this.GoldCoastCount += tmpGold;
                // Reverses the number changes that the undone step made on AddNumCard and
                // SubNumCard cards.
                this.UpdateAddOrSubCardNum(false);

                this.backStepCount--;
                this.backStepTimes++;
                // After the decrement, backStepCount equals moveBackCardIndex - 1 exactly when the
                // step being undone is the draw that followed parking a card. That draw goes back
                // and the parked card returns. MoveHeadToSubEnumerator pops before its first
                // yield, so MoveBackToHead pushes onto the reduced stack.
                if (this.moveBackCardIndex - 1 == this.backStepCount)
                {
                    if (this.ContinueFlopTime > 0)
                    {
                        this.ContinueFlopTime--;
                    }
                    base.StartCoroutine(this.MoveHeadToSubEnumerator());
                    MoveBackToHead();
                }
                else if (this.mainCardStack.Peek() >= this.splitUpperAndSubIndex)
                {
                    if (this.ContinueFlopTime > 0)
                    {
                        this.ContinueFlopTime--;
                    }
                    base.StartCoroutine(this.MoveHeadToSubEnumerator());
                }
                else
                {
                    // Otherwise the top came from the layout. Score and bonus streak are rolled
                    // back and the card returns to its place.
                    this.SubScore();
                    this.RecontinueClick();
                    base.StartCoroutine(this.MoveHeadToUpperEnumerator());
                }
                Assets.PeltaLor.utils.PeltaLorLog.Instance.GpLogGoldSpend(tmpGold, "GoBack", true);
            }
            else
            {
                MainFrontController.Instance.PopNeedGold();
            }
        }
    }

    private IEnumerator MoveHeadToSubEnumerator()
    {
        float animTime = 0.3f;
        this.SetShadowActivity(true);

        MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.CoinsBuyBTN);
        // The returned card counts as usable again as soon as the animation begins.
        this.usableCardNum++;
        int index = this.StackPop();

        RectTransform rectTrans = this.allNodes[index].RectTrans;
        // The pivot moves to the left edge, (0, 0.5), so the card hinges while it turns.
        Utility.ResetPivot(rectTrans, Vector2.up * 0.5f);

        // The card turns edge-on halfway between the two piles.
        float deltaX = (this.mainHeadPos.x + this.subHeadPos.x) * 0.5f;

        WaitForSeconds wait = new WaitForSeconds(animTime);

        rectTrans.DORotate(Vector3.up * 90, animTime, RotateMode.FastBeyond360);
        rectTrans.DOLocalMoveX(deltaX, animTime);
        yield return wait;

        // A face-down replacement takes over. Its number leaves the pool but stays on the node for
        // the next draw.
        CardNode node = this.TurnNode(index, false);

        rectTrans = node.RectTrans;
        rectTrans.SetParent(this.subParent);

        rectTrans.DORotate(Vector3.zero, animTime, RotateMode.FastBeyond360);
        rectTrans.DOLocalMoveX(this.subHeadPos.x, animTime);
        yield return wait;

        Utility.ResetPivot(rectTrans, Vector2.one * 0.5f);

        if (this.isUseTooltipProps)
        {
            this.AddTooltipHighLight();
        }

        // The returned card becomes the new head and links to the old head, which stops taking
        // clicks (an empty pile has no old head: head is below tail).
        if (this.subCardInfosHead >= this.subCardInfosTail)
        {
            this.allNodes[this.subCardInfosHead].RaycastEnable = false;//取消末尾碰撞
        }
        node.NextIndex = this.subCardInfosHead;//交换前侧引用值
        node.RaycastEnable = true;//启用即将移动到末尾的碰撞组件
        this.subCardInfosHead = node.Index;//更新头部索引

        this.SetShadowActivity(false);
    }

    private IEnumerator MoveHeadToUpperEnumerator()
    {
        float animTime = 0.25f;
        this.SetShadowActivity(true);

        // Undo of an upper match: the top card returns to its layout position.
        int index = this.StackPop();
        CardInfo info = this.allCardInfos[index];
        CardNode node = this.allNodes[index];

        // Each card beneath is covered again: this index is re-added to its UpperNodes and it
        // leaves frontUpperCardDict. Face-up ones turn back over, or in show-all mode only lose
        // their animation and highlight.
        if (null != info.SubNodes)
        {
            for (int i = 0; i < info.SubNodes.Count; i++)
            {
                if (this.allCardInfos[info.SubNodes[i]].IsShow)
                {
                    if (isNotUseShowAllCardProps)
                    {
                        base.StartCoroutine(this.TurnCardEnumerator(info.SubNodes[i], false));
                    }
                    else
                    {
                        allNodes[info.SubNodes[i]].PlayAnim(AnimClip.None);
                        allNodes[info.SubNodes[i]].SetTooltipHighLightActive(false);
                    }
                }
                this.allCardInfos[info.SubNodes[i]].UpperNodes.Add(index);
                this.frontUpperCardDict.Remove(info.SubNodes[i]);
            }
        }

        node.RectTrans.DORotateQuaternion(info.LocalRotation, animTime).SetEase(Ease.InQuart);
        // The card takes clicks again once it lands and is back under the upper parent.
        node.RectTrans.DOLocalMove(info.LocalPosition, animTime).SetEase(Ease.InBack).OnComplete(() =>
        {
            node.Trans.SetParent(this.upperParent);
            node.RaycastEnable = true;

        });


        this.AddUpperCard(index);


        yield return new WaitForSeconds(animTime);

        if (this.isUseTooltipProps)
        {
            this.AddTooltipHighLight();
        }
        this.SetShadowActivity(false);
    }
    #endregion

    #region 炸弹
    /// <summary>
    /// 执行炸弹
    /// </summary>
    private void ShowBomb()
    {
        // A bomb appears only while bombs remain and the hand pile is not empty.
        if (0 < this.leftBombCount && this.subCardInfosTail <= this.subCardInfosHead)
        {
            this.isBombUseful = true;
            if (null == this.bombGameObj)
            {
                // Created once, 105 units above the tail card, and reused afterwards.
                this.bombGameObj = UGUITools.AddChild(this.bombObject, this.bombParent,
                    this.allNodes[this.subCardInfosTail].Trans.localPosition + Vector3.up * 105, Vector3.one, Quaternion.identity, int.MinValue);
                this.bombTimerImg = this.bombGameObj.transform.Find("Timer").GetComponent<Image>();
            }
            else
            {
                this.bombGameObj.SetActive(true);
            }
            this.bombCoroutine = base.StartCoroutine(this.BombTimerEnumerator(this.bombTime, this.bombTimerImg));
            this.leftBombCount--;
        }
    }
    /// <summary>
    /// 炸弹计时器
    /// </summary>
    /// <param name="InTime">总用时</param>
    /// <param name="InImg">用于展示占比的图片</param>
    private IEnumerator BombTimerEnumerator(int InTime, Image InImg)
    {
        WaitForSeconds wait = new WaitForSeconds(1);
        // The fill drops by 1/InTime each second; for example, InTime 5 steps it down by 0.2 per
        // second until it reaches 0.
        float value = 1, delta = value / InTime;
        // Stops early if a removal clears isBombUseful, and then nothing is ignited.
        while (0 < value && this.isBombUseful)
        {
            InImg.fillAmount = value;
            value -= delta;

            yield return wait;
        }
        InImg.fillAmount = 0;
        if (this.isBombUseful)
        {
            base.StartCoroutine(this.IgniteTheBombEnumerator());
        }
    }
    /// <summary>
    /// 移除当前炸弹计时&炸弹
    /// </summary>
    private void RemoveCurrentBomb()
    {
        if (null != this.bombCoroutine)
        {
            base.StopCoroutine(this.bombCoroutine);
        }
        this.backStepCount = 0;
        this.isBombUseful = false;
        // Resets the timer fill for the next bomb, which ShowBomb will start again.
        this.bombTimerImg.fillAmount = 1;

        this.bombGameObj.SetActive(false);
        if (0 == this.leftBombCount)
        {
            DestroyImmediate(this.bombGameObj);
        }
        else
        {
            // The next bomb is shown one second later, through Invoke by method name.
            base.Invoke("ShowBomb", 1);
        }
    }

    /// <summary>
    /// 移除所有炸弹
    /// </summary>
    private void RemoveAllBomb()
    {
        if (null != this.bombCoroutine)
        {
            base.StopCoroutine(this.bombCoroutine);
            // The undo count is cleared only when a timer was actually running.
            this.backStepCount = 0;
        }
        this.isBombUseful = false;

        if (null != this.bombGameObj)
        {
            DestroyImmediate(this.bombGameObj);
        }
        this.leftBombCount = 0;
    }

    /// <summary>
    /// 点燃炸弹
    /// </summary>
    private IEnumerator IgniteTheBombEnumerator()
    {
        this.SetShadowActivity(true);
        float animTime = 0.3f;
        WaitForSeconds wait = new WaitForSeconds(animTime);

        // Destroys up to bombEnergy cards from the tail upward, 0.3 s apart. The hand count drops
        // only for Normal cards.
        for (int i = this.subCardInfosTail, count = 0; count < this.bombEnergy && i <= this.subCardInfosHead; i++, count++)
        {
            if (CardType.Normal == this.allCardInfos[i].Type)
            {
                this.usableCardNum--;
            }

            DestroyImmediate(this.allNodes[i].gameObject);

            yield return wait;
        }
        //移动尾部索引
        this.subCardInfosTail += this.bombEnergy;

        // With no bombs left the object is destroyed. Otherwise the next one appears after a
        // second.
        if (0 == this.leftBombCount)
        {
            DestroyImmediate(this.bombGameObj);
        }
        else
        {
            base.Invoke("ShowBomb", 1);
        }
        this.SetShadowActivity(false);
    }
    #endregion

    #region 游戏胜负接口
    public IEnumerator GameOverEnumerator(bool InIsSucceed, Constants.QuitWind quitType = Constants.QuitWind.Normal)
    {
        this.SetShadowActivity(true);
        // The hand count is taken before settlement empties the pile, and it is reported to the
        // high score and to analytics.
        int leftCardNum = this.usableCardNum;

        if (InIsSucceed)
        {
            this.SetEndGameAndMoreCardBtnActivity(false);
            // The remaining seconds are frozen for the time bonus below.
            this.leftTime = this.StopTime();
            yield return new WaitForSeconds(0.6f);
            //Data
            int usedCardCount = this.currentLevelData.UsableCardNum - this.usableCardNum;
            var achievement = DynamicData.GetInstance().GetAchievementDataByIndex(11);
            if (usedCardCount < achievement.Count)
            {
                // Slot 11 keeps the fewest hand cards used, and zero is stored as -1.
                achievement.Count = usedCardCount == 0 ? -1 : usedCardCount;
                DynamicData.GetInstance().UpdateAchievementData(achievement);
            }

            //Card game over
            DynamicData.GetInstance().ProcessFestival(true);

            // Leftover hand cards are converted first, then bombs are removed, then the time bonus
            // is counted.
            yield return base.StartCoroutine(this.CalculateCardScoreWhenSuccessEnumerator());
            this.RemoveAllBomb();

            //Time game over
            if (0 != levelTime)
            {
                achievement = DynamicData.GetInstance().GetAchievementDataByIndex(9);
                // Slot 9 keeps the fewest seconds used.
                int usedTime = this.levelTime - this.leftTime;
                if (usedTime < achievement.Count)
                {
                    achievement.Count = usedTime;
                    DynamicData.GetInstance().UpdateAchievementData(achievement);
                }

                yield return base.StartCoroutine(this.CalculateTimeScoreWhenSuccessEnumerator());
            }

            this.SaveHighScore(leftCardNum);

            // SuccessTime raises later streak targets and lowers bonus rewards through
            // successCutNum.
            this.levelInfo.SuccessTime++;
            this.levelInfo.FailTime = 0;
            this.SetLevelInfo(this.levelInfo);

            yield return null;

            Debug.LogError("<--Success-->" + trueScore);
            if (GameOverCallback != null)
            {
                Debug.Log("finalCardGold:" + finalCardGold);
                Debug.Log("removeCardGold:" + removeCardGold);
                Debug.Log("streakGold:" + streakGold);
                // The callback receives the score and the gold from leftover cards, plays and
                // streak bonuses.
                GameOverCallback(true, this.trueScore, finalCardGold + removeCardGold + streakGold);
            }
        }
        else
        {
            this.levelInfo.FailTime++;
            this.SetLevelInfo(this.levelInfo);

            // On a festival level whose time ran out, the player is offered a continue for 200
            // gold, which restarts the countdown. Declining runs the time-over path.
            if (quitType == Constants.QuitWind.TimeUp &&
                Framework.SQLite3.DynamicData.GetInstance().ContainsFestival(LocalDynamicData.GetInstance().CurrentLevel))
            {
                MainFrontController.Instance.OnQuitClick(quitType, 0, () =>
                {
                    MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.CoinsBuyBTN);
                    Player.Instance.Gold -= 200;
                    this.mainUI.StartCountdown(levelTime, 20);
                }, () =>
                {
                    this.leftTime = StopTime();
                    MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
                    base.StartCoroutine(this.PlayTimeOver(leftCardNum));
                });
                Debug.LogError("Game Over");
            }
            else
            {
                this.leftTime = this.StopTime();
                base.StartCoroutine(this.PlayTimeOver(leftCardNum));
            }
        }
        this.SetShadowActivity(false);
    }
    private IEnumerator PlayTimeOver(int leftCardNum)
    {
        Pause(true);
        //播放倒计时时间到动画
        if (0 != levelTime && this.leftTime == 0)
        {
            GameObject timeOver = UGUITools.AddChild(Resources.Load("FX/Prefab/TimeOver"), topCanvas);
            timeOver.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "animation", false);
            yield return new WaitForSeconds(1.5f);
            DestroyImmediate(timeOver);

        }

        // Analytics are sent only when a user ID is set.
        if (!string.Empty.Equals(Assets.PeltaLor.FireBaseManager.LoginManager.UserId))
        {
            // Elapsed time comes from the ticks stored in InitData, rounded to two decimals.
            TimeSpan nowTime = new TimeSpan(DateTime.Now.Ticks);

            TimeSpan startTime = new TimeSpan(Int64.Parse(Assets.Scripts.Data.LocalDynamicData.GetInstance().TimeCost));
            TimeSpan elapsed = nowTime.Subtract(startTime).Duration();
            float cutTime = (float)Math.Round(elapsed.TotalSeconds, 2);

            Level level = StaticData.GetInstance().GetLevelById(LocalDynamicData.GetInstance().CurrentLevel);
            int starCount = StaticData.GetInstance().GetLevelStar(level, trueScore);

            Assets.PeltaLor.utils.PeltaLorLog.Instance.GpLogGameTime(cutTime.ToString(),
            Assets.Scripts.Data.LocalDynamicData.GetInstance().CurrentLevel, 0, leftCardNum, this.allUpperCardDict.Count, 0, starCount);
        }

        if (GameOverCallback != null)
        {
            // A failure reports a score of 0, but the gold earned during play is still passed on.
            GameOverCallback(false, 0, finalCardGold + removeCardGold + streakGold);
        }
    }

    private void SaveHighScore(int leftCardNum)
    {
        int id = LocalDynamicData.GetInstance().CurrentLevel;
        TimeSpan nowTime = new System.TimeSpan(DateTime.Now.Ticks);

        TimeSpan startTime = new TimeSpan(Int64.Parse(LocalDynamicData.GetInstance().TimeCost));
        TimeSpan elapsed = nowTime.Subtract(startTime).Duration();

        float cutTime = (float)Math.Round(elapsed.TotalSeconds, 2);

        if (!string.Empty.Equals(Assets.PeltaLor.FireBaseManager.LoginManager.UserId))
        {
            Level level = StaticData.GetInstance().GetLevelById(LocalDynamicData.GetInstance().CurrentLevel);
            int star = StaticData.GetInstance().GetLevelStar(level, trueScore);

            Assets.PeltaLor.utils.PeltaLorLog.Instance.GpLogGameTime(cutTime.ToString(),
                LocalDynamicData.GetInstance().CurrentLevel, 1, leftCardNum, 0, trueScore, star);
        }


        var result = DynamicData.GetInstance().GetHighScorceById(HighscoreEnum.stage_id, id);

        if (result != null)
        {
            // A better score or a faster time updates the record, but only one field per call. A
            // higher score wins, and the time is saved only when the score did not rise.
            if (result.highscore < trueScore || result.time_cost > cutTime)
            {
                if (result.highscore < trueScore)
                {
                    result.highscore = trueScore;
                    SdkController.Instance.ReportScore(id, trueScore);
                }
                else if (result.time_cost > cutTime)
                {
                    result.time_cost = cutTime;
                }

                DynamicData.GetInstance().UpdateHighScorce(result);
                DynamicData.GetInstance().calculateStars();
            }
        }
        else
        {
            // First record for this stage. It is inserted and reported, and stars are recounted.
            result = new Highscore(DynamicData.GetInstance().GetHighScoreCount(), id, trueScore, cutTime);
            DynamicData.GetInstance().InsertHighScore(result);
            DynamicData.GetInstance().calculateStars();
            SdkController.Instance.ReportScore(id, trueScore);
        }
    }

    /// <summary>
    /// 停止计时
    /// </summary>
    /// <returns>剩余秒数</returns>
    private int StopTime()
    {
        int result = 0;
        // Untimed levels return 0 and keep the Unused state.
        if (this.timerState != TimerState.Unused)
        {
            this.timerState = TimerState.Stoped;
            result = this.mainUI.StopTime();
            this.mainUI.SetIceTimerActive(false);
        }
        return result;
    }
    #endregion

    #region 分数相关接口
    /// <summary>
    /// 添加分数
    /// </summary>
    /// <param name="InIsInterval">添加有间隔的分数(主牌组新增牌才会加间隔分数,结算和倒计时添加的是恒定分数)</param>
    private void AddScore(bool InIsInterval)
    {
        if (InIsInterval)
        {
            // For example, base 100 and interval 20 score 100, 120 and 140 for a three-match
            // streak. Each earlier ContinueTime is pushed so that SubScore can undo it exactly.
            continueTimeStack.Push(this.ContinueTime);
            this.trueScore += this.currentLevelData.CardRemoveBasePoint + ContinueTime * this.currentLevelData.StreakPointInterval;
            this.ContinueTime++;
        }
        else
        {
            // The constant path, used by the laser, neither pushes onto the stack nor raises the
            // streak.
            this.trueScore += this.currentLevelData.CardRemoveBasePoint;
        }
        this.mainUI.ChangeScore(this.trueScore);
    }

    /// <summary>
    /// 减少分数
    /// </summary>
    private void SubScore()
    {
        // Restores the ContinueTime used by the last award, then subtracts exactly that award.
        ContinueTime = continueTimeStack.Pop();
        this.trueScore -= this.currentLevelData.CardRemoveBasePoint + ContinueTime * this.currentLevelData.StreakPointInterval;
        this.mainUI.ChangeScore(this.trueScore);
    }
    /// <summary>
    /// 解决回退和激光枪导致的逻辑异常
    /// </summary>
    private void InterruptAddScoreContinueTime()
    {
        // Clearing playGold as well restarts the running total that each play pays out.
        this.ContinueTime = 0;
        this.playGold = 0;
    }
    /// <summary>
    /// 过关结算
    /// </summary>
    private IEnumerator CalculateCardScoreWhenSuccessEnumerator()
    {
        SetShadowActivity(true);
        WaitForSeconds wait = new WaitForSeconds(0.5f);
        this.mainUI.InitFlyScoreAnim();

        this.finalCardCount = 0;
        this.finalCardGold = 0;

        // Walks the hand pile from head to tail through NextIndex, one card per 0.5 s.
        while (this.subCardInfosHead >= this.subCardInfosTail)
        {
            var node = this.allNodes[this.subCardInfosHead];
            if (CardType.Normal == node.Info.Type)
            {
                this.trueScore += this.currentLevelData.HandCardPoint;
            }
            else
            {
                // A non-Normal leftover card scores five times HandCardPoint.
                this.trueScore += this.currentLevelData.HandCardPoint * 5;
            }
            this.usableCardNum--;
            this.BackGameObjectToPool(this.subCardInfosHead);
            this.mainUI.ChangeScore(this.trueScore);
            base.StartCoroutine(this.mainUI.ShowScoreAnim());

            this.finalCardCount++;
            // Gold per card is HandCardGold + ((n - 1) / HandCardInterval) × AddGoldInterval,
            // capped at AddGoldLimit. With 5, 3, 2 and a limit of 10, cards 1–3 pay 5, 4–6 pay 7,
            // 7–9 pay 9 and later ones 10. Non-Normal cards pay double.
            int tmpGold = this.currentLevelData.HandCardGold +
                ((this.finalCardCount - 1) / this.currentLevelData.HandCardInterval) * this.currentLevelData.AddGoldInterval;
            tmpGold = tmpGold <= this.currentLevelData.AddGoldLimit ? tmpGold : this.currentLevelData.AddGoldLimit;
            this.finalCardGold += (CardType.Normal == node.Info.Type ? tmpGold : tmpGold * 2);
            base.StartCoroutine(this.AddGoldIEnumerator(tmpGold, node.Index, !(node.Info.Type == CardType.Normal)));

            this.subCardInfosHead = node.NextIndex;

            yield return wait;
        }
        this.usableCardNum = 0;

        //如果回退牌在背景位置上则回收回退牌
        if (null != this.backupNode)
        {
            this.BackGameObjectToPool(this.backupNode.Index);
        }

        this.backStepCount = 0;
        // The main stack is emptied. The pool callback resets each pivot to the centre and
        // reactivates the object.
        while (0 < this.mainCardStack.Count)
        {
            int index = this.mainCardStack.Pop();
            this.BackGameObjectToPool(index, (CardPoolItem x) =>
            {
                this.allNodes[index].RectTrans.pivot = Vector2.one * 0.5f;
                this.allNodes[index].GameObj.SetActive(true);
            });
        }

        SetShadowActivity(false);

    }
    /// <summary>
    /// 过关时间结算
    /// </summary>
    private IEnumerator CalculateTimeScoreWhenSuccessEnumerator()
    {
        float animTime = 0.1f;
        SetShadowActivity(true);
        WaitForSeconds wait = new WaitForSeconds(animTime);
        // PointPerSecond is added for each remaining second, ticking down every 0.1 s.
        while (this.leftTime > 0)
        {
            this.leftTime--;
            this.mainUI.ShowTime(this.leftTime, this.levelTime);
            trueScore += currentLevelData.PointPerSecond;
            this.mainUI.ChangeScore(this.trueScore);
            yield return wait;
        }
        SetShadowActivity(false);
    }
    #endregion
    #region 道具使用逻辑
    public bool CanUseAlmightyCard()
    {
        // A wildcard cannot be placed on top of a wildcard.
        return !(CardType.AlmightyCard == this.allCardInfos[this.mainCardStack.Peek()].Type);
    }
    public void UseProp(int InId, Action<bool, int> InResultCalback)
    {
        int tmpCount = DynamicData.GetInstance().GetItemData(InId).Count;
        if (tmpCount > 0)
        {
            // The stored count drops before the effect runs.
            DynamicData.GetInstance().UpdateItemData(InId, --tmpCount);
            this.backStepCount = 0;
            // Each listed ID starts one effect. An unlisted ID still uses up a count.
            switch (InId)
            {
                case 20300003: this.isUseTooltipProps = true; this.AddTooltipHighLight(); break;
                case 20300004: this.isNotUseFrezeProp = false; this.UsePauseTimeProps(); break;
                case 20300006: this.ClearUpAllSecondCards(); break;
                case 20300007: RemoveAllBomb(); break;
                case 20300009: base.StartCoroutine(this.ShuffleTheCards()); break;
                case 20300010: this.ClearUpAllSecondMatchCards(); break;
                case 20300011: this.isUseClearAllMatchProp = true; this.ClearUpAllMatchCards(); break;
                case 20300012: this.isNotUseShowAllCardProps = false; this.TurnAllCard(); break;
            }

            if (null != InResultCalback)
            {
                InResultCalback(true, tmpCount);
            }
        }
        else
        {
            // Out of stock opens the purchase window. Buying reports (false, 1) and adds the price
            // to GoldCoastCount, and cancelling reports (false, 0).
            MainFrontController.Instance.PopPropsWind(InId, (int coast) =>
                {
                    this.GoldCoastCount += coast;
                    InResultCalback(false, 1);
                }, () =>
                {
                    InResultCalback(false, 0);
                });
        }
    }

    /// <summary>
    /// 指向性超级牌
    /// </summary>
    public void UseAlmightyCard()
    {
        this.backStepCount = 0;
        MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);

        var achievement = DynamicData.GetInstance().GetAchievementDataByIndex(13);
        achievement.Count++;
        DynamicData.GetInstance().UpdateAchievementData(achievement);

        // The appended wildcard copies its layout from the main pile's template info, and it is
        // face up.
        this.allCardInfos.Add(new CardInfo(true, CardType.AlmightyCard, this.allCardInfos[this.mainCardInfosHead]));
        int index = this.allCardInfos.Count - 1;

        this.poolItems.Add(CreateCardGameObject(mainParent, allCardInfos[index].IsShow ? CardType.Normal : CardType.BackCard,
            allCardInfos[index].LocalPosition, allCardInfos[index].LocalScale, allCardInfos[index].LocalRotation, int.MinValue));
        this.allNodes.Add(this.poolItems[index].Node);

        // Its NextIndex points at the current hand head.
        this.allNodes[index].Init(index, int.MinValue, this.allCardInfos[index], CardPlace.Sub, this, this.subCardInfosHead);
        this.allNodes[index].PlayAnim(AnimClip.AlmightyAppear, true);
        this.StackPush(index);
        if (this.isUseTooltipProps)
        {
            this.AddTooltipHighLight();
        }
    }

    /// <summary>
    /// 移除两个卡牌+卡牌匹配的卡牌(有每次间隔动画)
    /// </summary>
    /// <param name="InIsSubCard">结束后是否翻开副牌</param>
    public void UseLaserGunProps(bool InIsSubCard)
    {
        this.backStepCount = 0;
        SetShadowActivity(true);
        MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);

        var achievement = DynamicData.GetInstance().GetAchievementDataByIndex(12);
        achievement.Count++;
        DynamicData.GetInstance().UpdateAchievementData(achievement);

        // The shot count is the Num of ItemSkill row 40000002. The coroutine holds its own shadow
        // and pause.
        int RemoveCount = Framework.SQLite3.StaticData.GetInstance().GetItemSkill(40000002).Num;
        base.StartCoroutine(this.UseLaserGunPropsEnumerator(RemoveCount, InIsSubCard));
        SetShadowActivity(false);
    }
    private IEnumerator UseLaserGunPropsEnumerator(int InRemoveCount, bool InIsSubCard)
    {

        this.SetShadowActivity(true);
        this.Pause(true);
        if (this.isUseTooltipProps)
        {
            this.ClearTooltioHighLight();
        }

        float animTime = 0.4f;
        SkeletonDataAsset animClip = Resources.Load<SkeletonDataAsset>("Spine/Item/item1/item1_SkeletonData");
        WaitForSeconds wait = new WaitForSeconds(animTime);
        // Each shot first clears the open matching pairs, then burns one random face-up upper
        // card.
        for (int i = 0; i < InRemoveCount; i++)
        {
            #region 自动消除背面上匹配对
            if (this.UseLaserGunRemoveMatchCard())
            {
                yield return new WaitForSeconds(0.5f);
            }
            #endregion

            #region 消除随机正面
            int count = this.frontUpperCardDict.Count;
            if (0 < count)
            {
                int tmpCardIndex = this.frontUpperCardDict.ElementAt(UnityEngine.Random.Range(0, count)).Key;
                var node = this.allNodes[tmpCardIndex];

                //物体燃烧
                GameObject animGameObj = UGUITools.AddChild(new GameObject("LaserGun"), node.Trans);
                SkeletonAnimation anim = animGameObj.AddComponent<SkeletonAnimation>();
                anim.skeletonDataAsset = animClip;
                animGameObj.GetComponent<MeshRenderer>().sortingOrder = 3;
                anim.timeScale = 2.2f;
                anim.Initialize(false);
                MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.LaserGun);

                //卡牌消除
                switch (node.Info.Type)
                {
                    case CardType.Normal:
                    case CardType.AddNumCard:
                    case CardType.SubNumCard:
                        anim.state.SetAnimation(0, "GunFire", false).Complete +=
                        (Spine.TrackEntry trackEntry) =>
                        {
                            // Normal and ± cards are removed for the constant score, uncover the
                            // cards beneath and free their number.
                            SubUpperCard(tmpCardIndex);
                            BackGameObjectToPool(tmpCardIndex);
                            ResetTheRelationship(node);
                            this.AddScore(false);
                            this.RemoveCardFromPool(node.CardNum);

                            DestroyImmediate(animGameObj);
                        };
                        break;
                    case CardType.TimeCard:
                        anim.state.SetAnimation(0, "GunFire", false).Complete +=
                        (Spine.TrackEntry trackEntry) =>
                        {
                            this.ClearAddTimeCard(node, true);
                            this.RemoveCardFromPool(node.CardNum);

                            DestroyImmediate(animGameObj);
                        };
                        break;
                    case CardType.SecondElimination:
                        anim.state.SetAnimation(0, "GunFire", false).Complete +=
                        (Spine.TrackEntry trackEntry) =>
                        {
                            // A SecondElimination card only loses its jelly and stays on the board
                            // as Normal.
                            node.ChangeToNormal(CardType.Normal);
                            poolItems[tmpCardIndex].ChangeType(CardType.Normal);
                            this.propDict.Remove(tmpCardIndex);

                            DestroyImmediate(animGameObj);
                        };
                        break;
                    case CardType.SecondMatchFrontElimination:
                        anim.state.SetAnimation(0, "GunFire", false).Complete +=
                        (Spine.TrackEntry trackEntry) =>
                        {
                            // A SecondMatchFront card gets a new number from the generator and
                            // becomes Normal.
                            int newCard = dynamicAlgorithm.GetCard(dynamicTrigger.GetTrigger(), GetCardPool(), false);
                            AddCardToPool(newCard);
                            node.SetCardNum(newCard, Type);

                            node.ChangeToNormal(CardType.Normal);
                            poolItems[tmpCardIndex].ChangeType(CardType.Normal);
                            propDict.Remove(tmpCardIndex);

                            DestroyImmediate(animGameObj);
                        };
                        break;
                    case CardType.MatchFrontElimination:
                        anim.state.SetAnimation(0, "GunFire", false).Complete +=
                        (Spine.TrackEntry trackEntry) =>
                        {
                            // A MatchFront card leaves without scoring. Other types only see the
                            // animation.
                            SubUpperCard(tmpCardIndex);
                            BackGameObjectToPool(tmpCardIndex);
                            ResetTheRelationship(node);
                            propDict.Remove(tmpCardIndex);

                            DestroyImmediate(animGameObj);
                        };
                        break;
                    default:
                        break;
                }

                yield return wait;
            }
            #endregion

            yield return wait;
        }
        // A laser card drawn from the hand pile then draws the next card if upper cards remain.
        // Otherwise, pair cards left without a partner are removed.
        if (InIsSubCard && 0 != this.frontUpperCardDict.Count)
        {
            base.StartCoroutine(this.MoveSubToHeadEnumerator());
            this.UpdateAddOrSubCardNum(true);
        }
        else
        {
            this.CheckAllMatchProps();
        }
        this.Pause(false);
        this.SetShadowActivity(false);
    }
    /// <summary>
    /// 处理使用激光枪激光特有逻辑   (自动消除背面上匹配对)
    /// </summary>
    private bool UseLaserGunRemoveMatchCard()
    {
        // Pairs are collected first and removed afterwards, because propDict cannot change while
        // it is being enumerated.
        List<int> tmpList = new List<int>(this.propDict.Count);
        foreach (var first in this.propDict)
        {
            if (this.allCardInfos[first.Key].IsShow)
            {
                // Only face-up, uncovered prop cards can pair.
                if (null == this.allCardInfos[first.Key].UpperNodes || 0 == this.allCardInfos[first.Key].UpperNodes.Count)
                {
                    foreach (var second in this.propDict)
                    {
                        if (this.allCardInfos[second.Key].IsShow)
                        {
                            if (null == this.allCardInfos[second.Key].UpperNodes || 0 == this.allCardInfos[second.Key].UpperNodes.Count)
                            {
                                // The Contains checks stop a card already taken in a pair from
                                // being paired again.
                                if (CardUtility.IsMatch(first.Value, second.Value) && !tmpList.Contains(first.Key) && !tmpList.Contains(second.Key))
                                {
                                    tmpList.Add(first.Key);
                                    tmpList.Add(second.Key);
                                    // Each first card takes at most one partner, and the Contains
                                    // checks keep either card out of a second pair.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        int tmpCount;
        if (0 != (tmpCount = tmpList.Count))
        {
            // tmpList holds pairs at (i, i + 1). The first card's type sets the argument order, so
            // the front-type index comes first.
            for (int i = 0; i < tmpCount; i += 2)
            {
                this.propDict.Remove(tmpList[i]);
                this.propDict.Remove(tmpList[i + 1]);

                switch (this.allCardInfos[tmpList[i]].Type)
                {
                    case CardType.MatchFrontElimination:
                        this.ClearUpMatchCards(tmpList[i], tmpList[i + 1]);
                        break;
                    case CardType.MatchBackElimination:
                        this.ClearUpMatchCards(tmpList[i + 1], tmpList[i]);
                        break;
                    case CardType.SecondMatchFrontElimination:
                        this.ClearUpSecondMatchCards(tmpList[i], tmpList[i + 1]);
                        break;
                    case CardType.SecondMatchBackElimination:
                        this.ClearUpSecondMatchCards(tmpList[i + 1], tmpList[i]);
                        break;
                    default:
                        break;
                }
            }
            return true;
        }
        else
        {
            return false;
        }
    }

    private void TurnAllCard()
    {
        // Show-all: every face-down upper card turns face up without animation. Passing false lets
        // the generator ignore the dynamic trigger unless add-card mode is on.
        for (int i = 0; i < this.splitUpperAndSubIndex; i++)
        {
            if (!this.allCardInfos[i].IsShow)
            {
                this.TurnNode(i, true, false);
            }
        }
    }

    /// <summary>
    /// 洗牌
    /// 记牌开关有影响
    /// </summary>
    private IEnumerator ShuffleTheCards()
    {
        this.SetShadowActivity(true);
        // Normal mode: the main top's number is taken out so it is not dealt, the pool is
        // shuffled, and its numbers are written to face-up numbered cards in dictionary order
        // before the top's number returns.
        if (this.isNotUseShowAllCardProps)
        {
            //所有还存在牌物体的数字（包含MatchCard）都会打乱
            int curCard = this.allNodes[this.mainCardStack.Peek()].CardNum;
            this.RemoveCardFromPool(curCard);
            this.cardPool = this.dynamicAlgorithm.SwapCards(this.GetCardPool());
            CardNode node;
            int index = 0;
            foreach (var item in this.frontUpperCardDict)
            {
                node = this.allNodes[item.Key];
                if (int.MinValue != node.CardNum)
                {
                    node.SetCardNum(this.cardPool[index], this.Type);
                    index++;
                }
            }
            this.AddCardToPool(curCard);

        }
        else
        {
            // Show-all mode: all numbered upper cards are gathered, shuffled and written back in
            // the same order, and the pool is left untouched.
            AlgorithmArray tmpArray = this.dynamicAlgorithm.GetEmptyArray();
            CardNode node;
            foreach (var item in this.allUpperCardDict)
            {
                node = this.allNodes[item.Key];
                if (int.MinValue != node.CardNum)
                {
                    tmpArray.Add(node.CardNum);
                }
            }
            tmpArray = this.dynamicAlgorithm.SwapCards(tmpArray);
            int index = 0;
            foreach (var item in this.allUpperCardDict)
            {
                node = this.allNodes[item.Key];
                if (int.MinValue != node.CardNum)
                {
                    node.SetCardNum(tmpArray[index], this.Type);
                    index++;
                }
            }
        }
        yield return new WaitForSeconds(0.1f);
        this.SetShadowActivity(false);
        if (this.isUseTooltipProps)
        {
            this.AddTooltipHighLight();
        }
    }

    /// <summary>
    /// 暂停时间
    /// </summary>
    /// <param name="InPauseTime">暂停时长</param>
    private void UsePauseTimeProps(int InPauseTime = 0)
    {
        // Only a running timer freezes.
        if (this.timerState == TimerState.Running)
        {
            this.timerState = TimerState.Pause;
            this.mainUI.SetIceTimerActive(true);
            this.leftTime = this.mainUI.Pause();
            // UseProp passes no duration, so no resume timer is set, and Pause will not resume the
            // timer while isNotUseFrezeProp is false.
            if (0 != InPauseTime)
            {
                new TimeUtility.HourMeter(this, InPauseTime, () =>
                {
                    this.isNotUseFrezeProp = true;
                    this.mainUI.SetIceTimerActive(false);
                    this.mainUI.Resume();
                });
            }
        }
    }
    #endregion

    #region 阻塞标志
    /// <summary>
    /// 业务人为设置的阻塞条目
    /// </summary>
    public void IsGoldUIActive(bool InActive)
    {
        // Acting only on a change keeps each flag to at most one pause in the counter.
        if (this.isClickGoldBtn != InActive)
        {
            this.isClickGoldBtn = InActive;
            this.Pause(InActive);
        }
    }
    public void IsUIActive(bool InActive)
    {
        if (this.isUIOpened != InActive)
        {
            this.isUIOpened = InActive;
            this.Pause(InActive);
        }
    }
    public void Pause(bool InPause)
    {
        if (InPause)
        {
            // Callers must pair every Pause(true) with a Pause(false), or the timer stays paused.
            this.pauseTime++;
        }
        else
        {
            this.pauseTime--;
        }
        // Back to zero: the timer resumes unless the freeze prop holds it, and the shadow raised
        // at the first pause is lowered.
        if (0 == this.pauseTime)
        {
            this.isPause = false;
            if (TimerState.Pause == this.timerState && this.isNotUseFrezeProp)
            {
                this.timerState = TimerState.Running;
                this.mainUI.Resume();
            }
            this.SetShadowActivity(false);
        }
        else
        {
            // The first raise pauses a running timer and raises the shadow once for the whole
            // paused period.
            if (!this.isPause)
            {
                this.isPause = true;
                if (TimerState.Running == this.timerState && this.isNotUseFrezeProp)
                {
                    this.timerState = TimerState.Pause;
                    this.leftTime = this.mainUI.Pause();
                }
                this.SetShadowActivity(true);
            }
        }
    }
    #endregion

    #region 协成任务接口
    private IEnumerator AddCardEnumerator(int InAddCount)
    {
        this.SetShadowActivity(true);
        // The GetCard effect waits for all the cards to arrive before it draws one.
        yield return base.StartCoroutine(this.AddCard(InAddCount));
        yield return base.StartCoroutine(this.MoveSubToHeadEnumerator());
        this.UpdateAddOrSubCardNum(true);
        this.SetShadowActivity(false);
    }
    private IEnumerator MoveAndRotateTransEnumerator(int InIndex, bool InIsTurnBack)
    {
        float animTime = 0.1f;
        RectTransform rectTrans = this.allNodes[InIndex].RectTrans;
        // A pivot on the right edge, (1, 0.5), makes the card hinge toward the main pile.
        Utility.ResetPivot(rectTrans, new Vector2(1, 0.5f));

        WaitForSeconds wait = new WaitForSeconds(animTime);

        // The card moves halfway between the piles while it turns edge-on.
        rectTrans.DOLocalMoveX((this.mainHeadPos.x + this.subHeadPos.x) * 0.5f, animTime);
        rectTrans.DORotate(Vector3.down * 90, animTime);
        yield return wait;

        // The face swap replaces the node, so the RectTransform is fetched again.
        this.TurnNode(InIndex, InIsTurnBack);

        rectTrans = this.allNodes[InIndex].RectTrans;
        rectTrans.SetParent(this.mainParent);
        rectTrans.SetAsLastSibling();
        // On the main-pile side the card hinges on its left edge as it turns back flat.
        rectTrans.pivot = new Vector2(0, 0.5f);

        rectTrans.DOLocalMoveX(this.mainHeadPos.x - 66, animTime);
        rectTrans.DORotate(Vector3.zero, animTime);
        yield return wait;

        Utility.ResetPivot(rectTrans, Vector2.one * 0.5f);
    }
    #endregion

    /// <summary>
    /// 道具购买使用了回调，会执行该方法
    /// </summary>
    /// <param name="InID"></param>
    /// <param name="InCount"></param>
    public void ChangePropCount(int InID, int InCount)
    {
        this.mainUI.OnPropsCountChanged(InID, InCount);
    }
    #endregion

    #region 卡牌接口
    private void ClearUpAllSecondCards()
    {
        var achievement = DynamicData.GetInstance().GetAchievementDataByIndex(14);
        achievement.Count++;
        DynamicData.GetInstance().UpdateAchievementData(achievement);

        int tmpCount = 0;
        // Every SecondElimination in the layout loses its jelly. Slot 14 counts prop uses and slot
        // 6 the cards cleared.
        foreach (var itor in this.allUpperCardDict)
        {
            if (this.allCardInfos[itor.Key].Type == CardType.SecondElimination)
            {
                this.poolItems[itor.Key].ChangeType(CardType.Normal);
                MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.JellyHit);
                this.allNodes[itor.Key].PlayAnim(AnimClip.SecondDisappear, false, (Spine.TrackEntry entry) =>
                {
                    this.allNodes[itor.Key].ChangeToNormal(CardType.Normal);
                });
                tmpCount++;
            }
        }
        if (0 < tmpCount)
        {
            achievement = DynamicData.GetInstance().GetAchievementDataByIndex(6);
            achievement.Count += tmpCount;
            DynamicData.GetInstance().UpdateAchievementData(achievement);
        }
    }
    private void ClearUpAllMatchCards()
    {
        // Keys are collected first and removed afterwards, because propDict changes inside the
        // loop.
        List<int> tmpList = new List<int>();
        foreach (var item in this.propDict)
        {
            if (item.Value == CardType.MatchFrontElimination || item.Value == CardType.MatchBackElimination)
            {
                tmpList.Add(item.Key);
            }
        }

        int tmpCount = 0;
        {
            int count = tmpList.Count;
            CardNode node;
            for (int i = 0; i < count; i++)
            {
                node = this.allNodes[tmpList[i]];

                // Only removable pair cards leave. Covered ones stay in propDict.
                if (node.CanBeEliminated())
                {
                    tmpCount++;
                    //隐藏 & 禁用背面物体的碰撞触发组件                    
                    this.BackGameObjectToPool(tmpList[i]);
                    this.propDict.Remove(tmpList[i]);
                    this.ResetTheRelationship(this.allNodes[tmpList[i]]);
                    this.SubUpperCard(tmpList[i]);
                }
            }
        }

        if (0 < tmpCount)
        {
            var achievement = DynamicData.GetInstance().GetAchievementDataByIndex(7);
            achievement.Count += tmpCount;
            DynamicData.GetInstance().UpdateAchievementData(achievement);
        }
    }
    private void ClearUpAllSecondMatchCards()
    {
        List<int> matchResult = new List<int>();

        foreach (var item in this.propDict)
        {
            if (item.Value == CardType.SecondMatchFrontElimination || item.Value == CardType.SecondMatchBackElimination)
            {
                matchResult.Add(item.Key);
            }
        }

        int tmpCount = 0;
        {
            int count = matchResult.Count;
            for (int i = 0; i < count; i++)
            {
                // Front cards get a new number and become Normal whether or not they are covered.
                // Only these are counted for slot 8.
                if (CardType.SecondMatchFrontElimination == this.allCardInfos[matchResult[i]].Type)
                {
                    tmpCount++;
                    // The loop variable is shared by all iterations of a for loop, so the callback
                    // needs its own copy.
                    int index = i;
                    MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.Knife);

                    int newCard = dynamicAlgorithm.GetCard(dynamicTrigger.GetTrigger(), GetCardPool(), false);
                    this.AddCardToPool(newCard);

                    this.allNodes[matchResult[index]].SetCardNum(newCard, this.Type);
                    this.allNodes[matchResult[index]].PlayAnim(AnimClip.SecondMatchFrontEliminate, false, (Spine.TrackEntry entry) =>
                    {
                        this.allNodes[matchResult[index]].ChangeToNormal(CardType.Normal);
                    });

                    this.poolItems[matchResult[i]].ChangeType(CardType.Normal);
                    this.propDict.Remove(matchResult[i]);
                }
                else if (this.allNodes[matchResult[i]].CanBeEliminated())
                {
                    this.BackGameObjectToPool(matchResult[i]);

                    this.propDict.Remove(matchResult[i]);
                    this.ResetTheRelationship(this.allNodes[matchResult[i]]);
                    this.SubUpperCard(matchResult[i]);
                }
            }
        }
        if (0 < tmpCount)
        {
            var achievement = DynamicData.GetInstance().GetAchievementDataByIndex(8);
            achievement.Count += tmpCount;
            DynamicData.GetInstance().UpdateAchievementData(achievement);
        }
    }

    /// <summary>
    /// 随机位置
    /// </summary>
    /// <param name="InCount">个数</param>
    /// <param name="InTailIndex">起始位置</param>
    /// <param name="InHeadIndex">结束位置</param>
    /// <returns></returns>
    private int[] RandomPropsIndex(int InCount, int InTailIndex, int InHeadIndex)
    {
        int[] props = null;
        if (InCount > 0)
        {
            props = new int[InCount];
            // The range splits into InCount equal pieces, with one random index in each. For
            // example, count 3 from 10 to 40 gives a piece of 10 and draws from [10, 19), [20, 29)
            // and [30, 39).
            int piece = (InHeadIndex - InTailIndex) / InCount;
            for (int c = 0; c < InCount; c++)
            {
                props[c] = UnityEngine.Random.Range(InTailIndex + c * piece, InTailIndex + (c + 1) * piece - 1);
                for (int x = 0; x < c; x++)
                {
                    if (props[x] == props[c])
                    {
                        // A duplicate is redrawn in the same slot.
                        c--;
                        break;
                    }
                }
            }
            // An exchange sort leaves the indices ascending.
            for (int c = 0; c < InCount; c++)
            {
                for (int x = c; x < InCount; x++)
                {
                    if (props[c] > props[x])
                    {
                        int swapKey = props[c];
                        props[c] = props[x];
                        props[x] = swapKey;
                    }
                }
            }
        }
        return props;
    }

    private int GetMatchIndex(CardType InType)
    {
        // -1 when no face-up, uncovered card of a matching type is found.
        int result = -1;

        CardInfo info;
        foreach (var item in this.propDict)
        {
            info = this.allCardInfos[item.Key];
            if (info.IsShow)
            {
                if (null == info.UpperNodes || 0 == info.UpperNodes.Count)
                {
                    if (CardUtility.IsMatch(InType, info.Type))
                    {
                        result = item.Key;
                        // The found card is marked hidden, except a SecondMatchFront card, which
                        // stays on the board.
                        if (item.Value != CardType.SecondMatchFrontElimination)
                        {
                            info.IsShow = false;
                        }
                        break;
                    }
                }
            }
        }
        if (-1 != result)
        {
            this.propDict.Remove(result);
        }
        return result;
    }

    /// <summary>
    /// 消除阻塞牌
    /// </summary>
    /// <param name="InFrontIndex">含四倍牌的索引</param>
    /// <param name="InBackIndex">不含四倍牌的索引</param>
    private void ClearUpMatchCards(int InFrontIndex, int InBackIndex)
    {
        var achievement = DynamicData.GetInstance().GetAchievementDataByIndex(7);
        if (null != achievement)
        {
            achievement.Count++;
            DynamicData.GetInstance().UpdateAchievementData(achievement);
        }

        MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.CheeseMonsterRemove);

        // Both cards play MatchMakeLove. As each animation ends, that card returns to the pool,
        // uncovers its cards and leaves the upper dictionaries.
        allNodes[InFrontIndex].PlayAnim(AnimClip.MatchMakeLove, false, (Spine.TrackEntry entry) =>
        {
            BackGameObjectToPool(InFrontIndex);
            ResetTheRelationship(allNodes[InFrontIndex]);
            SubUpperCard(InFrontIndex);
        });

        allNodes[InBackIndex].PlayAnim(AnimClip.MatchMakeLove, false, (Spine.TrackEntry entry) =>
        {
            BackGameObjectToPool(InBackIndex);
            ResetTheRelationship(this.allNodes[InBackIndex]);
            SubUpperCard(InBackIndex);
        });
    }

    private void ClearUpSecondMatchCards(int InFrontIndex, int InBackIndex)
    {
        var achievement = DynamicData.GetInstance().GetAchievementDataByIndex(8);
        if (null != achievement)
        {
            achievement.Count++;
            DynamicData.GetInstance().UpdateAchievementData(achievement);
        }

        MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.Knife);
        // The back card goes first. When its animation ends, the front card gets a new number,
        // plays its own animation and then becomes Normal.
        allNodes[InBackIndex].PlayAnim(AnimClip.SecondMatchBackEliminate, false, (Spine.TrackEntry backEntry) =>
        {

            SubUpperCard(InBackIndex);
            BackGameObjectToPool(InBackIndex);
            ResetTheRelationship(this.allNodes[InBackIndex]);

            int newCard = dynamicAlgorithm.GetCard(dynamicTrigger.GetTrigger(), GetCardPool(), false);
            AddCardToPool(newCard);

            allNodes[InFrontIndex].SetCardNum(newCard, this.Type);
            allNodes[InFrontIndex].PlayAnim(AnimClip.SecondMatchFrontEliminate, false, (Spine.TrackEntry frontEntry) =>
            {
                poolItems[InFrontIndex].ChangeType(CardType.Normal);
                allNodes[InFrontIndex].ChangeToNormal(CardType.Normal);
            });
        });
    }
    /// <summary>
    /// 检查匹配道具
    /// </summary>
    /// <param name="InIndex">基准匹配道具</param>
    private void CheckMatchProps(int InIndex)
    {
        switch (allCardInfos[InIndex].Type)
        {
            case CardType.MatchFrontElimination:
            case CardType.MatchBackElimination:
            case CardType.SecondMatchFrontElimination:
            case CardType.SecondMatchBackElimination:
                //碰触到禁用失效
                if (CardType.MatchBackElimination == this.allCardInfos[InIndex].Type && this.isUseClearAllMatchProp)
                {
                    RemovePropCard(InIndex);
                    ResetTheRelationship(this.allNodes[InIndex]);
                    this.backStepCount = 0;
                }
                else
                {
                    // The card stays if any card in propDict has a matching type. Otherwise it
                    // flies off and undo is cleared.
                    foreach (var item in this.propDict)
                    {
                        if (CardUtility.IsMatch(allCardInfos[InIndex].Type, item.Value))
                        {
                            return;
                        }
                    }
                    RemovePropCard(InIndex);
                    ResetTheRelationship(this.allNodes[InIndex]);
                    this.backStepCount = 0;
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 检查所有匹配道具
    /// </summary>
    private void CheckAllMatchProps()
    {
        // Applies the same partner test to every face-up, uncovered pair card. They are collected
        // first because RemovePropCard changes propDict.
        List<int> tmpList = new List<int>();
        foreach (var item in this.propDict)
        {
            if (allCardInfos[item.Key].IsShow)
            {
                if (null == allCardInfos[item.Key].UpperNodes || 0 == allCardInfos[item.Key].UpperNodes.Count)
                {
                    tmpList.Add(item.Key);
                }
            }
        }

        int tmpIndex;
        for (int i = 0, count = tmpList.Count; i < count; i++)
        {
            tmpIndex = tmpList[i];
            //禁用失效
            if (CardType.MatchBackElimination == this.allCardInfos[tmpIndex].Type && this.isUseClearAllMatchProp)
            {
                RemovePropCard(tmpIndex);
            }
            else
            {
                bool hasNoPartner = true;
                foreach (var item in this.propDict)
                {
                    if (CardUtility.IsMatch(allCardInfos[tmpIndex].Type, item.Value))
                    {
                        hasNoPartner = false;
                        break;
                    }
                }
                if (hasNoPartner)
                {
                    RemovePropCard(tmpIndex);
                }
            }
        }
    }
    /// <summary>
    /// 移除匹配道具
    /// </summary>
    /// <param name="InIndex">卡牌索引索引</param>
    private void RemovePropCard(int InIndex)
    {
        // The card leaves the dictionaries first so it stops counting, then flies off the same way
        // as in the second-elimination throw, and returns to the pool when the spin ends.
        this.propDict.Remove(InIndex);
        this.SubUpperCard(InIndex);

        var node = this.allNodes[InIndex];
        float animTime = 0.6f;
        var pos = node.Trans.localPosition;

        if (Mathf.Abs(pos.x - this.mainHeadPos.x) < 264)
        {
            pos.y += 1000;
        }
        else
        {
            pos.x += pos.x < this.mainHeadPos.x ? -960 : 960;
            pos.y += 200;
        }
        node.Trans.DOLocalMove(pos, animTime);
        node.Trans.DOLocalRotate(Vector3.forward * 720, animTime, RotateMode.FastBeyond360).OnComplete(() =>
        {
            this.BackGameObjectToPool(InIndex);
        });
    }

    #region 装扮
    private void OnCardFrontChanged(object InOld, object InNew)
    {
        // The front skin is stored before the faces are redrawn with it.
        this.Type = CardUtility.ConvertIdToObjectType(InNew.ToString());
        this.DressUp(false, 0);
    }
    private void OnCardBackChanged(object InOld, object InNew)
    {
        this.DressUp(true, Convert.ToInt32(InNew));
    }
    /// <summary>
    /// 装扮
    /// </summary>
    /// <param name="InIsBack">是否背面装扮</param>
    /// <param name="InID">装扮ID</param>
    private void DressUp(bool InIsBack, int InID)
    {
        if (InIsBack)
        {
            // The back skin sprite comes from the item's Icon and is applied to every pooled
            // face-down item.
            Sprite tmpSprite = Resources.Load<Sprite>("Texture/Card/" + StaticData.GetInstance().GetItemById(InID).Icon);
            #region hand code
            int count = this.poolItems.Count;
            for (int i = 0; i < count; i++)
            {
                if (null != this.poolItems[i] && CardType.BackCard == this.poolItems[i].Type)
                {
                    this.poolItems[i].ChangeBackground(tmpSprite);
                }
            }
            #endregion
        }
        else
        {
            // For the front skin, face-up numeric cards redraw their face with the new Type.
            int count = this.allNodes.Count;
            for (int i = 0; i < count; i++)
            {
                if (this.allCardInfos[i] != null)
                {
                    if (this.allCardInfos[i].IsShow)
                    {
                        if (CardType.Normal == this.allCardInfos[i].Type ||
                            CardType.SecondElimination == this.allCardInfos[i].Type ||
                            CardType.SecondMatchFrontElimination == this.allCardInfos[i].Type ||
                            CardType.TimeCard == this.allCardInfos[i].Type ||
                            CardType.AddNumCard == this.allCardInfos[i].Type ||
                            CardType.SubNumCard == this.allCardInfos[i].Type)
                        {
                            this.allNodes[i].SwapCard(this.Type);
                        }
                    }
                }
            }
        }
    }
    #endregion

    #region 关卡信息
    /// <summary>
    /// 获取关卡信息
    /// </summary>
    /// <param name="InId">LevelID</param>
    /// <returns></returns>
    private LevelInfo GetLevelInfo(int InId)
    {
        LevelInfo info;
        // A missing table is created with a row (InId, 0, 0). A missing row in an existing table
        // is inserted as (InId, -1, 0).
        if (DynamicData.Handle.TableExists<LevelInfo>())
        {
            if (DynamicData.Handle.DataExistsByID<LevelInfo>(InId))
            {
                info = DynamicData.Handle.SelectTByID<LevelInfo>(InId);
            }
            else
            {
                info = new LevelInfo(InId, -1, 0);
                DynamicData.Handle.InsertT<LevelInfo>(info);
            }
        }
        else
        {
            info = new LevelInfo(InId, 0, 0);
            DynamicData.Handle.CreateTable<LevelInfo>();
            DynamicData.Handle.InsertT<LevelInfo>(info);
        }
        return info;
    }

    /// <summary>
    /// 更新关卡信息
    /// </summary>
    /// <param name="InInfo"></param>
    private void SetLevelInfo(LevelInfo InInfo)
    {
        DynamicData.Handle.UpdateT<LevelInfo>(InInfo);
    }
    #endregion

    #region 失败卡牌
    /// <summary>
    /// 获取失败卡牌集合
    /// </summary>
    /// <returns></returns>
    private List<int> GetFailCard()
    {
        // No fail cards are supplied, so CreateNode assigns no IDs from this list.
        return null;
    }

    #endregion

    #region 连击奖励功能
    private void InitReward()
    {
        this.isRewardInited = true;
        this.rewardInts = this.currentLevelData.StreakBonus;
        int count = rewardInts.Length;
        originalSB = new StreakBonus[count];
        bonusDict = new Dictionary<int, StreakBonus>(count);
        weightsDict = new Dictionary<int, float>(count);
        timesDict = new Dictionary<int, int>(count);
        continueStack = new Stack<CardSuit>();

        rewardPos = GameObject.Find("Canvas/UIAboveTheCard/Anchor/RewardAnchor").transform.localPosition;
        // The reward path runs from the reward anchor to the hand pile head through two control
        // points, in 20 steps.
        rewardPath = CardUtility.CalculateThirdOrderBezierRewardPath(20, rewardPos, new Vector3(0, 300, 0), Vector3.zero, subHeadPos);

        for (int i = 0; i < count; i++)
        {
            this.originalSB[i] = StaticData.Handle.SelectTByID<StreakBonus>(rewardInts[i]);
        }
        //安装默认初始化
        this.ResetReward();
    }

    public void ResetReward()
    {
        // Guarded because Reset calls this method before the first InitReward.
        if (this.isRewardInited)
        {
            this.bonusDict.Clear();
            this.weightsDict.Clear();
            this.timesDict.Clear();
            for (int i = 0, count = rewardInts.Length; i < count; i++)
            {
                bonusDict.Add(rewardInts[i], originalSB[i]);
                weightsDict.Add(rewardInts[i], originalSB[i].Weight);
                timesDict.Add(rewardInts[i], 0);
            }
            this.currentSB = null;
            this.nextSB = null;
            this.thirdSB = null;
            isSingleColor = true;
        }
    }

    private StreakBonus GetReward()
    {
        // Weights are read in the dictionary's enumeration order and paired by position with
        // rewardInts.
        float[] weights = this.weightsDict.Values.ToArray<float>();
        int result = Utility.RandomWithWeight(this.rewardInts, weights);
        StreakBonus info = this.bonusDict[result];

        // For example, WeightTrigger 2, correction 5, weight 50 and minimum 20: the third draw
        // lowers the weight to 45, the fourth to 35, the fifth to 20, and later draws stay at 20.
        this.timesDict[info.ID]++;
        int times = timesDict[info.ID] - info.WeightTrigger;
        if (times > 0)
        {
            weightsDict[info.ID] -= times * info.WeightCorrection;
            if (weightsDict[info.ID] < info.WeightMin)
            {
                weightsDict[info.ID] = info.WeightMin;
            }
        }
        return info;
    }

    public void InitRewardUIData()
    {
        isSingleColor = true;
        RecontinueClick();

        // The queue shifts forward one place, and a new third bonus is drawn.
        this.currentSB = nextSB == null ? GetReward() : nextSB;
        this.nextSB = thirdSB == null ? GetReward() : thirdSB;
        this.thirdSB = GetReward();

        // Up to five redraws are made when all three bonuses are the same.
        for (int i = 0; i < 5; i++)
        {
            if (currentSB.ID == nextSB.ID && nextSB.ID == thirdSB.ID)
            {
                this.thirdSB = GetReward();
            }
            else
            {
                break;
            }
        }

        // For example, Streak 5, Correction 1 and 3 successes give 8, capped at StreakLimited.
        this.streakCount = currentSB.Streak + levelInfo.SuccessTime * currentSB.Correction;
        if (streakCount > currentSB.StreakLimited)
        {
            this.streakCount = currentSB.StreakLimited;
        }
        StartCoroutine(mainUI.ShowReward(streakCount, new int[3] { currentSB.ID, nextSB.ID, thirdSB.ID }));
        this.continueStack.Clear();
    }

    public void ProcessTmpCards()
    {
        if (this.tmpSuits != null)
        {
            // A copy is walked because ContinueClick can append to tmpSuits again once the streak
            // fills.
            List<CardSuit> suitsCopy = new List<CardSuit>(tmpSuits.ToArray());
            for (int i = 0; i < suitsCopy.Count; i++)
            {
                ContinueClick(suitsCopy[i]);
            }
            this.tmpSuits.Clear();
        }
    }
    private void ContinueClick(CardSuit InSuit)
    {
        // A full streak buffers the suit instead of growing the stack.
        if (this.continueStack.Count == streakCount)
        {
            if (this.tmpSuits == null)
            {
                this.tmpSuits = new List<CardSuit>();
            }
            this.tmpSuits.Add(InSuit);
            return;
        }

        // Compares the new suit's colour group with the last suit's.
        if (isSingleColor && continueStack.Count > 0)
        {
            CardSuit suit = continueStack.Peek();
            switch (InSuit)
            {
                case CardSuit.Heart:
                case CardSuit.Diamond:
                    isSingleColor = suit == CardSuit.Heart || suit == CardSuit.Diamond;
                    break;
                case CardSuit.Spade:
                case CardSuit.Club:
                    isSingleColor = suit == CardSuit.Spade || suit == CardSuit.Club;
                    break;
            }
        }
        this.continueStack.Push(InSuit);
        this.mainUI.AddRewardType(InSuit);
        // Reaching the target pays the bonus and clears undo.
        if (continueStack.Count == streakCount)
        {
            this.GainReward(this.currentSB);
            this.backStepCount = 0;
        }
    }
    private void RecontinueClick()
    {
        // Undo of one upper match: the last suit is popped. A mixed streak is rechecked against
        // its new top.
        if (continueStack.Count > 0)
        {
            this.continueStack.Pop();
            this.mainUI.SubRewardTip();

            if (!isSingleColor && continueStack.Count > 0)
            {
                CardSuit[] suits = this.continueStack.ToArray();
                CardSuit suit = this.continueStack.Peek();

                for (int i = 0; i < suits.Length; i++)
                {
                    switch (suits[i])
                    {
                        case CardSuit.Heart:
                        case CardSuit.Diamond:
                            isSingleColor = suit == CardSuit.Heart || suit == CardSuit.Diamond;
                            break;
                        case CardSuit.Spade:
                        case CardSuit.Club:
                            isSingleColor = suit == CardSuit.Spade || suit == CardSuit.Club;
                            break;
                    }
                    if (!isSingleColor)
                    {
                        break;
                    }
                }
            }
        }
    }
    private void InterruptContinueClick()
    {
        this.isSingleColor = true;
        this.continueStack.Clear();
        this.mainUI.BreakRewardTip();
    }
    private void ClearReward()
    {
        this.continueStack.Clear();
        this.mainUI.ClearReward();
    }

    void GainReward(StreakBonus InBonus)
    {
        // Successes beyond StageTrigger reduce the reward, and the excess is never below 0.
        int successCutNum = levelInfo.SuccessTime - InBonus.StageTrigger;
        successCutNum = successCutNum > 0 ? successCutNum : 0;

        int rewardNum;
        if (1 == InBonus.ID)
        {
            // For example, StageCostGold 500 gives 100. One excess success gives 100 - 20 = 80,
            // and the reward is never below half, 50.
            int tmpGold = 50 + (int)(this.currentLevelData.StageCostGold * 0.1f);
            rewardNum = tmpGold - (0 == successCutNum ? 0 : (int)(tmpGold * Mathf.Pow(0.2f, successCutNum)));
            tmpGold = (int)(tmpGold * 0.5f);
            rewardNum = rewardNum > tmpGold ? rewardNum : tmpGold;
        }
        else
        {
            // For example, RewardNum 30, correction 5 and 2 excess successes give 20, raised to
            // RewardMin if lower.
            rewardNum = InBonus.RewardNum - (successCutNum * InBonus.RewardCorrection);
            rewardNum = rewardNum > InBonus.RewardMin ? rewardNum : InBonus.RewardMin;
        }
        rewardNum = isSingleColor ? 2 * rewardNum : rewardNum;
        // Only RewardType 1 adds to streakGold, which is reported at the end of the round.
        if (1 == InBonus.RewardType)
        {
            this.streakGold += rewardNum;
        }
        base.StartCoroutine(mainUI.GetReward(isSingleColor, InBonus.RewardType, rewardNum));
    }
    public IEnumerator AddRewardCard(int InRewardType, int InCount, Vector3 InPos)
    {
        float animTime = 0.8f;
        SetShadowActivity(true);
        // The current head ignores clicks while reward cards arrive; the last card added is
        // enabled at the end. An empty pile (head below tail) has no head.
        if (this.subCardInfosHead >= this.subCardInfosTail)
        {
            this.allNodes[this.subCardInfosHead].RaycastEnable = false;
        }
        this.backStepCount = 0;
        for (int i = 0; i < InCount; i++)
        {
            // Reward type 2 gives a Normal card. Any other type gives an AlmightyCard.
            var item = this.CreateCardGameObject(this.subParent, InRewardType == 2 ? CardType.Normal : CardType.AlmightyCard,
                this.rewardPos, Vector3.one, Quaternion.identity, int.MaxValue);
            this.poolItems.Add(item);

            this.allCardInfos.Add(this.allCardInfos[this.splitUpperAndSubIndex].Clone());
            int index = this.allCardInfos.Count - 1;
            this.allCardInfos[index].IsShow = false;
            if (InRewardType == 2)
            {
                this.allCardInfos[index].Type = CardType.Normal;
                // Each new card links to the previous head and then becomes the head, so draws
                // take reward cards first.
                item.Node.Init(index, int.MinValue, allCardInfos[index], CardPlace.Sub, this, subCardInfosHead);
                this.usableCardNum += 1;
            }
            else
            {
                this.allCardInfos[index].Type = CardType.AlmightyCard;
                item.Node.Init(index, int.MinValue, allCardInfos[index], CardPlace.Sub, this, subCardInfosHead);
                this.usableCardNum += 1;
            }
            item.Node.RaycastEnable = false;

            this.subCardInfosHead = index;
            this.allNodes.Add(item.Node);

            yield return null;
            item.Trans.DOLocalPath(this.rewardPath, animTime, PathType.Linear, PathMode.Full3D, 10).OnComplete(() =>
            {
                DestroyImmediate(item.GameObj.GetComponent<Canvas>());
            });
            item.Trans.DOLocalRotate(new Vector3(0, 0, 360), animTime, RotateMode.FastBeyond360);

            yield return new WaitForSeconds(animTime);

            if (this.isUseTooltipProps && null != this.toolTipItem)
            {
                this.toolTipItem.Trans.SetAsLastSibling();
            }
        }
        // Only the last card added takes clicks.
        this.allNodes[this.subCardInfosHead].RaycastEnable = true;
        SetShadowActivity(false);
    }
    #endregion

    #region 副主索引器接口
    private void SubUpperCard(int InIndex)
    {
        // The ContainsKey guards make repeated removals harmless.
        if (this.allUpperCardDict.ContainsKey(InIndex))
        {
            this.allUpperCardDict.Remove(InIndex);
        }
        if (this.frontUpperCardDict.ContainsKey(InIndex))
        {
            this.frontUpperCardDict.Remove(InIndex);
        }
        this.dynamicTrigger.UpdateTrigger();
        // Clearing the layout starts the success coroutine. Removals from every path go through
        // here.
        if (this.allUpperCardDict.Count == 0 && this.frontUpperCardDict.Count == 0)
        {
            base.StartCoroutine(this.GameOverEnumerator(true));
        }
        if (this.OnUpperCardCountChange != null)
        {
            OnUpperCardCountChange(this.allUpperCardDict.Count);
        }
    }
    private void AddUpperCard(int InIndex)
    {
        if (!this.allUpperCardDict.ContainsKey(InIndex))
        {
            this.allUpperCardDict.Add(InIndex, 0);
        }
        if (!this.frontUpperCardDict.ContainsKey(InIndex))
        {
            this.frontUpperCardDict.Add(InIndex, 0);
        }
        if (this.OnUpperCardCountChange != null)
        {
            OnUpperCardCountChange(this.allUpperCardDict.Count);
        }
    }

    /// <summary>
    /// 压入卡牌到主牌组
    /// </summary>
    /// <param name="InIndex"></param>
    private void StackPush(int InIndex)
    {
        // A GetCard, LaserGun or AlmightyCard being covered stops its animation and clears undo.
        if (this.mainCardStack.Count > 0)
        {
            CardNode tmpNode = this.allNodes[this.mainCardStack.Peek()];
            switch (tmpNode.Info.Type)
            {
                case CardType.GetCard:
                case CardType.LaserGun:
                case CardType.AlmightyCard:
                    Transform anim = tmpNode.Trans.Find(tmpNode.Info.Type + "/Anim");
                    if (null != anim)
                    {
                        anim.gameObject.SetActive(false);
                    }
                    backStepCount = 0;
                    break;
                default:
                    break;
            }
            // The covered card's number leaves the pool, since only the visible top counts.
            RemoveCardFromPool(tmpNode.CardNum);
            // The covered top links to the new card, unless a parked backup card has no link yet,
            // in which case the backup card takes it.
            if (this.isBackupEmpty)
            {
                tmpNode.PrevIndex = InIndex;
            }
            else
            {
                if (backupNode.PrevIndex == -1)
                {
                    backupNode.PrevIndex = InIndex;
                }
                else
                {
                    tmpNode.PrevIndex = InIndex;
                }
            }
        }
        this.allNodes[InIndex].PrevIndex = -1;
        this.mainCardStack.Push(InIndex);
    }

    /// <summary>
    /// 弹出卡牌
    /// </summary>
    /// <returns></returns>
    private int StackPop()
    {
        // The new top shows its animation again and loses its link. The popped card's number
        // leaves the pool.
        int result = this.mainCardStack.Pop();
        if (this.mainCardStack.Count > 0)
        {
            CardNode tmpNode = this.allNodes[this.mainCardStack.Peek()];
            Transform anim = tmpNode.Trans.Find(tmpNode.Info.Type + "/Anim");
            if (null != anim)
            {
                anim.gameObject.SetActive(true);
            }
            tmpNode.PrevIndex = -1;
        }
        RemoveCardFromPool(this.allNodes[result].CardNum);
        return result;
    }
    #endregion

    #region 遮罩处理
    /// <summary>
    /// 设置遮罩组件状态
    /// </summary>
    /// <param name="InActivity"></param>
    private void SetShadowActivity(bool InActivity)
    {
        if (InActivity)
        {
            // For example, two coroutines each raise it to 2, and the overlay stays until both
            // have lowered it.
            this.shadowCount++;
        }
        else
        {
            this.shadowCount--;
        }
        bool isActive = !(0 == this.shadowCount);
        if (isActive != this.shadowGameObj.activeSelf)
        {
            this.shadowGameObj.SetActive(isActive);
        }
    }
    /// <summary>
    /// 设置遮罩Canvas状态
    /// </summary>
    /// <param name="InEnable"></param>
    private void SetShadowCanvasEnable(bool InEnable)
    {
        if (InEnable)
        {
            this.shadowCanvasCount++;
        }
        else
        {
            this.shadowCanvasCount--;
        }
        bool isEnabled = !(0 == this.shadowCanvasCount);
        if (isEnabled != this.shadowCanvas.enabled)
        {
            this.shadowCanvas.enabled = isEnabled;
        }
    }
    #endregion

    #region 功能操作逻辑
    /// <summary>
    /// 设置结束游戏与续牌按钮的可见性
    /// </summary>
    /// <param name="InActivity">是否可见</param>
    private void SetEndGameAndMoreCardBtnActivity(bool InActivity)
    {
        if (InActivity)
        {
            // When shown, the extra-card price label is refreshed with the same capped formula.
            int tmpGold = this.currentLevelData.ExtraCardCost + this.addCardTimes * this.currentLevelData.CostInterval;
            tmpGold = tmpGold > this.currentLevelData.CostThreshold ? this.currentLevelData.CostThreshold : tmpGold;
            this.moreCardCosText.text = tmpGold.ToString();
        }
        this.moreCardGameObj.SetActive(InActivity);
        this.endGameObj.SetActive(InActivity);
    }

    /// <summary>
    /// 卡牌动画逻辑,用于计时器和正反面
    /// </summary>
    /// <param name="InIndex">操作的索引</param>
    /// <param name="InIsTurnBack">是否特殊操作,用于判定操作 同时是否使用翻卡能力</param>
    private CardNode TurnNode(int InIndex, bool InIsTurnBack, bool InIsNotUseTurnAllCard = true)
    {
        CardNode oldNode = this.allNodes[InIndex];
        // IsShow flips first, so the new pooled object is built with the other face.
        oldNode.Info.IsShow = !oldNode.Info.IsShow;

        CardPoolItem newItem = this.CreateCardGameObject(oldNode.Trans.parent, oldNode.Info.IsShow ? CardType.Normal : CardType.BackCard,
            oldNode.Trans.localPosition, oldNode.Trans.localScale, oldNode.Trans.localRotation, oldNode.Trans.GetSiblingIndex());

        //重置数据
        CardNode newNode = newItem.Node;
        if (InIsTurnBack)
        {
            int tmpCard = oldNode.CardNum;
            CardType tmpType = oldNode.Info.Type;
            if (CardType.Normal == tmpType || CardType.SecondElimination == tmpType || CardType.TimeCard == tmpType
                || CardType.AddNumCard == tmpType || CardType.SubNumCard == tmpType)
            {
                // An unnumbered card turned face up gets a new number. For a hand card, the main
                // top's number leaves the pool first.
                if (int.MinValue == tmpCard)
                {
                    if (CardPlace.Sub == oldNode.Place && 0 < this.mainCardStack.Count)
                    {
                        int mainTopCardNum = this.allNodes[this.mainCardStack.Peek()].CardNum;
                        this.RemoveCardFromPool(mainTopCardNum);
                    }
                    if (this.isAddCard)
                    {
                        // For example, with addCardCount 3 the first three numbered cards see
                        // counts 0, 1 and 2 and stay in add mode, and the fourth leaves it.
                        this.isAddCard = this.addedCardCount < this.addCardCount;
                        this.addedCardCount++;
                    }
                    tmpCard = dynamicAlgorithm.GetCard(isAddCard || (InIsNotUseTurnAllCard && dynamicTrigger.GetTrigger()), this.GetCardPool(), this.isAddCard);
                    this.AddCardToPool(tmpCard);
                }
            }
            newNode.Init(oldNode.Index, tmpCard, oldNode.Info, oldNode.Place, this, oldNode.NextIndex);
        }
        else
        {
            // Turning face down frees the number from the pool, but the node keeps it for when the
            // card turns up again.
            this.RemoveCardFromPool(oldNode.CardNum);
            newNode.Init(oldNode.Index, oldNode.CardNum, oldNode.Info, oldNode.Place, this, oldNode.NextIndex);
        }

        newNode.RaycastEnable = oldNode.RaycastEnable;
        if (oldNode.IsGiftCard)
        {
            newNode.AddGift();
        }

        // The old object returns to the pool, and the same index now refers to the new item and
        // node.
        this.BackGameObjectToPool(InIndex);
        this.poolItems[InIndex] = newItem;
        this.allNodes[InIndex] = newNode;
        return newNode;
    }

    /// <summary>
    /// 两卡数据交换
    /// </summary>
    /// <param name="InNode1">目标卡1</param>
    /// <param name="InNode2">目标卡2</param>
    private void SwapNode(CardNode InNode1, CardNode InNode2)
    {
        ////保存卡1数据
        int tmpCard = InNode1.CardNum;
        // Exchanges number, rank and suit between the two nodes through SwapCardNum.
        int tmpMinCard = InNode1.Card;
        CardSuit tmpSuit = InNode1.Suit;
        ////修改卡1数据
        InNode1.SwapCardNum(InNode2.CardNum, InNode2.Card, InNode2.Suit);
        ////修改卡2数据
        InNode2.SwapCardNum(tmpCard, tmpMinCard, tmpSuit);
    }

    public void ChangeCard(int InOldCard, int InNewCard)
    {
        // Renames a number in the pool when a card's number changes elsewhere.
        this.cardPool.ChangeKey(InOldCard, InNewCard);
    }

    /// <summary>
    /// 卡牌移动逻辑
    /// </summary>
    /// <param name="InParent">目标父物体</param>
    /// <param name="InTrans">卡牌变换组件</param>
    /// <param name="InInfo">卡牌信息类</param>
    /// <param name="IsTop">是否置于最前</param>
    private void MoveNode(Transform InParent, Transform InTrans, CardInfo InInfo, bool IsTop)
    {
        if (InTrans.parent != InParent)
        {
            InTrans.SetParent(InParent);
        }
        // Snaps the card to its info's transform. IsTop makes it the first sibling, otherwise the
        // last.
        InTrans.localPosition = InInfo.LocalPosition;
        InTrans.localRotation = InInfo.LocalRotation;
        InTrans.localScale = InInfo.LocalScale;
        if (IsTop)
        {
            InTrans.SetAsFirstSibling();
        }
        else
        {
            InTrans.SetAsLastSibling();
        }
    }
    /// <summary>
    /// 生成卡牌物体和脚本
    /// </summary>
    /// <param name="InParent">生成卡牌的父级</param>
    /// <param name="InType">生成卡牌的类型</param>
    /// <param name="InPos">生成卡牌的位置</param>
    /// <param name="InScale">生成卡牌的缩放</param>
    /// <param name="InRotation">生成卡牌的旋转</param>
    /// <param name="InSiblingIndex">生成卡牌的层级索引</param>
    /// <returns></returns>
    private CardPoolItem CreateCardGameObject(Transform InParent, CardType InType, Vector3 InPos, Vector3 InScale, Quaternion InRotation, int InSiblingIndex)
    {
        CardPoolItem cardPoolItem = MonoSingleton<CardPools>.Instance.GetPoolItem(InType);
       
        UGUITools.AddChild(cardPoolItem.GameObj, InParent, InPos, InScale, InRotation, InSiblingIndex);
        // A pooled object gets a CardNode the first time it is used, and reuse keeps it.
        if (null == cardPoolItem.Node)
        {
            cardPoolItem.Node = cardPoolItem.GameObj.AddComponent<CardNode>();
        }
        return cardPoolItem;
    }

    /// <summary>
    /// 返回卡牌物体到对象池
    /// </summary>
    /// <param name="InIndex">卡牌索引</param>
    /// <param name="InAction">是否做更改卡牌类型的操作</param>
    private void BackGameObjectToPool(int InIndex, Action<CardPoolItem> InAction = null)
    {
        // The node clears itself before its object goes back to the pool.
        this.allNodes[InIndex].BackSelf();
        MonoSingleton<CardPools>.Instance.BackGameObject(this.poolItems[InIndex], InAction);
    }



    /// <summary>
    /// 路径点计算
    /// </summary>
    /// <param name="InEndPos"></param>
    /// <returns></returns>
    private Vector3[] CalcutePos(Vector3 InEndPos)
    {
        Vector3[] result = new Vector3[4];

        Vector3 begin = InEndPos;
        // Both branches give begin.y = 1080 - end.y. For example, an end of (200, 300) gives begin
        // (-1100, 780), top (-1100, 540), middle (-1100, 300) and end (200, 300).
        begin.y += (InEndPos.y > 0 ? 2 * (540 - InEndPos.y) : (1080 - 2 * InEndPos.y));
        begin.x = -1100;

        Vector3 top = new Vector3(-1100, 540, 0);

        Vector3 middle = InEndPos;
        middle.x = -1100;

        result[0] = begin;
        result[1] = top;
        result[2] = middle;
        result[3] = InEndPos;
        return result;
    }

    private void AddCardToPool(int InCard)
    {
        if (int.MinValue != InCard && !this.cardPool.ContainsKey(InCard))
        {
            this.cardPool.Add(InCard);
        }
    }
    private void RemoveCardFromPool(int InCard)
    {
        if (int.MinValue != InCard && this.cardPool.ContainsKey(InCard))
        {
            this.cardPool.Remove(InCard);
        }
    }
    private AlgorithmArray GetCardPool()
    {
        // An empty pool is rebuilt from the removable face-up numbered upper cards and the main
        // top.
        if (0 == this.cardPool.Count)
        {
            CardNode tmpNode;
            foreach (var item in this.frontUpperCardDict)
            {
                tmpNode = this.allNodes[item.Key];
                if (tmpNode.CanBeEliminated() && int.MinValue != tmpNode.CardNum)
                {
                    this.cardPool.Add(tmpNode.CardNum);
                }
            }
            if (0 < this.mainCardStack.Count && int.MinValue != this.allNodes[this.mainCardStack.Peek()].CardNum)
            {
                this.cardPool.Add(this.allNodes[this.mainCardStack.Peek()].CardNum);
            }
        }
        // In add-card mode the parked backup card's number is taken out of the pool.
        if (isAddCard && null != backupNode && backupNode.CardNum != int.MinValue)
            cardPool.Remove(backupNode.CardNum);
        return this.cardPool;
    }


    #endregion
    #endregion

    #region Start7
    private CardNode backupNode
    {
        get { return this._backNode; }
        // Every assignment is also written to the error log.
        set
        {
            this._backNode = value;
            Debug.LogError("<---------------------------->" + this._backNode);
        }
    }

    private void InitStart7()
    {
        // The backup slot appears only when NewCardSpace is 1, and the undo button then moves to x
        // 460 instead of 320.
        if (this.currentLevelData.NewCardSpace == 1)
        {
            this.backupTrans = this.trans.Find("Card/CardsRoot(Clone)/Backup");
            var tmpTarget = this.backupTrans.Find("UI/Target");
            this.backGraphic = tmpTarget.GetComponent<UnityEngine.UI.Graphic>();
            var eventTrigger = tmpTarget.GetComponent<EventTrigger>();
            var entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerClick;
            entry.callback.AddListener(this.OnClickBackupBtn);
            eventTrigger.triggers.Add(entry);

            this.backAnim = this.backupTrans.Find("UI/BackAnim").GetComponent<SkeletonAnimation>();
            this.upAnim = this.backupTrans.Find("UI/UpAnim").GetComponent<SkeletonAnimation>();
            backupTrans.gameObject.SetActive(true);
            this.PlayBackAnim(BackClip.RabbitAppear);

            this.backBtn.transform.localPosition = new Vector3(460, -22, 0);
        }
        else
        {
            this.backBtn.transform.localPosition = new Vector3(320, -22, 0);
        }
    }

    private void OnClickBackupBtn(BaseEventData InEventData)
    {
        this.SetShadowActivity(true);//关闭ET跨区使用
        // Clicks on the slot are off until the move ends, and each branch turns them back on.
        this.backGraphic.raycastTarget = false;
        // An empty slot with cards left to draw parks the main top. A filled slot returns its
        // card.
        if (this.isBackupEmpty && 0 < this.usableCardNum)
        {
            this.MoveHeadToBack();
        }
        else if (null != this.backupNode)
        {
            this.MoveBackToHead();
        }
        else
        {
            this.backGraphic.raycastTarget = true;
        }
        this.SetShadowActivity(false);//打开ET跨区使用
    }
    private void MoveHeadToBack()
    {
        this.SetShadowActivity(true);
        this.isBackupEmpty = false;

        if (0 < this.mainCardStack.Count)
        {
            float animTime = 0.4f;
            PlayBackAnim(BackClip.RabbitGet);
            // Parking counts as an undo step. moveBackCardIndex records the count so GoBack can
            // recognise the following draw.
            this.backStepCount++;
            this.backupNode = this.allNodes[this.mainCardStack.Pop()];
            this.backupNode.Trans.SetParent(this.backupTrans);
            this.backupNode.Trans.DOScale(new Vector3(0.82f, 0.92f, 1), animTime);
            this.backupNode.Trans.DOLocalMove(new Vector3(292, -410, 0), animTime).OnComplete(() =>
            {
                this.moveBackCardIndex = this.backStepCount;
                // Parking breaks both streaks, then draws the next hand card.
                this.InterruptAddScoreContinueTime();
                InterruptContinueClick();
                StartCoroutine(this.MoveSubToHeadEnumerator());
                if (this.isUseTooltipProps)
                {
                    this.AddTooltipHighLight();
                }
                this.UpdateAddOrSubCardNum(true);
                this.backGraphic.raycastTarget = true;
                this.SetShadowActivity(false);
            });
        }
        else
        {
            this.backGraphic.raycastTarget = true;
            this.SetShadowActivity(false);
        }
    }
    private void MoveBackToHead()
    {
        this.SetShadowActivity(true);
        float animTime = 0.633f;
        // Returning the card clears undo and the record of the parked step.
        this.backStepCount = 0;
        this.moveBackCardIndex = -1;
        this.StackPush(this.backupNode.Index);
        this.backupNode.Trans.SetParent(this.mainParent);
        PlayBackAnim(BackClip.RabbitLose);
        // The move starts after 0.3 s, once the rabbit animation has begun.
        Framework.Tools.TimeUtility.Timer(this, 0.3f, () =>
        {
            this.backupNode.Trans.DOScale(Vector3.one, animTime);
            this.backupNode.Trans.DOLocalMove(new Vector3(90, -410, 0), animTime + 0.1f).OnComplete(() =>
            {

                this.isBackupEmpty = true;
                this.backupNode = null;
                this.backGraphic.raycastTarget = true;
                this.SetShadowActivity(false);
            });
            if (this.isUseTooltipProps)
            {
                this.AddTooltipHighLight();
            }
        });
    }

    private void ShowStar7Tip()
    {
        if (null != this.backupNode)
        {
            var hasMatch = false;
            // A wildcard in the slot shakes every face-up upper card. Otherwise only the upper
            // cards that match it shake.
            if (this.backupNode.Info.Type == CardType.AlmightyCard)
            {
                foreach (var first in this.frontUpperCardDict)
                {
                    this.allNodes[first.Key].PlayShakeAnim();
                }
                hasMatch = true;
            }
            else
            {
                foreach (var first in this.frontUpperCardDict)
                {
                    if (this.allNodes[first.Key].IsMatch(this.backupNode))
                    {
                        hasMatch = true;
                        this.allNodes[first.Key].PlayShakeAnim();
                    }
                }
            }
            if (hasMatch)
            {
                this.backupNode.PlayShakeAnim(() =>
                {
                    this.backupNode.Trans.localRotation = Quaternion.identity;
                });
            }
        }
    }
    private void PlayBackAnim(BackClip InClip)
    {
        switch (InClip)
        {
            case BackClip.RabbitAppear:
                backAnim.state.SetAnimation(0, "rabbit_appear_down", false);
                this.upAnim.state.SetAnimation(0, "rabbit_appear_up", false);
                break;
            case BackClip.RabbitGet:
                backAnim.state.SetAnimation(0, "rabbit_get_down", false);
                this.upAnim.state.SetAnimation(0, "rabbit_get_up", false);
                break;
            case BackClip.RabbitLose:
                backAnim.state.SetAnimation(0, "rabbit_lose_down", false);
                this.upAnim.state.SetAnimation(0, "rabbit_lose_up", false);
                break;
            default:
                break;
        }
        // One-shot clips play on both layered skeletons, and then each queues its idle loop.
        backAnim.state.AddAnimation(0, "rabbit_idle_down", true, 0);
        this.upAnim.state.AddAnimation(0, "rabbit_idle_up", true, 0);
    }
    #endregion
}
