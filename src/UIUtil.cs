/*
 * Formats second counts as zero-padded clock text with spaced colons. It also turns a date string
 * into the whole seconds left until that date, or "Done" once that moment has passed.
 */
using UnityEngine;
using System;

public class UIUtil
{

    public static string ShowTimeHour(long t)
    {
        string str = string.Empty;

        // Hours are not wrapped into days, so 90061 gives "25 : 01 : 01".
        int hour = (int)(t / (60 * 60));
        if (hour < 10)
        {
            str += "0";
        }
        str += hour.ToString() + " : ";
        int minute = (int)((t - hour * 60 * 60) / 60);
        if (minute < 10)
        {
            str += "0";
        }
        str += minute.ToString() + " : ";
        int second = (int)((t - hour * 60 * 60) % 60);
        if (second < 10)
        {
            str += "0";
        }
        str += second.ToString();

        return str;
    }

    public static string ShowTimeMinute(int t)
    {
        string str = string.Empty;

        // Minutes are not capped at 59, so 3725 gives "62 : 05".
        int minute = t / 60;
        if (minute < 10)
        {
            str += "0";
        }
        str += minute.ToString() + " : ";
        int second = (t - minute * 60) % 60;
        if (second < 10)
        {
            str += "0";
        }
        str += second.ToString();

        return str;
    }

    /// <summary>
    /// Gets the date diff.
    /// </summary>
    /// <returns>The date diff.</returns>
    /// <param name="date_count_donw">Date count donw.</param>
    public static string GetDateDiff(string date_count_donw)
    {
        long local_time = 0;
        long diff = 0;

        // This is checked before parsing because Convert.ToDateTime throws FormatException on text
        // it cannot read as a date, such as this marker.
        if (date_count_donw.Equals("Done"))
        {
            return date_count_donw;
        }

        DateTime c = Convert.ToDateTime(date_count_donw);
        // Ticks are 100-nanosecond units, so dividing by 10,000,000 gives whole seconds;
        // local_time stays 0 and adds nothing.
        long ticks = c.Ticks / 10000000 + local_time;

        long nowTicks = DateTime.Now.Ticks / 10000000;

        if (nowTicks >= ticks)
        {
            return "Done";
        }

        diff = ticks - nowTicks;

        // For example, a target 90 seconds ahead returns "90".
        return diff.ToString();
    }
}
