public enum AudioName
{
    /// <summary>
    /// The number at the start of each trailing comment equals the member's implicit value, from 00
    /// for BTNClick to 58 for Dailyreward. Keep this order and add new sounds at the end, since
    /// moving a member changes the value of every one after it.
    /// </summary>
    BTNClick,          //00Fantasy_BTNClick
    PanelOpen,         //01Fantasy_PanelOpen
    PanelClose,        //02Fantasy_PanelClose
    PlanetClick,       //03Fantasy_PlanetClick
    LevelClick,        ////04Fantasy_LevelClick
    MainBGM,           //05Fantasy_MainBGM
    LvBGM1,            //06Fantasy_LvBGM1
    LvBGM2,            //07Fantasy_LvBGM2
    CoinsBuyBTN,       //08Fantasy_CoinsBuyBTN
    CoinsCollect,      //09Fantasy_CoinsCollect
    EnergyBuyBTN,      //10Fantasy_EnergyBuyBTN
    EnergyCollect,     //11Fantasy_EnergyCollect
    Congratulations,   //12Fantasy_Congratulations
    RandomRemove,      //13Fantasy_RandomRemove
    PlanetAppear,      //14Fantasy_PlanetAppear
    SceneChange,       //15Fantasy_SceneChange
    ToolSelect,        //16Fantasy_ToolSelect
    JellyAppear,       //17Fantasy_JellyAppear
    JellyRemove,       //18Fantasy_JellyRemove
    CandyRemove,       //19Fantasy_CandyRemove
    CheeseMonsterRemove,//20Fantasy_CheeseMonsterRemove
    CanNotRemove,      //21Fantasy_CanNotRemove
    PointScroll,       //22Fantasy_PointScroll
    Failure,            //23Fantasy_Failure
    Star1,              //24Fantasy_Star1
    Star2,              //25Fantasy_Star2
    Star3,              //26Fantasy_Star3
    TabClick,              //27Fantasy_TabClick
    /// <summary>
    /// Streaks1 to Streaks10 are consecutive, 28 to 37, and Ball1 to Ball5 are likewise 50 to 54.
    /// </summary>
    Streaks1,              //28Fantasy_Streaks1
    Streaks2,              //29Fantasy_Streaks2
    Streaks3,              //30Fantasy_Streaks3
    Streaks4,              //31Fantasy_Streaks4
    Streaks5,              //32Fantasy_Streaks5
    Streaks6,              //33Fantasy_Streaks6
    Streaks7,              //34Fantasy_Streaks7
    Streaks8,              //35Fantasy_Streaks8
    Streaks9,              //36Fantasy_Streaks9
    Streaks10,              //37Fantasy_Streaks10
    CardFlip,              //38Fantasy_CardFlip
    SpecialCardAppear,              //39Fantasy_SpecialCardAppear
    Shuffle,              //40Fantasy_Shuffle
    FolderBTN,              //41Fantasy_FolderBTN
    EmailPage,              //42Fantasy_EmailPage
    Play,              //43Fantasy_Play
    Gain,              //44Fantasy_Gain
    Switch,              //45Fantasy_Switch
    LaserGun,              //46Fantasy_LaserGun
    TimeFreezer,              //47Fantasy_TimeFreezer
    Knife,              //48Fantasy_Knife
    JellyHit,              //49Fantasy_JellyHit
    Ball1,              //50Fantasy_Ball1
    Ball2,              //51Fantasy_Ball2
    Ball3,              //52Fantasy_Ball3
    Ball4,              //53Fantasy_Ball4
    Ball5,              //54Fantasy_Ball5
    Score,              //55Fantasy_Score
    Addtime,              //56Fantasy_Addtime
    Achievement,              //57Fantasy_Achievement
    Dailyreward,              //58Fantasy_Dailyreward
    MainBGM3,              //59Fantasy_MainBGM3
    MainBGM4,              //60Fantasy_MainBGM4
    MapBirdFlyToward0,              //61Fantasy_MapBirdFlyToward0
}
/// <summary>
/// This enum's values restart at 0 and overlap those of AnimClip.
/// </summary>
public enum BackClip
{
    RabbitAppear,
    RabbitGet,
    RrabbitIdle,
    RabbitLose,
}
