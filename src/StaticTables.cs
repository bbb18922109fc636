using Framework.DataStruct;

// Rows of the static data (StreamingAssets/static.sql) and of the player's database that the
// game's files name without a namespace. Each class is read and written by SQLite3Handle: the
// table is the class name, the columns are the [Sync(n)] properties.

/// <summary>
/// One achievement stage list. Progress holds the thresholds "a|b|c"; RewardID and RewardNum hold
/// one group per stage, groups split by '&amp;' and items by '|'. Type is the tab, 1 to 3.
/// </summary>
public class Achievement : Base
{
    [Sync(0)] public int ID { get; set; }
    [Sync(1)] public string Name { get; set; }
    [Sync(2)] public int Type { get; set; }
    [Sync(3)] public string Icon { get; set; }
    [Sync(4)] public string Des { get; set; }
    [Sync(5)] public string Comment { get; set; }
    [Sync(6)] public string Progress { get; set; }
    [Sync(7)] public string RewardID { get; set; }
    [Sync(8)] public string RewardNum { get; set; }
}

/// <summary>
/// A bonus time in seconds and its weight.
/// </summary>
public class AddTimePsb : Base
{
    [Sync(0)] public int ID { get; set; }
    [Sync(1)] public int AddTime { get; set; }
    [Sync(2)] public int Possibility { get; set; }
}

/// <summary>
/// The festival task of one planet (Planet is the planet's ID, e.g. 10010000): collect
/// NeedToolNum of item ToolID for the rewards; a reset costs ResetCost of item ResetCostCur. The
/// row with Planet 0 is the final gift (the santa).
/// </summary>
public class ChristmasEvent : Base
{
    [Sync(0)] public int ID { get; set; }
    [Sync(1)] public int ToolID { get; set; }
    [Sync(2)] public int Planet { get; set; }
    [Sync(3)] public int ResetToolNum { get; set; }
    [Sync(4)] public int ResetCostCur { get; set; }
    [Sync(5)] public int ResetCost { get; set; }
    [Sync(6)] public int NeedToolNum { get; set; }
    [Sync(7)] public int RewardType { get; set; }
    [Sync(8)] public string RewardID { get; set; }
    [Sync(9)] public string RewardNum { get; set; }
}

/// <summary>
/// The reward for connecting Facebook: item ids and counts, '|' separated.
/// </summary>
public class FBCnctRwd : Base
{
    [Sync(0)] public int ID { get; set; }
    [Sync(1)] public string RewardID { get; set; }
    [Sync(2)] public string RewardNum { get; set; }
}

/// <summary>
/// The festival's window, as Unix seconds in text. Kept in PlayerPrefs through
/// PlayerPrefsUtility.
/// </summary>
public class FestivalTime : Base
{
    public FestivalTime()
    {
    }

    public FestivalTime(string InStartTime, string InEndTime, string InLastTime)
    {
        StartTime = InStartTime;
        EndTime = InEndTime;
        LastTime = InLastTime;
    }

    [Sync(0)] public string EndTime { get; set; }
    [Sync(1)] public string StartTime { get; set; }
    [Sync(2)] public string LastTime { get; set; }
}

/// <summary>
/// A Facebook friend in the friends board; isSend is 1 once a life was sent today.
/// </summary>
public class FriendAll : Base
{
    [Sync(0)] public int ID { get; set; }
    [Sync(1)] public string fb_id { get; set; }
    [Sync(2)] public string name { get; set; }
    [Sync(3)] public string head_LocPath { get; set; }
    [Sync(4)] public string head_WebPath { get; set; }
    [Sync(5)] public int isSend { get; set; }
}

/// <summary>
/// The player's own social profile (row 0) and friends' profiles.
/// </summary>
public class FriendData : Base
{
    [Sync(0)] public int ID { get; set; }
    [Sync(1)] public string fb_id { get; set; }
    [Sync(2)] public string gs_id { get; set; }
    [Sync(3)] public string name { get; set; }
    [Sync(4)] public string head_LocPath { get; set; }
    [Sync(5)] public string head_WebPath { get; set; }
    [Sync(6)] public int stage { get; set; }
    [Sync(7)] public int borderId { get; set; }
}

/// <summary>
/// A mail sent to every player; EmailKey marks it claimed in Player.EmailKey.
/// </summary>
public class GlobalEmail : Base
{
    [Sync(0)] public int ID { get; set; }
    [Sync(1)] public string Name { get; set; }
    [Sync(2)] public string Description { get; set; }
    [Sync(3)] public string ItemID { get; set; }
    [Sync(4)] public string ItemNum { get; set; }
    [Sync(5)] public string SendTime { get; set; }
    [Sync(6)] public string EndTime { get; set; }
    [Sync(7)] public string StartTime { get; set; }
    [Sync(8)] public string EmailKey { get; set; }
}

/// <summary>
/// The best score of one level (stage_id) and the time it took.
/// </summary>
public class Highscore : Base
{
    public Highscore()
    {
    }

    public Highscore(int InID, int InStageId, int InHighscore, float InTimeCost)
    {
        ID = InID;
        stage_id = InStageId;
        highscore = InHighscore;
        time_cost = InTimeCost;
    }

    [Sync(0)] public int ID { get; set; }
    [Sync(1)] public int stage_id { get; set; }
    [Sync(2)] public int highscore { get; set; }
    [Sync(3)] public float time_cost { get; set; }
}

/// <summary>
/// Anything the player can own: gold (20000001), level tools (202xxxxx), props (203xxxxx),
/// avatars (2040xxxx), borders (2041xxxx), card fronts and backs (205xxxxx), festival tools
/// (3xxxxxxx). UnlockInfo and ItemBuyInfo are row IDs in those tables, 0 for none.
/// </summary>
public class Item : Base
{
    [Sync(0)] public int ID { get; set; }
    [Sync(1)] public string Name { get; set; }
    [Sync(2)] public string Des { get; set; }
    [Sync(3)] public string Icon { get; set; }
    [Sync(4)] public int Type { get; set; }
    [Sync(5)] public int UnlockInfo { get; set; }
    [Sync(6)] public int ItemBuyInfo { get; set; }
}

/// <summary>
/// How an item is unlocked: UnlockType (see UnlockType) and the amount needed (NeedINum as
/// listed, ActualNeedNum as charged). Type 1 marks a hot item.
/// </summary>
public class ItemUnlockInfo : Base
{
    [Sync(0)] public int ID { get; set; }
    [Sync(1)] public int UnlockType { get; set; }
    [Sync(2)] public int NeedINum { get; set; }
    [Sync(3)] public int ActualNeedNum { get; set; }
    [Sync(4)] public int Type { get; set; }
}

/// <summary>
/// Values of ItemUnlockInfo.UnlockType.
/// </summary>
public static class UnlockType
{
    public const int GOLD = 1;
    public const int STAR = 2;
    public const int FEST = 8;
}

/// <summary>
/// One level. ID is 10000000 + planet * 10000 + number (10010001 is the first); Name names its
/// layout under Resources/LevelData. StarScore holds the three star thresholds "a|b|c",
/// SelectableTool the tool item ids "a|b|c", StreakBonus the StreakBonus row ids.
/// </summary>
public class Level : Base
{
    [Sync(0)] public int ID { get; set; }
    [Sync(1)] public string Name { get; set; }
    [Sync(2)] public int StageCostGold { get; set; }
    [Sync(3)] public int UsableCardNum { get; set; }
    [Sync(4)] public int JokerCardNum { get; set; }
    [Sync(5)] public int ExtraCardNum { get; set; }
    [Sync(6)] public int ExtraGetCardNum { get; set; }
    [Sync(7)] public int HandCardBombNum { get; set; }
    [Sync(8)] public int HandCardBombTime { get; set; }
    [Sync(9)] public int BombRemoveCardNum { get; set; }
    [Sync(10)] public string StarScore { get; set; }
    [Sync(11)] public int CountdownTime { get; set; }
    [Sync(12)] public string SelectableTool { get; set; }
    [Sync(13)] public int CardRemoveInitial { get; set; }
    [Sync(14)] public float CardRemovePara { get; set; }
    [Sync(15)] public int ExtraCardCost { get; set; }
    [Sync(16)] public int CostInterval { get; set; }
    [Sync(17)] public int CostThreshold { get; set; }
    [Sync(18)] public int BackoutCost { get; set; }
    [Sync(19)] public int BackoutCostInterval { get; set; }
    [Sync(20)] public int BackoutCostThreshold { get; set; }
    [Sync(21)] public int CardRemoveBasePoint { get; set; }
    [Sync(22)] public int StreakPointInterval { get; set; }
    [Sync(23)] public int HandCardPoint { get; set; }
    [Sync(24)] public int HandCardGold { get; set; }
    [Sync(25)] public int HandCardInterval { get; set; }
    [Sync(26)] public int AddGoldInterval { get; set; }
    [Sync(27)] public int AddGoldLimit { get; set; }
    [Sync(28)] public int PointPerSecond { get; set; }
    [Sync(29)] public int[] StreakBonus { get; set; }
    [Sync(30)] public int NewCardSpace { get; set; }
}

/// <summary>
/// A milestone on a planet's map: reaching UnlockLevel opens the wheel.
/// </summary>
public class MileStone : Base
{
    [Sync(0)] public int ID { get; set; }
    [Sync(1)] public int Planet { get; set; }
    [Sync(2)] public int UnlockLevel { get; set; }
}

/// <summary>
/// A planet. ID is 10000000 + planet * 10000 (10010000 is the first); resId names its map
/// (Resources/MapData/Map_resId) and images; MapResource is its glow colour "r|g|b".
/// </summary>
public class Planet : Base
{
    [Sync(0)] public int ID { get; set; }
    [Sync(1)] public string Name { get; set; }
    [Sync(2)] public int resId { get; set; }
    [Sync(3)] public string MapResource { get; set; }
}

/// <summary>
/// Renaming: free up to LimitThreshold renames, then Cost gold plus Interval per further one.
/// </summary>
public class PlayerNameCost : Base
{
    [Sync(0)] public int ID { get; set; }
    [Sync(1)] public int Cost { get; set; }
    [Sync(2)] public int Interval { get; set; }
    [Sync(3)] public int LimitThreshold { get; set; }
}

/// <summary>
/// The subscription offer: its product code and prices, the daily reward and the one-off unlock
/// reward ('|' separated ids and counts), and LiveCd, the life cool-down factor for subscribers.
/// </summary>
public class Subscription : Base
{
    [Sync(0)] public int ID { get; set; }
    [Sync(1)] public string AndroidCode { get; set; }
    [Sync(2)] public string Price { get; set; }
    [Sync(3)] public string SalePrice { get; set; }
    [Sync(4)] public int SubscribeReward { get; set; }
    [Sync(5)] public string UnlockRewardID { get; set; }
    [Sync(6)] public string UnlockRewardNum { get; set; }
    [Sync(7)] public string LiveCd { get; set; }
}
