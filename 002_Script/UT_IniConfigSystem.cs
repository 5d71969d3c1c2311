/*
 * Lets global-namespace code name the ini settings without "using VALSANEX": it adds nothing, so
 * UT_IniConfigSystem.Instance() is VALSANEX.UT_IniConfigSystem.Instance().
 */
public class UT_IniConfigSystem : VALSANEX.UT_IniConfigSystem
{
}
