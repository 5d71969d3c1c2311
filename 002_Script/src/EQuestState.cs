/// <summary>
/// Quest states numbered 0 to 7 in order: hidden, visible, acceptable, accepted, accomplished and
/// finished, then invalid and error.
/// </summary>
public enum EQuestState
{
    EQS_INVISIBLE = 0,                      // < 任务隐藏，可以先预约
    EQS_VISIBLE,			                // < 任务可见，还不能接受
    EQS_ACCEPTABLE,		                    // < 可以接受这个任务
    EQS_ACCEPTED,			                // < 已经接受的任务
    EQS_ACCOMPLISHED,		                // < 已经完成的任务，可以寻找相关交任务
    EQS_FINISHED,			                // < 已经完成的，已经上交的任务
    EQS_INVALID,			                // < 任务寿命已经结束
    EQS_ERROR,				                // < 任务异常
}
