/// <summary>
/// Newspaper entry kinds, each with an explicit value. Numbering jumps from 1 to 4, so 2 and 3 are
/// not members, and casting those ints gives an unnamed value. From 4 to 16 the values run without
/// gaps, covering guild battle, first task completions, power, main city level, chat and friend
/// counts.
/// </summary>
public enum EPapaNewsPaperMetaType
{
    PAPA_NEWS_PAPER_META_CHIBI_RANK = 1,        // 合战战绩(仅副榜用，客户端计算本地化呈现)

    /// <summary>
    /// 只针对男主 Center
    /// </summary>
    PAPA_NEWS_PAPER_META_GUILD_BATTLE = 4,             // 军团战*/
    PAPA_NEWS_PAPER_META_FIRST_PASS_GATE = 5,       // 首次通过关卡(旧，已废弃)
    PAPA_NEWS_PAPER_META_FIRST_COMPLETE_TASK = 6,   // 全服首次完成任务
    PAPA_NEWS_PAPER_META_MAX_JIN_YING_DEGREE = 7,   // 将无虚席(旧，已废弃)
    PAPA_NEWS_PAPER_META_MAX_ZHAN_LI = 8,           // 战力最高
    PAPA_NEWS_PAPER_META_MAX_ZHU_CHENG_LEVEL = 9,   // 主城等级
    PAPA_NEWS_PAPER_META_MAX_WORLD_TALK_COUNT = 10, // 发言最勤
    PAPA_NEWS_PAPER_META_MAX_WORLD_VOICE_COUNT = 11,// 玩家私聊次数（旧，已废弃）
    PAPA_NEWS_PAPER_META_MAX_FRIEND_COUNT = 12,     // 好友最多
    PAPA_NEWS_PAPER_META_MAX_TEAM_BATTLE_WIN = 13,  // 同比试炼(旧，已废弃)
    PAPA_NEWS_PAPER_META_MAX_ZHAN_LING_KUANG_DONG = 14, // 旷东校尉(旧，已废弃)
    PAPA_NEWS_PAPER_META_MAX_ATTACH_FIEF_TIMES = 15,    // 金戈铁马(n次领地战)(旧，已废弃)
    PAPA_NEWS_PAPER_META_RANK_PLAYER_CART_COUNT = 16,    // 争当战车(冠军达成n次数)(旧，已废弃)
}
