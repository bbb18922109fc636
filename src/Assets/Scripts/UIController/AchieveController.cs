/*
 * Runs a three-tab achievement popup. Awake loads each tab's achievement definitions from
 * StaticData once and wires the tab buttons. Init saves the current achievement total, builds the
 * current tab's rows and sets the red tab icons from Player.Instance.AchiList. Each row compares
 * the stored count with its current level's threshold and shows a claim button, a go button that
 * closes the window, or neither. Claiming raises the level, saves it, grants rewards and rebuilds
 * the tab in place. On a normal tab open, the panel scrolls to the first claimable row, and tab
 * switches are ignored until that scroll's duration has passed.
 */
using Assets.PeltaLor.Analysis;
using Assets.Scripts.Data;
using Assets.Scripts.define;
using Assets.Scripts.Utils;
using DG.Tweening;
using Framework.SQLite3;
using Framework.Tools;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Assets.Scripts.define.Constants;

namespace Assets.Scripts.UIController
{
    public class AchieveController : MonoBehaviour
    {
        private Transform panel;
        private List<GameObject> tabImage;
        private Vector2 cardSize;
        private Vector2 goldSize;
        /// <summary>
        /// One definition list per tab, indexed by tab number minus one.
        /// </summary>
        private List<List<Achievement>> achiLists;
        private GameObject achiPrefab;
        private List<GameObject> iconList;
        /// <summary>
        /// Per-tab counter read from Player.Instance.AchiList; a positive entry shows that tab's
        /// red icon, and each claim lowers the current tab's entry by one.
        /// </summary>
        private List<int> achiNewList;
        private int currentTab;
        /// <summary>
        /// Index of the first claimable row in the last build, or -1 when the tab has none; it is
        /// used as the auto-scroll target.
        /// </summary>
        private int claimItemIndex;
        /// <summary>
        /// Row height in panel units, shared by the panel height and the scroll offset.
        /// </summary>
        private static int _itemHeight;
        /// <summary>
        /// True while an auto-scroll tween runs; WaitStop clears it after the tween's duration.
        /// </summary>
        private bool isMoving;
        private AchievementData achiData;

        private void Awake()
        {
            panel = transform.Find("animator/root/AchiScroll/Panel");
            transform.Find("animator/root/Button_close").GetComponent<Button>().onClick.AddListener(OnAchieveClose);
            achiPrefab = Resources.Load("prefab/Item_achi") as GameObject;
            tabImage = new List<GameObject>();
            achiLists = new List<List<Achievement>>();
            iconList = new List<GameObject>();
            for (int i = 0; i < 3; i++)
            {
                // j is the 1-based tab number and is declared inside the loop, so each listener
                // captures its own value rather than the final loop value.
                int j = i + 1;
                GameObject icon = transform.Find("animator/root/redIcon" + j).gameObject;
                GameObject image_select = transform.Find("animator/root/Image_select" + j).gameObject;
                tabImage.Add(image_select);//初始化数组
                var achiList = StaticData.GetInstance().GetAchieveByType(j);
                transform.Find("animator/root/Tab_" + j).GetComponent<Button>().onClick.AddListener(() => {
                    InitAchiList(j);
                });
                image_select.GetComponent<Button>().onClick.AddListener(() => {
                    InitAchiList(j);
                });
                achiLists.Add(achiList);
                iconList.Add(icon);
            }

            // Reward icon sizes: cardSize for card-item rewards and goldSize for all other
            // rewards.
            cardSize = new Vector2(55, 77);
            goldSize = new Vector2(55, 52);

            _itemHeight = 185;
            // Only set here, so a later Init reopens the tab the player last viewed.
            currentTab = 1;

        }


        public void Init()
        {
            achiData = DynamicData.GetInstance().GetAchievementDataByIndex((int) AchieveInfo.AchievementCount);
            isMoving = false;
            InitAchiCount();
            InitAchiList(currentTab);
            achiNewList = Player.Instance.AchiList;
            ChangeIcon();
        }

        private void ChangeIcon()
        {
            if (achiNewList == null)
            {
                return;
            }
            // Entry i drives the red icon of tab i+1, so the list is expected to hold no more
            // entries than the three icons.
            for (int i=0;i< achiNewList.Count; i++)
            {
                iconList[i].SetActive(achiNewList[i] > 0);
            }
        }


        /// <summary>
        /// 获取数据库中的成就 并且更新数据
        /// </summary>
        private void InitAchiCount()
        {
            // Reloads the AchievementCount record, stores the total from GetAchievementCount in it
            // and saves it. If there is no record, nothing changes.
            achiData= DynamicData.GetInstance().GetAchievementDataByIndex((int) AchieveInfo.AchievementCount);
            if (achiData != null)
            {
                achiData.Count = DynamicData.GetInstance().GetAchievementCount();
                DynamicData.GetInstance().UpdateAchievementData(achiData, true);
            }


        }
        /// <summary>
        /// tab is 1-based. isMove marks a rebuild after a claim: it skips the isMoving guard and
        /// keeps the current scroll position.
        /// </summary>
        private void InitAchiList(int tab ,bool isMove=false)
        {
            Debug.Log("tab:" + tab);
            Debug.Log("isMoving:" + isMoving);

            // Tab switches are dropped while the auto-scroll tween from an earlier call is running;
            // a refresh after a claim (isMove) still runs. WaitStop clears the flag.
            if (isMoving && !isMove)
            {

                return;
            }
            currentTab = tab;
            for (int i = 0; i < tabImage.Count; i++)
            {
                tabImage[i].SetActive(tab == (i + 1));
            }
            // Reset before the rows are built so that InitAchiItem can record the first claimable
            // row.
            claimItemIndex = -1;
            Utility.clearPanel(panel);
            var achiList = achiLists[tab - 1];
            for (int i = 0; i < achiList.Count; i++)
            {
                Achievement achievement = achiList[i];
                AchievementData achiData = DynamicData.GetInstance().GetAchievementDataById(achievement.ID);
                // A definition with no stored record gets no row.
                if (achiData != null)
                {
                    GameObject achiItem = Instantiate(achiPrefab) as GameObject;
                    achiItem.transform.SetParent(panel, false);
                    InitAchiItem(i, achievement, achiItem, achiData);
                }

            }
            //设置panel的大小
            Vector2 sizeDelta = panel.GetComponent<RectTransform>().sizeDelta;
            // The height counts every definition in the tab, at 185 each; for example, 10
            // definitions give 1850.
            sizeDelta.y = achiList.Count * _itemHeight;
            panel.GetComponent<RectTransform>().sizeDelta = sizeDelta;

            if (isMove)
            {
                //保持在原来的位置
                panel.localPosition = panel.localPosition;
            }
            else if (claimItemIndex != -1)
            {
                // This keeps the last four rows in view. With 10 rows and claimable row 8, 8 >= 6,
                // so the target becomes 6. With fewer than four rows, the target is 0.
                if (claimItemIndex >= achiList.Count - 4)
                {
                    claimItemIndex = achiList.Count >= 4 ? achiList.Count - 4 : 0;
                }
                // The tween lasts (index + 1) * 0.2 s. For example, target 6 moves to y = 1110
                // over 1.4 s, and WaitStop waits the same time before allowing tab switches again.
                isMoving = true;
                panel.DOLocalMoveY(claimItemIndex * _itemHeight, (claimItemIndex + 1) * 0.2f);
                StartCoroutine(WaitStop((claimItemIndex + 1) * 0.2f));
            }
            else
            {
                // No claimable row, so the list starts at the top.
                panel.localPosition = Vector3.zero;
            }
        }

        

        /// <summary>
        /// The guard is cleared by elapsed time, not by a tween callback.
        /// </summary>
        private IEnumerator WaitStop(float time) {
            yield return new WaitForSeconds(time);
            isMoving = false;
        }

        /// <summary>
        /// 初始化每个achi
        /// </summary>
        /// <param name="index">achi在列表中的位置</param>
        /// <param name="achiData">achi数据库的achidata</param>
        /// <param name="achiItem">需要初始化的gameObj</param>
        private void InitAchiItem(int index,Achievement achievement,GameObject achiItem,AchievementData achiData)
        {
            // Progress holds one '|'-separated threshold per level, and achiData.Level counts the
            // levels already claimed.
            var progressList = achievement.Progress.Split('|');
            var curLv = achiData.Level < 0 ? 0 : achiData.Level;
            for(int j = 0; j < progressList.Length; j++)
            {
                // Marks each claimed level. For example, with Progress "10|50|100" and Level 2,
                // icon_1 and icon_2 are shown and icon_3 is hidden.
                achiItem.transform.Find("icon_" + (j + 1)).gameObject.SetActive(j + 1 <= curLv);
            }
            // Once every level is claimed (Level 3 in the example), this clamps to the last index,
            // so the threshold 100 stays on display.
            if (curLv >= progressList.Length)
            {
                curLv = progressList.Length - 1;
            }
            int processNum = int.Parse(progressList[curLv]);
            // Des is a format string; its {0} is filled with the current threshold text.
            var desRaw = string.Format(achievement.Des, progressList[curLv]);//描述
            // Longer descriptions get smaller fonts: 30 or more characters use 28, 25 to 29 use
            // 30, and anything shorter uses 40.
            if(desRaw.Length >= 30)
            {
                achiItem.transform.Find("Text_des").GetComponent<Text>().fontSize = 28;

            }else if(desRaw.Length >= 25)
            {
                achiItem.transform.Find("Text_des").GetComponent<Text>().fontSize = 30;
            }
            else
            {
                achiItem.transform.Find("Text_des").GetComponent<Text>().fontSize = 40;
            }
            achiItem.transform.Find("Text_des").GetComponent<Text>().text = desRaw;

            achiItem.transform.Find("Text_process").GetComponent<Text>().text = achiData.Count + "/" + processNum;//进度

            // ACHI_BACK IDs count downward toward the goal. The fill is threshold divided by
            // count; for example, threshold 5 and count 10 give 0.5, and the bar is full once
            // count drops to 5. A negative count shows "0/threshold" with a full bar.
            if (ACHI_BACK.Contains(achievement.ID))
            {
                if(achiData.Count<0)
                {
                    achiItem.transform.Find("Text_process").GetComponent<Text>().text = "0/"+ progressList[curLv];//进度
                    achiItem.transform.Find("bg/Image_process").GetComponent<Image>().fillAmount = 1;//进度
                    achiItem.transform.Find("bg_light/Image_process").GetComponent<Image>().fillAmount = 1;//进度

                }else
                {
                    achiItem.transform.Find("bg/Image_process").GetComponent<Image>().fillAmount = processNum * 1.0f / achiData.Count;//进度
                    achiItem.transform.Find("bg_light/Image_process").GetComponent<Image>().fillAmount = processNum * 1.0f / achiData.Count;//进度

                }
            }else
            {
                // Normal achievements fill by count divided by threshold; for example, 25 of 50
                // gives 0.5.
                achiItem.transform.Find("bg/Image_process").GetComponent<Image>().fillAmount = achiData.Count * 1.0f / processNum;//进度
                achiItem.transform.Find("bg_light/Image_process").GetComponent<Image>().fillAmount = achiData.Count * 1.0f / processNum;//进度
            }

            //奖励树枚
            var rewardIDList = achievement.RewardID.Split('&');
            // Both strings separate levels with '&' and the items within a level with '|', and
            // they are paired by position, so reward j of level curLv takes its amount from the
            // same slot.
            var rewardNumList = achievement.RewardNum.Split('&');
            
            // If there is no reward entry for the current level, the reward slots and buttons keep
            // the prefab's state.
            if (rewardIDList.Length > curLv)
            {
                var rewardInfo = rewardIDList[curLv].Split('|');
                var rewardNum = rewardNumList[curLv].Split('|');
                // At most three reward slots are filled; unused slots are hidden.
                for (int j = 0; j < 3; j++)
                {
                    if (j < rewardInfo.Length)
                    {
                        achiItem.transform.Find("reward" + (j + 1)).gameObject.SetActive(true);
                        achiItem.transform.Find("reward" + (j + 1)).Find("Text").GetComponent<Text>().text = StringUtil.ProcessNumOver3(rewardNum[j]);//进度
                        // Item IDs in this inclusive range load from the card texture folder at
                        // card size; every other item loads from the UI folder at gold size.
                        if(int.Parse(rewardInfo[j]) >= 20300001 && int.Parse(rewardInfo[j])<=20300002)
                        {
                            achiItem.transform.Find("reward" + (j + 1)).Find("Image_reward").GetComponent<Image>().sprite = Resources.Load("Texture/Card/" + StaticData.GetInstance().GetItemById(int.Parse(rewardInfo[j])).Icon, typeof(Sprite)) as Sprite;//奖励图标
                            achiItem.transform.Find("reward" + (j + 1)).Find("Image_reward").GetComponent<RectTransform>().sizeDelta = cardSize;
                        }else
                        {
                            achiItem.transform.Find("reward" + (j + 1)).Find("Image_reward").GetComponent<Image>().sprite = Resources.Load("Texture/UI/" + StaticData.GetInstance().GetItemById(int.Parse(rewardInfo[j])).Icon, typeof(Sprite)) as Sprite;//奖励图标
                            achiItem.transform.Find("reward" + (j + 1)).Find("Image_reward").GetComponent<RectTransform>().sizeDelta = goldSize;
                        }
                    }
                    else
                    {
                        achiItem.transform.Find("reward" + (j + 1)).gameObject.SetActive(false);
                    }
                }
                //未领取
                if (achiData.Level < rewardIDList.Length)
                {
                    // The threshold is met when count >= threshold for normal achievements, or
                    // count <= threshold for ACHI_BACK ones.
                    if ((ACHI_BACK.Contains(achievement.ID) && achiData.Count <= processNum) || (!ACHI_BACK.Contains(achievement.ID) && achiData.Count >= processNum))
                    {
                        // Only the first claimable row is kept as the scroll target.
                        if (claimItemIndex == -1)
                        {
                            claimItemIndex = index;
                        }
                        achiItem.transform.Find("Button_go").gameObject.SetActive(false);
                        achiItem.transform.Find("Button_claim").gameObject.SetActive(true);
                        achiItem.transform.Find("bg_light").gameObject.SetActive(true);
                        // Clearing first leaves exactly one claim handler on the button.
                        achiItem.transform.Find("Button_claim").GetComponent<Button>().onClick.RemoveAllListeners();
                        achiItem.transform.Find("Button_claim").GetComponent<Button>().onClick.AddListener(() =>
                        {
                            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
                            // The lambda captures this row's definition, record and reward arrays,
                            // so the click claims exactly the level shown.
                            OnItemClaimClick(achievement, achiItem, achiData, rewardInfo, rewardNum);
                        });

                    }
                    else
                    {
                        achiItem.transform.Find("Button_go").gameObject.SetActive(true);
                        achiItem.transform.Find("Button_claim").gameObject.SetActive(false);
                        achiItem.transform.Find("bg_light").gameObject.SetActive(false);
                        achiItem.transform.Find("Button_go").GetComponent<Button>().onClick.RemoveAllListeners();
                        achiItem.transform.Find("Button_go").GetComponent<Button>().onClick.AddListener(OnAchieveClose);
                    }
                }
                else
                {
                    achiItem.transform.Find("Button_go").gameObject.SetActive(false);
                    achiItem.transform.Find("Button_claim").gameObject.SetActive(false);
                    achiItem.transform.Find("bg_light").gameObject.SetActive(false);
                }
                achiItem.transform.Find("Button_gray").gameObject.SetActive(false);
            }
        }

        //领取成就按钮
        public void OnItemClaimClick(Achievement achievement, GameObject achiItem, AchievementData achiData, string[] rewardInfo, string[] rewardNum)
        {
            // The level is raised and saved before rewards are granted, and the rebuild below
            // reads the new level to show the next threshold or the finished state.
            achiData.Level++;
            //更新成就
            DynamicData.GetInstance().UpdateAchievementData(achiData, true);
            // Lowers the current tab's red-icon counter; it is written back to
            // Player.Instance.AchiList and the icons are refreshed after the rebuild.
            achiNewList[currentTab-1]--;
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.Achievement);
            ClaimUtil.ClaimRewards(rewardInfo, rewardNum, "Achievement", this.transform, null);

            InitAchiCount();
            // isMove true keeps the scroll position and gets past the isMoving guard, so a claim
            // still refreshes during an auto-scroll.
            InitAchiList(currentTab, true);
            Player.Instance.AchiList = achiNewList;
            ChangeIcon();

            //埋点
            EventTracker.Instance().Add("ButtonClick", "OnItemClaimClick").Add("Id", achiData.ID).
                Add("Count", achiData.Count).Add("Level", achiData.Level).LogEvent("AchivementBaoard");
        }

        //关闭按钮
        public void OnAchieveClose()
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
            // Also the handler for every row's go button.
            PopWinManager.Instance.HideWind(this.gameObject, false);
        }
    }

}
