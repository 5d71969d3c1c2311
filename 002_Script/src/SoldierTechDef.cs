/// <summary>
/// Mutable static counts and level caps for soldiers and techs, not read-only constants.
/// </summary>
public class SoldierTechDef
{
	public static  int SOLDIER_COUNT = 3;
	public static  int TECH_COUNT = 4;
	public static  int MAX_SOLDIER_LEVEL = 5;
	public static  int MAX_TECH_LEVEL = 4;
}
