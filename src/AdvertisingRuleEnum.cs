public enum AdvertisingRuleEnum
{
    /// <summary>
    /// Each member's value is its position, so Max, at 8, gives the column count.
    /// </summary>
    ID,                 //ID
    PlayAds,            //每次播放广告数
    StageAdsTime,       //关卡播放广告次数
    DayAdsTime,         //每天播放广告次数
    DayAds,             //每天播放广告
    StageAdsID,         //关卡ID
    ContinuousAdsTime,  //连续播放广告屏数
    SpacingTime,        //间隔次数
    Max
}
public enum AdvertisingUserEnum
{
    ID,                 //ID
    Pay,                //充值
    /// <summary>
    /// TotalPayMin and TotalPayMax are the two ends of one total-spending range.
    /// </summary>
    TotalPayMin,        //总真钱-起始值
    TotalPayMax,        //总真钱-截止位置
    LoginDays,          //登录天数
    LoginProportion,    //登录天数占比
    LastPaid,           //上次充值
    PaidFrequency,      //充值频率
    DayCostGold,        //本日消费
    ContinuousLogin,    //连续登录
    TotalLogin,         //总登录
    StageCostGold,      //本关消费
    RuleID,             //规则ID
    Max
}
