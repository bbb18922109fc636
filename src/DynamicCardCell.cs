/*
 * Serializable per-level settings for dynamic tutorial dealing, edited with Odin Inspector labels.
 * It holds a level id, groups of trigger and end conditions, and three parallel arrays describing
 * when dealing opens. Clone copies every array and Cell rather than sharing them, so edits to the
 * copy leave the source untouched.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using System;

/// <summary>
/// 关卡新手动态发包数据
/// </summary>
[Serializable]
public class DynamicCardCell
{

    public DynamicCardCell Clone()
    {
        DynamicCardCell tmpReturn = new DynamicCardCell();

        tmpReturn.LevelID = LevelID;
        // Clone expects DynamicTrigger, OpenTrigger and each of their elements to be non-null.
        int tmpLength = DynamicTrigger.Length;
        tmpReturn.DynamicTrigger = new Collocate[tmpLength];
        for (int i = 0; i < tmpLength; i++)
        {
            tmpReturn.DynamicTrigger[i] = DynamicTrigger[i].Clone();
        }
        // OpenCpFlag and OpenNum are copied up to OpenTrigger's length, so both must be at least
        // that long; entry i of the three arrays belongs together.
        tmpLength = OpenTrigger.Length;
        tmpReturn.OpenTrigger = new int[tmpLength];
        tmpReturn.OpenCpFlag = new CompareFlag[tmpLength];
        tmpReturn.OpenNum = new int[tmpLength];
        for (int i = 0; i < tmpLength; i++)
        {
            tmpReturn.OpenTrigger[i] = OpenTrigger[i];
            tmpReturn.OpenCpFlag[i] = OpenCpFlag[i];
            tmpReturn.OpenNum[i] = OpenNum[i];
        }

        return tmpReturn;
    }

    /// <summary>
    /// 动态牌创建
    /// </summary>
    [Serializable]
    public class Cell
    {
        /// <summary>
        /// 是否重复做判定
        /// </summary>
        public bool IsRepate;

        /// <summary>
        /// 触发事件
        /// </summary>
        public int TriggerEvent;
        public CompareFlag TriggerCpFlag;
        public int TriggerNum;

        /// <summary>
        /// 结束事件
        /// </summary>
        public int EndEvent;
        public CompareFlag EndCpFlag;
        public int EndNum;

        public Cell Clone()
        {
            return new Cell
            {
                IsRepate = IsRepate,
                TriggerEvent = TriggerEvent,
                TriggerCpFlag = TriggerCpFlag,
                TriggerNum = TriggerNum,
                EndEvent = EndEvent,
                EndCpFlag = EndCpFlag,
                EndNum = EndNum,
            };
        }

        /// <summary>
        /// Lists all seven fields comma-separated in declaration order for logging.
        /// </summary>
        public override string ToString()
        {
            return IsRepate + ", " + TriggerEvent + ", " + TriggerCpFlag + ", " + TriggerNum + ", " + EndEvent + ", " + EndCpFlag + ", " + EndNum;
        }
    }

    /// <summary>
    /// 动态牌整装
    /// </summary>
    [Serializable]
    public class Collocate
    {
        public int Key;

        /// <summary>
        /// 动态牌数组
        /// </summary>
        public Cell[] CellArray;

        public Collocate Clone()
        {
            Collocate tmpReturn = new Collocate();

            tmpReturn.Key = Key;
            // Each Cell is cloned as well, so the copy's cells are separate objects.
            int tmpLength = CellArray.Length;
            tmpReturn.CellArray = new Cell[tmpLength];
            for (int i = 0; i < tmpLength; i++)
            {
                tmpReturn.CellArray[i] = CellArray[i].Clone();
            }
            return tmpReturn;
        }
    }

    [LabelText("关卡ID")]
    public int LevelID;

    [LabelText("动态数据整装数组")]
    public Collocate[] DynamicTrigger;

    /// <summary>
    /// 引导数组
    /// </summary>
    [LabelText("开始发牌触发事件数组")]
    public int[] OpenTrigger;

    [LabelText("开始发牌比较标识数组")]
    public CompareFlag[] OpenCpFlag;

    [LabelText("开始发牌需要比较的数字数组")]
    public int[] OpenNum;
}
