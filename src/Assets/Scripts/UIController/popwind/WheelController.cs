using Assets.Scripts.Utils;
using DG.Tweening;
using Framework.SQLite3;
using Framework.Tools;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController.popwind
{
    /// <summary>
    /// The milestone wheel. A milestone whose level the player has reached can be spun once: the
    /// spin picks a coin prize by weight, saves the milestone as played, turns the wheel onto the
    /// prize and then opens the reward window, which pays it.
    /// </summary>
    public class WheelController : MonoBehaviour
    {
        /// <summary>
        /// The prizes on the wheel's sectors, clockwise from the top, and their weights.
        /// </summary>
        public static readonly int[] Coins = { 200, 500, 300, 1000, 400, 2000, 600, 800 };
        public static readonly int[] Weights = { 20, 10, 20, 5, 20, 2, 13, 10 };

        private const float SPIN_TIME = 3f;
        private const int SPIN_ROUNDS = 5;

        Transform wheel;
        Button buttonSpin;
        MileStone mileStone;
        bool isSpinning;

        void Awake()
        {
            wheel = transform.Find("animator/root/Wheel");
            buttonSpin = transform.Find("animator/root/Button_spin").GetComponent<Button>();
            buttonSpin.onClick.AddListener(OnSpinClick);
            transform.Find("animator/root/Button_close").GetComponent<Button>().onClick.AddListener(OnCloseClick);
            for (int i = 0; i < Coins.Length; i++)
            {
                wheel.Find("Sector_" + i + "/Text_coin").GetComponent<Text>().text = Coins[i] + string.Empty;
            }
        }

        /// <summary>
        /// The sector of the last spin, or -1.
        /// </summary>
        public int Result { get; private set; }

        /// <summary>
        /// True while InMileStone can still be spun: its level is reached and it was not played.
        /// </summary>
        public static bool CanSpin(MileStone InMileStone)
        {
            return InMileStone != null && InMileStone.UnlockLevel <= Player.Instance.Level &&
                !DynamicData.GetInstance().EverPlayWheel(InMileStone.UnlockLevel);
        }

        public void Init(MileStone InMileStone)
        {
            mileStone = InMileStone;
            Result = -1;
            isSpinning = false;
            wheel.localRotation = Quaternion.identity;
            buttonSpin.enabled = CanSpin(mileStone);
        }

        public void OnSpinClick()
        {
            if (isSpinning || !CanSpin(mileStone))
            {
                return;
            }
            isSpinning = true;
            buttonSpin.enabled = false;
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);

            int[] sectors = new int[Coins.Length];
            for (int i = 0; i < sectors.Length; i++)
            {
                sectors[i] = i;
            }
            Result = Utility.RandomWithWeight(sectors, Weights);
            int coins = Coins[Result];

            // Saved before the wheel turns, so the prize is won once even if the window closes
            // during the turn.
            DynamicData.GetInstance().Insert(new MileStoneData(mileStone.ID, mileStone.UnlockLevel, (int)TimeUtil.GetTimeStamp()));

            float angle = 360f * SPIN_ROUNDS + 360f / Coins.Length * Result;
            wheel.DOLocalRotate(new Vector3(0f, 0f, -angle), SPIN_TIME, RotateMode.FastBeyond360).SetEase(Ease.InOutQuad).OnComplete(() =>
            {
                isSpinning = false;
                MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.Gain);
                PopWinManager.Instance.HideWind(gameObject, false);
                // The milestone on the map turns to played.
                MainFrontController.Instance.RefreshMailStone();
                MainFrontController.Instance.PopWheelReward(coins);
            });
        }

        public void OnCloseClick()
        {
            if (isSpinning)
            {
                return;
            }
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
            PopWinManager.Instance.HideWind(gameObject, false);
        }
    }
}
