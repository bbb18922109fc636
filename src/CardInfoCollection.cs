/*
 * ScriptableObject holding a whole card layout: the per-card CardInfo records, the DealCards int
 * array and three index or count fields. Clone creates a fresh instance and deep-copies each
 * CardInfo through CardInfo.Clone. It then copies DealCards element by element, so the copy shares
 * no arrays or records with the source.
 */
using System;
using UnityEngine;

// 卡牌布局样式信息集合
public class CardInfoCollection : ScriptableObject {
    public CardInfo[] CardInfos;

    public int[] DealCards;

    public int FrontCardCount;

    public int SubHeadIndex;

    public int MainCardInfoIndex;

    public CardInfoCollection() {
    }


    //clone 方法
    public CardInfoCollection Clone() {
        CardInfoCollection dst = ScriptableObject.CreateInstance<CardInfoCollection>();

        // cardInfos
        {
            dst.SubHeadIndex = SubHeadIndex;
            dst.MainCardInfoIndex = MainCardInfoIndex;
            dst.FrontCardCount = FrontCardCount;

            // CardInfos, each of its elements, and DealCards must be non-null before cloning; an
            // empty array gives an empty copy.
            int len = CardInfos.Length;
            dst.CardInfos = new CardInfo[len];
            for( int i = 0; i < len; ++i ) {
                dst.CardInfos[i] = CardInfos[i].Clone();
            }
        }

        // dealCards
        {
            int len = DealCards.Length;
            dst.DealCards = new int[len];
            Array.Copy( DealCards, dst.DealCards, len );
        }

        return dst;
    }
}
