/*
 * Shows one of four confirmation panels in a pop-up and sends each panel's two buttons to one
 * shared confirm handler and one shared cancel handler. Init must run after Awake has looked up
 * the panels. It stores the caller's two actions and the window type, picks the visible panel and
 * sets the event tool icon. On confirm, the stored type decides whether a gold check comes first.
 * Both handlers hide the window through PopWinManager before running the caller's action.
 */
using System;
using DragonBones;
using Framework;
using Framework.SQLite3;
using Assets.Scripts.UIController.pop;
using Assets.Scripts.Data;
using Assets.Scripts.define;
using Assets.Scripts.Manager;
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UIController
{
    public class QuitController : MonoBehaviour
    {
        /// <summary>
        /// Runs at most once per Init, because OnQuitYesClick clears it after calling it.
        /// </summary>
        private Action OnClickConfirmBtnAction;
        /// <summary>
        /// Never cleared, so every cancel click runs it again until the next Init replaces it.
        /// </summary>
        private Action OnClickCancelBtnAction;

        private GameObject quitProp;
        private GameObject addCard;
        private GameObject addTime;
        private GameObject quit;

        private Text cardCost;
        private Image imageTool;

        /// <summary>
        /// Set by Init and read by OnQuitYesClick to decide whether the TimeUp gold check applies.
        /// </summary>
        private Constants.QuitWind type;
        // Use this for initialization
        void Awake ()
        {
            quitProp = transform.Find("animator/root/QuitProp").gameObject;
            addCard = transform.Find("animator/root/AddCard").gameObject;
            addTime = transform.Find("animator/root/AddTime").gameObject;
            quit = transform.Find("animator/root/Quit").gameObject;
            imageTool = transform.Find("animator/root/Image_tool").GetComponent<Image>();
            cardCost = addCard.transform.Find("Button_addcards/Text_cost").GetComponent<Text>();
            quit.transform.Find("Button_yes").GetComponent<Button>().onClick.AddListener(OnQuitYesClick);
            quit.transform.Find("Button_no").GetComponent<Button>().onClick.AddListener(OnQuitNoClick);
            quitProp.transform.Find("Button_yes").GetComponent<Button>().onClick.AddListener(OnQuitYesClick);
            quitProp.transform.Find("Button_no").GetComponent<Button>().onClick.AddListener(OnQuitNoClick);
            // On the AddCard panel, giving up counts as confirm and adding cards counts as cancel.
            addCard.transform.Find("Button_giveup").GetComponent<Button>().onClick.AddListener(OnQuitYesClick);
            addCard.transform.Find("Button_addcards").GetComponent<Button>().onClick.AddListener(OnQuitNoClick);
            addTime.transform.Find("Button_yes").GetComponent<Button>().onClick.AddListener(OnQuitYesClick);
            addTime.transform.Find("Button_no").GetComponent<Button>().onClick.AddListener(OnQuitNoClick);
        }

        public void Init(Action InOnClickConfirmBtnAction,Action InOnClickCancelBtnAction, Constants.QuitWind quitType,int cost)
        {
            type = quitType;
            // Null when the current planet has no event; the tool image then keeps whatever sprite
            // it already had.
            ChristmasEvent christmasEvent = StaticData.GetInstance().GetChristmasEventByPlanet(LocalDynamicData.GetInstance().GetCurrentPlanet());
            OnClickConfirmBtnAction = InOnClickConfirmBtnAction;
            OnClickCancelBtnAction = InOnClickCancelBtnAction;

            if (christmasEvent != null)
            {
                Item item = StaticData.GetInstance().GetItemById(christmasEvent.ToolID);
                Sprite sp = Resources.Load("Texture/UI/" + item.Icon, typeof(Sprite)) as Sprite;
                imageTool.sprite = sp;
                imageTool.gameObject.GetComponent<RectTransform>().sizeDelta = sp.textureRect.size;
            }
            // All four panels are hidden first so only the one chosen below shows; a type outside
            // these four cases leaves every panel hidden.
            quit.SetActive(false);
            quitProp.SetActive(false);
            addCard.SetActive(false);
            addTime.SetActive(false);
            switch (quitType) {
                case Constants.QuitWind.Normal:
                    quit.SetActive(true);
                    break;

                case Constants.QuitWind.Exit:
                    quitProp.SetActive(true);
                    break;

                case Constants.QuitWind.EndGame:
                    // Only the EndGame panel shows the cost; a cost of 50 is shown as "50".
                    cardCost.text = $"{cost}";
                    addCard.SetActive(true);
                    break;

                case Constants.QuitWind.TimeUp:
                    addTime.SetActive(true);
                    break;
                }
        }

        public void OnQuitYesClick()
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
            if (type == Constants.QuitWind.TimeUp) {
                // With 150 gold the window stays open and the need-gold pop-up appears instead;
                // with 200 or more the window hides and confirms, and the gold is only checked
                // here, not taken.
                if (Player.Instance.Gold >= 200) {
                    PopWinManager.Instance.HideWind(gameObject);
                    if(OnClickConfirmBtnAction!=null){
                        OnClickConfirmBtnAction();
                        OnClickConfirmBtnAction = null;
                    }

                } else {
                    MainFrontController.Instance.PopNeedGold();
                }

            } else {
                PopWinManager.Instance.HideWind(gameObject);
                if (OnClickConfirmBtnAction != null) {
                    OnClickConfirmBtnAction();
                    OnClickConfirmBtnAction = null;
                }
            }
        }

        public void OnQuitNoClick()
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
            PopWinManager.Instance.HideWind(gameObject);
            if (OnClickCancelBtnAction != null)
            {
                OnClickCancelBtnAction();
            }
        }
    }
}
