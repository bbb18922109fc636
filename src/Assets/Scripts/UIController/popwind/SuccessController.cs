using System;
using System.Collections;
using Assets.Scripts.Data;
using Assets.Scripts.define;
using Assets.Scripts.Utils;
using Framework.SQLite3;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController.popwind
{
    /// <summary>
    /// 胜利面板控制器. Shows the won level's score, stars and the coins won in it (already paid
    /// during play), opens the next level, and leads back to the map: Close stays there, Next
    /// walks on and opens the next level's board.
    /// </summary>
    public class SuccessController : MonoBehaviour
    {
        /// <summary>
        /// Raised on each success pop-up with a mode of 1, the won level id and the rank panel to
        /// fill; listeners must not keep the panel past the pop-up.
        /// </summary>
        public static event Action<int, int, Transform> RankAction;

        private const int STAR_MAX = 3;

        Transform rankPanel;
        Text textLevel;
        Text textScore;
        Text textGold;
        GameObject[] stars;
        Button buttonClose;
        Button buttonNext;
        Level level = null;

        void Awake()
        {
            rankPanel = transform.Find("animator/root/Rank_Info");
            textLevel = transform.Find("animator/root/Level_Info/Text_Level").GetComponent<Text>();
            textScore = transform.Find("animator/root/Level_Info/Text_Score").GetComponent<Text>();
            textGold = transform.Find("animator/root/Level_Info/Text_All").GetComponent<Text>();
            stars = new GameObject[STAR_MAX];
            for (int i = 0; i < STAR_MAX; i++)
            {
                stars[i] = transform.Find("animator/root/Level_Info/Stars/Star_" + (i + 1)).gameObject;
            }
            buttonClose = transform.Find("animator/root/Level_Info/Button_Close").GetComponent<Button>();
            buttonNext = transform.Find("animator/root/Level_Info/Button_Next").GetComponent<Button>();
            buttonClose.onClick.AddListener(OnCloseClick);
            buttonNext.onClick.AddListener(OnNextClick);
            transform.Find("animator/root/Level_Info/Button_fb").GetComponent<Button>().onClick.AddListener(OnFbRequestClick);
        }

        /// <summary>
        /// The stars that the shown score earned.
        /// </summary>
        public int StarCount { get; private set; }

        /// <summary>
        /// Fills the panel for the current level won with inScore points and inHandGold coins:
        /// the next level opens at once, then the score counts up and the stars appear one by
        /// one.
        /// </summary>
        public IEnumerator PopSuccess(int inScore, int inHandGold)
        {
            int currentLevel = LocalDynamicData.GetInstance().CurrentLevel;
            level = StaticData.GetInstance().GetLevelById(currentLevel);
            // 10010023 displays as "LEVEL 23", as in the fail panel.
            textLevel.text = "LEVEL " + currentLevel % 10000;
            textScore.text = string.Empty + 0;
            textGold.text = string.Empty + inHandGold;
            StarCount = StaticData.GetInstance().GetLevelStar(level, inScore);
            for (int i = 0; i < STAR_MAX; i++)
            {
                stars[i].SetActive(false);
            }

            // The win is kept for the map (the avatar walks on) and for a later fail of a replay
            // (its close still moves on).
            Constants.everSuccess = true;
            Constants.is_success_level = true;
            Constants.is_success_continue = false;
            OpenNextLevel(currentLevel);

            if (RankAction != null) RankAction(1, currentLevel, rankPanel);
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.Congratulations);

            // The score counts up in ten steps.
            WaitForSeconds wait = new WaitForSeconds(0.05f);
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.PointScroll);
            for (int step = 1; step <= 10; step++)
            {
                textScore.text = string.Empty + inScore * step / 10;
                yield return wait;
            }

            for (int i = 0; i < StarCount && i < STAR_MAX; i++)
            {
                yield return new WaitForSeconds(0.3f);
                stars[i].SetActive(true);
                MonoSingleton<AudioManager>.Instance.PlaySound((AudioName)((int)AudioName.Star1 + i));
            }
        }

        /// <summary>
        /// Opens the level after the won one (the player's level moves on when it was the
        /// highest) and marks a new planet, whose opening the planet view then plays.
        /// </summary>
        void OpenNextLevel(int inLevelId)
        {
            int oldLevel = Player.Instance.Level;
            Level next = StaticData.GetInstance().GetNextLevel(inLevelId);
            if (next != null && Player.Instance.Level < next.ID)
            {
                Player.Instance.Level = next.ID;
            }
            DynamicData.GetInstance().JudgeLevel();
            // The planet is the middle part of the id: 10020001 is on planet 2.
            if (Player.Instance.Level / 10000 != oldLevel / 10000 && Player.Instance.Level > oldLevel)
            {
                Constants.open_new_planet = true;
                Constants.enter_new_planet = true;
            }
        }

        public void OnFbRequestClick()
        {
            MainFrontController.Instance.OnFacebookRequestClick();
        }

        /// <summary>
        /// Back to the map with the next level chosen.
        /// </summary>
        public void OnCloseClick()
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
            Constants.is_success_continue = false;
            Leave();
        }

        /// <summary>
        /// Back to the map, where the avatar walks on and the next level's board opens (unless a
        /// milestone wheel waits).
        /// </summary>
        public void OnNextClick()
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
            Constants.is_success_continue = true;
            Leave();
        }

        void Leave()
        {
            Level next = StaticData.GetInstance().GetNextLevel(LocalDynamicData.GetInstance().CurrentLevel);
            if (next != null && next.ID <= Player.Instance.Level)
            {
                LocalDynamicData.GetInstance().CurrentLevel = next.ID;
            }
            PopWinManager.Instance.HideWind(gameObject, false);
            MainFrontController.Instance.EnterMap();
        }
    }
}
