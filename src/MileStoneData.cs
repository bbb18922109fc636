/*
 * Holds a milestone record of ID, unlock level and LotteryTime, built either directly or from a
 * UserMileStone, with equality and hash keyed on ID.
 */
using Assets.Scripts.Bean;
using Framework.DataStruct;

public class MileStoneData : Base
{
    public MileStoneData() { }

    /// <summary>
    /// ID is copied from UnlockLevel, so milestones built this way with the same unlock level, for
    /// example 10, compare equal and hash alike.
    /// </summary>
    public MileStoneData(UserMileStone userData)
    {
        ID = userData.UnlockLevel;
        UnlockLevel = userData.UnlockLevel;
        LotteryTime = userData.LotteryTime;
    }

    public MileStoneData(int InID, int InUnlockLevel, int InLotteryTime)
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
        return "MileStoneData : ID = " + ID + ", UnlockLevel = " + UnlockLevel + ", LotteryTime = " + LotteryTime;
    }

    /// <summary>
    /// Only the ID is compared; an argument of any other type gives false.
    /// </summary>
    public override bool Equals(object InObj)
    {
        if (InObj == null)
        {
            return false;
        }

        return (InObj is MileStoneData && (InObj as MileStoneData).ID == ID);
    }

    private readonly int hashCode;
}
