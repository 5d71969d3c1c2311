/// <summary>
/// A guild war open flag with closed as 0, and war phases numbered 0 to 4: bidding, deploy, battle,
/// idle, then peace.
/// </summary>
public enum EGuildWarOpenState
{
    EGWOS_CLOSE = 0,	                    // 关闭状态
    EGWOS_OPEN = 1		                    // 开放状态
}
public enum EGuildWarState
{
    ES_Bid = 0,		                        // 竞标
    ES_Deploy = 1,		                    // 布防
    ES_Battle,		                        // 战争
    ES_Idle,		                        // 调整
    ES_Peace,		                        // 议和
}
