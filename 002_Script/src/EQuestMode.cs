public enum EQuestMode
{
    EQM_ONE = 0,				// < 每种迭代类型只有一个任务
    EQM_ALL,					// < 每种迭代类型的任务可以多个
}
