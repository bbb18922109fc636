/*
 * Grants rewards to the player and logs each grant. ClaimRewardsOnly parses paired ID and count
 * strings and passes each pair to ClaimItem, which picks where the amount goes by item ID: Gold,
 * Life, or item counts in DynamicData, also refreshing CardHandle's shown count when one exists.
 * ClaimRewards adds a collection popup after storing. The wheel variants turn already-owned items
 * in one ID range into a half-cost payout. ClaimMission diverts Life overflow into an email
 * record.
 */
using Assets.PeltaLor.utils;
using Assets.Scripts.Data;
using Assets.Scripts.define;
using Assets.Scripts.UIController;
using Firebase.Analytics;
using Framework.CommonSystem.ResourceManagement;
using Framework.SQLite3;
using GooglePlayGames;
using System;
using UnityEngine;

 namespace Assets.Scripts.Utils {
    public class ClaimUtil {

        /// <summary>
        /// 获取道具
        /// </summary>
        /// <param name="rewardInfo"></param>
        /// <param name="rewardNum"></param>
        /// <param name="from"></param>
        public static void ClaimRewards(string[] rewardInfo, string[] rewardNum, string from, Transform target = null, Action callback = null) {
            // rewardInfo and rewardNum are paired by index; the popup receives the same arrays and
            // the callback.
            ClaimRewardsOnly(rewardInfo, rewardNum, from, target, callback);
            MainFrontController.Instance.PopCollection(rewardInfo, rewardNum, callback);
        }

        /// <summary>
        /// 获取道具，不弹窗
        /// </summary>
        /// <param name="rewardInfo"></param>
        /// <param name="rewardNum"></param>
        /// <param name="from"></param>
        public static void ClaimRewardsOnly(string[] rewardInfo, string[] rewardNum, string from, Transform target = null, Action callback = null) {
            // rewardNum must be at least as long as rewardInfo, and its extra entries are ignored.
            // Pairs before a bad entry are already claimed when the FormatException is thrown, so
            // a failure leaves a partial grant.
            for (int i = 0; i < rewardInfo.Length; i++) {
                int itemId;
                int count;
                if (!int.TryParse(rewardInfo[i], out itemId)) {
                    throw new FormatException(rewardInfo[i] + " 不能转化为int类型。");
                }
                if (!int.TryParse(rewardNum[i], out count)) {
                    throw new FormatException(rewardNum[i] + " 不能转化为int类型。");
                }
                ClaimItem(itemId, count, from, target);
            }
        }

        /// <summary>
        /// The bonus log is sent before the branch, so every claim is logged, with ID and count
        /// passed as strings.
        /// </summary>
        public static void ClaimItem(int itemId, int count, string from, Transform target = null) {
            //每次都发送 获取奖励日志
            PeltaLorLog.Instance.GpLogBonus(itemId + string.Empty, count + string.Empty, from);
            if (itemId == Constants.ITEM_GOLD) {
                //金币
                Player.Instance.Gold += count;
                if (null != target) {
                    MainFrontController.Instance.PlayEffect("Effect", target);
                }
            } else if (itemId == 20000010 ||
                      itemId == 20000011) {
                //心
                Player.Instance.Life += count;
            } else if (itemId >= 20500001 && itemId <= 20500010) {
                //部件数量加1
                if (null != CardHandle.Instance) {
                    // In this ID range the stored amount grows by exactly one whatever count is.
                    // The shown count is computed before the database update, so +1 matches the
                    // new value.
                    CardHandle.Instance.ChangePropCount(itemId, DynamicData.GetInstance().GetItemData(itemId).Count + 1);
                }
                //存入数据库
                DynamicData.GetInstance().UpdateItemData(itemId, 1, true);
            } else {
                //道具
                if (null != CardHandle.Instance) {
                    // The shown count is computed from stored data before UpdateItemCount runs, so
                    // the display gets the stored count plus count.
                    CardHandle.Instance.ChangePropCount(itemId, DynamicData.GetInstance().GetItemData(itemId).Count + count);
                }
                //存入数据库
                DynamicData.GetInstance().UpdateItemCount(itemId, count);
            }
        }

        public static void ClaimItem(Item item, int count, string from, Transform target = null) {
            if (null == item) {
                return;
            }
            ClaimItem(item.ID, count, from, target);
        }

        /// <summary>
        /// 领取轮盘的奖励的道具
        /// 如果玩家已经拥有该道具，没有右上角红点
        /// 如果玩家没拥有该道具，有右上角红点
        /// 唯一区别是轮盘上显示内容不同
        /// </summary>
        public static void ClaimWheelItem(Item item, int count, string from, Transform target = null, Action callback = null) {
            if (null == item) {
                return;
            }
            // Only an owned item whose ID lies in 20400001..20500010 is converted; anything else
            // is claimed normally with the popup. The payout is ActualNeedNum integer-divided by
            // 2, e.g. 75 gives 37.
            if (DynamicData.GetInstance().ContainsItem(item.ID) && item.ID >= 20400001 && item.ID <= 20500010) {
                ItemUnlockInfo info = StaticData.GetInstance().GetUnlockInfoById(item.UnlockInfo);
                if (info == null) {
                    return;
                }
                // Here the callback runs before the wheel popup; in the other branch it is handed
                // on to ClaimRewards.
                if (null != callback) {
                    callback();
                }
                MainFrontController.Instance.PopWheelReward(info.ActualNeedNum / 2);
            } else {
                ClaimRewards(new string[] { item.ID + string.Empty }, new string[] { count + string.Empty }, from, target, callback);
            }
        }

        /// <summary>
        /// Same conversion rule without popup or callback: the halved amount goes straight into
        /// Gold.
        /// </summary>
        public static void ClaimWheelItem(Item item, int count, string from) {
            if (null == item) {
                return;
            }
            if (DynamicData.GetInstance().ContainsItem(item.ID) && item.ID >= 20400001 && item.ID <= 20500010) {
                ItemUnlockInfo info = StaticData.GetInstance().GetUnlockInfoById(item.UnlockInfo);
                if (info == null) {
                    return;
                }
                Player.Instance.Gold += info.ActualNeedNum / 2;
            } else {
                ClaimRewardsOnly(new string[] { item.ID + string.Empty }, new string[] { count + string.Empty }, from);
            }
        }

        /// <summary>
        /// 领取邮件
        /// 由于邮箱里的道具上限和背包里的不同，需要特殊处理
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="count"></param>
        /// <param name="from"></param>
        public static void ClaimMission(int itemId, int count, string from) {
            // Overflow is judged on the whole count. If Life plus count would exceed MaxLife, none
            // of it is added and the full count is stored as an email; e.g. Life 4, MaxLife 5,
            // count 2 gives delta 1, so Life stays 4.
            if (itemId == 20000010 ||
                      itemId == 20000011) {
                //心
                int delta = Player.Instance.Life + count - Player.Instance.MaxLife;
                if (delta > 0) {
                    //计算领取之后的生命值是否超过上限
                    //如果超过了，就写进邮箱
                    string info = "test";
                    // The email carries its ID and count as strings, plus the current timestamp
                    // from TimeUtil.
                    Email email = new Email(0, info, "Send you Space Battery", "20000011", count + string.Empty, string.Empty, string.Empty + TimeUtil.GetTimeStamp(), info);
                    DynamicData.GetInstance().Insert(email);
                } else {
                    Player.Instance.Life += count;
                }
            } else {
                ClaimItem(itemId, count, from);
            }
        }
    }
}
