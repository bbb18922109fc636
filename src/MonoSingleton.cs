/*
 * Generic singleton base for components, reached through the static Instance. A getter call with
 * no cached instance first searches the scene for a T. If none exists, it builds a GameObject
 * named after T as a child of a shared root that persists across scene loads. Awake and OnEnable
 * re-register the component, and OnDisable clears the cache so the next access searches again.
 */
using UnityEngine;

public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private const string NAME = "MonoSingleton";

    private static T instance;

    public static T Instance
    {
        get
        {
            if (null == instance)
            {
                instance = FindObjectOfType<T>();
                if (null == instance)
                {
                    // Every singleton type shares the one root object with this name, so the root
                    // is only created and marked DontDestroyOnLoad once.
                    GameObject singleton = GameObject.Find(NAME);
                    if (null == singleton)
                    {
                        singleton = new GameObject(NAME);
                        DontDestroyOnLoad(singleton);
                    }
                    instance = UGUITools.AddChild(new GameObject(typeof(T).Name), singleton.transform).AddComponent<T>();
                }
            }
            return instance;
        }
    }

    protected virtual void Awake()
    {
        instance = this as T;
    }

    protected virtual void OnEnable()
    {
        instance = this as T;
    }

    /// <summary>
    /// Clears the static reference even when a different instance is the one being disabled.
    /// </summary>
    protected virtual void OnDisable()
    {
        if (null != instance)
        {
            instance = null;
        }
    }
}
