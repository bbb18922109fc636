using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Assets.Scripts.Data;
using Assets.Scripts.FireBaseManager;
using Assets.Scripts.Gamelogic;
using Firebase.Database;
using Framework.SQLite3;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.PeltaLor.FireBaseManager
{
    /// <summary>
    /// Brings the player's data in line after the login. Signed in, it reads the player's remote
    /// record (writing the local one when there is none) and the remote settings (festival
    /// time, sale bundle); every Player.UploadData then follows to the remote record. Signed in
    /// or not, it makes sure the daily-login rows exist, then raises LoadCallback once per load,
    /// which moves the loading bar, and marks the login completed.
    /// </summary>
    public class DataSynconizer : PeltaLorComponent<DataSynconizer>
    {
        public static event Action LoadCallback;

        protected override void Awake()
        {
            base.Awake();
            Player.Uploaded += OnPlayerUploaded;
        }

        protected override void OnDestroy()
        {
            Player.Uploaded -= OnPlayerUploaded;
            base.OnDestroy();
        }

        private static bool Connected
        {
            get { return LoginManager.Instance.CurFirebaseUser != null && RemoteDbManager.Instance.Rdb != null; }
        }

        public void Load()
        {
            StartCoroutine(LoadEnumerator());
        }

        private IEnumerator LoadEnumerator()
        {
            if (Connected)
            {
                DatabaseReference user = RemoteDbManager.Instance.User(LoginManager.UserId);
                Task<DataSnapshot> read = user.GetValueAsync();
                yield return new WaitUntil(() => read.IsCompleted);
                if (read.Status == TaskStatus.RanToCompletion && !read.Result.Exists)
                {
                    Dictionary<string, object> record = new Dictionary<string, object>();
                    record["Gold"] = Player.Instance.Gold;
                    record["Level"] = Player.Instance.Level;
                    record["Name"] = Player.Instance.Name;
                    user.SetRawJsonValueAsync(JsonConvert.SerializeObject(record));
                }
                yield return StartCoroutine(ReadConfig<FestivalTime>("FestivalTime"));
                yield return StartCoroutine(ReadConfig<SaleBundle>("SaleBundle"));
            }
            EnsureDailyLogins();
            Init.LoginCompleted = true;
            if (LoadCallback != null)
            {
                LoadCallback();
            }
        }

        /// <summary>
        /// Takes the festival time from the remote settings, when signed in and present.
        /// </summary>
        public void UpdateFestivalTime()
        {
            if (Connected)
            {
                StartCoroutine(ReadConfig<FestivalTime>("FestivalTime"));
            }
        }

        /// <summary>
        /// Stores the remote setting of that key in PlayerPrefs (PlayerPrefsUtility), when present.
        /// </summary>
        private IEnumerator ReadConfig<T>(string key) where T : class
        {
            Task<DataSnapshot> read = RemoteDbManager.Instance.Config(key).GetValueAsync();
            yield return new WaitUntil(() => read.IsCompleted);
            if (read.Status == TaskStatus.RanToCompletion && read.Result.Exists)
            {
                T value = JsonConvert.DeserializeObject<T>(read.Result.GetRawJsonValue());
                if (value != null)
                {
                    PlayerPrefsUtility.SetT(value);
                    Debug.Log("DataSynconizer: " + key + " from the remote settings");
                }
            }
        }

        /// <summary>
        /// A player without daily-login rows gets the static ones (offline play replaces them on
        /// every start instead).
        /// </summary>
        private static void EnsureDailyLogins()
        {
            List<DailyLogin> rows = DynamicData.GetInstance().GetDailyLogins();
            if (rows == null || rows.Count == 0)
            {
                DynamicData.GetInstance().InsertAll(StaticData.GetInstance().GetDailyLogin());
            }
        }

        private void OnPlayerUploaded(string key, object value)
        {
            if (!Connected)
            {
                return;
            }
            RemoteDbManager.Instance.User(LoginManager.UserId).Child(key).SetRawJsonValueAsync(JsonConvert.SerializeObject(value));
        }
    }
}
