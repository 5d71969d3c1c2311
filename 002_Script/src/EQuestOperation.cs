public enum EQuestOperation
{
    EQO_ACCEPT = 1,		        // 接受任务
	EQO_UPDATE,			        // 更新
	EQO_ACCOMPLISH,             // 等待完成
	EQO_FINISH,			        // 交任务
	EQO_GIVEUP,			        // 放弃任务
}
