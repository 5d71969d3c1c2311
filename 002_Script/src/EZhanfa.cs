/// <summary>
/// 战阵
/// </summary>
public enum EZhanfa
{
    ZF_Qiang_Putong = 0,
    ZF_Qiang_Changqiang,

    ZF_Gong_Putong,
    ZF_Gong_Yuanshe,

    ZF_Qi_Putong,
    ZF_Qi_Tuji,
    ZF_Qi_Tuji_Zuo,
    ZF_Qi_Tuji_You,

    /// <summary>
    /// Min and Max aliases bound each troop type's contiguous range; the spear range spans 0 to 1.
    /// </summary>
    ZF_Qiang_Min = ZF_Qiang_Putong,
    ZF_Qiang_Max = ZF_Qiang_Changqiang,

    /// <summary>
    /// The bow range spans 2 to 3.
    /// </summary>
    ZF_Gong_Min = ZF_Gong_Putong,
    ZF_Gong_Max = ZF_Gong_Yuanshe,

    ZF_Qi_Min = ZF_Qi_Putong,
    /// <summary>
    /// The cavalry Max is Tuji_You, so that range spans 4 to 7 and takes in both side charge
    /// variants.
    /// </summary>
    ZF_Qi_Max = ZF_Qi_Tuji_You,
}
