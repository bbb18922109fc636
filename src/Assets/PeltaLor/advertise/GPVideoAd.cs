using System;
using Assets.PeltaLor.Analysis;
using Heyzap;
using UnityEngine;

namespace Assets.PeltaLor.advertise
{
    /// <summary>
    /// The rewarded video (Heyzap). A loaded video allows ads (PlayerPrefs CAN_SHOW_AD 1). The
    /// network answers on its own, so the outcome is kept and handed to ResultCallback in the
    /// next Update; that way a callback set right after ShowAd still gets it. With AutoLoad a
    /// new video loads after each one shown.
    /// </summary>
    public class GPVideoAd : AbstractGpVideo
    {
        private ShowResult? pending;

        private void Awake()
        {
            AutoLoad = true;
            _typeTizer = VideoTizer.Heyzap;
        }

        private void Start()
        {
            HZIncentivizedAd.SetDisplayListener(OnDisplay);
            LoadVideoAd();
        }

        public override void LoadVideoAd()
        {
            HZIncentivizedAd.Fetch();
        }

        public override void ShowVideoAd()
        {
            EventTracker.Instance().Add("Status", isLoad + string.Empty).LogEvent("VideoShow");
            if (!HZIncentivizedAd.IsAvailable())
            {
                pending = ShowResult.Failed;
                return;
            }
            isLoad = false;
            HZIncentivizedAd.Show();
        }

        public void ShowAd()
        {
            ShowVideoAd();
        }

        public void SetCallback(Action<ShowResult> callback)
        {
            ResultCallback = callback;
        }

        private void OnDisplay(string state, string tag)
        {
            switch (state)
            {
                case "available":
                    isLoad = true;
                    PlayerPrefs.SetInt("CAN_SHOW_AD", 1);
                    break;
                case "incentivized_result_complete":
                    pending = ShowResult.Finished;
                    break;
                case "incentivized_result_incomplete":
                    pending = ShowResult.Skipped;
                    break;
                case "failed":
                    pending = ShowResult.Failed;
                    break;
                case "hide":
                    if (AutoLoad)
                    {
                        LoadVideoAd();
                    }
                    break;
            }
        }

        private void Update()
        {
            if (pending.HasValue && ResultCallback != null)
            {
                ShowResult result = pending.Value;
                pending = null;
                ResultCallback(result);
            }
        }
    }
}
