public enum EQuestCheck
{
    EQC_UNDEFINED = 0,						// < 未定义
    EQC_LEVEL,								// < 等级
    EQC_ZHANLI,								// < 战力
    EQC_REPUTATION,							// < 声望
    EQC_ARENALEVEL,							// < 声望阶段
    EQC_HAVERESOURCE,						// < 拥有多少资源
    EQC_GETRESOURCE,						// < 获得资源
    EQC_CARD,								// < 武将
    EQC_HAVEITEM,							// < 拥有多少道具
    EQC_GETITEM,							// < 获得道具
    EQC_TUITU,								// < 推图
    EQC_KILLGROUP,							// < 战胜敌军
    EQC_GETFIRSTCARD,						// < 第一将
    EQC_ITEMUSE,							// < 使用物品
    EQC_QUESTHANDIN,						// < 上交任务
    EQC_NORMALHANDIN,						// < 上交道具
    EQC_KILL,                               // < 击杀敌人
    EQC_CARDHANDIN_Q,                       // < 上交武将任务
    EQC_CARDHANDIN_G,                       // < 上交武将信息
    EQC_LOTTERY_CARD,                       // < 抽取武将
    EQC_BATTLE_DEMO,                        // < 指引战斗，不做其他操作
    EQC_QUEST,                              // < 完成另外一个任务
    EQC_FIEF_UPGRADE,                       // < 升级建筑
    EQC_FIEF_HARVEST,                       // < 水源处的重量
    EQC_FIEF_TRAIN,                         // < 训练兵团
    EQC_FIEF_LOOT,                          // < 掠夺
    EQC_FIEF_LOOT_SUCCESS,                  // < 掠夺成功
    EQC_FIEF_LOOT_WEIGHT,                   // < 掠夺资源数量
    EQC_FIEF_COMBINE,                       // < 合成
    EQC_FIEF_KILL,                          // < 击杀士兵
    EQC_FIEF_FORGE,                         // < 装备锻造
    EQC_FIEF_BUY,                           // < 购买资源
    EQC_WILD_LOOT, // < 洗劫野外
    EQC_ACTIVITY,                             // < 参加活动
    EQC_FIEF_QIYUAN, // < 领地奇遇次数
    EQC_FIEF_BATTLE_DEMO,                    // < 领地地图操作战斗图标
    EQC_FIEF_BATTLE,                        //<战斗
    EQC_FIEF_SCOUT,                        //<侦查
    EQC_FIEF_GATHER,                        //<采集
    EQC_FIEF_ELITE_MONSTER,                 //<攻击异兽
    EQC_FIEF_WILD_FIEF,                     //<攻击野外资源
    EQC_FIEF_IDENTIFY,                         //鉴定
    EQC_JIUGUAN_HANDIN = 50,                   //<添置酒水
    EQC_JIUGUAN_TOAST,                        // <招募
    EQC_JIUGUAN_BUY,                          // <聚宴
    EQC_LOGIN,                                  // <玩家登陆
    EQC_TECH_RESEARCH,                        //<科技研究
    EQC_CARD_DECOMPOSE,                     //<将魂分解
    EQC_CARD_UPGRADE,                        // <武将升级
    EQC_GUILD_HELP,                            // <军团战帮助
    EQC_PICK_KINGDOM,                        // <阵营自选
    EQC_LEVEL_NORMAL,                          // <主线
    EQC_LEVEL_VALIANT,                         // <精英
    EQC_ARENA,                                 // <声望
    EQC_TRIAL,                                 //试炼
    EQC_STRENGTH_BUY,                          // <小吃店购买伙食
    EQC_GUILD_DONATE,                         // <军团捐资
    EQC_GUILD_HOPE,                           // <军团还愿
    EQC_CARD_ACTIVATE,                        // <武将激活
    EQC_MONEY_COST,                            // <消耗铜钱
    EQC_COLLECT_CARD_SOUL,                  // <争霸战累计获得将魂
    EQC_COLLECT_ORE,                        //<阵营战累计获得伙食
    EQC_MONSTER_HARM,                      //<守擂战异兽采集造成伤害
    EQC_FIEF_HARM,                            //<守擂战对手内城造成叛乱
    EQC_CITY_HARM,                          //<阵营战主城造成叛乱

    EQC_GENERAL_BIOGRAPHY,                 //<武将传

    EQC_ACCREDIT,                           //<功勋

    EQC_CLIENT_CHECK = 100, // 客户端检查
    EQC_PLAYER_POSITION, // 玩家位置
    EQC_SIEGEWAR_DEMO,      // 攻城战指导战斗
}
