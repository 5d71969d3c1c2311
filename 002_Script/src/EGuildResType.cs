/// <summary>
/// Guild resource thresholds run from 1 to 4, with RT_Guild_Res_Max at 5. Gift and envelope use a
/// separate range at 101 and 102.
/// </summary>
public enum EGuildResType
{
    RT_GuildExp = 1,                    // 军团经验经验门槛
    RT_GuildMoney,	                    //军团资金门槛
    RT_GuildContribution,	            //军团贡献门槛
    RT_GuildDonationDaily,	            //个人每日详细详细活跃度门槛 
    RT_Guild_Res_Max,

    RT_Guild_Gift = 101,
    RT_Guild_Envelope = 102
}
