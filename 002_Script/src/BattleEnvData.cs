/*
 * Declares the global-namespace enums for battle setup and play, from property ids and stages to
 * formation (buzhen) areas and run modes. There are no methods, so each type only names integers
 * that other code passes around. Some enums are bit masks, and some give one value two names.
 */
using UnityEngine;
using Games.ArmyGroup;
using Games.GlobalDefine;

/// <summary>
/// BAE_None is 0, so the named coefficients run from BAE_Fatigue = 1 to BAE_Guild = 2, and BAE_Max
/// = 3 sits one past the last.
/// </summary>
public enum EBattleAttributeCeof {
    BAE_None = 0,
    BAE_Fatigue, //疲劳
    BAE_Guild, //公会
    BAE_Max
}

public enum BATTLE_PROPS_CONFIG {
    BPC_None = 0,
    BPC_MAX_HP = 1,
    BPC_CUR_HP = 2,
    BPC_WU_GONG = 3,
    BPC_WU_FANG = 4,
    BPC_FA_GONG = 5,
    BPC_FA_FANG = 6,
    BPC_WU = 7,
    BPC_ZHI = 8,
    BPC_BING = 9,
    BPC_SPEED = 10,
    BPC_ATK_RANG = 11,
    BPC_ATK_QIANG_UP = 12,
    BPC_ATK_GONG_UP = 13,
    BPC_ATK_QI_UP = 14,
    /// <summary>
    /// BPC_SPECIAL_ATTACK_BASE and BPC_YINGJI share 15, and BPC_SPECIAL_ATTACK_ADV and
    /// BPC_YINGJI_ADV share 50, so turning one of these ints back into a name may give either name.
    /// </summary>
    BPC_SPECIAL_ATTACK_BASE = 15,
    BPC_YINGJI = 15,
    BPC_QISHE = 16,
    BPC_TUJI = 17,
    BPC_QIANGJI = 18,
    BPC_ATK_COUNT = 19,
    BPC_UNUSABLE_HP = 20,
    BPC_DFS_QIANG_UP = 21,
    BPC_DFS_GONG_UP = 22,
    BPC_DFS_QI_UP = 23,
    BPC_SPECIAL_DFS_UP = 25,
    BPC_NORMAL_ATK_UP = 27,
    BPC_SPECIAL_ATK_UP = 28,
    BPC_SKILL_ATK_UP = 29,
    BPC_DEBUFF_TIME_CHG = 30,
    BPC_BUFF_TIME_CHG = 31,
    BPC_MEILI = 32,
    BPC_CRIT_RATIO = 33,
    BPC_CRIT_PR = 34,
    BPC_BLOOD_SUCK_TYPE = 35,
    BPC_BLOOD_SUCK_RATIO = 36,
    BPC_CURE_UP = 37,
    BPC_CURE_DOWN = 38,
    BPC_SKILL_RANGE_UP = 39,
    BPC_SKILL_RANGE_DOWN = 40,
    BPC_BUFF_PERIOD_UP = 41,
    BPC_BUFF_PERIOD_DOWN = 42,
    BPC_ATTACK_BACK = 43,
    BPC_REFLECT_DAMAGE_RATIO = 44,
    BPC_REFLECT_DAMAGE_PR = 45,
    BPC_SHIELD_PROTECT = 46,
    BPC_NORMAL_DFS_UP = 47,
    BPC_SKILL_IMMUNE = 48,
    BPC_SKILL_DFS_UP = 49,
    BPC_SPECIAL_ATTACK_ADV = 50,
    BPC_YINGJI_ADV = 50,
    BPC_QISHE_ADV = 51,
    BPC_TUJI_ADV = 52,
    BPC_QIANGJI_ADV = 53,
    BPC_ZHANFA_NO_DFS = 54,
    BPC_ZHANFA_NO_REDUCE = 55,
    BPC_SING_END_CURE = 56,
    BPC_PHY_SKILL_DFS_UP = 57,
    BPC_PHY_SKILL_ATK_UP = 58,
    /// <summary>
    /// Each _DOWN id is its base id plus 100: BPC_YINGJI 15 gives BPC_YINGJI_DOWN 115, and
    /// BPC_QIANGJI_ADV 53 gives BPC_QIANGJI_ADV_DOWN 153.
    /// </summary>
    BPC_YINGJI_DOWN = 115,
    BPC_QISHE_DOWN = 116,
    BPC_TUJI_DOWN = 117,
    BPC_QIANGJI_DOWN = 118,
    BPC_YINGJI_ADV_DOWN = 150,
    BPC_QISHE_ADV_DOWN = 151,
    BPC_TUJI_ADV_DOWN = 152,
    BPC_QIANGJI_ADV_DOWN = 153,
    BPC_BUFF = 999,
    BPC_PASSIVE = 1000,
    BPC_FEATURE = 1001,
    /// <summary>
    /// BPC_MAX_PROPS and BPC_MIN_PCT_PROPS both equal 10000, so the two cannot be told apart at run
    /// time.
    /// </summary>
    BPC_MAX_PROPS = 10000,
    BPC_MIN_PCT_PROPS = 10000,
}

public enum BATTLE_RESULT {
    BR_NONE = 0,
    BR_WIN = 1,
    BR_LOSE = 2,
    BR_DRAW = 3,
}

public enum BATTLE_SCENE {
    SCENE_NONE = 0,
    SCENE_PLAIN = 1,
    SCENE_TOWN = 2,
}

public enum BATTLE_STAGE {
    BS_NONE = 0,
    BS_BUZHEN = 1,
    BS_KAIZHAN = 2,
    BS_ZHANDOU = 3,
    BS_END = 4,
}

/// <summary>
/// Gives one number to each stage named in BATTLE_STAGE except BS_NONE, reusing the stage names.
/// </summary>
public enum BATTLE_STAGE_TIME {
    BST_BUZHEN = 60,
    BST_KAIZHAN = 20,
    BST_ZHANDOU = 900,
    BST_END = 60,
}

public enum BATTLE_SYNC_OP {
    BUZHEN_MOVE = 1,
    SELECT_HEAD = 2,
    CHANGE_STATE = 3,
}

/// <summary>
/// Each member is its own bit, so areas combine with |: BAT_X1 | BAT_Z1 gives 9, and &amp; with one
/// member tests for it.
/// </summary>
public enum BUZHEN_AREA_TYPE {
    BAT_NONE = 0,
    BAT_X1 = 1,
    BAT_X2 = 2,
    BAT_X3 = 4,
    BAT_Z1 = 8,
    BAT_Z2 = 16,
    BAT_Z3 = 32,
}

public enum BUZHEN_BUFF_TYPE {
    BBT_NONE = 0,
    BBT_FORWARD = 1,
    BBT_MIDFIELD = 2,
    BBT_GUARD = 3,
    BBT_WING_FORWARD = 4,
}

public enum BUZHEN_GRID_TYPE {
    BGT_16X8 = 1,
    BGT_8X8 = 2,
    BGT_2X2 = 3,
}

public enum BuzhenCamType {
    BCT_DETAIL = 0,
    BCT_OVERLOOK = 1,
    /// <summary>
    /// DETAIL is a second name for BCT_DETAIL, value 0.
    /// </summary>
    DETAIL = BCT_DETAIL,
}

public enum CLIENT_OP {
    OP_SKILL = 1,
    OP_TOGGLE_AUTO = 2,
    OP_QUIT = 3,
}

public enum DAMAGE_SHOW {
    ONCE = 1,
    ACC = 2,
}

public enum EBattleRecordContent {
    EBRC_Abstract = 0,
    EBRC_Data = 1,
}

/// <summary>
/// Members are powers of two, so modes combine: RM_AUTO | RM_REPLAY gives 12.
/// </summary>
public enum EDllRunMode {
    RM_TIMELIMIT = 1,
    RM_MANUAL = 2,
    RM_AUTO = 4,
    RM_REPLAY = 8,
    RM_VERIFY = 16,
}
