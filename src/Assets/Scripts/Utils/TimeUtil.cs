/*
 * Converts between DateTime values and whole-second counts. The counts are measured from midnight
 * on 1 January 1970, passed through the current time zone's ToLocalTime. The class also formats
 * second counts as countdown text. GetTimeStamp feeds DateTime.Now through GetTimeStampByDate, and
 * IsSameDay maps a stored count back through ConvertLongToDateTime, so both directions must use
 * the same epoch to round-trip.
 */
using UnityEngine;
using System;

namespace Assets.Scripts.Utils
{
    public class TimeUtil
    {
        public static DateTime ConvertLongToDateTime(long timeStamp)
        {
            DateTime time = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            return time.AddSeconds(timeStamp);
        }

        public static long GetTimeStamp()
        {
            return GetTimeStampByDate(DateTime.Now);
        }

        public static long GetTimeStampByDate(DateTime dateTime)
        {
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            return (long)((dateTime - startTime).TotalSeconds);
        }

        public static string GetCoolTimeStr(long coolTimes)
        {
            string str;
            // Hours count the whole total, and days are split off only past 24 hours, where
            // seconds are dropped: 90061 gives "1D:01H:01M", 3661 gives "1:01:01" and 59 gives
            // "00:59".
            int hours = (int)(coolTimes / 3600);
            int mins = (int)((coolTimes % 3600) / 60);
            int sec = (int)((coolTimes % 3600) % 60);
            if (hours >= 24)
            {
                int dday = hours / 24;
                str = dday + "D:";
                hours = hours % 24;
                str += hours < 10 ? "0" + hours : "" + hours;
                str += "H:";
                str += mins < 10 ? "0" + mins : "" + mins;
                str += "M";
            }
            else
            {
                str = hours == 0 ? "" : hours + ":";
                str += mins < 10 ? "0" + mins + ":" : "" + mins + ":";
                str += sec < 10 ? "0" + sec : "" + sec;
            }
            return str;
        }

        public static string GetCoolTimeStr2(long coolTimes)
        {
            string str;
            int hours = (int)(coolTimes / 3600);
            int mins = (int)((coolTimes % 3600) / 60);
            int sec = (int)((coolTimes % 3600) % 60);
            // Unlike GetCoolTimeStr, hours are never split into days or padded, so 3725 gives
            // "1H:02M:05S".
            str = hours == 0 ? "" : hours + "H:";
            str += mins < 10 ? "0" + mins : "" + mins;
            str += "M:";
            str += sec < 10 ? "0" + sec : "" + sec;
            str += "S";
            return str;
        }

        public static bool IsSameDay(string timeStr)
        {
            long timestamp;
            // An unparseable string leaves timestamp at 0, which is the epoch, so the method
            // returns false.
            long.TryParse(timeStr, out timestamp);
            DateTime dateTime = ConvertLongToDateTime(timestamp);
            // Returns true when the day of month matches and less than a full day has passed, or
            // when the stored stamp lies ahead of now.
            if ((DateTime.Now.Day == dateTime.Day && (DateTime.Now - dateTime).Days < 1) || GetTimeStamp() < timestamp)
            {
                return true;
            }
            return false;
        }
    }
}
