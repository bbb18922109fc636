/*
 * Hooks the popup's OK button so that pressing it asks PopWinManager to hide this popup's game
 * object.
 */
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController
{
    public class NetworkErrorController : MonoBehaviour
    {
        // Use this for initialization
        void Awake()
        {
            transform.Find("animator/root/Button_ok").GetComponent<Button>().onClick.AddListener(OnQuitNoClick);
        }

        public void OnQuitNoClick()
        {
            PopWinManager.Instance.HideWind(this.gameObject, false);
        }
    }
}
