/// <summary>
/// Sort keys numbered 0 to 14 in declaration order, with ST_None at 0 and ST_ID at 14.
/// </summary>
public enum ESortType
{
    ST_None = 0,
    ST_Quality,
    ST_UsingState,
    ST_DecFushang,
    ST_AbiWuli,
    ST_AbiZhili,
    ST_AbiBingli,
    ST_AbiZhanli,
    ST_AbiMorale,
    ST_Militype,
    ST_Nation,
    ST_Common,
    ST_Level,
    ST_AdvLevel,
    ST_ID
}
