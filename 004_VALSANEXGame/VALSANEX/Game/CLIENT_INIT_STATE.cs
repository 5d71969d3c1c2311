/*
 * The client's init steps in the order GameInitializer runs them; the login view compares them with
 * < and >. The view and ScriptMgr name some steps differently from the initializer: each such name
 * is joined to the initializer's value, so the view sees every state the initializer sets.
 */
namespace VALSANEX.Game
{
    public enum CLIENT_INIT_STATE
    {
        None = 0,
        CIS_Start = None,
        ExtractAssets,
        GetServerInfo,
        GettingServerInfo = GetServerInfo,
        GetAnnouncement,
        Advertise = GetAnnouncement,
        CheckVersion,
        CheckingVersion = CheckVersion,
        DownloadUabList,
        DownloadUab,
        DecompressingUab,
        InitSystem,
        InitLogin = InitSystem,
        // Init is over: the login view enables login.
        CIS_Init_Finish,
        Login = CIS_Init_Finish,
        CLIENT_INIT_STATE_SUCC = CIS_Init_Finish,
    }
}
