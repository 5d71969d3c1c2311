public enum ERewardType
{
    RT_CardSoul = 2,                        // 将魂
    RT_Money = 5,                           // 铜钱
    RT_TechPoint = 6,                       // 兵法
    RT_GodValue = 7,                        // 神秘后盾
    RT_GreenCrystal = 8,                    // 绿水晶
    RT_BlueCrystal = 9,                     // 蓝水晶
    RT_PurpleCrystal = 10,                  // 紫水晶
    RT_Money_RMB = 11,                      // 六玉
    RT_Money_RMB_Free = 12,                 // 免费的钻石
    RT_Money_RMB_Total = 13,                 // 钻石的总数
    RT_DoubleExp_Part = 14,             //双倍经验碎片
    RT_TrialMerit = 15,             // 试炼功勋
    //添加做了显示处理的大于等阶本10000
    RT_Energy = 20,                         // 精力
    RT_Energy_Tick = 21,                         // 精力tick
    RT_ARENA_SCORE = 22,                    // 声望
    RT_CITY_BATTLE_SCORE = 23,              // 军功
    RT_CITY_BATTLE_LOTTERY = 24,            // 行酒令币
    RT_Lucky_Tick = 25, // 天命tick
    RT_CHUAN_DAN = 9001, // 传单
    RT_Max = 9002
}
