using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using Assets.Scripts.Data;
using Assets.Scripts.define;
using Assets.Scripts.Extension;
using Assets.Scripts.SQLite3;
using Framework.DataStruct;
using UnityEngine;

namespace Framework.SQLite3
{
    /// <summary>
    /// The player's own data: an SQLite file under Application.persistentDataPath, created with
    /// its tables on first open; UpgradeDatabase.OnDatabaseOpen runs on every open.
    /// </summary>
    public class DynamicData
    {
        public const string FileName = "player.db";

        private static DynamicData instance;
        private SQLite3Handle handle;
        private List<Email> emails;
        private List<GlobalEmail> globalEmails;

        private DynamicData()
        {
        }

        public static string DatabasePath
        {
            get { return Path.Combine(Application.persistentDataPath, FileName); }
        }

        public static DynamicData GetInstance()
        {
            if (instance == null || !instance.handle.IsOpen)
            {
                // The instance is set before the upgrade runs, because the upgrade steps call
                // GetInstance themselves.
                instance = new DynamicData();
                instance.Open();
            }
            return instance;
        }

        public static DynamicData Instance
        {
            get { return GetInstance(); }
        }

        public static SQLite3Handle Handle
        {
            get { return GetInstance().handle; }
        }

        private void Open()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(DatabasePath));
            handle = new SQLite3Handle(DatabasePath);
            handle.CreateTable<PlayerInfo>();
            bool newItems = !handle.TableExists<ItemData>();
            handle.CreateTable<ItemData>();
            handle.CreateTable<AchievementData>();
            handle.CreateTable<Email>();
            handle.CreateTable<GlobalEmail>();
            handle.CreateTable<FriendAll>();
            handle.CreateTable<Highscore>();
            if (!handle.TableExists<FriendData>())
            {
                // The player's own profile is row 0; UpgradeDatabase adds its borderId column.
                handle.Exec("create table FriendData(ID integer PRIMARY KEY NOT NULL,fb_id,gs_id,name,head_LocPath,head_WebPath,stage)");
                handle.InsertT(new FriendData { ID = 0, fb_id = string.Empty, gs_id = string.Empty, name = string.Empty,
                    head_LocPath = string.Empty, head_WebPath = string.Empty });
            }
            new UpgradeDatabase().OnDatabaseOpen(handle);
            if (newItems)
            {
                // A new player owns the avatar, border and card designs that need no unlock (the
                // ones worn from the start).
                foreach (Item item in StaticData.Handle.SelectListT<Item>(string.Empty) ?? new List<Item>())
                {
                    if (item.ID >= 20400001 && item.ID <= 20509999 && item.UnlockInfo == 0)
                    {
                        UpdateItemData(item.ID, 1);
                    }
                }
            }
        }

        // ------------------------------------------------------------------ rows

        /// <summary>
        /// Inserts the row; a row whose ID is already taken gets the next free ID first.
        /// </summary>
        public void Insert<T>(T InRow) where T : Base
        {
            if (handle.TableExists(typeof(T).Name))
            {
                System.Reflection.PropertyInfo key = KeyOf(typeof(T));
                int id = Convert.ToInt32(key.GetValue(InRow));
                if (handle.SelectTByID<T>(id) != null)
                {
                    key.SetValue(InRow, NextId<T>());
                }
            }
            handle.InsertT(InRow);
            Changed(typeof(T));
        }

        public void InsertAll<T>(List<T> InRows) where T : Base
        {
            if (InRows.IsNullOrEmpty())
            {
                return;
            }
            handle.InsertAllT(InRows);
            Changed(typeof(T));
        }

        public void Update<T>(T InRow) where T : Base
        {
            handle.UpdateT(InRow);
            Changed(typeof(T));
        }

        public void Delete<T>(T InRow) where T : Base
        {
            handle.DeleteT(InRow);
            Changed(typeof(T));
        }

        public void DeleteAll<T>() where T : Base
        {
            handle.DeleteAllT<T>();
            Changed(typeof(T));
        }

        private static System.Reflection.PropertyInfo KeyOf(Type InType)
        {
            return InType.GetProperty("ID");
        }

        private void Changed(Type InType)
        {
            if (InType == typeof(Email))
            {
                emails = null;
            }
            else if (InType == typeof(GlobalEmail))
            {
                globalEmails = null;
            }
        }

        // ------------------------------------------------------------------ items

        /// <summary>
        /// The player's own (not temporary) stock of item InItemID; a row with Count 0, not saved,
        /// when there is none.
        /// </summary>
        public ItemData GetItemData(int InItemID)
        {
            ItemData data = OwnedRow(InItemID, 0);
            return data ?? new ItemData(0, InItemID, 0, 0);
        }

        /// <summary>
        /// Sets the player's own stock of item InItemID to InCount. InSync asks for the remote copy
        /// to follow (Player.UploadData).
        /// </summary>
        public void UpdateItemData(int InItemID, int InCount, bool InSync = false)
        {
            ItemData data = OwnedRow(InItemID, 0);
            if (data == null)
            {
                Insert(new ItemData(NextId<ItemData>(), InItemID, InCount, 0));
            }
            else
            {
                data.Count = InCount;
                Update(data);
            }
            if (InSync)
            {
                Player.Instance.UploadData("Item_" + InItemID, InCount);
            }
        }

        /// <summary>
        /// Adds InDelta to the player's own stock of item InItemID.
        /// </summary>
        public void UpdateItemCount(int InItemID, int InDelta)
        {
            UpdateItemData(InItemID, GetItemData(InItemID).Count + InDelta);
        }

        /// <summary>
        /// Grants (InState 1) or takes back (0) the temporary copy of item InItemID that a
        /// subscription lends.
        /// </summary>
        public void UpdateTmpItemData(int InItemID, int InState)
        {
            ItemData data = OwnedRow(InItemID, 1);
            if (InState != 0 && data == null)
            {
                Insert(new ItemData(NextId<ItemData>(), InItemID, 1, 1));
            }
            else if (InState == 0 && data != null)
            {
                Delete(data);
            }
        }

        /// <summary>
        /// True when the player owns item InItemID for good.
        /// </summary>
        public bool ContainsItem(int InItemID)
        {
            return GetItemData(InItemID).Count > 0;
        }

        /// <summary>
        /// True when the player owns item InItemID, for good or lent by a subscription.
        /// </summary>
        public bool ContainsItemTmp(int InItemID)
        {
            ItemData lent = OwnedRow(InItemID, 1);
            return ContainsItem(InItemID) || (lent != null && lent.Count > 0);
        }

        private ItemData OwnedRow(int InItemID, int InTemp)
        {
            List<ItemData> rows = handle.SelectListT<ItemData>("itemID = @item AND ifnull(isTemp, 0) = @temp ORDER BY ID", new SqliteParameter("@item", InItemID), new SqliteParameter("@temp", InTemp));
            return rows != null && rows.Count > 0 ? rows[0] : null;
        }

        private int NextId<T>() where T : Base
        {
            object max = handle.Scalar("SELECT max(ID) FROM \"" + typeof(T).Name + "\"");
            return max == null ? 1 : Convert.ToInt32(max) + 1;
        }

        // ------------------------------------------------------------------ achievements

        /// <summary>
        /// The progress of the achievement at static index InIndex (Constants.AchieveInfo),
        /// kept in row InIndex + 1; created with no progress when missing.
        /// </summary>
        public AchievementData GetAchievementDataByIndex(int InIndex)
        {
            AchievementData data = handle.SelectTByID<AchievementData>(InIndex + 1);
            if (data == null)
            {
                data = new AchievementData(InIndex + 1, 0, 0, 0);
                data.SetId(InIndex + 1);
                handle.InsertT(data);
            }
            return data;
        }

        /// <summary>
        /// The progress of the static achievement InAchiId, or null when it has none yet.
        /// </summary>
        public AchievementData GetAchievementDataById(int InAchiId)
        {
            List<AchievementData> rows = handle.SelectListT<AchievementData>("achiId = @achi ORDER BY ID", new SqliteParameter("@achi", InAchiId));
            if (rows != null && rows.Count > 0)
            {
                return rows[0];
            }
            List<Achievement> all = StaticData.Handle.SelectListT<Achievement>("ORDER BY ID");
            int index = all == null ? -1 : all.FindIndex(a => a.ID == InAchiId);
            return index < 0 ? null : GetAchievementDataByIndex(index);
        }

        /// <summary>
        /// Stages of achievements claimed so far, over all achievements.
        /// </summary>
        public int GetAchievementCount()
        {
            object sum = handle.Scalar("SELECT sum(max(Level, 0)) FROM AchievementData");
            return sum == null ? 0 : Convert.ToInt32(sum);
        }

        /// <summary>
        /// Saves the progress. InSync asks for the remote copy to follow (Player.UploadData).
        /// </summary>
        public void UpdateAchievementData(AchievementData InData, bool InSync = false)
        {
            if (InData == null)
            {
                return;
            }
            handle.UpdateOrInsert(InData);
            if (InSync)
            {
                Player.Instance.UploadData("Achievement_" + InData.ID, InData);
            }
        }

        // ------------------------------------------------------------------ scores, stars, level

        /// <summary>
        /// The first high score whose column InKey equals InValue, or null.
        /// </summary>
        public Highscore GetHighScorceById(HighscoreEnum InKey, int InValue)
        {
            return handle.SelectTByKeyValue<Highscore, HighscoreEnum>(InKey, SQLite3Operator.Equal, InValue);
        }

        public void UpdateHighScorce(Highscore InScore)
        {
            handle.UpdateT(InScore);
        }

        public void InsertHighScore(Highscore InScore)
        {
            Insert(InScore);
        }

        public int GetHighScoreCount()
        {
            return handle.Count<Highscore>();
        }

        /// <summary>
        /// Counts the stars of every saved high score into achievement StarCount (index 1).
        /// </summary>
        public void calculateStars()
        {
            int stars = 0;
            foreach (Highscore score in handle.SelectListT<Highscore>(string.Empty))
            {
                stars += StaticData.GetInstance().GetLevelStar(StaticData.GetInstance().GetLevelById(score.stage_id), score.highscore);
            }
            AchievementData data = GetAchievementDataByIndex((int)Constants.AchieveInfo.StarCount);
            data.Count = stars;
            UpdateAchievementData(data);
        }

        /// <summary>
        /// Opens the level after the highest level won (one with a star) when the player is not
        /// past it yet, and counts the planets reached into achievement PlanetCount (index 0).
        /// </summary>
        public void JudgeLevel()
        {
            int highest = 0;
            foreach (Highscore score in handle.SelectListT<Highscore>(string.Empty))
            {
                Level level = StaticData.GetInstance().GetLevelById(score.stage_id);
                if (score.stage_id > highest && StaticData.GetInstance().GetLevelStar(level, score.highscore) > 0)
                {
                    highest = score.stage_id;
                }
            }
            if (highest > 0)
            {
                Level next = StaticData.GetInstance().GetNextLevel(highest);
                int open = next == null ? highest : next.ID;
                if (Player.Instance.Level < open)
                {
                    Player.Instance.Level = open;
                }
            }
            AchievementData planets = GetAchievementDataByIndex((int)Constants.AchieveInfo.PlanetCount);
            int planetCount = StaticData.PlanetNumber(Player.Instance.Level);
            if (planets.Count != planetCount)
            {
                planets.Count = planetCount;
                UpdateAchievementData(planets);
            }
        }

        // ------------------------------------------------------------------ wheel

        /// <summary>
        /// True when the wheel of the milestone at level InUnlockLevel was spun.
        /// </summary>
        public bool EverPlayWheel(int InUnlockLevel)
        {
            List<MileStoneData> rows = handle.SelectListT<MileStoneData>("UnlockLevel = @level AND LotteryTime > 0", new SqliteParameter("@level", InUnlockLevel));
            return rows != null && rows.Count > 0;
        }

        // ------------------------------------------------------------------ friends

        public List<FriendAll> GetFriendAll()
        {
            return handle.SelectListT<FriendAll>(string.Empty) ?? new List<FriendAll>();
        }

        /// <summary>
        /// The social profile at InIndex; index 0 is the player's own.
        /// </summary>
        public FriendData GetFriendDataByIndex(int InIndex)
        {
            return handle.SelectTByIndex<FriendData>(InIndex);
        }

        // ------------------------------------------------------------------ mail

        public List<GlobalEmail> GetGlobalEmails()
        {
            if (globalEmails == null)
            {
                globalEmails = handle.SelectListT<GlobalEmail>(string.Empty) ?? new List<GlobalEmail>();
            }
            return globalEmails;
        }

        public List<Email> GetEmailDatas()
        {
            if (emails == null)
            {
                emails = handle.SelectListT<Email>(string.Empty) ?? new List<Email>();
            }
            return emails;
        }

        public void UpdateEmail(Email InEmail)
        {
            Update(InEmail);
        }

        /// <summary>
        /// Reads both mail lists again from the database.
        /// </summary>
        public void ReloadEmails()
        {
            emails = null;
            globalEmails = null;
            GetEmailDatas();
            GetGlobalEmails();
        }

        /// <summary>
        /// The login reward days saved for the player.
        /// </summary>
        public List<DailyLogin> GetDailyLogins()
        {
            return handle.SelectListT<DailyLogin>(string.Empty) ?? new List<DailyLogin>();
        }

        // ------------------------------------------------------------------ festival
        // A Festival row per planet (ID = the planet's id): Levels lists the planet's levels that
        // hide a festival gift, State holds "0" (gift there) or "1" (gone) for each, IsFinish is
        // 1 once the planet's task reward was claimed.

        public Festival GetFestivalByPlanet(int InPlanetId)
        {
            return handle.SelectTByID<Festival>(InPlanetId);
        }

        /// <summary>
        /// A new, unsaved festival for the event's planet: every level of the planet holds a gift.
        /// </summary>
        public Festival CreateFestival(ChristmasEvent InEvent)
        {
            List<Level> levels = StaticData.GetInstance().GetLevelsByPlanetId(StaticData.PlanetNumber(InEvent.Planet) - 1);
            string ids = string.Join("|", levels.Select(l => l.ID.ToString()));
            string states = string.Join("|", levels.Select(l => "0"));
            return new Festival(InEvent.Planet, ids, states, 0);
        }

        public void UpdateFestival(Festival InFestival)
        {
            handle.UpdateOrInsert(InFestival);
        }

        /// <summary>
        /// Puts every gift of the festival back (the paid reset).
        /// </summary>
        public void ResetFestival(ChristmasEvent InEvent, Festival InFestival)
        {
            Festival festival = InFestival ?? GetFestivalByPlanet(InEvent.Planet) ?? CreateFestival(InEvent);
            festival.State = string.Join("|", SplitList(festival.Levels).Select(l => "0"));
            UpdateFestival(festival);
            if (InFestival != null && InFestival != festival)
            {
                InFestival.State = festival.State;
            }
        }

        /// <summary>
        /// Puts the gifts back on every planet whose task is not finished (the timed reset).
        /// </summary>
        public void ResetAllTools()
        {
            foreach (Festival festival in handle.SelectListT<Festival>(string.Empty) ?? new List<Festival>())
            {
                if (festival.IsFinish == 0)
                {
                    ResetFestival(null, festival);
                }
            }
        }

        /// <summary>
        /// After a level that still held its festival gift: the gift is gone, and only a win
        /// gives the planet's festival tool.
        /// </summary>
        public void ProcessFestival(bool InIsSuccess)
        {
            int levelId = LocalDynamicData.GetInstance().CurrentLevel;
            if (!ContainsFestival(levelId))
            {
                return;
            }
            ChristmasEvent christmasEvent = StaticData.GetInstance().GetChristmasEventByPlanet(levelId - levelId % 10000);
            Festival festival = GetFestivalByPlanet(christmasEvent.Planet);
            List<string> levels = SplitList(festival.Levels);
            List<string> states = SplitList(festival.State);
            int index = levels.IndexOf(levelId.ToString());
            states[index] = "1";
            festival.State = string.Join("|", states);
            UpdateFestival(festival);
            if (InIsSuccess)
            {
                UpdateItemCount(christmasEvent.ToolID, 1);
            }
        }

        /// <summary>
        /// True when the festival is on and level InLevelId still holds its gift.
        /// </summary>
        public bool ContainsFestival(int InLevelId)
        {
            FestivalTime time = PlayerPrefsUtility.GetT<FestivalTime>();
            long start;
            long end;
            long now = Assets.Scripts.Utils.TimeUtil.GetTimeStamp();
            if (time == null || !long.TryParse(time.StartTime, out start) || !long.TryParse(time.EndTime, out end) || now < start || now > end)
            {
                return false;
            }
            Festival festival = GetFestivalByPlanet(InLevelId - InLevelId % 10000);
            if (festival == null || festival.IsFinish != 0)
            {
                return false;
            }
            List<string> levels = SplitList(festival.Levels);
            List<string> states = SplitList(festival.State);
            int index = levels.IndexOf(InLevelId.ToString());
            return index >= 0 && index < states.Count && states[index] == "0";
        }

        /// <summary>
        /// True when every planet's festival task was claimed, which earns the final gift.
        /// </summary>
        public bool GainFestivalGifts()
        {
            List<ChristmasEvent> events = StaticData.GetInstance().GetChristmasEvent();
            if (events.Count == 0)
            {
                return false;
            }
            foreach (ChristmasEvent christmasEvent in events)
            {
                Festival festival = GetFestivalByPlanet(christmasEvent.Planet);
                if (festival == null || festival.IsFinish == 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True when the player holds the final gift.
        /// </summary>
        public bool HaveFinalGift()
        {
            return ContainsItem(Constants.ITEM_SANTA);
        }

        /// <summary>
        /// True when every task and the final gift are done.
        /// </summary>
        public bool FinishAllTask()
        {
            return GainFestivalGifts() && HaveFinalGift();
        }

        /// <summary>
        /// Takes away every festival tool (the festival is over).
        /// </summary>
        public void CleartAllTools()
        {
            foreach (ChristmasEvent christmasEvent in StaticData.GetInstance().GetChristmasEvent())
            {
                if (GetItemData(christmasEvent.ToolID).Count != 0)
                {
                    UpdateItemData(christmasEvent.ToolID, 0);
                }
            }
        }

        /// <summary>
        /// Deletes what an earlier festival left: its tools, the final gift and the planets'
        /// progress.
        /// </summary>
        public void DeleteFestivalItemData()
        {
            foreach (ChristmasEvent christmasEvent in StaticData.GetInstance().GetChristmasEvent())
            {
                DeleteItemRows(christmasEvent.ToolID);
            }
            DeleteItemRows(Constants.ITEM_SANTA);
            DeleteAll<Festival>();
        }

        private void DeleteItemRows(int InItemID)
        {
            foreach (ItemData row in handle.SelectListT<ItemData>("itemID = @item", new SqliteParameter("@item", InItemID)) ?? new List<ItemData>())
            {
                handle.DeleteT(row);
            }
        }

        private static List<string> SplitList(string InText)
        {
            return string.IsNullOrEmpty(InText) ? new List<string>() : InText.Split('|').ToList();
        }
    }
}
