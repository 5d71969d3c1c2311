public enum ETimeSpan
{
    ETS_SEC = 1,	// 秒
    ETS_MIN = 60,	// 分钟
    ETS_HOUR = 3600,	// 时间
    ETS_DAY = 86400,	// 日期
    ETS_WEEK = 604800	// 周
}
