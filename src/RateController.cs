/*
 * Runs a five-star rating pop-up. The star buttons set the chosen rating, and the rate button
 * sends a five-star choice to RateSup's rating flow while any lower choice goes to the contact-us
 * screen. Finishing with a reward marks the rating as done in PlayerPrefs and adds 20 gold; rating
 * later instead stores a time three days ahead. Every finish hides the window and runs the
 * callback given to Init.
 */
using System;
using Framework.SQLite3;
using Framework.Tools;
using Assets.Scripts.UIController;
using Assets.Scripts.UIController.pop;
using Assets.Scripts.define;
using Assets.Scripts.Data;
using Assets.Scripts.Manager;
using Assets.Scripts.Utils;
using Assets.PeltaLor.Analysis;
using DragonBones;
using UnityEngine;
using UnityEngine.UI;

public class RateController : MonoBehaviour
{
    private int rateStar;
    private RateSup rateSup;
    private Action callback;
    // Use this for initialization
    void Awake()
    {
        rateSup = GameObject.Find("PeltaLor").GetComponent<RateSup>();
        transform.Find("animator/root/Button_later").GetComponent<Button>().onClick.AddListener(onRateLater);
        transform.Find("animator/root/Button_rate").GetComponent<Button>().onClick.AddListener(onRateClick);
        for (int i = 1; i <= 5; ++i){
            // Copied on each pass so each listener passes its own star number instead of the
            // loop's final value.
            int index = i;
            transform.Find("animator/root/star" + i).GetComponent<Button>().onClick.AddListener(() =>
            {
                onStarClick(index);
            });
        }
        // Five stars are assumed until a star is clicked.
        rateStar = 5;
    }

    public void Init(Action InCallback)
    {
        callback = InCallback;
    }

   public void onStarClick(int count)
    {
        // Stars up to the count light up and the rest go dark; a count of 3 lights stars 1 to 3.
        for (int i = 1; i <= 5; ++i){
            if (i <= count)
            {
                transform.Find("animator/root/star" + i + "/light").gameObject.SetActive(true);
            }
            else {
                transform.Find("animator/root/star" + i + "/light").gameObject.SetActive(false);
            }
        }
        rateStar = count;
    }

    public void onRateClick()
    {
        Debug.Log("onRateClick");
        if(rateStar == 5)
        {
            EventTracker.Instance().Add("ButtonClick", "onRateClick")
                   .LogEvent("RateBaoard");
            // onRateOver(true) runs only when RateSup calls RateSuccess back.
            rateSup.Rate(RateSuccess);
        }
        else
        {
            onRateOver(true);
            MainFrontController.Instance.OnContactUsClick();
        }
    }

    void RateSuccess()
    {
        onRateOver(true);
    }

    public void onRateLater()
    {
        EventTracker.Instance().Add("ButtonClick", "onRateLater")
                .LogEvent("RateBaoard");
        onRateOver(false);
        // The timestamp for three days from now is saved as a decimal string.
        long time = TimeUtil.GetTimeStampByDate(System.DateTime.Now.AddDays(3));
        LocalDynamicData.GetInstance().RateTime = string.Format("{0}",time);
    }

    public void onRateOver(bool isAdd)
    {
        if (isAdd)
        {
            PlayerPrefs.SetInt("isRate", 1);
            Player.Instance.Gold = Player.Instance.Gold + 20;
            MainFrontController.Instance.PlayEffect("Effect", transform);
        }
        EventTracker.Instance().Add("ButtonClick", "onRateOver")
                .LogEvent("RateBaoard");
        PopWinManager.Instance.HideWind(gameObject);
        if (callback != null)
        {
            callback();
        }
    }
}
