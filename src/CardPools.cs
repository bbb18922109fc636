/*
 * Keeps a queue of reusable card objects for each CardType, all under one root object. GetPoolItem
 * takes a live item from the queue or builds a new one from the prefab table. It returns any
 * leftover ToolTip child, applies the current back sprite and activates the item. BackGameObject
 * runs an optional callback, queues the item by its Type and resets its transform under the root.
 * Awake registers change callbacks so the back sprite and front type follow the player's settings.
 */
using UnityEngine;
using System.Collections.Generic;
using Framework.SQLite3;
public class CardPools : MonoSingleton<CardPools>
{
	private Transform trans;
	private Dictionary<CardType,Queue<CardPoolItem>> pools; 
	private Object[] cardObjects;
	private Sprite backSprite;
    public ObjectType Type { get; private set; }
    protected override void Awake()
	{
        base.Awake();
        trans = transform;
        trans.localPosition = Vector3.one * 500;
        pools = new Dictionary<CardType, Queue<CardPoolItem>>(100);
		var frontObj = Resources.Load("Prefab/Card/CardFront");
        // NewGameObject indexes this array by the integer value of CardType, so the order must
        // match the enum. The first twelve slots all hold the same front prefab.
        cardObjects = new Object[]
        {
			frontObj,frontObj,frontObj,frontObj,frontObj,frontObj,frontObj,frontObj,frontObj,frontObj,frontObj,frontObj,
            Resources.Load("Prefab/Card/CardBack"),
            Resources.Load("Prefab/Card/TooltipHighLight"),
            Resources.Load("FX/Streak"),
            Resources.Load("FX/CardScore"),
            Resources.Load("Fx/Coin"),
            Resources.Load("Fx/Coin_get"),
            Resources.Load("Prefab/Card/AlmightyRewardCard"),            
            Resources.Load("Prefab/Card/BackRewardCard"),
        };
		// These are called directly with the current values, so the back sprite and front type are
		// set before any change callback arrives.
		OnCardFrontChanged(null,Player.Instance.CardFront);
        OnCardBackChanged(null, Player.Instance.CardBack);
        Player.Instance.Register(PlayerEnum.CardFront,OnCardFrontChanged);
        Player.Instance.Register(PlayerEnum.CardBack, OnCardBackChanged); 
    }

    private void OnCardFrontChanged(object InOld, object InNew)
    {
        Type = CardUtility.ConvertIdToObjectType(InNew.ToString());               
    }
    private void OnCardBackChanged(object InOld, object InNew)
    {
        // The new value is converted to an item id, and that item's Icon names a sprite under
        // Texture/Card.
        backSprite = Resources.Load<Sprite>("Texture/Card/" + StaticData.GetInstance().GetItemById(System.Convert.ToInt32(InNew)).Icon);
    }
    public CardPoolItem GetPoolItem(CardType InType)
    {
		CardPoolItem anItem = null;
		if (pools.TryGetValue(InType,out Queue<CardPoolItem> queue)&&queue.Count > 0)
		{
			anItem = queue.Dequeue();
		}
		// A queued item whose object has been destroyed is dropped, and a fresh one is built
		// instead.
		if (null == anItem||null == anItem.gameObject)
		{
            anItem = NewGameObject(InType);
        }
		else
		{
			// A nested ToolTip left over from earlier use goes back to its own queue before the
			// card is reused.
			var childTrans = anItem.Trans.Find("ToolTip");
			if (null != childTrans)
			{
				BackGameObject(childTrans.GetComponent<CardPoolItem>(), null);
			}
		}
        DressUp(anItem);
        if (!anItem.GameObj.activeSelf)
        {
            anItem.GameObj.SetActive(true);
        }
        return anItem;
    }
    public void BackGameObject(CardPoolItem InItem,System.Action<CardPoolItem> InReleaseAction = null)
    {
        if(null != InItem)
        {
            if(null != InReleaseAction)
            {
                InReleaseAction(InItem);
            }
			if (!pools.ContainsKey(InItem.Type))
			{
                pools.Add(InItem.Type, new Queue<CardPoolItem>());
			}
            pools[InItem.Type].Enqueue(InItem);
			
			InItem.Trans.SetParent(trans);            
            InItem.RectTrans.pivot = Vector2.one*0.5f;
            InItem.Trans.localPosition = Vector3.zero;
            InItem.Trans.localScale = Vector3.one;
            InItem.Trans.localRotation = Quaternion.identity;
        }
    }
	public CardPoolItem NewGameObject(CardType InType)
	{
		var item = cardObjects[(int)InType].AddChild(trans).AddComponent<CardPoolItem>();
        item.Type = InType;
        return item;
    }
    public void DressUp(CardPoolItem InItem)
    {
        if(InItem.Type == CardType.BackCard || InItem.Type == CardType.BackRewardCard)
        {
            InItem.ChangeBackground(backSprite);
        }
    }
}
