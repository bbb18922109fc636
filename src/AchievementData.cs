/*
 * Holds one achievement record (ID, achiId, Count, Level), built empty, from a saved
 * UserAchievement plus its key, or from explicit values. Identity is the ID alone: Equals compares
 * only ID and GetHashCode returns it. SetId is the one way to change ID after construction, and it
 * also refreshes achiId from the static achievement table.
 */
using System;
using Assets.Scripts.Bean;
using Framework.SQLite3;

public class AchievementData : Framework.DataStruct.Base
{
    public AchievementData()
    {
    }

    /// <summary>
    /// The ID comes from the key's second '_'-separated part when there is one: key "a_7" gives 7,
    /// and "a_7_x" also gives 7. A key with no '_' falls back to userAchievement.id. A non-numeric
    /// second part makes int.Parse throw.
    /// </summary>
    public AchievementData(UserAchievement userAchievement, string key)
    {
        var keys = key.Split('_');
        if (keys.Length > 1)
        {
            ID = int.Parse(keys[1]);
        }
        else
        {
            ID = userAchievement.id;
        }
        Level = userAchievement.Level;
        Count = userAchievement.Count;
        achiId = userAchievement.achiId;
    }

    public AchievementData(int InID, int InachiId, int InCount, int InLevel)
    {
        hashCode = InID;
        ID = InID;
        achiId = InachiId;
        Count = InCount;
        Level = InLevel;
    }

    [Framework.DataStruct.Sync(0)]
    public int ID
    {
        get;
        private set;
    }

    [Framework.DataStruct.Sync(1)]
    public int achiId
    {
        get;
        set;
    }

    [Framework.DataStruct.Sync(2)]
    public int Count
    {
        get;
        set;
    }

    [Framework.DataStruct.Sync(3)]
    public int Level
    {
        get;
        set;
    }
    
    /// <summary>
    /// IDs are 1-based here: ID 1 reads achievement index 0. If the lookup returns null, achiId
    /// keeps its value.
    /// </summary>
    public void SetId(int id)
    {
        ID = id;
        Achievement achievement = StaticData.GetInstance().GetAchievementByIndex(ID - 1);
        achiId = achievement == null ? achiId : achievement.ID;
    }

    /// <summary>
    /// Only the value constructor sets this; the other constructors leave it 0. The hash is the ID.
    /// </summary>
    readonly int hashCode;

    public override int GetHashCode()
    {
        return ID;
    }

    public override string ToString()
    {
        return "AchievementData : ID = " + ID + ", achiId = " + achiId + ", Count = " + Count + ", Level = " + Level;
    }

    /// <summary>
    /// Records with equal IDs are equal even when achiId, Count or Level differ. The is test also
    /// accepts subclasses.
    /// </summary>
    public override bool Equals(object InObj)
    {
        if (InObj == null)
        {
            return false;
        }

        return InObj is AchievementData && (InObj as AchievementData).ID == ID;
    }
}
