public enum ETroopEquipment
{
    TE_POS_WEAPON = 0, // 武器
    TE_POS_HEAD = 1,  // 头部
    TE_POS_THORAX = 2, // 胸部
    TE_POS_LEG = 3, // 腿部

    TE_POS_COUNT, // 装备栏数量
}
