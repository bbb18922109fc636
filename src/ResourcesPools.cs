using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cache of loaded resources by path, so a resource used repeatedly is read from Resources once.
/// </summary>
public class ResourcesPools : MonoSingleton<ResourcesPools>
{
    private readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

    /// <summary>
    /// The resource at InPath (null when missing); kept for later calls when InUsage is
    /// repeatedly.
    /// </summary>
    public Object Load(string InPath, UsageCount InUsage)
    {
        Object asset;
        if (cache.TryGetValue(InPath, out asset) && null != asset)
        {
            return asset;
        }
        asset = Resources.Load(InPath);
        if (null != asset && InUsage == UsageCount.repeatedly)
        {
            cache[InPath] = asset;
        }
        return asset;
    }
}
