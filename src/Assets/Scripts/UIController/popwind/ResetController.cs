/*
 * Offers to reset a festival for the event's reset cost and shows the event's tool icon and a
 * reset countdown. It also remembers a hint checkbox between openings. Init takes the event, the
 * festival and an optional buy action. OnBuyClick either hands the reset to that action or, when
 * none is given, takes the gold and resets through DynamicData itself. Every path through
 * OnBuyClick ends in OnCloseClick, which hides the window and saves the checkbox state.
 */
using System;
using Framework.SQLite3;
using Assets.Scripts.Data;
using Assets.Scripts.define;
using Assets.Scripts.Manager;
using Assets.Scripts.Utils;
using Assets.PeltaLor.Analysis;
using Common;
using UnityEngine;
using UnityEngine.UI;
using Heyzap;
namespace Assets.Scripts.UIController.popwind
{
    public class ResetController : MonoBehaviour
    {
        private Text textGold;
        private Text textReset;
        private GameObject checkIcon;
        private Button buttonYes;
        private ChristmasEvent christmasEvent;
        private Action<ChristmasEvent,Festival> callback;
        private Festival festival;
        private Image imageFest;
        // Use this for initialization
        void Awake()
        {
            buttonYes = transform.Find("animator/root/Button_yes").GetComponent<Button>();
            buttonYes.onClick.AddListener(OnBuyClick);
            transform.Find("animator/root/Button_no").GetComponent<Button>().onClick.AddListener(OnCloseClick);
            transform.Find("animator/root/Button_hint").GetComponent<Button>().onClick.AddListener(OnCheckClick);
            textGold = transform.Find("animator/root/Text_gold").GetComponent<Text>();
            textReset = transform.Find("animator/root/Text_timer").GetComponent<Text>();
            imageFest = transform.Find("animator/root/Image_fest").GetComponent<Image>();
            checkIcon = transform.Find("animator/root/Button_hint/icon_checkall").gameObject;
            // The checkbox starts from the saved ResetHintShow flag, where 1 means ticked.
            checkIcon.SetActive(LocalDynamicData.GetInstance().ResetHintShow == 1);
        }

        public void Init(ChristmasEvent inChristmasEvent,Festival inFestival, Action<ChristmasEvent,Festival> inBuyAction = null)
        {
            christmasEvent = inChristmasEvent;
            callback = inBuyAction;
            festival = inFestival;
            textGold.text = $"{christmasEvent.ResetCost}";
            // Shown again on each Init, because an empty reset timer hides it.
            buttonYes.gameObject.SetActive(true);
            Sprite toolSprite = Resources.Load("Texture/UI/" + StaticData.GetInstance().GetItemById(inChristmasEvent.ToolID).Icon, typeof(Sprite)) as Sprite;
            imageFest.sprite = toolSprite;
            imageFest.GetComponent<RectTransform>().sizeDelta = toolSprite.textureRect.size;
        }

        private void OnEnable()
        {
            Player.Instance.Register(PlayerEnum.FestivalResetTime, UpdateFestivalResetTime);
        }

        private void OnDisable()
        {
            Player.Instance.UnRegister(PlayerEnum.FestivalResetTime, UpdateFestivalResetTime);
        }

        private void UpdateFestivalResetTime(object oldStr, object newStr)
        {
            textReset.text = newStr.ToString();
            // An empty timer string hides the buy button, so the reset can no longer be bought
            // from this window.
            if (newStr.ToString().Equals(string.Empty))
            {
                buttonYes.gameObject.SetActive(false);
            }
        }

        public void OnBuyClick()
        {
            // Only gold-priced resets are handled; any other currency goes straight to closing.
            if (christmasEvent.ResetCostCur == Constants.ITEM_GOLD)
            {
                if (Player.Instance.Gold >= christmasEvent.ResetCost)
                {
                    // A supplied action gets the event and festival once and must do the charging
                    // itself; without one, the cost is taken here before the reset.
                    if (callback != null)
                    {
                        callback(christmasEvent,festival);
                        callback = null;
                    }
                    else {
                        Player.Instance.Gold = Player.Instance.Gold - christmasEvent.ResetCost;
                        Framework.SQLite3.DynamicData.GetInstance().ResetFestival(christmasEvent, festival);
                    }
                }else
                {
                    // Too little gold, such as 80 against a cost of 100, opens the need-gold
                    // pop-up and still closes this window.
                    MainFrontController.Instance.PopNeedGold();
                    EventTracker.Instance().Add("ButtonClick", "PopNeedGold")
                        .LogEvent("HolidayResetBaoard");
                }
            }
            OnCloseClick();
        }


        public void OnCloseClick()
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
            PopWinManager.Instance.HideWind(gameObject);
            // Stores 1 when the checkbox is ticked and 0 otherwise; the logged status is the
            // opposite of the ticked state.
            LocalDynamicData.GetInstance().ResetHintShow = checkIcon.activeSelf ? 1 : 0;
            EventTracker.Instance().Add("ButtonClick","OnCloseClick")
                .Add("Status", "hint " + !checkIcon.activeSelf)
                .LogEvent("HolidayResetBaoard");
        }

        private void OnCheckClick()
        {
            checkIcon.SetActive(!checkIcon.activeSelf);
        }
    }
}
