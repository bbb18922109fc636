/*
 * Holds one festival's progress: ID, Levels and State as strings, and IsFinish as an int. It is
 * copied from a saved UserFestival or set from explicit values. Equals and GetHashCode use only
 * ID, so two records for the same festival match whatever their progress.
 */
using Assets.Scripts.Bean;

public class Festival : Framework.DataStruct.Base
{
    public Festival()
    {
    }

    /// <summary>
    /// Copies the saved progress.
    /// </summary>
    public Festival(UserFestival festival)
    {
        ID = festival.ID;
        Levels = festival.Levels;
        State = festival.State;
        IsFinish = festival.IsFinish;
    }

    /// <summary>
    /// Only this constructor fills hashCode; the others leave it 0. Levels and State are stored as
    /// given, unparsed.
    /// </summary>
    public Festival(int InID, string InLevels, string InState, int InIsFinish)
    {
        hashCode = InID;
        ID = InID;
        Levels = InLevels;
        State = InState;
        IsFinish = InIsFinish;
    }

    [Framework.DataStruct.Sync(0)]
    public int ID
    {
        get;
        private set;
    }

    [Framework.DataStruct.Sync(1)]
    public string Levels
    {
        get;
        set;
    }

    [Framework.DataStruct.Sync(2)]
    public string State
    {
        get;
        set;
    }

    [Framework.DataStruct.Sync(3)]
    public int IsFinish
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
        return "Festival : ID = " + ID + ", Levels = " + Levels + ", State = " + State + ", IsFinish = " + IsFinish;
    }

    /// <summary>
    /// Levels, State and IsFinish are ignored; the is test also accepts subclasses.
    /// </summary>
    public override bool Equals(object InObj)
    {
        if (InObj == null)
        {
            return false;
        }

        return InObj is Festival && (InObj as Festival).ID == ID;
    }
}
