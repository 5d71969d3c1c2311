public enum ETechUnlockType
{
    //都是-1或者是0才有效
    MilitaryLvl_Qiang = 1,  //枪兵等级
	MilitaryLvl_Gong = 2,   //弓兵等级
	MilitaryLvl_Qi = 3,    //骑兵等级
	CardAdvance = 4,        //武将进阶
}
