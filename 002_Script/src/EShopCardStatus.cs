public enum EShopCardStatus
{
    SCS_None = 0,		// 禁用状态，不可抽取
    SCS_CannotGet,		// 不可抽取状态
    SCS_CanGet,			// 可领取状态
    SCS_HaveGot,		// 已经领取状态
    SCS_Count
}
