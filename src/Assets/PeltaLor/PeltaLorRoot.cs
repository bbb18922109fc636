using UnityEngine;

namespace Assets.PeltaLor
{
    /// <summary>
    /// The "PeltaLor" object that carries the service components across scenes. A component that
    /// is asked for and missing is added, and a missing object is created and kept.
    /// </summary>
    public static class PeltaLorRoot
    {
        public const string Name = "PeltaLor";

        public static T Get<T>() where T : Component
        {
            GameObject root = GameObject.Find(Name);
            if (root == null)
            {
                root = new GameObject(Name);
                Object.DontDestroyOnLoad(root);
            }
            T component = root.GetComponent<T>();
            if (component == null)
            {
                component = root.AddComponent<T>();
            }
            return component;
        }
    }
}
