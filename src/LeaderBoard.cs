/*
 * Holds one leaderboard record, an integer ID plus a string payload, whose equality and hash both
 * rest on ID alone.
 */
using Framework.DataStruct;

public class LeaderBoard : Base
{
    public LeaderBoard() { }
    public LeaderBoard(int InID, string InboardInfo)
    {
        hashCode = InID;

        ID = InID;
        boardInfo = InboardInfo;
    }
    [Sync(0)]
    public int ID { get; private set; }
    [Sync(1)]
    public string boardInfo { get; set; }

    public override int GetHashCode()
    {
        return ID;
    }

    public override string ToString()
    {
        return "LeaderBoard : ID = " + ID + ", boardInfo = " + boardInfo;
    }

    /// <summary>
    /// Records with equal IDs are equal whatever boardInfo holds, and any argument that is not a
    /// LeaderBoard returns false.
    /// </summary>
    public override bool Equals(object InObj)
    {
        if (InObj == null)
        {
            return false;
        }

        return (InObj is LeaderBoard && (InObj as LeaderBoard).ID == ID);
    }

    private readonly int hashCode;
}
