/*
 * Orders items for display by a priority level. SortItems gives each item a level from 1 to 4,
 * then InsertSort sorts the levels while carrying the original indices along, and those indices
 * pick items from the input.
 */
using System.Collections.Generic;
using Framework.SQLite3;

namespace Assets.Scripts.Utils {
    public class SortUtil {

        /// <summary>
        /// 插入排序
        /// </summary>
        /// <param name="a">待排数组</param>
        /// <param name="indexList">待排数组初始下标</param>
        public static void InsertSort(List<int> a, List<int> indexList) {
            for (int i = 1; i < a.Count; i++) {
                // Strict comparisons keep equal levels in input order, so the sort is stable; e.g.
                // [3,1,2] with indices [0,1,2] ends as [1,2,3] with [1,2,0].
                if (a[i] < a[i - 1]) {
                    int j = i - 1;
                    int sentinel = a[i];
                    int sentinelIndex = indexList[i];
                    a[i] = a[i - 1];
                    indexList[i] = indexList[i - 1];
                    while (j >= 0 && sentinel < a[j]) {
                        a[j + 1] = a[j];
                        indexList[j + 1] = indexList[j];
                        j--;
                    }
                    a[j + 1] = sentinel;
                    indexList[j + 1] = sentinelIndex;
                }
            }
        }

        /// <summary>
        /// 对物品列表排序，优先显示可解锁，再显示相似道具，再显示装饰，最后已拥有
        /// </summary>
        /// <param name="InItems"></param>
        /// <param name="starCount"></param>
        /// <returns></returns>
        public static List<Item> SortItems(List<Item> InItems, int starCount) {
            List<Item> OutItems = new List<Item>(InItems.Count);
            List<int> levle = new List<int>(InItems.Count);
            List<int> currentIndex = new List<int>(InItems.Count);
            for (int i = 0; i < InItems.Count; i++) {
                ItemUnlockInfo info = StaticData.GetInstance().GetUnlockInfoById(InItems[i].UnlockInfo);
                int lv;
                //达到星级门槛可解锁
                if (info == null || DynamicData.GetInstance().ContainsItemTmp(InItems[i].ID)) {
                    lv = 1;
                } else if (info.UnlockType == UnlockType.STAR && starCount >= info.ActualNeedNum) {
                    lv = 2;
                    //剩余的道具中有与planetID相符的，按类型排序，从低到高
                    //大头怪，钉子，破雨伞等道具
                } else if (info.Type == 1) {
                    lv = 3;
                    //炮弹，头盔，扳手等不拥有的部件
                    //装饰，不拥有的袜子，杀马特等0点已拥有的装饰
                } else {
                    lv = 4;
                }
                levle.Add(lv);
                currentIndex.Add(i);
            }
            InsertSort(levle, currentIndex);
            // The output has the same count as the input, and the input list is left unchanged.
            for (int i = 0; i < InItems.Count; i++) {
                OutItems.Add(InItems[currentIndex[i]]);
            }

            return OutItems;
        }
    }
}
