/*
 * Runs a scripted tutorial level of a card game: face-up table cards that CardUtility.IsMatch
 * pairs with the top of the main pile are moved onto it, and cards are drawn from a stock pile
 * when nothing can be played. Start wires the UI and calls InitData, which computes index ranges,
 * builds every card node in CreateNode and starts the deal coroutines. All cards live in parallel
 * lists that share one index: allCardInfos holds layout and type, allNodes the live node and
 * poolItems its pooled object. Table cards come first, then the stock, then the single starting
 * main card, and cards added later are appended at the end. Taps arrive through OnClickCard, which
 * dispatches by card type to coroutines that move cards, update mainCardStack and the table sets,
 * and reveal covered cards; SubUpperCard starts the win sequence once no table card remains. A
 * counted shadow overlay blocks input while animations run, and a hint text advances as the player
 * matches and draws.
 */
using Assets.PeltaLor.utils;
using Assets.Scripts.UIController;
using Assets.Scripts.Utils;
using DG.Tweening;
using Framework.Tools;
using Framework.UnityPlugin.Sound;
using Spine;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.define;
using Assets.Scripts.Data;
using Framework.SQLite3;
using Assets.PeltaLor.Analysis;

/// <summary>
/// Singleton that owns all tutorial state; each CardNodeTutorial is initialised with a reference to
/// this instance, and OnClickCard is the public entry for a card tap.
/// </summary>
public class CardHandleTutorial : MonoSingleton<CardHandleTutorial>
{
	/// <summary>
	/// Suit prefabs loaded in Start, in the order heart, diamond, spade, club.
	/// </summary>
	public UnityEngine.Object[] CardSuitSprite { get; private set; }
	/// <summary>
	/// Card-front style derived from the player's CardFront id; OnCardFrontChanged refreshes it and
	/// DressUp applies it to face-up cards.
	/// </summary>
	public ObjectType Type { get; private set; }

    private UnityEngine.Object cardsRootObject;
    private UnityEngine.Object bombObject;

    private Text subCardNumText;

    private Transform trans;
    private Transform cardTrans;
    private Transform uiAboveTheCard;

    private GameObject backBtn;
    private GameObject shadowGameObj;
    private GameObject endGameObj;
    private GameObject moreCardGameObj;

    private Text moreCardCosText;

    private Text tutorialText;

    /// <summary>
    /// Waypoints followed by each card that AddCard creates; the card spawns at the first point and
    /// ends at the last.
    /// </summary>
    private readonly Vector3[] path = new Vector3[] { new Vector3(-330, -644, 0), new Vector3(-319, -580, 0), new Vector3(-298, -535, 0), new Vector3(-280, -503, 0), new Vector3(-255, -476, 0), new Vector3(-225, -456, 0), new Vector3(-180, -433, 0), new Vector3(-136, -418, 0), new Vector3(-105, -412, 0), new Vector3(-90, -410, 0) };
    private const string CardParentName = "CardsRoot";
	private const string UpperParentName = "Upper";
	private const string SubParentName = "Sub";
	private const string BombParentName = "Bomb";
	private const string MainParentName = "Main";
	/// <summary>
	/// Child containers of the CardsRoot prefab: upper holds table cards, sub the stock pile, bomb
	/// the bomb marker and main the played pile. They are looked up again whenever
	/// ResetTransfromRoot recreates the root.
	/// </summary>
	private Transform cardParent;
	private Transform upperParent;
	private Transform subParent;
	private Transform bombParent;
	private Transform mainParent;

	private Shuffle shuffle;
	/// <summary>
	/// Parallel to allNodes and poolItems, so index i in each refers to the same card. Indices
	/// below splitUpperAndSubIndex are table cards, indices up to splitSubAndMainIndex - 1 are the
	/// stock, splitSubAndMainIndex is the starting main card, and later indices are cards added by
	/// AddCard.
	/// </summary>
	private List<CardInfo> allCardInfos;
	private List<CardNodeTutorial> allNodes;
	private List<CardPoolItem> poolItems;

	/// <summary>
	/// Indices of the cards on the main pile; the top is the card that a table card must match. It
	/// changes through StackPush and StackPop, except that the win sequence pops it directly.
	/// </summary>
	private Stack<int> mainCardStack;
	/// <summary>
	/// Used as sets, with every value 0: frontUpperCardDict holds the table cards that are face up,
	/// and allUpperCardDict holds every table card still on the board. SubUpperCard starts the win
	/// sequence when both are empty.
	/// </summary>
	private Dictionary<int, int> frontUpperCardDict;
	private Dictionary<int, int> allUpperCardDict;
	/// <summary>
	/// Table cards of the match and second-match types, keyed by index; GetMatchIndex and
	/// CheckMatchProps search it for pairing partners.
	/// </summary>
	private Dictionary<int, CardType> propDict;

	/// <summary>
	/// Layout positions of the main pile top and the stock top, taken once in CreateNode; every
	/// move onto either pile aims at these.
	/// </summary>
	private Vector3 mainHeadPos;
	private Vector3 subHeadPos;

	/// <summary>
	/// splitUpperAndSubIndex and splitSubAndMainIndex bound the stock range. subCardInfosHead is
	/// the next stock card to draw and moves downward, and subCardInfosTail is the lowest stock
	/// card not yet destroyed by a bomb. mainCardInfosHead indexes the layout that cards on the
	/// main pile are snapped to.
	/// </summary>
	private int splitUpperAndSubIndex;
	private int splitSubAndMainIndex;
	private int subCardInfosHead;
	private int subCardInfosTail;
	private int mainCardInfosHead;

	/// <summary>
	/// The level's ExtraGetCardNum. When it is nonzero the stock gets one extra slot, and the
	/// lowest chosen prop slot becomes an AlmightyCard.
	/// </summary>
	private int autoAddCardCount;

	private GameObject bombGameObj;
	/// <summary>
	/// Handle of the running BombTimerEnumerator, kept so that InitData and RemoveAllBomb can stop
	/// it; clearing isBombUseful also ends the timer loop without ignition.
	/// </summary>
	private Coroutine bombCoroutine;
	private bool isBombUseful = false;
	private Image bombTimerImg;
	private int leftBombCount;

	/// <summary>
	/// bombTime is the countdown length in seconds, and bombEnergy is how many stock cards each
	/// ignition destroys.
	/// </summary>
	private int bombTime;
	private int bombEnergy;

	private int _backStepCount;
	/// <summary>
	/// Number of undo steps available. The setter shows the back button only while the count is
	/// nonzero, so backBtn must be found in Start before InitData first assigns it.
	/// </summary>
	private int backStepCount
	{
		get { return _backStepCount; }
		set
		{
			_backStepCount = value;
			backBtn.SetActive(0 != _backStepCount);
		}
	}

	/// <summary>
	/// addCardCount is the number of cards one purchase adds, addCardTimes the number of purchases
	/// made so far (which raises the price), and continueTime the current match streak.
	/// </summary>
	private int addCardCount;
	private int addCardTimes;
	private int continueTime;

	private int[] scoreStar;
	private int leftLevelTime;

	private int _usableCardNum;
	/// <summary>
	/// Number of cards left in the stock. The setter refreshes the counter text. When the count
	/// reaches zero while table cards remain, it removes the bombs and shows the end-game and
	/// more-cards buttons; any other value hides those buttons.
	/// </summary>
	private int usableCardNum
	{
		get { return _usableCardNum; }
		set
		{
			_usableCardNum = value;
			subCardNumText.text = _usableCardNum.ToString();
			bool isActivity = (_usableCardNum == 0 && allUpperCardDict.Count > 0);
			if (isActivity)
			{
				RemoveAllBomb();
			}
			SetEndGameAndMoreCardBtnActivity(isActivity);
		}
	}

	private Level currentLevelData;

	/// <summary>
	/// Prop flags. While isNotUseShowAllCardProps is true, revealed cards flip with an animation
	/// instead of only being registered. isUseClearAllMatchProp lets CheckMatchProps discard
	/// MatchBackElimination cards directly. isUseTooltipProps becomes true on the first
	/// AddTooltipHighLight call and lets AddCard refresh the hints.
	/// </summary>
	private bool isUseClearAllMatchProp = false;
	private bool isNotUseShowAllCardProps = true;
	private bool isUseTooltipProps = false;

    /// <summary>
    /// Hint texts shown at the top. tutorialIndex only ever holds 0 or 2 and selects which text the
    /// next match shows.
    /// </summary>
    private string[] tutorialContent;
    private int tutorialIndex = 0;

    /// <summary>
    /// Pointer placed over the stock when no table card can be played; AddTooltipHighLight creates
    /// it and also destroys it.
    /// </summary>
    private GameObject tooltipGameObj;

	/// <summary>
	/// Wires the scene and then loads the tutorial level. Every UI reference must be assigned
	/// before InitData runs, because the usableCardNum and backStepCount setters write to
	/// subCardNumText and backBtn.
	/// </summary>
	private void Start()
	{
        // Marks the tutorial as played as soon as the scene starts, whether or not the player
        // finishes it.
        PlayerPrefs.SetInt("IsPlayedTutorial", 1);
		trans = transform;
		cardTrans = trans.Find("Card");
		uiAboveTheCard = trans.Find("UIAboveTheCard");

		Transform tempTrans = trans.Find("UIUnderTheCard/Background");
		// Scales the animated background to the screen relative to a 1920x1080 layout and draws it
		// below the default sorting order.
		tempTrans.localScale = Utility.GetScreenFitFactor(1920, 1080, true);
		SkeletonAnimation spine = tempTrans.GetComponent<SkeletonAnimation>();
		spine.skeletonDataAsset = Resources.Load<SkeletonDataAsset>("Spine/BGsence/BGsence_1/SkeletonData");
		spine.Initialize(true);
		MeshRenderer mr = spine.GetComponent<MeshRenderer>();
		mr.sortingOrder = Framework.Define.ConstValue.UnderDeffaultOIL;
		spine.state.SetAnimation(0, "animation", true);

		tempTrans = uiAboveTheCard.Find("BottomCenter/Back");
		backBtn = tempTrans.gameObject;
		backBtn.GetComponent<Button>().onClick.AddListener(GoBack);
		// The undo button's cost label is set to FREE here and is not changed anywhere else in
		// this class.
		tempTrans.Find("Coast/Text").GetComponent<Text>().text = "FREE";

		endGameObj = uiAboveTheCard.Find("BottomLeft/EndGame").gameObject;
		// Ending and skipping both return to the lobby and report the remaining stock and table
		// counts, each under its own finish type.
		endGameObj.GetComponent<Button>().onClick.AddListener( () =>
		{
			GameSceneManager.Instance.LoadScene(Constants.Scene.Lobby);
			EventTracker.Instance().LogEvent("Funel_EndTutorial");
			GameOverCallback(false, usableCardNum, allUpperCardDict.Count, "EndGame");
		});

		moreCardGameObj = uiAboveTheCard.Find("BottomLeft/MoreCards").gameObject;
		moreCardGameObj.GetComponent<Button>().onClick.AddListener(OnClickAddCardBtn);
		moreCardCosText = uiAboveTheCard.Find("BottomLeft/MoreCards/Coast/Text").GetComponent<Text>();

		subCardNumText = uiAboveTheCard.Find("BottomCenter/Cards/UsableCardNum/Text").GetComponent<Text>();

		shadowGameObj = uiAboveTheCard.Find("Shadow").gameObject;

        uiAboveTheCard.Find("TopRight/SkipBtn").GetComponent<Button>().onClick.AddListener(() =>
        {
            EventTracker.Instance().LogEvent("Funel_SkipTutorial");
            GameSceneManager.Instance.LoadScene(Constants.Scene.Lobby);
            GameOverCallback(false, usableCardNum, allUpperCardDict.Count, "Skip");
        });

        tutorialText = uiAboveTheCard.Find("TopCenter/Text").GetComponent<Text>();
        // Hint steps: index 0 at the start, 1 after a match before any draw hint, 2 when the stock
        // pointer first appears, and 3 after a match that follows it.
        tutorialContent = new string[] { "Tap any card one higher or one lower", "Awesome! Keep on please", "If it don't have playable cards, click your stock pile to open one new card", "Well done! Please complete this level to open you fantastic journey!"};
        tutorialIndex = 0;
        tutorialText.text = tutorialContent[0];

        CardSuitSprite = new UnityEngine.Object[]
		{
			Resources.Load("Prefab/Card/Heart"),
			Resources.Load("Prefab/Card/Diamond"),
			Resources.Load("Prefab/Card/Spade"),
			Resources.Load("Prefab/Card/Club")
		};

		cardsRootObject = Resources.Load("Prefab/Card/CardsRoot");
		bombObject = Resources.Load("Prefab/Card/Bomb");

		Transform root = cardTrans.Find(CardParentName);
		// Reuses a CardsRoot already in the scene or instantiates the prefab; InitData replaces it
		// either way through ResetTransfromRoot.
		cardParent = (null == root) ? UGUITools.AddChild(cardsRootObject, cardTrans).transform : root;
		upperParent = cardParent.Find(UpperParentName);
		subParent = cardParent.Find(SubParentName);
		bombParent = cardParent.Find(BombParentName);
		mainParent = cardParent.Find(MainParentName);
		Type = CardUtility.ConvertIdToObjectType(Player.Instance.CardFront.ToString());

		shuffle = new Shuffle();
		InitData(Constants.LEVEL_0);
	}

	/// <summary>
	/// Subscribes to card skin changes while the object is enabled so the board re-skins live;
	/// OnDisable removes the same handlers.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();
		Player.Instance.Register(PlayerEnum.CardFront, OnCardFrontChanged);
		Player.Instance.Register(PlayerEnum.CardBack, OnCardBackChanged);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		Player.Instance.UnRegister(PlayerEnum.CardFront, OnCardFrontChanged);
		Player.Instance.UnRegister(PlayerEnum.CardBack, OnCardBackChanged);
	}

	/// <summary>
	/// Builds a level from its static config and its layout asset. It computes the stock and main
	/// index ranges, picks the stock slots that become wild cards, and resets bomb, undo and
	/// purchase state. It then creates the nodes and starts dealing. The shadow is raised for the
	/// whole call, and a missing config or layout only logs an error.
	/// </summary>
	public void InitData(int InLevel)
	{
		SetShadowActivity(true);

		// Start time stored as tick text; GameOverCallback parses it to report the play time.
		LocalDynamicData.GetInstance().TimeCost = DateTime.Now.Ticks.ToString();

		currentLevelData = StaticData.GetInstance().GetLevelById(InLevel);
		if (null != currentLevelData)
		{
			shuffle.Reset();
			CardInfoCollection cardInfoCollection = LoadCollection(currentLevelData.Name);
			if (null != cardInfoCollection)
			{
				ResetTransfromRoot();

				autoAddCardCount = currentLevelData.ExtraGetCardNum;
				// Stock size is the base cards plus the jokers, plus one slot when the level
				// grants extra cards. For example, 10 usable cards, 2 jokers and ExtraGetCardNum 3
				// give 13.
				usableCardNum = currentLevelData.UsableCardNum + currentLevelData.JokerCardNum + (autoAddCardCount == 0 ? 0 : 1);
				splitUpperAndSubIndex = cardInfoCollection.SubHeadIndex;
				// With SubHeadIndex 30 and 13 stock cards, the stock covers indices 30 to 42,
				// drawing starts at 42, and index 43 is the first main card.
				splitSubAndMainIndex = cardInfoCollection.SubHeadIndex + usableCardNum;
				subCardInfosHead = splitSubAndMainIndex - 1;
				subCardInfosTail = cardInfoCollection.SubHeadIndex;
				mainCardInfosHead = (cardInfoCollection.MainCardInfoIndex + usableCardNum) - 1;
				mainCardStack = new Stack<int>();
				// Seeds the main pile. The stack is still empty, so StackPush does not touch
				// allNodes, which CreateNode has not built yet.
				StackPush(mainCardInfosHead);

				// One slot per joker plus the extra slot, spread over the stock range. The result
				// is sorted, and CreateNode relies on that order when it walks the array.
				int[] propsIndex = RandomPropsIndex(currentLevelData.JokerCardNum + (autoAddCardCount == 0 ? 0 : 1), subCardInfosTail, subCardInfosHead);

				// A timer left over from a previous level must not ignite on the new board.
				if (null != bombCoroutine)
				{
					StopCoroutine(bombCoroutine);
				}
				isBombUseful = false;
				leftBombCount = currentLevelData.HandCardBombNum;
				bombTime = currentLevelData.HandCardBombTime;
				bombEnergy = currentLevelData.BombRemoveCardNum;

				backStepCount = 0;

				addCardCount = currentLevelData.ExtraCardNum;
				addCardTimes = 0;
				continueTime = 0;

				/* .........新手引导限定数据......... */
				leftLevelTime = currentLevelData.CountdownTime;
				isNotUseShowAllCardProps = true;
				isUseClearAllMatchProp = false;
				isUseTooltipProps = false;
                // propsIndex is null when the level has no jokers and no extra cards; CreateNode
                // treats null as zero props.
                CreateNode(cardInfoCollection.CardInfos, propsIndex, cardInfoCollection.DealCards);

				// Runs after CreateNode because it positions the bomb on a stock node.
				ShowBomb();
			}
			else
			{
				Debug.LogError("关卡 " + InLevel + "地图信息为空！");
			}
		}
		else
		{
			Debug.LogError("关卡 " + InLevel + "配置信息为空！");
		}

		SetShadowActivity(false);
	}

	/// <summary>
	/// Loads the layout asset, returns a copy made by Clone, and unloads the loaded asset; the
	/// board later changes Type and IsShow on the copy's entries.
	/// </summary>
	private CardInfoCollection LoadCollection(string InLevel)
	{
		CardInfoCollection collection = Resources.Load<CardInfoCollection>("LevelData/" + InLevel);
		if (null != collection)
        {
			CardInfoCollection newCollection = collection.Clone();
			Resources.UnloadAsset(collection);
			return newCollection;
        }
        else
        {
			return null;
        }
	}

	/// <summary>
	/// Creates one node per card slot and places it under a parent chosen by its index range, then
	/// records table cards in the lookup sets and match cards in propDict. Table cards use their
	/// own layout entries. Every stock slot is a clone of the entry at splitUpperAndSubIndex, and
	/// the main slot reuses the entry after it. At the end it caches the pile head positions and
	/// starts the two deal coroutines, which run in parallel.
	/// </summary>
	private void CreateNode(CardInfo[] InInfo, int[] InAlmightyCards, int[] InDeal)
	{
		// The layout holds the table entries plus one stock template and one main template. Adding
		// the stock size and subtracting one turns the two templates into usableCardNum stock
		// slots and a single main slot.
		int cardMaxNum = InInfo.Length + usableCardNum - 1;
		// Fixed card numbers handed out in creation order. Only Normal, SecondElimination and
		// SecondMatchFrontElimination cards take one, so the level can hold at most 21 such cards;
		// every other type gets -100.
		int[] cardNum = new int[] { 5, 43, 3, 25, 37, 6, 33, 34, 22, 49, 44, 11, 21, 39, 19, 30, 28, 45, 20, 41, 18};
		int length = (null == InAlmightyCards ? 0 : InAlmightyCards.Length);

		propDict = new Dictionary<int, CardType>(cardMaxNum / 5);;
		frontUpperCardDict = new Dictionary<int, int>(cardMaxNum);
		allUpperCardDict = new Dictionary<int, int>(cardMaxNum * 2);
		allNodes = new List<CardNodeTutorial>(cardMaxNum * 2);
		allCardInfos = new List<CardInfo>(cardMaxNum * 2);
		poolItems = new List<CardPoolItem>();

		Dictionary<int, Vector3[]> animPath = new Dictionary<int, Vector3[]>(cardMaxNum);
		// Stock and main cards spawn off screen to the left; SubAndMainCardAnimEnumerator slides
		// them in.
		Vector3 outScreenPos = new Vector3(-1200, -410, 0);

		for (int i = 0, k = 0, j = 0; i < cardMaxNum; i++)
		{
			if (i < splitUpperAndSubIndex)
			{
				allCardInfos.Add(InInfo[i]);

				// Each table card starts at the first point of a curve that runs from the left
				// edge to its slot; UpperCardAnimEnumerator later moves it along the whole path.
				animPath.Add(i, CardUtility.CalculateThirdOrderBezierPathCard(20, CalcutePos(allCardInfos[i].LocalPosition)));
				poolItems.Add(CreateCardGameObject(upperParent, (allCardInfos[i].IsShow ? allCardInfos[i].Type : CardType.BackCard), animPath[i][0], allCardInfos[i].LocalScale, Quaternion.identity, allCardInfos[i].SiblingIndex));
				// Only cards placed face up are playable at first, but every table card counts
				// toward the win check.
				if (allCardInfos[i].IsShow)
				{
					frontUpperCardDict.Add(i, 0);
				}
				allUpperCardDict.Add(i, 0);
			}
			else if (i < splitSubAndMainIndex)
			{
				// Each stock slot is cloned so it can take its own type. Because propsIndex is
				// sorted, comparing against its j-th entry finds every chosen slot in one pass.
				allCardInfos.Add(InInfo[splitUpperAndSubIndex].Clone());
				if (j < length && i == InAlmightyCards[j])
				{
					// When extra cards are enabled, the first chosen slot (the lowest index)
					// becomes the AlmightyCard; every other chosen slot becomes a
					// BombAlmightyCard.
					allCardInfos[i].Type = ((j == 0 && autoAddCardCount != 0) ? CardType.AlmightyCard : CardType.BombAlmightyCard);
					j++;
				}
				poolItems.Add(CreateCardGameObject(subParent, CardType.BackCard, outScreenPos, allCardInfos[i].LocalScale, allCardInfos[i].LocalRotation, int.MaxValue));
			}
			else
			{
				// The main slot starts face down and is flipped onto the pile during the deal.
				allCardInfos.Add(InInfo[splitUpperAndSubIndex + 1]);
				allCardInfos[i].IsShow = false;
				poolItems.Add(CreateCardGameObject(mainParent, CardType.BackCard, outScreenPos, allCardInfos[i].LocalScale, allCardInfos[i].LocalRotation, int.MaxValue));
			}
			allNodes.Add(poolItems[i].TutorialNode);
			allNodes[i].Init(i, (allCardInfos[i].Type == CardType.Normal || allCardInfos[i].Type == CardType.SecondElimination || allCardInfos[i].Type == CardType.SecondMatchFrontElimination) ? cardNum[k++] : -100, allCardInfos[i], this);

			if (allCardInfos[i].Type == CardType.MatchBackElimination
				|| allCardInfos[i].Type == CardType.MatchFrontElimination
				|| allCardInfos[i].Type == CardType.SecondMatchBackElimination
				|| allCardInfos[i].Type == CardType.SecondMatchFrontElimination)
			{
				propDict.Add(i, allCardInfos[i].Type);
			}
		}

		// The head positions come from layout entries rather than live transforms, so they stay
		// fixed for the whole level.
		mainHeadPos = allCardInfos[mainCardStack.Peek()].LocalPosition;
		subHeadPos = allCardInfos[subCardInfosHead].LocalPosition;

		// Sets up the initial highlights before the deal animations start.
		AddTooltipHighLight();
		StartCoroutine(UpperCardAnimEnumerator(InDeal, animPath));
		StartCoroutine(SubAndMainCardAnimEnumerator());
	}
	/// <summary>
	/// Deals table cards in the InDeal order along their precomputed curves, 0.05 s apart, with an
	/// extra 0.4 s pause whenever the layout Level changes between consecutive cards. After the
	/// last card it plays the appear animation for the face-up SecondElimination cards it collected
	/// (up to five) and idle animations for the face-up prop cards.
	/// </summary>
	private IEnumerator UpperCardAnimEnumerator(int[] InDeal, Dictionary<int, Vector3[]> InAnimPath)
	{
		SetShadowActivity(true);

		float animTime = 0.8f;

		WaitForSeconds cardWait = new WaitForSeconds(0.05f);
		WaitForSeconds layerWait = new WaitForSeconds(0.4f);

		int[] secondIndexes = new int[5];
		int secondIndex = -1;
		for (int i = 0; i < InDeal.Length; i++)
		{
			int index = InDeal[i];
			Transform nodeTrans = allNodes[index].Trans;
			nodeTrans.SetSiblingIndex(allCardInfos[index].SiblingIndex);
			nodeTrans.DOLocalPath(InAnimPath[index], animTime);
			nodeTrans.DOLocalRotateQuaternion(allCardInfos[index].LocalRotation, animTime);
			if (allCardInfos[index].IsShow && allCardInfos[index].Type == CardType.SecondElimination)
			{
				secondIndexes[++secondIndex] = index;
			}
			yield return cardWait;
			// Because of i > 1, the first two dealt cards never trigger the layer pause.
			if (i > 1 && allCardInfos[InDeal[i - 1]].Level != allCardInfos[index].Level)
			{
				yield return layerWait;
			}
		}
		yield return layerWait;
		// secondIndex held the last filled slot; incrementing it turns it into a count, so two
		// collected cards leave it at 2.
		secondIndex++;
		for (int i = 0; i < secondIndex; i++)
		{
			allNodes[secondIndexes[i]].PlayAnim(AnimClip.SecondAppear);
		}

		foreach (KeyValuePair<int, CardType> pair in propDict)
		{
			if (allCardInfos[pair.Key].IsShow)
			{
				switch (pair.Value)
				{
					case CardType.SecondElimination:
						allNodes[pair.Key].PlayAnim(AnimClip.SecondAppear);
						break;
					case CardType.MatchFrontElimination:
						allNodes[pair.Key].PlayAnim(AnimClip.MatchMaleIdle, true);
						break;
					case CardType.MatchBackElimination:
						allNodes[pair.Key].PlayAnim(AnimClip.MatchFemaleIdle, true);
						break;
					case CardType.SecondMatchFrontElimination:
						allNodes[pair.Key].PlayAnim(AnimClip.SecondMatchFrontAppear);
						break;
					default:
						break;
				}
			}
		}

		SetShadowActivity(false);
	}
	/// <summary>
	/// Slides every stock card and the single main card to the stock head, 0.04 s apart, waits, and
	/// then flips the main card onto the main pile. The loop bound includes splitSubAndMainIndex so
	/// that the main card travels with the stock first.
	/// </summary>
	private IEnumerator SubAndMainCardAnimEnumerator()
	{
		SetShadowActivity(true);

		float animTime = 0.8f;

		WaitForSeconds wait = new WaitForSeconds(0.04f);
		for (int i = splitUpperAndSubIndex; i < splitSubAndMainIndex + 1; i++)
		{
			allNodes[i].Trans.DOLocalMove(subHeadPos, animTime);
			yield return wait;
		}
		yield return new WaitForSeconds(0.8f);
		yield return StartCoroutine(MoveAndRotateTransEnumerator(splitSubAndMainIndex));

		// The card on the main pile must not react to taps.
		allNodes[splitSubAndMainIndex].RaycastEnable = false;

		SetShadowActivity(false);
	}

	/// <summary>
	/// Destroys the current card root with all its children and instantiates a fresh one. The four
	/// containers are found again because the old references point at destroyed objects.
	/// </summary>
	private void ResetTransfromRoot()
	{
		GameObject.Destroy(cardParent.gameObject);
		cardParent = UGUITools.AddChild(cardsRootObject, cardTrans).transform;
		upperParent = cardParent.Find(UpperParentName);
		subParent = cardParent.Find(SubParentName);
		bombParent = cardParent.Find(BombParentName);
		mainParent = cardParent.Find(MainParentName);
	}

	/// <summary>
	/// Handles a tap on a card. A face-up card with nothing on top is played according to its type:
	/// a Normal card moves to the main pile when it matches the top or the top is an AlmightyCard,
	/// and otherwise shakes; special types start their clearing sequences. A face-down card is
	/// drawn only if it is the stock head or sits in the stock container. Taps made with more than
	/// one touch are ignored.
	/// </summary>
	public void OnClickCard(CardNodeTutorial InNode)
	{
		if (Input.touchCount > 1)
		{
			return;
		}

		// Blocks repeat taps on this card and raises the shadow for the synchronous part; the
		// coroutines started below raise it again themselves.
		InNode.RaycastEnable = false;
		SetShadowActivity(true);

        if (InNode.Info.IsShow)
        {
            if (null == InNode.Info.UpperNodes || 0 == InNode.Info.UpperNodes.Count)
            {
                int mainTopIndex = mainCardStack.Peek();
                CardType cardType = InNode.Info.Type;
                CardType mainTopCardType = allCardInfos[mainTopIndex].Type;
                switch (cardType)
                {
                    case CardType.Normal:
                        {
                            // Only Normal and TimeCard tops compare by value; a failed match falls
                            // through to the AlmightyCard check below.
                            if (mainTopCardType == CardType.Normal || mainTopCardType == CardType.TimeCard)
                            {
                                if (CardUtility.IsMatch(InNode.Card, allNodes[mainTopIndex].Card))
                                {
                                    // At index 0 every match shows the praise text until the draw
                                    // hint moves the index to 2; at index 2 a match shows the
                                    // final text.
                                    if (this.tutorialIndex == 0)
                                    {
                                        tutorialText.text = tutorialContent[1];
                                    }
                                    else if (this.tutorialIndex == 2)
                                    {
                                        tutorialText.text = tutorialContent[3];
                                    }
                                    backStepCount++;
                                    // Streak length; the streak effect appears from the third
                                    // consecutive match.
                                    continueTime++;
                                    if (continueTime > 2)
                                    {
                                        StartCoroutine(ShowContinueEffect(InNode.Index));
                                    }

                                    // Removes the card from the table sets, which can start the
                                    // win sequence, and makes it the main top. The coroutine then
                                    // animates it and reveals the cards it covered.
                                    SubUpperCard(InNode.Index);
                                    StackPush(InNode.Index);
                                    StartCoroutine(MoveUpperToMainHeadEnumerator(InNode));

                                    var achievementData = DynamicData.GetInstance().GetAchievementDataByIndex(5);
                                    // Achievement 5 keeps the best streak, so it is written only
                                    // when the current streak beats it.
                                    if (continueTime > achievementData.Count)
                                    {
                                        achievementData.Count = continueTime;
                                        DynamicData.GetInstance().UpdateAchievementData(achievementData, true);
                                    }
                                    // The sound is offset from Streaks1 by the streak length minus
                                    // one and capped at Streaks10.
                                    AudioName audioName = AudioName.Streaks1 + (continueTime - 1);
                                    if (audioName > AudioName.Streaks10)
                                    {
                                        audioName = AudioName.Streaks10;
                                    }
                                    MonoSingleton<AudioManager>.Instance.PlaySound(audioName);
                                    break;
                                }
                            }
                            // Any Normal card can go on an AlmightyCard. The play counts for
                            // achievement 13 and clears the undo count.
                            if (mainTopCardType == CardType.AlmightyCard)
                            {
                                AchievementData achievementData = DynamicData.GetInstance().GetAchievementDataByIndex(13);
                                achievementData.Count++;
                                DynamicData.GetInstance().UpdateAchievementData(achievementData, true);

                                backStepCount = 0;

                                SubUpperCard(InNode.Index);
                                StackPush(InNode.Index);
                                StartCoroutine(MoveUpperToMainHeadEnumerator(InNode));
                            }
                            else
                            {
                                // Rejected play: the card shakes with taps disabled, and when the
                                // shake ends its stored rotation is restored and taps are allowed
                                // again.
                                float time = 0.6f;
                                Vector3 strength = Vector3.forward * 30;
                                InNode.RaycastEnable = false;
                                InNode.Trans.DOShakeRotation(time, strength, 12, 100, true).OnComplete(() =>
                                {
                                    InNode.Trans.localRotation = InNode.Info.LocalRotation;
                                    InNode.RaycastEnable = true;
                                });
                                MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.CanNotRemove);
                            }
                            break;
                        }
                    case CardType.SecondElimination:
                        {
                            // A SecondElimination card follows the same matching rule but stays on
                            // the table; the coroutine consumes the main top instead.
                            if (((mainTopCardType == CardType.Normal || mainTopCardType == CardType.TimeCard) && CardUtility.IsMatch(InNode.Card, allNodes[mainTopIndex].Card)) || mainTopCardType == CardType.AlmightyCard)
                            {
                                StartCoroutine(ClearSecondEliminationCardEnumerator(InNode));
                            }
                            break;
                        }
                    case CardType.MatchFrontElimination:
                    case CardType.MatchBackElimination:
                        {
                            // Pairing needs a face-up partner of a matching type in propDict.
                            // GetMatchIndex removes that partner from propDict, and -1 leaves the
                            // tapped card where it is.
                            int matchIndex = GetMatchIndex(allCardInfos[InNode.Index].Type);
                            if (-1 != matchIndex)
                            {
                                backStepCount = 0;

                                ClearUpMatchCards(matchIndex, InNode.Index);
                            }
                            break;
                        }
                    case CardType.SecondMatchFrontElimination:
                    case CardType.SecondMatchBackElimination:
                        {
                            int matchIndex = GetMatchIndex(cardType);
                            if (-1 != matchIndex)
                            {
                                backStepCount = 0;

                                // The front-type card is always passed first, so the back card is
                                // eliminated and the front card turns Normal.
                                if (cardType == CardType.SecondMatchFrontElimination)
                                {
                                    ClearUpSecondMatchCards(InNode.Index, matchIndex);
                                }
                                else
                                {
                                    ClearUpSecondMatchCards(matchIndex, InNode.Index);
                                }
                            }
                            break;
                        }
                    default:
                        break;
                }
            }
        }
        else
        {
            // A stock card accepts the tap when it is the head or when it sits anywhere in the
            // stock container, which includes cards returned by undo. The tapped index becomes the
            // head before drawing. Drawing breaks the streak and adds an undo step.
            if (InNode.Index == subCardInfosHead || InNode.Trans.parent == subParent)
            {
                MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.CardFlip);
                subCardInfosHead = InNode.Index;
                InterruptAddScoreContinueTime();
                backStepCount++;
                ShowTooltip();
                StartCoroutine(MoveSubToHeadEnumerator());
            }
        }

        // This runs before the coroutines finish, so the node is tappable again right away; the
        // shadow raised by those coroutines blocks input meanwhile.
        SetShadowActivity(false);
		InNode.RaycastEnable = true;
    }

	/// <summary>
	/// Uncovers the cards that the given card was lying on. Each card in its SubNodes drops it from
	/// UpperNodes. A card left with no UpperNodes is flipped face up and registered as playable;
	/// cards still covered by others stay as they are.
	/// </summary>
	private void ResetTheRelationship(CardNodeTutorial InNode)
	{
		CardInfo info = InNode.Info;
		if (null != info.SubNodes)
		{
			int count = 0;
			if (0 < (count = info.SubNodes.Count))
			{
				List<int> allIndex = info.SubNodes;
				List<int> subTop;
				for (int i = 0; i < count; i++)
				{
					subTop = allCardInfos[allIndex[i]].UpperNodes;
					subTop.Remove(InNode.Index);
					if (0 == subTop.Count)
					{
						if (isNotUseShowAllCardProps)
						{
							StartCoroutine(TurnCardEnumerator(allIndex[i], true));
						}
						else
						{
							PlayAnim(allIndex[i]);
							frontUpperCardDict.Add(allIndex[i], 0);
							CheckMatchProps(allIndex[i]);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Flips a card in two 0.15 s halves: it rotates 90 degrees on Y, TurnNode swaps its node for
	/// one with the opposite face, and it rotates back. With InIsTurnBackcard true the card has
	/// just been revealed, so it joins the face-up set and is checked for unmatchable props. Undo
	/// passes false to hide a card again.
	/// </summary>
	private IEnumerator TurnCardEnumerator(int InIndex, bool InIsTurnBackcard)
	{
		float animTime = 0.15f;

		SetShadowActivity(true);

		CardNodeTutorial node = allNodes[InIndex];
		WaitForSeconds wait = new WaitForSeconds(animTime);
		Vector3 end = node.Trans.localEulerAngles;
		node.Trans.DORotate(end + Vector3.up * 90, animTime);
		yield return wait;
		// TurnNode replaces the node, so the reference must be refreshed before the second half.
		node = TurnNode(InIndex);
		node.Trans.DORotate(end, animTime);
		yield return wait;
		if (InIsTurnBackcard)
		{
			frontUpperCardDict.Add(InIndex, 0);
			CheckMatchProps(InIndex);
		}

		AddTooltipHighLight(InIsTurnBackcard);
		PlayAnim(InIndex);

		SetShadowActivity(false);
	}

	/// <summary>
	/// Plays the appearance effect for a card that has just become visible, chosen by its type.
	/// AlmightyCard, GetCard and LaserGun also clear the undo count. GetCard adds as many stock
	/// cards as the skill fetched by a fixed id specifies, then draws one.
	/// </summary>
	private void PlayAnim(int InIndex)
	{
		switch (allCardInfos[InIndex].Type)
		{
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
			case CardType.AlmightyCard:
				backStepCount = 0;
				allNodes[InIndex].PlayAnim(AnimClip.AlmightyAppear, true);
				break;
			case CardType.GetCard:
				backStepCount = 0;
				ItemSkill itemSkill = StaticData.Handle.SelectTByID<ItemSkill>(40000001);
				StartCoroutine(AddCardEnumerator(itemSkill.Num));
				break;
			case CardType.LaserGun:
				backStepCount = 0;
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Draws the card at subCardInfosHead onto the main pile. A Normal card lowers the stock count;
	/// a prop card leaves the count alone and shows the end and more buttons only when it is the
	/// last card in the stock container. If an AlmightyCard is on top, its object is destroyed
	/// first and undo is set to one step when that card's index is above mainCardInfosHead,
	/// otherwise to none. After the flip the card is pushed, its effect plays a frame later, and
	/// the head moves down one index.
	/// </summary>
	private IEnumerator MoveSubToHeadEnumerator()
	{
		SetShadowActivity(true);

		if (allCardInfos[subCardInfosHead].Type == CardType.Normal)
		{
			usableCardNum -= 1;
		}
		else
		{
			SetEndGameAndMoreCardBtnActivity(subParent.childCount == 1);
		}
		if (0 < mainCardStack.Count && allCardInfos[mainCardStack.Peek()].Type == CardType.AlmightyCard)
		{
			BackGameObjectToPool(mainCardStack.Peek());
			backStepCount = (mainCardStack.Peek() > mainCardInfosHead ? 1 : 0);
		}

		yield return StartCoroutine(MoveAndRotateTransEnumerator(subCardInfosHead));
		StackPush(subCardInfosHead);

		yield return null;
		
		PlayAnim(subCardInfosHead);
		// The stock is drawn from high indices to low, for example from 42 down to 30 in the
		// InitData example.
		subCardInfosHead--;
		AddTooltipHighLight(true);

		yield return null;

		SetShadowActivity(false);
	}

	/// <summary>
	/// Flies a matched table card to the main pile in 0.3 s with an InBack ease, adding a full spin
	/// in the direction of travel when the card starts 132 units or more away horizontally. Halfway
	/// through, it uncovers the cards it covered, snaps to the pose stored at mainCardInfosHead,
	/// and refreshes the highlights.
	/// </summary>
	private IEnumerator MoveUpperToMainHeadEnumerator(CardNodeTutorial InNode)
	{
		float animTime = 0.3f;
		
		InNode.Trans.SetParent( mainParent);
		InNode.Trans.SetAsLastSibling();
		Transform nodeTrans = InNode.Trans;
		if (Mathf.Abs(nodeTrans.localPosition.x - mainHeadPos.x) < 132)
		{
			nodeTrans.DOLocalMove(mainHeadPos, animTime).SetEase(Ease.InBack);
        }
		else
		{
			float delta = (nodeTrans.localPosition.x < mainHeadPos.x ? -360 : 360);
			nodeTrans.DOLocalMove(mainHeadPos, animTime).SetEase(Ease.InBack);
			nodeTrans.DOLocalRotate(Vector3.forward * delta, animTime, RotateMode.FastBeyond360);
		}

		// Half of the move time (0.15 s), so covered cards start turning while the card is still
		// travelling.
		animTime *= 0.5f;
		yield return new WaitForSeconds(animTime);
		ResetTheRelationship(InNode);
		CardInfo info = allCardInfos[mainCardInfosHead];
		nodeTrans.localPosition = info.LocalPosition;
		nodeTrans.localRotation = info.LocalRotation;
		nodeTrans.localScale = info.LocalScale;

		InNode.SetTooltipHighLightActive(false);
		AddTooltipHighLight();
	}

	/// <summary>
	/// Consumes the main top card against a SecondElimination table card. The top card spins onto
	/// it, the table card plays its disappear animation and turns Normal, and then the top card
	/// flies off and is destroyed. Achievement 6 counts this and undo is reset. If the main pile is
	/// left empty, the next stock card is drawn.
	/// </summary>
	private IEnumerator ClearSecondEliminationCardEnumerator(CardNodeTutorial InNode)
	{
		SetShadowActivity(true);

		float animTime = 0.6f;
		WaitForSeconds wait = new WaitForSeconds(animTime);

		AchievementData achiData = DynamicData.GetInstance().GetAchievementDataByIndex(6);
		achiData.Count++;
		DynamicData.GetInstance().UpdateAchievementData(achiData, true);

		backStepCount = 0;

		int top = StackPop();
		CardNodeTutorial node = allNodes[top];
		node.Trans.DOLocalMove(InNode.Trans.localPosition, animTime);
		node.Trans.DOLocalRotate(Vector3.forward * 390, animTime, RotateMode.FastBeyond360).SetEase(Ease.InCubic);

		yield return wait;

		// Without an animation track the card becomes Normal at once; otherwise it changes when
		// the track completes, and the wait below uses the track time.
		poolItems[InNode.Index].ChangeType(CardType.Normal);
		TrackEntry trackEntry = InNode.PlayAnim(AnimClip.SecondDisappear);
		if (null == trackEntry)
		{
			InNode.ChangeToNormal(CardType.Normal);
		}
		else
		{
			trackEntry.Complete += (TrackEntry entry)
				=> InNode.ChangeToNormal(CardType.Normal);
		}
		yield return new WaitForSeconds(null == trackEntry ? 0 : trackEntry.trackTime);
		Vector3 pos = InNode.Trans.localPosition;
		// Cards within 264 units of the main head fly straight up; cards farther away fly 960
		// units sideways, away from the head. For example, a card at x -300 with the head at -90
		// is 210 away and goes up.
		if (Mathf.Abs(pos.x - mainHeadPos.x) < (132 * 2))
		{
			pos.y += 1000;
		}
		else
		{
			int move = (pos.x < mainHeadPos.x ? -960 : 960);
			pos.x += move;
			pos.y += 200;
		}
		node.Trans.DOLocalMove(pos, animTime);
		node.Trans.DOLocalRotate(Vector3.forward * 720, animTime, RotateMode.FastBeyond360);

		yield return wait;

		BackGameObjectToPool(top);

		if (0 == mainCardStack.Count)
		{
			StartCoroutine(MoveSubToHeadEnumerator());
		}

		SetShadowActivity(false);
	}

	/// <summary>
	/// Shows the streak banner from the pool at the played card's layout position for one second,
	/// with text such as "3 streaks", and then hands it back to the pool.
	/// </summary>
	private IEnumerator ShowContinueEffect(int InIndex)
	{
		CardPoolItem item = CardPools.Instance.GetPoolItem(CardType.ContinueEffect);
		item.Trans.Find("Streak/streak").GetComponent<Text>().text = continueTime + " streak" + (continueTime == 1 ? string.Empty : "s");
		item.Trans.Find("Streak/Particle System").GetComponent<ParticleSystem>().Play();
		item.Trans.Find("Streak").GetComponent<UnityEngine.Animation>().Play("streak");

		UGUITools.AddChild(item.GameObj, trans, allCardInfos[InIndex].LocalPosition, Vector3.one, Quaternion.identity, int.MinValue);
		yield return new WaitForSeconds(1.0f);

		CardPools.Instance.BackGameObject(item);
	}

	/// <summary>
	/// Shakes every face-up table card that can be played on the main top: cards
	/// CardUtility.IsMatch pairs with the top, or any such card when the top is an AlmightyCard. It
	/// also shakes both members of each pair of uncovered face-up prop cards whose types match. The
	/// nested loop visits every pair in both orders, so those cards shake twice.
	/// </summary>
	private void ShowTooltip()
	{
		float time = 0.5f;
		Vector3 strength = Vector3.forward * 45;
		CardType cardType;
		if (0 < mainCardStack.Count)
		{
			int mainTop = mainCardStack.Peek();
			foreach (var pair in frontUpperCardDict)
			{
				cardType = allCardInfos[pair.Key].Type;
				if (cardType == CardType.Normal || cardType == CardType.SecondElimination || cardType == CardType.TimeCard)
				{
					if (allCardInfos[mainTop].Type == CardType.AlmightyCard || CardUtility.IsMatch(allNodes[pair.Key].Card, allNodes[mainTop].Card))
					{
						CardNodeTutorial node = allNodes[pair.Key];
						node.Trans.DOShakeRotation(time, strength, 10, 90, true).OnComplete(() =>
						{
							node.Trans.localRotation = node.Info.LocalRotation;
						});
					}
				}
			}
		}


		foreach (var first in propDict)
		{
		    if (allCardInfos[first.Key].IsShow)
            {
		        if (null == allCardInfos[first.Key].UpperNodes || 0 == allCardInfos[first.Key].UpperNodes.Count)
		        {
		            foreach (var second in propDict)
		            {
		                if (first.Key != second.Key)
		                {
		                    if (allCardInfos[second.Key].IsShow)
		                    {
		                        if (null == allCardInfos[second.Key].UpperNodes || 0 == allCardInfos[second.Key].UpperNodes.Count)
		                        {
		                            if (CardUtility.IsMatch(allCardInfos[first.Key].Type, allCardInfos[second.Key].Type))
		                            {
		                                CardNodeTutorial firstNode = allNodes[first.Key];
		                                firstNode.Trans.DOShakeRotation(time, strength, 10, 90, true).OnComplete(() =>
		                                {
		                                    firstNode.Trans.localRotation = firstNode.Info.LocalRotation;
		                                });
		                                CardNodeTutorial secondNode = allNodes[second.Key];
		                                secondNode.Trans.DOShakeRotation(time, strength, 10, 90, true).OnComplete(() =>
		                                {
		                                    secondNode.Trans.localRotation = secondNode.Info.LocalRotation;
		                                });
		                            }
		                        }
		                    }
		                }
		            }
		        }
		    }
		}
		
    }

	/// <summary>
	/// Highlights the face-up table cards that match the main top and clears the highlight on the
	/// rest. When nothing matches, the game is not finished, and the call comes from a newly turned
	/// card, it places the pointer over the stock and, the first time, moves the hint text to step
	/// 2. Any other call removes an existing pointer.
	/// </summary>
	private void AddTooltipHighLight(bool InIsTurnNewCard = false)
	{
		isUseTooltipProps = true;

		if (0 < mainCardStack.Count)
		{
			bool isMatch;
			bool isAddTooltipHighLight = true;
			CardNodeTutorial mainTop = allNodes[mainCardStack.Peek()];
			foreach (var pair in frontUpperCardDict)
			{
				isMatch = CardUtility.IsMatch(mainTop.Card, allNodes[pair.Key].Card);
				if (isMatch)
				{
					isAddTooltipHighLight = false;
				}
				allNodes[pair.Key].SetTooltipHighLightActive(isMatch);
			}

			if (isAddTooltipHighLight)
            {
				// Evaluates as not ((no table cards and none face up) or stock empty), so with 0
				// stock cards the pointer is suppressed even while table cards remain.
				isAddTooltipHighLight = !(0 == allUpperCardDict.Count && 0 == frontUpperCardDict.Count || 0 == usableCardNum);
			}

			if (InIsTurnNewCard && isAddTooltipHighLight)
			{
                if (null == tooltipGameObj)
                {
                    if (this.tutorialIndex == 0)
                    {
                        this.tutorialIndex = 2;
                        tutorialText.text = tutorialContent[2];
                    }

                    CardPoolItem item = CardPools.Instance.GetPoolItem(CardType.Tooltip);
                    tooltipGameObj = UGUITools.AddChild(item.GameObj, subParent);
                    item.Trans.localPosition = subHeadPos;
                }
                else
                {
                    tooltipGameObj.transform.SetAsLastSibling();
                }
            }
            else if (null != tooltipGameObj)
            {
				DestroyImmediate(tooltipGameObj);
			}
		}
	}

	/// <summary>
	/// Turns off the match highlight on every face-up table card while the main pile holds a card.
	/// </summary>
	private void RemoveTooltipHighLight()
	{
		if (0 < mainCardStack.Count)
		{
			foreach (var pair in frontUpperCardDict)
			{
				allNodes[pair.Key].SetTooltipHighLightActive(false);
			}
		}
	}

	/// <summary>
	/// Buys more stock cards. The price starts at ExtraCardCost, grows by CostInterval for each
	/// earlier purchase, and is capped at CostThreshold. For example, with 100, 50 and 200, the
	/// fourth purchase would cost 250 and is charged 200. Without enough gold the need-gold popup
	/// opens instead. Both outcomes are logged, and undo is reset either way.
	/// </summary>
	private void OnClickAddCardBtn()
	{
		MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);

		backStepCount = 0;

		int cost = currentLevelData.ExtraCardCost + (addCardTimes * currentLevelData.CostInterval);
		cost = cost > currentLevelData.CostThreshold ? currentLevelData.CostThreshold : cost;
		// The label is set to FREE here; SetEndGameAndMoreCardBtnActivity writes the real next
		// price when the button is shown again.
		moreCardCosText.text = "FREE";
		string target;
        if (Player.Instance.Gold >= cost)
        {
            target = "AddCard";
            Player.Instance.Gold -= cost;
            addCardTimes++;
            StartCoroutine(AddCard(addCardCount));
        }
        else
        {
            target = "PopNeedGold";
            MainFrontController.Instance.PopNeedGold();
        }

		EventTracker.Instance().Add("ButtonClick", "OnClickAddCardBtn").Add("Status", target).LogEvent("Tutorial");
	}

	/// <summary>
	/// Appends InAddCount new Normal cards whose numbers come from shuffle, each as a new slot at
	/// the end of the parallel lists with the first stock layout entry as template. Each card
	/// follows path while rotating upright, and the stock count rises by one 0.3 s later.
	/// </summary>
	private IEnumerator AddCard(int InAddCount)
	{
		Pause(true);
		SetShadowActivity(true);

		float animTime = 0.3f;
		WaitForSeconds wait = new WaitForSeconds(animTime);

		int[] cards = shuffle.GetCards(InAddCount);
		// New cards take indices after every existing one, which keeps allCardInfos, poolItems and
		// allNodes aligned.
		int index = allCardInfos.Count;
		for (int i = 0; i < InAddCount; i++)
		{
			allCardInfos.Add(new CardInfo(false, CardType.Normal, allCardInfos[splitUpperAndSubIndex]));
			poolItems.Add(CreateCardGameObject(subParent, CardType.BackCard, path[0], Vector3.one, new Quaternion(0, 0, 0.7f, 0.7f), int.MaxValue));
			allNodes.Add(poolItems[index].TutorialNode);
			allNodes[index].Init(index, cards[i], allCardInfos[index], this);

			allNodes[index].Trans.DOLocalPath(path, animTime);
			allNodes[index].Trans.DOLocalRotate(Vector3.zero, animTime);

			MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.CardFlip);

			yield return wait;

			usableCardNum = usableCardNum + 1;

			index++;
		}
		// Once the head index has reached the tail, the head jumps to the newest card, so the next
		// draw takes an added card.
		if (subCardInfosHead == subCardInfosTail)
		{
			subCardInfosHead = allCardInfos.Count - 1;
		}
		if (isUseTooltipProps)
		{
			AddTooltipHighLight();
		}

		SetShadowActivity(false);
		Pause(false);
	}

	/// <summary>
	/// Undoes the last move if undo steps remain. A main top index at or above
	/// splitUpperAndSubIndex came from the stock or was added, so the card returns to the stock; a
	/// lower index returns it to the table.
	/// </summary>
	private void GoBack()
	{
		if (0 < backStepCount)
		{
			backStepCount--;
			EventTracker.Instance().Add("ButtonClick", "GoBack").LogEvent("Tutorial");
			StartCoroutine(mainCardStack.Peek() >= splitUpperAndSubIndex ? MoveHeadToSubEnumerator() : MoveHeadToUpperEnumerator());
		}
	}

	/// <summary>
	/// Returns the main top to the stock face down. The card swings about its left edge to the
	/// midpoint between the two piles, flips, and finishes at the stock head's x, in two 0.25 s
	/// halves. The stock count goes up but subCardInfosHead is unchanged; OnClickCard still accepts
	/// the card because it sits in the stock container.
	/// </summary>
	private IEnumerator MoveHeadToSubEnumerator()
	{
		float animTime = 0.25f;

		SetShadowActivity(true);

		MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.CoinsBuyBTN);

		usableCardNum++;

		int index = StackPop();
		RectTransform rectTrans = allNodes[index].RectTrans;
		// Uses a left-edge pivot for the swing; the pivot is restored to the centre at the end.
		Utility.ResetPivot(rectTrans, Vector2.up * 0.5f);
		float deltaX = (this.mainHeadPos.x + this.subHeadPos.x) * 0.5f;
		WaitForSeconds wait = new WaitForSeconds(animTime);
		rectTrans.DORotate(Vector3.up * 90, animTime, RotateMode.FastBeyond360);
		rectTrans.DOLocalMoveX(deltaX, animTime);
		yield return wait;
		CardNodeTutorial node = TurnNode(index);
		rectTrans = node.RectTrans;
		rectTrans.SetParent(subParent);
		rectTrans.DORotate(Vector3.zero, animTime, RotateMode.FastBeyond360);
		rectTrans.DOLocalMoveX(subHeadPos.x, animTime);
		yield return wait;

		Utility.ResetPivot(rectTrans, Vector2.one * 0.5f);
		node.RaycastEnable = true;
		AddTooltipHighLight(true);

		SetShadowActivity(false);
	}

	/// <summary>
	/// Returns the main top to its table slot. Each face-up card it had been lying on is flipped
	/// back down in turn, gets the card added back to its UpperNodes, and leaves the face-up set.
	/// The card then moves to its stored pose and rejoins both table sets.
	/// </summary>
	private IEnumerator MoveHeadToUpperEnumerator()
	{
		float animTime = 0.3f;

		SetShadowActivity(true);

		int top = StackPop();
		CardInfo info = allCardInfos[top];
		if (null != info.SubNodes)
		{
			for (int i = 0; i < info.SubNodes.Count; i++)
			{
				if (isNotUseShowAllCardProps && allCardInfos[info.SubNodes[i]].IsShow)
				{
					yield return StartCoroutine(TurnCardEnumerator(info.SubNodes[i], false));
				}

				allCardInfos[info.SubNodes[i]].UpperNodes.Add(top);
				frontUpperCardDict.Remove(info.SubNodes[i]);

			}
		}
		allNodes[top].RectTrans.DORotateQuaternion(info.LocalRotation, animTime).SetEase(Ease.InQuart);
		allNodes[top].RectTrans.DOLocalMove(info.LocalPosition, animTime).SetEase(Ease.InBack).OnComplete(() =>
		{
			// The card is reparented to the table container only when the move completes.
			allNodes[top].Trans.SetParent(upperParent);
		});

		AddUpperCard(top);
		yield return new WaitForSeconds(animTime);
		allNodes[top].RaycastEnable = true;
		AddTooltipHighLight();

		SetShadowActivity(false);
	}

	/// <summary>
	/// Arms one bomb while bombs remain and the stock still has cards. The marker sits 105 units
	/// above the tail card, and a countdown starts. The marker object is reused after the first
	/// bomb.
	/// </summary>
	private void ShowBomb()
    {
		if (0 < leftBombCount && subCardInfosTail <= subCardInfosHead)
        {
			isBombUseful = true;
            if (null == bombGameObj)
			{
				bombGameObj = UGUITools.AddChild(bombObject, bombParent, allNodes[subCardInfosTail].Trans.localPosition + (Vector3.up * 105), Vector3.one, Quaternion.identity, int.MinValue);
				bombTimerImg = bombGameObj.transform.Find("Timer").GetComponent<Image>();
			}
            else
            {
				bombGameObj.SetActive(true);
            }
			bombCoroutine = StartCoroutine(BombTimerEnumerator(bombTime, bombTimerImg));
			leftBombCount--;

			EventTracker.Instance().Add("ButtonClick", "ShowBomb").LogEvent("Tutorial");
        }
    }

	/// <summary>
	/// Drains the timer image from full by 1/InTime each second; with InTime 5 the fill goes 1,
	/// 0.8, 0.6, 0.4, 0.2 before emptying. If the bomb is still armed at the end, it ignites;
	/// disarming ends the loop early without ignition.
	/// </summary>
	private IEnumerator BombTimerEnumerator(int InTime, Image InImg)
    {
		WaitForSeconds wait = new WaitForSeconds(1.0f);
		float value = 1;
		float delta = value / InTime;
        while (value > 0 && isBombUseful)
        {
			InImg.fillAmount = value;
			value -= delta;
			yield return wait;
		}
		InImg.fillAmount = 0;
        if (isBombUseful)
        {
			StartCoroutine(IgniteTheBombEnumerator());
        }
	}

	/// <summary>
	/// Disarms and destroys the bomb and leaves none for later; the stock running out and a win
	/// both call it. It also clears undo.
	/// </summary>
	private void RemoveAllBomb()
    {
        if (null != bombCoroutine)
        {
			StopCoroutine(bombCoroutine);
		}
		backStepCount = 0;
		isBombUseful = false;
        if (null != bombGameObj)
        {
			Destroy(bombGameObj);
		}
		leftBombCount = 0;
	}

	/// <summary>
	/// Destroys up to bombEnergy stock cards from the tail upward, 0.3 s apart, lowering the stock
	/// count for Normal cards. The tail then advances by bombEnergy, and the next bomb is armed one
	/// second later if any remain.
	/// </summary>
	private IEnumerator IgniteTheBombEnumerator()
    {
		SetShadowActivity(true);

		float animTime = 0.3f;

		WaitForSeconds wait = new WaitForSeconds(animTime);
        for (int i = subCardInfosTail, j = 0; j < bombEnergy && i <= subCardInfosHead; ++i, ++j)
        {
            if (allCardInfos[i].Type == CardType.Normal)
            {
				usableCardNum--;
            }
			DestroyImmediate(allNodes[i].gameObject);
			yield return wait;
		}

		subCardInfosTail += bombEnergy;
        if (0 == leftBombCount)
        {
			Destroy(bombGameObj);
        }
        else
        {
			// Invoke looks the method up by its name string, so renaming ShowBomb breaks this call
			// without a compile error.
			Invoke("ShowBomb", 1.0f);
        }

		SetShadowActivity(false);
	}

	/// <summary>
	/// On a win it waits 0.6 s, disarms the bombs, runs the score coroutines, hides the end
	/// buttons, clears the main pile, reports the result and loads the lobby. On a loss it reports
	/// and loads the lobby at once.
	/// </summary>
	private IEnumerator GameOverEnumerator(bool InIsSucceed)
	{
		if (InIsSucceed)
		{
			SetShadowActivity(true);
			yield return new WaitForSeconds(0.6f);
			RemoveAllBomb();
			Coroutine coroutine = StartCoroutine(CalculateCardScoreWhenSuccessEnumerator());
			// The card score coroutine runs in parallel with the time score and is awaited after
			// it.
			if (0 != leftLevelTime)
			{
				yield return StartCoroutine(CalculateTimeScoreWhenSuccessEnumerator());
			}
			yield return coroutine;
			SetEndGameAndMoreCardBtnActivity(false);

			backStepCount = 0;
			while (0 < mainCardStack.Count)
			{
				int top = mainCardStack.Pop();
				BackGameObjectToPool(top);
			}
			yield return null;

			SetShadowActivity(false);
			GameOverCallback(true, usableCardNum, allUpperCardDict.Count, "Win");
            EventTracker.Instance().LogEvent("Funel_PassTutorial");
            GameSceneManager.Instance.LoadScene(Constants.Scene.Lobby);
        }
		else
		{
            EventTracker.Instance().LogEvent("Funel_FailTutorial");
            GameOverCallback(true, usableCardNum, allUpperCardDict.Count, "Fail");
            GameSceneManager.Instance.LoadScene(Constants.Scene.Lobby);
            Debug.LogError("Game Over");
		}
	}

	private void InterruptAddScoreContinueTime()
	{
		continueTime = 0;
	}

	private IEnumerator CalculateCardScoreWhenSuccessEnumerator()
	{
		yield break;
	}

	private IEnumerator CalculateTimeScoreWhenSuccessEnumerator()
	{
		yield break;
	}

	public void Pause(bool InPause)
	{
	}

	/// <summary>
	/// Used by the GetCard effect: adds the cards, waits until all have arrived, and then draws the
	/// next stock card.
	/// </summary>
	private IEnumerator AddCardEnumerator(int InAddCount)
	{
		SetShadowActivity(true);
		yield return StartCoroutine(AddCard(InAddCount));
		StartCoroutine(MoveSubToHeadEnumerator());
		SetShadowActivity(false);
	}

	/// <summary>
	/// Flip-moves a card from the stock to the main pile in two 0.15 s halves. With a right-edge
	/// pivot the card moves to the midpoint x and turns to -90 degrees on Y, and TurnNode swaps its
	/// face. Then, with a left-edge pivot, it lands 66 units left of the main head x and turns
	/// back.
	/// </summary>
	private IEnumerator MoveAndRotateTransEnumerator(int InIndex)
	{
		float animTime = 0.15f;
		RectTransform rectTrans = allNodes[InIndex].RectTrans;
		Utility.ResetPivot(rectTrans, new Vector2(1, 0.5f));
		WaitForSeconds wait = new WaitForSeconds(animTime);
		rectTrans.DOLocalMoveX((mainHeadPos.x + subHeadPos.x) * 0.5f, animTime);
		rectTrans.DORotate(Vector3.down * 90, animTime);
		yield return wait;
		TurnNode(InIndex);
		// Re-read after TurnNode because the node and its transform were replaced.
		rectTrans = allNodes[InIndex].RectTrans;
		rectTrans.SetParent(mainParent);
		rectTrans.SetAsLastSibling();
		rectTrans.pivot = new Vector2(0, 0.5f);
		rectTrans.DOLocalMoveX(mainHeadPos.x - 66, animTime);
		rectTrans.DORotate(Vector3.zero, animTime);
		yield return wait;
		Utility.ResetPivot(rectTrans, Vector2.one * 0.5f);
	}

	/// <summary>
	/// Picks InCount distinct random indices, one in each equal share of the tail-to-head range,
	/// and returns them sorted ascending; returns null when InCount is 0. The share length is (head
	/// - tail) / InCount and the int Range excludes its upper bound, so with tail 30, head 42 and 3
	/// picks the choices are 30-32, 34-36 and 38-40. A repeated value redraws the same slot.
	/// </summary>
	private int[] RandomPropsIndex(int InCount, int InTailIndex, int InHeadIndex)
	{
		int[] cardIndex = null;
		if (0 < InCount)
		{
			cardIndex = new int[InCount];
			int length = (InHeadIndex - InTailIndex) / InCount;
			for (int i = 0; i < InCount; i++)
			{
				cardIndex[i] = UnityEngine.Random.Range(InTailIndex + i * length, InTailIndex + (i + 1) * length - 1);
				for (int j = 0; j < i; j++)
				{
					if (cardIndex[j] == cardIndex[i])
					{
						i--;
						break;
					}
				}
			}

			// 从小到大排序
			for (int i = 0; i < InCount; i++)
			{
				for (int j = i; j < InCount; j++)
				{
					if (cardIndex[i] > cardIndex[j])
					{
						int temp = cardIndex[i];
						cardIndex[i] = cardIndex[j];
						cardIndex[j] = temp;
					}
				}
			}
		}
		return cardIndex;
	}
	
	/// <summary>
	/// Returns the first face-up card in propDict whose type CardUtility.IsMatch pairs with InType
	/// and removes it from propDict; returns -1 when there is none.
	/// </summary>
	private int GetMatchIndex(CardType InType)
	{
		int index = -1;
		foreach (var pair in propDict)
		{
			if (allCardInfos[pair.Key].IsShow && CardUtility.IsMatch(InType, allCardInfos[pair.Key].Type))
			{
				index = pair.Key;
				break;
			}
		}
		if (-1 != index)
		{
			propDict.Remove(index);
		}
		return index;
	}

	/// <summary>
	/// Pairs two match cards: the first argument is the partner found by GetMatchIndex, the second
	/// the tapped card. Both leave propDict and the table sets at once, which may start the win
	/// sequence. Each card is destroyed and uncovers its cards when its animation completes.
	/// Achievement 7 counts the pair.
	/// </summary>
	private void ClearUpMatchCards(int InFrontIndex, int InBackIndex)
	{
		Debug.LogError(InFrontIndex + "<>" + InBackIndex);

		AchievementData achiData = DynamicData.GetInstance().GetAchievementDataByIndex(7);
		achiData.Count++;
		DynamicData.GetInstance().UpdateAchievementData(achiData, true);

		if (propDict.ContainsKey(InFrontIndex))
		{
			propDict.Remove(InFrontIndex);
		}
		SubUpperCard(InFrontIndex);

		if (propDict.ContainsKey(InBackIndex))
		{
			propDict.Remove(InBackIndex);
		}
		SubUpperCard(InBackIndex);

		allNodes[InFrontIndex].PlayAnim(AnimClip.MatchMakeLove).Complete += (TrackEntry TrackEntry) =>
		{
			BackGameObjectToPool(InFrontIndex);
			ResetTheRelationship(allNodes[InFrontIndex]);
		};
		allNodes[InBackIndex].PlayAnim(AnimClip.MatchMakeLove).Complete += (TrackEntry TrackEntry) =>
		{
			BackGameObjectToPool(InBackIndex);
			ResetTheRelationship(allNodes[InBackIndex]);
		};
	}

	/// <summary>
	/// The back card plays its eliminate clip. When the clip completes, the back card leaves the
	/// board and uncovers its cards; only then does the front card play its clip and turn into a
	/// Normal card that stays on the table. Achievement 8 counts this.
	/// </summary>
	private void ClearUpSecondMatchCards(int InFrontIndex, int InBackIndex)
	{
		AchievementData achiData = DynamicData.GetInstance().GetAchievementDataByIndex(8);
		achiData.Count++;
		DynamicData.GetInstance().UpdateAchievementData(achiData, true);

		allNodes[InBackIndex].PlayAnim(AnimClip.SecondMatchBackEliminate).Complete += (TrackEntry trackEntry) =>
		{
			propDict.Remove(InBackIndex);
			SubUpperCard(InBackIndex);

			BackGameObjectToPool(InBackIndex);
			ResetTheRelationship(allNodes[InBackIndex]);

			allNodes[InFrontIndex].PlayAnim(AnimClip.SecondMatchFrontEliminate).Complete += (TrackEntry trackEntryFront) =>
			{
				propDict.Remove(InFrontIndex);
				poolItems[InFrontIndex].ChangeType(CardType.Normal);
				allNodes[InFrontIndex].ChangeToNormal(InType: CardType.Normal);
			};

		};
	}

	/// <summary>
	/// Runs on a newly revealed card. Non-prop types need nothing. A MatchBackElimination card is
	/// removed at once when the clear-all prop is active; any other prop card is removed when no
	/// entry in propDict matches its type, since it could never be paired. Removal also uncovers
	/// the cards below it.
	/// </summary>
	private void CheckMatchProps(int InIndex)
	{
		switch (allCardInfos[InIndex].Type)
		{
			case CardType.TimeCard:
			case CardType.GetCard:
			case CardType.LaserGun:
			case CardType.AlmightyCard:
            case CardType.BackCard:
			case CardType.Normal:
			case CardType.SecondElimination:
				break;
			default:
				if (allCardInfos[InIndex].Type == CardType.MatchBackElimination && isUseClearAllMatchProp)
				{
					RemovePropCard(InIndex);
					ResetTheRelationship(allNodes[InIndex]);
				}
				else
				{
					foreach (var pair in propDict)
					{
						if (CardUtility.IsMatch(allCardInfos[InIndex].Type, pair.Value))
						{
							return;
						}
					}
					RemovePropCard(InIndex);
					ResetTheRelationship(allNodes[InIndex]);
				}
				break;
		}
	}

	/// <summary>
	/// Applies the same test to every face-up prop card, but without uncovering. The indices are
	/// copied first because RemovePropCard removes from propDict, which cannot change while it is
	/// being enumerated.
	/// </summary>
	private void CheckAllMatchProps()
	{
		List<int> tempIndexes = new List<int>();
		foreach (var pair in propDict)
		{
			if (allCardInfos[pair.Key].IsShow)
			{
				tempIndexes.Add(pair.Key);
			}
		}
		int count = tempIndexes.Count;
		for (int i = 0; i < count; i++)
		{
			if (allCardInfos[tempIndexes[i]].Type == CardType.MatchBackElimination && isUseClearAllMatchProp)
			{
				RemovePropCard(tempIndexes[i]);
			}
			else
			{
				bool isNeedRemove = true;
				foreach (var pair in propDict)
				{
					if (CardUtility.IsMatch(allCardInfos[tempIndexes[i]].Type, pair.Value))
					{
						isNeedRemove = false;
						break;
					}
				}
				if (isNeedRemove)
				{
					RemovePropCard(tempIndexes[i]);
				}
			}
		}
	}

	/// <summary>
	/// Takes a prop card off the board: it leaves propDict and both table sets, and its object is
	/// destroyed.
	/// </summary>
	private void RemovePropCard(int InIndex)
	{
		propDict.Remove(InIndex);
		SubUpperCard(InIndex);
		BackGameObjectToPool(InIndex);
	}

	/// <summary>
	/// Re-skins the face-up cards with the new front style.
	/// </summary>
	private void OnCardFrontChanged(object InOld, object InNew)
	{
		Type = CardUtility.ConvertIdToObjectType(InNew.ToString());
		DressUp(false, 0);
	}

	private void OnCardBackChanged(object InOld, object InNew)
	{
		DressUp(true, Convert.ToInt32(InNew));
	}

	/// <summary>
	/// A back change loads the sprite named by the item's icon and applies it to every face-down
	/// pooled card. A front change calls SetDetails on the face-up Normal and SecondElimination
	/// nodes.
	/// </summary>
	private void DressUp(bool InIsBack, int InID)
	{
		if (InIsBack)
		{
			Sprite backSprite = Resources.Load<Sprite>("Texture/Card/" + StaticData.GetInstance().GetItemById(InID).Icon);
			int allPoolNum = poolItems.Count;
			for (int i = 0; i < allPoolNum; i++)
			{
				if (poolItems[i].Type == CardType.BackCard)
				{
					poolItems[i].ChangeBackground(backSprite);
				}
			}
		}
		else
		{
			int count = allNodes.Count;
			for (int i = 0; i < count; i++)
			{
				if (allCardInfos[i].IsShow)
				{
					if (allCardInfos[i].Type == CardType.Normal || allCardInfos[i].Type == CardType.SecondElimination)
					{
						allNodes[i].SetDetails(Type);
					}
				}
			}
		}
	}

    /// <summary>
    /// Reports how long the tutorial took and what was left. Elapsed time is the absolute
    /// difference between now and the ticks stored by InitData, rounded to two decimals, so 73.456
    /// s becomes 73.46.
    /// </summary>
    private void GameOverCallback(bool inIsSucceed, int inLeftCardNum, int inLeftUpperCardNum, string finishType)
	{
        TimeSpan nowTime = new TimeSpan(DateTime.Now.Ticks);
        TimeSpan startTime = new TimeSpan(long.Parse(LocalDynamicData.GetInstance().TimeCost));
        TimeSpan elapsed = nowTime.Subtract(startTime).Duration();
        float time = (float)Math.Round(elapsed.TotalSeconds, 2);

        PeltaLorLog.Instance.GpLogGuide(finishType, inLeftCardNum+string.Empty, inLeftUpperCardNum + string.Empty);
        EventTracker.Instance()
            .Add("time", time + string.Empty)
            .Add("finish", inIsSucceed ? 1 : 0)
            .Add("finishType", finishType)
            .Add("cardNum", inLeftCardNum + string.Empty)
            .Add("UpperCardNum", inLeftUpperCardNum + string.Empty)
            .LogEvent("Tutorial");
    }

	/// <summary>
	/// Removes a card from both table sets and tolerates indices that are not there. When both sets
	/// are empty the board is cleared and the win sequence starts.
	/// </summary>
	private void SubUpperCard(int InIndex)
	{
		if (allUpperCardDict.ContainsKey(InIndex))
		{
			allUpperCardDict.Remove(InIndex);
		}

		if (frontUpperCardDict.ContainsKey(InIndex))
		{
			frontUpperCardDict.Remove(InIndex);
		}

		if (0 == allUpperCardDict.Count && 0 == frontUpperCardDict.Count)
		{
			StartCoroutine(GameOverEnumerator(true));
		}
	}
	
	/// <summary>
	/// Puts a card back into both table sets; indices already present are left alone, so repeated
	/// calls add nothing.
	/// </summary>
	private void AddUpperCard(int InIndex)
	{
		if (!allUpperCardDict.ContainsKey(InIndex))
		{
			allUpperCardDict.Add(InIndex, 0);
		}
		if (!frontUpperCardDict.ContainsKey(InIndex))
		{
			frontUpperCardDict.Add(InIndex, 0);
		}
	}

	/// <summary>
	/// Pushes a card onto the main pile. When the pile already holds a card, the new card stops
	/// taking taps, and a GetCard, LaserGun or AlmightyCard top is popped and destroyed first, so
	/// such one-shot cards never stay under another card.
	/// </summary>
	private void StackPush(int InIndex)
	{
		if (0 < mainCardStack.Count)
		{
			allNodes[InIndex].RaycastEnable = false;

			int top = mainCardStack.Peek();
			switch (allNodes[top].Info.Type)
			{
				case CardType.GetCard:
				case CardType.LaserGun:
                case CardType.AlmightyCard:
                    BackGameObjectToPool(mainCardStack.Pop());
                    break;
			}
		}

		mainCardStack.Push(InIndex);
	}

	/// <summary>
	/// Pops the main top and returns -1 when the pile is empty.
	/// </summary>
	private int StackPop()
	{
		int index = -1;

		if (0 < mainCardStack.Count)
		{
			index = mainCardStack.Pop();
		}

		return index;
	}

	/// <summary>
	/// Reference count for the input-blocking overlay. Each raise must be paired with a lower, and
	/// the overlay stays up while any caller still holds it; two overlapping coroutines keep it
	/// shown until both finish.
	/// </summary>
	private int shadowCount = 0;
	private void SetShadowActivity(bool InActivity)
	{
		if (InActivity)
        {
			shadowCount++;
        }
        else
        {
			shadowCount--;
		}
		shadowGameObj.SetActive(shadowCount != 0);
	}

	/// <summary>
	/// Shows or hides the end-game and more-cards buttons together. When showing them, the cost
	/// label gets the next purchase price from the same formula as OnClickAddCardBtn, or FREE when
	/// the price is zero.
	/// </summary>
	private void SetEndGameAndMoreCardBtnActivity(bool InActivity)
	{
		if (InActivity)
		{
			int cost = currentLevelData.ExtraCardCost + (addCardTimes * currentLevelData.CostInterval);
			cost = cost > currentLevelData.CostThreshold ? currentLevelData.CostThreshold : cost;
			moreCardCosText.text = cost == 0 ? "FREE" : cost.ToString();
		}
		moreCardGameObj.SetActive(InActivity);
		endGameObj.SetActive(InActivity);
	}

	/// <summary>
	/// Flips a card by replacing its object. IsShow toggles, a pooled Normal or BackCard object is
	/// created with the old parent, pose and sibling index, and the new node is initialised with
	/// the same index, number and info. The old object is destroyed before poolItems is
	/// overwritten, because BackGameObjectToPool finds it through poolItems. Callers must re-read
	/// allNodes afterwards.
	/// </summary>
	private CardNodeTutorial TurnNode(int InIndex)
	{
		CardNodeTutorial oldNode = allNodes[InIndex];
		oldNode.Info.IsShow = !oldNode.Info.IsShow;
		CardPoolItem newItem = CreateCardGameObject(oldNode.Trans.parent, (oldNode.Info.IsShow ? CardType.Normal : CardType.BackCard), oldNode.Trans.localPosition, oldNode.Trans.localScale, oldNode.Trans.localRotation, oldNode.Trans.GetSiblingIndex());
		allNodes[InIndex] = newItem.TutorialNode;
		allNodes[InIndex].Init(oldNode.Index, oldNode.CardNum, oldNode.Info, this);
		BackGameObjectToPool(InIndex);
		poolItems[InIndex] = newItem;
		return allNodes[InIndex];
	}

	/// <summary>
	/// Exchanges number, card value and suit between two nodes through SwapCardNum, holding the
	/// first node's values in temporaries.
	/// </summary>
	private void SwapNode(CardNode InNode1, CardNode InNode2)
	{
		int cardNumTemp = InNode1.CardNum;
		int cardTemp = InNode1.Card;
		CardSuit suitTemp = InNode1.Suit;
		InNode1.SwapCardNum(InNode2.CardNum, InNode2.Card, InNode2.Suit);
		InNode2.SwapCardNum(cardNumTemp, cardTemp, suitTemp);
	}

	/// <summary>
	/// Snaps a transform to a layout entry under the given parent. IsTop makes it the first
	/// sibling, which UGUI draws first; otherwise it becomes the last sibling.
	/// </summary>
	private void MoveNode(Transform InParent, Transform InTrans, CardInfo InInfo, bool IsTop)
	{
		if (InTrans.parent != InParent)
		{
			InTrans.SetParent(InParent);
		}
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
	/// Takes a pooled object of the given type, attaches it to the parent with the given pose and
	/// sibling index, and adds a CardNodeTutorial the first time the item is used here.
	/// </summary>
	private CardPoolItem CreateCardGameObject(Transform InParent, CardType InType, Vector3 InPos, Vector3 InScale, Quaternion InRotation, int InSiblingIndex = -1)
	{
		CardPoolItem item = CardPools.Instance.GetPoolItem(InType);

		UGUITools.AddChild(item.GameObj, InParent, InPos, InScale, InRotation, InSiblingIndex);
		if (null == item.TutorialNode)
		{
			item.TutorialNode = item.GameObj.AddComponent<CardNodeTutorial>();
		}
		return item;
	}

	/// <summary>
	/// Calls the optional callback with null and then destroys the card's current object
	/// immediately; the list entries keep the index.
	/// </summary>
	private void BackGameObjectToPool(int InIndex, Action<CardPoolItem> InAction = null)
	{
		if (null != InAction)
		{
			InAction(null);
		}

		DestroyImmediate(poolItems[InIndex].GameObj);
	}

	/// <summary>
	/// Builds the control points of a table card's deal curve. The start sits at x -1100 with a y
	/// mirrored about 540 from the end y, followed by the fixed point (-1100, 540), a point at the
	/// end's y on the same left line, and the end itself. Both start branches give 1080 minus the
	/// end y: an end y of 200 gives 880, and -100 gives 1180.
	/// </summary>
	private Vector3[] CalcutePos(Vector3 InEndPos)
	{
		Vector3[] data = new Vector3[4];
		Vector3 p0 = InEndPos;
		p0.y += (InEndPos.y > 0 ? 2 * (540 - InEndPos.y) : 1080 - 2 * InEndPos.y);
		p0.x = -1100;
		Vector3 p1 = new Vector3(-1100f, 540.0f, 0);
		Vector3 middle = InEndPos;
		middle.x = -1100;
		data[0] = p0;
		data[1] = p1;
		data[2] = middle;
		data[3] = InEndPos;
		return data;
	}
}
