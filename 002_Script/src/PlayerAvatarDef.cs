/// <summary>
/// Lists six player prefab paths; ms_MaxPlayerCont equals the array length only while neither is
/// changed.
/// </summary>
public class PlayerAvatarDef
{
	public static int ms_MaxPlayerCont = 6;
	public static string[] ms_strAvatars = new string[]{
		"player/player0Prefab",
		"player/player1Prefab",
		"player/player2Prefab",
		"player/player3Prefab",
		"player/player4Prefab",
		"player/player5Prefab"};
}
