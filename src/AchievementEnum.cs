/// <summary>
/// Column indexes follow declaration order, and Max is the column count, so new columns go just
/// before it.
/// </summary>
public enum AchievementEnum
{
    ID,            //ID
    Name,          //成就名
    Type,          //成就类型
    Icon,          //图标
    Des,           //简述
    Comment,       //获得条件
    Progress,      //目标进度
    RewardID,      //奖励
    RewardNum,     //奖励数量
    Max
}
public enum AchievementDataEnum
{
    ID,            //ID
    achiId,        //成就ID
    Count,         //当前进度
    Level,         //当前等级
    Max
}
public enum AchiTypeEnum
{
    ID,              //ID
    Type,             //类型
    Max
}
