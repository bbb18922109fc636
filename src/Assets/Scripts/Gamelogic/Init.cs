/*
 * Runs the loading screen. A fill bar on the logo advances while bundled files are copied from
 * StreamingAssets to persistent storage, a connectivity check chooses online login or offline
 * mode, and a tap on the touch icon loads the next scene. LoginProcess is what the bar shows,
 * aimProcess is where it is heading, and syncDelta is the step size. TryPing, SlowMove,
 * SyncProcess and OnOfflineClick change these three values and restart AddProcessEnumerator to
 * chase the target. Once the bar passes 0.95 or LoginCompleted is set, ShowTouch reveals the icon
 * and Update waits for the tap.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Assets.PeltaLor;
using Assets.PeltaLor.Analysis;
using Assets.PeltaLor.FireBaseManager;
using Assets.PeltaLor.support;
using Assets.PeltaLor.utils;
using Assets.Scripts.Data;
using Assets.Scripts.SDKController;
using Assets.Scripts.UIController;
using Assets.Scripts.Utils;
using DG.Tweening;
using Framework.FrameWork;
using Framework.Sound;
using Framework.SQLite3;
using Framework.Tools;
using Framework.Update;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Constants = Assets.Scripts.define.Constants;
using Shader = UnityEngine.Shader;
using System;
using Firebase;
using Firebase.Auth;
using Firebase.Database;
using Firebase.Unity.Editor;
using Firebase.Messaging;


namespace Assets.Scripts.Gamelogic
{
	public class Init : MonoBehaviour
	{
	    /// <summary>
	    /// Divisor SyncProcess uses to split the remaining bar into steps; Awake sets it to 1, so a
	    /// single sync call can close the whole gap.
	    /// </summary>
	    public static int syncCount;
      
	    /// <summary>
	    /// Static so outside code can flag login as done; Update then reveals the touch icon, and
	    /// CheckTimeOut sets it itself after 20 seconds.
	    /// </summary>
	    public static bool LoginCompleted;
		/// <summary>
		/// Set to true when the player taps through to the next scene.
		/// </summary>
		public static bool TouchClick;

		private float _loginTime = 10f;
        private float syncDelta;
        private Image logo;
        private GameObject touchIcon;
        private GameObject network;
        private bool isEnter;

	    private System.Random mRandom;

        /// <summary>
        /// The setter redraws the logo fill on every change and calls ShowTouch once the value
        /// falls strictly between 0.95 and 1.
        /// </summary>
        private float LoginProcess
        {
            get { return loginProcess; }
            set
            {
                loginProcess = value;
                logo.fillAmount = loginProcess;
                if (loginProcess > 0.95f && loginProcess < 1f)
                {
                    ShowTouch();
                }
            }
        }
        private const int PingCode = 1;
	    private float loginProcess;
	    private float aimProcess;

	    private bool isShow = false;

	    private void Awake()
		{
			// Clears the ad permission flag for this run before anything else starts.
			PlayerPrefs.SetInt("CAN_SHOW_AD", 0);
			syncCount = 1;
		    isShow = false;
		    // Starts a 20-second fallback timer that runs whether or not the ping answers.
		    Invoke("CheckTimeOut", 20f);
		}

		/// <summary>
		/// If login has not finished, forces completion and calls SyncProcess ten times in a row to
		/// push aimProcess, and so the bar, to the end.
		/// </summary>
		private void CheckTimeOut()
		{
			if (!LoginCompleted)
			{
				LoginCompleted = true;
				for (int i = 0; i < 10; i++)
				{
					SyncProcess();
				}
			}
		}

        private void Start()
        {
		    PlayerPrefsUtility.DeleteKey("SaleBundle");
            logo = transform.Find("logo").GetComponent<Image>();
            touchIcon = transform.Find("touchIcon").gameObject;

            network = transform.Find("Network").gameObject;
            network.transform.Find("Button_retry").GetComponent<Button>().onClick.AddListener(OnRetryClick);
            network.transform.Find("Button_offline").GetComponent<Button>().onClick.AddListener(OnOfflineClick);

          // SlowMove draws its random step sizes from this generator.
          mRandom = new System.Random();
            touchIcon.SetActive(false);
            LoginCompleted = false;
            network.SetActive(false);
            // TryPing comes after the logo lookup above, because it writes the logo fill.
            TryPing();
            StartCoroutine("AddProcessEnumerator");
            // Calls SlowMove once per second until ShowTouch cancels it.
            InvokeRepeating("SlowMove", 0f, 1f);
            // Stores the start time as a tick string; ShowTouch parses it back to measure how long
            // loading took.
            LocalDynamicData.GetInstance().LoadingTime = DateTime.Now.Ticks.ToString();
            EventTracker.Instance().LogEvent("Funel_StartLoading");
        }

	    /// <summary>
	    /// While the target is still below 0.81, picks a new step between 0.0005 and 0.0045;
	    /// Next(1, 10) yields 1 to 9, so a draw of 4 gives 0.002.
	    /// </summary>
	    private void SlowMove()
	    {
	        if (aimProcess < 0.81f)
	        {
	            int random = mRandom.Next(1, 10);
	            syncDelta = random * 0.0005f; 
	        }
        }

		private void TryPing()
		{
		    string firstenter = PlayerPrefs.GetString("FirstEnterGame", string.Empty);
		    // A first launch, with no FirstEnterGame key stored, passes 3 to Detect; a later
		    // launch passes 5.
		    int wait = string.Empty.Equals(firstenter) ? 3 : 5;
            // The result comes back through the HttpUtils.PingPass event, which OnEnable routes to
            // PingPass with this same code.
            StartCoroutine(HttpUtils.Detect("http://console.firebase.google.com", PingCode, wait));
		    syncDelta = 0.001f;
		    // Resets the bar: it creeps toward 0.8 in steps of 0.001 and starts from empty.
		    aimProcess = 0.8f;
            logo.fillAmount = 0;
            LoginProcess = 0;
		}
        /// <summary>
        /// With Firebase dependencies available, a reply carrying PingCode logs in online when
        /// connected and goes offline when not. A reply with any other code is ignored. If the
        /// dependencies are missing, the game goes offline regardless of the reply. Both paths wait
        /// one second.
        /// </summary>
        private void PingPass(bool connectivity, int pingCode)
        {
            var dependencyStatus = FirebaseApp.CheckDependencies();
            if (dependencyStatus == DependencyStatus.Available)
            {
                if (pingCode == PingCode)
                {
                    if (connectivity)
                    {
                        Invoke("DelayEnter", 1);
                    }
                    else
                    {
						Invoke("DelayEnter2",1);
                    }
                }
            }
            else
            {
                Invoke("DelayEnter2",1);

            }
        }

        private void DelayEnter()
	    {
			LoginController.Instance.StartLogin();
	    }

	    /// <summary>
	    /// Stops the running bar coroutine before OnOfflineClick restarts it toward a full bar. It
	    /// also stores a built-in SaleBundle if none is saved.
	    /// </summary>
	    private void DelayEnter2()
	    {
		    StopAllCoroutines();
            OnOfflineClick();

		    SaleBundle info = PlayerPrefsUtility.GetT<SaleBundle>();
		    if (info == null)
		    {
		        info = new SaleBundle(20.78f,1.9900f,"1508732400", "1508908800", "20000001|20300002|20300003|20500003",
				    "280|2|2|1", 30, "tripeaks.bundle1", "tripeaks.bundle2",10020010,10010005);
		        PlayerPrefsUtility.SetT<SaleBundle>(info);
		    }
		}

        /// <summary>
        /// The ping and data-sync events are bound only while this component is enabled, so
        /// callbacks stop after it is disabled.
        /// </summary>
        private void OnEnable()
        {
            HttpUtils.PingPass += PingPass;
			DataSynconizer.LoadCallback += SyncProcess;
        }

        private void OnDisable()
        {
            HttpUtils.PingPass -= PingPass;
			DataSynconizer.LoadCallback -= SyncProcess;
		}

        /// <summary>
        /// Each call pins the bar at full and stops SlowMove. The loading-time log and the icon
        /// reveal happen only on the first call, guarded by isShow.
        /// </summary>
        private void ShowTouch()
        {
	        Debug.Log("showTouch");
	        CancelInvoke("SlowMove");
	        // Writes the field directly, so the bar is set to full without going through the
	        // LoginProcess setter.
	        loginProcess = 1.0f;
            logo.fillAmount = 1;
            if (isShow)
            {
                return;
            }
            isShow = true;
			TimeSpan now = new TimeSpan(DateTime.Now.Ticks);
			TimeSpan old = new TimeSpan(Int64.Parse(LocalDynamicData.GetInstance().LoadingTime));
			// Elapsed time since Start, taken as an absolute value and rounded to two decimals; a
			// load of 7.456 s is logged as "7.46".
			TimeSpan loadingTime = now.Subtract(old).Duration();
			var time = (float)Math.Round(loadingTime.TotalSeconds, 2);
			Assets.PeltaLor.utils.PeltaLorLog.Instance.GpLogLoading(time+"");
			CancelInvoke("AutoLoad");
            CancelInvoke("SlowMove");
            touchIcon.SetActive(true);
        }
		
	    /// <summary>
	    /// Each data-sync callback moves the target forward. While the target is below 0.81, the
	    /// step is the remaining gap divided by syncCount; with a target of 0.8 and syncCount 1 the
	    /// step is 0.2, and the target becomes 1.0. Later calls reuse that step. The bar coroutine
	    /// is then restarted toward the new target.
	    /// </summary>
	    private void SyncProcess()
	    {
	        StopAllCoroutines();
	        if (Mathf.Abs(aimProcess) < 0.81f)
	        {
                syncDelta = (1 - aimProcess) / syncCount;
            }
            aimProcess += syncDelta;
            StartCoroutine("AddProcessEnumerator");
        }

	    private IEnumerator AddProcessEnumerator()
	    {
	        WaitForSeconds wait = new WaitForSeconds(0.01f);

	        VersionList fileList = Resources.Load<VersionList>("VersionList/Version");

            // Each copied file advances the bar by 0.02, so ten files fill 0.2 of it, and the
            // download progress is shown within that slice.
            float delta = 0.02f;
            if (null != fileList)
            {
                string perPath = Application.persistentDataPath + "/";
                // Same version as last run: only the flagged files whose MD5 differs from the
                // local copy are copied again. A new version copies every file and then records
                // the version.
                if (PlayerPrefs.GetString("LOCAL_VERSION", string.Empty) == fileList.CurrentVersion)
                {
                    int fileCount = fileList.FilesNeedCheck.Length;
                    if (fileCount > 0)
                        
                    {
                        
                        for (int i = 0; i < fileCount; ++i)
                        {
                            float start = LoginProcess;
                            if (fileList.FilesNeedCheck[i].IsNeedCheck)
                            {
                                string localPath = perPath +
                                    fileList.FilesNeedCheck[i].LoaclFileName;
                                if (fileList.FilesNeedCheck[i].Md5 != Utility.GetFileMD5(localPath))
                                {
                                    using (WWW www = new WWW(Utility.GetStreamingAssetsPath() + fileList.FilesNeedCheck[i].AssetFileName))
                                    {
                                        while (!www.isDone)
                                        {
                                            LoginProcess = start + www.progress * delta;
                                            yield return wait;
                                        }
                                        // A failed read is only logged; the bar still advances
                                        // past that file, and the local copy is left as it was.
                                        if (www.isDone && string.IsNullOrEmpty(www.error))
                                        {
                                            File.WriteAllBytes(localPath, www.bytes);
                                        }
                                        else
                                        {
                                            Debug.LogError(www.error);
                                        }
                                    }
                                }
                            }
                            LoginProcess = start + delta;
                        }
                    }
                }
                else
                {
                    int fileCount = fileList.Files.Length;
                    if (fileCount > 0)
                    {
                        for (int i = 0; i < fileCount; ++i)
                        {
                            float start = LoginProcess;
                            using (WWW www = new WWW(Utility.GetStreamingAssetsPath() + fileList.Files[i].AssetFileName))
                            {
                                while (!www.isDone)
                                {
                                    LoginProcess = start + www.progress * delta;
                                    yield return wait;
                                }
                                if (www.isDone && string.IsNullOrEmpty(www.error))
                                {
                                    File.WriteAllBytes(perPath + fileList.Files[i].LoaclFileName, www.bytes);
                                }
                                else
                                {
                                    Debug.LogError(www.error);
                                }
                            }
                            LoginProcess = start + delta;
                        }
                    }
                    // The version is recorded after the copy loop, even if some files failed.
                    PlayerPrefs.SetString("LOCAL_VERSION", fileList.CurrentVersion);

                }
            }
            // Walks the bar toward the target one syncDelta per wait. From 0 to 0.8 in steps of
            // 0.001 this takes about 800 steps, each at least 0.01 s long. The bar is then snapped
            // exactly onto the target.
            if (LoginProcess < 1)
            {
                while (aimProcess - LoginProcess > syncDelta)
                {
                    LoginProcess += syncDelta;
                    yield return wait;
                }
            }

            LoginProcess = aimProcess;

        }

	    /// <summary>
	    /// Adds the purchase and notification components to the PeltaLor object only when they are
	    /// not already attached, so repeated entries do not stack duplicates.
	    /// </summary>
	    private void InitPeltaLorComponent()
	    {
		    InAppPurchaseSup Inspub = GameObject.Find("PeltaLor").GetComponent<InAppPurchaseSup>();

		    if (null == Inspub)
		    {
			    GameObject.Find("PeltaLor").AddComponent<InAppPurchaseSup>();
		    }

		    NotificationUtils notification = GameObject.Find("PeltaLor").GetComponent<NotificationUtils>();
		    if (null == notification)
		    {
			    GameObject.Find("PeltaLor").AddComponent<NotificationUtils>();
		    }
		}

	    private void EnterScene()
	    {
		    // Counts how many times the player has passed the loading screen.
		    int openeGame = PlayerPrefs.GetInt("OpenGameNum", 0);
		    PlayerPrefs.SetInt("OpenGameNum", openeGame + 1);
		    //logic组件
		    InitPeltaLorComponent();
            TouchClick = true;
            EventTracker.Instance().LogEvent("Funel_TouchClick");
            EventTracker.Instance().Add("ButtonClick", "ShowTouch").LogEvent("Splash_ui");

			LogUtils.LogDayEvent();
            DynamicData.GetInstance();
            StaticData.GetInstance();
            // Goes to the tutorial only when it has never been played and the player level is
            // still at or below LEVEL_1; otherwise goes to the main screen.
            GameSceneManager.Instance.LoadScene(PlayerPrefs.GetInt("IsPlayedTutorial", 0) == 0 && Player.Instance.Level <= Constants.LEVEL_1 ? Constants.Scene.Tutorial : Constants.Scene.MainFront);
        }

        /// <summary>
        /// isEnter makes the first mouse-up after the icon appears the only one that enters a
        /// scene.
        /// </summary>
        private void Update()
        {
            if (touchIcon.activeSelf)
	        {
		        if (Input.GetMouseButtonUp(0) && !isEnter)
		        {
		            isEnter = true;
					EnterScene();
		        }
		    }
            else if (LoginCompleted)
            {
                ShowTouch();
            }
            
        }
        void OnRetryClick()
        {
            EventTracker.Instance().LogEvent("Funel_RetryClick");
            EventTracker.Instance().Add("ButtonClick", "OnRetryClick").LogEvent("Splash_ui");
            network.SetActive(false);

            // Retry restarts the ping and resets the bar to zero, as at startup.
            TryPing();
            StartCoroutine("AddProcessEnumerator");
        }

        void OnOfflineClick()
        {
            EventTracker.Instance().LogEvent("Funel_OfflineClick");
            EventTracker.Instance().Add("ButtonClick", "OnOfflineClick").LogEvent("Splash_ui");
            network.SetActive(false);
            // Offline mode aims the bar straight at full, in larger steps of 0.01.
            aimProcess = 1;
            syncDelta = 0.01f;
            StartCoroutine("AddProcessEnumerator");
            Debug.Log("ADDGOLDUSER:" + PlayerPrefs.GetInt("ADDGOLDUSER", 0));
            // The ADDGOLDUSER flag lets the gold grant run once per install. A player at or below
            // LEVEL_1 gets NEWER_GOLD; anyone else has their gold multiplied and their daily
            // reward reset.
            if (PlayerPrefs.GetInt("ADDGOLDUSER", 0) == 0)
            {
                if (Player.Instance.Level <= Constants.LEVEL_1)
                {
                    Player.Instance.Gold = Constants.NEWER_GOLD;
                }
                else
                {
                    Player.Instance.Gold *= Constants.USER_ADD_TIMES;
                    Player.Instance.DailyId = 1;
                    Player.Instance.DailyTime = "0";
                    
                }
            }
            PlayerPrefs.SetInt("ADDGOLDUSER", 1);
            // Rebuilds the stored DailyLogin rows from the static table on every offline entry.
            DynamicData.GetInstance().DeleteAll<DailyLogin>();
            List<DailyLogin> list = StaticData.GetInstance().GetDailyLogin();
            DynamicData.GetInstance().InsertAll<DailyLogin>(list);
            // Once seven gift days are reached, a daily index past 7 wraps back to 1.
            if (Player.Instance.GiftDays >= 7 && Player.Instance.DailyId > 7)
            {
                Player.Instance.DailyId = 1;
            }
        }

	}
}
