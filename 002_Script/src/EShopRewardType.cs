/// <summary>
/// Shop reward kinds; SRT_None is 0, and SRT_Count follows SRT_FreeCard, so it equals 3.
/// </summary>
public enum EShopRewardType
{
    SRT_None = 0,		// 无效值
    SRT_CardList = 1,	// 武将抽取
    SRT_FreeCard = 2,
    SRT_Count,			
}
