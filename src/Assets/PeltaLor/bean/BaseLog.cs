/*
 * Builds a log payload: the first constructor stamps the caller's dictionary with player, game,
 * device, time and version fields, and GenerateForm copies its entries into a WWWForm.
 */
using Assets.PeltaLor.FireBaseManager;
using Assets.PeltaLor.utils;
using Assets.Scripts.Utils;
using CallBackSpace;
using System;
using System.Collections.Generic;
using UnityEngine;




namespace Assets.PeltaLor.bean
{
    [Serializable]
    public class BaseLog
    {
        /// <summary>
        /// 表单信息，设定的AddField包括游戏ID，deivceID,playerID
        /// </summary>
        public WWWForm Form;
        public Dictionary<string, object> Args;

        public const int GameId = 1002;

        /// <summary>
        /// Writes into the passed dictionary itself; a key already present, such as "playerId",
        /// makes Add throw.
        /// </summary>
        public BaseLog(Dictionary<string, object> arDictionary, ActionLog log)
        {
            Args = arDictionary;
            Args.Add("playerId", GetPlayerId());
            // Appending string.Empty turns 1002 into "1002", so the value survives GenerateForm's
            // string cast.
            Args.Add("game_id", GameId + string.Empty);
            Args.Add("deviceId", DeviceUtils.GetUuid());
            Args.Add("deviceType", SystemInfo.operatingSystem);//系统
            Args.Add("actionTime", PlayerInfoUtil.GetTimeStamp());
            Args.Add("version", Application.version);
        }

        public BaseLog(Dictionary<string, object> arDictionary, bool add)
        {
            Args = arDictionary;

        }

        public WWWForm GenerateForm()
        {
            Form = new WWWForm();
            foreach (KeyValuePair<string, object> item in Args)
            {
                // Every value must be a string or null; any other type, such as a boxed int, makes
                // this cast throw.
                Form.AddField(item.Key, (string)item.Value);
            }
            return Form;
        }

        public string GetPlayerId()
        {
            if ((string.Empty).Equals(LoginManager.UserId))
            {
                return DeviceUtils.GetUuid();
            }
            return LoginManager.UserId;
        }

    }
}
