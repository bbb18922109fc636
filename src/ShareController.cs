/*
 * Shows a screenshot from a dedicated screen camera in a pop-up and lets the player share it. When
 * a ScreenCamera object exists, Awake writes the total-score achievement count into the
 * ScreenCanvas score label, enables the camera and captures a screen-sized rectangle into the
 * pop-up image through ScreenShotUtils. Sharing closes the pop-up first, then uses a NativeShare
 * component on ScreenCanvas, adding one if it is absent. Closing disables the camera again.
 */
using Framework.SQLite3;
using Assets.Scripts.Data;
using Assets.Scripts.Manager;
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;
using Framework;
using Assets.Scripts.UIController;
using Assets.Scripts.define;

public class ShareController : MonoBehaviour
{
    private Image imgShot;
    private Camera mCamera;
    GameObject ScreenCanvas;
    void Awake()
    {
        imgShot = transform.Find("animator/Image").GetComponent<Image>();
        transform.Find("animator/Button_share").GetComponent<Button>().onClick.AddListener(OnShareClick);
        transform.Find("animator/Button_close").GetComponent<Button>().onClick.AddListener(OnCloseClick);
        ScreenCanvas = GameObject.Find("ScreenCanvas");
        if (GameObject.Find("ScreenCamera") != null)
        {
            //刷新截图数据
            if (ScreenCanvas != null && ScreenCanvas.transform.Find("Score") != null)
            {
                AchievementData achievementData = Framework.SQLite3.DynamicData.GetInstance().GetAchievementDataByIndex((int) Constants.AchieveInfo.ScoreAll);
                if (achievementData != null)
                {
                    // Updated before the capture below so the screenshot shows the current total,
                    // for example "Score:1200".
                    ScreenCanvas.transform.Find("Score").GetComponent<Text>().text = "Score:" + achievementData.Count;
                }
            }

            //截取当前摄像机实时图像
            Rect rect = new Rect(0, 0, Screen.width, Screen.height);
            mCamera = GameObject.Find("ScreenCamera").GetComponent<Camera>();
            mCamera.enabled = true;
            ScreenShotUtils.ScreenShotCamera(mCamera, rect, imgShot);
        }
    }

    public void OnShareClick()
    {
        OnCloseClick();
        if (GameObject.Find("ScreenCanvas") != null)
        {
            NativeShare nativeShare = GameObject.Find("ScreenCanvas").GetComponent<NativeShare>();
            if (null == nativeShare)
            {
                nativeShare = GameObject.Find("ScreenCanvas").AddComponent<NativeShare>();
            }
            nativeShare.ShareScreenshotWithText("text");
        }
    }

    public void OnCloseClick()
    {
        // mCamera stays null when no ScreenCamera was found in Awake, so there is then nothing to
        // disable.
        if (mCamera != null)
        {
            mCamera.enabled = false;
        }
        MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
        PopWinManager.Instance.HideWind(gameObject);
    }
}
