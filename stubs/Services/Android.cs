// Stands in for Unity's Android bridge: a device on which no other app is installed.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            ClassName = className;
        }

        public string ClassName { get; private set; }

        /// <summary>
        /// An object-valued call answers a blank object, except a launch-intent lookup, which
        /// answers null because no other app is installed. Other values are the type's default.
        /// </summary>
        public T Call<T>(string methodName, params object[] args)
        {
            if (typeof(T) == typeof(AndroidJavaObject) && methodName != "getLaunchIntentForPackage")
            {
                return (T)(object)new AndroidJavaObject(methodName);
            }
            return default(T);
        }

        public void Call(string methodName, params object[] args)
        {
        }

        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(fieldName);
            }
            return default(T);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
