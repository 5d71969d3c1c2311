public enum ERewardGroup
{
    RT_None = 0,		                    // 无
	RT_Normal,		                        // 功能普通奖励
    RT_Fief, // 领地
    RT_CampWar, // 促成色战斗
    RT_ResourceCount, // 乘以资源倍数系列大类

	RT_Card = 100,		                    // 武将奖励
	RT_Item = 101,		                    // 掉落道具
    RT_Equipment = 102,                     //装备掉落

    RT_Misc = 120,		                    // 混杂的类型
    RT_Guild = 121,		                    // 只负责发军团成长以及军团资金
    RT_SetLimit = 122,	                    // 设置限界以后的奖励
    RT_RewardBag1 = 123, // 打开足轻圆团得到奖励
    RT_Card_Soul = 124, // 只获取将魂

    //奖励之前有一些操作
    RT_OpenUI = 201,		                // 奖励打开功能界面
    RT_ShowBattle,		                    // 奖励处理打开战斗演义

    RT_GrowFund=203,                        //奖励处理成长基金

    // 19999 以后是虚拟物品
    RT_HOUSE_FRIEND_SHIP = 301,
    RT_VIRTUAL_ITEM = 302, // 处理虚拟物品
    RT_GLOBAL_WAR_ITEM = 303, // 全球战虚拟物品
}
