using System;
using Assets.PeltaLor.Analysis;
using UnityEngine;

/// <summary>
/// The store rating: opens the game's store page and calls back. In the global namespace,
/// where RateController, its only user, can see it.
/// </summary>
public class RateSup : MonoBehaviour
{
    public const string StoreUrl = "market://details?id=";

    public void Rate(Action callback)
    {
        EventTracker.Instance().LogEvent("RateStore");
        Application.OpenURL(StoreUrl + Application.identifier);
        if (callback != null)
        {
            callback();
        }
    }
}
