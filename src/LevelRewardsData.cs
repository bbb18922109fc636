/*
 * Holds a level-reward record with an ID, the level that unlocks it and a LotteryTime value, and
 * keys equality and hashing on ID only.
 */
using Framework.DataStruct;

public class LevelRewardsData : Base
{
    public LevelRewardsData() { }
    public LevelRewardsData(int InID, int InUnlockLevel, int InLotteryTime)
    {
        hashCode = InID;

        ID = InID;
        UnlockLevel = InUnlockLevel;
        LotteryTime = InLotteryTime;
    }
    [Sync(0)]
    public int ID { get; private set; }
    [Sync(1)]
    public int UnlockLevel { get; set; }
    [Sync(2)]
    public int LotteryTime { get; set; }

    public override int GetHashCode()
    {
        return ID;
    }

    public override string ToString()
    {
        return "LevelRewardsData : ID = " + ID + ", UnlockLevel = " + UnlockLevel + ", LotteryTime = " + LotteryTime;
    }

    /// <summary>
    /// Matching IDs make two records equal even when UnlockLevel or LotteryTime differ, so hash
    /// sets and dictionaries treat them as one entry.
    /// </summary>
    public override bool Equals(object InObj)
    {
        if (InObj == null)
        {
            return false;
        }

        return (InObj is LevelRewardsData && (InObj as LevelRewardsData).ID == ID);
    }

    private readonly int hashCode;
}
