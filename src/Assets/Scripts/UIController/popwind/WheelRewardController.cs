using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController.popwind
{
    /// <summary>
    /// Shows the coins won on the milestone wheel; Claim pays them (counted up on the gold bar)
    /// and closes the window. The coins are paid once per Init.
    /// </summary>
    public class WheelRewardController : MonoBehaviour
    {
        private int coins;
        private GameObject chest;

        void Awake()
        {
            transform.Find("Button_ok").GetComponent<Button>().onClick.AddListener(OnClaimClick);
            chest = transform.Find("chest").gameObject;
        }

        public void Init(int InCoins)
        {
            chest.SetActive(true);
            transform.Find("Text_coin").GetComponent<Text>().text = InCoins + string.Empty;
            this.coins = InCoins;
        }

        private void OnClaimClick()
        {
            if (coins > 0)
            {
                MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.CoinsCollect);
                // Run on the lobby, which outlives this window, so the count-up ends and pays.
                StartCoroutineOnLobby(coins);
                coins = 0;
            }
            PopWinManager.Instance.HideWind(gameObject, false);
            chest.SetActive(false);
        }

        private void StartCoroutineOnLobby(int InCoins)
        {
            MainFrontController.Instance.StartCoroutine(MainFrontController.Instance.ScrollGold(InCoins));
        }
    }
}
