/*
 * Checks through Unity's Java bridge whether an Android package can be launched, and keeps two
 * package names as constants for callers.
 */
using System;
using UnityEngine;

namespace Assets.Script.peltalor.define
{
    class AndroidUtils
    {
        public const String GOOGLE_PACKAGE_NAME = "com.android.vending";
        public const String FACEBOOK_PACKAGE_NAME = "com.facebook.katana";

        public static bool IsAppInstalled(string packageName)
        {

            // The result stays true only if the lookup neither throws nor returns null.
            bool installed = true;      //assume installed

            //making a call to com.unity3d.player.UnityPlayer
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
            AndroidJavaObject launchIntent = null;
            try
            {
                // Android's getLaunchIntentForPackage returns null when the package has no launch
                // intent, so a null result counts as not installed, just as an exception does.
                launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", packageName);
            }
            catch (Exception ex)
            {
                Debug.Log(ex.Message);
                installed = false;      //not installed
            }

            // Disposing the Java proxies releases their JNI references. launchIntent is disposed
            // only when a non-null object came back.
            jc.Dispose();
            currentActivity.Dispose();
            packageManager.Dispose();

            if (launchIntent != null)
            {
                launchIntent.Dispose();
            }
            else
            {
                installed = false;      //not installed
            }

            return installed;
        }
    }
}
