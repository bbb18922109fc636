/*
 * Parenting helpers that instantiate or re-parent a GameObject and then reset or set its local
 * transform. Overloads taking a GameObject parent forward its transform, those taking an Object
 * instantiate it first, and each returns the child, or null when given null.
 */
using System;
using UnityEngine;

public static class UGUITools
{
    public static GameObject AddChild(UnityEngine.Object InObj, Transform InParent)
    {
        // A source that does not instantiate to a GameObject gives null from the cast.
        return (null != InObj) ? AddChild(UnityEngine.Object.Instantiate(InObj) as GameObject, InParent) : null;
    }

    public static GameObject AddChild(UnityEngine.Object InObj, GameObject InParent)
    {
        return AddChild(InObj, (null == InParent) ? null : InParent.transform);
    }

    public static GameObject AddChild(GameObject InGo, Transform InParent)
    {
        // SetParent keeps the world position, but local position, scale and rotation are
        // overwritten right after, so the child sits at the parent's origin.
        if (null != InGo)
        {
            Transform t = InGo.transform;
            t.SetParent(InParent);
            t.localPosition = Vector3.zero;
            t.localScale = Vector3.one;
            t.localRotation = Quaternion.identity;
        }
        return InGo;
    }

    public static GameObject AddChild(GameObject InGo, GameObject InParent)
    {
        return AddChild(InGo, (null == InParent) ? null : InParent.transform);
    }

    public static GameObject AddChild(UnityEngine.Object InObj, Transform InParent, Vector3 InPos, Vector3 InScale,
        Quaternion InRotation, int InIndex = int.MaxValue)
    {
        return (null != InObj) ? AddChild(UnityEngine.Object.Instantiate(InObj) as GameObject, InParent, InPos, InScale, InRotation, InIndex) : null;
    }

    public static GameObject AddChild(GameObject InGo, Transform InParent, Vector3 InPos, Vector3 InScale, Quaternion InRotation, int InIndex = int.MaxValue)
    {
        if (null != InGo)
        {
            Transform t = InGo.transform;
            t.SetParent(InParent);
            t.localPosition = InPos;
            t.localScale = InScale;
            t.localRotation = InRotation;
            // int.MaxValue, the default, makes the child the first sibling and int.MinValue the
            // last; any other value goes through SetSiblingIndex.
            switch (InIndex)
            {
                case int.MaxValue:
                    t.SetAsFirstSibling();
                    break;
                case int.MinValue:
                    t.SetAsLastSibling();
                    break;
                default:
                    t.SetSiblingIndex(InIndex);
                    break;
            }
        }
        return InGo;
    }

    /// <summary>
    /// With InWordPositionStay false the local transform is reset to identity after parenting; with
    /// true the world placement is kept.
    /// </summary>
    public static void SetCustomerParent(this Transform InSelf, Transform InParent, bool InWordPositionStay = false)
    {
        InSelf.SetParent(InParent, InWordPositionStay);
        if (!InWordPositionStay)
        {
            InSelf.localPosition = Vector3.zero;
            InSelf.localScale = Vector3.one;
            InSelf.localRotation = Quaternion.identity;
        }
    }
}
