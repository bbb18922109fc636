/*
 * Keeps a multiset of ints below 52 so that adding, removing and membership tests take constant
 * time. keyArray[k][0] counts how often k was added, and keyArray[k][1] records where k sits in
 * valueArray, whose first size entries hold each present value once. The first Add of a value
 * appends it; the Remove that drops its count to zero moves the last packed value into the freed
 * slot. GetArray hands out the internal buffer itself, so callers read only up to the returned
 * length.
 */
using System;
using UnityEngine;

/// <summary>
/// 用数组子实现列表
/// </summary>
public class AlgorithmArray
{

    /// <summary>
    /// 数组
    /// </summary>
    private int[][] keyArray;
    private int[] valueArray;

    private int size;
    private int capacity;

    public AlgorithmArray()
    {
        valueArray = new int[52];
        keyArray = new int[52][];
        capacity = 52;
        // Reset allocates every two-int slot in keyArray, so it has to run before any Add or
        // lookup.
        Reset();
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

    /// <summary>
    /// 重置数组为默认值
    /// </summary>
    public void Reset()
    {
        size = 0;
        for (int i = 0; i < capacity; i++)
        {
            // A fresh pair per key zeroes both the count and the stored position, so nothing stale
            // survives a pool reuse.
            keyArray[i] = new int[2];
            valueArray[i] = i;
        }
    }

    /// <summary>
    /// 获取数组
    /// </summary>
    /// <returns></returns>
    public int[] GetArray(out int OutArrayLength)
    {
        OutArrayLength = size;
        return valueArray;
    }

    public void Add(int InKey)
    {
        if (InKey < 0 || InKey >= capacity || size == capacity && keyArray[InKey][0] == 0)
        {
            Debug.LogError("E    Add value index out of Range    E    " + InKey + "    " + size + "    " + capacity);
            return;
        }
        // Only a value's first occurrence takes a slot; repeats just raise its count, so Count is
        // the number of distinct values.
        if (0 == keyArray[InKey][0])
        {
            valueArray[size] = InKey;
            keyArray[InKey][1] = size;
            size++;
        }
        keyArray[InKey][0]++;
    }

    /// <summary>
    /// 移除值
    /// </summary>
    /// <param name="InKey"></param>
    public void Remove(int InKey)
    {
        if (InKey < 0 || InKey >= capacity)
        {
            Debug.LogError("E    Add value index out of Range    E    " + InKey + "    " + size + "    " + capacity);
            return;
        }
        int tmp = keyArray[InKey][0];
        // A key with count zero is ignored, and a count above one is only decremented while the
        // value keeps its slot.
        if (0 < tmp)
        {
            if (1 == tmp)
            {
                // Example: valueArray [5,9,3], removing 5 with count 1 makes size 2, copies 3 into
                // slot 0 and sets keyArray[3][1] to 0, leaving [3,9].
                tmp = keyArray[InKey][1];
                size--;
                if (tmp != size)
                {
                    int tmpValue = valueArray[size];
                    valueArray[tmp] = tmpValue;
                    keyArray[tmpValue][1] = tmp;
                }
            }
            keyArray[InKey][0]--;
        }
    }

    /// <summary>
    /// 切换key
    /// </summary>
    /// <param name="InOldKey"></param>
    /// <param name="InNewKey"></param>
    public void ChangeKey(int InOldKey, int InNewKey)
    {
        if (InOldKey < 0 || InOldKey >= capacity || InNewKey < 0 || InNewKey >= capacity)
        {
            Debug.LogError("E    Add value index out of Range    E    " + InOldKey + "    " + InNewKey + "    " + size + "    " + capacity);
            return;
        }
        // If the old key was added more than once it stays present; the new key is added even when
        // already there, which raises its count.
        Remove(InOldKey);
        Add(InNewKey);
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
            Debug.LogError("E    contains key index out of Range    E    " + InKey);
            return false;
        }
        return 0 != keyArray[InKey][0];
    }

    public int this[int InIndex]
    {
        get
        {
            if (InIndex < 0 || InIndex >= size)
            {
                Debug.LogError("E    Get value index out of Range    E    " + InIndex + "    E    " + ToString());
                return UnityEngine.Random.Range(1, 52);
            }
            return valueArray[InIndex];
        }
    }

    public override string ToString()
    {
        string tmp = "<Length = " + size + ">";
        for (int i = 0; i < size; i++)
        {
            tmp += CardUtility.GetCardStr(valueArray[i]);
        }
        return tmp;
    }
}
