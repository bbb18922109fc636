/*
 * Fills a level start board for the current level: its number, gold cost, star display and up to
 * Props.Length booster slots, each showing the owned count and either a selection toggle or a buy
 * prompt. Init runs when another script calls it, and again whenever PropsController raises
 * changeProps while the board is enabled. Init also raises RankAction with the rank panel so a
 * listener can fill in rankings. Booster choices live in propInfos, which are fetched through
 * DynamicData.Handle, toggled by slot clicks and written back with UpdateOrInsert when Play is
 * pressed or the board closes.
 */
using Assets.PeltaLor.Analysis;
using Assets.Scripts.Data;
using Assets.Scripts.Utils;
using Framework.SQLite3;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController
{
    public class PlayBoardController : MonoBehaviour
    {
        /// <summary>
        /// Raised from Init with 0, the current level id and the rank panel; being static, every
        /// subscriber hears every board that calls Init.
        /// </summary>
        public static event Action<int ,int , Transform> RankAction; 
        /// <summary>
        /// Star icons: HideStars turns off the first three, then Init turns on the first N, where N
        /// is the level's star count.
        /// </summary>
        public GameObject[] Stars;
        /// <summary>
        /// Booster slot objects, each with a Button and children named Image, Text, Image_add and
        /// Image_check; slots beyond the level's tool count are hidden.
        /// </summary>
        public GameObject[] Props;
        private Transform RankPanel;
        private Text textId;
        private Level level;
        private List<Item> tools;
        /// <summary>
        /// Selection record per slot, indexed like Props; it is kept across Init calls, so a
        /// toggled choice survives a refresh while the slot still holds the same booster ID.
        /// </summary>
        private PropInfo[] propInfos;
        void Awake()
        {
            textId = transform.Find("animator/Level_Info/Text_Level").GetComponent<Text>();
            RankPanel = transform.Find("animator/Rank_Info");
            transform.Find("animator/Level_Info/Button_Play").GetComponent<Button>().onClick.AddListener(OnPlayClick);
            // These two buttons call MainFrontController directly, so MainFrontController.Instance
            // must exist by the time this Awake runs.
            transform.Find("animator/Level_Info/Button_share").GetComponent<Button>().onClick.AddListener(MainFrontController.Instance.OnShareClick);
            transform.Find("animator/Level_Info/Button_FaceBook").GetComponent<Button>().onClick.AddListener(MainFrontController.Instance.OnFacebookRequestClick);
        }

        void OnEnable()
        {
            // Subscribing only while enabled means a change in booster counts rebuilds the slots
            // here, and the unsubscribe in OnDisable stops a hidden board from being refreshed.
            PropsController.changeProps += Init;
        }
        void OnDisable()
        {
            PropsController.changeProps -= Init;
        }

        public void Init()
        {


            // levelId keys the static tables and the rank request, while currentLevel is the
            // number shown to the player and the one written to the error log.
            int levelId = LocalDynamicData.GetInstance().CurrentLevel;
            int currentLevel = LocalDynamicData.GetInstance().GetCurrentLevelIndex();

            if (RankAction != null)
            {
                RankAction(0,levelId,RankPanel);
            }

            tools = StaticData.GetInstance().GetLevelTools(levelId);
            // Stars are cleared before the null check, so a missing level leaves no stars from the
            // previously shown level.
            HideStars();
            level = StaticData.GetInstance().GetLevelById(levelId);
            if (level == null)
            {
                Debug.LogError("Not Level : " + currentLevel);
                return;
            }
            // Prefixing string.Empty turns the index into its decimal text, so 12 shows as "12".
            textId.text = string.Empty + currentLevel;
            transform.Find("animator/Level_Info/Button_Play/But/gold").GetComponent<Text>().text = level.StageCostGold + string.Empty;

            int propsNum = Props.Length;
            // Sized once from Props.Length on the first Init that finds a level, then reused by
            // later calls.
            if (propInfos == null)
            {
                propInfos = new PropInfo[propsNum];
            }
            for (int i = 0; i < propsNum; i++)
            {
                if (i < tools.Count)
                {
                    Props[i].SetActive(true);
                    Sprite sprite = Resources.Load("Texture/UI/" + tools[i].Icon, typeof(Sprite)) as Sprite;
                    Props[i].transform.Find("Image").GetComponent<Image>().sprite = sprite;
                    // The image is resized to the sprite's texture rect, so each icon keeps its
                    // native pixel size.
                    Props[i].transform.Find("Image").GetComponent<RectTransform>().sizeDelta = sprite.textureRect.size;
                    int count = DynamicData.GetInstance().GetItemData(tools[i].ID).Count;

                    Props[i].transform.Find("Text").GetComponent<Text>().text = count + string.Empty;

                    // index copies i so each delegate captures its own slot number rather than the
                    // loop variable's final value.
                    int index = i;
                    Button btn = Props[i].GetComponent<Button>();
                    GameObject addGo = Props[i].transform.Find("Image_add").gameObject;
                    GameObject checkGo = Props[i].transform.Find("Image_check").gameObject;

                    // Init can run many times on the same buttons; clearing first keeps a click
                    // from firing one handler per earlier Init.
                    btn.onClick.RemoveAllListeners();

                    // A saved selection is loaded when the slot holds no record or another
                    // booster's; if none exists it starts unselected (state 0).
                    if (propInfos[i] == null || propInfos[i].ID != tools[index].ID)
                    {
                       propInfos[i] = DynamicData.Handle.SelectOrInsertByID<PropInfo>(tools[index].ID);
                        if (propInfos[i] == null)
                        {
                            propInfos[i] = new PropInfo(tools[index].ID, 0);
                        }
                    }
                   

                    // With stock, the check mark mirrors the stored state and a click flips it;
                    // with none, the add icon shows and a click opens the purchase popup for that
                    // booster.
                    if (count > 0)
                    {
                        addGo.SetActive(false);
                        checkGo.SetActive(1 == propInfos[index].State);
                        btn.onClick.AddListener(delegate
                        {
                            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.ToolSelect);
                            checkGo.SetActive(!checkGo.activeSelf);
                            // The new state stays in memory only until OnPlayClick or OnBoardClose
                            // writes propInfos to storage.
                            propInfos[index].State = (checkGo.activeSelf ? 1 : 0);
                            
                        }
                        );
                    }
                    else
                    {
                        addGo.SetActive(true);
                        checkGo.gameObject.SetActive(false);
                        btn.onClick.AddListener(delegate
                        {
                            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.ToolSelect);
                            MainFrontController.Instance.PopPropsWind(tools[index].ID, null, null);
                        }
                        );
                    }
                }
                else
                {
                    Props[i].SetActive(false);
                }
            }

            int star = StaticData.GetInstance().GetLevelStarBylevel(level);
            // Stars has to hold at least as many entries as the level's star count; HideStars assumes
            // three.
            for (int i = 0; i < star; i++)
            {
                Stars[i].SetActive(true);
            }

        }

        /// <summary>
        /// Starting needs enough gold and a life: gold is compared first, then ConsumeLife must
        /// return true before gold is deducted. For example, a cost of 50 with 40 gold opens the
        /// need-gold popup, while 60 gold and a life leave 10 gold and enter the game.
        /// </summary>
        public void OnPlayClick()
        {
            MainFrontController.Instance.HideSettings();
            string statustr;
            if (Player.Instance.Gold >= level.StageCostGold)
            {
                // The status is logged as EnterGame whenever gold suffices, even if ConsumeLife
                // returns false and the game does not start.
                statustr = "EnterGame";
                if (PlayerInfoUtil.ConsumeLife())
                {
                    Player.Instance.Gold -= level.StageCostGold;
                    EnterGame();
                }
            }
            else
            {
                statustr = "OnHeartPurchaseClick";
                MainFrontController.Instance.PopNeedGold();
            }

            EventTracker.Instance().Add("ButtonClick", "OnPlayClick")
               .Add("Status", statustr)
               .LogEvent("PlayBaoard");
            LogUtils.LogFirstEvent("FirstOpenLevel");

            // Saving here also covers the paths where the game does not start, since OnBoardClose
            // only runs through EnterGame.
            for (int i = 0; i < propInfos.Length; i++)
            {
                if (propInfos[i] != null)
                {
                    DynamicData.Handle.UpdateOrInsert<PropInfo>(propInfos[i]);
                }
            }
        }
        void EnterGame()
        {
            OnBoardClose();
            MainFrontController.Instance.EnterGame();
        }
        void HideStars()
        {
            for (int i = 0; i < 3; i++)
            {
                Stars[i].SetActive(false);
            }
        }

        /// <summary>
        /// Saves every non-null selection before hiding, so choices persist whether the board is
        /// dismissed or left for the game. propInfos is only allocated by an Init that found a
        /// level, and this method reads its Length.
        /// </summary>
        public void OnBoardClose()
        {
            for (int i = 0; i < propInfos.Length; i++)
            {
                if (propInfos[i] != null)
                {
                    DynamicData.Handle.UpdateOrInsert<PropInfo>(propInfos[i]);
                }
            }
            PopWinManager.Instance.HideWind(this.gameObject, false);
        }
    }
}
