public enum ELimitIndex
{
    LI_NULL = 0,
    //逐级解锁
    LI_Begin = 1,
    LI_Troop = LI_Begin,
    LI_Item = 2,
    //领地	
    LI_FIEF = 3,
    //武将	
    LI_Card = 4,
    //钻石商店	
    LI_DiamondShop = 5,
    //装备	
    LI_Equipment = 6,
    //充值
    LI_Recharge = 11,
    //奇遇
    LI_Adventure = 13,
    //玩家交友系统
    LI_Friend = 14,
    //邮件系统
    LI_Mail = 15,
    //科技系统
    LI_Tech = 16,
    //组队系统
    LI_Team = 17,
    //武将升级系统
    LI_UpGrade = 18,
    //进阶	
    LI_Advance = 19,
    //军团
    LI_Guild = 20,
    //任务指引
    LI_Quest = 30,
    //活动
    LI_Activity = 31,
    //热身系统
    LI_Hot = 32,
    //战场
    LI_CampWar = 33,
    //副本
    LI_Dungeon = 34,

    //普通次数记录
    LI_Count = 35,
    LI_Count_Max = 40,

    //逐级开放（野蛮生长）	
    LI_WildIndex_Begin = 1000,
    //和谐	
    LI_Harmonious = LI_WildIndex_Begin,
    //使用CD-KEY兑换	
    LI_CDKey = 1001,
    //使用邀请码	
    LI_Invit = 1002,
    //在线商城	
    LI_Goods = 1003,
    //修改玩家名	
    LI_ChangeName = 1004,
    //战将突击	
    LI_WarriorGroupBattle = 1005,
    //主城显示排名	
    LI_Toplist = 1006,
    //八国群雄	
    LI_CupCountry = 1007,
    //福中福领奖	
    LI_ExtraReward = 1008,
    //杂货铺系统	
    LI_Smarket = 1009,
    //天下大势	
    LI_CupTeam = 1010,
    //军团战开启按钮	
    LI_GuildWar = 1011,
    LI_GlobalWar = LI_GuildWar,
    //GM工具开启按钮	
    LI_GM = 1012,
    //聊天系统开启按钮	
    LI_Chat = 1013,
    //其他有点耦合的功能标志
    LI_Misc = 1014,
    //高速开启
    LI_SuperState = 1015,
    //意向颁发
    LI_CARD_LOTTERY = 1016,
    //军营
    LI_FIEF_JUNYING = 1017,
    //武将初见
    LI_CARD_FIRST = 1018,
    //武将合成
    LI_Item_Compose_Card = 1019,
    //野外资源
    LI_WILD_FIEF = 1020,
    //合成背包	
    LI_COMPOSE_BAG = 1021,
    //领地放到地图上的指引
    LI_FIEF_PUT_IN_MAP = 1022,
    //领地界面的按钮显示，如装饰按钮，成就按钮等，也为了引导
    LI_FIEF_BTN_SHOW = 1023,

    //装备锻造
    LI_FIEF_GUIDE_1 = 1024,
    //装备缴获
    LI_FIEF_GUIDE_2 = 1025,
    LI_FIEF_JIUGUAN_SHANGDIAN_GUIDE = 1026,
    //每日签到
    LI_SIGN = 1027,
    //自动战斗引导
    LI_AUTO_BATTLE = 1028,
    //CARD_GROWTH
    LI_GROWTH = 1029,
    //马场引导
    LI_FIEF_GUIDE_3 = 1030,
    //民房引导
    LI_FIEF_GUIDE_4 = 1031,
    //帮助系统
    LI_FIEF_GUIDE_5 = 1032,
    // 兵团装备合成（引导）
    LI_FIEF_EQUIP_PRODUCT_GUIDE = 1033,
    // 因为大版本需要加新手引导
    LI_FIEF_GUIDE_6 = 1034,
    // 开启兵团穿装备的按钮(引导)
    LI_FIEF_EQUIP_DRESS_ON = 1035,
    // 使用物品将新手村迁回内城		
    LI_FIEF_MOVE_BY_ITEM = 1036,
    //设置按钮
    LI_Setting = 1037,
    //转发图片
    LI_TransferPicture = 1038,
    //转发备注
    LI_TransferComment = 1039,
    //转发消息框
    LI_TransferMSG = 1040,
    //兑换
    LI_REDEEM = 1041,
    //武将协助
    LI_CARD_COOP = 1042,

    //排行榜按钮
    LI_RANK_LIST = 1043,

    //集市领取小报	
    LI_HOUSE_LEAFLET = 1044,
    //集市领取吐司	
    LI_HOUSE_TOAST = 1045,
    //双倍经验开启	
    LI_DoubleExp = 1046,
    //等阶收集开启	
    LI_Level = 1047,
    //七日登陆任务	
    LI_SEVENLOGIN_QUEST = 1048,
    //消息框显示开启标志	
    LI_Message_Show = 1049,
    //铁匠铺死志系统	
    LI_Tiejiangpu = 1050,
    //领地市场活动	
    LI_FIEF_ACTIVITY = 1051,
    //聚贤馆
    LI_JiuGuan = 1052,
    //领取领地成就
    LI_FIEF_ACHIEVE = 1054,
    //将无虚席
    LI_HeroChallenge = 1055,

    // 聚贤馆升级
    LI_HOUSE_UPGRADGE = 1057,
    // 今日资讯(老的)
    LI_NEWSPAPER = 1058,
    // 副本
    LI_DUNGEON = 1059,
    // 矿山操作引导（拖动和双击）		
    LI_FIEF_GUIDE_7 = 1060,
    // 矿山解锁
    LI_FIEF_GUIDE_8 = 1061,
    // 矿山采集
    LI_FIEF_GUIDE_9 = 1062,
    // 集市招募
    LI_HOUSE_INVATE = 1063,
    // 矿山领取
    LI_FIEF_GUIDE_10 = 1064,
    // 武将分解引导1
    LI_DECOMPOSE_CARD_1 = 1065,
    // 功能通用界面每日任务
    LI_DAILY_QUEST = 1066,

    // UI能否跳转
    LI_UI_MAP = 1067,
    // 击杀奖励
    LI_KILL_REWARD = 1068,
    // 假树
    LI_FIEF_GUIDE_11 = 1069,
    // 新手村录入
    LI_FIEF_GUIDE_12 = 1070,
    // 调查问卷
    LI_QUESTIONNAIRE = 1071,
    // 野外采集引导
    LI_WILD_GUIDE = 1072,
    // 声望排行
    LI_ARENA = 1073,
    // 走马灯
    LI_Strength = 1074,
    // 武将试炼
    LI_Trial = 1075,
    // 兵装引导1
    LI_SOLDIER_EQUIPMENT_GUIDE_1 = 1076,
    // 兵装引导2
    LI_SOLDIER_EQUIPMENT_GUIDE_2 = 1077,
    // 兵装引导3
    LI_SOLDIER_EQUIPMENT_GUIDE_3 = 1078,

    // 合战等级普通
    LI_Normal_Level = 1079,
    // 领地升级引导
    LI_FIEF_GUIDE_13 = 1080,
    //野外山树引导 
    LI_FIEF_GUIDE_14 = 1081,
    //每日任务快速完成开关 
    LI_QUICKPASS = 1082,

    //野外资源采集入口
    LI_WILD_FIEF_COLLECT_GUIDE=1083,
    //异兽引导
    LI_MONSTER_GUIDE=1084,
    //云游引导 
    LI_HERO_CHALLENGE_GUIDE=1085,
    //月卡    
    LI_MONTH_CARD = 1086,

    //战斗开始引导
    LI_Guide_Level_Reward = 1087,
    //演武武将抽取引导        
    LI_CARD_SOUL = 1088,
    //连战开启    
    LI_CHAIN_PVE = 1089,

    LI_ACTIVITY_ZHENYINGZHAN = 1090,  // << 阵营战
    LI_ACTIVITY_TAOFAHUANGJIN = 1091, // << 讨伐黄巾
    LI_ACTIVITY_LUEDUOCHEGNZHAI = 1092, // << 掠夺城寨
    LI_ACTIVITY_CHENGCHIZHENGDUO = 1093, // << 城池争夺
    LI_ACTIVITY_XINGJIULING	= 1094,			// << 行酒令
    LI_ACTIVITY_SAOCHUYUDANG = 1095,		// << 扫除寓宕
    LI_ACTIVITY_ZAOSHANQUKUANG = 1096,		// << 凿山取矿
    LI_ACTIVITY_YIZURUQIN = 1097,			// << 义折入秦
    LI_ACTIVITY_TONGBISHILIAN = 1098,		// << 铜臭试炼
    LI_ACTIVITY_XIANSHICHOUKA = 1099,		// << 限时抽卡
    LI_ACTIVITY_City_Battle = 1100,
    // 额外奖励引导	
    LI_OUTSIDE_REWARD = 1101,
    //天赋卡抽取引导    
    LI_TIANYUN_CARD_LOTTERY = 1102,
    //鲜花功能开启
    LI_FLOWER_SYSTEM = 1103,
    // 开服大型活动七日登陆改版资格检测指引 1104
    LI_SEVENLOGIN_QUEST_NEW = 1104,
    // 武将传
    LI_GENERAL_BIOGRAPHY = 1105,

    // 奇遇精英怪备份
    LI_VIDEO = 1106,   // 录像功能
    // 福利开启
    LI_WELFARE = 1107,
    // 福利转盘
    LI_WELFARE_WHEEL = 1108,    // 福利转盘

    // 文化交流开启
    LI_CULTURAL_EXCHANGE        = 1109,

    // 野兽采集引导
    LI_FIEF_GUIDE_15            = 1110,
    // 功勋系统开启
    LI_ACCREDIT                 = 1111,
    // 战报点赞开启
    LI_RECORD_LIKE = 1112,
    // 成长基金开启
    LI_GROW_FUND = 1113,
    // 五星好评
    LI_FIVE_START_COMMENT = 1114,
    // 社区
    LI_COMMUNITY = 1115,
    // 幻化
    LI_CARD_DISILLUSION = 1116,
    // 每日签到指引
    LI_DAILY_SIGN = 1117,
    //关注公众号
    LI_FACEBOOK = 1118,
    // 跨服
    LI_KF = 1119,
    // 幻化
    LI_PHANTOM = 1120,
    // 全球战开启
    LI_GLOBAL_WAR = 1121,
    // 兵团装备活动开启
    LI_EQUIPMENT_ACTIVITY = 1122,

    // 逐级解锁（野蛮生长）	
    LI_WildIndex_End,
}
