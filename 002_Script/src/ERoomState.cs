public enum ERoomState
{
    ERS_NoTeam = 0,		// 单身状态
    ERS_TeamReady = 1,	// 准备状态
    ERS_TeamJoin = 2,	// 加入状态
    ERS_TeamFight = 3,		// 战斗状态
}
