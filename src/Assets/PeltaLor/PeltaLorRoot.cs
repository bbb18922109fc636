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

    /// <summary>
    /// A service component that lives on the PeltaLor object, one for the run: Instance finds it
    /// there or adds it.
    /// </summary>
    public abstract class PeltaLorComponent<T> : MonoBehaviour where T : PeltaLorComponent<T>
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = PeltaLorRoot.Get<T>();
                }
                return instance;
            }
        }

        protected virtual void Awake()
        {
            if (instance == null)
            {
                instance = (T)this;
            }
        }

        protected virtual void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
