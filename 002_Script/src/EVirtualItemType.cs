public enum EVirtualItemType
{
    VIT_WINE = 1, // 进宴用酒
    VIT_CHIP = 2, // 铜钱碎片
    VIT_CARD = 3, // 武将/悟将
}
