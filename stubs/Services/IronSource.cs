// Stands in for the ironSource ad network: an interstitial is always ready, shows and closes.
using System;
using UnityEngine;

public static class IronSource
{
    private static bool ready;

    public static event Action<string> InterstitialShown;
    public static event Action<string> InterstitialClosed;

    public static void Init(string appKey)
    {
        Debug.Log("IronSource: init " + appKey);
    }

    public static void LoadInterstitial()
    {
        // The ad counts as loaded at once, with no network request.
        ready = true;
    }

    public static bool IsInterstitialReady()
    {
        return ready;
    }

    public static void ShowInterstitial(string placement)
    {
        Debug.Log("IronSource: interstitial " + placement);
        ready = false;
        if (InterstitialShown != null)
        {
            InterstitialShown(placement);
        }
        if (InterstitialClosed != null)
        {
            InterstitialClosed(placement);
        }
    }
}
