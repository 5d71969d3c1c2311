public enum EStoryTrigerType
{
    TDT_Location = 0,					// <触发位置
    TDT_BuzhenUI,						// <布阵界面
    TDT_BattleBegin,					// <战斗条剧情
    TDT_BattleMid,						// <战斗中剧情
    TDT_BattleFinish,					// <战斗结束
}
