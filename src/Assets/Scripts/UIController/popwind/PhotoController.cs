/*
 * Runs a paged picker for the player's picture (tab 1) or frame (tab 2), laying StaticData items
 * into pages of pageCount cells inside a horizontally scrolled panel. InitList rebuilds the whole
 * panel for the active tab: it sorts items with the star count and marks each cell as selected,
 * free, owned, gold- or star-locked, or festival-gated, and on tab 1 it can prepend an entry for a
 * cover image stored on disk. Dragging updates currentPage through ListenerMethod, and Update
 * snaps to that page on release, while the arrow buttons step one page at a time. Item clicks set
 * currentIndex, and Save writes that item's ID to Player unless a gold purchase was started;
 * closing passes each newly badged festival item to UpdateItemData.
 */
using Assets.PeltaLor.utils;
using Assets.Scripts.Data;
using Assets.Scripts.define;
using Assets.Scripts.Utils;
using DG.Tweening;
using Framework.SQLite3;
using Framework.Tools;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;


namespace Assets.Scripts.UIController.popwind
{
    public class PhotoController : MonoBehaviour
    {
        private ScrollRect scroller;
        private Transform panel;
        private GameObject itemPhoto0;
        private GameObject itemBorder0;
        private GameObject listPhoto0;
        private Transform preItem;

        /// <summary>
        /// Half-width of the band around each page's normalized scroll position that ListenerMethod
        /// accepts as that page; with 0.3, a value within 0.3 of a page's position matches it.
        /// </summary>
        private float deltaX = 0.3f;
        /// <summary>
        /// Width of one page in panel units; Awake replaces the default with the scroll view's
        /// width, and page i sits at x = -i * scrollWidth.
        /// </summary>
        private float scrollWidth = 1000;
        /// <summary>
        /// Cells per page, and also the item count above which the arrow buttons appear.
        /// </summary>
        private int pageCount = 10;

        private List<Item> photos;
        private Button leftButton;
        private Button rightButton;

        private GameObject tab1Image;
        private GameObject tab2Image;
        private FriendData friendData;
        /// <summary>
        /// Last page matched by ListenerMethod; if no band matches a scroll value, it keeps its
        /// previous value.
        /// </summary>
        private int nearestPage = 0;

        /// <summary>
        /// Set by any scroll callback, so Update snaps only after a drag and not on every release.
        /// </summary>
        private bool isScrollMoving = false;
        /// <summary>
        /// Lets ListenerMethod ignore the next scroll callback after an item or lock click, so a
        /// tap on a cell does not count as a drag.
        /// </summary>
        private bool isItemClick = false;
        private int currentTab;
        /// <summary>
        /// Position in photos of the chosen item; it follows the equipped item on rebuild and the
        /// clicked item afterwards.
        /// </summary>
        private int currentIndex;
        private int currentPage = 0;
        /// <summary>
        /// IDs of festival items shown with the new badge, each stored once and flushed when the
        /// window closes.
        /// </summary>
        private List<int> newItemIds = new List<int>();
        private Sprite goldSprite;
        private Sprite starSprite;
        private int starCount = 0;
        /// <summary>
        /// Set when a gold purchase confirmation opens and cleared by any item click; while it is
        /// set, Save leaves the player's picture and frame unchanged.
        /// </summary>
        private bool isPurchase;

        void Awake()
        {
            scroller = transform.Find("animator/root/PageScroll").GetComponent<ScrollRect>();
            leftButton = transform.Find("animator/root/Button_left").GetComponent<Button>();
            rightButton = transform.Find("animator/root/Button_right").GetComponent<Button>();

            leftButton.onClick.AddListener(delegate { OnPageChangeClick(-1); });
            rightButton.onClick.AddListener(delegate { OnPageChangeClick(1); });

            tab1Image = transform.Find("animator/root/Image_select1").gameObject;
            tab2Image = transform.Find("animator/root/Image_select2").gameObject;
            itemPhoto0 = Resources.Load("Prefab/Item_photo") as GameObject;
            itemBorder0 = Resources.Load("Prefab/Item_border") as GameObject;
            listPhoto0 = Resources.Load("Prefab/List_photo") as GameObject;
            panel = transform.Find("animator/root/PageScroll").Find("Panel");
            isScrollMoving = false;
            isItemClick = false;

            // Replaces the default page width with the scroll view's width, so page offsets and
            // the panel width follow the actual layout.
            scrollWidth = transform.Find("animator/root/PageScroll").GetComponent<RectTransform>().sizeDelta.x;
            scroller.onValueChanged.AddListener(ListenerMethod);

            transform.Find("animator/root/Tab_1").GetComponent<Button>().onClick.AddListener(delegate { OnTabClick(1); });
            transform.Find("animator/root/Tab_2").GetComponent<Button>().onClick.AddListener(delegate { OnTabClick(2); });

            transform.Find("animator/root/Button_save").GetComponent<Button>().onClick.AddListener(OnSaveClick);
            transform.Find("animator/root/Button_cancel").GetComponent<Button>().onClick.AddListener(OnCancelClick);

            goldSprite = Resources.Load("Texture/UI/det_gold_101", typeof(Sprite)) as Sprite;
            starSprite = Resources.Load("Texture/UI/det_star1", typeof(Sprite)) as Sprite;

        }

        /// <summary>
        /// The tab images are switched before the rebuild because InitList chooses its data from
        /// tab1Image.activeSelf, not from currentTab.
        /// </summary>
        public void OnTabClick(int tab)
        {
            currentTab = tab;
            if (tab == 1)
            {
                tab1Image.SetActive(true);
                tab2Image.SetActive(false);
                InitPhotoList(null, null);
            }
            else
            {
                tab1Image.SetActive(false);
                tab2Image.SetActive(true);
                InitBorderList(null, null);
            }
        }

        /// <summary>
        /// Call before showing the window: it loads friend index 0 for the cover entry, resets the
        /// selection and the new-item list, reads the star count passed to the sort, and then opens
        /// tab 1.
        /// </summary>
        public void Init()
        {
            friendData = DynamicData.GetInstance().GetFriendDataByIndex(0);
            currentIndex = 0;
            newItemIds = new List<int>();
            starCount = DynamicData.GetInstance().GetAchievementDataByIndex((int)Constants.AchieveInfo.StarCount).Count;
            OnTabClick(1);
        }

        /// <summary>
        /// Maps the normalized horizontal scroll value to a page. With 3 pages, panelAmount is 2
        /// and the pages sit at 0, 0.5 and 1; a value of 0.62 misses 0 ± 0.3 but falls in 0.5 ±
        /// 0.3, so page 1 wins. The loop takes the first band that matches where bands overlap.
        /// With one page or none, there is nothing to map.
        /// </summary>
        public void ListenerMethod(Vector2 value)
        {
            if (!panel || panel.childCount <= 1 || isItemClick)
            {
                isItemClick = false;
                return;
            }
            int panelAmount = panel.childCount - 1;
            isScrollMoving = true;
            for (int i = 0; i < panel.childCount; i++)
            {
                if (value.x >= ((1f / panelAmount) * i) - deltaX && value.x < ((1f / panelAmount) * i) + deltaX)
                {
                    nearestPage = i;
                    break;
                }
            }
            if (nearestPage != currentPage)
            {
                currentPage = nearestPage;
            }
        }
        // Update is called once per frame
        void Update()
        {
            // Snaps only when mouse button 0 is released after a drag; StopMovement cancels the
            // ScrollRect's inertia so it does not keep moving the panel against the tween.
            if (Input.GetMouseButtonUp(0) && isScrollMoving)
            {
                isScrollMoving = false;
                scroller.StopMovement();
                MovePanel(currentPage);
            }
        }

        /// <summary>
        /// Tweens the panel's local x to -index * scrollWidth over 0.2 s, so page 2 with a
        /// 1000-wide view ends at -2000. SetUpdate(true) runs the tween on unscaled time, so it
        /// still moves when Time.timeScale is 0.
        /// </summary>
        void MovePanel(int index)
        {
            currentPage = index;
            panel.DOLocalMoveX(-currentPage * scrollWidth, 0.2f).SetEase(Ease.Linear).SetAutoKill(true).SetUpdate(true);
        }

        /// <summary>
        /// Clamps the target to 0..childCount-1: on the last of 3 pages, +1 stays on page 2, and on
        /// page 0, -1 stays on page 0.
        /// </summary>
        public void OnPageChangeClick(int delta)
        {
            if (currentPage + delta < 0)
            {
                MovePanel(0);
            }
            else if (currentPage + delta >= panel.childCount)
            {
                MovePanel(panel.childCount - 1);
            }
            else
            {
                MovePanel(currentPage + delta);
            }
        }

        void InitBorderList(object oldBorder, object newBorder)
        {
            InitList();
        }

        void InitPhotoList(object oldIcon, object newIcon)
        {
            InitList();
           
        }

        /// <summary>
        /// Rebuilds the panel for the active tab. It clears the panel, returns to page 0, creates
        /// ceil(count / pageCount) page objects and fills each with up to pageCount cells, then
        /// widens the panel to fit. For example, 23 items with pageCount 10 give 3 pages holding
        /// 10, 10 and 3 cells.
        /// </summary>
        void InitList()
        {

            int currentId;
            List<Item> unsortedItems;
            GameObject itemClone;

            if (tab1Image.activeSelf)
            {
                currentId = Player.Instance.IconId;
                unsortedItems = StaticData.GetInstance().GetPhotoItem();
                itemClone = itemPhoto0;
            }
            else
            {
                currentId = Player.Instance.BorderId;
                unsortedItems = StaticData.GetInstance().GetPhotoBorderItem();
                itemClone = itemBorder0;
            }

           
            // photos is replaced on each rebuild, so currentIndex and the cell click indices refer
            // to positions in this newly sorted list.
            photos = SortUtil.SortItems(unsortedItems, starCount);

            // On tab 1 only, an entry is prepended when a cover file named after the first
            // friend's fb_id exists under persistentDataPath/Covers.
            if (tab1Image.activeSelf && friendData != null && !string.Empty.Equals(friendData.fb_id))
            {
                string dirPath = Application.persistentDataPath + "/Covers";
                string savePath = dirPath + "/" + friendData.fb_id + ".jpg";
                if (File.Exists(savePath))
                {
                    Item itemPlayer = new Item();
                    photos.Insert(0, itemPlayer);
                }
            }

            // Clearing and returning to page 0 before adding pages keeps the view from resting on
            // a page the new list may not have.
            Utility.clearPanel(panel);
            MovePanel(0);
            if (photos.Count <= pageCount)
            {
                leftButton.gameObject.SetActive(false);
                rightButton.gameObject.SetActive(false);
            }
            else
            {
                leftButton.gameObject.SetActive(true);
                rightButton.gameObject.SetActive(true);
            }
            int photosNum = photos.Count;
            GameObject photoGroup;
            int pageNum = (int)Mathf.Ceil(photosNum * 1.0f / pageCount);
            for (int i = 0; i < pageNum; i++)
            {
                photoGroup = Instantiate(listPhoto0);
                photoGroup.transform.SetParent(panel, false);
                // The last page gets the remainder: with 23 items, page 2 gets min(23 - 20, 10) =
                // 3 cells.
                int photoBtnNum = Mathf.Min((photosNum - i * pageCount),pageCount);
                for (int j = 0; j < photoBtnNum; j++)
                {
                    int index = i * pageCount + j;
                    int itemId = photos[index].ID;

                    Transform itemTrans = Instantiate<GameObject>(itemClone).transform;
                    itemTrans.SetParent(photoGroup.transform, false);

                    bool isCurrent = currentId == itemId;
                    // preItem is only taken here while it tests as null, and it marks the cell
                    // whose light the next item click turns off.
                    if (preItem == null && isCurrent)
                    {
                        preItem = itemTrans;
                    }

                    // Following the equipped item means Save without any click keeps the current
                    // choice.
                    if (isCurrent)
                    {
                        currentIndex = index;
                    }
                    itemTrans.Find("icon_check").gameObject.SetActive(isCurrent);
                    itemTrans.Find("icon_light").gameObject.SetActive(isCurrent);
                    itemTrans.Find("icon_fest").gameObject.SetActive(false);
                    itemTrans.Find("icon_hot").gameObject.SetActive(false);
                    itemTrans.Find("icon_new").gameObject.SetActive(false);
                    // ID 0 cells take their picture from ImageUtil using friendData.fb_id and are
                    // always selectable, which needs friendData to be non-null.
                    if (itemId == 0)
                    {
                        itemTrans.Find("cover").gameObject.SetActive(false);
                        ImageUtil.Instance.SetHeadImage(friendData.fb_id, itemTrans.Find("icon").GetComponent<Image>());
                        itemTrans.GetComponent<Button>().onClick.RemoveAllListeners();
                        itemTrans.GetComponent<Button>().onClick.AddListener(delegate { OnItemClick(index, itemTrans); });
                    }
                    else
                    {
                        itemTrans.Find("icon").GetComponent<Image>().sprite = Resources.Load("Texture/figure/" + photos[index].Icon, typeof(Sprite)) as Sprite;
                        itemTrans.Find("cover").GetComponent<Image>().sprite = Resources.Load("Texture/figure/" + photos[index].Icon, typeof(Sprite)) as Sprite;
                        itemTrans.Find("icon_fest").gameObject.SetActive(false);
                        itemTrans.Find("icon_hot").gameObject.SetActive(false);
                        itemTrans.Find("icon_new").gameObject.SetActive(false);
                        // No unlock record means the item is free: the cover hides and the cell
                        // can be selected.
                        ItemUnlockInfo unlockItem = StaticData.GetInstance().GetUnlockInfoById(photos[index].UnlockInfo);
                        if (unlockItem == null)
                        {
                            itemTrans.Find("cover").gameObject.SetActive(false);
                            itemTrans.GetComponent<Button>().onClick.RemoveAllListeners();
                            itemTrans.GetComponent<Button>().onClick.AddListener(delegate { OnItemClick(index, itemTrans); });
                        }
                        else
                        {
                            itemTrans.Find("icon_fest").gameObject.SetActive((unlockItem.UnlockType == UnlockType.FEST));

                            // An owned item is shown like a free one, apart from the festival
                            // badge set above.
                            if (DynamicData.GetInstance().ContainsItem(itemId))
                            {
                                itemTrans.Find("cover").gameObject.SetActive(false);
                                itemTrans.GetComponent<Button>().onClick.RemoveAllListeners();
                                itemTrans.GetComponent<Button>().onClick.AddListener(delegate { OnItemClick(index, itemTrans); });
                            }
                            else
                            {
                                // An unowned item loses its check and light even when its ID
                                // equals the equipped one.
                                itemTrans.Find("icon_hot").gameObject.SetActive(unlockItem.Type == 1);
                                itemTrans.Find("icon_check").gameObject.SetActive(false);
                                itemTrans.Find("icon_light").gameObject.SetActive(false);

                                itemTrans.Find("cover").gameObject.SetActive(true);
                                // Both gold and star locks show the cost with the matching icon,
                                // but only gold locks get a click handler here.
                                if (unlockItem.UnlockType == UnlockType.GOLD || unlockItem.UnlockType == UnlockType.STAR)
                                {

                                    if (unlockItem.UnlockType == UnlockType.GOLD)
                                    {
                                        itemTrans.GetComponent<Button>().onClick.RemoveAllListeners();
                                        itemTrans.GetComponent<Button>().onClick.AddListener(delegate
                                        {
                                            // unlockItem and itemId are captured per cell, so each
                                            // handler charges that cell's own price.
                                            OnGoldLockClick(unlockItem.ActualNeedNum, itemId);
                                        });
                                    }
                                   
                                    itemTrans.Find("cover/normal").gameObject.SetActive(true);
                                    if (unlockItem.UnlockType == UnlockType.GOLD)
                                    {
                                        itemTrans.Find("cover/normal/icon").GetComponent<Image>().sprite = goldSprite;
                                    }
                                    else {
                                        itemTrans.Find("cover/normal/icon").GetComponent<Image>().sprite = starSprite;
                                    }
                                    itemTrans.Find("cover/normal/Text").GetComponent<Text>().text = unlockItem.ActualNeedNum + string.Empty;
                                }
                                else if (!DynamicData.GetInstance().HaveFinalGift()
                                        && DynamicData.GetInstance().GainFestivalGifts())
                                {
                                    // Reached for other lock types when HaveFinalGift returns
                                    // false and GainFestivalGifts returns true: the cover hides
                                    // and the new badge shows. Otherwise the cover shows a
                                    // festival message in place of a cost.
                                    itemTrans.Find("cover").gameObject.SetActive(false);
                                    itemTrans.Find("icon_new").gameObject.SetActive(true);
                                    if (!newItemIds.Contains(itemId))
                                    {
                                        newItemIds.Add(itemId);
                                    }
                                }
                                else
                                {
                                    itemTrans.Find("cover/normal").gameObject.SetActive(false);
                                    itemTrans.Find("cover/Text_fest").GetComponent<Text>().text = "Finish Festival Events";
                                }
                            }
                        }
                    }
                }
            }
            // The panel width must equal pageNum * scrollWidth for the ScrollRect's normalized
            // value to line up with the page positions ListenerMethod uses.
            Vector2 size = panel.GetComponent<RectTransform>().sizeDelta;
            size.x = pageNum * scrollWidth;
            panel.GetComponent<RectTransform>().sizeDelta = size;
        }

        /// <summary>
        /// Moves the highlight to the clicked cell and records its index for Save. It clears
        /// isPurchase, so a pending purchase no longer blocks saving, and it sets isItemClick so
        /// the next scroll callback is ignored.
        /// </summary>
        void OnItemClick(int index, Transform item)
        {
            isPurchase = false;
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
            if (preItem)
            {
                preItem.transform.Find("icon_light").gameObject.SetActive(false);
            }
            currentIndex = index;
            isScrollMoving = false;
            isItemClick = true;
            item.transform.Find("icon_light").gameObject.SetActive(true);

            preItem = item;
        }

        /// <summary>
        /// Opens the cost confirmation only when gold covers the price, passing ICON or ICON_BORDER
        /// by tab and GoldCallback to rebuild the list; otherwise it opens the need-gold popup.
        /// isPurchase is set even if the confirmation is later declined, so Save then keeps the
        /// current picture until another item is clicked.
        /// </summary>
        void OnGoldLockClick(int cost, int itemId)
        {
            isScrollMoving = false;
            isItemClick = true;
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
            if (Player.Instance.Gold >= cost)
            {
                MainFrontController.Instance.PopMakeSureCostPanel(cost, itemId, currentTab == 1 ? MakeSureCostController.CostType.ICON : MakeSureCostController.CostType.ICON_BORDER, GoldCallback);
                isPurchase = true;
            }
            else
            {
                MainFrontController.Instance.PopNeedGold();
            }
        }

        void GoldCallback() {
            InitList();
        }

        public void OnCancelClick()
        {
            OnPhotoClose();
        }

        public void OnSaveClick()
        {
            // The clamp covers a list that shrank after currentIndex was set: an index of 12 with
            // 10 items becomes 9.
            if (currentIndex >= photos.Count)
            {
                currentIndex = photos.Count - 1;
            }
            if (!isPurchase)
            {
                if (currentTab == 1)
                {
                    Player.Instance.IconId = photos[currentIndex].ID;
                }
                else
                {
                    Player.Instance.BorderId = photos[currentIndex].ID;
                }
            }
            OnPhotoClose();
        }

        /// <summary>
        /// Passes each new-badge ID to UpdateItemData with 1 and true before hiding, then empties
        /// the list so a later close does not repeat them.
        /// </summary>
        void OnPhotoClose()
        {
            for (int i = 0; i < newItemIds.Count; i++)
            {
                DynamicData.GetInstance().UpdateItemData(newItemIds[i], 1, true);
            }
            newItemIds.Clear();
            PopWinManager.Instance.HideWind(this.gameObject, false);
        }
    }
}
