/*
 * Holds one cached log entry, an integer ID with string JSON data, update time and action, and
 * compares and hashes it by ID alone.
 */
using System;
using Framework.DataStruct;

public class LogCache : Base
{
    public LogCache() { }
    /// <summary>
    /// All three strings are stored as given, so null values pass through, and ToString then shows
    /// them as empty.
    /// </summary>
    public LogCache(int InID, string InJsonData, string InUpdateTime, string InAction)
    {
        hashCode = InID;

        ID = InID;
        JsonData = InJsonData;
        UpdateTime = InUpdateTime;
        Action = InAction;
    }
    [Sync(0)]
    public int ID { get; private set; }
    [Sync(1)]
    public string JsonData { get; set; }
    [Sync(2)]
    public string UpdateTime { get; set; }
    [Sync(3)]
    public string Action { get; set; }

    public override int GetHashCode()
    {
        return ID;
    }

    public override string ToString()
    {
        return "LogCache : ID = " + ID + ", JsonData = " + JsonData +
               ", UpdateTime = " + UpdateTime + ", Action = " + Action;
    }

    /// <summary>
    /// Equality ignores the three strings; only ID counts.
    /// </summary>
    public override bool Equals(object InObj)
    {
        if (InObj == null)
        {
            return false;
        }

        return (InObj is LogCache && (InObj as LogCache).ID == ID);
    }

    private readonly int hashCode;
}
