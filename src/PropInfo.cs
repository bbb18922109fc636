/// <summary>
/// Holds one prop's integer ID and integer State, set through the constructor or public setters.
/// </summary>
public class PropInfo : Framework.DataStruct.Base
{
    public PropInfo() { }
    public PropInfo(int InID, int InState)
    {
        ID = InID;
        State = InState;
    }
    [Framework.DataStruct.Sync(0)]
    public int ID { get; set; }
    [Framework.DataStruct.Sync(1)]
    public int State { get; set; }
}
