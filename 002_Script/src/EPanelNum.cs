public enum EPanelNum
{
    /// <summary>
    /// 单行界面
    /// </summary>
    EPN_One = 1,
    /// <summary>
    /// 双行界面
    /// </summary>
    EPN_Two = 2,
}
