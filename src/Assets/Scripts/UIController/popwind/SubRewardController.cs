/*
 * Shows a pop-up with a chest and a coin amount, and on claim scrolls those coins into the gold
 * display, records the claim time and count, and closes itself.
 */
using Assets.PeltaLor.support;
using Assets.PeltaLor.Analysis;
using Assets.Scripts.define;
using Assets.Scripts.Utils;
using Framework.SQLite3;
using Framework.Tools;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController.popwind
{
    public class SubRewardController : MonoBehaviour
    {
        private int coins;
        private GameObject chest;
        // Use this for initialization
        void Awake()
        {
            transform.Find("Button_ok").GetComponent<Button>().onClick.AddListener(OnClaimClick);
            chest = transform.Find("chest").gameObject;
        }


        /// <summary>
        /// Call before showing the pop-up; it sets the amount that is granted on claim.
        /// </summary>
        public void Init(int InCoins)
        {
            chest.SetActive(true);
            transform.Find("Text_coin").GetComponent<Text>().text = InCoins + string.Empty;
            this.coins = InCoins;
        }


        private void OnClaimClick()
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.CoinsBuyBTN);
            StartCoroutine(MainFrontController.Instance.ScrollGold(coins));
            // Stores the claim count and timestamp on Player, then hides the top subscription
            // icon.
            Player.Instance.SubCltNums++;
            Player.Instance.SubscribeTime = TimeUtil.GetTimeStamp().ToString();
            MainFrontController.Instance.SetTopIconActive((int)Constants.TopItem.Subscription, false);
            PopWinManager.Instance.HideWind(gameObject, false);
            chest.SetActive(false);
        }

    }
}
