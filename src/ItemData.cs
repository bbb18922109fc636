/*
 * Holds one owned item: a record ID, the item's itemID, its Count and an isTemp flag stored as an
 * int. It is copied from a saved UserItemData or set from explicit values. Identity is the record
 * ID, not itemID, so two stacks of the same item stay distinct.
 */
using Assets.Scripts.Bean;

public class ItemData : Framework.DataStruct.Base
{
    public ItemData()
    {
    }

    /// <summary>
    /// Copies the saved item, including isTemp as an int.
    /// </summary>
    public ItemData(UserItemData userItemData)
    {
        itemID = userItemData.itemID;
        Count = userItemData.Count;
        ID = userItemData.id;
        isTemp = userItemData.isTemp;
    }

    /// <summary>
    /// Only this constructor fills hashCode; the other two leave it 0.
    /// </summary>
    public ItemData(int InID, int InitemID, int InCount, int InisTemp)
    {
        hashCode = InID;
        ID = InID;
        itemID = InitemID;
        Count = InCount;
        isTemp = InisTemp;
    }

    [Framework.DataStruct.Sync(0)]
    public int ID
    {
        get;
        private set;
    }

    [Framework.DataStruct.Sync(1)]
    public int itemID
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
    public int isTemp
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
        return "ItemData : ID = " + ID + ", itemID = " + itemID + ", Count = " + Count + ", isTemp = " + isTemp;
    }

    /// <summary>
    /// Only ID is compared, so records with the same itemID but different IDs are unequal.
    /// </summary>
    public override bool Equals(object InObj)
    {
        if (InObj == null)
        {
            return false;
        }

        return InObj is ItemData && (InObj as ItemData).ID == ID;
    }
}
