/// <summary>
/// Skill UI effect kinds numbered 0 to 3; SUI_Count equals 4, the number of kinds before it.
/// </summary>
public enum ESkillUIEffectType
{
    SUI_NoramlAttack = 0,
    SUI_SpecialAttack,
    SUI_Skill,
    SUI_Other,
    SUI_Count
}
