public enum EMILITYPE:int
{
    MT_QIANG = 1,	//枪兵
	MT_GONG = 2,		//弓兵
	MT_QI = 3,		//骑兵
	MT_COUNT = 4,
	MT_HERO = MT_COUNT,	// heroes come after the soldier militypes
}
