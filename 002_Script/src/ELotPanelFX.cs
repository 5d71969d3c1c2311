public enum ELotPanelFX
{
    ELPFX_None = 0,				            // 无
	ELPFX_Lottery,				            // 抽卡
	ELPFX_EnterLuck,			            // 进入天命
    ELPFX_Multi,                            // 连续抽卡
    ELPFX_GoldPoint,                        // 金爆点
    ELPFX_SilverPoint,                      // 银爆点
    ELPFX_LuckButton                        // 天命按钮
}
