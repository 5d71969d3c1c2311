/*
 * Declares guild codes for buildings, city control, star sources, tech, war resources, activity
 * rewards, envelopes, gifts, help and news. It also declares WarItemState, which holds four flags
 * that all start false.
 */
using Common;

public class WarItemState
{
    public bool logged = false;
    public bool confirmed = false;
    public bool assembled = false;
    public bool inBattle = false;
}

public enum GUILD_BUILDING_TYPE
{
    GUILD_BUILDING_NULL = 0,
    GUILD_BUILDING_OFFICE = 1,
    GUILD_BUILDING_TECH = 2,
    GUILD_BUILDING_RESOURCE = 3,
}

public enum GUILD_CITY_STATE
{
    GUILD_CITY_BEING_ATTACKED = 0,
    GUILD_CITY_OCCUPYING = 1,
    GUILD_CITY_OCCUPIED = 2,
}

public enum GUILD_STAR_TYPE
{
    GUILD_STAR_NULL = 0,
    GUILD_STAR_PLUNDER = 1,
    GUILD_STAR_GIFT = 2,
    GUILD_STAR_CONTRIBUTE = 3,
    GUILD_STAR_COLLECT = 4,
    GUILD_STAR_ARENA = 5,
    GUILD_STAR_ATTACK_CITY = 6,
    /// <summary>
    /// COUNT is 7, one past ATTACK_CITY (6), so it covers every value including NULL.
    /// </summary>
    GUILD_STAR_TYPE_COUNT = 7,
}

public enum GUILD_TECH_TYPE
{
    GUILD_TECH_TYPE_NULL = 0,
    GUILD_TECH_CANGKU = 1,
    GUILD_TECH_MOGE = 2,
    GUILD_TECH_NANMINYING = 3,
    GUILD_TECH_KANCASUO = 4,
    GUILD_TECH_YIZHAN = 5,
    GUILD_TECH_JUNSHIFU = 6,
    GUILD_TECH_YIJUNSUO = 7,
    /// <summary>
    /// COUNT is 18 while the named techs stop at 7, so a loop up to COUNT also visits the unnamed
    /// values 8–17.
    /// </summary>
    GUILD_TECH_COUNT = 18,
}

public enum Global_War_Res_Type
{
    GWRT_NONE = 0,
    GWRT_FOOD = 1,
    GWRT_MONEY = 2,
    GWRT_BING = 3,
    GWRT_BING_REST = 4,
    /// <summary>
    /// MAX is one past BING_REST, and 0 marks no resource; values 1–4 equal WarSimResourceType's.
    /// </summary>
    GWRT_MAX = 5,
}

public enum GuildActivityRewardType
{
    GUILD_ACTIVITY_REWARD_HUANGJIN_ACTIVE = 1,
    GUILD_ACTIVITY_REWARD_HUANGJIN_RANKING = 2,
}

public enum Guild_Envelope_State
{
    GES_NONE = 0,
    GES_UNUSE = 1,
    GES_USED = 2,
    GES_TAKEN_FINISH = 3,
    GES_TIME_FINISH = 4,
    GES_TIME_OVER = 5,
}

public enum Guild_Envelope_Type
{
    GET_NONE = 0,
    /// <summary>
    /// These reuse the GES_ prefix of Guild_Envelope_State; that compiles because each member is
    /// reached through its own enum's name.
    /// </summary>
    GES_MONEY = 1,
    GES_RESOURCE = 2,
}

public enum Guild_Gift_State
{
    GGS_NONE = 0,
    GGS_UNUSE = 1,
    GGS_USED = 2,
    GGS_TIME_OVER = 3,
    GGS_DELETE = 4,
}

public enum Guild_Gift_Type
{
    GGT_NONE = 0,
    GGT_MONEY = 1,
    GGT_LEVEL = 2,
    GGT_NORMAL = 3,
    GGT_CITY = 4,
    GGT_CITY_PRODUCT = 5,
}

public enum Guild_Help_TYPE
{
    GHT_ATTACK = 1,
    GHT_DEFEND = 2,
}

public enum Guild_News_Type
{
    GNT_NONE = 0,
    GNT_ATTACK = 1,
    GNT_DEFEND = 2,
    GNT_CITY = 3,
}
