/*
 * Static helpers for a card game: value labels, match rules by value and by card type, mapping of
 * id strings to card front prefabs, and cubic Bezier paths for card flight. Each path builder
 * samples CalculateThirdOrderBezierPoint at t = 0, 1/n, ..., (n-1)/n, filters samples by screen
 * region for some animations, and appends the exact end point. A DOTween extension rotates a
 * transform around Y alone.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public static class CardUtility
{
    /// <summary>
    /// Turns 1, 11, 12 and 13 into A, J, Q and K; any other value, including 0 or negatives, is
    /// printed as a number.
    /// </summary>
    public static string ConvertCardNum(int InCard)
    {
        switch (InCard)
        {
            case 1:
                {
                    return "A";
                }
            case 11:
                {
                    return "J";
                }
            case 12:
                {
                    return "Q";
                }
            case 13:
                {
                    return "K";
                }
            default:
                {
                    return InCard.ToString();
                }
        }
    }

    /// <summary>
    /// Matches values one apart, with the ends wrapping: 1 and 13 differ by 12 and match, while 5
    /// and 7 do not.
    /// </summary>
    public static bool IsMatch(int InCard1, int InCard2)
    {
        int difference = Mathf.Abs(InCard1 - InCard2);
        return 1 == difference || 12 == difference;
    }

    public static bool IsMatch(CardType InType1, CardType InType2)
    {
        // An almighty card matches only a Normal card, in either argument order.
        if (InType1 == CardType.AlmightyCard && CardType.Normal == InType2
        || CardType.Normal == InType1 && CardType.AlmightyCard == InType2)
            return true;
        // Front and back elimination types match only each other, in either order; any other pair,
        // including two equal types, is no match.
        if (CardType.MatchFrontElimination == InType1 && CardType.MatchBackElimination == InType2
        || CardType.MatchBackElimination == InType1 && CardType.MatchFrontElimination == InType2)
            return true;
        if (CardType.SecondMatchFrontElimination == InType1 && CardType.SecondMatchBackElimination == InType2
        || CardType.SecondMatchBackElimination == InType1 && CardType.SecondMatchFrontElimination == InType2)
            return true;
        return false;
    }

    /// <summary>
    /// Ids not listed fall back to Card_Front_1, so any id still yields a front type.
    /// </summary>
    public static ObjectType ConvertIdToObjectType(string InId)
    {
        switch (InId)
        {
            case "20500001":
                {
                    return ObjectType.Card_Front_1;
                }
            case "20500002":
                {
                    return ObjectType.Card_Front_2;
                }
            case "20500003":
                {
                    return ObjectType.Card_Front_3;
                }
            case "20500004":
                {
                    return ObjectType.Card_Front_4;
                }
            case "20510005":
                {
                    return ObjectType.Card_Front_7;
                }
            case "20510006":
                {
                    return ObjectType.Card_Front_8;
                }
            default:
                {
                    return ObjectType.Card_Front_1;
                }
        }
    }

    /// <summary>
    /// Builds a Resources path from the enum name, such as Prefab/Card/Card_Front_1.
    /// </summary>
    public static string GetFrontCardPath(ObjectType InType)
    {
        return "Prefab/Card/" + InType;
    }

    /// <summary>
    /// Builds control points for a curve entering from x = -1100 and ending at InEndPos. Both
    /// branches set the start y to 1080 - y, so an end y of 200 gives a start y of 880.
    /// </summary>
    private static Vector3[] CalcutePos(Vector3 InEndPos)
    {
        Vector3 curveStart = InEndPos;
        curveStart.y += InEndPos.y > 0 ? 2 * (540 - InEndPos.y) : 1080 - 2 * InEndPos.y;
        curveStart.x = -1100;
        Vector3 control1 = new Vector3(-1100, 540, 0);
        Vector3 control2 = InEndPos;
        control2.x = -1100;
        return new Vector3[]{curveStart, control1, control2, InEndPos};
    }

    //new pkpy动画
    public static Vector3[] CalculateThirdOrderBezierPathCardNew(Vector3 InPos, int InPartCount = 20)
    {
        // The path opens at the fixed point (-1200, 480).
        List<Vector3> path_list = new List<Vector3>(InPartCount);
        Vector3[] tmpPos = CalcutePos(InPos);
        path_list.Add(new Vector3(-1200, 480, 0));
        for (int i = 0; i < InPartCount; ++i)
        {
            Vector3 pos = CalculateThirdOrderBezierPoint(i / (InPartCount * 1f), tmpPos[0], tmpPos[1], tmpPos[2], tmpPos[3]);
            // Only samples right of -1100 and below 480 are kept, dropping the part of the curve
            // beyond the fixed opening point.
            if (pos.x > -1100 && pos.y < 480)
            {
                path_list.Add(pos);
            }
        }
        // t never reaches 1 in the loop, so the exact end point is appended.
        path_list.Add(tmpPos[3]);
        return path_list.ToArray();
    }

    //兼容没有手牌的pkpy动画
    public static Vector3[] CalculateThirdOrderBezierPathCard(int InPartCount = 20, params Vector3[] InPos)
    {
        // Same as CalculateThirdOrderBezierPathCardNew but with caller-given control points; InPos
        // needs at least four entries.
        List<Vector3> path_list = new List<Vector3>(InPartCount);
        path_list.Add(new Vector3(-1200, 480, 0));
        for (int i = 0; i < InPartCount; ++i)
        {
            Vector3 pos = CalculateThirdOrderBezierPoint(i / (InPartCount * 1f), InPos[0], InPos[1], InPos[2], InPos[3]);
            if (pos.x > -1100 && pos.y < 480)
            {
                path_list.Add(pos);
            }
        }
        path_list.Add(InPos[3]);
        return path_list.ToArray();
    }

    //移动卡牌
    public static Vector3[] CalculateThirdOrderBezierPath(int InPartCount = 20, params Vector3[] InPos)
    {
        List<Vector3> path_list = new List<Vector3>(InPartCount);
        for (int i = 0; i < InPartCount; ++i)
        {
            Vector3 pos = CalculateThirdOrderBezierPoint(i / (InPartCount * 1f), InPos[0], InPos[1], InPos[2], InPos[3]);
            // Only samples above y = 300 are kept ahead of the exact end point.
            if (pos.y > 300)
            {
                path_list.Add(pos);
            }
        }
        path_list.Add(InPos[3]);
        return path_list.ToArray();
    }
    //奖励卡动画
    public static Vector3[] CalculateThirdOrderBezierRewardPath(int InPartCount = 20, params Vector3[] InPos)
    {
        // Keeps every sample with no filtering, bracketed by the start and end points.
        List<Vector3> path_list = new List<Vector3>(InPartCount);
        path_list.Add(InPos[0]);
        for (int i = 0; i < InPartCount; ++i)
        {
            Vector3 pos = CalculateThirdOrderBezierPoint(i / (InPartCount * 1f), InPos[0], InPos[1], InPos[2], InPos[3]);
            path_list.Add(pos);
        }
        path_list.Add(InPos[3]);
        return path_list.ToArray();
    }

    public static Vector3 CalculateThirdOrderBezierPoint(float InT, Vector3 InPos1, Vector3 InPos2, Vector3 InPos3, Vector3 InPos4)
    {
        // Bernstein form of the cubic: t = 0 gives InPos1, t = 1 gives InPos4, and t = 0.5 weights
        // the points 1/8, 3/8, 3/8, 1/8.
        float tSquare = InT * InT;
        float tCubic = InT * tSquare;

        float inverseT = 1.0f - InT;
        float inverseTSquare = inverseT * inverseT;
        float inverseTCubic = inverseTSquare * inverseT;

        return inverseTCubic * InPos1
               + 3.0f * InT * inverseTSquare * InPos2
               + 3.0f * tSquare * inverseT * InPos3
               + tCubic * InPos4;
    }

    public static Tweener DORotateY(this Transform target, float InEndValue, float duration)
    {
        // The start angles are read once; the tween writes y only, so x and z stay at their
        // starting values.
        Vector3 x0 = target.localEulerAngles;
        return DOTween.To(() => x0.y, delegate(float y)
        {
            x0.y = y;
            target.localRotation = Quaternion.Euler(x0);
        }, InEndValue, duration);
    }

    public static string GetCardStr(int InCard)
    {
        // Suit is InCard / 13 and rank is InCard % 13 + 1, so 27 gives the CardSuit with value 2
        // and rank 2.
        return "<" + InCard + "><" + (CardSuit)(InCard / 13) + ", " + ((InCard % 13) + 1) + ">";
    }
}
