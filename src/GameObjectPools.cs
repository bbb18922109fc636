using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool of card art objects, kept by art kind and resource path. GetGameObject hands out a parked
/// object or a new copy of the resource; BackGameObject parks it again, hidden under the pool.
/// </summary>
public class GameObjectPools : MonoSingleton<GameObjectPools>
{
    private readonly Dictionary<ObjectType, Dictionary<string, Queue<PoolItem>>> pools = new Dictionary<ObjectType, Dictionary<string, Queue<PoolItem>>>();

    /// <summary>
    /// An active object of kind InType made from the resource at InPath, placed under InParent
    /// when one is given; null when the resource does not exist.
    /// </summary>
    public GameObject GetGameObject(ObjectType InType, string InPath, Transform InParent = null)
    {
        PoolItem item = null;
        Queue<PoolItem> queue = GetQueue(InType, InPath, false);
        while (null != queue && queue.Count > 0 && null == item)
        {
            item = queue.Dequeue();
        }

        if (null == item)
        {
            UnityEngine.Object asset = MonoSingleton<ResourcesPools>.Instance.Load(InPath, UsageCount.repeatedly);
            if (null == asset)
            {
                return null;
            }
            GameObject go = UnityEngine.Object.Instantiate(asset) as GameObject;
            if (null == go)
            {
                return null;
            }
            item = go.GetComponent<PoolItem>();
            if (null == item)
            {
                item = go.AddComponent<PoolItem>();
            }
            item.Type = InType;
            item.Path = InPath;
        }

        item.transform.SetParent(InParent, false);
        if (!item.gameObject.activeSelf)
        {
            item.gameObject.SetActive(true);
        }
        return item.gameObject;
    }

    /// <summary>
    /// Parks InItem for reuse; InReleaseAction runs on it first. An object that did not come
    /// from the pool is destroyed instead.
    /// </summary>
    public void BackGameObject(PoolItem InItem, Action<PoolItem> InReleaseAction = null)
    {
        if (null == InItem)
        {
            return;
        }
        if (null != InReleaseAction)
        {
            InReleaseAction(InItem);
        }
        if (string.IsNullOrEmpty(InItem.Path))
        {
            Destroy(InItem.gameObject);
            return;
        }
        Queue<PoolItem> queue = GetQueue(InItem.Type, InItem.Path, true);
        if (queue.Contains(InItem))
        {
            return;
        }
        InItem.transform.SetParent(transform, false);
        InItem.transform.localPosition = Vector3.zero;
        InItem.transform.localScale = Vector3.one;
        InItem.transform.localRotation = Quaternion.identity;
        InItem.gameObject.SetActive(false);
        queue.Enqueue(InItem);
    }

    public void BackGameObject(GameObject InGo, Action<PoolItem> InReleaseAction = null)
    {
        if (null == InGo)
        {
            return;
        }
        PoolItem item = InGo.GetComponent<PoolItem>();
        if (null == item.Path)
        {
            // GetComponent adds a blank marker to a foreign object, which is then destroyed.
            Destroy(InGo);
            return;
        }
        BackGameObject(item, InReleaseAction);
    }

    /// <summary>
    /// Destroys the parked objects of every card-front kind except InKeepType, after the player
    /// changes the card front. Prop overlays are kept.
    /// </summary>
    public void ClearOtherType(ObjectType InKeepType)
    {
        foreach (KeyValuePair<ObjectType, Dictionary<string, Queue<PoolItem>>> pair in pools)
        {
            if (pair.Key == InKeepType || pair.Key == ObjectType.Card_Props)
            {
                continue;
            }
            foreach (Queue<PoolItem> queue in pair.Value.Values)
            {
                while (queue.Count > 0)
                {
                    PoolItem item = queue.Dequeue();
                    if (null != item)
                    {
                        Destroy(item.gameObject);
                    }
                }
            }
            pair.Value.Clear();
        }
    }

    private Queue<PoolItem> GetQueue(ObjectType InType, string InPath, bool InCreate)
    {
        Dictionary<string, Queue<PoolItem>> byPath;
        if (!pools.TryGetValue(InType, out byPath))
        {
            if (!InCreate)
            {
                return null;
            }
            byPath = new Dictionary<string, Queue<PoolItem>>();
            pools.Add(InType, byPath);
        }
        Queue<PoolItem> queue;
        if (!byPath.TryGetValue(InPath, out queue) && InCreate)
        {
            queue = new Queue<PoolItem>();
            byPath.Add(InPath, queue);
        }
        return queue;
    }
}
