using System.Collections.Generic;

namespace Assets.Scripts.Data.BeanMap
{
    /// <summary>
    /// A JSON list wrapper, {"target":[...]}, for JsonUtility, which cannot read a bare array.
    /// </summary>
    public class Serialization<T>
    {
        public List<T> target;

        public Serialization()
        {
        }

        public Serialization(List<T> InTarget)
        {
            target = InTarget;
        }

        public List<T> ToList()
        {
            return target;
        }
    }
}
