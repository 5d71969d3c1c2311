/// <summary>
/// URL parameter keys numbered 0 to 11 without gaps. EUPT_None at 0 is the field tag, and the rest
/// name server, group, method, round, player, team, season and battle fields.
/// </summary>
public enum EUrlParamType
{
    EUPT_None                    = 0,               //<字段标识
    EUPT_Serverid                = 1,               //<ServerId
    EUPT_Groupid                 = 2,               //<GroupId
    EUPT_Method                  = 3,               //<Method
    EUPT_Roundid                 = 4,               //<轮次id
    EUPT_Playerid                = 5,               //<玩家Id
    EUPT_Teamid                  = 6,               //<战队Id
    EUPT_FromTeamid              = 7,               //<押注或助威战队
    EUPT_ToTeamid                = 8,               //<押或助威战队
    EUPT_Seasonid                = 9,               //<赛季
    EUPT_Battleid                = 10,              //<战报编号
    EUPT_BattleType              = 11,              //<战报类型
}
