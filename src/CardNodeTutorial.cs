/*
 * Drives one card on the tutorial board. Init stores its index, shared CardInfo and handler, then
 * either splits the card value into suit and rank and builds a numbered face, or loads an animated
 * prop child for special card types. Face parts are pooled objects from the GameObjectPools
 * singleton held under child, bigNumParent, suitParent and smallNumParent; SetDetails, SwapCardNum
 * and BackSelf exchange them with the pool. Clicks reach Handle only when no upper nodes cover the
 * card, and PlayAnim drives whichever SkeletonAnimation the setup stored.
 */
using System;
using Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using Spine.Unity;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CardNodeTutorial : MonoBehaviour, IPointerClickHandler
{
    public Transform Trans { private set; get; }
    public RectTransform RectTrans { private set; get; }
    public GameObject GameObj { private set; get; }
    /// <summary>
    /// 获取节点Index,如果为0则为最底下的一张牌 
    /// </summary>
    public int Index { private set; get; }
    public int CardNum { private set; get; }
    public int Card { private set; get; }
    public CardSuit Suit { private set; get; }
    public CardInfo Info { private set; get; }
    private SkeletonAnimation skeletonAnim;
    private CardPoolItem tooltipItem;
    public CardHandleTutorial Handle { private set; get; }

    private Transform child;
    private Transform bigNumParent;
    private Transform smallNumParent;
    private Transform suitParent;

    /// <summary>
    /// Disables nest: each false raises disableCount and blocks raycasts, each true lowers it
    /// (floored at zero), and raycasts come back only at zero. Example: false, false, true leaves
    /// the count at 1 with raycasts off; a second true turns them on.
    /// </summary>
    public bool RaycastEnable
    {
        set
        {
            if (null != graphic)
            {
                if (value)
                {
                    disableCount = --disableCount < 0 ? 0 : disableCount;
                    graphic.raycastTarget = 0 == disableCount;
                }
                else
                {
                    disableCount++;
                    graphic.raycastTarget = false;
                }
            }
        }
        get
        {
            return graphic.raycastTarget;
        }
    }
    private Graphic graphic;
    private int disableCount;

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="InIndex"></param>
    /// <param name="InCard"></param>
    /// <param name="InInfo"></param>
    /// <param name="InHandle"></param>
    public void Init(int InIndex, int InCard, CardInfo InInfo, CardHandleTutorial InHandle)
    {
        Trans = transform;
        RectTrans = GetComponent<RectTransform>();
        GameObj = gameObject;

        Index = InIndex;
        Info = InInfo;
        Handle = InHandle;
        GameObj.name = InIndex.ToString();

        // Init resets the raycast state and disableCount, so a pooled card reused here starts out
        // clickable.
        graphic = GetComponent<Graphic>();
        if (null != graphic)
        {
            graphic.raycastTarget = true;
        }
        disableCount = 0;

        // Types in the first group carry a value and get a numbered face in the handler's style;
        // the second group shows only a prop animation. Types not listed get neither.
        switch (InInfo.Type)
        {
            case CardType.Normal:
            case CardType.SecondElimination:
            case CardType.SecondMatchFrontElimination:
            case CardType.TimeCard:
                CardNum = InCard;
                int rank;
                // CardNum keeps the raw value, and Card gets the rank from 1 to 13 derived from
                // it.
                Suit = ChangeCardColor(InCard, out rank);
                Card = rank;
                SetDetails(Handle.Type);
                break;
            case CardType.MatchFrontElimination:
            case CardType.MatchBackElimination:
            case CardType.SecondMatchBackElimination:
            case CardType.GetCard:
            case CardType.LaserGun:
            case CardType.AlmightyCard:
                skeletonAnim = SetDetailsWithoutNum(InInfo.Type);
                break;
        }
    }

    /// <summary>
    /// clickTime of the last click that was passed on to Handle.
    /// </summary>
    private float preClickTime;

    public void OnPointerClick(PointerEventData InEventData)
    {
        // Only a card with no upper nodes over it reacts, and only to a single click more than 0.2
        // seconds after the last accepted one, which filters out double clicks and rapid repeats.
        if (null == Info.UpperNodes || 0 == Info.UpperNodes.Count)
        {
            if(InEventData.clickCount == 1 && InEventData.clickTime - preClickTime > 0.2f)
            {
                Handle.OnClickCard(this);
                preClickTime = InEventData.clickTime;
            }
        }
    }
    /// <summary>
    /// Thirteen consecutive values share a suit, in the order Heart, Diamond, Spade, Club, and the
    /// rank runs from 1 to 13. Example: 27 gives 27 / 13 = 2, so Spade, and rank 27 % 13 + 1 = 2.
    /// Values from 52 up give CardSuit.Max.
    /// </summary>
    private CardSuit ChangeCardColor(int InCard, out int OutCard)
    {
        OutCard = InCard % 13 + 1;
        switch (InCard / 13)
        {
            case 0:
                return CardSuit.Heart;
            case 1:
                return CardSuit.Diamond;
            case 2:
                return CardSuit.Spade;
            case 3:
                return CardSuit.Club;
            default:
                return CardSuit.Max;
        }
    }

    /// <summary>
    /// 换成普通卡
    /// </summary>
    public void ChangeToNormal(CardType InType = CardType.Normal)
    {
        // Returns the overlay that SetDetails attached for the old type before Info.Type is
        // overwritten; types without a named overlay just switch.
        switch (Info.Type)
        {
            case CardType.SecondElimination:
                BackResources("Second");
                break;
            case CardType.SecondMatchFrontElimination:
                BackResources("SecondMatchFront");
                break;
            case CardType.MatchBackElimination:

                break;
            default:
                break;
        }

        Info.Type = InType;
    }

    /// <summary>
    /// 回收子物体
    /// </summary>
    /// <param name="InName"></param>
    private void BackResources(string InName)
    {
        // Does anything only while the card is shown, because the overlay is created only then. It
        // finds the overlay by its child name and also disables the stored animation.
        if (Info.IsShow)
        {
            MonoSingleton<GameObjectPools>.Instance.BackGameObject(Trans.Find(InName).GetComponent<PoolItem>());
            skeletonAnim.enabled = false;
        }
    }

    /// <summary>
    /// 交换牌的样式
    /// </summary>
    /// <param name="InCardNum">牌的逻辑值</param>
    /// <param name="InCard">牌的序号值</param>
    /// <param name="InSuit">牌的花色</param>
    public void SwapCardNum(int InCardNum, int InCard, CardSuit InSuit)
    {
        // Replaces the single image already under each face part with the image for the new rank
        // and suit, so SetDetails must have built the face first. Heart and Diamond use the Red_
        // images and other suits Black_; the small number exists only in the Card_Front_2 style.
        CardNum = InCardNum;
        Card = InCard;
        Suit = InSuit;
        if (Info.IsShow)
        {
            var type = Handle.Type;
            var suitStr = InSuit == CardSuit.Heart || InSuit == CardSuit.Diamond ? "/Red_" : "/Black_";
            MonoSingleton<GameObjectPools>.Instance.BackGameObject(bigNumParent.GetChild(0).GetComponent<PoolItem>());
            UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(type, "ImagePrefab/" + type + suitStr + "Big (" + InCard + ")"), bigNumParent);
            MonoSingleton<GameObjectPools>.Instance.BackGameObject(suitParent.GetChild(0).GetComponent<PoolItem>());
            UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(type, "ImagePrefab/" + type + "/" + Suit), suitParent);
            if (type == ObjectType.Card_Front_2)
            {
                MonoSingleton<GameObjectPools>.Instance.BackGameObject(smallNumParent.GetChild(0).GetComponent<PoolItem>());
                UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(type, "ImagePrefab/" + type + suitStr + "Small (" + InCard + ")"), smallNumParent);
            }
        }
    }

    /// <summary>
    /// 设置牌面样式
    /// </summary>
    /// <param name="InType">普通 卡是Card_Front_1 双数卡牌是Card_Front_2</param>
    public void SetDetails(ObjectType InType)
    {
        if (Info.IsShow)
        {
            // Parts from an earlier build go back to the pool first, so repeated calls never stack
            // two faces on the card.
            if (null != bigNumParent)
            {
                BackGameObject(bigNumParent);
                bigNumParent = null;
            }
            if (null != suitParent)
            {
                BackGameObject(suitParent);
                suitParent = null;
            }
            if (null != smallNumParent)
            {
                BackGameObject(smallNumParent);
                smallNumParent = null;
            }
            if (null != child)
            {
                BackGameObject(child);
                child = null;
            }
            
            GameObjectPools pool = MonoSingleton<GameObjectPools>.Instance;
            child = UGUITools.AddChild(pool.GetGameObject(InType, CardUtility.GetFrontCardPath(InType)), Trans).transform;
            if (Info.Type == CardType.SecondElimination)
            {
                // Overlays are looked up by name, so each is added at most once however often the
                // face is rebuilt.
                if (null == Trans.Find("Second"))
                {
                    GameObject go = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Props, "Prefab/Card/Second"), Trans);
                    go.name = "Second";
                    skeletonAnim = go.GetComponent<SkeletonAnimation>();
                }
            }
            else if (Info.Type == CardType.SecondMatchFrontElimination)
            {
                if (null == Trans.Find("SecondMatchFront"))
                {
                    GameObject go = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Props, "Prefab/Card/SecondMatchFront"), Trans);
                    go.name = "SecondMatchFront";
                    skeletonAnim = go.GetComponent<SkeletonAnimation>();
                }
            }
            else if (Info.Type == CardType.TimeCard)
            {
                if (null == Trans.Find("TimeCard"))
                {
                    GameObject go = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Props, "yjs/Prefab/FX_cloth"), Trans);
                    go.name = "TimeCard";
                }
            }
            // Moving the face to the first sibling makes UGUI draw it first, so overlays added to
            // the card stay on top of it.
            child.SetAsFirstSibling();
            var suitStr = Suit == CardSuit.Heart || Suit == CardSuit.Diamond ? "/Red_" : "/Black_";
            if (null == bigNumParent)
            {
                bigNumParent = child.Find("Content/BigNum");
            }
            // Example: Card_Front_1, Heart, rank 5 loads "ImagePrefab/Card_Front_1/Red_Big (5)"
            // under Content/BigNum.
            UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(InType, "ImagePrefab/" + InType + suitStr + "Big (" + Card + ")"), bigNumParent);
            if (null == suitParent)
            {
                suitParent = child.Find("Content/Suit");
            }
            UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(InType, "ImagePrefab/" + InType + "/" + Suit), suitParent);
            if (InType == ObjectType.Card_Front_2)
            {
                if (null == smallNumParent)
                {
                    smallNumParent = child.Find("Content/SmallNum");
                }
                UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(InType, "ImagePrefab/" + InType + suitStr + "Small (" + Card + ")"), smallNumParent);
            }
        }
    }

    public SkeletonAnimation SetDetailsWithoutNum(CardType InType)
    {
        if (Info.IsShow)
        {
            var childName = InType.ToString();
            // The prop child is named after its type, so a second call for the same type reuses it
            // instead of loading another; any other current child is pooled first. Hidden cards
            // load nothing and get null.
            if (null == Trans.Find(childName))
            {
                if (null != child)
                {
                    BackGameObject(child);
                    child = null;
                }
                switch (InType)
                {
                    case CardType.MatchFrontElimination:
                        child = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Props, "Prefab/Card/MatchFront"), Trans).transform;
                        break;
                    case CardType.MatchBackElimination:
                        child = UGUITools.AddChild(MonoSingleton<GameObjectPools>.Instance.GetGameObject(ObjectType.Card_Props, "Prefab/Card/MatchBack"), Trans).transform;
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
                    default:
                        break;
                }
                child.name = childName;
                child.SetAsFirstSibling();
            }
            // This SkeletonAnimation is what Init stores for PlayAnim.
            return child.GetComponent<SkeletonAnimation>();
        }
        return null;
    }

    private void BackGameObject(Transform InParent)
    {
        // GetComponentsInChildren also includes InParent itself, so the parent is pooled too if it
        // carries a PoolItem. The list comes parent first, so walking it backwards returns deeper
        // items before the objects that contain them.
        if (null != InParent && 0 < InParent.childCount)
        {
            PoolItem[] itemArray = InParent.GetComponentsInChildren<PoolItem>();
            for (int i = itemArray.Length - 1; i > -1; i--)
            {
                MonoSingleton<GameObjectPools>.Instance.BackGameObject(itemArray[i]);
            }
        }
    }

    public void BackSelf()
    {
        // The tooltip is cleared first so it goes back to CardPools rather than GameObjectPools.
        // Then each face part is pooled, then whatever PoolItem remains under the card, which
        // includes this object if it carries one.
        SetTooltipHighLightActive(false);
        if (null != bigNumParent)
        {
            BackGameObject(bigNumParent);
            bigNumParent = null;
        }
        if (null != suitParent)
        {
            BackGameObject(suitParent);
            suitParent = null;
        }
        if (null != smallNumParent)
        {
            BackGameObject(smallNumParent);
            smallNumParent = null;
        }
        if (null != child)
        {
            BackGameObject(child);
            child = null;
        }

        PoolItem[] itemArray = Trans.GetComponentsInChildren<PoolItem>();
        for (int i = itemArray.Length - 1; i > -1; i--)
        {
            MonoSingleton<GameObjectPools>.Instance.BackGameObject(itemArray[i]);
        }
    }

    /// <summary>
    /// 清除其他区域的对象池资源
    /// </summary>
    private void ClearPools()
    {
        MonoSingleton<GameObjectPools>.Instance.ClearOtherType(Handle.Type);
    }

    public void SetTooltipHighLightActive(bool InActive)
    {
        if (InActive)
        {
            // A card holds at most one tooltip highlight, and repeated enable calls keep the
            // existing one.
            if (null == tooltipItem)
            {
                tooltipItem = MonoSingleton<CardPools>.Instance.GetPoolItem(CardType.Tooltip);
                UGUITools.AddChild(tooltipItem.GameObj, Trans);
            }
        }
        else
        {
            if (null != tooltipItem)
            {
                MonoSingleton<CardPools>.Instance.BackGameObject(tooltipItem);
                tooltipItem = null;
            }
        }
    }

    public Spine.TrackEntry PlayAnim(AnimClip InClip, bool InIsLoop = false)
    {
        // Without a stored animation nothing happens and null is returned. AnimClip.None disables
        // the component and returns null; any other clip is set on track 0 by its enum name,
        // replacing what plays there.
        if (null != skeletonAnim)
        {
            if (!skeletonAnim.enabled)
            {
                skeletonAnim.enabled = true;
            }
            if (AnimClip.None == InClip)
            {
                skeletonAnim.enabled = false;
            }
            else
            {
                return skeletonAnim.state.SetAnimation(0, InClip.ToString(), InIsLoop);
            }
        }
        return null;
    }


    public override string ToString()
    {
        return Index + ": " + CardNum + ", " + Card + ", " + Trans.localPosition + " : " + Info;
    }
}
