/// <summary>
/// Display states numbered 0 to 2; declared without public, so it is internal to its assembly.
/// </summary>
enum EMsgState
{
    EMS_OnSelect = 0,		                // 有玩家头像，正选中状态
    EMS_NewMsg,			                    // 有玩家头像，未打开新消息状态
    EMS_Nothing,			                // 无玩家头像，状态，无消息	
};
