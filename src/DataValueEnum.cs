/// <summary>
/// Declares enumerations naming card kinds, comparison modes and item states, plus several that
/// start at zero and end in Max. Members without an explicit value count up by one from the
/// previous member, so each Max equals the number of members before it.
/// </summary>
public enum CardType
{
    Normal = 0,
    SecondElimination,
    MatchFrontElimination,
    MatchBackElimination,
    SecondMatchFrontElimination,
    SecondMatchBackElimination,
    TimeCard,
    AddNumCard,
    SubNumCard,
    GetCard,    
    LaserGun,
    AlmightyCard,
    BackCard,
    Tooltip,
    ContinueEffect,

    /// <summary>
    /// The blank line above does not restart numbering, so SubCardDisappearAnim is 15, one past
    /// ContinueEffect.
    /// </summary>
    SubCardDisappearAnim,
    SubCardCoin,
    CardGetCoin,
    AlmightyRewardCard,
    BackRewardCard,
    SuccessToFail,
    FailToSuccess,
    /// <summary>
    /// BombAlmightyCard is 22, the highest CardType value.
    /// </summary>
    BombAlmightyCard,
}

public enum ChristmasEventEnum
{
    ID = 0,
    ToolID,
    Planet,
    ResetToolNum,
    ResetCostCur,
    ResetCost,
    NeedToolNum,
    RewardType,
    RewardID,
    RewardNum,
    /// <summary>
    /// Max is 10 here.
    /// </summary>
    Max
}
		
public enum CompareFlag
{
	L = 0,  // Less

	LE,		// LessEqual

	E,		// Equal
	
	G,		// Greater

	GE,		// GreaterEqual
}

public enum ITEM_STATUS
{
    NORMAL,     //Normal Status.
    SLIDE,      //The Status Is Move.
    INVERSION,  //The Status Is Reverse.
    /// <summary>
    /// RUN takes the value 3.
    /// </summary>
    RUN,
};

public enum DailyLocalEnum
{
    ID = 0,
    ItemID,
    ItemName,
    ItemNum,
    Max
}

public enum DailyLoginEnum
{
    ID = 0,
    ItemID,
    ItemName,
    ItemNum,
    Max
}

public enum EmailEnum
{
    ID = 0,
    Name,
    Description,
    ItemID,
    ItemNum,
    ReceiveTime,
    SendTime,
    EmailKey,
    Max
}

public enum FBCnctRwdEnum
{
    ID = 0,
    RewardID,
    RewardNum,
    Max,
};

public enum FestivalEnum
{
	ID = 0,
	Levels,
	State,
	IsFinish,
	Max
}

public enum FestivalTimeEnum
{
    EndTime = 0,
    StartTime,
    LastTime,
    Max
}

public enum FriendAllEnum
{
    ID = 0,
    fb_id,
    name,
    head_LocPath,
    head_WebPath,
    isSend,
    Max
}

public enum FriendDataEnum
{
    ID = 0,
    fb_id,
    gs_id,
    name,
    head_LocPath,
    head_WebPath,
    stage,
    borderId,
    /// <summary>
    /// Max is 8 here.
    /// </summary>
    Max
}

public enum FriendEnum
{
    ID = 0,
    FriendNum,
    Max
}

public enum GameStringsEnum
{
	ID = 0, 
	Content, 
	Max
}

public enum GlobalEmailEnum
{
    ID = 0,
    Name,
    Description,
    ItemID,
    ItemNum,
    /// <summary>
    /// SendTime is 5 here but 6 in EmailEnum, so values from these two enums are not
    /// interchangeable.
    /// </summary>
    SendTime,
    EndTime,
    StartTime,
    EmailKey,
    Max
}

public enum HighscoreEnum
{
    ID = 0,
    stage_id,
    highscore,
    time_cost,
    Max
}
