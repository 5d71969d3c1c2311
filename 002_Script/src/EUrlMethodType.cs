/// <summary>
/// Remote request methods numbered 0 to 11 without gaps, with EUMT_None at 0. Casting an int
/// outside that range yields an unnamed value rather than an error, so callers must check it
/// themselves.
/// </summary>
public enum EUrlMethodType
{
    EUMT_None                    = 0,               //<None
    EUMT_GETTEANINFO             = 1,               //<队伍信息
    EUMT_GETWINNERINFO           = 2,               //<冠军信息
    EUMT_GETBETHISTORY           = 3,               //<下注历史
    EUMT_GETNOTES                = 4,               //<战报对应的全球战记录
    EUMT_GETBRECORDS             = 5,               //<战报记录
    EUMT_GETCHALLTIMES           = 6,               //<请求挑战剩余次数暂时不需要
    EUMT_GETTROOP                = 7,               //<请求挑战将无虚席信息不需要
    EUMT_GETTEAMPRICE            = 8,               //<请求助威信息
    EUMT_GETBRECORD              = 9,               //<请求战报
    EUMT_GETBRECORDABS           = 10,              //<请求战报信息
    EUMT_GETTROOPINFO            = 11,              //<boss信息
}
