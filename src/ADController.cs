/*
 * Switches a popup between two text messages depending on whether an ad is available, and closes
 * the popup through PopWinManager when its no-button is clicked.
 */
using UnityEngine;

/// <summary>
/// 观看额外广告
/// </summary>
public class ADController : MonoBehaviour
{
    private GameObject textNo;
    private GameObject textCount;

    private void Awake()
    {
        transform.Find("animator/root/Button_no").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnQuitNoClick);
        textNo = transform.Find("animator/root/Text_noad").gameObject;
        textCount = transform.Find("animator/root/Text_overcount").gameObject;
        textCount.SetActive(false);
        textNo.SetActive(true);
    }

    /// <summary>
    /// Call this only after Awake, because it uses the two text objects that Awake looks up.
    /// </summary>
    public void Init(bool hasAd)
    {
        textCount.SetActive(hasAd);
        textNo.SetActive(!hasAd);
    }

    public void OnQuitNoClick()
    {
        Assets.Scripts.Utils.PopWinManager.Instance.HideWind(gameObject, false);
    }
}
