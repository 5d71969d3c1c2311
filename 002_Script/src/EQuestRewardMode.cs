/// <summary>
/// Reward modes: 0 lets the player choose a reward, 1 grants every reward.
/// </summary>
public enum EQuestRewardMode
{
    EQRM_OPTIONAL = 0,			    // 可以有选择的做出奖励
	EQRM_REWARDALL,				    // 全部奖励，没有选择
}
