/*
 * Holds game-wide definitions: enums for scenes, achievement counters, quit-window kinds and
 * top-bar items, plus resource path prefixes, effect names, storage key strings, gameplay amounts,
 * and item and skin IDs. It also has public static fields that any code can read and write, giving
 * state shared between scenes. Most members are const and fixed at compile time, but the static
 * ones are not.
 */
using UnityEngine;

namespace Assets.Scripts.define
{
    //game constants
    public class Constants
    {
        public enum Scene
        {
            Splash = 0,
            Init = 1,
            Tutorial = 2,
            Lobby = 3,
            Main = 4,
            /// <summary>
            /// MainFront is an alias with the same value as Lobby, so the two compare equal and
            /// ToString on that value may return either name.
            /// </summary>
            MainFront = Lobby,
        }

        public enum AchieveInfo
        {
            PlanetCount = 0,
            StarCount = 1,
            AchievementCount = 2,
            GoldAll = 3,
            ScoreAll = 4,
            MatchCount = 5,
            Prop1 = 6,
            Prop2 = 7,
            Prop3 = 8,
            BestTime = 9,
            Prop4 = 10,
            HandCard = 11,
            Prop5 = 12,
            Prop6 = 13,
            Prop7 = 14,
            Prop8 = 15,
            GoldSpend = 16,
            WatchAdCount = 17,
            Prop9 = 18,
            CardFrontCount = 19,
            CardBackCount = 20,
            RenameTime = 21,
            PurchaseHeart = 22,
            /// <summary>
            /// Max equals the count of entries before it, because they run contiguously from 0, so
            /// it can size an array indexed by this enum. New entries must go before it so that it
            /// stays last.
            /// </summary>
            Max = 23,
        }

        public enum QuitWind
        {
            Normal = 0,
            Exit = 1,
            EndGame = 2,
            TimeUp = 3,
        }

        public enum TopItem
        {
            Min = 0,
            Mail = 1,
            Holiday = 2,
            Subscription = 3,
        }

        /// <summary>
        /// These path prefixes end in a slash so an asset name can be appended directly.
        /// </summary>
        public const string FIGURE_PATH = "Texture/figure/";
        public const string CARD_PATH = "Texture/Card/";
        public const string UI_PATH = "Texture/UI/";

        public const string GOLD_EFFECT = "Effect";
        public const string HEART_EFFECT = "fx_heart1";
        public const string HEART_FULL_EFFECT = "fx_heart5";
        public const string InappLink = "fb://page/100000000000000";
        public const string WebLink = "https://www.facebook.com/Example-Game-Page-100000000000000/";

        public const string EmailAdress = "support@mail.example";
        public const string AD_PLAY_COUNT = "AD_PLAY_COUNT";
        public const string REMOTE_ADD_OFFSET = "REMOTE_ADD_OFFSET";
        public const string REMOTE_ADD_REFRESH = "REMOTE_ADD_REFRESH";
        public const string IS_RATE = "isRate";
        public const string RATE_TIME = "RATE_TIME";

        public const string STATIC_DB = "STATIC_DB_KEY_PLACEHOLDER";
        public const string DYNAMIC_DB = "DYNAMIC_DB_KEY_PLACEHOLDER";

        public const int NEWER_GOLD = 25000;
        public const int HEART_COOLING_TIME = 15;
        public const int AD_REWARD_GOLD = 1000;
        public const int AD_PLAY_OFFSET = 5;
        public const int RATE_REWARD = 20;
        /// <summary>
        /// This is static rather than const, so it can be changed at runtime but cannot be used
        /// where a compile-time constant is required, such as a switch case label.
        /// </summary>
        public static int HEART_MAX = 5;
        /// <summary>
        /// The array is shared, so any caller can replace it or change its elements.
        /// </summary>
        public static int[] ACHI_BACK = new[] { 13, 16 };

        public const float SCROLL_SCALESMALL = 0.4f;
        public const float SCROLL_SCALE = 0.6f;
        public const float SCROLL_NORMALSCALE = 0.9f;

        public const int RESET_TIME = 8; //每天触发重置的时间:8
        public const int SUBSCRIPTION_DURATION = 7;
        public const int USER_ADD_TIMES = 48;

        public const float BASE_HEIGHT = 1080f;
        public const float BASE_WIDTH = 1920f;

        public const int LEVEL_0 = 10000000;
        public const int LEVEL_1 = 10010001;
        public const int LEVEL_2_12 = 10020012;

        /// <summary>
        /// These statics live for the whole process and survive scene loads, and nothing in this
        /// class resets them. A value set in one scene is still seen in the next.
        /// </summary>
        public static int planet_index = 0;
        public static bool enter_new_planet = false;
        public static bool open_new_planet = false;
        public static bool is_success_level = false;
        public static bool is_success_continue = false;
        public static bool is_reset_in_main = false;
        public static int milestone = 0;
        public static bool everSuccess = false;

        //道具、皮肤ID
        public const int ITEM_SANTA = 30000001;
        public const int BORDERID_DEFAULT = 20410001;
        public const int ICONID_DEFAULT = 20400002;
        public const int CARDBACK_DEFAULT = 20500005;
        public const int ITEM_GOLD = 20000001;
    }
}
