/// <summary>
/// Guild tech kinds, each with an explicit value from 0 to 2.
/// </summary>
public enum EGuildTechType
{
    GUILD_TECH_RESOURCE_PRODUCE = 0,       // 生产资源上限
    GUILD_TECH_PLUNDER = 1,		            // 战斗资源损失上限
    GUILD_TECH_CARD_DEC = 2,		        // 武将分解得到将魂数量
}
