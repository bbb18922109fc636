/*
 * Drives the level-failed popup. PopFail fills in the level number, gold figures and retry price,
 * and raises RankAction so a listener can fill the rank panel. Retry charges the level's
 * StageCostGold and restarts the same level through CardHandle, or shows the gold popup when the
 * player is short. Close returns to the map, first advancing to the next level if
 * Constants.everSuccess is set. PopFail must run before retry, since it loads the level that retry
 * prices.
 */
using System;
using Assets.PeltaLor.FireBaseManager;
using Assets.Scripts.Data;
using Assets.Scripts.Utils;
using Framework.SQLite3;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController.popwind
{
    /// <summary>
    /// 失败面板控制器.
    /// </summary>
    public class FailController : MonoBehaviour
    {
        /// <summary>
        /// Static, so subscribers are shared by all instances. It is raised with 0, the current
        /// level ID and the rank panel.
        /// </summary>
        public static event Action<int, int, Transform> RankAction;

        Transform rankPanel;
        Text textLevel;
        Level level = null;

        void Awake()
        {
            rankPanel = transform.Find("animator/root/Rank_Info");
            textLevel = transform.Find("animator/root/Level_Info/Text_Level").GetComponent<Text>();
            transform.Find("animator/root/Level_Info/Button_Close").GetComponent<Button>().onClick.AddListener(OnCloseClick);
            transform.Find("animator/root/Level_Info/Button_Play").GetComponent<Button>().onClick.AddListener(OnRetryClick);

			transform.Find("animator/root/Level_Info/Button_fb").GetComponent<Button>().onClick.AddListener(OnFbRequestClick);
        }

        /// <summary>
        /// Pops the fail.
        /// </summary>
        public void PopFail(int inHandGold)
        {
            int currentLevel = LocalDynamicData.GetInstance().CurrentLevel;
            // Only the last four digits are shown: level 10023 displays as LEVEL 23.
            textLevel.text = "LEVEL " + currentLevel % 10000;

            level = StaticData.GetInstance().GetLevelById(currentLevel);

			int goldAward = inHandGold;

            transform.Find("animator/root/Level_Info/Text_Completion").GetComponent<Text>().text = string.Empty + 0;
            transform.Find("animator/root/Level_Info/Text_Streaks").GetComponent<Text>().text = string.Empty + goldAward;
            transform.Find("animator/root/Level_Info/Text_All").GetComponent<Text>().text = string.Empty + goldAward;

            transform.Find("animator/root/Level_Info/Button_Play/Text").GetComponent<Text>().text = level.StageCostGold + string.Empty;

            if (RankAction != null) RankAction(0, currentLevel, rankPanel);
			// Without an earlier success, both success flags are cleared.
			if (Assets.Scripts.define.Constants.everSuccess == false) {
				Assets.Scripts.define.Constants.is_success_level = false;
				Assets.Scripts.define.Constants.is_success_continue = false;
			}
        }

        /// <summary>
        /// Raises the retry click event.
        /// </summary>
        public void OnRetryClick()
        {
            // If no CardHandle exists or PopFail has not loaded a level, retry behaves like close.
            if (null != CardHandle.Instance && level != null)
            {
				if(Player.Instance.Gold >= level.StageCostGold)
				{
					Player.Instance.Gold -= level.StageCostGold;
		            // All popups are cleared before the level restarts, so none remain over the
		            // new game.
		            PopWinManager.Instance.ClearAllWind();
		            MainFrontController.Instance.HideSettings();
		            CardHandle.Instance.InitData(LocalDynamicData.GetInstance().CurrentLevel);
				}
				else
				{
					MainFrontController.Instance.PopNeedGold();
				}
            }
            else
            {
                OnCloseClick();
            }
        }

		public void OnFbRequestClick(){
			MainFrontController.Instance.OnFacebookRequestClick();
		}
        /// <summary>
        /// Raises the close click event.
        /// </summary>
        public void OnCloseClick()
        {
			// With everSuccess set, closing moves CurrentLevel to the next level's ID before the
			// map opens.
			if (Assets.Scripts.define.Constants.everSuccess) {
				int nextLevelId = StaticData.GetInstance().GetNextLevel(LocalDynamicData.GetInstance().CurrentLevel).ID;
				LocalDynamicData.GetInstance().CurrentLevel = nextLevelId;
			}

            PopWinManager.Instance.HideWind(gameObject,false);
            MainFrontController.Instance.EnterMap();
        }
    }
}
