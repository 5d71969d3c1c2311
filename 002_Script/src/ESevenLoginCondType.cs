/// <summary>
/// \ingroup SevenLogin
/// @brief 七日登陆的条件
/// </summary>
public enum ESevenLoginCondType
{
    PLAYER_LEVEL_UP_TO = 1, // 角色升级到x级
    COMPLETE_MAIN_TASK = 2, // 完成主线任务
    COMPLETE_JIYING_TASK = 3, // 完成阵营任务线x
    BATTLE_POWER_UP_TO = 4, // 角色战力到x
    DAILY_LOGIN_REWARD = 5, // 每日登陆
    DAILY_CHONG_ZUAN_SHI = 6, // 钻石累计消费，每日累计
    TOTAL_CHONG_ZUAN_SHI = 7, // 钻石累计消费，总计
    COMPLETE_ACTIVE = 8, // 完成指定活动（随机活动，例如天降宝箱）
    // 未实现 (未在TaskTemplate.csv使用)
    CARD_LEVEL_UP_TO = 10, // 武将等级
    CARD_STAGE_UP_TO = 11, // 武将密传
    BUY_ITEM = 12, // 购买道具
    FIEF_BUILDING_LEVEL_TO = 13, // 升级领地建筑
    FIEF_RESOURCE_PRODUCE = 14, // 领地产量
    FIEF_SOLDIER_PRODUCE = 15, // 产出士兵
    FIEF_KILL_SOLDIER = 16, // 击杀敌兵
    FIEF_HOUSE_RECRUIT = 17, // 招募武将
    UPGRADE_TECHNOLOGY = 18, // 升级科技
    FIEF_BUILD_EQUIP = 19, // 打造装备
    FIEF_QI_YUAN = 20, // 奇遇
    FIEF_ZHAN_LING = 21, // 战令分配
    CARD_LOTTERY = 22, // 意向颁发Y次
    COMPLET_QUEST = 23, // 新任务完成
    FIEF_RUSH_RESOURCE = 24, // 采集

    ARENA_STAGE_UP_TO = 25, // 声望阶段
    FIEF_HOUSE_TOAST_TIMES = 26, // X次集市吐司
    BING_ZHUANG_TUTO_TO = 27, // 兵装引导0
    TOTAL_RESOURSE_COST = 28, // 消耗资源
    FENG_HUO_JIAN_BING_GATE = 29, // 烽火剑兵关卡
    COMPLETE_SEVEL_LOGIN_QUEST = 30, // 完成开服7日登陆任务
    UNLOCK_TECHNOLOGY = 31, // 研究科技
    KILL_WORLD_MONSTER = 32, // 世界异兽击杀
    WILD_COLLECT_RESOUCE = 33, // 野资源采集
    ARENA_BATTLE_TIMES = 34, // 当前类型的资源战斗次数（声望）
    HERO_CHALLENGE_COUNT = 35, // 云游讨伐
}
