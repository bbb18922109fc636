/*
 * Shows a side banner for a Christmas event and offers a festival reset. Init must run first: it
 * stores the event and festival that the reset button uses, fills in the reset cost, tool count
 * and tool icon, slides the banner in and schedules its slide-out. A reset either charges gold and
 * copies fresh levels and state into the existing festival, or opens the reset window.
 */
using Assets.Scripts.Data;
using Assets.Scripts.define;
using DG.Tweening;
using Framework.SQLite3;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController.popwind
{
    public class BroadSideWind : MonoBehaviour
    {
        private Transform root;

        private Text textGold;
        private Text textProcess;
        private Image imageTool;
        private Button buttonReset;
        private ChristmasEvent christmasEvent;
        private Festival festival;

        private void Awake()
        {
            root = transform.Find("root");

            buttonReset = root.Find("Button_reset").GetComponent<Button>();
            buttonReset.onClick.AddListener(OnResetClick);

            textGold = root.Find("Button_reset/Text_coin").GetComponent<Text>();
            textProcess = root.Find("Text_process").GetComponent<Text>();

            imageTool = root.Find("Image_prop").GetComponent<Image>();
        }

        public void Init(ChristmasEvent inChristmasEvent, Festival inFestival)
        {
            christmasEvent = inChristmasEvent;
            festival = inFestival;
            textGold.text = christmasEvent.ResetCost + "";
            int toolCount = DynamicData.GetInstance().GetItemData(christmasEvent.ToolID).Count;
            textProcess.text = toolCount+ "/" + christmasEvent.NeedToolNum;

            var toolSprite = Resources.Load("Texture/UI/" + StaticData.GetInstance().GetItemById(inChristmasEvent.ToolID).Icon, typeof(Sprite)) as Sprite;
            imageTool.sprite = toolSprite;
            // Sizes the tool icon to the sprite's texture rectangle so the artwork keeps its own
            // pixel size.
            imageTool.gameObject.GetComponent<RectTransform>().sizeDelta = toolSprite.textureRect.size;
            Vector3 rootPos = root.localPosition;
            float width = root.GetComponent<RectTransform>().sizeDelta.x;
            // With a centered pivot, the banner starts with its right edge at x = -960 and slides
            // over 0.5 s until its left edge is there. For example, width 400 moves from -1160 to
            // -760.
            root.localPosition = new Vector3(-width/2-960, rootPos.y, rootPos.z);
            root.DOLocalMoveX(width/2 - 960, 0.5f);
            // Invoke looks up the method by name, so this string must match HideBroadSide exactly;
            // it fires 3 seconds after Init.
            Invoke("HideBroadSide", 3f);
        }

        public void HideBroadSide()
        {
            float width = root.GetComponent<RectTransform>().sizeDelta.x;
            // Tweens back to the off-screen start position used in Init.
            root.DOLocalMoveX(-width/2 - 960, 0.5f);
        }

        public void OnResetClick()
        {
            // When ResetHintShow is 1, the reset happens at once without the reset window; on this
            // path, only a gold cost is handled, and any other currency does nothing.
            if (LocalDynamicData.GetInstance().ResetHintShow == 1)
            {
                if (christmasEvent.ResetCostCur == Constants.ITEM_GOLD)
                {
                    if (Player.Instance.Gold >= christmasEvent.ResetCost)
                    {
                        Player.Instance.Gold -= christmasEvent.ResetCost;
                        // Only Levels and State are copied from a freshly created festival, so the
                        // existing festival object is kept and saved with its progress reset.
                        var reset_festival = DynamicData.GetInstance().CreateFestival(christmasEvent);
                        festival.Levels = reset_festival.Levels;
                        festival.State = reset_festival.State;
                        DynamicData.GetInstance().Update(festival);
                    }
                    else
                    {
                        // Not enough gold: nothing is deducted, and the gold popup opens instead.
                        MainFrontController.Instance.PopNeedGold();
                    }
                }
            }else
            {
                // Otherwise the reset window takes over with the same event and festival.
                MainFrontController.Instance.PopResetWind(christmasEvent, festival, null);
            }
        }
    }
}
