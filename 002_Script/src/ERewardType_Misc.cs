/// <summary>
/// Misc reward kinds numbered 1 to 7 with 4 skipped; RTM_Max follows RTM_Strength, so it equals 8.
/// </summary>
public enum ERewardType_Misc
{
    RTM_PlayerLevel = 1,			        // 玩家等级
    RTM_PlayerExp = 2,			            // 玩家经验
    RTM_AcceptTaskNormal = 3,		        // 触发接受一个普通任务(只接受等级限制的任务)
    RTM_AcceptTaskChain = 5,		        // 触发接受任务链中的下一个任务
    RTM_PlayerExtraExp = 6,                 //玩家领取额外经验
    RTM_Strength = 7,                       // 武将伙食
    RTM_Max
}
