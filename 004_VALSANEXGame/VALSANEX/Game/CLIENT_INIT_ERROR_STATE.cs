/*
 * Why the client's init stopped. The login view names the errors by the codes of the entrance and
 * update protocol and picks its message box by them; GameInitializer, HotBytesDownloader and ScriptMgr
 * name them by step. Where both name the same failure, the step's name is joined to the view's value
 * (the last block), so that the view shows a box for it; the view's numbers are what its boxes show.
 */
namespace VALSANEX.Game
{
    public enum CLIENT_INIT_ERROR_STATE
    {
        None = 0,

        // The entrance or the content server could not be read: the view offers Retry.
        Get_Client_Info_Respones_ContentIsNull,
        Get_Client_Info_Respones_CanNotParse,
        Get_Client_Info_Respones_Parse_Fail,
        Get_Client_Info_Request_TimeOut,
        Get_Client_Info_Response_Fail_Http_State_Error,
        Get_Client_Info_Response_Fail_Program_State_Error,
        Get_Client_Info_Response_Fail_Get_Params_Error,
        Get_Client_Info_Response_Fail_Other_Error,
        Get_Client_Info_Respones_FileNotExist,
        Get_Client_Info_Respones_IsEmpty,
        Get_Client_Info_Retry_Times_Out,
        Get_Client_Info_Request_Error,
        Get_Client_Info_Request_Task_Cancel,
        Get_Client_Info_Response_No_This_Game,

        // Refused or mismatched: the view offers Quit.
        Get_Server_Info_Response_Fail_Forbidden,
        Get_Analyze_Version_Info_Fail,
        Get_Server_Info_Retry_Times_Out,
        Check_Response_Is_Match_State_Fail,
        Check_Response_Is_Match_Custom_Group_ErrorType,
        Check_Response_Is_Match_Version_Fail,

        // The package is older than the server's: the upgrade view.
        IgnoreableVersionForUpgrade,
        OptionalForceUpgrade,
        ForceUpgrade,

        // Lua failed to load or run its init; AnalyzeError holds the kind.
        Analyze_Fail_Error,
        CLIENT_INIT_ERROR_STATE_LUA_SCRIPT,

        // Downloaded files could not be written.
        DownloadUab_Create_File,
        DownloadUab_File_Is_Null,
        DownloadUab_Decompress_Write_File_Failed,
        Write_File_Failed,
        LackOfSpace,

        // Local or downloaded lists could not be read or merged; the view has no box for these.
        FailedToDecodeUabList,
        MergeExtractCodeListError,
        MergeExtractCodeListException,
        MergeExtractUabListError,
        MergeExtractUabListException,
        LocalUabListCollapse,
        ExceptionToDecodeResList,
        FailedToDecodeCodeList,
        ExceptionToDecodeCodeList,
        NullOrEmptyUabVersion,
        ExceptionToDecodeUabVersionFile,

        // The steps' names for failures the view names above.
        FailedToAccessEntrance = Get_Client_Info_Request_Error,
        FailedToAccessV = Get_Client_Info_Respones_FileNotExist,
        FailedToDownLoadCodeList = Get_Client_Info_Response_Fail_Http_State_Error,
        FailedToDownloadUabList = Get_Client_Info_Response_Fail_Other_Error,
        FailedToDownLoadUabVersionFile = Get_Client_Info_Retry_Times_Out,
        VersionNew = Check_Response_Is_Match_Version_Fail,
        ZeroVersionInV = Get_Analyze_Version_Info_Fail,
        VersionOld = ForceUpgrade,
        MinorVersionOld = OptionalForceUpgrade,
        CLIENT_INIT_ERROR_STATE_LUA = Analyze_Fail_Error,
    }
}
