/*
 * Serializable layout record for one card: visibility, card type, level, local transform, sibling
 * order and two lists of indexes into other cards' records. Three constructors build a record from
 * explicit values, from another record, or from another record's transform with a new visibility
 * and type. All three leave Level at its default of 0 and both index lists null. Clone is the only
 * path that carries Level and the index lists across.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Framework.Tools;

[Serializable]
public class CardInfo {
    /// <summary>
    /// 是否显示
    /// </summary>
    public bool IsShow;
    
    /// <summary>
    /// 卡牌类型
    /// </summary>
    public CardType Type;

    /// <summary>
    /// 层级
    /// </summary>
    public int Level;

    /// <summary>
    /// 局部坐标
    /// </summary>
    public Vector3 LocalPosition;

    /// <summary>
    /// 局部旋转
    /// </summary>
    public Quaternion LocalRotation;

    /// <summary>
    /// 局部缩放
    /// </summary>
    public Vector3 LocalScale;

    /// <summary>
    /// 同级渲染顺序
    /// </summary>
    public int SiblingIndex;

    /// <summary>
    /// 子节点下标集合
    /// </summary>
    public List<int> UpperNodes;

    /// <summary>
    /// 父节点下标集合
    /// </summary>
    public List<int> SubNodes;

    public CardInfo(bool InIsShow,
        CardType InType,
        Vector3 InLocalPos,
        Quaternion InLocalRotation,
        Vector3 InLocalScale,
        int InSiblingIndex) {
        IsShow = InIsShow;
        Type = InType;
        LocalPosition = InLocalPos;
        LocalRotation = InLocalRotation;
        LocalScale = InLocalScale;
        SiblingIndex = InSiblingIndex;
        UpperNodes = null;
        SubNodes = null;
    }
    /// <summary>
    /// Copies visibility, type and transform only. The new record has Level 0 and null lists, so
    /// callers needing the full record use Clone.
    /// </summary>
    public CardInfo(CardInfo InInfo) {
        IsShow = InInfo.IsShow;
        Type = InInfo.Type;
        LocalPosition = InInfo.LocalPosition;
        LocalRotation = InInfo.LocalRotation;
        LocalScale = InInfo.LocalScale;
        SiblingIndex = InInfo.SiblingIndex;
        UpperNodes = null;
        SubNodes = null;
    }
    /// <summary>
    /// Takes position, rotation, scale and sibling order from InInfo but uses the given visibility
    /// and type, so a card can change kind while keeping its place.
    /// </summary>
    public CardInfo(bool InIsShow,CardType InType, CardInfo InInfo) {
        IsShow = InIsShow;
        Type = InType;
        LocalPosition = InInfo.LocalPosition;
        LocalRotation = InInfo.LocalRotation;
        LocalScale = InInfo.LocalScale;
        SiblingIndex = InInfo.SiblingIndex;
        UpperNodes = null;
        SubNodes = null;
    }
    //clone 方法
    public CardInfo Clone() {
        // The object initializer runs after the constructor, so Level and the cloned lists
        // overwrite the defaults the constructor sets.
        CardInfo dst = new CardInfo(IsShow, Type, LocalPosition, LocalRotation, LocalScale,SiblingIndex) {
            //扩大可修改内容,则对应代码也要适配
            Level = this.Level,
            UpperNodes = Framework.Tools.Utility.CloneListSerializable(this.UpperNodes),
            SubNodes = Framework.Tools.Utility.CloneListSerializable(this.SubNodes),
        };
        return dst;
    }
    public override string ToString(){
        // A null list prints as a count of 0, so a record from any constructor can be printed.
        return "Info : " + Type + ", " + LocalPosition + ", " + LocalRotation + ", " + LocalScale + ", " + IsShow + ", " + SiblingIndex + ", " + Level + "->" + (UpperNodes == null ? 0 : UpperNodes.Count) + "->" + (SubNodes == null ? 0 : SubNodes.Count);
    }
}
