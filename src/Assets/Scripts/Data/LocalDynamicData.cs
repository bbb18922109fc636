using System;
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.Data
{
    /// <summary>
    /// The device's own play state, kept in PlayerPrefs: the level chosen on the map, ad and
    /// pop-up counters, and timing marks. Times are Unix seconds (LoadingTime and TimeCost are
    /// DateTime ticks) in text.
    /// </summary>
    public class LocalDynamicData
    {
        private static LocalDynamicData instance;

        public static LocalDynamicData GetInstance()
        {
            if (instance == null)
            {
                instance = new LocalDynamicData();
            }
            return instance;
        }

        public static LocalDynamicData Instance
        {
            get { return GetInstance(); }
        }

        /// <summary>
        /// The level chosen on the map (a level id; 0 before any).
        /// </summary>
        public int CurrentLevel
        {
            get { return PlayerPrefs.GetInt("LDD_CurrentLevel", 0); }
            set { PlayerPrefs.SetInt("LDD_CurrentLevel", value); }
        }

        /// <summary>
        /// When the loading screen started, in ticks.
        /// </summary>
        public string LoadingTime
        {
            get { return PlayerPrefs.GetString("LDD_LoadingTime", DateTime.Now.Ticks.ToString()); }
            set { PlayerPrefs.SetString("LDD_LoadingTime", value); }
        }

        /// <summary>
        /// When the current level started, in ticks.
        /// </summary>
        public string TimeCost
        {
            get { return PlayerPrefs.GetString("LDD_TimeCost", DateTime.Now.Ticks.ToString()); }
            set { PlayerPrefs.SetString("LDD_TimeCost", value); }
        }

        /// <summary>
        /// 1 once the player ticked "don't show again" on the festival reset's confirmation, which
        /// the reset then skips; 0 (the default) asks first.
        /// </summary>
        public int ResetHintShow
        {
            get { return PlayerPrefs.GetInt("LDD_ResetHintShow", 0); }
            set { PlayerPrefs.SetInt("LDD_ResetHintShow", value); }
        }

        /// <summary>
        /// 1 once the player paid for something.
        /// </summary>
        public int IsPayUser
        {
            get { return PlayerPrefs.GetInt("LDD_IsPayUser", 0); }
            set { PlayerPrefs.SetInt("LDD_IsPayUser", value); }
        }

        /// <summary>
        /// 1 while the subscription is on.
        /// </summary>
        public int IsSubscriber
        {
            get { return PlayerPrefs.GetInt("LDD_IsSubscriber", 0); }
            set { PlayerPrefs.SetInt("LDD_IsSubscriber", value); }
        }

        /// <summary>
        /// 1 when today's first-login pop-ups are still due.
        /// </summary>
        public int IsFirstToday
        {
            get { return PlayerPrefs.GetInt("LDD_IsFirstToday", 0); }
            set { PlayerPrefs.SetInt("LDD_IsFirstToday", value); }
        }

        /// <summary>
        /// Interstitials shown in a row.
        /// </summary>
        public int SeriesCount
        {
            get { return PlayerPrefs.GetInt("LDD_SeriesCount", 0); }
            set { PlayerPrefs.SetInt("LDD_SeriesCount", value); }
        }

        /// <summary>
        /// Chances skipped since the last run of interstitials.
        /// </summary>
        public int AdSpaceCount
        {
            get { return PlayerPrefs.GetInt("LDD_AdSpaceCount", 0); }
            set { PlayerPrefs.SetInt("LDD_AdSpaceCount", value); }
        }

        /// <summary>
        /// When the player first saw the current festival.
        /// </summary>
        public string FestActiveTime
        {
            get { return PlayerPrefs.GetString("LDD_FestActiveTime", "0"); }
            set { PlayerPrefs.SetString("LDD_FestActiveTime", value); }
        }

        /// <summary>
        /// Not before this time is the player asked to rate again.
        /// </summary>
        public string RateTime
        {
            get { return PlayerPrefs.GetString("LDD_RateTime", "0"); }
            set { PlayerPrefs.SetString("LDD_RateTime", value); }
        }

        /// <summary>
        /// Days since the first start on this device (counted from day 1).
        /// </summary>
        public int UserRegistDays
        {
            get
            {
                long now = TimeUtil.GetTimeStamp();
                string first = PlayerPrefs.GetString("LDD_RegistTime", string.Empty);
                long start;
                if (!long.TryParse(first, out start))
                {
                    start = now;
                    PlayerPrefs.SetString("LDD_RegistTime", start.ToString());
                }
                return (int)((now - start) / 86400) + 1;
            }
        }

        /// <summary>
        /// The planet id of CurrentLevel (10020003 gives 10020000).
        /// </summary>
        public int GetCurrentPlanet()
        {
            return CurrentLevel - CurrentLevel % 10000;
        }

        /// <summary>
        /// The 0-based planet index of CurrentLevel (10020003 gives 1; 0 before any level).
        /// </summary>
        public int GetCurrentPlanetIndex()
        {
            return Math.Max(0, CurrentLevel / 10000 % 1000 - 1);
        }

        /// <summary>
        /// The 1-based number of CurrentLevel on its planet (10020003 gives 3).
        /// </summary>
        public int GetCurrentLevelIndex()
        {
            return CurrentLevel % 10000;
        }

        /// <summary>
        /// True when the stored sale bundle is on now and the player has not started it in this
        /// sale's window.
        /// </summary>
        public bool IsPopSale()
        {
            SaleBundle sale = PlayerPrefsUtility.GetT<SaleBundle>();
            long start;
            long end;
            long active;
            if (sale == null || !long.TryParse(sale.StartTime, out start) || !long.TryParse(sale.EndTime, out end))
            {
                return false;
            }
            long.TryParse(Player.Instance.SaleActiveTime, out active);
            long now = TimeUtil.GetTimeStamp();
            return now >= start && now <= end && active < start;
        }

        /// <summary>
        /// True when the player has reached InRateLevel, has not rated, and the rate prompt is
        /// not postponed past now (RateTime).
        /// </summary>
        public bool IsPopRate(int InRateLevel)
        {
            long next;
            long.TryParse(RateTime, out next);
            return PlayerPrefs.GetInt("isRate", 0) == 0 && Player.Instance.Level >= InRateLevel &&
                   TimeUtil.GetTimeStamp() >= next;
        }
    }
}
