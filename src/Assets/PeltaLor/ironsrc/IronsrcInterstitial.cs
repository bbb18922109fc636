using System;
using Assets.PeltaLor.Analysis;
using Assets.Script.utils;
using UnityEngine;

namespace Assets.PeltaLor.ironsrc
{
    /// <summary>
    /// The interstitial between levels (ironSource). ShowResult tells whether one was shown; a
    /// new one loads after each show or miss.
    /// </summary>
    public class IronsrcInterstitial
    {
        public const string AppKey = "game-ironsource";

        public static event Action<bool> ShowResult;

        private static bool started;

        private static void Start()
        {
            if (started)
            {
                return;
            }
            started = true;
            IronSource.Init(AppKey);
            IronSource.LoadInterstitial();
        }

        /// <summary>
        /// Shows an interstitial with the placement (the level) when one is ready and AdsUtils'
        /// switch allows it.
        /// </summary>
        public static void ShowInterstitialButtonClicked(string placement)
        {
            Start();
            bool shown = AdsUtils.getIntersStutas() && IronSource.IsInterstitialReady();
            if (shown)
            {
                IronSource.ShowInterstitial(placement);
            }
            else
            {
                Debug.Log("IronsrcInterstitial: none ready for " + placement);
            }
            IronSource.LoadInterstitial();
            EventTracker.Instance().Add("Placement", placement).Add("Status", shown + string.Empty).LogEvent("Interstitial");
            if (ShowResult != null)
            {
                ShowResult(shown);
            }
        }
    }
}
