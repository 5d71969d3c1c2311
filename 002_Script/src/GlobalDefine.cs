/*
 * Declares global-namespace enums used across the client for battles, feature bits, camera and
 * control modes, buffs, chat, guilds, bags, broadcasts and game events. There are no methods, so
 * each type only names integers. Some enums are bit masks, and several end with a Count member
 * used for sizing or bounding. A few give one value more than one name, so a number alone does not
 * always pick out one member.
 */
using UnityEngine;
using Vectrosity;
using Module.Log;
using Battle;
using Games.Item;
using Games.WorldMap;
using Games.FinancingManificate;

public enum EBattleError
{
    EBE_None,
    EBE_Time,
    EBE_Init,
    EBE_Result,
    EBE_Suspicious,
}

public enum EConfirmType
{
    ECT_None,
    ECT_OK,
    ECT_Cancel,
    ECT_Count,
}

/// <summary>
/// Each function is its own bit, so a set of them is an OR: GF_CardSystem | GF_ArenaSystem gives 2
/// | 8 = 10, and &amp; with one flag tests for it.
/// </summary>
public enum EGameFunction
{
    GF_BuduiSystem = 0x1 << 0,
    GF_CardSystem = 0x1 << 1,
    GF_TechSystem = 0x1 << 2,
    GF_ArenaSystem = 0x1 << 3,
    GF_InfoSystem = 0x1 << 4,
    GF_ChartSystem = 0x1 << 5,
    GF_TownFightingSystem = 0x1 << 6,
}

public enum CdnState
{
    InUse,
    Available,
    OutOfService,
}

public enum EFiefCamMode
{
    FCM_DISTANTVIEW,
    FCM_CLOSEVIEW,
    FCM_MOVING
}

public enum EControlMode
{
    /// <summary>
    /// The three members on this line take 0, 1 and 2 in order.
    /// </summary>
    CM_CONTRL, CM_AUTO, CM_RECORD
}

#region Skill

public enum EBuffType
{
    BT_None,              // 无特殊类型
    BT_Positive,          // 正面
    BT_Negative,          // 负面
}

public enum ECureType
{
    CT_None,
    CT_Cure,
    CT_HOT,

    /// <summary>
    /// CT_Count is 3, the number of members before it.
    /// </summary>
    CT_Count,
}

#endregion Skill

public enum CameraAttenType
{
    Slow = 0,
    Medium = 1,
    Fast = 2,
    /// <summary>
    /// Normal is another name for Slow, value 0.
    /// </summary>
    Normal = Slow,
}

public enum ChangeNameType
{
    CNT_NameAlreadyExisted = 0,
    CNT_InvalidChangeName = 1,
    CNT_ChangeNameOK = 2,
}

public enum Chat_Content_Type
{
    CCT_TEXT = 1,
    CCT_AUDIO = 2,
    CCT_INVITE_TO_TEAM_ROOM = 3,
    CCT_FIEF_ARMY_UNION_INVITE = 4,
    CCT_ENVELOPE_RECORD = 5,
    CCT_ENVELOPE = 6,
    CCT_GUILD_FOR_HELP = 7,
    CCT_GUILD_RIDE = 8,
    CCT_TEAM = 9,
    CCT_CITY_BE_ATTACK = 10,
    CCT_DEFENCE_TROOP_REDUCE_TO_LIMIT = 11,
    CCT_VIDEO = 12,
}

public enum CITY_BATTLE_STATE
{
    CBS_NONE = 0,
    CBS_PREPARE = 1,
    CBS_EXP_BUFF = 2,
    CBS_ATTACKING = 3,
    CBS_FINISH = 4,
}

public enum CityBattleOwnerType
{
    CBOT_None = 0,
    CBOT_Guild = 1,
    CBOT_Player = 2,
}

public enum DUNGEON_STATE
{
    DGN_STATE_NONE = 0,
    DGN_STATE_NORMAL = 1,
    DGN_STATE_LEAVE = 2,
    DGN_STATE_SUSPENDED = 3,
    DGN_STATE_TIMEOUT = 4,
}

public enum EAddFriendEventType
{
    EAFET_Success = 0,
    EAFET_IsFriend = 1,
    EAFET_TargetFriendFull = 2,
    EAFET_MyFriendFull = 3,
}

public enum EAdventureSize
{
    AS_Big = 1,
    AS_Medium = 2,
    AS_Small = 3,
}

public enum EAgreementType
{
    EAT_Chinese = 0,
    EAT_Korea = 1,
    EAT_Japan = 2,
}

/// <summary>
/// Three pairs of members reuse 0 and 1, so (EApplyMethodType)0 is at once GUILD_APPLY,
/// GUILD_APPLY_PASS and GUILD_NOT_APPLIED. Only GUILD_JOINED = 2 is unique.
/// </summary>
public enum EApplyMethodType
{
    GUILD_APPLY = 0,
    GUILD_APPLY_CANCEL = 1,
    GUILD_APPLY_PASS = 0,
    GUILD_APPLY_REFUSE = 1,
    GUILD_NOT_APPLIED = 0,
    GUILD_APPLIED = 1,
    GUILD_JOINED = 2,
}

public enum EBUDUIOP_STATE
{
    NORMAL = 1,
    SetTroop = 2,
    SetRetinue = 3,
}

public enum EBagType
{
    EBAG_Equip = 1,
    EBAG_Normal = 2,
    EBAG_Quest = 3,
    /// <summary>
    /// EBAG_Count_2502 equals EBAG_Quest at 3, and EBAG_Count equals EBAG_Fragment at 4. A loop
    /// from 1 while i &lt; EBAG_Count therefore visits 1, 2 and 3 only.
    /// </summary>
    EBAG_Count_2502 = 3,
    EBAG_Fragment = 4,
    EBAG_Count = 4,
}

public enum EBroadcastType
{
    EB_GetCard = 1,
    EB_GetEquipment = 2,
    EB_CardAdvanced = 3,
    EB_Attack = 4,
    EB_Defence = 5,
    EB_Activity_Open = 6,
    EB_GreatChallenge = 7,
    EB_GreatChallenge_Defeat = 8,
    EB_CityBattle = 9,
    EB_SEND_FLOWER = 10,
    EB_Lucky_Card = 11,
    EB_Card_Disillusion = 12,
    /// <summary>
    /// Members start at 1, so EB_Count 13 is one past the largest value 12. An array indexed by
    /// value needs all 13 slots.
    /// </summary>
    EB_Count = 13,
}

public enum EBtnClickCount
{
    EBCC_ActivityBtnCount = 0,
    EBCC_MailBtnCount = 1,
    EBCC_ChatBtnCount = 2,
    EBCC_ArenaBtnCount = 3,
    EBCC_ResBtnCount = 4,
    EBCC_ChallengeBtnCount = 5,
    EBCC_HeroBtnCount = 6,
    EBCC_UpgradeBtnCount = 7,
    EBCC_FriendBtnCount = 8,
    EBCC_GuildBtnCount = 9,
    /// <summary>
    /// EBCC_Count is 10, matching members 0 to 9, so it can size an array indexed by these values.
    /// </summary>
    EBCC_Count = 10,
}

public enum EChatMsgType
{
    CMT_World = 0,
    CMT_Private = 1,
    CMT_Team = 2,
    CMT_InnerTeam = 3,
    CMT_System = 4,
    CMT_Guild = 5,
    CMT_GM = 6,
    CMT_Count = 7,
}

public enum EClientLogType
{
    ECLT_NONE = 0,
    ECLT_GAMESTART_FLOW = 1,
    ECLT_UPLOAD = 8,
    ECLT_MSGSHOW_CLICK = 10,
    ECLT_SCENE_TRANSLATE = 11,
    ECLT_UI_STATISTICS = 12,
    ECLT_CREATE_CHAR = 14,
    /// <summary>
    /// The values have gaps, so ECLT_Count 15 is one past the largest value 14, not the number of
    /// members.
    /// </summary>
    ECLT_Count = 15,
}

public enum ECreateCharResult
{
    CCR_OK = 0,
    CCR_NameAlreadyExisted = 1,
}

public enum EGameEvent
{
    GE_None = 0,
    GE_PLAYER_LEVEL_UP = 1,
    GE_PLAYER_ADD_EXP = 2,
    GE_ZhanliLevelChange = 5,
    GE_Broadcast = 13,
    GE_ServerTime = 14,
    GE_Friend = 16,
    GE_ShopGameGoods = 23,
    GE_ShopRedeem = 24,
    GE_ShopMoneyGoods = 25,
    GE_BattleRestart = 26,
    GE_BattleExtraInfo = 27,
    GE_Notice = 32,
    GE_Mail = 33,
    GE_InvalidName = 34,
    GE_WorldChatBanned = 35,
    GE_BattleException = 36,
    GE_ArenaInBattle = 37,
    GE_ArenaInBattleOverTime = 38,
    GE_CASUALFIGHTRESULT = 40,
    GE_PopMessageBox = 41,
    GE_ModifyConstString = 42,
    GE_ServerPrompt = 45,
    GE_RepeatBattle = 46,
    GE_Mail_Remove = 47,
    GE_HOT_REWARD = 48,
    GE_HOT_TARGET = 49,
    GE_Level = 50,
    GE_QuickPass_Error = 51,
    GE_PAY_MONEY_SUCCESS = 74,
    GE_Server_Level = 75,
    GE_Add_Resource = 80,
    GE_Del_Resource = 81,
    GE_GAAP_NOTIFICATION = 82,
    GE_FRIEND_REQ_WITH_RESP = 94,
    GE_CHANGENAME_STATE = 100,
    GE_Version_Info = 101,
    GE_Server_Time = 102,
    GE_Quest = 103,
    GE_OpenSystem = 104,
    GE_SET_WIDGET_OPEN = 105,
    GE_Activity = 106,
    GE_Fief = 107,
    GE_TEAM_ROOM = 108,
    GE_BATTLE_REENTRY = 109,
    GE_Sign = 110,
    GE_Dungeon = 111,
    GE_Card_LevelUp = 112,
    GE_Card_Equipment_Awake = 113,
    GE_GENERAL_BIOGRAPHY = 114,
    GE_Card_Diamond_Equipment_Awake = 115,
    GE_Card_Diamond_Equipment_LevelUp = 116,
    /// <summary>
    /// The two system codes at 10000 and 10001 sit far above the other, sparse event codes.
    /// </summary>
    GE_System_Error = 10000,
    GE_System_Notify = 10001,
}

public enum EGift_Bag_Assgin_State
{
    GBAS_NONE = 0,
    GBAS_GET = 1,
}

public enum EGuildActivityType
{
    GUILD_ACTIVITY_NULL = 0,
    GUILD_ACTIVITY_HUANGJINRUQIN = 1,
}

public enum EGuildChangeViceMasterTitleType
{
    CHANGE_UP_TO_VICE_MASTER = 0,
    CHANGE_DOWN_FROM_VICE_MASTER = 1,
    CHANGE_UP_FROM_VICE_MASTER = 2,
}

/// <summary>
/// Declared without an access modifier, so this top-level enum is internal and visible only inside
/// its own assembly.
/// </summary>
enum EGuildContentType
{
    EGCT_Notice = 0,
    EGCT_Desc = 1,
}
