public enum EItemOperation
{
    EIO_USE = 1,	                        // 使用道具
    EIO_HANDIN = 2,                         // 任务交纳
    EIO_BUY = 3				                // 购买道具
}
public enum EItemSubType
{
    EIST_NORMAL = 1,				        // 普通
    EIST_LIBAO = 2,				            // 礼包
    EIST_KABAO = 3,					        // 卡包
    EIST_EQUIP_MATERIAL = 4,		        //采购的装备材料道具
    EIST_FIEF = 5,                          // 领地道具
    EIST_CARD_LIBAO = 6,            //武将礼包（选经验 装备）
    EIST_GOODS_LIBAO = 7,           //礼包（商品）
    EIST_DOUBLE_EXP_PART = 8,       //双倍经验碎片
}
public enum EItemType
{
    EITEM_Normal = 0,				        // 普通
    EITEM_Equip = 1,				        // 装备
    EITEM_Quest = 2,				        // 任务物品
    EITEM_Fief_Move_1 = 3,			        // 瞬移领地道具
    EITEM_Fief_Move_2 = 4,			        // 移城(同一阵营)
    EITEM_Soul = 5,                         // 将魂

    EITEM_WINE = 6,     // 酒
    EITEM_Entertain_Letter = 7, // 许田令
    EITEM_BUFF = 8,           // 战斗药剂

    /// <summary>
    // 招募令
    ETIEM_CARDSEAL = 9,   

    // 文化陶片
    EITEM_CULTURAL_RELICS = 10,   
    EITEM_DISILLUSION = 11,			        // 幻化道具
    EITEM_Troop_Equipment =12,               // 兵团装备
}
