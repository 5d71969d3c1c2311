public enum ETeamError
{
    ETE_TEAM_REQUIRED = 1,  // 没有组队
	ETE_SOLO_REQUIRED,      // 没有单身
	ETE_MEMBER_REQUIRED,    // 需要队友
	ETE_LEADER_LEVEL_LIMIT, // 队长等级过低
	ETE_MEMBER_LEVEL_LIMIT, // 队员等级过低
	ETE_INVALID_NPC,        // 无效的NPC
	ETE_INVALID_ACTIVITY    // 无效的活动
}
