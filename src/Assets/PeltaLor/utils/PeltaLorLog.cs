using System.Collections.Generic;
using Assets.PeltaLor.Analysis;
using Assets.PeltaLor.bean;
using Assets.PeltaLor.define;
using Assets.PeltaLor.FireBaseManager;
using Assets.Scripts.Data;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Assets.PeltaLor.utils
{
    /// <summary>
    /// The game's own records for the log server (loading time, gold spent, purchases, rewards,
    /// level times, the tutorial), cached with the events by EventTracker. It sits on the
    /// PeltaLor object and runs the uploads.
    /// </summary>
    public class PeltaLorLog : PeltaLorComponent<PeltaLorLog>
    {

        /// <summary>
        /// Gold spent inside levels since spendGoldInGame last read it.
        /// </summary>
        private int goldInGame;

        public void GpLogLoading(string seconds)
        {
            Send(ActionLog.Loading, "time", seconds);
        }

        /// <summary>
        /// inGame: spent inside a level (or on its tools), counted for spendGoldInGame.
        /// </summary>
        public void GpLogGoldSpend(int gold, string reason, bool inGame)
        {
            if (inGame)
            {
                goldInGame += gold;
            }
            Send(ActionLog.GoldSpend, "gold", gold + string.Empty, "reason", reason, "inGame", inGame ? "1" : "0");
        }

        /// <summary>
        /// The gold spent inside levels since the last call, which starts the count again.
        /// </summary>
        public int spendGoldInGame()
        {
            int spent = goldInGame;
            goldInGame = 0;
            return spent;
        }

        public void GpLogPurchase()
        {
            Send(ActionLog.Purchase);
        }

        public void GpLogPurchaseFail()
        {
            Send(ActionLog.PurchaseFail);
        }

        public void GpLogBonus(string itemId, string count, string from)
        {
            Send(ActionLog.Bonus, "itemId", itemId, "count", count, "from", from);
        }

        /// <summary>
        /// win is 1 for a won level; leftCard and upperCard are the cards left, all and on top.
        /// </summary>
        public void GpLogGameTime(string time, int level, int win, int leftCard, int upperCard, int score, int star)
        {
            Send(ActionLog.GameTime, "time", time, "level", level + string.Empty, "win", win + string.Empty,
                "leftCard", leftCard + string.Empty, "upperCard", upperCard + string.Empty,
                "score", score + string.Empty, "star", star + string.Empty);
        }

        public void GpLogGuide(string finishType, string leftCard, string upperCard)
        {
            Send(ActionLog.Guide, "finishType", finishType, "leftCard", leftCard, "upperCard", upperCard);
        }

        /// <summary>
        /// Asks the log server whether the player pays ({"pay":1}) and marks a paying user; with no
        /// answer nothing changes.
        /// </summary>
        public void RequestUserType()
        {
            string url = Constance.UserTypeUrl + "?playerId=" + (string.Empty.Equals(LoginManager.UserId) ? DeviceUtils.GetUuid() : LoginManager.UserId);
            StartCoroutine(HttpUtils.HttpGet(url, "UserType", OnUserType));
        }

        private void OnUserType(bool success, string flag, string text)
        {
            if (!success)
            {
                return;
            }
            try
            {
                JObject answer = JObject.Parse(text);
                if ((int?)answer["pay"] == 1)
                {
                    LocalDynamicData.GetInstance().IsPayUser = 1;
                }
            }
            catch (System.Exception e)
            {
                Debug.LogWarning("PeltaLorLog: user type answer unread: " + e.Message);
            }
        }

        private static void Send(ActionLog action, params string[] pairs)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            for (int i = 0; i + 1 < pairs.Length; i += 2)
            {
                args[pairs[i]] = pairs[i + 1];
            }
            args["action"] = action.ToString();
            Debug.Log("PeltaLorLog: " + action + " " + string.Join(",", pairs));
            EventTracker.Instance().Record(action, action.ToString(), args);
        }
    }
}
