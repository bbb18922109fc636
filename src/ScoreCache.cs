/*
 * Holds a cached score with ID, level and score values, where equality and hash both use ID alone.
 */
using Framework.DataStruct;

public class ScoreCache : Base
{
    public ScoreCache() { }
    public ScoreCache(int InID, int InLevel, int InScore)
    {
        hashCode = InID;

        ID = InID;
        Level = InLevel;
        Score = InScore;
    }
    [Sync(0)]
    public int ID { get; private set; }
    [Sync(1)]
    public int Level { get; set; }
    [Sync(2)]
    public int Score { get; set; }

    public override int GetHashCode()
    {
        return ID;
    }

    public override string ToString()
    {
        return "ScoreCache : ID = " + ID + ", Level = " + Level + ", Score = " + Score;
    }

    /// <summary>
    /// Two caches with the same ID but different Level or Score are equal, so a HashSet holds only
    /// one of them.
    /// </summary>
    public override bool Equals(object InObj)
    {
        if (InObj == null)
        {
            return false;
        }

        return (InObj is ScoreCache && (InObj as ScoreCache).ID == ID);
    }

    private readonly int hashCode;
}
