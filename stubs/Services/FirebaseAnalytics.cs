// Stands in for Firebase Analytics: each call writes one log line and does nothing else.
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        /// <summary>
        /// Only a string value is taken here. The real Parameter also has constructors for long and
        /// double values.
        /// </summary>
        public Parameter(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public string Value { get; private set; }
    }

    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            string text = name;
            foreach (Parameter p in parameters)
            {
                text += " " + p.Name + "=" + p.Value;
            }
            Debug.Log("FirebaseAnalytics: " + text);
        }

        public static void SetUserId(string userId)
        {
            Debug.Log("FirebaseAnalytics: user " + userId);
        }
    }
}
