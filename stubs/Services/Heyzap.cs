// Stands in for the Heyzap ad network: a rewarded video is always ready and watched to the end.
using UnityEngine;

namespace Heyzap
{
    /// <summary>
    /// The listener gets the states "available", "show", "incentivized_result_complete" and
    /// "hide", with the ad's tag.
    /// </summary>
    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        private static AdDisplayListener listener;
        private static bool available;

        public static void SetDisplayListener(AdDisplayListener displayListener)
        {
            listener = displayListener;
        }

        public static void Fetch()
        {
            available = true;
            Tell("available", "default");
        }

        public static bool IsAvailable()
        {
            return available;
        }

        public static void Show()
        {
            if (!available)
            {
                Tell("failed", "default");
                return;
            }
            available = false;
            Tell("show", "default");
            Tell("incentivized_result_complete", "default");
            Tell("hide", "default");
        }

        private static void Tell(string state, string tag)
        {
            Debug.Log("Heyzap: incentivized " + state);
            if (listener != null)
            {
                listener(state, tag);
            }
        }
    }
}
