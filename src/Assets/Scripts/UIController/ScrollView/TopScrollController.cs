/*
 * Drives a top bar of item slots and a pop-out board that mirrors them. itemCode holds the slot
 * order, and iconState holds a red-dot flag per item code. ChangeContent rebuilds the "ContentN"
 * layout that matches the code count: it loads each slot's sprite from Resources by code and wires
 * the click handlers, which send clicks to OnBoardItemClick. The holiday code gets a timer prefab
 * under both its slot and its board item, and the timer follows Player's FestivalTime while this
 * object is enabled. ShowBoard and OnPointerClick play Spine animations, and HideBoard restores
 * the bar half a second after closing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.define;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController.ScrollView
{
    public class TopScrollController : MonoBehaviour
    {
        /// <summary>
        /// Holds one child per slot, named "1", "2" and so on; board child i+1 mirrors itemCode[i].
        /// </summary>
        private Transform board;
        private GameObject bgGameObject;
        private GameObject boardIcon;
        /// <summary>
        /// The layout used for the current count, e.g. "Content2" for two codes; it is null when no
        /// child has that name.
        /// </summary>
        private Transform currentContent;
        private List<Animator> boardAnis;

        /// <summary>
        /// Timer labels on the board and in the panel for the holiday slot; InitNodeTransform sets
        /// them and UpdateFestivalTime writes to them.
        /// </summary>
        private Text textTimer;
        private Text currentPanelText;
        private GameObject topTime;

        private GameObject fxMove;
        private GameObject fxBoom;

        /// <summary>
        /// Slot order: index i maps to panel child "i+1" and board child "i+1".
        /// </summary>
        private List<int> itemCode;
        /// <summary>
        /// Entries are added or updated here but never removed, so a code taken out of itemCode
        /// keeps its flag.
        /// </summary>
        private Dictionary<int, bool> iconState;

        private void Awake()
        {
            Debug.Log("TopScrollController Awake");
            board = transform.Find("Board");
            bgGameObject = transform.Find("Bg").gameObject;
            boardIcon = transform.Find("BoardIcon").gameObject;
            fxMove = transform.Find("fx_move").gameObject;
            fxBoom = transform.Find("fx_boom").gameObject;
            boardAnis = new List<Animator>(board.childCount);
            for (var i = 0; i < board.childCount; i++)
            {
                // Looks up children by the names "1" to childCount rather than by index, so each
                // name must exist and carry an Animator.
                boardAnis.Add(board.Find((i + 1) + string.Empty).GetComponent<Animator>());
            }
            boardIcon.GetComponent<Button>().onClick.AddListener(OnRabbitClick);
            currentContent = transform.Find("Content1");

            iconState = new Dictionary<int, bool>(3);
            itemCode = new List<int>(3);
            // Loaded once and instantiated for each timer that InitNodeTransform adds.
            topTime = Resources.Load("prefab/topTime") as GameObject;
            fxMove.SetActive(false);
            fxBoom.SetActive(false);
        }

        /// <summary>
        /// 按代码顺序显示
        /// </summary>
        /// <param name="args">item编号</param>
        public void ShowItems(params int[] args)
        {
            Debug.Log("ShowItems");
            // ChangeContent reads iconState[code] for every code, so each code passed here must
            // already have an entry from ChangeItem, AddEmptyItem or SetIconActive.
            itemCode = args.ToList();
            ChangeContent();
        }
        /// <summary>
        /// Appends or removes a code and rebuilds only if the list actually changed; adding a
        /// present code or removing an absent one does nothing. A new code gets a false red-dot
        /// flag unless it already has a flag.
        /// </summary>
        public void ChangeItem(int code, bool isAdd)
        {
            if (isAdd)//添加
            {
                if (!itemCode.Contains(code))
                {
                    itemCode.Add(code);
                    if (!iconState.ContainsKey(code))
                    {
                        iconState.Add(code, false);//默认无提示.
                    }
                    ChangeContent();
                }
            }
            else//取消
            {
                if (itemCode.Contains(code))
                {
                    itemCode.Remove(code);
                    ChangeContent();
                }
            }
        }

        /// <summary>
        /// 加载空panel
        /// 并播放特效，其他item顺序不变
        /// </summary>
        /// <param name="code"></param>
        public void AddEmptyItem(int code)
        {
            if (!itemCode.Contains(code))
            {
                itemCode.Add(code);
                if (!iconState.ContainsKey(code))
                {
                    iconState.Add(code, false);//默认无提示.
                }
                // Passing the code makes ChangeContent hide this slot's image, so the new slot
                // stays empty until the fx reaches it.
                ChangeContent(code);//先添加空panel.

                //做动画
                currentContent = transform.Find("Content" + itemCode.Count);
                var nodeTransform = currentContent.Find("Panel/" + itemCode.Count + "/Image");
                var boardTransform = board.Find(itemCode.Count + string.Empty);
                fxMove.SetActive(true);
                // Adds the layout's and the slot's local positions to get the slot's spot in this
                // object's space, which serves as both the move target and the boom position.
                var endMove = currentContent.localPosition + currentContent.Find("Panel/" + itemCode.Count).localPosition;
                fxBoom.transform.localPosition = endMove;
                var back = fxMove.transform.DOLocalMove(endMove, 0.5f, false);
                // When the 0.5 s move ends, the boom shows and InitNodeTransform reveals and sets
                // up the hidden slot image.
                back.OnComplete(() =>
                     {
                         fxMove.SetActive(false);
                         fxBoom.SetActive(true);
                         InitNodeTransform(code, nodeTransform, boardTransform);
                     });
                // Coroutines can't start on an inactive object, so in that case nothing hides
                // fxBoom here; otherwise it hides 1 s after the call, which is 0.5 s after the
                // move ends.
                if (gameObject.activeInHierarchy)
                {
                    StartCoroutine(WaitHideFx());
                }
            }
        }

        private IEnumerator WaitHideFx()
        {
            yield return new WaitForSeconds(1);
            fxBoom.SetActive(false);
        }

        /// <summary>
        /// 重新生成content
        /// </summary>
        private void ChangeContent(int emptyCode = -1)
        {
            // The layout name follows the count, e.g. two codes select Content2.
            currentContent = transform.Find("Content" + itemCode.Count);

            Transform nodeTransform;
            Transform boardTransform;
            Sprite sprite;
            for (var i = 0; i < itemCode.Count; i++)
            {
                var code = itemCode[i];
                sprite = Resources.Load("Texture/topScroll/" + code, typeof(Sprite)) as Sprite;
                nodeTransform = currentContent.Find("Panel/" + (i + 1) + "/Image");
                nodeTransform.GetComponent<Image>().sprite = sprite;
                nodeTransform.Find("redIcon").gameObject.SetActive(iconState[code]);
                // Panel image buttons are wired only when there are one or two codes; board
                // buttons below are wired for every count.
                if (itemCode.Count <= 2)
                {
                    nodeTransform.GetComponent<Button>().onClick.RemoveAllListeners();
                    nodeTransform.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        OnBoardItemClick(code);
                    });
                }

                boardTransform = board.Find((i + 1) + string.Empty);
                boardTransform.GetComponent<Image>().sprite = sprite;
                boardTransform.Find("redIcon").gameObject.SetActive(iconState[code]);
                // Listeners are cleared first, so each rebuild leaves one handler for the slot's code.
                boardTransform.GetComponent<Button>().onClick.RemoveAllListeners();
                boardTransform.GetComponent<Button>().onClick.AddListener(() =>
                {
                    OnBoardItemClick(code);
                });

                // The default -1 leaves every slot visible unless some code equals -1.
                if (code == emptyCode)
                {
                    nodeTransform.gameObject.SetActive(false);
                }
                else
                {
                    InitNodeTransform(code, nodeTransform, boardTransform);
                }
            }
            // Hides all three layouts and then shows only the current one; with zero codes and no
            // Content0 child, every layout stays hidden.
            for (var i = 0; i < 3; i++)
            {
                transform.Find("Content" + (i + 1)).gameObject.SetActive(false);
            }
            if (currentContent != null)
            {
                currentContent.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// 初始化node信息
        /// </summary>
        /// <param name="code"></param>
        private void InitNodeTransform(int code, Transform nodeTransform, Transform boardTransform)
        {
            // For the holiday code, adds a topTime timer once each under the slot and the board
            // item (found by name) and fills it from Player's FestivalTime; for any other code,
            // removes timers that a holiday code left in this slot.
            nodeTransform.gameObject.SetActive(true);
            if (code.Equals((int) Constants.TopItem.Holiday))//节日倒计时
            {
                if (nodeTransform.Find("topTime") == null)
                {
                    var topTimeNode = Instantiate(topTime);
                    // The fixed name lets the Find("topTime") check above see this instance on
                    // later rebuilds instead of adding another clone.
                    topTimeNode.name = "topTime";
                    topTimeNode.transform.SetParent(nodeTransform, false);
                }
                currentPanelText = nodeTransform.Find("topTime/Text_timer").GetComponent<Text>();

                if (boardTransform.Find("topTime") == null)
                {
                    var boardTopTimeNode = Instantiate(topTime);
                    boardTopTimeNode.name = "topTime";
                    boardTopTimeNode.transform.SetParent(boardTransform, false);
                }
                textTimer = boardTransform.Find("topTime/Text_timer").GetComponent<Text>();

                // The same value is passed as old and new because UpdateFestivalTime reads only
                // the new one.
                UpdateFestivalTime(Player.Instance.FestivalTime, Player.Instance.FestivalTime);
            }
            else
            {
                if (nodeTransform.Find("topTime") != null)
                {
                    // DestroyImmediate removes the child at once instead of at frame end, so later
                    // Find calls no longer see it.
                    DestroyImmediate(nodeTransform.Find("topTime").gameObject);
                }
                if (boardTransform.Find("topTime") != null)
                {
                    DestroyImmediate(boardTransform.Find("topTime").gameObject);
                }
            }
        }

        /// <summary>
        /// Sets "play" on the animator of each slot that has a red dot; WaitCloseAni clears "play"
        /// on every slot 0.667 s later.
        /// </summary>
        private void OnRabbitClick()
        {
            if (currentContent == null)
            {
                currentContent = transform.Find("Content" + itemCode.Count);
            }
            for (var i = 0; i < itemCode.Count; i++)
            {
                // Every code in itemCode must have an iconState entry, or this lookup throws.
                if (iconState[itemCode[i]])//有红点才会有动画
                {
                    currentContent.Find("Panel/" + (i + 1) + "/Image").GetComponent<Animator>().SetBool("play", true);
                }
            }
            StartCoroutine(WaitCloseAni());
        }

        private IEnumerator WaitCloseAni()
        {
            yield return new WaitForSeconds(0.667f);
            for (var i = 0; i < itemCode.Count; i++)
            {
                currentContent.Find("Panel/" + (i + 1) + "/Image").GetComponent<Animator>().SetBool("play", false);
            }
        }

        private void OnEnable()
        {
            // The subscription lasts only while this object is enabled, and OnDisable removes the
            // same handler.
            Player.Instance.Register(PlayerEnum.FestivalTime, UpdateFestivalTime);
        }
        private void OnDisable()
        {
            Player.Instance.UnRegister(PlayerEnum.FestivalTime, UpdateFestivalTime);
        }

        #region 事件

        /// <summary>
        /// 弹出board
        /// </summary>
        public void ShowBoard()
        {
            // Shows the board and backdrop, hides the rabbit icon, replays "shake" from the setup
            // pose and then starts the delayed item reveal.
            board.gameObject.SetActive(true);
            bgGameObject.SetActive(true);
            boardIcon.SetActive(false);
            var skeletonAnimation = board.GetComponent<Spine.Unity.SkeletonAnimation>();
            // Resets to the setup pose so the new animation does not start from the pose a
            // previous "back" left behind.
            if (skeletonAnimation.skeleton != null)
            {
                skeletonAnimation.skeleton.SetToSetupPose();
            }
            skeletonAnimation.state.SetAnimation(0, "shake", false);

            StartCoroutine(ShowBoardItems());
        }

        public IEnumerator ShowBoardItems()
        {
            yield return new WaitForSeconds(0.2f);
            for (int i = 0; i < boardAnis.Count; i++)
            {
                // E.g. with 2 codes and 3 board children, children 1 and 2 get true and child 3
                // gets false.
                boardAnis[i].SetBool("Is_map", i < itemCode.Count);
            }
        }

        /// <summary>
        /// 控制board消失
        /// </summary>
        public void OnPointerClick()
        {
            // Plays "back", turns off every board item, and runs HideBoard after 0.5 s.
            var skeletonAnimation = board.GetComponent<Spine.Unity.SkeletonAnimation>();
            if (skeletonAnimation.skeleton != null)
            {
                skeletonAnimation.skeleton.SetToSetupPose();
            }
            skeletonAnimation.state.SetAnimation(0, "back", false);
            for (int i = 0; i < boardAnis.Count; i++)
            {
                boardAnis[i].SetBool("Is_map", false);
            }
            // Invoke finds the method by its name string, so renaming HideBoard stops this call
            // without any compile error.
            Invoke("HideBoard", .5f);
        }

        private void HideBoard()
        {
            board.gameObject.SetActive(false);
            bgGameObject.SetActive(false);
            // Brings back the rabbit icon only if some red-dot flag is true.
            ChangeRabbitIcon();

            if (currentContent == null)
            {
                currentContent = transform.Find("Content" + itemCode.Count);
            }
            currentContent.Find("Panel").gameObject.SetActive(true);
            currentContent.Find("Arrow").gameObject.SetActive(true);
        }
        #endregion

        #region 数据改变

        /// <summary>
        /// 节日倒计时改变
        /// </summary>
        /// <param name="oldStr"></param>
        /// <param name="newStr"></param>
        public void UpdateFestivalTime(object oldStr, object newStr)
        {
            // An empty value removes the holiday slot; any other value goes to whichever timer
            // labels exist. newStr must not be null.
            if (string.Empty.Equals(newStr.ToString()))
            {
                ChangeItem((int) Constants.TopItem.Holiday, false);
            }
            else
            {
                if (currentPanelText != null)
                {
                    currentPanelText.text = newStr.ToString();
                }
                if (textTimer != null)
                {
                    textTimer.text = newStr.ToString();
                }
            }
        }

        /// <summary>
        /// A coroutine that waits one frame before acting, so callers must run it with
        /// StartCoroutine. It updates the red dot on the first matching slot and its board item,
        /// recreates null collections, and records the flag even for codes not in itemCode so that
        /// a later rebuild shows it.
        /// </summary>
        public IEnumerator SetIconActive(int code, bool isActive)
        {
            yield return null;
            Debug.Log("itemCode" + itemCode);
            if (itemCode == null)
            {
                itemCode = new List<int>(3);
            }
            if (iconState == null)
            {
                iconState = new Dictionary<int, bool>(3);
            }
            if (itemCode.Contains(code))
            {
                for (var i = 0; i < itemCode.Count; i++)
                {
                    if (itemCode[i] == code)
                    {
                        // currentContent must be set here, for example by an earlier
                        // ChangeContent.
                        currentContent.Find("Panel/" + (i + 1) + "/Image/redIcon").gameObject.SetActive(isActive);
                        board.Find((i + 1) + "/redIcon").gameObject.SetActive(isActive);
                        // Turning off the Subscription dot shows the cover where one exists;
                        // turning the dot back on does not hide the cover here.
                        if (!isActive && code == (int) Constants.TopItem.Subscription)//需要显示遮罩
                        {
                            if (currentContent.Find("Panel/" + (i + 1) + "/Image/cover") != null)
                            {
                                currentContent.Find("Panel/" + (i + 1) + "/Image/cover").gameObject.SetActive(true);
                            }
                            if (board.Find((i + 1) + "/cover") != null)
                            {
                                board.Find((i + 1) + "/cover").gameObject.SetActive(true);
                            }
                        }
                        break;
                    }
                }
            }
            if (iconState.ContainsKey(code))
            {
                iconState[code] = isActive;
            }
            else
            {
                iconState.Add(code, isActive);
            }
            //兔子小图标.
            ChangeRabbitIcon();
        }

        /// <summary>
        /// 根据数字显示图标提示
        /// </summary>
        private void ChangeRabbitIcon()
        {
            // Counts true flags across all known codes; e.g. Mail true, Holiday false and
            // Subscription true give 2, so the icon shows with "2".
            var count = iconState.Count(state => state.Value);
            boardIcon.SetActive(count > 0);
            boardIcon.transform.Find("Text").GetComponent<Text>().text = count + string.Empty;
        }

        private void OnBoardItemClick(int code)
        {
            // Closes an open board first, so its "back" animation and HideBoard still run.
            if (board.gameObject.activeSelf)
            {
                OnPointerClick();
            }
            switch (code)
            {
                case (int) Constants.TopItem.Mail:
                    MainFrontController.Instance.OnEmailClick(null);
                    break;
                case (int) Constants.TopItem.Holiday:
                    MainFrontController.Instance.OnHolidayClick(null);
                    break;
                case (int) Constants.TopItem.Subscription:
                    // Acts only while the Subscription red dot is on.
                    if (iconState.ContainsKey(code) && iconState[code])
                    {
                        // Reads the first Subscription row, whose UnlockRewardID and
                        // UnlockRewardNum are parallel '|'-separated lists.
                        var subData = Framework.SQLite3.StaticData.Handle.SelectTByIndex<Subscription>(0);
                        if (subData != null)
                        {
                            var items = subData.UnlockRewardID.Split('|');
                            var nums = subData.UnlockRewardNum.Split('|');
                            // Walks IDs and counts in step and skips pairs that don't parse; the
                            // first ID equal to ITEM_GOLD pops its count. E.g. if the second of
                            // "x|y" is ITEM_GOLD and the counts are "10|200", 200 is shown.
                            for (var i = 0; i < items.Length; i++)
                            {
                                int id;
                                if (!int.TryParse(items[i], out id)) continue;
                                int num;
                                if (!int.TryParse(nums[i], out num)) continue;
                                if (id == Constants.ITEM_GOLD)
                                {
                                    MainFrontController.Instance.PopSubReward(num);
                                    break;
                                }
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
