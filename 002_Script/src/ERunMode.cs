public enum ERunMode
{
    RM_TIMELIMIT = 1,				        // < 单个步骤执行时间的控制
    RM_MANUAL = 2,					        // < 机器不执行，用户执行
    RM_AUTO = 4,					        // < 机器自动执行
    RM_REPLAY = 8,				            // < 操作回放
    RM_VERIFY = 16,				            // < 校验模式
}
