/*
 * Tracks timed lives and converts between Unix-second strings and DateTime values.
 * Player.MaxLifeTime holds "0" while lives are not regenerating, otherwise the start of the
 * current regeneration period. ConsumeLife starts that clock when a full supply is first spent,
 * GetCountDown reports seconds to the next life, and CalcLifeByTime credits whole elapsed periods
 * and advances the stamp. GetCoolingTime gives the period, scaled by a subscription factor, and
 * IsInfiniteHeart lets play skip life costs until a stored expiry.
 */
using Assets.Scripts.Data;
using Framework.SQLite3;
using System;
using UnityEngine;

namespace Assets.Scripts.Utils {
    public class PlayerInfoUtil {

        /// <summary>
        /// Seconds left on infinite lives; updated only when IsInfiniteHeart finds them active.
        /// </summary>
        public static long UnlimiteCountdown;

        public static bool IsInfiniteHeart() {
            long inf; long cur;
            // Unparsable strings leave zero, which counts as expired.
            long.TryParse(Player.Instance.InfiniteTme, out inf);
            long.TryParse(GetTimeStamp(), out cur);
            if (inf > cur) {
                UnlimiteCountdown = inf - cur;
                return true;
            } else {
                Player.Instance.InfiniteTme = "0";
                return false;
            }
        }

        public static long GetCountDown() {
            // A "0" stamp below max starts the clock now, so the first result is a full period.
            if ("0".Equals(Player.Instance.MaxLifeTime)) {
                if (Player.Instance.Life < Player.Instance.MaxLife) {
                    Player.Instance.MaxLifeTime = GetTimeStamp()+string.Empty;
                } else {
                    return 0;
                }
            }
            long curStamp; long maxStamp;
            long.TryParse(GetTimeStamp(), out curStamp);
            long.TryParse(Player.Instance.MaxLifeTime, out maxStamp);
            long dif = curStamp - maxStamp;
            // Seconds to the next whole period: a period of 900 with 1000 elapsed gives 900 - 100
            // = 800.
            return GetCoolingTime() - (int)(dif % GetCoolingTime());
        }

        public static void CalcLifeByTime() {
            // With a "0" stamp, maxStamp parses to zero and the elapsed time spans the whole
            // epoch, so the branch below sets Life to MaxLife.
            if ("0".Equals(Player.Instance.MaxLifeTime) && Player.Instance.Life < Player.Instance.MaxLife) {
                Player.Instance.Life = Player.Instance.MaxLife;
            }
            long cur;
            long maxStamp;
            long.TryParse(GetTimeStamp(), out cur);
            long.TryParse(Player.Instance.MaxLifeTime, out maxStamp);
            long dif = cur - maxStamp;
            // Whole periods elapsed. The remainder is kept by advancing the stamp by add periods
            // only, e.g. 2000 s at 900 gives add 2 and moves the stamp 1800 s, leaving 200 s
            // toward the next life.
            int add = (int)(dif / GetCoolingTime());
            // Reaching the cap clears the stamp to "0", so no time accrues while full.
            if (add+Player.Instance.Life >= Player.Instance.MaxLife) {
                Player.Instance.MaxLifeTime = "0";
                Player.Instance.Life = Player.Instance.MaxLife;
            } else {
                Player.Instance.Life+=add;
                Player.Instance.MaxLifeTime = maxStamp+add*GetCoolingTime()+string.Empty;
            }
        }

        private static long _daySeconds = 24 * 60 * 60;
        private static float livecd;
        public static int GetCoolingTime() {
            if (LocalDynamicData.GetInstance().IsSubscriber == 1) {
                // The subscription factor is cached in the static field and reread only while the
                // cached value is below 0.1.
                if (livecd < 0.1) {
                    Subscription subscript = global::Framework.SQLite3.StaticData.Handle.SelectTByIndex<Subscription>((int)SubscriptionKey.SUBSCRIPTIN);
                    float.TryParse(subscript.LiveCd, out livecd);
                }
                // e.g. LiveCd "0.5" gives 450 seconds; non-subscribers always get 900.
                return (int)(900*livecd);
            } else {
                return 900;
            }
        }

        /// <summary>
        /// 每次游戏前扣一个生命值
        /// </summary>
        public static bool ConsumeLife() {
            //首先判断是否是无限模式
            //如果是无限模式，就无视生命值，直接可以玩
            //注意判断无限模式的时间是否已经结束
            if (IsInfiniteHeart()) {
                return true;
            }
            //用户不是无限模式，生命值为0，弹出领取生命的弹窗，弹窗内倒计时，继续观看某种形式可以领1个生命
            Player.Instance.InfiniteTme = "0";
            // With no lives the purchase popup opens and nothing is spent.
            if (Player.Instance.Life == 0) {
                UIController.MainFrontController.Instance.OnHeartPurchaseClick();
                return false;
            }
            // Spending from a full supply starts the regeneration clock, since a "0" stamp means
            // no timer is running.
            if (Player.Instance.Life == Player.Instance.MaxLife) {
                Player.Instance.MaxLifeTime = GetTimeStamp()+string.Empty;
            }
            Player.Instance.Life--;
            return true;
        }

        /// <summary>
        /// 获取时间戳
        /// </summary>
        /// <returns></returns>
        public static string GetTimeStamp() {
            // Convert.ToInt64 rounds the fractional seconds to the nearest whole second rather
            // than truncating.
            return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();
        }


        /// <summary>
        /// The epoch has unspecified kind and DateTime subtraction ignores kind, so a local time
        /// yields seconds shifted by the local offset.
        /// </summary>
        public static string GetTimeStamp(DateTime time) {
            return Convert.ToInt64((time - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();
        }

        public static DateTime GetTime(string timeStamp) {
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            long lTime;
            // Appending seven zeros multiplies the seconds by 10^7, the ticks per second. Empty or
            // non-numeric input leaves zero and returns the epoch, and the result is in local
            // time.
            long.TryParse(timeStamp + "0000000", out lTime);
            TimeSpan toNow = new TimeSpan(lTime);
            return dtStart.Add(toNow);
        }

        public static DateTime GetUtcDateTime(string timeStamp) {
            DateTime dtStart = new DateTime(1970, 1, 1);
            long lTime;
            // Same conversion as GetTime, but against an unconverted epoch.
            long.TryParse(timeStamp + "0000000", out lTime);
            TimeSpan toNow = new TimeSpan(lTime);
            return dtStart.Add(toNow);
        }

        public static long StampSub(DateTime dateTime1, DateTime dateTime2) {
            return Convert.ToInt64((dateTime1 - dateTime2).TotalSeconds);
        }

        public static long StampDaySub(DateTime dateTime1, DateTime dateTime2) {
            long sub = StampSub(dateTime1, dateTime2);
            // Whole days, truncated before the absolute value is taken: -90000 s gives -1 and then
            // 1.
            return Math.Abs(sub / _daySeconds);
        }

        public static long GetSubTime(string key) {
            // A missing key parses as zero, so the result is the full current timestamp.
            string oldTimeStamp = PlayerPrefs.GetString(key, string.Empty);
            string newTimeStamp = GetTimeStamp();
            long oldTime, newTime;
            long.TryParse(oldTimeStamp, out oldTime);
            long.TryParse(newTimeStamp, out newTime);
            return newTime - oldTime;
        }

        public static double GetTimeDouble() {
            return (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds;
        }

        public static long GetTimeLong(DateTime t) {
            // The cast truncates, unlike the rounding in GetTimeStamp.
            return (long)(t - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds;
        }
        /// <summary>
        /// 跳转隐私策略
        /// </summary>
        public static void OnPrivacyClick() {
            Application.OpenURL("https://policies.example/privacy");
        }

        /// <summary>
        /// 跳转使用条款
        /// </summary>
        public static void OnTermuseClick() {
            Application.OpenURL("https://policies.example/terms");
        }

        public static void OnAppleHelpClick() {
            Application.OpenURL("https://support.apple.com/en-us/HT202039");
        }

    }
}
