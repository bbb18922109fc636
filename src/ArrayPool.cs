/*
 * Lazily creates one shared pool per element type and recycles objects through a queue. Get
 * dequeues a stored object or builds a new one, then runs the optional init action; Back runs the
 * optional back action and enqueues the object, ignoring null.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Framework.Tools;

public class ArrayPool<T> where T : class, new()
{
    private static ArrayPool<T> instance;
    public static ArrayPool<T> Instance
    {
        get
        {
            if (null == instance)
            {
                instance = new ArrayPool<T>();
            }
            return instance;
        }
    }

    private Queue<T> pool;
    private Action<T> onInitAction,
        onBackAction;

    public ArrayPool()
    {
        // Ten is only a starting capacity; the queue grows as more objects are returned, so the
        // pool has no upper bound.
        pool = new Queue<T>(10);
    }

    public void SetInitAction(Action<T> InOnInitAction)
    {
        onInitAction = InOnInitAction;
    }

    public void SetBackAction(Action<T> InOnBackAction)
    {
        onBackAction = InOnBackAction;
    }

    public T Get()
    {
        var tmpGet = 0 < pool.Count ? pool.Dequeue() : new T();
        if (null != onInitAction)
        {
            onInitAction(tmpGet);
        }
        return tmpGet;
    }

    public void Back(T InT)
    {
        if (null != InT)
        {
            if (null != onBackAction)
            {
                onBackAction(InT);
            }
            pool.Enqueue(InT);
        }
    }
}
