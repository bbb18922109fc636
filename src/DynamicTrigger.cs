/*
 * Decides whether a level's dynamic card behaviour is active, using config cells and counters from
 * the card handle and a stored per-level record. Reset loads or creates the LevelInfo row through
 * DynamicData.Handle and takes a clone of the level's config cell. It then checks the open
 * conditions, which gate everything else. GetTrigger activates each trigger group whose conditions
 * all hold and records it in endEventCollocates. It then calls UpdateTrigger, which ends every
 * active group together once any end condition is met. The constructor runs Reset, so a trigger
 * can be polled right after it is built.
 */
using System.Collections.Generic;
using Framework.SQLite3;
using UnityEngine;

/// <summary>
/// 牌组动态触发器
/// </summary>
public class DynamicTrigger
{
    /// <summary>
    /// Matched against OpenTrigger entries. No, or any value not listed here, keeps the level
    /// closed.
    /// </summary>
    enum OpenEventType
    {
        No = 0,
        Start = 1,
        SuccessTime = 2,
        FailTime = 3,
    }

    /// <summary>
    /// Matched against Cell.TriggerEvent. A value not listed here, including the int.MinValue
    /// written for spent one-shot cells, fails the group.
    /// </summary>
    enum TriggerEventType
    {
        Start = 1,
        FailTime = 2,
        UpperCardCount = 3,
        SubCardCount = 4,
        ContinueFlopTime = 5,
        LeftTime = 6,
        GoldCoastCount = 7,
    }

    /// <summary>
    /// Matched against Cell.EndEvent. An unlisted value leaves isDynamicOn unchanged, so it never
    /// ends a group.
    /// </summary>
    enum EndEventType
    {
        ContinueTime = 1,
        UpperCardCount = 2,
        SubCardCount = 3,
    }

    CardHandle handle;
    int currentLevel;
    /// <summary>
    /// Loaded once through the cardConfig getter and shared by all instances.
    /// </summary>
    static DynamicCardConfig _cardConfig;
    LevelInfo levelInfo;
    DynamicCardCell cardCell;
    /// <summary>
    /// Active trigger groups, keyed by Collocate.Key. GetTrigger skips groups held here, and
    /// UpdateTrigger checks only these for end conditions.
    /// </summary>
    Dictionary<int, DynamicCardCell.Collocate> endEventCollocates;
    /// <summary>
    /// Result of the open check at the last Reset. While false, GetTrigger does nothing and returns
    /// the current isDynamicOn.
    /// </summary>
    bool isDynamicOpen;
    bool isDynamicOn;

    static DynamicCardConfig cardConfig
    {
        get
        {
            if (null == _cardConfig)
            {
                _cardConfig = Resources.Load<DynamicCardConfig>("ConfigData/DynamicCardConfig");
            }
            return _cardConfig;
        }
    }

    public DynamicTrigger(CardHandle InHandle, int InLevel)
    {
        this.handle = InHandle;
        this.currentLevel = InLevel;
        this.Reset();
    }

    public void Reset()
    {
        this.isDynamicOn = false;
        // Covers three cases: table missing (create it and insert a zero-count row), row present
        // (load it), or row missing (insert a zero-count row).
        if (!DynamicData.Handle.TableExists<LevelInfo>())
        {
            // 数据表不存在
            levelInfo = new LevelInfo(currentLevel, 0, 0);
            DynamicData.Handle.CreateTable<LevelInfo>();
            DynamicData.Handle.InsertT<LevelInfo>(levelInfo);
        }
        else if (DynamicData.Handle.DataExistsByID<LevelInfo>(currentLevel))
        {
            // 数据存在
            levelInfo = DynamicData.Handle.SelectTByID<LevelInfo>(currentLevel);
        }
        else
        {
            //数据不存在
            levelInfo = new LevelInfo(currentLevel, 0, 0);
            DynamicData.Handle.InsertT<LevelInfo>(levelInfo);
        }

        cardCell = cardConfig.GetCardCellByID(currentLevel);
        if (null != cardCell)
        {
            // GetTrigger overwrites TriggerEvent on cells reached through cardCell. Each Reset
            // fetches and clones the config cell again.
            cardCell = cardCell.Clone();
        }

        if (null == endEventCollocates)
        {
            endEventCollocates = new Dictionary<int, DynamicCardCell.Collocate>();
        }
        else
        {
            endEventCollocates.Clear();
        }

        // The open entries are ANDed, and the first failure stops the loop. OpenCpFlag and OpenNum
        // are read at the same index, so they must be at least as long as OpenTrigger. An empty
        // OpenTrigger leaves the level open.
        if (null != cardCell && null != cardCell.OpenTrigger)
        {
            bool tmpIsSelected = true;
            for (int i = 0, icnt = cardCell.OpenTrigger.Length; i < icnt; ++i)
            {
                switch (cardCell.OpenTrigger[i])
                {
                    case (int)OpenEventType.No:
                        tmpIsSelected = false;
                        break;
                    case (int)OpenEventType.Start:
                        break;
                    case (int)OpenEventType.SuccessTime:
                        tmpIsSelected = CompareAWithB(levelInfo.SuccessTime, (CompareFlag)cardCell.OpenCpFlag[i], cardCell.OpenNum[i]);
                        break;
                    case (int)OpenEventType.FailTime:
                        tmpIsSelected = CompareAWithB(levelInfo.FailTime, (CompareFlag)cardCell.OpenCpFlag[i], cardCell.OpenNum[i]);
                        break;
                    default:
                        tmpIsSelected = false;
                        break;
                }

                if (!tmpIsSelected)
                {
                    break;
                }
            }

            // Example: OpenTrigger {2}, OpenCpFlag GE, OpenNum 3, with SuccessTime 4. 4 >= 3
            // holds, so the level opens.
            isDynamicOpen = tmpIsSelected;
        }
        else
        {
            this.isDynamicOpen = false;
        }
    }

    /// <summary>
    /// The first cell whose end comparison holds switches the trigger off and clears all active
    /// groups. The immediate return prevents enumerating a cleared dictionary.
    /// </summary>
    public void UpdateTrigger()
    {
        if (this.isDynamicOn)
        {
            foreach (KeyValuePair<int, DynamicCardCell.Collocate> pair in endEventCollocates)
            {
                DynamicCardCell.Cell[] tmpCells = pair.Value.CellArray;
                for (int i = 0, icnt = tmpCells.Length; i < icnt; ++i)
                {
                    switch (tmpCells[i].EndEvent)
                    {
                        case (int)EndEventType.ContinueTime:
                            // The comparison is negated: holding means the group ends. Example:
                            // ContinueTime 5, flag GE, EndNum 5 gives true, so isDynamicOn becomes
                            // false.
                            isDynamicOn = !CompareAWithB(handle.ContinueTime, (CompareFlag)tmpCells[i].EndCpFlag, tmpCells[i].EndNum);
                            break;
                        case (int)EndEventType.UpperCardCount:
                            isDynamicOn = !CompareAWithB(handle.UpperCardCount, (CompareFlag)tmpCells[i].EndCpFlag, tmpCells[i].EndNum);
                            break;
                        case (int)EndEventType.SubCardCount:
                            isDynamicOn = !CompareAWithB(handle.SubCardCount, (CompareFlag)tmpCells[i].EndCpFlag, tmpCells[i].EndNum);
                            break;
                        default:
                            break;
                    }

                    if (!isDynamicOn)
                    {
                        endEventCollocates.Clear();
                        // 当前动态触发动作结束
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Within each inactive group the cell conditions are ANDed. Any group that passes turns the
    /// trigger on, and several groups can activate in one call.
    /// </summary>
    public bool GetTrigger()
    {
        if (this.isDynamicOpen && null != cardCell)
        {
            int tmpTriggerCount = cardCell.DynamicTrigger.Length;
            if (tmpTriggerCount != 0)
            {
                for (int i = 0; i < tmpTriggerCount; ++i)
                {
                    // Skipping active groups also keeps the Add below from hitting an existing
                    // key.
                    if (endEventCollocates.ContainsKey(cardCell.DynamicTrigger[i].Key))
                    {
                        continue;
                    }

                    DynamicCardCell.Cell[] tmpCells = cardCell.DynamicTrigger[i].CellArray;
                    int tmpCellCnt = tmpCells.Length;
                    bool tmpIsSelected = true;
                    for (int j = 0; j < tmpCellCnt; ++j)
                    {
                        switch (tmpCells[j].TriggerEvent)
                        {
                            case (int)TriggerEventType.Start:
                                break;
                            case (int)TriggerEventType.FailTime:
                                // FailTime comes from the stored level record, not from the live
                                // handle.
                                tmpIsSelected = CompareAWithB(levelInfo.FailTime, (CompareFlag)tmpCells[j].TriggerCpFlag, tmpCells[j].TriggerNum);
                                break;
                            case (int)TriggerEventType.UpperCardCount:
                                tmpIsSelected = CompareAWithB(handle.UpperCardCount, (CompareFlag)tmpCells[j].TriggerCpFlag, tmpCells[j].TriggerNum);
                                break;
                            case (int)TriggerEventType.SubCardCount:
                                tmpIsSelected = CompareAWithB(handle.SubCardCount, (CompareFlag)tmpCells[j].TriggerCpFlag, tmpCells[j].TriggerNum);
                                break;
                            case (int)TriggerEventType.ContinueFlopTime:
                                tmpIsSelected = CompareAWithB(handle.ContinueFlopTime, (CompareFlag)tmpCells[j].TriggerCpFlag, tmpCells[j].TriggerNum);
                                break;
                            case (int)TriggerEventType.LeftTime:
                                tmpIsSelected = CompareAWithB(handle.LeftTime, (CompareFlag)tmpCells[j].TriggerCpFlag, tmpCells[j].TriggerNum);
                                break;
                            case (int)TriggerEventType.GoldCoastCount:
                                tmpIsSelected = CompareAWithB(handle.GoldCoastCount, (CompareFlag)tmpCells[j].TriggerCpFlag, tmpCells[j].TriggerNum);
                                break;
                            default:
                                tmpIsSelected = false;
                                break;
                        }

                        if (!tmpIsSelected)
                        {
                            break;
                        }
                    }

                    if (tmpIsSelected)
                    {
                        isDynamicOn = true;
                        // A non-repeating cell gets TriggerEvent set to int.MinValue, which falls
                        // to default and fails. After its group ends, it cannot activate again
                        // until Reset reclones the config cell.
                        for (int j = 0; j < tmpCellCnt; ++j)
                        {
                            if (!tmpCells[j].IsRepate)
                            {
                                tmpCells[j].TriggerEvent = int.MinValue;
                            }
                        }
                        endEventCollocates.Add(cardCell.DynamicTrigger[i].Key, cardCell.DynamicTrigger[i]);
                    }
                }
            }

            // try to update dynamic trigger        
            this.UpdateTrigger();
        }

        return this.isDynamicOn;
    }


    /// <summary>
    /// An unknown flag returns false. That fails open and trigger checks, but because end checks
    /// negate the result, it keeps a group active.
    /// </summary>
    bool CompareAWithB(int InA, CompareFlag InFlag, int InB)
    {
        switch (InFlag)
        {
            case CompareFlag.L:
                return InA < InB;
            case CompareFlag.LE:
                return InA <= InB;
            case CompareFlag.E:
                return InA == InB;
            case CompareFlag.G:
                return InA > InB;
            case CompareFlag.GE:
                return InA >= InB;
            default:
                return false;
        }
    }
}
