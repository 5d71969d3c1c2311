public enum EShopGoodsType
{
    SGT_None = 0,		// 无效值
    SGT_Tech = 1,		// 战法类商品
    SGT_Junling = 2,	// 军令类商品
    SGT_CardSoul = 3,	// 武将抽取物品
    SGT_Treasure,       // 宝物类
    SGT_Redeem,         // 兑换类
    SGT_Gear,           //  装备类
    SGT_Count,			
}
