using System.Collections.Generic;

namespace Assets.Scripts.Data.BeanMap
{
    /// <summary>
    /// One day of the login reward cycle as JSON gives it.
    /// </summary>
    public class DailyLoginMap
    {
        public int id;
        public int ItemID;
        public string ItemName;
        public int ItemNum;
    }

    /// <summary>
    /// A mail as JSON gives it; item ids and counts are '|' separated text.
    /// </summary>
    public class EmailMap
    {
        public string Name;
        public string Description;
        public string ItemID;
        public string ItemNum;
        public string SendTime;
        public string ReceiveTime;
    }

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
