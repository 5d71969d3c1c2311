public enum ETrigerType
{
    TT_Time = 1,            // 时间触发
    TT_Force,               // 强迫触发
    TT_Card,                // 因为收集到武将
    TT_Task                 // 因为完成任务
}
