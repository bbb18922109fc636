/*
 * Brings an existing SQLite database up to the current schema each time it is opened.
 * OnDatabaseOpen runs one step per table in a fixed order, and each step adds a missing table or
 * column through raw SQL. Most steps first check whether their table or column is already there,
 * so they can run on every open. All statements go through ExcuteSql, which logs and swallows
 * exceptions, so one failing step does not stop the ones after it.
 */
using Framework.SQLite3;
using System.Collections.Generic;
using Assets.Scripts.Extension;
using UnityEngine;
using Assets.Scripts.Data.BeanMap;
using System;

namespace Assets.Scripts.SQLite3
{
	public class UpgradeDatabase
	{
	    public void OnDatabaseOpen(SQLite3Handle handle)
		{
			UpgradeDailyLogin(handle);
			UpgradeLogCache (handle);
			UpgradeScoreCache (handle);
			UpgradeFriendData (handle);
			UpgradeFestival (handle);
			UpgradeItemData (handle);
            UpgradeMileStoneData(handle);
		}

		/// <summary>
		/// Creates the DailyLogin table only when the existence probe returns null. It then seeds
		/// the table with seven reward rows, ids 1 to 7, parsed from the inline JSON and converted
		/// to DailyLogin objects.
		/// </summary>
		void UpgradeDailyLogin(SQLite3Handle handle)
		{
			//加新表需要判断新表是否存在;
			List<DailyLogin> exitDailyLogin = handle.SelectListT<DailyLogin> (string.Empty);
			if (exitDailyLogin != null) 
			{
				return;
			}
			//创建新表;
			string sqlCreate = "create table DailyLogin(ID integer PRIMARY KEY NOT NULL,ItemID,ItemName,ItemNum);";
			// Columns other than ID are declared without types, which SQLite accepts.
			ExcuteSql(handle,sqlCreate);
			string dailyLoginString = "{\"target\":[{\"id\":1,\"ItemID\":20000001,\"ItemName\":\"Coins\",\"ItemNum\":20},{\"id\":2,\"ItemID\":20300002,\"ItemName\":\"Rabbit Joker\",\"ItemNum\":1},{\"id\":3,\"ItemID\":20000001,\"ItemName\":\"Coins\",\"ItemNum\":20},{\"id\":4,\"ItemID\":20000001,\"ItemName\":\"Coins\",\"ItemNum\":40},{\"id\":5,\"ItemID\":20300001,\"ItemName\":\"Laser Gun\",\"ItemNum\":1},{\"id\":6,\"ItemID\":20000001,\"ItemName\":\"Coins\",\"ItemNum\":20},{\"id\":7,\"ItemID\":20500009,\"ItemName\":\"Moon Card Back\",\"ItemNum\":1}]}";
			List<DailyLoginMap> mapTable = JsonUtility.FromJson<Serialization<DailyLoginMap>>(dailyLoginString).ToList();
			List<DailyLogin> targetTable = mapTable.ConvertAll (x => new DailyLogin(x));

			// The seed rows are inserted through the DynamicData instance, not through the handle
			// passed in, so that instance must be usable at this point in the open sequence.
			DynamicData.GetInstance ().InsertAll (targetTable);
			Debug.Log("UpgradeDailyLogin");
		}

		void UpgradeLogCache(SQLite3Handle handle)
		{
			//加新表需要判断新表是否存在;
			List<LogCache> exitLogCache = handle.SelectListT<LogCache> (string.Empty);
			if (exitLogCache != null) 
			{
				return;
			}
			//创建新表;
			string sqlCreate = "create table LogCache(ID integer PRIMARY KEY NOT NULL,JsonData,UpdateTime,Action);";
			ExcuteSql(handle,sqlCreate);
			Debug.Log("UpgradeLogCache");
		}

		void UpgradeScoreCache(SQLite3Handle handle)
		{
			//加新表需要判断新表是否存在;
			List<ScoreCache> exitScoreCache = handle.SelectListT<ScoreCache> (string.Empty);
			if (exitScoreCache != null) 
			{
				return;
			}
			//创建新表;
			string sqlCreate = "create table ScoreCache(ID integer PRIMARY KEY NOT NULL,Level,Score);";
			ExcuteSql(handle,sqlCreate);
			Debug.Log("UpgradeScoreCache");
		}

		void UpgradeFriendData(SQLite3Handle handle)
		{
			//使用alter添加新列
			string sqlAlter = "alter table FriendData add column borderId;";
			// This step runs on every open with no column check. Whatever Exec throws is caught
			// and logged by ExcuteSql.
			ExcuteSql(handle,sqlAlter);
			Debug.Log("UpgradeFriendData");
		}

		void UpgradeItemData(SQLite3Handle handle)
		{
			//加新列需要判断新列是否存在;
			if (!handle.FieldExists ("ItemData", "isTemp")) 
			{
				//添加新列;
				string sqlAlter = "alter table ItemData add column isTemp;";
				ExcuteSql(handle,sqlAlter);
				Debug.Log("UpgradeItemData");
			}
		}

		void UpgradeFestival(SQLite3Handle handle)
		{
			//加新表需要判断表是否存在;
			if (!handle.TableExists<Festival>()) 
			{
				//创建新表;
				string sqlFestiva = "create table Festival(ID integer PRIMARY KEY NOT NULL,Levels,State,IsFinish);";
				ExcuteSql(handle,sqlFestiva);
				Debug.Log("UpgradeFestival");
			}
		}

        void UpgradeMileStoneData(SQLite3Handle handle)
        {
            //加新表需要判断表是否存在;
            if (!handle.TableExists<MileStoneData>())
            {
                //创建新表;
                string sqlCreate = "create table MileStoneData(ID integer PRIMARY KEY NOT NULL,UnlockLevel,LotteryTime);";
                ExcuteSql(handle, sqlCreate);
                Debug.Log("UpgradeMileStoneData");
            }
        }

		/// <summary>
		/// Executes one statement and logs only the exception message on failure. The exception is
		/// not rethrown, so callers cannot tell whether the statement succeeded.
		/// </summary>
		void ExcuteSql(SQLite3Handle handle,string sql)
		{
			try 
			{
				handle.Exec (sql);
			}
			catch (Exception ex) 
			{
				Debug.Log(ex.Message);
			}
		}
	}
}
