/*
 * Tracks which ints from 0 to capacity−1 are present, using one flag each plus a running count.
 * Unlike AlgorithmArray it keeps no multiplicity, so repeated Add or Remove calls change nothing.
 * Out-of-range keys are logged and ignored.
 */
using System;
using UnityEngine;

/// <summary>
/// 用数组子实现列表
/// </summary>
public class NodeArray
{
    private int[] _array;

    /// <summary>
    /// 数组
    /// </summary>
    private bool[] array;

    private int size;
    private int capacity;

    public NodeArray() : this(52)
    {

    }

    public NodeArray(int InCapacity)
    {
        array = new bool[InCapacity];
        for (int i = 0; i < InCapacity; i++)
        {
            array[i] = false;
        }
        capacity = InCapacity;
        size = 0;
    }

    /// <summary>
    /// 添加值
    /// </summary>
    /// <param name="InKey"></param>
    public void Add(int InKey)
    {
        if (InKey < 0 || InKey >= capacity)
        {
            Debug.LogError("E    Add value index out of Range    E    " + InKey);
            return;
        }
        // The count changes only when a flag actually flips, which keeps Count equal to the number
        // of set flags.
        if (!array[InKey])
        {
            size++;
            array[InKey] = true;
        }
    }

    /// <summary>
    /// 移除值
    /// </summary>
    /// <param name="InKey"></param>
    public void Remove(int InKey)
    {
        if (InKey < 0 || InKey >= capacity)
        {
            Debug.LogError("E    Add value index out of Range    E    " + InKey);
            return;
        }
        if (array[InKey])
        {
            size--;
            array[InKey] = false;
        }
    }

    /// <summary>
    /// 是否包含key
    /// </summary>
    /// <param name="InKey"></param>
    /// <returns></returns>
    public bool ContainsKey(int InKey)
    {
        if (InKey < 0 || InKey >= capacity)
        {
            Debug.LogError("E    Add value index out of Range    E    " + InKey);
            return false;
        }
        return array[InKey];
    }

    /// <summary>
    /// Fills a buffer allocated once and then reused, so each call overwrites what earlier calls
    /// returned; only the first OutLength entries are meaningful. Keys come out in ascending order,
    /// so {40, 2, 7} yields [2, 7, 40] with length 3, and the scan stops once size keys are found.
    /// </summary>
    public int[] GetArray(out int OutLength)
    {
        if (null == _array)
        {
            _array = new int[capacity];
        }
        OutLength = size;
        for (int i = 0, j = 0; i < 52 && j < size; i++)
        {
            if (array[i])
            {
                _array[j++] = i;
            }
        }
        return _array;
    }

    /// <summary>
    /// 重置数组为默认值
    /// </summary>
    public void Reset()
    {
        size = 0;
        for (int i = 0; i < capacity; i++)
        {
            array[i] = false;
        }
    }

    /// <summary>
    /// 现在数组内含有多少元素
    /// </summary>
    public int Count
    {
        get
        {
            return size;
        }
    }
}
