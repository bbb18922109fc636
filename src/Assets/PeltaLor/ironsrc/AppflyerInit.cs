/*
 * On Start, configures AppsFlyer with debug logging, an app ID and dev key, then requests
 * conversion data for the named callback object.
 */
using UnityEngine;
using Facebook.Unity;
using UnityEngine.SceneManagement;


namespace Assets.PeltaLor.ironsrc
{
    public class AppflyerInit : MonoBehaviour
    {


        private void Start()
        {

            AppsFlyer.setIsDebug(true);
            AppsFlyer.setAppID("YOUR_APP_ID");
            AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY");
            AppsFlyer.loadConversionData("AppsFlyerTrackerCallbacks");
        }
    }
}
