/// <summary>
/// Declares map codes: level and map kinds, army movement states, map unit kinds, message display
/// kinds, NPC spawn modes, pick targets and a set of named integer constants.
/// </summary>
public enum LEVEL_TYPE
{
    LT_NORMAL = 0,
    LT_VALIANT = 1,
}

public enum MAP_TYPE
{
    WILD_MAP = 0,
    NORMAL_MAP = 1,
    DUNGEON_MAP = 2,
}

public enum MAP_UNIT_AMRY_STATE
{
    MUAS_NONE = 0,
    /// <summary>
    /// Values are sparse (2, 3, 5, 7, 8, 13), so they cannot index a dense array directly.
    /// </summary>
    MUAS_ARMY_ATTACK_MOVE = 2,
    MUAS_ARMY_DEFEND_MOVE = 3,
    MUAS_ARMY_RETURN_MOVE = 5,
    MUAS_ARMY_MASS_MOVE = 7,
    MUAS_ARMY_UNITE_ATTACK_MOVE = 8,
    MUAS_ARMY_COLLECT_MOVE = 13,
}

public enum MAP_UNIT_TYPE
{
    MUT_NONE = 0,
    MUT_FIEF = 1,
    MUT_ARMY = 2,
    MUT_DYNAMIC_NPC = 9,
    MUT_PLAYER = 10,
    MUT_MONSTER = 11,
    MUT_WILD_FIEF = 12,
    MUT_DUNGEON_NPC = 13,
    MUT_WILD_CITY = 14,
    MUT_ELITE_MONSTER = 15,
    MUT_ROBOT = 16,
    /// <summary>
    /// MAX is one past ROBOT (16); values 3–8 have no name.
    /// </summary>
    MUT_MAX = 17,
}

public enum MSG_SHOW_TYPE
{
    MST_NONE = 0,
    MST_PLAYER_FIGHT = 1,
    MST_FIEF_BUILDING = 2,
    MST_FIEF_RESOURCE = 3,
    MST_ARMY_ATTACK = 4,
    MST_ARMY_SPY = 5,
    MST_SYSTEM_INFO = 6,
    MST_GUILD_HELP = 7,
}

public enum NpcSpawnType
{
    NST_NONE = 0,
    NST_FIXED = 1,
    NST_RANDOM = 2,
    NST_NORMAL = 3,
}

public enum PRECSION
{
    /// <summary>
    /// These are fixed constants, not alternatives, and are read with an (int) cast.
    /// </summary>
    NUMBERICAL = 10000,
    ORIGINAL_MAP_ID = 100,
    SPAWN_INIT_COUNT = 1000,
    SPAWN_BASE_NUM = 100000,
    SPAWN_RANDOM_BASE_NUM = 10,
}

public enum PickType
{
    PT_None = 0,
    PT_NPC_Object = 1,
    PT_Pos = 2,
    PT_Building = 3,
}
