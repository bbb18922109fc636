/*
 * Stores a video-ad show flag in PlayerPrefs as 1 or 0 and reads it back as a bool.
 */
using UnityEngine;

namespace Assets.Script.utils
{
    class AdsUtils
    {
        public static void setInterStutas(bool isShow)
        {

            if (isShow)
            {
                PlayerPrefs.SetInt("video_ad_show", 1);
            }
            else
            {
                PlayerPrefs.SetInt("video_ad_show", 0);
            }
        }

        public static bool getIntersStutas()
        {
            // The default of 1 makes the flag read true until setInterStutas(false) stores 0. Any
            // nonzero stored value also reads true.
            int stutas = PlayerPrefs.GetInt("video_ad_show", 1);
            if (stutas == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
