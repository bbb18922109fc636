public enum BottomPropTriggerEnum
{
    /// <summary>
    /// Max is 3, the column count, and it must stay last.
    /// </summary>
    ID,             //ID
    UpCardCount,    //上层牌数
    SubCardCount,   //中层牌数
    Max
}
