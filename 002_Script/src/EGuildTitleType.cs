public enum EGuildTitleType
{
    GUILD_TITLE_COMMON = 0,	                // 成员
    GUILD_TITLE_ELITE = 1,		            // 精英
    GUILD_TITLE_LEADER = 2,		            // 长老（团长）
    GUILD_TITLE_VICE_MASTER = 3,	    // 副军长
    GUILD_TITLE_MASTER = 4		            // 军长
}
