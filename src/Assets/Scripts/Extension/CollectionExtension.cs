using System.Collections.Generic;

namespace Assets.Scripts.Extension
{
    /// <summary>
    /// Small helpers over collections for the data layer.
    /// </summary>
    public static class CollectionExtension
    {
        /// <summary>
        /// True when the list is null or holds nothing.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this List<T> InList)
        {
            return InList == null || InList.Count == 0;
        }
    }
}
