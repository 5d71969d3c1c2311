/// <summary>
/// 将魂系统中两种职位
/// </summary>
public enum ETroopRoles
{
    /// <summary>
    /// (未装备)
    /// </summary>
    TR_None = 0,
    /// <summary>
    /// 首席(左首发阵容)
    /// </summary>
    TR_Chief = 1,
    /// <summary>
    /// 先锋(右首发)
    /// </summary>
    TR_Forward,
    /// <summary>
    /// 军师(左替身)
    /// </summary>
    TR_Counsellor,
    /// <summary>
    /// 副将(右替身)
    /// </summary>
    TR_Assistant,
    /// <summary>
    /// 家仆(后续武将)
    /// </summary>
    TR_Maid,

    TR_ROLE_COUNT
}
