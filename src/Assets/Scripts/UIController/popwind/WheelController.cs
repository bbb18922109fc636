using Assets.Scripts.define;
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
    /// spin picks a prize (an item and its count) by weight, saves the milestone as played, turns
    /// the wheel onto the prize and then claims it through ClaimUtil.ClaimWheelItem (a design the
    /// player owns is paid in gold through the reward window).
    /// </summary>
    public class WheelController : MonoBehaviour
    {
        /// <summary>
        /// The prizes on the wheel's sectors, clockwise from the top: the items (coins are 20000001,
        /// designs 20400001-20500010), their counts and their weights.
        /// </summary>
        public static readonly int[] Items = { 20000001, 20300003, 20000001, 20400001, 20000001, 20500002, 20000001, 20300004 };
        public static readonly int[] Counts = { 200, 1, 500, 1, 1000, 1, 300, 2 };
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
            for (int i = 0; i < Items.Length; i++)
            {
                Transform sector = wheel.Find("Sector_" + i);
                // Art from the folders the collection window uses: card designs, avatars, the rest UI.
                int id = Items[i];
                string folder = id == 20300001 || id == 20300002 || (id >= 20500001 && id < 20600000) ? Constants.CARD_PATH
                    : id >= 20400001 && id < 20500000 ? Constants.FIGURE_PATH : Constants.UI_PATH;
                sector.Find("Image_item").GetComponent<Image>().sprite = Resources.Load<Sprite>(folder + StaticData.GetInstance().GetItemById(id).Icon);
                sector.Find("Text_count").GetComponent<Text>().text = Counts[i] + string.Empty;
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

            int[] sectors = new int[Items.Length];
            for (int i = 0; i < sectors.Length; i++)
            {
                sectors[i] = i;
            }
            Result = Utility.RandomWithWeight(sectors, Weights);
            Item prize = StaticData.GetInstance().GetItemById(Items[Result]);
            int count = Counts[Result];

            // Saved before the wheel turns, so the prize is won once even if the window closes
            // during the turn.
            DynamicData.GetInstance().Insert(new MileStoneData(mileStone.ID, mileStone.UnlockLevel, (int)TimeUtil.GetTimeStamp()));

            // Sectors run clockwise from the top, so a clockwise turn of whole rounds less the
            // sector's angle stops with the sector at the top.
            float angle = 360f * SPIN_ROUNDS - 360f / Items.Length * Result;
            wheel.DOLocalRotate(new Vector3(0f, 0f, -angle), SPIN_TIME, RotateMode.FastBeyond360).SetEase(Ease.InOutQuad).OnComplete(() =>
            {
                isSpinning = false;
                MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.Gain);
                PopWinManager.Instance.HideWind(gameObject, false);
                // The milestone on the map turns to played.
                MainFrontController.Instance.RefreshMailStone();
                ClaimUtil.ClaimWheelItem(prize, count, "Wheel", null);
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
