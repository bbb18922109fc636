public enum CardOptimizationEnum
{
    /// <summary>
    /// Three groups of four columns follow ID, so Max is 13.
    /// </summary>
    ID,             //ID
    TriggerEvent1,  //触发事件1
    TriggerNum1,    //事件触发次数
    EndEvent1,      //结束事件
    EndNum1,        //目标次数
    TriggerEvent2,  //触发事件2
    EventNum2,      //事件触发次数
    EndEvent2,      //结束事件
    EndNum2,        //目标次数
    TriggerEvent3,  //触发事件3
    EventNum3,      //事件触发次数
    EndEvent3,      //结束事件
    EndNum3,        //目标次数
    Max
}
