public enum ESkillTypeBit
{
    STB_None = 0,    //<无效值
    STB_Strenthen = 0x01,          //<增益
    STB_Weaken = 0X02,             //<减益
    STB_Cure = 0X04,               //<治疗
    STB_Damage = 0X08             //<伤害

}
