/*
 * Holds a shop ordering record with an ID, an ItemOrder and integer best and hot values, keyed on
 * ID for equality and hashing.
 */
using Framework.DataStruct;

public class ShopOrder : Base
{
    public ShopOrder() { }
    public ShopOrder(int InID, int InItemOrder, int Inbest, int Inhot)
    {
        hashCode = InID;

        ID = InID;
        ItemOrder = InItemOrder;
        best = Inbest;
        hot = Inhot;
    }
    [Sync(0)]
    public int ID { get; private set; }
    [Sync(1)]
    public int ItemOrder { get; set; }
    [Sync(2)]
    public int best { get; set; }
    [Sync(3)]
    public int hot { get; set; }
    /// <summary>
    /// Returning ID keeps the hash consistent with Equals, which also matches on ID only.
    /// </summary>
    public override int GetHashCode()
    {
        return ID;
    }

    public override string ToString()
    {
        return "ShopOrder : ID = " + ID + ", ItemOrder = " + ItemOrder + ", best = " + best + ", hot = " + hot;
    }

    /// <summary>
    /// A null argument, or one that is not a ShopOrder, returns false.
    /// </summary>
    public override bool Equals(object InObj)
    {
        if (InObj == null)
        {
            return false;
        }

        return (InObj is ShopOrder && (InObj as ShopOrder).ID == ID);
    }

    private readonly int hashCode;
}
