/*
 * Declares the shared codes for fiefs and the world map around them: fief placement and its
 * outcome, spying, building states and kinds, wild map buildings, guild resources, buff stacking,
 * fief messages, formations, free-fight matching, activities and war simulation resources. Most of
 * these are plain enums with explicit values. One class maps uint keys to activity records.
 * FiefBulidingArraySlot carries one building's level, folk, state, type, progress, finish time and
 * activity id.
 */
using System;
using System.Collections.Generic;

public enum FIEF_POSITION_SET
{
    /// <summary>
    /// Values 1–3 choose how a position is picked and 4–5 report the outcome, so the same enum
    /// serves for both request and reply codes.
    /// </summary>
    FPS_RANDOM = 1,
    FPS_ITEM_MAP_RANDOM = 2,
    FPS_ITEM_SELECT = 3,

    FPS_SUCCESS = 4,
    FPS_FAILURE = 5,
}

public enum FIEF_SUB_SPY_TYPE
{
    FIEF_SPY_ACTIVE = 1, // + + row col
    FIEF_SPY_PASSIVE = 2,
}

public enum FIEF_BUILDING_STATE
{
    /// <summary>
    /// NONE is 0, so a state field left at its default, as in FiefBulidingArraySlot, reads as NONE
    /// rather than IDLE.
    /// </summary>
    BUILDING_STATE_NONE = 0,
    BUILDING_STATE_IDLE = 1,
    BUILDING_STATE_UPGRADE = 2,   // + Server[uint SendUpgradeTime]
    BUILDING_STATE_PRODUCE = 3,   // + Server[uint SendUpgradeTime]
    BUILDING_STATE_ON_FIRE = 4,
    BUILDING_STATE_OUTFIRE = 5,
    BUILDING_STATE_UNHARVEST = 6, // 矿场可使用，表示铁矿可以收获
}



public enum FIEF_BUILDING_TYPE
{
    BUILDING_TYPE_NULL = 0,
    BUILDING_TYPE_OFFICE = 1,    // office
    BUILDING_TYPE_FAMUCHANG = 2,    // famu_farm
    BUILDING_TYPE_NONGTIAN = 3,    // paddiy
    BUILDING_TYPE_KUANGCHANG = 4,    // iron_farm
	BUILDING_TYPE_MUCHANG = 5,    // copper
	BUILDING_TYPE_JUNYING = 6,    // JUNYING
	BUILDING_TYPE_TIEJIANGPU = 7,    // blacksmith
	BUILDING_TYPE_ZHIPISUO = 8,    // leather_shop
	BUILDING_TYPE_GONGFANG = 9,    // factory
	BUILDING_TYPE_CANGKU = 10,    // storehouse
	BUILDING_TYPE_SHICHANG = 11,    // market
	BUILDING_TYPE_JIANTA = 12,    // jianta
	BUILDING_TYPE_ZHUBICHANG = 13,    // coin_farm
	BUILDING_TYPE_JUNGONGFANG = 14,    // jungong_farm
	BUILDING_TYPE_JIUGUAN = 15,    // tavern
	BUILDING_TYPE_QIYUANTAI = 16,    // altar
	BUILDING_TYPE_HUNSHIKUANG = 17,
	BUILDING_TYPE_JIUJIAO = 18,    // bathhouse
	BUILDING_TYPE_ZHENPINTANG = 19,    // precious_hall
	/// <summary>
	/// COUNT is one more than the highest kind (19), so it can size an array indexed by kind, with
	/// slot 0 left for NULL.
	/// </summary>
	BUILDING_TYPE_COUNT = 20,
}
public enum GLOBAL_WILD_FIEF_BUILDING_TYPE
{
    /// <summary>
    /// Values 2–5 match the same resource buildings in FIEF_BUILDING_TYPE, so a cast between them
    /// keeps the meaning; from 6 on, the two enums name different things.
    /// </summary>
    WILD_FIEF_BULDING_TYPE_NULL = 0,
    WILD_FIEF_BULDING_TYPE_FAMUCHANG = 2,    // famu_farm
    WILD_FIEF_BULDING_TYPE_NONGTIAN = 3,    // paddiy
    WILD_FIEF_BULDING_TYPE_KUANGCHANG = 4,    // iron_farm
    WILD_FIEF_BULDING_TYPE_MUCHANG = 5,    // copper
    WILD_FIEF_BULDING_TYPE_HUANGJIN = 6,    // huangjin
    WILD_FIEF_BULDING_TYPE_NPC = 7,    // npc
    WILD_FIEF_BULDING_TYPE_CITY = 8,    // city
    WILD_FIEF_BULDING_TYPE_KINGDOM = 9,    // kingdom
    WILD_FIEF_BULDING_TYPE_LUOYANG = 10,   // luoyang
	WILD_FIEF_BULDING_TYPE_JINGYING = 11,	// 精英BOSS
    WILD_FEIF_BULDING_TYPE_ROBOT = 12,    // npc
}



public enum FlowerType
{
    FT_NONE = 0,
    FT_ONE = 1,                                     //普通被采
    FT_TWO = 2,                                     //直接采
}

public enum GUILD_RESOURCE_TYPE
{
    GUILD_RESOURCE_NULL = 0,
    GUILD_RESOURCE_FAMUCHANG = 1,      // famu_farm
    GUILD_RESOURCE_SHOULIECHANG = 2,      // hunting_farm
    GUILD_RESOURCE_TIEKUANG = 3,      // iron_mine
    GUILD_RESOURCE_TONGKUANG = 4,      // copper_mine
    /// <summary>
    /// COUNT is 20 and does not follow the last member, so a range bounded by it is wider than the
    /// four named resources.
    /// </summary>
    GUILD_RESOURCE_COUNT = 20,
}

public class FiefActivityStaticData : SanguoDataBase
{
    public Dictionary<uint, ActivityData> FiefActivityData;
};

public class ActivityData
{
    public uint _ID;
    public uint _Experience;
    public uint _MerRatio;
};

public enum FIEF_BUFF_SUPERPOSE_FLAG
{
    /// <summary>
    /// TIME (1) and VALUE (2) sit on separate bits, and TIME_AND_VALUE is 1 | 2 = 3; REPLACE takes
    /// the next bit, 4.
    /// </summary>
    FIEF_BUFF_SUPERPOSE_NO = 0,
    FIEF_BUFF_SUPERPOSE_TIME = 1,
    FIEF_BUFF_SUPERPOSE_VALUE = 2,
    FIEF_BUFF_SUPERPOSE_TIME_AND_VALUE = 3,
    FIEF_BUFF_SUPERPOSE_REPLACE = 4,
}

public enum FIEF_MSG_TYPE
{
    FMT_ATTACK = 1,
    FMT_SPY = 2,
    FMT_SPY_WILD_FIEF = 3,
    FMT_ATTACK_WILD_FIEF = 4,
    FMT_RESOURCE_GAIN = 5,
    FMT_ATTACK_EVP = 6,
}

public enum FORMATION_TYPE
{
    FT_QIANG = 1,
    FT_GONG = 2,
    FT_QI = 3,
}

public enum FREE_FIGHT_REQ
{
    FFR_REQ_TARGET = 1,
    FFR_MATCH_TARGET = 2,
    FFR_REFUSE_FIGHT = 3,
    FFR_ACCEPT_FIGHT = 4,
    FFR_MATCH_FAIL = 5,
    FFR_MATCH_SUCCESS = 6,
}

public enum Feature_Type
{
    FT_None = 0,
    FT_Battle = 1,
    FT_Fief = 2,
}

/// <summary>
/// Until fields are set, the numbers are 0, state and type read as NONE and NULL, and finishTime is
/// DateTime.MinValue.
/// </summary>
public class FiefBulidingArraySlot
{
    public uint id;
    public uint level;
    public uint folk;
    public FIEF_BUILDING_STATE state;
    public FIEF_BUILDING_TYPE type;
    public float stateProgress;
    public DateTime finishTime;
    public uint activityID;
}

#region 活动
public enum FiefActivityState
{
    FAS_ERROR = 0,
    FAS_OPEN = 1,    //活跃
    FAS_FINISH = 2,    //完成
    FAS_CLOSE = 3,    //关闭(未开启，错过时间)
}

public enum FiefActivityType
{
    FAT_NONE = 0,
    FAT_HARVEST = 1,    //收获
    FAT_GATHER = 2,    //采集
    FAT_TECH = 3,    //研究完成
    FAT_KILL = 4,    //击杀
    FAT_ZHANLI = 5,    //战力满足
    FAT_DARK_KNIGHT = 6, //暗黑骑士
}
#endregion
    /// <summary>
    /// Values 1–4 equal Global_War_Res_Type's FOOD, MONEY, BING and BING_REST, so the two convert
    /// by a plain cast.
    /// </summary>
    public enum WarSimResourceType
    {
        WSRT_FOOD = 1,      // 食物
        WSRT_MONEY = 2,      // 铜钱
        WSRT_BING = 3,      // 兵
        WSRT_BING_REST = 4,      // 帝纪
    }
