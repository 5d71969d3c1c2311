/*
 * Looks up localized text by key through the Lua function Lan; the arrays fill on first use of the
 * class, so Lua must be ready then.
 */
using VALSANEX;


public class UTF8String
{

	public static string Lan(string key){
		return (string)Singleton<ScriptMgr>.Instance().CallLua ("Lan",new object[]{ key});
	}
    public static string[] m_kChatType ={ Lan("ChatType1"),Lan("ChatType2")};
	
	public static string[] m_kCharacterNameError ={ Lan("CharacterNameError1"),Lan("CharacterNameError2"),Lan("CharacterNameError3"),Lan("CharacterNameError4")}; /*角色名不合法：包含系统禁用字、过长*/
	
}
