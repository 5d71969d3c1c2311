/// <summary>
/// Wait kinds numbered from 1 (event, message, game event), so 0 is not a member.
/// </summary>
public enum EMsgWaitType
{
    EMWT_EVENT = 1,	                        // 事件
    EMWT_MSG = 2,		                    // 消息
    EMWT_GAMEEVENT = 3		                // 游戏事件
}
