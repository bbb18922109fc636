/*
 * Holds one daily-login reward entry: an ID plus the item's ID, name and quantity. It is filled
 * from a saved DailyLoginMap or from explicit values. Equality and hashing both rest on ID alone,
 * so entries sharing an ID are interchangeable in hashed collections.
 */
using Assets.Scripts.Bean;

public class DailyLogin : Framework.DataStruct.Base
{
    public DailyLogin()
    {
    }

    /// <summary>
    /// Copies the saved map.
    /// </summary>
    public DailyLogin(DailyLoginMap map)
    {
        ID = map.id;
        ItemID = map.ItemID;
        ItemNum = map.ItemNum;
        ItemName = map.ItemName;
    }

    /// <summary>
    /// Only this constructor fills hashCode; the other two leave it 0.
    /// </summary>
    public DailyLogin(int InID, int InItemID, string InItemName, int InItemNum)
    {
        hashCode = InID;
        ID = InID;
        ItemID = InItemID;
        ItemName = InItemName;
        ItemNum = InItemNum;
    }

    [Framework.DataStruct.Sync(0)]
    public int ID
    {
        get;
        private set;
    }

    [Framework.DataStruct.Sync(1)]
    public int ItemID
    {
        get;
        set;
    }

    [Framework.DataStruct.Sync(2)]
    public string ItemName
    {
        get;
        set;
    }

    [Framework.DataStruct.Sync(3)]
    public int ItemNum
    {
        get;
        set;
    }

    readonly int hashCode;

    public override int GetHashCode()
    {
        return ID;
    }

    public override string ToString()
    {
        return "DailyLogin : ID = " + ID + ", ItemID = " + ItemID + ", ItemName = " + ItemName + ", ItemNum = " + ItemNum;
    }

    /// <summary>
    /// ItemID, ItemName and ItemNum play no part here, and the is test also admits subclasses.
    /// </summary>
    public override bool Equals(object InObj)
    {
        if (InObj == null)
        {
            return false;
        }

        return InObj is DailyLogin && (InObj as DailyLogin).ID == ID;
    }
}
