/// <summary>
/// Two separate constants, not a sequence: a warrior count of 3 and a level count of 5.
/// </summary>
public enum ESkillPriority
{
    PRIORITY_WARRIOR_COUNT = 3,     //<优先级战将数 3
    PRIORITY_LEVEL_COUNT = 5                  //<优先级等级数
}
