using UnityEngine;

/// <summary>
/// The UGUITools.AddChild helpers as extension methods, as CardPools and CardPoolItem call them:
/// a GameObject is moved under the parent, any other object (a prefab) is copied there first.
/// </summary>
public static class UGUIToolsExtension
{
    public static GameObject AddChild(this GameObject InGo, Transform InParent)
    {
        return UGUITools.AddChild(InGo, InParent);
    }

    public static GameObject AddChild(this Object InObj, Transform InParent)
    {
        return UGUITools.AddChild(InObj, InParent);
    }
}
