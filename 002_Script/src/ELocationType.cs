/// <summary>
/// Scene locations numbered 0 to 2: login, main city, then battle.
/// </summary>
public enum ELocationType
{
    LT_LoginScene = 0,	                    // 登陆场景
	LT_CityScene,		                    // 主城场景
	LT_BattleScene,		                    // 战斗场景
}
