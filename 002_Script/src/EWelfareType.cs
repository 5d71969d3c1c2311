public enum EWelfareType
{
    EW_Wheel = 1,		//转盘
    EW_GrowFund =2,	//成长基金
    EW_DailySign =3,   //每日签到
}
