/// <summary>
/// Player limit kinds numbered 0 to 2; EPL_Count equals 3, the number of kinds before it.
/// </summary>
public enum EPlayerLimitType
{
    EPL_TroopCount = 0,  //兵团队伍数量上限
    EPL_CardEnhanceLevMax = 1,
    EPL_JunlingMax = 2,
    EPL_Count,

}
