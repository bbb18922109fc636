using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Assets.PeltaLor.bean;
using Assets.PeltaLor.define;
using Assets.PeltaLor.utils;
using Firebase.Analytics;
using Framework.SQLite3;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.PeltaLor.Analysis
{
    /// <summary>
    /// The game's event log. Add collects the parameters of the next event and LogEvent sends it:
    /// to analytics, and as a record cached in the LogCache table, which is posted to the log
    /// server once a ping has passed and removed when the server took it.
    /// </summary>
    public class EventTracker
    {
        /// <summary>
        /// The events logged before the first planet opened, in order ("|" between), reported
        /// when the player leaves before that (LogUtils.ExiteGame).
        /// </summary>
        public static StringBuilder FopEnvQuequeStr = new StringBuilder();

        /// <summary>
        /// Cached records posted per upload, and the cache size that starts an upload.
        /// </summary>
        public const int UploadBatch = 20;
        /// <summary>
        /// The oldest records are dropped beyond this many.
        /// </summary>
        public const int CacheLimit = 500;

        private static EventTracker instance;

        private Dictionary<string, object> args = new Dictionary<string, object>();
        private bool online;
        private bool uploading;

        private EventTracker()
        {
            HttpUtils.PingPass += OnPingPass;
        }

        public static EventTracker Instance()
        {
            if (instance == null)
            {
                instance = new EventTracker();
            }
            return instance;
        }

        /// <summary>
        /// Adds a parameter to the next event; the value is kept as text.
        /// </summary>
        public EventTracker Add(string key, object value)
        {
            args[key] = value == null ? null : value.ToString();
            return this;
        }

        public void LogEvent(string name)
        {
            Dictionary<string, object> eventArgs = args;
            args = new Dictionary<string, object>();

            List<Parameter> parameters = new List<Parameter>();
            foreach (KeyValuePair<string, object> item in eventArgs)
            {
                parameters.Add(new Parameter(item.Key, (string)item.Value));
            }
            FirebaseAnalytics.LogEvent(name, parameters.ToArray());

            if (PlayerPrefs.GetInt("FirstOpenPlanet", 0) == 0)
            {
                if (FopEnvQuequeStr.Length > 0)
                {
                    FopEnvQuequeStr.Append('|');
                }
                FopEnvQuequeStr.Append(name);
            }

            eventArgs["event"] = name;
            Record(ActionLog.Event, name, eventArgs);
        }

        /// <summary>
        /// Caches one record: the arguments with the player, device and time fields of BaseLog.
        /// </summary>
        public void Record(ActionLog action, string name, Dictionary<string, object> recordArgs)
        {
            BaseLog log = new BaseLog(recordArgs, action);
            try
            {
                SQLite3Handle handle = DynamicData.Handle;
                handle.CreateTable<LogCache>();
                object max = handle.Scalar("SELECT max(\"ID\") FROM \"LogCache\"");
                int id = max == null || max is DBNull ? 1 : Convert.ToInt32(max) + 1;
                handle.InsertT(new LogCache(id, JsonConvert.SerializeObject(log.Args), log.Args["actionTime"] as string,
                    action == ActionLog.Event ? name : action.ToString()));
                int count = handle.Count<LogCache>();
                if (count > CacheLimit)
                {
                    handle.Exec("DELETE FROM \"LogCache\" WHERE \"ID\" <= $last", new SqliteParameter("$last", id - CacheLimit));
                }
                if (count >= UploadBatch)
                {
                    TryUpload();
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("EventTracker: " + name + " not cached: " + e.Message);
            }
        }

        private void OnPingPass(bool connectivity, int pingCode)
        {
            online = connectivity;
            if (online)
            {
                TryUpload();
            }
        }

        /// <summary>
        /// Starts an upload when online and none is running; PeltaLorLog runs it.
        /// </summary>
        public void TryUpload()
        {
            if (!online || uploading)
            {
                return;
            }
            uploading = true;
            PeltaLorLog.Instance.StartCoroutine(Upload());
        }

        private IEnumerator Upload()
        {
            List<LogCache> rows = DynamicData.Handle.SelectListT<LogCache>("ORDER BY \"ID\" LIMIT @batch", new SqliteParameter("@batch", UploadBatch));
            bool ok = true;
            if (rows != null)
            {
                foreach (LogCache row in rows)
                {
                    Dictionary<string, object> rowArgs = JsonConvert.DeserializeObject<Dictionary<string, object>>(row.JsonData);
                    WWWForm form = new BaseLog(rowArgs, false).GenerateForm();
                    yield return HttpUtils.HttpPost(Constance.LogUploadUrl, form, row.ID + string.Empty,
                        (success, flag, text) => ok = success);
                    if (!ok)
                    {
                        break;
                    }
                    DynamicData.Handle.DeleteT(row);
                }
            }
            uploading = false;
            online = ok;
            Debug.Log("EventTracker: upload " + (ok ? "done" : "failed"));
        }
    }
}
