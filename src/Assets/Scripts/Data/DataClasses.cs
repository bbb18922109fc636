using System;
using Framework.DataStruct;
using UnityEngine;

namespace Assets.Scripts.Data
{
    /// <summary>
    /// How often interstitial ads play: PlayAds per showing from level StageAdsID on, at most
    /// ContinuousAdsTime in a row, then a pause of SpacingTime chances.
    /// </summary>
    public class AdvertisingRule : Base
    {
        [Sync(0)] public int ID { get; set; }
        [Sync(1)] public int PlayAds { get; set; }
        [Sync(2)] public int StageAdsTime { get; set; }
        [Sync(3)] public int DayAdsTime { get; set; }
        [Sync(4)] public int DayAds { get; set; }
        [Sync(5)] public int StageAdsID { get; set; }
        [Sync(6)] public int ContinuousAdsTime { get; set; }
        [Sync(7)] public int SpacingTime { get; set; }
    }

    /// <summary>
    /// The player groups that pick an advertising rule (RuleID): paying or not (Pay 1 or 0) and
    /// at least StageCostGold gold spent in the level just played. The last matching row wins.
    /// </summary>
    public class AdvertisingUser : Base
    {
        [Sync(0)] public int ID { get; set; }
        [Sync(1)] public int Pay { get; set; }
        [Sync(2)] public int StageCostGold { get; set; }
        [Sync(3)] public int RuleID { get; set; }
    }

    /// <summary>
    /// When the bottom props are offered: at most UpCardCount cards left in the peaks and
    /// SubCardCount in the middle row.
    /// </summary>
    public class BottomPropTrigger : Base
    {
        [Sync(0)] public int ID { get; set; }
        [Sync(1)] public int UpCardCount { get; set; }
        [Sync(2)] public int SubCardCount { get; set; }
    }

    /// <summary>
    /// A daily text shown in the daily reward window.
    /// </summary>
    public class GameStrings : Base
    {
        [Sync(0)] public int ID { get; set; }
        [Sync(1)] public string Content { get; set; }
    }

    /// <summary>
    /// How an item is sold: BuyType 1 for gold, 2 for the store's best offers; ItemNum is what the
    /// player gets, ItemActualNum the base amount; AndroidCode the store product.
    /// </summary>
    public class ItemBuyInfo : Base
    {
        [Sync(0)] public int ID { get; set; }
        [Sync(1)] public int BuyType { get; set; }
        [Sync(2)] public int ItemNum { get; set; }
        [Sync(3)] public int ItemActualNum { get; set; }
        [Sync(4)] public string Price { get; set; }
        [Sync(5)] public string AndroidCode { get; set; }
    }

    /// <summary>
    /// A prop's strength, e.g. how many cards an extra-card or bomb prop gives or removes.
    /// </summary>
    public class ItemSkill : Base
    {
        [Sync(0)] public int ID { get; set; }
        [Sync(1)] public int Num { get; set; }
    }

    /// <summary>
    /// A streak reward: its draw weight and how it shrinks, and the reward (RewardType 1 gold,
    /// 2 normal cards, else wild cards) and how it shrinks with repeated wins.
    /// </summary>
    public class StreakBonus : Base
    {
        [Sync(0)] public int ID { get; set; }
        [Sync(1)] public int Weight { get; set; }
        [Sync(2)] public int WeightTrigger { get; set; }
        [Sync(3)] public int WeightCorrection { get; set; }
        [Sync(4)] public int WeightMin { get; set; }
        [Sync(5)] public int Streak { get; set; }
        [Sync(6)] public int Correction { get; set; }
        [Sync(7)] public int StreakLimited { get; set; }
        [Sync(8)] public int StageTrigger { get; set; }
        [Sync(9)] public int RewardType { get; set; }
        [Sync(10)] public int RewardNum { get; set; }
        [Sync(11)] public int RewardCorrection { get; set; }
        [Sync(12)] public int RewardMin { get; set; }
    }

    /// <summary>
    /// The timed bundle offer, kept in PlayerPrefs through PlayerPrefsUtility. Times are Unix
    /// seconds in text, TimeLimit minutes; GoodsId and GoodsNum list the items, '|' separated.
    /// </summary>
    public class SaleBundle
    {
        public SaleBundle()
        {
        }

        public SaleBundle(float InCostPrice, float InCurrentPrice, string InStartTime, string InEndTime, string InGoodsId,
            string InGoodsNum, int InTimeLimit, string InBundleId, string InRemoteBundleId, int InRateLevel, int InFBLevel)
        {
            CostPrice = InCostPrice;
            CurrentPrice = InCurrentPrice;
            StartTime = InStartTime;
            EndTime = InEndTime;
            GoodsId = InGoodsId;
            GoodsNum = InGoodsNum;
            TimeLimit = InTimeLimit;
            BundleId = InBundleId;
            RemoteBundleId = InRemoteBundleId;
            RateLevel = InRateLevel;
            FBLevel = InFBLevel;
        }

        public float CostPrice;
        public float CurrentPrice;
        public string StartTime;
        public string EndTime;
        public string GoodsId;
        public string GoodsNum;
        public int TimeLimit;
        public string BundleId;
        public string RemoteBundleId;
        public int RateLevel;
        public int FBLevel;
    }

    /// <summary>
    /// The shop's timed sale, kept in PlayerPrefs: Unix seconds in text, TimeLimit in minutes.
    /// </summary>
    public class ShopSale
    {
        public ShopSale()
        {
        }

        public ShopSale(string InStartTime, string InEndTime, int InTimeLimit)
        {
            StartTime = InStartTime;
            EndTime = InEndTime;
            TimeLimit = InTimeLimit;
        }

        public string StartTime;
        public string EndTime;
        public int TimeLimit;
    }

    /// <summary>
    /// The place of one level stone or milestone on a planet's map.
    /// </summary>
    [Serializable]
    public class MapInfo
    {
        public int SiblingIndex;
        public Vector3 Position;
        public Quaternion Rotation;
        public Vector3 Scale;

        public MapInfo Clone()
        {
            return (MapInfo)MemberwiseClone();
        }
    }

    /// <summary>
    /// A planet's map layout (Resources/MapData/Map_resId): the level stones in level order and
    /// the milestones.
    /// </summary>
    public class MapInfoCollection : ScriptableObject
    {
        public MapInfo[] mapInfos;
        public MapInfo[] mileStones;

        public MapInfoCollection Clone()
        {
            MapInfoCollection dst = ScriptableObject.CreateInstance<MapInfoCollection>();
            dst.mapInfos = CloneAll(mapInfos);
            dst.mileStones = CloneAll(mileStones);
            return dst;
        }

        private static MapInfo[] CloneAll(MapInfo[] InInfos)
        {
            if (InInfos == null)
            {
                return null;
            }
            MapInfo[] result = new MapInfo[InInfos.Length];
            for (int i = 0; i < InInfos.Length; i++)
            {
                result[i] = InInfos[i] == null ? null : InInfos[i].Clone();
            }
            return result;
        }
    }
}
