/// <summary>
/// Declares standalone enums for newspaper kinds, passive skill categories, tower reward flags and
/// PkResult, where UNKNOWN is -1 below KILLED's 0.
/// </summary>
public enum NEWSPAPER_TYPE
{
    NT_NORMAL = 1,
    NT_SERVER_OPEN = 2,
    NT_HOLIDAY = 3,
}

public enum PASSIVE_SKILL_TYPE
{
    PST_NONE = 0,
    PST_COMMON = 1,
    PST_BUZHEN = 2,
    PST_FIEF = 3,
}

public enum PLANTOM_TOWER_REWARD_FLAG
{
    PLANTOM_TOWER_REWARD_NULL = 0,
    PLANTOM_TOWER_REWARD_NO = 1,
    PLANTOM_TOWER_REWARD_YES = 2,
}

public enum PkResult
{
    UNKNOWN = -1,
    KILLED = 0,
    DAMAGED = 1,
}
