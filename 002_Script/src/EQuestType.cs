public enum EQuestType
{
    EQT_UNDEFINED = 0,				        // < 未定义
    EQT_MAIN,						        // < 主线任务
    EQT_EXTRA,						        // < 引导任务
    EQT_NORMAL,						        // < 随意性任务
    EQT_SUBQUEST,					        // < 需要引导的任务
    EQT_QUESTSET,				    // < 这是一个任务集合
    EQT_QUESTCHAIN,                 // < 这是一个任务链
    EQT_QUESTBYLEVEL,               // <这是一个根据等阶统一发放的任务
    EQT_EVENT,						        // < 事件任务(内部使用，任务表不可见)
    EQT_KAIFUHUODONG,               // < 开服活动任务

    EQT_GENERAL_BIOGRAPHY,          // < 武将传
}
