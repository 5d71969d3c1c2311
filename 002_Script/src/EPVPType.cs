public enum EPVPType
{
    EPVPT_RANK = 0,               // 战将突击(战将突击)
    EPVPT_RES_PLUNDER,       // 洗劫资源（洗劫资源）
    EPVPT_REVENGE_PLUNDER, // 复仇掠夺（复仇掠夺）
    EPVPT_CASUAL_FIGHT, // 随意挑战
    EPVPT_MAX
}
