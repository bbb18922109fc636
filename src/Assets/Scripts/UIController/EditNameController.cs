/*
 * Shows a rename dialog that fills the input with the player's current name and prices the rename
 * from static cost data and the stored rename count. Edits are cut to 16 characters. Save charges
 * gold, records one more rename and applies the name, or asks for more gold if the player cannot
 * pay. Awake wires the buttons once, and Init must run each time the dialog opens before Save is
 * used, because it sets the record and the cost that Save reads.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Utils;
using Assets.Scripts.define;
using Framework.SQLite3;

namespace Assets.Scripts.UIController
{
    public class EditNameController : MonoBehaviour
    {

        private Text textTip;
        private InputField inputName;
        private Text textHint;

        private Text textRename;
        private PlayerNameCost nameCost;
        /// <summary>
        /// Achievement record whose Count is the number of renames already made; Init fetches it
        /// and OnSaveClick increments and persists it.
        /// </summary>
        private AchievementData renameTime;
        /// <summary>
        /// Price worked out in Init and charged unchanged by OnSaveClick, so it reflects the rename
        /// count at the time the dialog opened.
        /// </summary>
        private int cost;

        /// <summary>
        /// Active while the input still equals the current name; Init turns it on because the input
        /// starts filled with that name.
        /// </summary>
        GameObject buttonGray;

        void Awake()
        {
            //防止抖动
            transform.localPosition = new Vector3(0, Screen.height, 0);

            textTip = transform.Find("animator/root/Text_tip").GetComponent<Text>();
            textRename = transform.Find("animator/root/Text_rename").GetComponent<Text>();
            inputName = transform.Find("animator/root/InputField").GetComponent<InputField>();
            textHint = inputName.transform.Find("Text").GetComponent<Text>();
            nameCost = StaticData.Handle.SelectTByIndex<PlayerNameCost>(0);

            inputName.onValueChanged.AddListener(OnValueChanged);
            transform.Find("animator/root/Button_cancel").GetComponent<Button>().onClick.AddListener(OnCancelClick);
            transform.Find("animator/root/Button_save").GetComponent<Button>().onClick.AddListener(OnSaveClick);

            buttonGray = transform.Find("animator/root/Button_gray").gameObject;
            transform.localPosition = Vector3.zero;
        }
        public void Init()
        {
            buttonGray.SetActive(true);
            textHint.text = string.Empty;
            inputName.text = Player.Instance.Name;
            textTip.text = string.Empty;

            renameTime = DynamicData.GetInstance().GetAchievementDataByIndex((int) Constants.AchieveInfo.RenameTime);
            // Price grows by Interval per past rename and is capped at LimitThreshold; for example
            // Cost 100, Interval 50 and Count 3 give 250, which a threshold of 200 caps to 200.
            cost = Mathf.Min(nameCost.Cost + renameTime.Count * nameCost.Interval, nameCost.LimitThreshold);
            textRename.text = "Rename cost:" + cost;
        }

        public void OnValueChanged(string text)
        {
            Debug.Log("onValueChanged:" + text);
            // Assigning the cut text raises onValueChanged again with the 16-character string,
            // which then passes this check and updates the gray button.
            if (text.Length > 16)
            {
                inputName.text = text.Substring(0, 16);
                textTip.text = "16 words limited";
            }
            buttonGray.SetActive(text.Equals(Player.Instance.Name));
        }
        public void OnCancelClick()
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
            OnWinClose();
        }
        public void OnSaveClick()
        {
            MonoSingleton<AudioManager>.Instance.PlaySound(AudioName.BTNClick);
            string status;
            //check money
            if (Player.Instance.Gold >= cost)
            {
                // The count is raised and saved before gold is deducted; the cost already charged
                // stays fixed, and the next Init prices the following rename higher.
                renameTime.Count++;
                DynamicData.GetInstance().UpdateAchievementData(renameTime, true);
                Player.Instance.Gold -= cost;
                Player.Instance.Name = inputName.text;
                OnWinClose();
                status = "succes";
            }
            else
            {
                // On too little gold the dialog stays open so the player can retry after topping
                // up.
                MainFrontController.Instance.PopNeedGold();
                status = "PopNeedGold";
            }

            PeltaLor.Analysis.EventTracker.Instance().Add("ButtonClick", "OnSaveClick").Add("Status", status).LogEvent("EditNameBaoard");

        }

        void OnWinClose()
        {
            PopWinManager.Instance.HideWind(gameObject,false);
        }
    }

}
