using UnityEngine;
using Module.EventSys;
using Games.GlobalDefine;
using Games.FinancingManificate;

public enum EDamageType
{
    DT_None,

    // 物理类型的技能
    DT_Physics,
    DT_Physics_Normal_Start,   //普通物理攻击的开始
    DT_Hand2Hand,     //地面
    DT_Tuji,          //突击
    DT_Yingji,        //远程
    DT_Qiangjian,     //骑射
    DT_Sheji,   //投射
    DT_Guanchuansheji,//贯穿射击
    DT_AttackWall,    //投射  //对城门的投掷
    DT_Physics_Skill_Start = 50,//物理技能的开始
    DT_ForceSkill,           //势力技能
    DT_Physics_End,    //物理技能的结束

    // 魔法类型的技能
    DT_Magic = 101,  //1.12	魔法
    DT_Magic_Normal_Start,//魔法普通类型开始                
    DT_Magic_Skill_Start = 150,//魔法技能类型开始
    DT_Skill, //技能
    DT_Fire,//火
    DT_Lighting,//雷
    DT_Ice,// 冰
    DT_Poison,//毒
    DT_Maigc_End,  //魔法类型结束

    DT_Other = 201,  //其他类型 对所有类型都有效 

    DT_PK,   //PK类型 用于LOG记录区分 

    DT_Real,  //真实伤害

    DT_Count
}

public enum EEquipType
{
    EEQUIP_Begin = 1,
    EEQUIP_Jewelry = EEQUIP_Begin,      // 饰品
    EEQUIP_Head,                         // 头盔
    EEQUIP_Horse,                         // 坐骑
    EEQUIP_Chest,                         // 铠甲
    EEQUIP_Boots,                        // 护具
    EEQUIP_Weapon_1,                  // 兵器1
    EEQUIP_Weapon_2,                  // 兵器2
    EEQUIP_Weapon_3,                  // 兵器3
    EEQUIP_Weapon_4,                  // 兵器4
    EEQUIP_Weapon_5,                  // 兵器5
    EEQUIP_End = EEQUIP_Weapon_5,
}

public enum DUNGEON_DIFFICULTY
{
    DGN_DIFF_UNDEFINED = 0,
    DGN_MIN_DIFFICULTY = 1,
    DGN_DIFF_EASY = DGN_MIN_DIFFICULTY,
    DGN_DIFF_NORMAL = 2,
    DGN_DIFF_HARD = 3,
    DGN_MAX_DIFFICULTY = DGN_DIFF_HARD,
}

namespace Games
{
    public struct Line2D
    {
        public Vector2 mOrigin;
        public Vector2 mDirection;
    };
}

public enum EFiefResType
{
    RT_Wood            = 1,  //木
    RT_Food            = 2,  //粮
    RT_Ore             = 3,  //铁矿
    RT_Fur             = 4,  //皮草
    RT_Soldier         = 5,  //可以调兵
    RT_Qiyuan          = 6,  // 气元
    RT_Fief_Res_Max    = 101,
}

public enum EFriendEvent
{
    EFE_CountNotEnough = 0, // 超出好友上线
    EFE_Success,             // 成功
    EFE_PlayerNotOnLine,    // 玩家不在线
    EFE_NotFriend,          // 不是好友
    EFE_NoFriendValue       // 没有友好值
}

public enum EBaseInt32DataType
{
    RDT32_BannedDeadline,           //帐号被封截止期限
    RDT32_Zhanli_Max,               //战力峰值
    RDT32_LLogin,                  //角色最近登录
    RDT32_LLogout,                 //角色最近退出
    RDT32_Indentify_Flag,              //是否已实名认证  17836
    RDT32_Evalute_Flag,         // 是否已经评价 17863
    RDT32_Invite_Flag,        // 是否已邀请了好友记录 16513
    RDT32_Challenge_Disable_Flag, // 是否禁止挑战0-否 1-是  57411
    RDT32_EnterGame_Time,   //每日第一次登陆时间
    RDT32_PlayerLevelDummy, //假玩家等级，送数值监控
    RDT32_PlayerExpDummy,   //假玩家经验， 送数值监控
    RDT32_AccGameTimeWithoutRest, //累计角色登录时间（疲劳系统）
    RDT32_Chenmi_Check_flag,  //是否已经激活过健康游戏的开关 0--没有，1--是
    RDT32_Zhanli_Level,    // 玩家战力等级
    RDT32_Create_Time,  //玩家创建时间，只用于上报数值监控
    RDT32_CampWar_Open_Time,    //阵营战开启时间，只用于上报数值监控
    RDT32_Qiyuantai_Day_Harvest_Count, //每日获取的气元丹次数
    RDT32_Last_Double_Exp_Time,  // 最新一次双倍经验的时间
    RDT32_Guild_Envelope_Min_Id_My, //红包系统,自己发出序列的id号
    RDT32_Guild_Envelope_Min_Id_Taken, //红包系统,自己收到的领取的id号
    RDT32_Guild_Gift_Limit_Info, //工会礼包领取次数
    RDT32_Item_Stack_Up,    //0开启时间叠加，1关闭时间叠加
    RDT32_PICK_FIRST_CARD,  //是否领取初始英雄，0：没有，1：已领取
    RDT32_PUSH_SWITCH,      //玩家主界面侧旁经验，金币，生命推荐按钮开关//61416
    RDT32_LastRechargeTime, //上一次充值时间 65913
    RDT32_LastRecoverTime_Energy,//粮草上次恢复时间 73395
    RDT32_LastRecoverTime_Energy_Tick,//粮草上次恢复时剩余的Tick 73395
    RDT32_Setting,//玩家设置
    RDT32_Monster_Level,    //怪物等级
    RDT32_Fief_Be_Attack_Last_Time,//当玩家被攻击后 一段时间内给他发聊天 82363
    RDT32_PRE_TIMING_LOTTERY_SEND_MAIL,// 是否发送过精英将
    RDT32_RECORD_CITY_BATTLE_INDEX, // 玩家是第几次参加国战
    RDT32_CITY_BATTLE_GIFT_FLAG, //玩家在国战大厅 是否已领取登录奖励
    RDT32_Player_Charm,//玩家的魅力值 85846
    RDT32_ARDNA_SEASON_LAST_RANK,//积分战的上赛季排行榜 85848
    RDT32_Update_Card_Star,    // 更新武将的升星0：否 1：是
    RDT32_Last_Login_Activity_ID, //最后一次登录的节日活动   95732
    RDT32_RECORD_CITY_BATTLE_TOTAL_COUNT,//玩家总共参加的国战次数  97089
    RDT32_LOTTERY_DIAMOND_TOTAL_COUNT,//玩家抽钻石的个数 97090
    RDT32_Reward_Five_Star,   //玩家是否兑换5星武将(0:否,1:是)

    //万魔塔相关
    RDT32_Plantom_tower_start_time, //玩家进入万魔塔数据24点重置时间
    RDT32_Plantom_tower_layer,      //玩家通过万魔塔层数记录
    RDT32_Plantom_tower_reward_flag,//玩家领取万魔塔奖励记录

    RDT32_Card_Adv_Level_Trans_flag, //玩家是否领取绝版武将(0:否,1:是)

    RDT32_LOGIC_SERVER_ID,//跨服逻辑服ID

    // ***总中断线 18448
    RDT32_Global_War_Score,  //玩家在总中断线的获得总积分，越大越好70399
    RDT32_MAX = 100
}

public enum EBaseInt64DataType
{
    RDT64_Fief_Plunder_Count = 1,                 //玩家掠夺他人领地总计武将数量
    RDT64_Fief_Kill_Count,                        //玩家掠夺他人领地总计杀敌数量

    RDT64_MAX = 50
}

/*[Games.Table] ==> Effect */
public enum EEventType
{
    EET_NONE,
    EET_FX,
}

//战斗模式
public enum EBattleType
{
    EBT_None,
    EBT_PVE,        //PVE (个人打怪)
    EBT_TEAM_PVE,   //组队PVE(游侠试炼)
    EBT_TEAM_PVP,   //比武台
    EBT_FIEF,       //领地战
    EBT_FIEF_PVE,   //领地战 Defance
    EBT_CAMP_WAR = 7,   //国战
    EBT_FREE_FIGHT, // 神秘副本
    EBT_VALIANT_PVE, // 炼狱
    EBT_VALIANT_TEAM_PVE, // 炼狱boss
    EBT_HERO_CHALLENGE, // 英雄讨伐
    EBT_ARENA_BATTLE, //竞技场
    EBT_FIEF_RPG,    // 领地RPG
    EBT_TRIAL_PVE,  // 试炼
    EBT_CHAIN_PVE,  // 挑战
    EBT_FIVE_STAR,  // 五星武将
    EBT_SHORT_RACE, // 速通塔
    EBT_PATA,       // 兑换赛季挑战 
    EBT_Count       // 总数
}

//战斗
public enum EBattleResult
{
    BR_RedSideWin, //红 胜
    BR_BlueSideWin, //蓝 胜
    BR_None,
}

public enum EBattleResultShowType
{
    BRST_NORMAL = 1,  //普通战场
    BRST_FIEF = 2, //领地战
}
