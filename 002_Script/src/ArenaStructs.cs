/// <summary>
/// Declares enum sets for achievements, activity content, armies, audio and battle settings; most
/// assign explicit integers, while those without start at zero and count up by one, so here AS_NONE
/// is 0 and AS_REWARDED is 4.
/// </summary>
public enum ACHIEVE_STATE
{
    AS_NONE,
    AS_ZERO,
    AS_ON,
    AS_DONE,
    AS_REWARDED
}

/// <summary>
/// Values mix decimal and hex: 0x10 to 0x13 are 16 to 19, then 20 and 0x15 (21), so 2 and 6 are
/// unused and a cast from either matches no member.
/// </summary>
public enum ACT_CONTENT_TYPE
{
    ACT_QUEST = 1,
    ACT_QUESTCHAIN = 3,
    ACT_MONSTER = 4,
    ACT_HOLIDAY = 5,
    ACT_QUESTBYLEVEL = 7,
    ACT_CAMP = 8,
    ACT_DUNGEON = 9,
    ACT_HERO_CHALLENGE = 10,
    ACT_FIEF_DAILY = 11,
    ACT_TIMING_LOTTERY = 12,
    ACT_ATTRITION_WARFARE = 13,
    ACT_DARK_KNIGHT = 14,
    ACT_CITY_BATTLE = 15,
    ACT_OTHER = 0x10,
    ACT_TIMING_SEVEN_LOGIN = 0x11,
    ACT_WELFARE = 0x12,
    ACT_LOGIN = 0x13,
    ACT_AD_PUSH = 20,
    ACT_PHANTOM_TOWER = 0x15
}

public enum ACT_SHOW_TYPE
{
    AST_DAILY = 1,
    AST_DAILYQUEST = 2,
    AST_TIMELIMIT = 3,
    AST_WILLOPEN = 4
}

public enum ACT_TYPE
{
    AT_DAILY = 1,
    AT_TIMELIMIT = 2
}

/// <summary>
/// Internal, so only code in the same assembly can use it.
/// </summary>
internal enum ADVENTURE_SIZE
{
    AS_Big = 1,
    AS_Small = 2
}

public enum ADVENTURE_TRIGGER_TYPE
{
    ATT_Time = 1,
    ATT_Title = 2,
    ATT_Card = 3,
    ATT_Quest = 4,
    ATT_SYSTEM_OPEN = 5,
    ATT_FIEF = 6
}

public enum ARMY_BATTLE_RESULT
{
    AST_ATTACK_NONE,
    AST_ATTACK_WIN,
    AST_ATTACK_LOST
}

public enum ARMY_BATTLE_TARGET_FLAG
{
    ABTF_ATTACK_NONE,
    ABTF_ATTACK_MOVING,
    ABTF_ATTACK_ARRIVE
}

/// <summary>
/// Values are implicit from AST_NONE = 0, so inserting a member shifts every later value.
/// </summary>
public enum ARMY_STATE_TYPE
{
    AST_NONE,
    AST_IDLE,
    AST_ATTACK_MOVE,
    AST_DEFEND_MOVE,
    AST_DEFEND,
    AST_RETURN,
    AST_SPY_MOVE,
    AST_MASS_MOVE,
    AST_UNITE_ATTACK_MOVE,
    AST_UNITE_ATTACK_IDLE,
    AST_WILD_DEFEND,
    AST_UNITE_WAIT_JION,
    AST_UNITE_WAIT_MASS,
    AST_COLLECT_MOVE,
    AST_COLLECT,
    AST_WAIT_ATTACK_RESULT,
    AST_WAIT_ATTACK_BATTLE,
    AST_WAIT_ATTACK_BATTLE_RPG
}

public enum AUDIO_TYPE
{
    AT_SCENE_BGM,
    AT_OPEN_UI,
    AT_UI_OPEN_CLOSE,
    AT_UI_WIDGET,
    AT_DELAY,
    AT_UI_BGM,
    AT_UI_SPEECH,
    AT_NPC,
    AT_CARD,
    AT_Login,
    AT_Use_Once,
    AT_Event,
    AT_Adventure,
    AT_Complete,
    AT_CampWar,
    AT_Adventure_Appear,
    AT_FIRST_PICK_CARD,
    AT_LOTTERY1,
    AT_LOTTERY2,
    AT_LOTTERY3,
    AT_LOTTERY4,
    AT_LOTTERY5,
    AT_LOTTERY6,
    AT_LOTTERY7,
    AT_LOTTERY8,
    AT_LOTTERY9,
    AT_LOTTERY10,
    AT_WARRIOR_TEMP,
    AT_WARRIOR_TEMP1,
    AT_WARRIOR_TEMP2,
    AT_WARRIOR_TEMP3,
    AT_Qiyuantai_Crit1,
    AT_Qiyuantai_Crit2,
    AT_Qiyuantai_Crit3,
    AT_LOGIN_BGM,
    /// <summary>
    /// Equals 35, the count of members before it, so it can size a per-type table; adding a member
    /// above it raises it.
    /// </summary>
    AT_AUDIO_COUNT
}

public enum AnimationQueuePlayMode
{
    ePlayQueue_loop,
    ePlayQueue_once
}

public enum Avatar_Type
{
    AT_All = 1,
    AT_Activity = 2,
    AT_Arena = 3,
    AT_Collect = 4
}

public enum BATTLE_CONST_CONFIG
{
    BING_TO_HP = 0x87,
    MAX_COL_COUNT = 3,
    TROOP_WARRIOR_GAP = 2,
    FRAME_PER_SECOND = 4,
    SKILL_PAUSE_FRAME = 11
}

/// <summary>
/// Both ATK members are 0x2710 (10000) and both DFS members 0xbb8 (3000), so ToString on such a
/// value may give either name.
/// </summary>
public enum BATTLE_FORMULA_ARGS
{
    WU_TO_PHY_ATK = 0x2710,
    WU_TO_PHY_DFS = 0xbb8,
    ZHI_TO_MAG_ATK = 0x2710,
    ZHI_TO_MAG_DFS = 0xbb8,
    BING_TO_ZHANLI = 0x4e20
}

public enum BATTLE_ILLEAGE
{
    BI_NONE,
    BI_TOO_FAST
}

public enum BATTLE_LIMIT_FRAME
{
    BLF_NONE = 0,
    BLF_NORMAL = 720,
    BLF_3V3 = 1200
}
