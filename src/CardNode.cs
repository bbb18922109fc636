/*
 * MonoBehaviour that drives one card on screen: it holds the card's CardInfo, its place and its
 * CardHandle, builds the card face from pooled prefabs and forwards clicks to the handle. Init
 * must run after Awake has cached the transform and Graphic. It sets sibling order and raycast
 * state, then InitCardDetails adds a prop child for special types, and SetCardNum builds the
 * number face (big number, suit, and a small number for Card_Front_2). ChangeCard, SwapCardNum and
 * BackSelf replace the face parts or return them to GameObjectPools, while IsMatch and
 * CanBeEliminated decide elimination. Spine animations play on the prop child and on an optional
 * gift child.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using Spine.Unity;
using Spine;
using Framework.Define;
using Framework.Tools;

// 卡牌挂件
public class CardNode : MonoBehaviour, IPointerClickHandler {
    /// <summary>
    /// Transform
    /// </summary>
    public Transform Trans {
        get;
        private set;
    }

    /// <summary>
    /// RectTransform
    /// </summary>
    public RectTransform RectTrans {
        get;
        private set;
    }

    /// <summary>
    /// GameObject
    /// </summary>
    public GameObject GameObj
    {
        get;
        private set;
    }

    public CardInfo Info
    {
        get;
        private set;
    }

    public int Index
    {
        get;
        private set;
    }

    public int CardNum
    {
        get;
        private set;
    }

    public int Card
    {
        get;
        private set;
    }

    public CardSuit Suit
    {
        get;
        private set;
    }

    public CardPlace Place
    {
        get;
        private set;
    }

    public CardHandle Handle
    {
        get;
        private set;
    }

    /// <summary>
    /// Reads and writes the cached Graphic directly, so this object needs a Graphic component; Init
    /// sets the same flag.
    /// </summary>
    public bool RaycastEnable
    {
        get { return graphic.raycastTarget; }
        set { graphic.raycastTarget = value; }
    }

    /// <summary>
    /// Set only by Init, and only for cards in the Sub place.
    /// </summary>
    public int NextIndex {
        get;
        set;
    }

    /// <summary>
    /// Most recent prop prefab added by InitCardDetails; ChangeToNormal and BackSelf destroy it.
    /// </summary>
    private GameObject propChild;

    private int nextIndex;

    private int prevIndex;
    public int PrevIndex;

    /// <summary>
    /// Spine animation and renderer taken from the current prop. PlayAnim toggles the animation and
    /// changes the sorting order, and BackResources disables the animation.
    /// </summary>
    private SkeletonAnimation skeletonAnim;

    private MeshRenderer meshRenderer;


    /// <summary>
    /// Offsets used by ChangeCard: the new face starts at one of these and slides to zero while the
    /// old face slides to the other. The sign of the delta picks which.
    /// </summary>
    static Vector3 upContentPos = new Vector3(0,205,0);
    static Vector3 downContentPos = new Vector3(0, -205, 0);

    CardPoolItem tooltipItem;

    /// <summary>
    /// Root of the current face prefab built by SetCardNum, or of a prop from SetDetailsWithoutNum.
    /// The content and the three parent fields below point into it and are cleared together with
    /// it.
    /// </summary>
    private Transform child;
    private Transform content;
    private Transform  bigNumParent;
    private Transform smallNumParent;
    private Transform suitParent;

    private Animator animator;

    private Graphic graphic;




    /// <summary>
    /// Caches components once. Init, RaycastEnable and every face method rely on Trans and graphic,
    /// so Awake must have run before Init.
    /// </summary>
    private void Awake() {
        Trans = transform;
        RectTrans = GetComponent<RectTransform>();
        GameObj = gameObject;
        graphic = GetComponent<Graphic>();
    }

    public void Init(int InIndex, int InCard, CardInfo InInfo, CardPlace InPlace, CardHandle InHandle, int InNextIndex = -1) {
        
        Index = InIndex;
        Info = InInfo;
        Place = InPlace;
        Handle = InHandle;
        IsGiftCard = false;
        CardNum = InCard;

        // Sub-place cards take their sibling order from their index and keep InNextIndex; other
        // places use the layout's SiblingIndex and leave NextIndex unchanged.
        if (Place == CardPlace.Sub) {
            Trans.SetSiblingIndex(InIndex);
            NextIndex = InNextIndex;
        }
        else {
            Trans.SetSiblingIndex(Info.SiblingIndex);
        }
        

        // Only a face-up card in the Head place receives raycasts, so clicks reach OnPointerClick
        // only there. When no Graphic was found, this step is skipped.
        if (null != graphic) graphic.raycastTarget = Place == CardPlace.Head && Info.IsShow;

        InitCardDetails(Info.IsShow, Info.Type, InCard, Handle.Type);
    }

    /// <summary>
    /// Face-down cards get nothing. Each special type adds its prop only when no child named after
    /// the type exists yet; the check works because the prop is renamed to the type below. Normal,
    /// SecondElimination, TimeCard, AddNumCard and SubNumCard also build a number face.
    /// </summary>
    public void InitCardDetails(bool InIsShow, CardType InType, int InCardNum, ObjectType InObjType) {
        if (InIsShow) {
            switch (InType) {
                case CardType.Normal:
                    SetCardNum(InCardNum, InObjType);
                    break;
                case CardType.SecondElimination:
                    if (null == Trans.Find(InType.ToString()))
                        propChild = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Props, "Prefab/Card/Second"), Trans);
                    SetCardNum(InCardNum, InObjType);
                    break;
                case CardType.MatchFrontElimination:
                    if (null == Trans.Find(InType.ToString()))
                        propChild = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Props, "Prefab/Card/MatchFront"), Trans);
                    break;
                case CardType.MatchBackElimination:
                    if (null == Trans.Find(InType.ToString()))
                        propChild = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Props, "Prefab/Card/MatchBack"), Trans);
                    break;
                case CardType.SecondMatchFrontElimination:
                    if (null == Trans.Find(InType.ToString()))
                        propChild = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Props, "Prefab/Card/SecondMatchFront"), Trans);
                    break;
                case CardType.SecondMatchBackElimination:
                    if (null == Trans.Find(InType.ToString()))
                        propChild = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Props, "Prefab/Card/SecondMatchBack"), Trans);
                    break;
                case CardType.GetCard:
                    if (null == Trans.Find(InType.ToString()))
                        propChild = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Props, "Prefab/Card/GetRandomCard"), Trans);
                    break;
                case CardType.LaserGun:
                    if (null == Trans.Find(InType.ToString()))
                        propChild = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Props, "Prefab/Card/LaserGun"), Trans);
                    break;
                case CardType.AlmightyCard:
                    if (null == Trans.Find(InType.ToString()))
                        propChild = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Props, "Prefab/Card/Almighty"), Trans);
                    break;
                case CardType.TimeCard:
                    // TimeCard and the add/sub props come from ResourcesPools instead of
                    // GameObjectPools, and BackSelf destroys them directly rather than returning
                    // them.
                    if (null == Trans.Find(InType.ToString()))
                        propChild = UGUITools.AddChild(MonoSingleton<ResourcesPools>.Instance.Load("Prefab/Card/TimeCard", UsageCount.repeatedly), Trans);
                    SetCardNum(InCardNum, InObjType);
                    break;
                case CardType.AddNumCard:
                case CardType.SubNumCard:
                    if (null == Trans.Find(InType.ToString()))
                        propChild = UGUITools.AddChild(MonoSingleton<ResourcesPools>.Instance.Load("Prefab/Card/AddOrSubCard", UsageCount.repeatedly), Trans);
                    SetCardNum(InCardNum, InObjType);
                    break;
            }
            // When the Find check skipped creation, propChild still holds whatever earlier prop it
            // referenced, and that object is renamed and re-queried here.
            if (null != propChild) {
                propChild.name = InType.ToString();
                meshRenderer = propChild.GetComponent<MeshRenderer>();
                skeletonAnim = propChild.GetComponent<SkeletonAnimation>();
            }
        }
    }

    /// <summary>
    /// Reacts only when UpperNodes is null or empty, and only to a single click with fewer than two
    /// touches, so multi-touch and double clicks are ignored.
    /// </summary>
    public void OnPointerClick(PointerEventData InEventData) {
        if (null == Info.UpperNodes || 0 == Info.UpperNodes.Count) {
            if (2 > Input.touchCount && 2 > InEventData.clickCount) {
                Handle.OnClickCard(this);
            }
        }
    }

    /// <summary>
    /// 是否能与扑克牌消除
    /// </summary>
    /// <param name="InNode"></param>
    /// <returns></returns>
    public bool IsMatch(CardNode InNode) {
        // The rule is symmetric. Number cards (Normal, SecondElimination, TimeCard, AddNumCard,
        // SubNumCard) match a Normal card through CardUtility.IsMatch, but two non-Normal number
        // cards never match each other. AlmightyCard matches any number card but not another
        // AlmightyCard, and each match-front prop matches only the back prop of its own family.
        switch (InNode.Info.Type) {
            case CardType.Normal:
                switch (Info.Type) {
                    case CardType.Normal:
                    case CardType.SecondElimination:
                    case CardType.TimeCard:
                    case CardType.AddNumCard:
                    case CardType.SubNumCard:
                        return CardUtility.IsMatch(InNode.Card, Card);
                    case CardType.AlmightyCard:
                        return true;
                    default:
                        return false;
                }
            case CardType.SecondElimination:
            case CardType.TimeCard:
            case CardType.AddNumCard:
            case CardType.SubNumCard:
                return Info.Type == CardType.AlmightyCard || (Info.Type == CardType.Normal && CardUtility.IsMatch(Card, InNode.Card));
            case CardType.MatchFrontElimination:
                return Info.Type == CardType.MatchBackElimination;
            case CardType.MatchBackElimination:
                return Info.Type == CardType.MatchFrontElimination;
            case CardType.SecondMatchFrontElimination:
                return Info.Type == CardType.SecondMatchBackElimination;
            case CardType.SecondMatchBackElimination:
                return Info.Type == CardType.SecondMatchFrontElimination;
            case CardType.AlmightyCard:
                return Info.Type == CardType.Normal || Info.Type == CardType.SecondElimination || Info.Type == CardType.AddNumCard || Info.Type == CardType.SubNumCard || Info.Type == CardType.TimeCard;
            default:
                return false;
        }
    }

    // 是否能被消除
    public bool CanBeEliminated() {
        // Eliminable means face-up and nothing listed in UpperNodes; a null list counts as empty.
        return Info.IsShow && (null == Info.UpperNodes || 0 == Info.UpperNodes.Count);
    }

    // 改变卡牌
    public void ChangeCard(int InDelta) {
        // Card wraps into 1..13 with a single step of 13, which handles deltas up to ±13, and
        // CardNum shifts by the same amount so its suit block stays. Example: Card 13 and CardNum
        // 25 with delta +1 give 14 and 26, then 1 and 13. Card must have been set by SetCardNum or
        // SwapCardNum first.
        int oldCardNum = CardNum;
        Card += InDelta;
        CardNum += InDelta;

        if (Card > 13) {
            Card -= 13;
            CardNum -= 13;
        }
        else if (Card < 1) {
            Card += 13;
            CardNum += 13;
        }

        // 通知SplinteArea改变了卡牌,他会去改变触发的UnionAArea的显示
        Handle.ChangeCard(oldCardNum, CardNum);

        string assetPath;
        ObjectType objType = Handle.Type;

        Transform oldContent = content;

        GameObjectPools gameObjectPools = MonoSingleton<GameObjectPools>.Instance;
        assetPath = CardUtility.GetFrontCardPath(objType);
        // A fresh front prefab is created only to borrow its Content subtree. Content moves under
        // the existing child, is placed off-centre on the side opposite the slide, and the empty
        // shell is then destroyed, so child must already exist.
        Transform frontCard = UGUITools.AddChild(gameObjectPools.GetGameObject(objType, assetPath), Trans).transform;
        content = frontCard.Find("Content");
        content.SetParent(child);
        content.localPosition = InDelta > 0 ? downContentPos : upContentPos;
        DestroyImmediate(frontCard.gameObject);

        string suitName = Suit == CardSuit.Diamond || Suit == CardSuit.Heart ? "/Red_" : "/Black_";

        // The parent fields are re-pointed into the new Content. The old Content's number and suit
        // images go with it when it is destroyed after its tween.
        bigNumParent = content.Find("BigNum");

        string assetName = "ImagePrefab/" + objType + suitName + "Big (" + Card + ")";
        UGUITools.AddChild(gameObjectPools.GetGameObject(objType, assetName), bigNumParent);

        suitParent = content.Find("Suit");

        assetName = "ImagePrefab/" + objType + "/" + Suit;
        UGUITools.AddChild(gameObjectPools.GetGameObject(objType, assetName), suitParent);

        if (objType == ObjectType.Card_Front_2) {
            smallNumParent = content.Find("SmallNum");

            assetName = "ImagePrefab/" + objType + suitName + "Small (" + Card + ")";
            UGUITools.AddChild(gameObjectPools.GetGameObject(objType, assetName), smallNumParent);
        }

        // Both tweens take 0.5 s. The old face moves off in the delta's direction and is destroyed
        // on completion, while the new face slides to centre. Example: InDelta > 0 starts the new
        // face at -205 and sends the old one to +205, so the faces scroll upward.
        oldContent.DOLocalMove(InDelta > 0 ? upContentPos : downContentPos, 0.5f).OnComplete(() => {
            DestroyImmediate(oldContent.gameObject);
        });
        content.DOLocalMove(Vector3.zero, 0.5f);
    }

    /// <summary>
    /// Shakes about the z axis for 0.6 s using a random Ease enum value from 0 to 36. With no
    /// callback, the rotation snaps back to the layout's LocalRotation; otherwise the callback runs
    /// instead and the rotation stays where the shake ended.
    /// </summary>
    public void PlayShakeAnim(Action InComplete = null) {
        float duration = 0.6f;

        Vector3 strenth = Vector3.forward * 30;
        Trans.DOShakeRotation(duration, strenth, 12, 100, true)
            .SetEase((Ease)UnityEngine.Random.Range(0, 37))
            .OnComplete(() => {
                if(InComplete == null){
                    Trans.localRotation = Info.LocalRotation;
                }else{
                    InComplete();
                }
        });
    }

    public void ChangeToNormal(CardType InType = CardType.Normal) {
        // Only the "Second" types have their prop removed here; other prop types keep their child
        // object when the type changes.
        if (Info.Type == CardType.SecondElimination || Info.Type == CardType.SecondMatchFrontElimination || Info.Type == CardType.SecondMatchBackElimination) {
            // propChild is destroyed when it is set; otherwise the child found by the type name is
            // destroyed. Info.Type is changed on the CardInfo object passed to Init, so every
            // holder of that reference sees the new type.
            if (null != propChild) {
                DestroyImmediate(propChild);
            }
            else {
                Transform propTrans = Trans.Find(Info.Type.ToString());
                if (null != propTrans) {
                    DestroyImmediate(propTrans.gameObject);
                }
            }
        }
        Info.Type = InType;
    }

    // 回收局部资源
    void BackResources(string InName) {
        // Returns the child with the given name to the pool and stops the prop animation. For a
        // face-up card, both that child and skeletonAnim must exist.
        if (Info.IsShow) {
            MonoSingleton<GameObjectPools>.Instance.BackGameObject(Trans.Find(InName).GetComponent<PoolItem>());
            skeletonAnim.enabled = false;
        }
    }

    /// <summary>
    /// Unlike SetCardNum, this takes Card and Suit as given rather than deriving them from
    /// InCardNum. It reuses the existing parents and returns only the first child of each before
    /// adding the new image. A parent left null by BackSelf is skipped, and a face-down card only
    /// gets its values updated.
    /// </summary>
    public void SwapCardNum(int InCardNum, int InCard, CardSuit InSuit) {
        CardNum = InCardNum;
        Card = InCard;
        Suit = InSuit;

        if (Info.IsShow) {
            ObjectType type = Handle.Type;


            string suitColorName = Suit == CardSuit.Diamond || Suit == CardSuit.Heart ? "/Red_" : "/Black_";
            GameObjectPools gameObjectPools = MonoSingleton<GameObjectPools>.Instance;

            if (null != bigNumParent) {
                if (bigNumParent.childCount > 0) {
                    MonoSingleton<GameObjectPools>.Instance.BackGameObject(bigNumParent.GetChild(0).GetComponent<PoolItem>());
                }

                string assetName = "ImagePrefab/" + type + suitColorName + "Big (" + InCard + ")";
                UGUITools.AddChild(gameObjectPools.GetGameObject(type, assetName), bigNumParent);
            }

            if (null != suitParent) {
                if (suitParent.childCount > 0) {
                    MonoSingleton<GameObjectPools>.Instance.BackGameObject(suitParent.GetChild(0).GetComponent<PoolItem>());
                }

                string assetName = "ImagePrefab/" + type + "/" + Suit;
                UGUITools.AddChild(gameObjectPools.GetGameObject(type, assetName), suitParent);
            }

            if (type == ObjectType.Card_Front_2) {
                if (null != smallNumParent) {
                    if (smallNumParent.childCount > 0) {
                        MonoSingleton<GameObjectPools>.Instance.BackGameObject(smallNumParent.GetChild(0).GetComponent<PoolItem>());
                    }

                    string assetName = "ImagePrefab/" + type + suitColorName + "Small (" + InCard + ")";
                    UGUITools.AddChild(gameObjectPools.GetGameObject(type, assetName), smallNumParent);
                }
            }
        }
    }

    // 替换卡牌
    public void SwapCard(ObjectType InType) {
        // Rebuilds the details with another front style, keeping the current CardNum and type.
        // Props already present stay, because of the name check in InitCardDetails.
        InitCardDetails(Info.IsShow, Info.Type, CardNum, InType);
    }

    // 获取无数字的牌
    public SkeletonAnimation SetDetailsWithoutNum(CardType InType) {
        // For a face-up card, replaces the face with the prop for InType unless a child with that
        // name already exists, then returns the prop's SkeletonAnimation; face-down cards get
        // null. Types outside the listed props leave child null before the rename, and when the
        // prop already exists, child must still refer to it.
        if (Info.IsShow) {
            string childName = InType.ToString();

            if (null == Trans.Find(childName)) {
                if (null != child) {
                    BackGameObject(child);
                    child = null;
                }

                switch (InType) {
                    case CardType.MatchFrontElimination:
                        child = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Props, "Prefab/Card/MatchFront"), Trans).transform;
                        break;
                    case CardType.MatchBackElimination:
                        child = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Props, "Prefab/Card/MatchBack"), Trans).transform;
                        break;
                    case CardType.SecondMatchFrontElimination:
                        child = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Props, "Prefab/Card/SecondMatchFront"), Trans).transform;
                        break;
                    case CardType.SecondMatchBackElimination:
                        child = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Props, "Prefab/Card/SecondMatchBack"), Trans).transform;
                        break;
                    case CardType.GetCard:
                        child = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Props, "Prefab/Card/GetRandomCard"), Trans).transform;
                        break;
                    case CardType.LaserGun:
                        child = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Props, "Prefab/Card/LaserGun"), Trans).transform;
                        break;
                    case CardType.AlmightyCard:
                        child = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Props, "Prefab/Card/Almighty"), Trans).transform;
                        break;
                }
                child.name = childName;
                child.SetAsFirstSibling();
            }

            meshRenderer = child.GetComponent<MeshRenderer>();
            return child.GetComponent<SkeletonAnimation>();
        }

        return null;
    }

    // 回收指定物体生成的对象
    void BackGameObject(Transform InParent) {
        // Returns every PoolItem under InParent, including one on InParent itself, walking the
        // array from the end. A null or childless parent is left alone.
        if (null != InParent && InParent.childCount > 0) {
            PoolItem[] dels = InParent.GetComponentsInChildren<PoolItem>();

            for (int i = dels.Length - 1; i > -1; i--) {
                MonoSingleton<GameObjectPools>.Instance.BackGameObject(dels[i]);
            }
        }
    }

    // 还原自己的卡牌显示
    public void BackSelf() {
        // Face parts and child go back first and their fields are cleared. Then the timer and
        // add/sub prop and the gift are destroyed, and a final sweep returns any PoolItem still
        // below the card.
        if (null != bigNumParent) {
            BackGameObject(bigNumParent);
            bigNumParent = null;
        }

        if (null != suitParent) {
            BackGameObject(suitParent);
            suitParent = null;
        }

        if (null != smallNumParent) {
            BackGameObject(smallNumParent);
            smallNumParent = null;
        }

        if (null != child) {
            BackGameObject(child);
            child = null;
        }

        if (Info.Type == CardType.TimeCard ||
           Info.Type == CardType.AddNumCard ||
           Info.Type == CardType.SubNumCard) {
            if (null != propChild) {
                DestroyImmediate(propChild);
            }
            else {
                Transform propTrans = Trans.Find(Info.Type.ToString());
                if (null != propTrans) {
                    DestroyImmediate(propTrans.gameObject);
                }
            }
        }

        if (null != gift) {
            DestroyImmediate(gift);
        }

        PoolItem[] dels = Trans.GetComponentsInChildren<PoolItem>();
        for (int i = dels.Length - 1; i > -1; i--) {
            MonoSingleton<GameObjectPools>.Instance.BackGameObject(dels[i]);
        }
    }

    // 清空对象池
    void ClearPools() {
        // Passes the handle's current object type to ClearOtherType.
        MonoSingleton<GameObjectPools>.Instance.ClearOtherType(Handle.Type);
    }

    /// <summary>
    /// Decodes InCardNum as suit block and rank: Card = InCardNum % 13 + 1 and Suit = InCardNum /
    /// 13. Example: 27 gives Card 2 and suit value 2. Every existing face part goes back to the
    /// pool and its parent field is cleared, so the null checks below always re-find BigNum, Suit
    /// and SmallNum under the new Content.
    /// </summary>
    public Transform SetCardNum(int InCardNum, ObjectType InType) {
        CardNum = InCardNum;

        // 余数
        Card = (InCardNum % 13) + 1;
        Suit = (CardSuit)(InCardNum / 13);

        if (null != bigNumParent) {
            BackGameObject(bigNumParent);
            bigNumParent = null;
        }

        if (null != suitParent) {
            BackGameObject(suitParent);
            suitParent = null;
        }

        if (null != smallNumParent) {
            BackGameObject(smallNumParent);
            smallNumParent = null;
        }

        if (null != child) {
            BackGameObject(child);
            child = null;
        }

        GameObjectPools gameObjectPools = MonoSingleton<GameObjectPools>.Instance;
        string assetPath = CardUtility.GetFrontCardPath(InType);
        child = UGUITools.AddChild(gameObjectPools.GetGameObject(InType, assetPath), Trans).transform;
        content = child.Find("Content");
        child.name = "child";
        child.SetAsFirstSibling();

        // Diamond and Heart use the red number images; every other suit uses the black ones.
        string suitColorName = Suit == CardSuit.Diamond || Suit == CardSuit.Heart ? "/Red_" : "/Black_";

        if (null == bigNumParent) {
            bigNumParent = content.Find("BigNum");
        }

        string assetName = "ImagePrefab/" + InType + suitColorName + "Big (" + Card + ")";
        UGUITools.AddChild(gameObjectPools.GetGameObject(InType, assetName), bigNumParent);

        if (null == suitParent) {
            suitParent = content.Find("Suit");
        }

        assetName = "ImagePrefab/" + InType + "/" + Suit;
        UGUITools.AddChild(gameObjectPools.GetGameObject(InType, assetName), suitParent);

        // Only the Card_Front_2 style has a small number slot.
        if (InType == ObjectType.Card_Front_2) {
            if (null == smallNumParent) {
                smallNumParent = content.Find("SmallNum");
            }

            assetName = "ImagePrefab/" + InType + suitColorName + "Small (" + Card + ")";
            UGUITools.AddChild(gameObjectPools.GetGameObject(InType, assetName), smallNumParent);
        }

        return child;
    }

    public void SetTooltipHighLightActive(bool InActive) {
        // Adds one pooled tooltip named ToolTip under the card. When a tooltipItem is remembered
        // but no ToolTip child is found, a new one is fetched and the old reference is dropped.
        // Turning off returns the remembered item to CardPools.
        if (InActive) {
            if (null == tooltipItem) {
                tooltipItem = MonoSingleton<CardPools>.Instance.GetPoolItem(CardType.Tooltip);
                tooltipItem.name = "ToolTip";
                UGUITools.AddChild(tooltipItem.GameObj, Trans);
            }
            else {
                if (null == Trans.Find("ToolTip")) {
                    tooltipItem = MonoSingleton<CardPools>.Instance.GetPoolItem(CardType.Tooltip);
                    tooltipItem.name = "ToolTip";
                    UGUITools.AddChild(tooltipItem.GameObj, Trans);
                }
            }
        }
        else {
            if (null != tooltipItem) {
                MonoSingleton<CardPools>.Instance.BackGameObject(tooltipItem);
                tooltipItem = null;
            }
        }
    }

    /// <summary>
    /// Works on the prop's Spine animation. DisplayEmpty disables it and sets TailOIL sorting; any
    /// other clip enables it, raises sorting to AboveDeffaultOIL_U_1 and plays the clip named after
    /// the enum on track 0. meshRenderer must be set whenever skeletonAnim is.
    /// </summary>
    public void PlayAnim(AnimClip InClip, bool InIsLoop = false, Spine.AnimationState.TrackEntryDelegate InOnCompleteDel = null){
        TrackEntry track = null;

        if(null != skeletonAnim){
            if(AnimClip.DisplayEmpty == InClip){
                meshRenderer.sortingOrder = ConstValue.TailOIL;
                // 禁用动画　
                if(skeletonAnim.enabled){
                    skeletonAnim.enabled = false;
                }
            }else{
                if(!skeletonAnim.enabled){
                    skeletonAnim.enabled = true;
                }
                meshRenderer.sortingOrder = ConstValue.AboveDeffaultOIL_U_1;
                track = skeletonAnim.state.SetAnimation(0, InClip.ToString(), InIsLoop);
            }

            
        }
        // When no track was started (no prop, or DisplayEmpty), the delegate is called at once
        // with null; otherwise it is added to the track's Complete event.
        if(null != InOnCompleteDel){
            if(null == track){
                InOnCompleteDel(null);
            }else{
                track.Complete += InOnCompleteDel;
            }
        }
    }

    /// <summary>
    /// Init resets this to false. AddGift sets it even when the card is face-down and no gift
    /// object is made, and RemoveGift leaves it unchanged.
    /// </summary>
    public bool IsGiftCard {
        get;
        private set;
    }

    GameObject gift;
    SkeletonAnimation giftAnim;
    MeshRenderer giftMeshRenderer;
    // 增加礼物
    public void AddGift() {
        // The gift is loaded from Resources rather than a pool, so RemoveGift and BackSelf destroy
        // it directly. It is created only while no gift object exists.
        if (Info.IsShow) {
            if (null == gift) {
                gift = UGUITools.AddChild(Resources.Load("Prefab/Card/Gift"), Trans);
                giftAnim = gift.GetComponentInChildren<SkeletonAnimation>();
                giftMeshRenderer = gift.GetComponentInChildren<MeshRenderer>();
            }
        }
        IsGiftCard = true;
    }
    
    /// <summary>
    /// Max has no clip. PlayGiftAnim uses it only to drop the gift's sorting order to -5 and then
    /// returns null.
    /// </summary>
    public enum GiftAnimName{
        In,
        Idle,
        Out,
        Max,
    }

    public TrackEntry PlayGiftAnim(int InPlantID, GiftAnimName InName){
        if(null == giftAnim){
            return null;
        }
        if (null != giftMeshRenderer) {
            giftMeshRenderer.sortingOrder = InName == GiftAnimName.Max ? -5 : 1;
        }


        // Integer division then multiplication drops the last four decimal digits, so every ID in
        // a block of 10000 plays the same clips. Example: 10020345 becomes 10020000 and uses the
        // Coockie clips. Blocks without a case return null.
        InPlantID = InPlantID / 10000 * 10000;
        switch (InPlantID) {
            case 10010000:
                switch(InName){
                    case GiftAnimName.In:
                        return giftAnim.state.SetAnimation(0, "Card_Candy_Display", false);
                    case GiftAnimName.Idle:
                        return giftAnim.state.SetAnimation(0, "Card_Candy_Idle", true);
                    case GiftAnimName.Out:
                        return giftAnim.state.SetAnimation(0, "Card_Candy_Die", false);

                }
                break;
            case 10020000:
                switch (InName) {
                    case GiftAnimName.In:
                        return giftAnim.state.SetAnimation(0, "Card_Coockie_Display", false);
                    case GiftAnimName.Idle:
                        return giftAnim.state.SetAnimation(0, "Card_Coockie_Idle", true);
                    case GiftAnimName.Out:
                        return giftAnim.state.SetAnimation(0, "Card_Coockie_Die", false);

                }
                break;
            case 10030000:
                switch (InName) {
                    case GiftAnimName.In:
                        return giftAnim.state.SetAnimation(0, "Card_jelly_Display", false);
                    case GiftAnimName.Idle:
                        return giftAnim.state.SetAnimation(0, "Card_jelly_Idle", true);
                    case GiftAnimName.Out:
                        return giftAnim.state.SetAnimation(0, "Card_jelly_Die", false);

                }
                break;

            case 10050000:
                switch (InName) {
                    case GiftAnimName.In:
                        return giftAnim.state.SetAnimation(0, "Card_Patchwork_Display", false);
                    case GiftAnimName.Idle:
                        return giftAnim.state.SetAnimation(0, "Card_Patchwork_Idle", true);
                    case GiftAnimName.Out:
                        return giftAnim.state.SetAnimation(0, "Card_Patchwork_Die", false);

                }
                break;
        }
        return null;
    }

    // 移除礼物
    public void RemoveGift() {
        // Destroys only the gift object; giftAnim and IsGiftCard keep their values.
        if (null != gift) {
            DestroyImmediate(gift);
        }
    }

    public override string ToString() {
        // Appends the CardInfo summary after the index, both numbers and the local position.
        return Index + ": " + CardNum + ", " + Card + ", " + Trans.localPosition + " : " + Info;
    }
}
