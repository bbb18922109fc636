/*
 * Reports one-off and login-pattern analytics events through EventTracker, using PlayerPrefs keys
 * as persistent flags and counters so each milestone is sent once per install. LogDayEvent runs on
 * entry: it checks the exit-before-first-planet case, records first install, counts consecutive
 * and total login days, then stores the current timestamp for the next comparison. ExiteGame and
 * FopAfterExite record exit events, and EnterAfterExite reads the flags ExiteGame sets.
 */
using Assets.PeltaLor.Analysis;
using Assets.PeltaLor.define;
using Assets.Scripts.Utils;
using Newtonsoft.Json;
using System;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Utils {
	public class LogUtils {
		//第一次出现的事件，只检测并收集一次
		public static void LogFirstEvent(string name) {
			// The event name doubles as its PlayerPrefs flag key.
			int fop = PlayerPrefs.GetInt(name, 0);
			if (fop == 0) {
				EventTracker.Instance().LogEvent(name);
				PlayerPrefs.SetInt(name, 1);
			}
		}

		private static int[] _daysConsist = { 2, 3, 7 };

		public static void CheckConsistentEvent(int day) {
			int isLogTime = PlayerPrefs.GetInt("ConsistentLogin" + day, 0);
			// Only streaks of 2, 3 and 7 days report, each once per install.
			if (_daysConsist.Contains(day) && isLogTime == 0) {
				EventTracker.Instance().LogEvent("ConsistentLogin" + day);
				PlayerPrefs.SetInt("ConsistentLogin" + day, 1);
			}
		}

		/// <summary>
		/// 进入游戏，上报数据
		/// </summary>
		public static void LogDayEvent() {
			EnterAfterExite();
			string unqueLogin = PlayerPrefs.GetString("UnqueLogin", string.Empty);
			string timeNow = PlayerInfoUtil.GetTimeStamp();
			// With no stored login the empty string parses as zero, giving the 1970 epoch, so diff
			// is large and the day counts as new.
			DateTime lastTime = PlayerInfoUtil.GetTime(unqueLogin);
			DateTime now = PlayerInfoUtil.GetTime(timeNow);
			// Counts calendar days in local time, not 24-hour spans: 23:50 and then 00:10 the next
			// day gives 1.
			int diff = (now.Date - lastTime.Date).Days;
			string firstEnter = PlayerPrefs.GetString("FirstEnterGame", string.Empty);
			//第一次安装，上报数据
			if (string.Empty.Equals(firstEnter)) {
				EventTracker.Instance().LogEvent("Funel_LoginGame");
				PlayerPrefs.SetString("FirstEnterGame", timeNow);
				//记录第一次进入的版本信息
				PlayerPrefs.SetInt(Constance.VersionCodeStr, VersionConstance.VersionCode);
			}
			//当天第一次进入游戏，上报数据
			if (diff == 1 || string.Empty.Equals(unqueLogin)) {
				// A login exactly one day after the last extends the streak, e.g. 2 becomes 3 and
				// reports ConsistentLogin3; a gap of two or more days resets it to 1 without
				// reporting.
				int consistentLogin = PlayerPrefs.GetInt("ConsistentLogin", 0);
				PlayerPrefs.SetInt("ConsistentLogin", consistentLogin + 1);
				CheckConsistentEvent(consistentLogin + 1);
			} else if (diff != 0) {
				PlayerPrefs.SetInt("ConsistentLogin", 1);
			}
			//第二次进入游戏
			if (diff != 0) {
				// Counted only on the first entry of each calendar day.
				int loginCount = PlayerPrefs.GetInt("LoginCount", 0) + 1;
				int login3In7 = PlayerPrefs.GetInt("Login3In7", 0);
				int login1After7 = PlayerPrefs.GetInt("Login1After7", 0);
				PlayerPrefs.SetInt("LoginCount", loginCount);
				long subTime = PlayerInfoUtil.GetSubTime("FirstEnterGame");
				// Whole days since first install, truncated: 7.9 days gives 7.
				int days = (int)(subTime / (3600 * 24));
				//七日内进三次
				if (days < 7 && loginCount == 3 && login3In7 == 0 && !string.Empty.Equals(unqueLogin)) {
					EventTracker.Instance().LogEvent("Login3In7");
					PlayerPrefs.SetInt("Login3In7", 1);
				}
				//七日后进一次
				if (days > 7 && login1After7 == 0 && !string.Empty.Equals(firstEnter)) {
					EventTracker.Instance().LogEvent("Login1After7");
					PlayerPrefs.SetInt("Login1After7", 1);
				}
				EventTracker.Instance().LogEvent("UnqueLogin");
			}
			// Written last so every check above compares against the previous entry.
			PlayerPrefs.SetString("UnqueLogin", timeNow);
		}
		/// <summary>
		/// 获取是否同天
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		public static bool IsSameDay(string name) {
			string unqueStr = PlayerPrefs.GetString("Unque" + name, string.Empty);
			string timeNow = PlayerInfoUtil.GetTimeStamp();
			DateTime lastTime = PlayerInfoUtil.GetTime(unqueStr);
			DateTime now = PlayerInfoUtil.GetTime(timeNow);
			int diff = (now.Date - lastTime.Date).Days;
			// The stored time is replaced on every call, so a second call on the same day returns
			// true and the first call ever returns false.
			PlayerPrefs.SetString("Unque" + name, timeNow);
			return diff == 0;
		}
		/// <summary>
		/// 退出游戏
		/// </summary>
		public static void ExiteGame() {
			int fop = PlayerPrefs.GetInt("FirstOpenPlanet", 0);
			int exiteBeforeFop = PlayerPrefs.GetInt("ExiteBeforeFop", 0);
			int fopEnvQueque = PlayerPrefs.GetInt("FopEnvQueque", 0);
			// Both exit events fire only while FirstOpenPlanet is still 0, each at most once.
			if (fop == 0 && exiteBeforeFop == 0) {
				EventTracker.Instance().LogEvent("ExiteBeforeFop");
				PlayerPrefs.SetInt("ExiteBeforeFop", 1);
			}
			//第一次进入播放动画之前退出游戏
			if (fop == 0 && fopEnvQueque == 0) {
				EventTracker.Instance().Add("Status", EventTracker.FopEnvQuequeStr.ToString())
					.LogEvent("FopEnvQueque");
				PlayerPrefs.SetInt("FopEnvQueque", 1);
			}
		}
		/// <summary>
		/// 退出后紧接着进入
		/// </summary>
		public static void EnterAfterExite() {
			int exiteBeforeFop = PlayerPrefs.GetInt("ExiteBeforeFop", 0);
			int fop = PlayerPrefs.GetInt("FirstOpenPlanet", 0);
			// This event is not latched, so it reports on every entry until FirstOpenPlanet is
			// set.
			if (exiteBeforeFop == 1 && fop == 0) {
				EventTracker.Instance().LogEvent("EnterAfterExite");
			}
		}
		/// <summary>
		/// 未登陆情况下，点击登陆前再退出
		/// </summary>
		public static void FopAfterExite() {
			int fopAfterExite = PlayerPrefs.GetInt("FopAfterExite", 0);
			if (fopAfterExite == 0) {
				EventTracker.Instance().LogEvent("FopAfterExite");
				PlayerPrefs.SetInt("FopAfterExite", 1);
			}
		}
	}
}
