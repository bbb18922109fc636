public enum AddTimePsbEnum
{
    /// <summary>
    /// Max counts the columns, and inserting a member shifts every later index.
    /// </summary>
    ID,             //ID
    AddTime,        //加时
    Possibility,    //可能性
    Max
}
