/// <summary>
/// Holds per-level results: fail and success values and three integer selection flags for props at
/// indexes 0 to 2. The constructors chain, each one adding fields to the one before it.
/// GetPropSelectState and SetPropSelectState map an index onto those three flags. No ID-based
/// Equals is defined here, so Compare does the field-by-field check.
/// </summary>
public class LevelInfo : Framework.DataStruct.Base
{
    public LevelInfo() { }
    public LevelInfo(int InID)
    {
        ID = InID;
    }
    public LevelInfo(int InID, int InFailTime, int InSuccessTime) : this(InID)
    {
        FailTime = InFailTime;
        SuccessTime = InSuccessTime;
    }
    public LevelInfo(int InID, int InFailTime, int InSuccessTime, int InIsProp0Selected, int InIsProp1Selected, int InIsProp2Selected) :
        this(InID, InFailTime, InSuccessTime)
    {
        IsProp0Selected = InIsProp0Selected;
        IsProp1Selected = InIsProp1Selected;
        IsProp2Selected = InIsProp2Selected;
    }

    [Framework.DataStruct.Sync(0)]
    public int ID { get; set; }
    [Framework.DataStruct.Sync(1)]
    public int FailTime { get; set; }
    [Framework.DataStruct.Sync(2)]
    public int SuccessTime { get; set; }
    [Framework.DataStruct.Sync(3)]
    public int IsProp0Selected { get; set; }
    [Framework.DataStruct.Sync(4)]
    public int IsProp1Selected { get; set; }
    [Framework.DataStruct.Sync(5)]
    public int IsProp2Selected { get; set; }

    /// <summary>
    /// Indexes outside 0 to 2 return 0, which looks the same as a flag stored as 0.
    /// </summary>
    public int GetPropSelectState(int InIndex)
    {
        switch (InIndex)
        {
            case 0:
                return IsProp0Selected;

            case 1:
                return IsProp1Selected;

            case 2:
                return IsProp2Selected;

            default:
                return 0;
        }
    }

    /// <summary>
    /// Indexes outside 0 to 2 are ignored without error.
    /// </summary>
    public void SetPropSelectState(int InIndex, int InValue)
    {
        switch (InIndex)
        {
            case 0:
                IsProp0Selected = InValue;
                break;

            case 1:
                IsProp1Selected = InValue;
                break;

            case 2:
                IsProp2Selected = InValue;
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// True only when all six fields match; a null argument throws NullReferenceException.
    /// </summary>
    public bool Compare(LevelInfo InInfo)
    {
        return ID == InInfo.ID && SuccessTime == InInfo.SuccessTime && FailTime == InInfo.FailTime &&
                      IsProp0Selected == InInfo.IsProp0Selected && IsProp1Selected == InInfo.IsProp1Selected && IsProp2Selected == InInfo.IsProp2Selected;
    }

    /// <summary>
    /// SuccessTime comes before FailTime here, the reverse of constructor order: new LevelInfo(5,
    /// 2, 1) prints "5, 1, 2, 0, 0, 0".
    /// </summary>
    public override string ToString()
    {
        return ID + ", " + SuccessTime + ", " + FailTime + ", " + IsProp0Selected + ", " + IsProp1Selected + ", " + IsProp2Selected;
    }
}
