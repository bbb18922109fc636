using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Data.Sqlite;
using Assets.Scripts.Data;
using UnityEngine;

namespace Framework.SQLite3
{
    /// <summary>
    /// The game's static data: StreamingAssets/static.sql (CREATE TABLE and INSERT lines) loaded
    /// into an in-memory SQLite database on first use, with the lookups the game makes.
    /// Level ids are 10000000 + planet * 10000 + number (10010001: planet 1, level 1); planet ids
    /// are the same with number 0 (10010000); a planet index is planet - 1.
    /// </summary>
    public class StaticData
    {
        public const string FileName = "static.sql";

        private static StaticData instance;
        private readonly SQLite3Handle handle;
        private int adRuleId = 1;

        private StaticData()
        {
            handle = new SQLite3Handle(":memory:");
            string path = Path.Combine(Application.streamingAssetsPath, FileName);
            handle.ExecScript(File.ReadAllText(path));
        }

        public static StaticData GetInstance()
        {
            if (instance == null)
            {
                instance = new StaticData();
            }
            return instance;
        }

        public static SQLite3Handle Handle
        {
            get { return GetInstance().handle; }
        }

        // ------------------------------------------------------------------ items

        public Item GetItemById(int InID)
        {
            return handle.SelectTByID<Item>(InID);
        }

        public ItemUnlockInfo GetUnlockInfoById(int InID)
        {
            return handle.SelectTByID<ItemUnlockInfo>(InID);
        }

        public ItemBuyInfo GetItemBuyInfoById(int InID)
        {
            return handle.SelectTByID<ItemBuyInfo>(InID);
        }

        public ItemSkill GetItemSkill(int InID)
        {
            return handle.SelectTByID<ItemSkill>(InID);
        }

        /// <summary>
        /// The gold packs sold in the shop (items 20000002 to 20000009).
        /// </summary>
        public List<Item> GetGoldItem()
        {
            return ItemsBetween(20000002, 20000009);
        }

        /// <summary>
        /// The avatars (items 2040xxxx).
        /// </summary>
        public List<Item> GetPhotoItem()
        {
            return ItemsBetween(20400001, 20409999);
        }

        /// <summary>
        /// The avatar borders (items 2041xxxx).
        /// </summary>
        public List<Item> GetPhotoBorderItem()
        {
            return ItemsBetween(20410001, 20419999);
        }

        /// <summary>
        /// The card fronts (items 20500001 to 20500004 and 2051xxxx).
        /// </summary>
        public List<Item> GetCardFront()
        {
            List<Item> result = ItemsBetween(20500001, 20500004);
            result.AddRange(ItemsBetween(20510001, 20519999));
            return result;
        }

        /// <summary>
        /// The card backs (items 20500005 to 20509999).
        /// </summary>
        public List<Item> GetCardBack()
        {
            return ItemsBetween(20500005, 20509999);
        }

        /// <summary>
        /// The price of one heart (item 20000011).
        /// </summary>
        public ItemUnlockInfo GetHeartInfo()
        {
            return UnlockInfoOfItem(20000011);
        }

        /// <summary>
        /// The price of a full refill of hearts (item 20000012).
        /// </summary>
        public ItemUnlockInfo GetFullHeartInfo()
        {
            return UnlockInfoOfItem(20000012);
        }

        private ItemUnlockInfo UnlockInfoOfItem(int InItemID)
        {
            Item item = GetItemById(InItemID);
            return item == null ? null : GetUnlockInfoById(item.UnlockInfo);
        }

        private List<Item> ItemsBetween(int InFrom, int InTo)
        {
            return handle.SelectListT<Item>("ID >= @from AND ID <= @to ORDER BY ID", new SqliteParameter("@from", InFrom), new SqliteParameter("@to", InTo)) ?? new List<Item>();
        }

        // ------------------------------------------------------------------ planets and levels

        /// <summary>
        /// The planet at InIndex (0-based) in ID order, or null.
        /// </summary>
        public Planet GetPlanetByIndex(int InIndex)
        {
            return handle.SelectTByIndex<Planet>(InIndex);
        }

        /// <summary>
        /// The image path of the planet that InID (a planet or level id) belongs to.
        /// </summary>
        public string GetPlanetImage(int InID)
        {
            Planet planet = GetPlanetByIndex(PlanetNumber(InID) - 1);
            return "Texture/Planet/planet_" + (planet == null ? PlanetNumber(InID) : planet.resId);
        }

        public Level GetLevelById(int InID)
        {
            return handle.SelectTByID<Level>(InID);
        }

        /// <summary>
        /// The levels of the planet at InPlanetIndex (0-based), in ID order.
        /// </summary>
        public List<Level> GetLevelsByPlanetId(int InPlanetIndex)
        {
            int planetId = PlanetIdOfIndex(InPlanetIndex);
            return handle.SelectListT<Level>("ID > @planet AND ID < @planet + 10000 ORDER BY ID", new SqliteParameter("@planet", planetId)) ?? new List<Level>();
        }

        /// <summary>
        /// The level after InID in ID order (across planets), or null after the last.
        /// </summary>
        public Level GetNextLevel(int InID)
        {
            List<Level> levels = handle.SelectListT<Level>("ID > @id ORDER BY ID LIMIT 1", new SqliteParameter("@id", InID));
            return levels != null && levels.Count > 0 ? levels[0] : null;
        }

        /// <summary>
        /// The level to enter on planet InPlanetId: the player's level when it is on that planet,
        /// the planet's last level when the player is past it, else its first level (0 when the
        /// planet has none).
        /// </summary>
        public int GetLastLevelByPlanetId(int InPlanetId)
        {
            List<Level> levels = GetLevelsByPlanetId(PlanetNumber(InPlanetId) - 1);
            if (levels.Count == 0)
            {
                return 0;
            }
            int playerLevel = Player.Instance.Level;
            if (playerLevel >= levels[levels.Count - 1].ID)
            {
                return levels[levels.Count - 1].ID;
            }
            if (playerLevel >= levels[0].ID)
            {
                return playerLevel;
            }
            return levels[0].ID;
        }

        /// <summary>
        /// "Planet 1 - Level 2" for a level id.
        /// </summary>
        public string GetLevelFullName(int InID)
        {
            Planet planet = GetPlanetByIndex(PlanetNumber(InID) - 1);
            string planetName = planet == null ? "Planet " + PlanetNumber(InID) : planet.Name;
            return planetName + " - Level " + (InID % 10000);
        }

        /// <summary>
        /// The tools offered for a level: the items its SelectableTool lists.
        /// </summary>
        public List<Item> GetLevelTools(int InLevelID)
        {
            List<Item> result = new List<Item>();
            Level level = GetLevelById(InLevelID);
            if (level == null || string.IsNullOrEmpty(level.SelectableTool))
            {
                return result;
            }
            foreach (string id in level.SelectableTool.Split('|'))
            {
                int itemId;
                Item item = int.TryParse(id, out itemId) ? GetItemById(itemId) : null;
                if (item != null)
                {
                    result.Add(item);
                }
            }
            return result;
        }

        /// <summary>
        /// Stars (0 to 3) that InScore earns on InLevel: one per StarScore threshold reached.
        /// </summary>
        public int GetLevelStar(Level InLevel, int InScore)
        {
            if (InLevel == null || string.IsNullOrEmpty(InLevel.StarScore))
            {
                return 0;
            }
            int stars = 0;
            foreach (string threshold in InLevel.StarScore.Split('|'))
            {
                int value;
                if (int.TryParse(threshold, out value) && InScore >= value)
                {
                    stars++;
                }
            }
            return stars;
        }

        /// <summary>
        /// Stars the player holds on InLevel, from the saved high score.
        /// </summary>
        public int GetLevelStarBylevel(Level InLevel)
        {
            if (InLevel == null)
            {
                return 0;
            }
            Highscore highscore = DynamicData.GetInstance().GetHighScorceById(HighscoreEnum.stage_id, InLevel.ID);
            return highscore == null ? 0 : GetLevelStar(InLevel, highscore.highscore);
        }

        // ------------------------------------------------------------------ milestones

        /// <summary>
        /// The InIndex-th milestone (in unlock order) of planet InPlanetId, or null.
        /// </summary>
        public MileStone GetMileStone(int InIndex, int InPlanetId)
        {
            List<MileStone> stones = handle.SelectListT<MileStone>("Planet = @planet ORDER BY UnlockLevel", new SqliteParameter("@planet", InPlanetId));
            return stones != null && InIndex >= 0 && InIndex < stones.Count ? stones[InIndex] : null;
        }

        /// <summary>
        /// True while a milestone that the player's level has reached still waits for its wheel.
        /// </summary>
        public bool ContainsMileStone()
        {
            List<MileStone> stones = handle.SelectListT<MileStone>("UnlockLevel <= @level", new SqliteParameter("@level", Player.Instance.Level));
            if (stones == null)
            {
                return false;
            }
            foreach (MileStone stone in stones)
            {
                if (!DynamicData.GetInstance().EverPlayWheel(stone.UnlockLevel))
                {
                    return true;
                }
            }
            return false;
        }

        // ------------------------------------------------------------------ achievements, daily

        public Achievement GetAchievementByIndex(int InIndex)
        {
            return handle.SelectTByIndex<Achievement>(InIndex);
        }

        /// <summary>
        /// The achievements of one tab (Type 1 to 3), in ID order.
        /// </summary>
        public List<Achievement> GetAchieveByType(int InType)
        {
            return handle.SelectListT<Achievement>("Type = @type ORDER BY ID", new SqliteParameter("@type", InType)) ?? new List<Achievement>();
        }

        /// <summary>
        /// The seven days of the login reward.
        /// </summary>
        public List<DailyLogin> GetDailyLogin()
        {
            return handle.SelectListT<DailyLogin>(string.Empty) ?? new List<DailyLogin>();
        }

        /// <summary>
        /// The daily text at InIndex; the first one when InIndex is out of range.
        /// </summary>
        public GameStrings GetGameStringsByIndex(int InIndex)
        {
            return handle.SelectTByIndex<GameStrings>(InIndex) ?? handle.SelectTByIndex<GameStrings>(0);
        }

        // ------------------------------------------------------------------ festival

        /// <summary>
        /// The planets' festival tasks (not the final gift), in ID order.
        /// </summary>
        public List<ChristmasEvent> GetChristmasEvent()
        {
            return handle.SelectListT<ChristmasEvent>("Planet <> 0 ORDER BY ID") ?? new List<ChristmasEvent>();
        }

        public ChristmasEvent GetChristmasEventByPlanet(int InPlanetId)
        {
            List<ChristmasEvent> events = handle.SelectListT<ChristmasEvent>("Planet = @planet", new SqliteParameter("@planet", InPlanetId));
            return events != null && events.Count > 0 ? events[0] : null;
        }

        /// <summary>
        /// The final gift for finishing every planet's task (the row with Planet 0).
        /// </summary>
        public ChristmasEvent GetChristmasEventSanta()
        {
            return GetChristmasEventByPlanet(0);
        }

        /// <summary>
        /// True when the planet of level InLevelID has a festival task.
        /// </summary>
        public bool ContainsChristmas(int InLevelID)
        {
            return GetChristmasEventByPlanet(InLevelID - InLevelID % 10000) != null;
        }

        // ------------------------------------------------------------------ ads

        /// <summary>
        /// Picks the advertising rule for the player: the last AdvertisingUser row whose Pay
        /// matches LocalDynamicData.IsPayUser and whose StageCostGold InSpendGold reaches.
        /// </summary>
        public void JudgeAdUserType(int InSpendGold)
        {
            List<AdvertisingUser> users = handle.SelectListT<AdvertisingUser>("ORDER BY ID");
            if (users == null)
            {
                return;
            }
            int pay = LocalDynamicData.GetInstance().IsPayUser > 0 ? 1 : 0;
            foreach (AdvertisingUser user in users)
            {
                if (user.Pay == pay && InSpendGold >= user.StageCostGold)
                {
                    adRuleId = user.RuleID;
                }
            }
        }

        /// <summary>
        /// The rule that JudgeAdUserType picked last (the first rule before any pick).
        /// </summary>
        public AdvertisingRule GetAdvertisingRule()
        {
            return handle.SelectTByID<AdvertisingRule>(adRuleId) ?? handle.SelectTByIndex<AdvertisingRule>(0);
        }

        // ------------------------------------------------------------------ helpers

        /// <summary>
        /// The planet number (1 for the first planet) of a level or planet id.
        /// </summary>
        public static int PlanetNumber(int InID)
        {
            return InID / 10000 % 1000;
        }

        private static int PlanetIdOfIndex(int InIndex)
        {
            return 10000000 + (InIndex + 1) * 10000;
        }
    }
}
