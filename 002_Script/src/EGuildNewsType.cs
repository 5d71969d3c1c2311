public enum EGuildNewsType
{
    /// <summary>
    /// 成员捐献
    GUILD_NEWS_MEMBER_DONATE = 0,
    /// <summary>
    /// 军团升级
    GUILD_NEWS_GUILD_UPGRADE	,
    /// <summary>
    /// 军团排名提升
    GUILD_NEWS_RANK_IMPROVE		,
    /// <summary>
    /// @get团长
    GUILD_NEWS_BE_VICE_MASTER	,
    /// <summary>
    /// 军团黄巾转换
    GUILD_NEWS_HUANGJIN_RANK	,
    /// <summary>
    /// 军团战阶段颁发
    GUILD_NEWS_GUILD_WAR_STATE	,
    /// <summary>
    /// 申请加入捐献 
    GUILD_NEWS_ENTRY_DONATE	,
    /// <summary>
    /// 转让团长
    GUILD_NEWS_MASTER_AUTO_TRANS	,
    /// <summary>
    /// 武将获得通知
    GUILD_NEWS_DRAW_CARD		,
    /// <summary>
    /// 领取采集队
    GUILD_NEWS_ARMY_HELP		,
    GUILD_NEWS_CITY_STATE		,
    GUILD_NEWS_ARMY_STATE		,
}
