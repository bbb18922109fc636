/*
 * Loads every AddTimePsb row from StaticData into two parallel arrays on first access to Instance,
 * then returns one of the loaded time values chosen by Utility.RandomWithWeight with each row's
 * Possibility as its weight.
 */
using System.Collections.Generic;
using Framework.Tools;
using Framework.SQLite3;

namespace Card.Controller
{
    public class AddTime
    {
        static AddTime instance = null;
        int[] addTimeArray;
        int[] addTimeProbability;
        AddTime() {
            List<AddTimePsb> tempData = StaticData.Handle.SelectListT<AddTimePsb>(string.Empty);
            int rowCount = tempData.Count;
            addTimeArray = new int[rowCount];
            addTimeProbability = new int[rowCount];
            // Index i ties each time in addTimeArray to its weight in addTimeProbability, so both
            // arrays must keep the same order and length.
            for (int i = 0; i < rowCount; i++) {
                addTimeArray[i] = tempData[i].AddTime;
                addTimeProbability[i] = tempData[i].Possibility;
            }
        }
        public static AddTime Instance {
            get {
                if (instance == null) {
                    instance = new AddTime();
                }
                return instance;
            }
        }
        public int GetTime() {
            return Utility.RandomWithWeight(addTimeArray, addTimeProbability);   
        }
    }
}
