/*
 * Handles the in-game not-enough-gold popup. Yes hides it and opens the gold purchase flow, while
 * no only hides it. Each click plays a sound and logs an event.
 */
using Assets.Scripts.UIController;
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 需求金币面板.只用于游戏中
/// </summary>
public class NeedGoldController : MonoBehaviour
{

    void Awake()
    {
        transform.Find("animator/root/Button_yes").GetComponent<Button>().onClick.AddListener(OnQuitYesClick);
        transform.Find("animator/root/Button_no").GetComponent<Button>().onClick.AddListener(OnQuitNoClick);
    }

    //购买按钮
    public void OnQuitYesClick()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
        // The popup is hidden before the purchase window opens, so the two are not shown together.
        PopWinManager.Instance.HideWind(gameObject, false);
        MainFrontController.Instance.OnGoldPurchaseClick(null);

        //Event Track
        Assets.PeltaLor.Analysis.EventTracker.Instance().Add("ButtonClick", "OnQuitYesClick").LogEvent("NeedGoldBaoard");
    }

    //返回按钮
    public void OnQuitNoClick()
    {
        MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
        PopWinManager.Instance.HideWind(gameObject, false);
        //Event Track
        Assets.PeltaLor.Analysis.EventTracker.Instance().Add("ButtonClick", "OnQuitNoClick").LogEvent("NeedGoldBaoard");
    }
}
