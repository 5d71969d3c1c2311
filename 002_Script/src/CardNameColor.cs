/// <summary>
/// Four bracketed hex color tags in one array, indexed zero through three.
/// </summary>
public class CardNameColor
{
	public static string[] ms_strCardColor = new string[]{"[00ff0c]","[1b8faa]","[da70d6]","[ed7c04]"};
}
