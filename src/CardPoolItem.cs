/*
 * Wraps one pooled card object. Awake caches its transforms and Image, so the other methods need
 * Awake to have run first. The card can swap its background sprite and holds at most one front
 * child taken from the shared GameObjectPools.
 */
using UnityEngine;
using UnityEngine.UI;
public class CardPoolItem : MonoBehaviour
{
	private Image img;
	public CardNode Node;
	public CardNodeTutorial TutorialNode;
	public CardType Type;
	public Transform Trans{get; private set;}
	public RectTransform RectTrans{get; private set;}
    public GameObject GameObj { get; private set;}
	public GameObject ChildGameObj { get; private set; }
    void Awake()
    {
		Trans = transform;
		GameObj = gameObject;
        RectTrans = GameObj.GetComponent<RectTransform>();
        img = GetComponent<Image>();
    }
    public void ChangeBackground(Sprite InSprite)
    {
        if (InSprite != img.sprite)
        {
            img.sprite = InSprite;
        }
    }
    public void ChangeFrontground(ObjectType InType)
    {
        var typeName = InType.ToString();
        if (null != ChildGameObj)
        {
            // A matching name means the wanted front is already attached, so nothing is fetched or
            // returned.
            if (ChildGameObj.name == typeName)
            {
                return;
            }
            else
            {
                GameObjectPools.Instance.BackGameObject(ChildGameObj, null);
            }
        }
        ChildGameObj = GameObjectPools.Instance.GetGameObject(InType, "Prefab/Card/" + typeName, null).AddChild(Trans);
        // The child is renamed to the type name so the comparison above can spot an unchanged
        // front on the next call.
        ChildGameObj.name = typeName;
    }
    public void ChangeType(CardType InType = CardType.Normal)
    {
        Type = InType;
    }
}
