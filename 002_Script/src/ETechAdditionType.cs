public enum ETechAdditionType
{
    //增加军事属性
    MilitaryProperty_Qiang = 1,  //枪
	MilitaryProperty_Gong = 2,  //弓
	MilitaryProperty_Qi= 3,  //骑
	MilitaryProperty_All = 4,  //全部
    
     //增加建筑的属性
    BuildSpeed = 101,          //建造耗时减少
	GoldProduce = 102,          //金矿生产效率
	WoodProduce = 103,         //木屋生产效率
	HunshiProduce = 104,           //玉矿生产效率
	MarketCount = 105,          //集市数量上限
	WoodMineCount = 106,         //木屋数量上限
	HunshiMineCount = 107,           // 玉矿
	MineralProduce = 108,           //铁矿生产效率
	WineProduce = 109,          //酒窖生产效率
	FurProduce = 110,           //草场生产效率
	MineralMineCount = 111,           //铁矿数量
	CellarCount = 112,          //酒窖数量
	PastureCount = 113,            //牧场数量
	CellarWarriorCount = 114,         //酒窖内武将上限
    GuandiWarriorCount = 115, // 城池
	WarehouseWarriorCount = 116,          //仓库内武将上限
	JunjifangWarriorCount = 117,        //军机处内武将上限
	CityWallWarriorCount = 118,          //城墙内武将上限
    MarketWarriorCount = 119,           //集市内武将上限
	WoodMineWarriorCount = 120,          //木屋内武将上限
	HunshiMineWarriorCount = 121,           //玉矿内武将上限
	MineralWarriorCount = 122,           //铁矿内武将上限
	PastureWarriorCount = 123,          //牧场内武将上限
	ProtectTime = 124,          //保护时间

    //增加兵种属性
    TrainSpeed = 201,           //训练速度
	TrainLimit = 202,          //训练上限
   
    CampWarriorCount = 203, // 兵营内武将上限
	MarchSpeed = 204,           //行军速度
	CollectSpeed = 205,         //采集速度
	MarchQueueCount = 206,          //行军队列上限
	MarchSoldierCount = 207,           //兵团士兵数量上限
	SoldierCountLimit = 208,        //士兵数量上限
}
