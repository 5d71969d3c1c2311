// QualityLevel
public enum QualityLevel
{
    /// <summary>
    /// None is an alias of NotSupport, so both names compare equal and have the value 0; in the
    /// same way, Very_Low below shares the value 1 with Low.
    /// </summary>
    NotSupport = 0,
    None       = NotSupport,
    Low        = 1, 
    Very_Low   = Low,
    Medium     = 2,
    High       = 3,
    Max        = 4
}
// RANK_TYPE
public enum RANK_TYPE
{
	Rank_None = 0,	//RANK_TYPE_NONE																					
	/// <summary>
	/// Takes the value 1 implicitly, and Rank_Level gets 2, so the explicit numbering from
	/// Rank_Activity_Scorce = 3 onward continues without a gap.
	/// </summary>
	Rank_Zhanli,	//Rank_Zhanli	
	Rank_Level,	//Rank_Level	
	Rank_Activity_Scorce = 3,	//Rank_Activity_Scorce	
	Rank_Fief_Plunder = 4,	//Rank_Fief_Plunder	
	Rank_Fief_Kill = 5,	//Rank_Fief_Kill	
	Rank_Guild_Huangjinjun = 6,	//Rank_Guild_Huangjinjun	
	Rank_Hero_Challenge_Current = 7,	//Rank_Hero_Challenge_Current	
	Rank_Hero_Challenge_Previous = 8,	//Rank_Hero_Challenge_Previous	
	Rank_Fief_Activity_Guild = 9,	//军团排行榜	
	Rank_Fief_Activity_Player = 10,	//玩家排行榜	
	Rank_Guild_Zhanli = 11,	//军团战力总榜	
	Rank_Arena_Season = 12,	//赛季排行榜	
	/// <summary>
	/// Cities 1 to 5 map to values 13 to 17, so a city number n gives (RANK_TYPE)(12 + n) for the
	/// player boards; the guild boards at 18 to 22 follow the same pattern with an offset of 17.
	/// </summary>
	Rank_City_Battle_Player_City_1 = 13,	//过关斩将1号城个人排行榜	
	Rank_City_Battle_Player_City_2 = 14,	//过关斩将2号城个人排行榜	
	Rank_City_Battle_Player_City_3 = 15,	//过关斩将3号城个人排行榜	
	Rank_City_Battle_Player_City_4 = 16,	//过关斩将4号城个人排行榜	
	Rank_City_Battle_Player_City_5 = 17,	//过关斩将5号城个人排行榜	
	Rank_City_Battle_Guild_City_1 = 18,	//过关斩将1号城军团排行榜	
	Rank_City_Battle_Guild_City_2 = 19,	//过关斩将2号城军团排行榜	
	Rank_City_Battle_Guild_City_3 = 20,	//过关斩将3号城军团排行榜	
	Rank_City_Battle_Guild_City_4 = 21,	//过关斩将4号城军团排行榜	
	Rank_City_Battle_Guild_City_5 = 22,	//过关斩将5号城军团排行榜	
	RANK_WEEK_CHARM = 23,	//七日演武周排行	
	RANK_TOTAL_CHARM = 24,	//七日演武总排行	
	Rank_City_Battle_Player_Total = 25,	//过关斩将个人总排行榜	
	Rank_City_Battle_Player_PVP_Harm = 26,	//过关斩将个人PVP伤害排行榜	
	Rank_City_Battle_Player_PVE_Harm = 27,	//过关斩将个人PVE伤害排行榜	
	Rank_City_Battle_Player_Cost_Food = 28,	//过关斩将个人消耗兵粮排行榜	
	/// <summary>
	/// Rank_MAX is 29, one more than the highest real member (28), so it can act as an exclusive
	/// upper bound when looping over the values.
	/// </summary>
	Rank_MAX = 29
}
// SKILLTEXT
public enum SKILLTEXT
{
    ST_NONE = 0,
    ST_QIANGHUA,
    ST_RUOHUA,
    ST_HUIFU,
    ST_HUOJI,
    ST_LUOLEI,
    ST_HAOLING,
    ST_QIANGHUA_SUPER,
    ST_DUJI,
    ST_JUYAN,
    ST_FENGZHEN,
    ST_XUANBING,
    ST_BINGJIANG,
    ST_YUANJUNJI,
    ST_TIANBIAN,
    ST_QIBING,
    /// <summary>
    /// ST_COUNT gets the value 16 implicitly, which equals the number of members declared before
    /// it, ST_NONE included.
    /// </summary>
    ST_COUNT
}
// SMARKET_TYPE
public enum SMARKET_TYPE
{
	SMARKET_NORMAL = 0,			//普通商店
	SMARKET_GUILD = 1,			//军团战功商店
	SMARKET_FIEF = 2,			//领土商店
}
// Setting_Type
public enum Setting_Type
{
        ST_FiefBeAttack = 1,
        ST_StrengthNotify,
        /// <summary>
        /// ST_MAX is 3 because the numbering starts at 1, so it is one past the last setting rather
        /// than a count of the settings.
        /// </summary>
        ST_MAX
}
// SmarketType
	public enum SmarketType 
	{
		/// <summary>
		/// No member of this enum has the value 0, so default(SmarketType) and any uninitialised
		/// field of this type do not match a named market.
		/// </summary>
		eCopperMarket = 1,
		eFiefMarket = 2,
		ePubMarket = 3,
		eTechMarket =4 ,
		eGuildMarket = 5,
		eSevenLoginMarket = 6,
		eResourceMarket = 7,
		eJiasuMarket = 8,
		eBattleMarket = 9,
		eOtherMarket = 10,
		eFireMarket = 11,
		eArenaMarket = 12,
		eFestivalMarket = 13
	}
	
// Soldier_Equip_Attr_Type
public enum Soldier_Equip_Attr_Type
{
        SEAT_NONE = 0,
        /// <summary>
        /// The implicit values run 1, 2, 3 after SEAT_NONE = 0.
        /// </summary>
        SEAT_ATTR,
        SEAT_PASSIVE,
        SEAT_ZHAN_FA,
}
// Soldier_Equip_Param_Type
public enum Soldier_Equip_Param_Type
{
        SEPT_LEVEL = 1,
        /// <summary>
        /// The four state entries take the values 2 to 5, directly after SEPT_LEVEL = 1.
        /// </summary>
        SEPT_STATE_1,
        SEPT_STATE_2,
        SEPT_STATE_3,
        SEPT_STATE_4,
}
// StateID
public enum StateID
	{
		/// <summary>
		/// The values fall into prefix blocks: unit states 0 to 16, camera states 17 to 22, battle
		/// states 23 to 33, and UNIT_SID_NULL last at 34, so inserting a member in the middle would
		/// shift no value because each one is explicit.
		/// </summary>
		UNIT_SID_ATTACK_APPROACH = 0,
		UNIT_SID_ATTACK_PREPARE = 1,
		UNIT_SID_ATTACK = 2,
		UNIT_SID_ATTACK_LONGDISTANCE = 3,
		UNIT_SID_IDLE = 4,
		UNIT_SID_MOVE = 5,
		UNIT_SID_FOLLOW = 6,
		UNIT_SID_DEATH = 7,
		UNIT_SID_CHASE = 8,
		UNIT_SID_ESCAPE = 9,
		UNIT_SID_ATTACK_IDLE = 10,
		UNIT_SID_WIN = 11,
		UNIT_SID_SUFFER_TUJI = 12,
		UNIT_SID_SUFFER_YINGJI = 13,
		UNIT_SID_SUFFER_TRAP = 14,
		UNIT_SID_ASSAULT = 15,
		UNIT_SID_CASTING = 16,
		CAM_SID_NORMAL = 17,
		CAM_SID_SWITCH_CLOSETO_WARRIOR = 18,
		CAM_SID_SHOWINFO = 19,
		CAM_SID_SWITCH_GLOBALVIEW = 20,
		CAM_SID_STAY_IN_GLOBALVIEW = 21,
		CAM_SID_SWITCH_TONORMAL = 22,
		BT_SID_BUZHEN = 23,
		BT_SID_START_FIGHT = 24,
		BT_SID_SHOW_AROUND = 25,
		BT_SID_FIGHTING = 26,
		BT_SID_RESULT = 27,
		BT_SID_LOTTERY = 28,
		BT_SID_BATTLE_START_CONVERSATION = 29,
		BT_SID_BATTLE_END_CONVERSATION = 30,
		BT_SID_ENCOURAGE = 31,
		BT_SID_ACTIVITY = 32,
		BT_SID_EXIT = 33,
		UNIT_SID_NULL = 34
	}
// Strength_Condition
public enum Strength_Condition
{
        SC_Level_Up = 1,
        SC_ZhanliLevel_Up
}
// Strength_ParamIndex
public enum Strength_ParamIndex
{
        /// <summary>
        /// The implicit values are 0, 1, 2 and 3 in declaration order, so reordering these members
        /// changes which position each name refers to.
        /// </summary>
        SP_Strength = 0,
        SP_Count,
        SP_LastPurchasedCountChangedTime,
        SP_LastAutoRecoveryTime
}
// TEAM_JOIN_MODE
public enum TEAM_JOIN_MODE
{
    TJM_NONE = 0,
    TJM_PVE,
    TJM_PVP,
    /// <summary>
    /// TJM_COUNT is 3 and counts TJM_NONE together with the two real modes.
    /// </summary>
    TJM_COUNT,
}
// TEAM_MEMBER_STATE_TYPE
public enum TEAM_MEMBER_STATE_TYPE
{
    TEAM_MEMBER_NORMAL = 0,
    TEAM_MEMBER_IDLE,
}
// TEAM_PREPARE_STATE_TYPE
public enum TEAM_PREPARE_STATE_TYPE
{
    /// <summary>
    /// With no explicit values, NONE is 0, ACCEPT 1 and REJECT 2, so a default-initialised value
    /// reads as NONE.
    /// </summary>
    TEAM_PREPARE_STATE_NONE,
    TEAM_PREPARE_STATE_ACCEPT,
    TEAM_PREPARE_STATE_REJECT,
}
// TEAM_QUEST_TYPE
public enum TEAM_QUEST_TYPE
{
    TQT_UNDEFINED = 0,
    TQT_MAIN = 1,
    /// <summary>
    /// The implicit values continue from TQT_MAIN = 1, giving BRANCH 2, CHAIN 3, NORMAL_ACTIVITY 4,
    /// VALIANT 5 and GREAT_CHALLENGE 6.
    /// </summary>
    TQT_BRANCH,
    TQT_CHAIN,
    TQT_NORMAL_ACTIVITY,
    TQT_VALIANT,
    TQT_GREAT_CHALLENGE,
}
// TEAM_STATE_TYPE
public enum TEAM_STATE_TYPE
{
    TEAM_BATTLE_STATE_IDLE = 0,
    TEAM_BATTLE_STATE_BATTLING,
}
// TEAM_TYPE
public enum TEAM_TYPE
{
    TT_UNDEFINED = 0,
    TT_SOLO,
    TT_COOP,
    /// <summary>
    /// TT_BOTH is simply 3 (SOLO 1, COOP 2, BOTH 3), not a bitwise combination of the two, because
    /// the enum carries no Flags attribute and 1 | 2 only coincides with 3 numerically.
    /// </summary>
    TT_BOTH,
}
// TECH_CLEAR_OP_TYPE
public enum TECH_CLEAR_OP_TYPE
{
    CLEAR_RETURN_TECH_POINT = 1,
    CLEAR_RETURN_CARD_SOUL  = 2
}
// TRIAL_STATE
public enum TRIAL_STATE
{
    TS_NONE		=	0,	//未领取
    TS_NORMAL	=	1,	//试炼中
    TS_ACCOMPLISHED =	2,	//已完成
    TS_FINISHED	=	3,	//已领取
}
// TROOP_ROLE_LIMIT_LEVEL
public enum TROOP_ROLE_LIMIT_LEVEL
{
    /// <summary>
    /// Each value is the level number itself, not an index, so casting a member to int yields the
    /// required level directly: 5, 15, 25 or 35.
    /// </summary>
    TRLL_XIANFENG = 5,  // 前锋解除限制所需君主等级
    TRLL_JUNSHI   = 15, // 军师
    TRLL_FUJIANG  = 25, // 副将
    TRLL_SHINV    = 35, // 侍女
}
// TROOP_TYPE
public enum TROOP_TYPE
{
    TT_MAIN = 0,
    TT_CAMP_WAR = 1,
    TT_FIEF = 2,
    /// <summary>
    /// The values jump from 2 to 20, so 3 to 19 are not named; TT_MAX = 32 matches
    /// TROOP_TYPE_INDEX.TTI_MAX.
    /// </summary>
    TT_CUSTOM1 = 20,
    TT_USE_ONCE = 21,
    TT_MAX = 32,
}
// TROOP_TYPE_INDEX
public enum TROOP_TYPE_INDEX
{
    TTI_MIN = 0,
    TTI_MAX = 32,
}
// TouchOrMouseEvent
public enum TouchOrMouseEvent
{
    /// <summary>
    /// The values start at 200 and increase implicitly to DragOver = 205; 206 is not named,
    /// Click_On_UI restarts at 207, and Double_Click is therefore 208.
    /// </summary>
    Click = 200,
    Pressed,
    LongPress,
    Drag,
    DragStart,
    DragOver,
    Click_On_UI = 207,
    Double_Click,
}
// UIEventType
	public enum UIEventType
	{
		Click,
		DoubleClick,
		Press,
		DragStart,
		Drag,
		DragOver,
		DragOut,
		DragEnd,
		Drop,
		LongPress,
		Select,
		/// <summary>
		/// Max is 11, the number of event kinds declared before it.
		/// </summary>
		Max,
	};
// WIDGET_TYPE
public enum WIDGET_TYPE
{
    WT_NONE       = 0,
    WT_FREE_FIGHT = 1,
    /// <summary>
    /// 0x40 is 64 in decimal, so WT_MAX leaves the range 2 to 63 unnamed.
    /// </summary>
    WT_MAX        = 0x40,
}
// WILD_CITY_STATE
public enum WILD_CITY_STATE
{
    /// <summary>
    /// WILD_CITY_BATTLE is the first member and therefore 0, so a default-initialised value means
    /// the battle state, not the safe one.
    /// </summary>
    WILD_CITY_BATTLE,       // 战斗中
    WILD_CITY_SAFE,         // 和平
}
// WarriorGroupAction
public enum WarriorGroupAction
{
    /// <summary>
    /// The hex values are consecutive (0x0 to 0x11, decimal 0 to 17), not single bits, so they must
    /// not be combined with bitwise OR; for example, GA_IDLE | GA_MOVE equals GA_HAND2HAND_ATTACK.
    /// </summary>
    GA_NONE            = 0x0,
    GA_IDLE            = 0x1,
    GA_MOVE            = 0x2,
    GA_HAND2HAND_ATTACK = 0x3,   // 手手搏击
    GA_GONGBING_SHEJI  = 0x4,    // 弓兵射击
    GA_TOWER_SHEJI     = 0x5,    
    GA_TURRET_SHEJI    = 0x6,    // 炮车兵射击
    GA_TUJI            = 0x7,    // 突击
    GA_YINGJI          = 0x8,    // 迎击
    GA_WIN             = 0x9,    // 胜利
    GA_SUFFER_TUJI     = 0xa,    // 被突击
    GA_QIANGJIAN       = 0xb,    // 强建(天机阁)
    GA_GUANSHE         = 0xc,    // 灌涉(洪水庄园)
    GA_DIZZY           = 0xd,    // 眩晕
    GA_BACK            = 0xe,    // 撤退
    GA_CASTING		   = 0xf,    // 施放战法(陷阱等)
    GA_ASSAULT		   = 0x10,	 // 冲阵
	GA_DEAD			   = 0x11,	 // 死亡
}
// arena_system_rlt
public enum arena_system_rlt
{
    /// <summary>
    /// ARENA_OK is 0 and the error results follow at 1 to 4.
    /// </summary>
    ARENA_OK,
    ARENA_RELIVE_TIMES_MAX,
    ARENA_MONEY_NOT_ENOUGH,
    ARENA_CAN_NOT_RELIVE,
    ARENA_REWARD_BE_RECEIVED,
}
// battle_extra_type
	public enum battle_extra_type
	{
		BET_TEAM_ID = 1,
		BET_BATTLE_NPC = 2,
		BET_WARRIOR_GROUP = 3,
		BET_ENTRY_NPC = 4,
		BET_QUEST_ID = 5,
		BET_ENTRY_SCENE = 6,	//进入前的场景
		BET_LEVEL_ID = 7,		//关卡id
		BET_ENTRY_NPC_GUID = 8,//进入前NPCGuid
		/// <summary>
		/// The implicit values continue after BET_ENTRY_NPC_GUID = 8: FIEF_TROOP_ID 9,
		/// HERO_CHALLENGE_DIFFICULTY 10, CARD_ID 11, DUNGEON_GUID 12, ARMY_GROUP_ID 13,
		/// ARMY_NPC_BING 14 and FIVE_STAR_GUID 15.
		/// </summary>
		BET_FIEF_TROOP_ID,
		BET_HERO_CHALLENGE_DIFFICULTY,
        BET_CARD_ID,
        BET_DUNGEON_GUID,// 活动副本GUID
        BET_ARMY_GROUP_ID,
        BET_ARMY_NPC_BING, // 打谁
        BET_FIVE_STAR_GUID, // 五虎传GUID
	};
// battle_req_error
public enum battle_req_error
{
    /// <summary>
    /// BRE_NONE = 0 is the no-error value, and the four error kinds take the values 1 to 4.
    /// </summary>
    BRE_NONE = 0,
    BRE_INIT,       // 战斗未结束不能重新发起
    BRE_REPEAT,     // 重复请求
    BRE_STAGE,      // 阶段错误
    BRE_NOT_EXIST,  // 部队目标NPC不存在
}
// building_state
enum building_state
{
    /// <summary>
    /// The enum has no access modifier, so it is internal to its assembly; player_state below is
    /// declared the same way.
    /// </summary>
    BUILDING_IDLE = 0,          // 空闲中
    BUILDING_BATTLING,          // 战斗中
    /// <summary>
    /// The comment on the next line belongs to this member, which has the implicit value 2.
    /// </summary>
    BUILDING_CONQUERING
    // 占领中
}
// client_reward_notify_flag
public enum client_reward_notify_flag
{
    /// <summary>
    /// The "show" value is 0, so a default-initialised flag displays the reward popup.
    /// </summary>
    CLIENT_REWARD_SHOW_YES = 0,  // 奖励弹框显示
    CLIENT_REWARD_SHOW_NO,       // 奖励弹框不显示
}
// corps_formation_data
[System.Serializable]
public struct corps_formation_data
{
	/// <summary>
	/// default(corps_formation_data) leaves id at 0 and every string field null, which breaks the
	/// positive-id rule, so instances must be filled explicitly.
	/// </summary>
	public int id;  // must > 0
	/// <summary>
	/// The troop type is stored as a plain int rather than as TROOP_TYPE, so any number can be
	/// assigned, including values the enum does not name.
	/// </summary>
	public int type;  // TROOP_TYPE
	public string postionList;	// rule for position when char_count < require_count
	public int soldier_count;
	public string camera_params;	// camear field of view and rotation
	public string formation_params; // default state for camera
	public string prefab_path;	// folder to build sky box
	public string texture_path;	// folder to load textures
}
// eWarriorCullState
public enum eWarriorCullState
{
	Cull_Out_Frustum = 0,
	Cull_In_Frustum = 1,
	/// <summary>
	/// This is an alias of Cull_Out_Frustum with the value 0, so the two names cannot be told apart
	/// at run time.
	/// </summary>
	Cull_Not_In_View_Field = Cull_Out_Frustum,
}
// fief_protect_state
public enum fief_protect_state
{
    FIEF_PROTECT_NO = 0,
    FIEF_PROTECT_YES = 1
}
// fief_state_flag_type
public enum fief_state_flag_type
{
    /// <summary>
    /// The two values, 1 and 2, are distinct bits, but the enum carries no Flags attribute.
    /// </summary>
    FIEF_STATE_FLAG_JIANTA_DURABILITY = 1,
    FIEF_STATE_FLAG_FIEF_PROTECT = 2,
}
// fief_system_rlt
public enum fief_system_rlt
{
    FIEF_OK = 0,                          // 成功
    FIEF_NOTIFY_QIYUANTAI_COUNT = 1,      // 气元台次数用尽
    FIEF_NOTIFY_QIYUANTAI_BAOJI = 2,      // 气元台暴击
}
// fief_wild_refresh_type
public enum fief_wild_refresh_type
{
    FIEF_WILD_REFRESH_TYPE_NULL = 0,      // 不刷新
    FIEF_WILD_REFRESH_TYPE_ONCE = 1,      // 突然地刷新一次 不要立即刷新
    FIEF_WILD_REFRESH_TYPE_CYCLE = 2,//周期性刷新
    FIEF_WILD_REFRESH_TYPE_ACTIVITY = 3,  // 活动刷新 立即刷新
    FIEF_WILD_REFRESH_TYPE_TASK = 4,      // 任务刷新 不要立即刷新
}
// global_hot_reward_flag
public enum global_hot_reward_flag
{
    HOT_REWARD_FLAG_NO = 0,         // 无奖励
    HOT_REWARD_FLAG_YES = 1,        // 有奖励可领
    HOT_REWARD_FLAG_ALREADY = 2,    // 奖励已领
}
// global_hot_type
public enum global_hot_type
{
    HOT_TYPE_NULL = 0,
    HOT_TYPE_NORMAL = 1,
    HOT_TYPE_RECHARGE_DOUBLE = 2,       // 充值翻倍
    HOT_TYPE_RECHARGE_REBATE = 3,       // 充值返利
    HOT_TYPE_RECHARGE_GIFT = 4,         // 充值赠送
    HOT_TYPE_SIGN = 5,                  // 登录签到
    HOT_TYPE_PREVIEW = 6,               // 预览活动
}
// global_war_feed_type
public enum global_war_feed_type
{
    GLOBAL_FEED_CONTINUOUS_WIN = 0,
    GLOBAL_FEED_KILL_CONTINUOUS_WIN = 1,
    GLOBAL_FEED_START_ATTACK = 2,
    GLOBAL_FEED_START_CONQUERE = 3,
    GLOBAL_FEED_BACK_TO_PEACE = 4,
    GLOBAL_FEED_OWNER_CHANGE = 5,
    GLOBAL_FEED_BASE_WIN = 6
}
// guild_war_stage
public enum guild_war_stage
{
    /// <summary>
    /// STAGE_BID is 0 and therefore the default; STAGE_IDLE is last at 3, after the two round
    /// stages.
    /// </summary>
    STAGE_BID = 0,
    STAGE_ROUND_DEPLOY = 1,
    STAGE_ROUND_BATTLE = 2,
    STAGE_IDLE = 3,
}
// jianta_durability_state
public enum  jianta_durability_state
{
    JIANTA_DURABILITY_NOT_FULL = 0,
    JIANTA_DURABILITY_FULL = 1
}
// mail_op_type
public enum mail_op_type
{
    /// <summary>
    /// The operation codes are explicit, 0 to 2, so their order in the declaration does not affect
    /// their values.
    /// </summary>
    MAIL_OP_READ    = 0,   // 读
    MAIL_OP_REWARD  = 1,   // 领取附件
    MAIL_OP_REMOVE  = 2,   // 删除邮件
}
// month_card_bonus_flag
public enum  month_card_bonus_flag
{
    MONTH_CARD_BONUS_OFF = 0,
    MONTH_CARD_BONUS_ON = 1
}
// month_card_bonus_type
public enum  month_card_bonus_type
{
    MONTH_CARD_BONUS_NULL = 0,         // 无
    MONTH_CARD_BONUS_FIEF_PRODUCE = 1, // 领土产出
    MONTH_CARD_BONUS_XINGJUN = 2,      // 行军
    MONTH_CARD_BONUS_BUY_STRENGTH = 3, // 购买体力
    MONTH_CARD_BONUS_RESET_JINGYING = 4, // 重置精英副本
    MONTH_CARD_BONUS_ARENA_REVIVE = 5, // 竞技复活
    MONTH_CARD_BONUS_MINGJIANG = 6,    // 洗将密令
    MONTH_CARD_BONUS_GUILD_XUYUAN = 7, // 军团许愿
}
// player_act_type
public enum player_act_type
{
    /// <summary>
    /// All six values are explicit and consecutive, from 0 to 5.
    /// </summary>
    ACT_BUILDING_VIEW = 0,      // watch building, quest building, farm, base
    ACT_BUILDING_DEPLOY = 1,    // the begin of attacking an building
    ACT_BUILDING_MOVE_TO = 2,   // move to self-action
    ACT_KICKOFF = 3,            // kickoff my base
    ACT_CONTINUE_MOVE = 4,      // attack, move to next building
    ACT_GO_BACK = 5,            // move to my base
}
// player_state
enum player_state
{
    /// <summary>
    /// The implicit values run from STATE_IDLE = 0 to STATE_KICK_TO_HOME = 5.
    /// </summary>
    STATE_IDLE = 0,             // 空闲中
    STATE_FIGHTING,             // 战斗中
    STATE_RESTING,              // 调息中
    STATE_CONQUERING,           // 占领中
    STATE_DEAD,                 // 死亡
    STATE_KICK_TO_HOME,         // 被领主踢回本土 
}
// push_msg_type
public enum push_msg_type
{
    /// <summary>
    /// The value 0 marks the unused type, so a default-initialised value selects no push message.
    /// </summary>
    PUSH_MSG_TYPE_NULL = 0,         // 不使用
    PUSH_MSG_TYPE_TILI = 1,         // 体力提醒
    PUSH_MSG_TYPE_FIEF_ATTACK = 2,  // 领土被攻打
}
