/*
 * Wires an options popup: close hides it through PopWinManager, the policy and service buttons
 * call PlayerInfoUtil's privacy and terms handlers, and the restore button asks InAppPurchaseSup
 * to restore in-app purchases.
 */
using Assets.PeltaLor.support;
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

public class OptionBTNController : MonoBehaviour
{
    // Use this for initialization
    void Awake()
    {
        transform.Find("animator/root/Button_close").GetComponent<Button>().onClick.AddListener(OnQuitNoClick);
        transform.Find("animator/root/PolicyBTN").GetComponent<Button>().onClick.AddListener(OnPolicyClick);
        transform.Find("animator/root/ServiceBTN").GetComponent<Button>().onClick.AddListener(OnServiceClick);
        // The lookup uses the exact child name RestpreBTN, so the scene object must carry that
        // name for Find to succeed.
        transform.Find("animator/root/RestpreBTN").GetComponent<Button>().onClick.AddListener(OnRestoreClick);
    }


    public void OnQuitNoClick()
    {
        PopWinManager.Instance.HideWind(this.gameObject, false);
    }

    public void OnPolicyClick()
    {
        PlayerInfoUtil.OnPrivacyClick();
    }

    public void OnServiceClick()
    {
        PlayerInfoUtil.OnTermuseClick();
    }

    public void OnRestoreClick() {
        InAppPurchaseSup.Instance.RestoreAppPurchase();
    }
}
