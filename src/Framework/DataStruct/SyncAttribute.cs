using System;

namespace Framework.DataStruct
{
    /// <summary>
    /// Marks a property of a row class as the table column at the given index. The column takes
    /// the property's name; the index gives the column order used when a table is created or a
    /// row is inserted.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class SyncAttribute : Attribute
    {
        public SyncAttribute(int InIndex)
        {
            SyncIndex = InIndex;
        }

        public int SyncIndex { get; private set; }
    }
}
