namespace Assets.Scripts.Bean
{
    // The player's saved records as they come from and go to the remote database (JSON).

    public class UserItemData
    {
        public int id;
        public int itemID;
        public int Count;
        public int isTemp;
    }

    public class UserAchievement
    {
        public int id;
        public int achiId;
        public int Count;
        public int Level;
    }

    public class UserFestival
    {
        public int ID;
        public string Levels;
        public string State;
        public int IsFinish;
    }

    public class UserMileStone
    {
        public int UnlockLevel;
        public int LotteryTime;
    }

    /// <summary>
    /// A mail as JSON gives it; item ids and counts are '|' separated text.
    /// </summary>
    public class EmailMap
    {
        public string Name;
        public string Description;
        public string ItemID;
        public string ItemNum;
        public string SendTime;
        public string ReceiveTime;
    }
}
