namespace Framework.DataStruct
{
    /// <summary>
    /// Base of every row class that SQLite3Handle reads and writes. A row class names its table
    /// (the class name) and its columns (the properties marked with [Sync(n)], or, without any
    /// mark, its public properties); the column at index 0 is the row's ID.
    /// </summary>
    public abstract class Base
    {
    }
}
