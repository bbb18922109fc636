/*
 * Shows a reward popup with one icon and count per reward. Init clears the panel, builds the items
 * and schedules an automatic close after three seconds. Each item's icon folder and size are
 * chosen from its item ID range. The panel is widened to fit the items and shifted left by half
 * its width to centre them. Closing, by button or timer, cancels the pending timer, hides the
 * window and runs the optional callback.
 */
using Assets.Scripts.Utils;
using Framework.SQLite3;
using Framework.Tools;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController.popwind
{
    public class CollectionController : MonoBehaviour
    {
        GameObject bundleScroll;

        GameObject mask;
        Transform bundlePanel;
        private GameObject itemCollect0;
        private Vector2 cardSize;
        private Vector2 goldSize;

        /// <summary>
        /// Optional action run after the popup closes; Init replaces it each time the popup is
        /// shown.
        /// </summary>
        Action closeCallback;

        void Awake()
        {
            mask = transform.Find("Mask").gameObject;
            bundleScroll = transform.Find("animator/root/BundleScroll").gameObject;
            bundlePanel = bundleScroll.transform.Find("Panel");
            itemCollect0 = Resources.Load("Prefab/Item_collect") as GameObject;
            transform.Find("animator/root/Button").GetComponent<Button>().onClick.AddListener(OnCloseClick);
            cardSize = new Vector2(100, 140);// card size
            goldSize = new Vector2(100, 96);//gold size
        }
        public void Init(string[] rewardId, string[] rewardNum, Action callback = null)
        {
            closeCallback = callback;
            mask.SetActive(true);
            Framework.Tools.Utility.clearPanel(bundlePanel);
            InitBundlePanel(rewardId, rewardNum);

            // Auto-close by name; OnCloseClick cancels it, so a manual close does not trigger a
            // second close later.
            Invoke("OnCloseClick", 3f);
        }
        private void InitBundlePanel(string[] rewardId, string[] rewardNum)
        {
            // rewardNum must hold at least as many entries as rewardId, and each id must parse as
            // an int, or this loop throws.
            for (int i = 0; i < rewardId.Length; i++)
            {
                Transform itemTrans = GameObject.Instantiate(itemCollect0).transform;
                itemTrans.SetParent(bundlePanel, false);
                Item item = StaticData.GetInstance().GetItemById(int.Parse(rewardId[i]));
                // The two listed IDs and the 20500001 range load from the card folder at card
                // size; the 20400001 range loads from the figure folder; any other ID uses the UI
                // folder. The last two both use the gold size.
                if (item.ID == 20300001 || item.ID == 20300002 || (item.ID >= 20500001 && item.ID < 20600000))
                {
                    itemTrans.Find("Image").GetComponent<Image>().sprite = Resources.Load("Texture/Card/" + item.Icon, typeof(Sprite)) as Sprite;
                    itemTrans.Find("Image").GetComponent<RectTransform>().sizeDelta = cardSize;
                }
                else if (item.ID >= 20400001 && item.ID < 20500000)
                {
                    itemTrans.Find("Image").GetComponent<Image>().sprite = Resources.Load("Texture/figure/" + item.Icon, typeof(Sprite)) as Sprite;
                    itemTrans.Find("Image").GetComponent<RectTransform>().sizeDelta = goldSize;
                }
                else
                {
                    itemTrans.Find("Image").GetComponent<Image>().sprite = Resources.Load("Texture/UI/" + item.Icon, typeof(Sprite)) as Sprite;
                    itemTrans.Find("Image").GetComponent<RectTransform>().sizeDelta = goldSize;
                }
                itemTrans.Find("Text_count").GetComponent<Text>().text = "x" + rewardNum[i];
            }
            Vector2 size = bundlePanel.GetComponent<RectTransform>().sizeDelta;
            // Each item is given 192 units of width; three items give 576, and the next line moves
            // the panel left by 288 to centre it.
            size.x = bundlePanel.childCount * 192;
            bundlePanel.GetComponent<RectTransform>().sizeDelta = size;
            bundlePanel.localPosition = new Vector3(-size.x / 2, bundlePanel.localPosition.y, bundlePanel.localPosition.z);

            // With five items or fewer the scroll view is sized to match the panel, so nothing
            // scrolls; with more it keeps its own size and the extra items are reached by
            // scrolling.
            if (bundlePanel.childCount <= 5)
            {
                bundleScroll.transform.GetComponent<RectTransform>().sizeDelta = size;
            }
        }
        void OnCloseClick()
        {
            CancelInvoke("OnCloseClick");
            mask.SetActive(false);
            PopWinManager.Instance.HideWind(gameObject, true);
            if (closeCallback != null)
            {
                closeCallback.Invoke();
            }
        }
    }
}
