/*
 * Holds one mail message: name, description, attached item IDs and counts (kept as strings),
 * receive and send times, and a key. It is built from a saved EmailMap plus an outside key, or
 * from explicit values. Equality and hashing rest on ID alone.
 */
using Assets.Scripts.Bean;

public class Email : Framework.DataStruct.Base
{
    public Email()
    {
    }

    /// <summary>
    /// EmailKey comes from globalKey, not from the map. ID is not set here and stays 0. Because
    /// Equals and GetHashCode use ID alone, any two Emails built this way compare equal and hash
    /// alike.
    /// </summary>
    public Email(EmailMap map, string globalKey)
    {
        Name = map.Name;
        Description = map.Description;
        ItemID = map.ItemID;
        ItemNum = map.ItemNum;
        SendTime = map.SendTime;
        EmailKey = globalKey;
        ReceiveTime = map.ReceiveTime;
    }

    /// <summary>
    /// Only this constructor sets ID and hashCode; every field is taken as given, with no parsing
    /// of the string values.
    /// </summary>
    public Email(int InID, string InName, string InDescription, string InItemID, string InItemNum, string InReceiveTime, string InSendTime, string InEmailKey)
    {
        hashCode = InID;
        ID = InID;
        Name = InName;
        Description = InDescription;
        ItemID = InItemID;
        ItemNum = InItemNum;
        ReceiveTime = InReceiveTime;
        SendTime = InSendTime;
        EmailKey = InEmailKey;
    }

    [Framework.DataStruct.Sync(0)]
    public int ID
    {
        get;
        private set;
    }

    [Framework.DataStruct.Sync(1)]
    public string Name
    {
        get;
        set;
    }

    [Framework.DataStruct.Sync(2)]
    public string Description
    {
        get;
        set;
    }

    [Framework.DataStruct.Sync(3)]
    public string ItemID
    {
        get;
        set;
    }

    [Framework.DataStruct.Sync(4)]
    public string ItemNum
    {
        get;
        set;
    }

    [Framework.DataStruct.Sync(5)]
    public string ReceiveTime
    {
        get;
        set;
    }

    [Framework.DataStruct.Sync(6)]
    public string SendTime
    {
        get;
        set;
    }

    [Framework.DataStruct.Sync(7)]
    public string EmailKey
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
        return "Email : ID = " + ID + ", Name = " + Name + ", Description = " + Description + ", ItemID = " + ItemID + ", ItemNum = " + ItemNum + ", ReceiveTime = " + ReceiveTime + ", SendTime = " + SendTime + ", EmailKey = " + EmailKey;
    }

    /// <summary>
    /// Only ID is compared; all the string fields are ignored.
    /// </summary>
    public override bool Equals(object InObj)
    {
        if (InObj == null)
        {
            return false;
        }

        return InObj is Email && (InObj as Email).ID == ID;
    }
}
