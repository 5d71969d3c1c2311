/// <summary>
/// 武将战斗定义
/// </summary>
public class WarriorDef
{
	public static int ms_nMaxCardID =10000;
}
