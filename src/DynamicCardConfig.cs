/*
 * Keeps the per-level card cells as a serialized array and answers lookups by level ID through a
 * dictionary built on the first call, returning null for an unknown level.
 */
using System.Collections.Generic;
using UnityEngine;

public class DynamicCardConfig : ScriptableObject
{
    public DynamicCardCell[] DynamicCardArray;
    Dictionary<int, DynamicCardCell> dynamicCardDict;

    public DynamicCardCell GetCardCellByID(int InLevelID)
    {
        if (null == dynamicCardDict)
        {
            dynamicCardDict = new Dictionary<int, DynamicCardCell>();

            for (int i = 0, icnt = DynamicCardArray.Length; i < icnt; ++i)
            {
                // Add throws if two cells share a LevelID. Once built, the dictionary is not
                // rebuilt, so later changes to the array are not seen.
                dynamicCardDict.Add(DynamicCardArray[i].LevelID, DynamicCardArray[i]);
            }
        }

        DynamicCardCell tmpRtnCell = null;
        if (dynamicCardDict.TryGetValue(InLevelID, out tmpRtnCell))
        {
            return tmpRtnCell;
        }
        return null;
    }
}
