/*
 * Shows the hearts-already-full notice, whose single button hides the window.
 */
using Assets.Scripts.UIController;
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 体力领满面板.
/// </summary>
public class NeedNotLiveController : MonoBehaviour
{
    void Awake()
    {
        transform.Find("animator/root/Button_no").GetComponent<Button>().onClick.AddListener(OnQuitNoClick);
    }

    public void OnQuitNoClick()
    {
        PopWinManager.Instance.HideWind(gameObject, false);
    }
}
