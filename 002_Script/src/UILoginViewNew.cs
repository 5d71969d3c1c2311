/*
 * Runs the login screen. Each frame it follows the client initializer's state and shows progress,
 * a download prompt or an error dialog. Once the state reaches Login, it switches to login mode:
 * it enables the login, server-select and announcement buttons and watches SDK and auto-login
 * flags. UI text comes from a per-language "key|value" resource loaded by InitLocalStrings, so
 * Reload or ReloadUI must run before GetLocalString returns anything but "N/A". Message listeners
 * added in Start are removed in OnDestroy. A single shared message box pauses progress updates
 * while it is open, through m_bMsgBoxHasShow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using LitJson;
using UnityEngine;

/// <summary>
/// UI登录界面
/// </summary>
public class UILoginViewNew : MonoBehaviour
{

    /// <summary> 登录按钮 </summary>
    public GameObject m_kBtnLogin;

    /// <summary>
    /// Hidden by Reload and shown by onInitFinish; clicking it toggles the server list panel.
    /// </summary>
    public GameObject m_kBtnSelectServer;

    /// <summary> LOGO </summary>
    public UITexture m_kLogo;

    /// <summary> 进度条 </summary>
    public UISlider m_kSliderLoading;

    /// <summary> 进度信息 </summary>
    public UILabel m_kLabInitInfo;

    /// <summary> 公告 </summary>
    public GameObject m_kBtnAnnouncement;
    /// <summary>
    /// Second announcement button; it shares OnClickBtnAnnouncement and is shown and hidden
    /// together with m_kBtnAnnouncement.
    /// </summary>
    public GameObject m_kBtnAnnouncement2;

    /// <summary>
    /// Static, so the reference outlives this component. OnConnectToLan loads the command prefab
    /// only while it is null, and Reload asks its CommandHelper to destroy the debug panel.
    /// </summary>
    private static GameObject m_kCommandObj = null;

    /// <summary>
    /// Announcement panel, loaded on first ShowAnnoucement(true) and destroyed by Reload.
    /// </summary>
    GameObject m_kAnnouncement;
    /// <summary>
    /// Last value passed to ShowAnnoucement. Update uses it to show the login button again once the
    /// panel has been closed.
    /// </summary>
    bool m_bAnnouncement = false;
    GameObject m_kSelectServer;
    public UILabel m_kLabSelectServerName;
    bool m_bShowServerList;

    /// <summary>
    /// Switches Update from init-progress mode to login mode. It is set by onInitFinish and cleared
    /// by Reload.
    /// </summary>
    bool m_bFinish = false;
    bool m_bDownload = false;
    /// <summary>
    /// The only dialog on this screen. ShowMsgBox rewrites its text and button handlers each time
    /// it is shown.
    /// </summary>
    public GameObject m_kMsgBox;//弹出层
    public GameObject m_kBtnConfirm;
    public GameObject m_kBtnCancel;
    public UILabel m_kLabMsgBox;
    public GameObject m_kUpgradeReward;
    public UILabel m_kLabUpgradeRewardNum;

    /// <summary>
    /// Set by ShowMsgBox and cleared by HideMsgBox. While true, _UpdateProccess returns at once, so
    /// an error dialog is built one time rather than every frame, and progress stops until the
    /// dialog is dismissed.
    /// </summary>
    bool m_bMsgBoxHasShow = false;
    /// <summary>
    /// Makes DisplayVersion write the version labels only once per Reload.
    /// </summary>
    bool m_bIsVersionDisplayed = false;

    public UILabel m_kLblConfirm;
    public UILabel m_kLblCancel;
    public UILabel m_kLblPkgVer;
    public UILabel m_kLblRevision;
    public GameObject m_kLoginRoot;
    public GameObject m_kYingyongbaoRoot;
    public GameObject m_kQQLogin;
    public GameObject m_kWinXinLogin;
    /// <summary>
    /// Public, but Start overwrites it from the SDK channel type.
    /// </summary>
    public bool m_bIsYingyongbao;
    public GameObject m_kLogoff;

    /// <summary>
    /// PlayerPrefs key. A missing value or 0 means the user agreement has not yet been auto-opened
    /// on this device.
    /// </summary>
    const string m_sUserAgreementKey = "pp2_m_sUserAgreementKey";
    public GameObject m_kBtnUserAgreement;
    public UILabel m_kLblUserAgreement;
    public UIToggle m_kToggleUserAgreement;
    public GameObject m_kRootUserAgreement;
    GameObject m_kUserAgreement;

    public UILabel m_kLblNotice;
    public UILabel m_kLblEnter;
    public UILabel m_kLblAnnoucement1;
    public UILabel m_kLblAnnoucement2;
    public UILabel m_kLblLogoff;

    public GameObject m_kFxCircle;
    /// <summary>
    /// Handle of the running WaitForLogin coroutine, kept so DisplayWaitingUI and Reload can stop
    /// it.
    /// </summary>
    Coroutine m_kWaitCoroutine = null;
    /// <summary>
    /// Pending request to auto-open the user agreement. It is cleared once opened or when config
    /// hides the agreement.
    /// </summary>
    bool m_bNeedShowUserAgreement = false;

    float m_fLastLoginTime = -100f;

    /// <summary>
    /// Code and resource versions read at Start, before any download. DisplayVersion shows them
    /// next to the resource map's current values, so a download shows up as a change between the
    /// pair.
    /// </summary>
    string _localCodeVersion;
    string _localResVersion;

    /// <summary>
    /// Reload must run before the GetLocalString calls below, because it fills the string table
    /// through InitLocalStrings.
    /// </summary>
    void Start()
    {
        UIEventListener.Get(m_kBtnLogin).onClick += OnLogin;
        UIEventListener.Get(m_kBtnSelectServer).onClick += OnClickServerList;
        UIEventListener.Get(m_kBtnAnnouncement).onClick += OnClickBtnAnnouncement;
        UIEventListener.Get(m_kBtnAnnouncement2).onClick += OnClickBtnAnnouncement;
        UIEventListener.Get(m_kQQLogin).onClick += OnClickQQLogin;
        UIEventListener.Get(m_kWinXinLogin).onClick += OnClickWeiXinLogin;
        UIEventListener.Get(m_kLogoff).onClick += OnClickLogoff;
        UIEventListener.Get(m_kBtnUserAgreement).onClick += OnClickUserAgreement;
        EventDelegate.Add(m_kToggleUserAgreement.onChange, OnUserAgreementChange);
        Reload();

        // The flag is written at once, so the agreement is auto-opened at most on the first
        // launch, even if the user never reaches the login screen.
        m_bNeedShowUserAgreement = PlayerPrefs.GetInt(m_sUserAgreementKey, 0) == 0;
        if (m_bNeedShowUserAgreement)
        {
            PlayerPrefs.SetInt(m_sUserAgreementKey, 1);
        }

        // Joins Notice1..Notice4 with newlines and stops at the first missing key. For example,
        // with Notice1 and Notice2 present and Notice3 missing, the label gets two lines and
        // Notice4 is ignored.
        StringBuilder str = new StringBuilder();

        for (int i = 1; i<5; ++i)
        {
            var s = GetLocalString("Notice"+i);
            if (!s.Equals("N/A"))
            {
                if (i > 1) str.Append("\n");
                str.Append(s);
            }
            else
                break;
        }
        m_kLblNotice.text = str.ToString();
        m_kLblEnter.text = GetLocalString("EnterGame");
        m_kLblLogoff.text = GetLocalString("LogOff");
        m_kLblUserAgreement.text = GetLocalString("UserAgreement");


        // Channel types 302 and 371 switch on the m_bIsYingyongbao login path, which
        // updateYingyongbao and onInitFinish handle.
        m_bIsYingyongbao = ((Game.Instance().GetSdk().Data.ChannelType) == 302);
        if (!m_bIsYingyongbao)
            m_bIsYingyongbao = ((Game.Instance().GetSdk().Data.ChannelType) == 371);
        AudioPlayer.Instance().Play(AUDIO_TYPE.AT_LOGIN_BGM, "ForceBuildIn/audio_Login", true);

        // Each listener here has a matching RemoveListener in OnDestroy; add and remove them in
        // pairs.
        MessageHelper.AddListener(MessageName.MN_RELOAD_LOGIN_VIEW, Reload);
        MessageHelper.AddListener(MessageName.MN_PARSE_SERVER_INFO_END, ReloadUI);
        MessageHelper.AddListener(MessageName.MN_SELECT_SERVER, OnSelectServer);
        MessageHelper.AddListener(MessageName.MN_NOTIFY_UPDATE_UAB, OnServerNotifyUpdateUAB);
        MessageHelper.AddListener<int>(MessageName.MN_NOTIFY_LOGIN_FAIL, OnPhpResponseErr);
        // Polls every 30 seconds for as long as this component lives.
        StartCoroutine(checkCmmState());

        RenderUtility.LoadUITexture(m_kLogo, "ForceBuildIn/Logo", RenderUtility.MATERIALTYPE.MT_UNLIT_TRANSPARENT_COLORED);
        // Taken after Reload, so these are the versions on disk before this session's download.
        _localCodeVersion = VALSANEX.ResourceMgr.GetUabResourceMap().CodeVersion;
        _localResVersion = VALSANEX.ResourceMgr.GetUabResourceMap().ResVersion;
    }

    void Update()
    {
        // The waiting spinner and the LAN prefab are checked every frame, in both progress and
        // login mode.
        DisplayWaitingUI();

        OnConnectToLan();
        DisplayVersion();

        // Until init finishes, only the progress path runs. Afterwards, the login-mode checks run
        // instead.
        if (m_bFinish)
        {
            updateYingyongbao();
            updateLogin();
            // Restores the login button that OnClickBtnAnnouncement hid, once the announcement
            // panel is no longer active.
            if (m_bAnnouncement && m_kAnnouncement != null && !m_kAnnouncement.activeSelf && m_kBtnLogin != null)
            {
                m_bAnnouncement = false;
                m_kBtnLogin.SetActive(true);
            }
            // Non-Yingyongbao channels auto-open the agreement once the announcement is closed.
            // The other path opens it in updateYingyongbao after SDK login.
            if (!m_bIsYingyongbao && m_kAnnouncement != null && !m_kAnnouncement.activeSelf && m_bNeedShowUserAgreement)
            {
                OnClickUserAgreement(m_kBtnUserAgreement);
                m_bNeedShowUserAgreement = false;
            }

        }
        else
        {
            _UpdateProccess();
        }

        // Escape closes the topmost open panel in this order: announcement, server list, user
        // agreement. Only when none is open does it hand off to NeurosismSystem or the Lua
        // "confirm_quit" prompt.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (m_kAnnouncement != null && m_kAnnouncement.activeSelf)
            {
                m_kAnnouncement.SetActive(false);
            }
            else if (m_kSelectServer != null && m_kSelectServer.activeSelf)
            {
                m_kSelectServer.SetActive(false);
            }
            else if (m_kUserAgreement != null && m_kUserAgreement.activeSelf)
            {
                m_kUserAgreement.SetActive(false);
            }
            else
            {
                // 全屏雷达界面按esc时，退出游戏提示框无法点击
                if (NeurosismSystem._startGame)
                {
                    NeurosismSystem.Escape();
                }
                else
                ScriptMgr.Instance().CallLua("confirm_quit", new object[0]);
            }
        }
    }

    /// <summary>
    /// Clears the login-request flag and removes the message listeners so no handler targets a
    /// destroyed view.
    /// </summary>
    void OnDestroy()
    {
        SYSLogin.Instance().IsAskingForLogin = false;
        m_bIsDisplayingWaitingUI = false;
        AudioPlayer.Instance().Release(34);
        MessageHelper.RemoveListener(MessageName.MN_RELOAD_LOGIN_VIEW, Reload);
        MessageHelper.RemoveListener(MessageName.MN_PARSE_SERVER_INFO_END, ReloadUI);
        MessageHelper.RemoveListener(MessageName.MN_SELECT_SERVER, OnSelectServer);
        MessageHelper.RemoveListener(MessageName.MN_NOTIFY_UPDATE_UAB, OnServerNotifyUpdateUAB);
        MessageHelper.RemoveListener<int>(MessageName.MN_NOTIFY_LOGIN_FAIL, OnPhpResponseErr);
    }

    /// <summary>
    /// Runs each frame, but it waits until the initializer state is at least DownloadUab, comparing
    /// the enum values as ints. The revision label reads "{Revision}{BuildInVersion}-{start
    /// code}({current code})-{start res}({current res})".
    /// </summary>
    void DisplayVersion()
    {
        if (m_bIsVersionDisplayed)
            return;

        if ((int)Game.Instance().GetInitializer().State < (int)VALSANEX.Game.CLIENT_INIT_STATE.DownloadUab)
            return;
      
        m_kLblPkgVer.text = (GetLocalString("PackageVersion") + Game.Instance().Data.GameVersion.ToString());
        m_kLblRevision.text = string.Format("{0}{1}-{2}({3})-{4}({5})", new object[] { GetLocalString("Revision"), Game.Instance().Data.BuildInVersion, _localCodeVersion, VALSANEX.ResourceMgr.GetUabResourceMap().CodeVersion, _localResVersion, VALSANEX.ResourceMgr.GetUabResourceMap().ResVersion });
        m_bIsVersionDisplayed = true;
    }

    /// <summary>
    /// Last initializer state this view handled. Reload sets it to None, so the first frame after a
    /// reset counts as a state change.
    /// </summary>
    VALSANEX.Game.CLIENT_INIT_STATE m_nInitState;
    float m_iCurProgress;
    float m_iTarProgress;
    bool isCmmOpenDialogShowed = false;
    bool m_bIsAutoAnnoucementShowed = false;
    /// <summary>
    /// Counts MN_NOTIFY_UPDATE_UAB messages. WaitForLogin compares a snapshot of it to know whether
    /// a notification arrived while it waited.
    /// </summary>
    int m_iNotifyUpdateUABTimes = 0;
    /// <summary>
    /// Latches once the progress bar has been shown. onInitFinish runs only after this is true.
    /// </summary>
    bool m_bIsProgressBarShowed = false;

    /// <summary>
    /// Called every frame until m_bFinish. It updates the status label on state changes, handles
    /// download confirmation and errors, and then draws the progress bar.
    /// </summary>
    void _UpdateProccess()
    {
        if (m_bMsgBoxHasShow)
            return;

        // The label text per state is set only on a change; the per-frame percentages further down
        // overwrite it for the states that have progress.
        if (m_nInitState != Game.Instance().GetInitializer().State)
        {
            Debug.Log(string.Format("login view: {0} -> {1}.", m_nInitState, Game.Instance().GetInitializer().State));
            m_nInitState = Game.Instance().GetInitializer().State;
            switch (Game.Instance().GetInitializer().State)
            {
                case VALSANEX.Game.CLIENT_INIT_STATE.ExtractAssets:
                    m_kLabInitInfo.text = GetLocalString("ExtractAssets");
                    break;
                case VALSANEX.Game.CLIENT_INIT_STATE.GettingServerInfo:
                    m_kLabInitInfo.text = GetLocalString("GetServerInfo");
                    break;
                case VALSANEX.Game.CLIENT_INIT_STATE.CheckingVersion:
                    m_kLabInitInfo.text = GetLocalString("CheckVersion");
                    break;
                case VALSANEX.Game.CLIENT_INIT_STATE.DownloadUabList:
                    m_kLabInitInfo.text = GetLocalString("DownloadUabList");
                    break;
                case VALSANEX.Game.CLIENT_INIT_STATE.DownloadUab:
                    m_kLabInitInfo.text = GetLocalString("DownloadingUab");
                    break;
                case VALSANEX.Game.CLIENT_INIT_STATE.DecompressingUab:
                    m_kLabInitInfo.text = GetLocalString("DecompressingUab");
                    break;
                case VALSANEX.Game.CLIENT_INIT_STATE.Advertise:
                    m_kLabInitInfo.text = GetLocalString("GetAnnouncement");
                    break;
                case VALSANEX.Game.CLIENT_INIT_STATE.InitLogin:
                    m_kLabInitInfo.text = GetLocalString("InitSystem");
                    break;
                case VALSANEX.Game.CLIENT_INIT_STATE.Login:
                    m_kLabInitInfo.text = GetLocalString("InitSystem");
                    break;
            }

            // The slider appears the first time one of these four states is entered and stays
            // visible until onInitFinish or Reload.
            if (!m_bIsProgressBarShowed)
            {
                if (m_nInitState == VALSANEX.Game.CLIENT_INIT_STATE.ExtractAssets
                    || m_nInitState == VALSANEX.Game.CLIENT_INIT_STATE.DownloadUab
                    || m_nInitState == VALSANEX.Game.CLIENT_INIT_STATE.DecompressingUab
                    || m_nInitState == VALSANEX.Game.CLIENT_INIT_STATE.InitLogin)
                {
                        m_bIsProgressBarShowed = true;
                        m_kSliderLoading.gameObject.SetActive(true);
                }
            }
        }

        // Relies on enum order: any state after GettingServerInfo opens the announcement once and
        // reveals both announcement buttons.
        if (m_nInitState > VALSANEX.Game.CLIENT_INIT_STATE.GettingServerInfo && !m_bIsAutoAnnoucementShowed)
        {
            m_bIsAutoAnnoucementShowed = true;
            ShowAnnoucement(true);
            m_kBtnAnnouncement.SetActive(true);
            m_kBtnAnnouncement2.SetActive(true);

        }

        // Remaining bytes are shown in KB or MB with one decimal. For example, 5,242,880 bytes
        // left is 5120 KB, which is over 1024, so it shows "5.0MB". 512,000 bytes is 500 KB, shown
        // as "500.0KB". After this dialog, m_bMsgBoxHasShow stops these checks until a button is
        // pressed.
        if (Game.Instance().GetInitializer().IsAskingToConfirmDownload)
        {
            long leftDownloadSize = (Game.Instance().GetInitializer().GetDownloadProgress().TotalDownloadableSize - Game.Instance().GetInitializer().GetDownloadProgress().CurrentDownloadSize);
            string dSize = (leftDownloadSize / 1024 > 1024) ? "MB": "KB";
            double size = ((leftDownloadSize * 1.0 / 1024) > 1024.0) ? ((leftDownloadSize * 1.0 / 1024.0) / 1024.0) : ((leftDownloadSize * 1.0) / 1024.0) ;
            ShowMsgBox(string.Format( GetLocalString("NeedUpdateUab"), string.Format("{0:N1}{1}", size,dSize)), true, GetLocalString("Confirm"), onClickConfirmToDownload, true, GetLocalString("Cancel"), onClickQuit);
        }
        else if (m_nInitState == VALSANEX.Game.CLIENT_INIT_STATE.DownloadUab)
        {
            long leftDownloadSize = (Game.Instance().GetInitializer().GetDownloadProgress().TotalDownloadableSize - Game.Instance().GetInitializer().GetDownloadProgress().CurrentDownloadSize);
            if (leftDownloadSize > 0)
            {
                ShowMiniGame();
            }
        }




        // Any error state picks a dialog and then returns, so no progress is drawn that frame.
        // Because the dialog sets m_bMsgBoxHasShow, later frames skip this block until it is
        // dismissed.
        if (Game.Instance().GetInitializer().ErrorState != VALSANEX.Game.CLIENT_INIT_ERROR_STATE.None)
        {
            switch (Game.Instance().GetInitializer().ErrorState)
            {
                case VALSANEX.Game.CLIENT_INIT_ERROR_STATE.Get_Client_Info_Respones_ContentIsNull:
                case VALSANEX.Game.CLIENT_INIT_ERROR_STATE.Get_Client_Info_Respones_CanNotParse:
                case VALSANEX.Game.CLIENT_INIT_ERROR_STATE.Get_Client_Info_Respones_Parse_Fail:
                case VALSANEX.Game.CLIENT_INIT_ERROR_STATE.Get_Client_Info_Request_TimeOut:
                case VALSANEX.Game.CLIENT_INIT_ERROR_STATE.Get_Client_Info_Response_Fail_Http_State_Error:
                case VALSANEX.Game.CLIENT_INIT_ERROR_STATE.Get_Client_Info_Response_Fail_Program_State_Error:
                case VALSANEX.Game.CLIENT_INIT_ERROR_STATE.Get_Client_Info_Response_Fail_Get_Params_Error:
                case VALSANEX.Game.CLIENT_INIT_ERROR_STATE.Get_Client_Info_Response_Fail_Other_Error:
                case VALSANEX.Game.CLIENT_INIT_ERROR_STATE.Get_Client_Info_Respones_FileNotExist:
                case VALSANEX.Game.CLIENT_INIT_ERROR_STATE.Get_Client_Info_Respones_IsEmpty:
                case VALSANEX.Game.CLIENT_INIT_ERROR_STATE.Get_Client_Info_Retry_Times_Out:
                case VALSANEX.Game.CLIENT_INIT_ERROR_STATE.Get_Client_Info_Request_Error:
                case VALSANEX.Game.CLIENT_INIT_ERROR_STATE.Get_Client_Info_Request_Task_Cancel:
                case VALSANEX.Game.CLIENT_INIT_ERROR_STATE.Get_Client_Info_Response_No_This_Game:
                    // Client-info failures format the error's numeric value into the text and
                    // offer only Retry, which clears the error and asks for server info again.
                    ShowMsgBox(string.Format(GetLocalString("GetServerInfoFail"), (int)(Game.Instance().GetInitializer().ErrorState)), true, GetLocalString("Retry"), onClickConfirmToInitAgain, false);
                    break;

                // Server-info and version-check failures have no retry; confirming quits the
                // application.
                case VALSANEX.Game.CLIENT_INIT_ERROR_STATE.Get_Server_Info_Response_Fail_Forbidden:
                case VALSANEX.Game.CLIENT_INIT_ERROR_STATE.Get_Analyze_Version_Info_Fail:
                case VALSANEX.Game.CLIENT_INIT_ERROR_STATE.Get_Server_Info_Retry_Times_Out:
                case VALSANEX.Game.CLIENT_INIT_ERROR_STATE.Check_Response_Is_Match_State_Fail:
                case VALSANEX.Game.CLIENT_INIT_ERROR_STATE.Check_Response_Is_Match_Custom_Group_ErrorType:
                case VALSANEX.Game.CLIENT_INIT_ERROR_STATE.Check_Response_Is_Match_Version_Fail:
                    ShowMsgBox(string.Format(GetLocalString("InitSystemFail"), (int)(Game.Instance().GetInitializer().ErrorState)), true, GetLocalString("Confirm"), onClickQuit);
                    break;

                // Both IgnoreableVersionForUpgrade and ForceUpgrade load the upgrade view, which
                // is created only once.
                case VALSANEX.Game.CLIENT_INIT_ERROR_STATE.IgnoreableVersionForUpgrade:
                    showUpgradeView();
                    break;

                // Confirming calls RequestUpdateGame. The error is not cleared here, so the dialog
                // stays up.
                case VALSANEX.Game.CLIENT_INIT_ERROR_STATE.OptionalForceUpgrade:
                    ShowMsgBox(GetLocalString("VersionNew"), true, GetLocalString("Confirm"), onClickConfirmToUpgrade);
                    break;

                case VALSANEX.Game.CLIENT_INIT_ERROR_STATE.ForceUpgrade:
                    showUpgradeView();
                    break;

                case VALSANEX.Game.CLIENT_INIT_ERROR_STATE.Analyze_Fail_Error:
                    //解析 code 错误
                    ShowMsgBox(string.Format(GetLocalString("InitSystemFail"), (Game.Instance().GetInitializer().AnalyzeError)), true, GetLocalString("Confirm"), onClickQuit);
                    break;
                //uab下载相关错误
                case VALSANEX.Game.CLIENT_INIT_ERROR_STATE.DownloadUab_Create_File:
                case VALSANEX.Game.CLIENT_INIT_ERROR_STATE.DownloadUab_File_Is_Null:
                case VALSANEX.Game.CLIENT_INIT_ERROR_STATE.DownloadUab_Decompress_Write_File_Failed:
                //写文件失败 
                case VALSANEX.Game.CLIENT_INIT_ERROR_STATE.Write_File_Failed:
                    ShowMsgBox(string.Format(GetLocalString("WriteDownloadFileFailed"), (Game.Instance().GetInitializer().AnalyzeError)), true, GetLocalString("Confirm"), onClickQuit);
                    break;
                // Confirming only clears the error and hides the dialog. The initializer is not
                // restarted from this view.
                case VALSANEX.Game.CLIENT_INIT_ERROR_STATE.LackOfSpace:
                    //空间不足
                    ShowMsgBox(string.Format(GetLocalString("LackOfSpace"), (Game.Instance().GetInitializer().AnalyzeError)), true, GetLocalString("Confirm"), onClickConfirm);
                    break;
            }
            return;
        }
        // ExtractPercent and InitLuaProcess are used as 0..100 values and divided by 100 for the
        // slider's 0..1 range.
        if (m_nInitState == VALSANEX.Game.CLIENT_INIT_STATE.ExtractAssets)
        {
            m_kLabInitInfo.text = GetLocalString("ExtractAssets") + Game.Instance().GetInitializer().ExtractPercent + "%";
            m_kSliderLoading.value = Game.Instance().GetInitializer().ExtractPercent / 100.0f;
        }
        else if (m_nInitState == VALSANEX.Game.CLIENT_INIT_STATE.DownloadUab)
        {
            VALSANEX.Game.GameInitializer.DownloadProgress progress = (Game.Instance().GetInitializer().GetDownloadProgress());
            string progress_text = string.Empty;
            if (progress.TotalDownloadableSize > 0)
            {
                // For example, 10,485,760 of 41,943,040 bytes gives "25%  10.00MB/40.00MB" and a
                // slider value of 0.25. The percentage is computed before the division, and the
                // TotalDownloadableSize > 0 guard avoids dividing by zero.
                progress_text = string.Format("{2}%  {0:N2}MB/{1:N2}MB", progress.CurrentDownloadSize / 1024.0f / 1024.0f, progress.TotalDownloadableSize / 1024.0f / 1024.0f, progress.CurrentDownloadSize * 100 / progress.TotalDownloadableSize);
            }
            m_kLabInitInfo.text = GetLocalString("DownloadingUab") + progress_text;
            m_kSliderLoading.value = progress.TotalDownloadableSize > 0 ? progress.CurrentDownloadSize / (progress.TotalDownloadableSize * 1.0f) : 0f;
        }
        else if (m_nInitState == VALSANEX.Game.CLIENT_INIT_STATE.DecompressingUab)
        {
            m_kLabInitInfo.text = GetLocalString("DecompressingUab") + Game.Instance().GetInitializer().ExtractPercent + "%";
            m_kSliderLoading.value = Game.Instance().GetInitializer().ExtractPercent / 100f;
        }
        else if (m_nInitState == VALSANEX.Game.CLIENT_INIT_STATE.InitLogin)
        {
            m_kLabInitInfo.text = GetLocalString("InitSystem") + Game.Instance().InitLuaProcess + "%";
            m_kSliderLoading.value = Game.Instance().InitLuaProcess / 100f;
        }
        // Finishing needs the progress bar to have been shown since the last Reload. A state that
        // jumps straight to Login without passing one of the four progress states never switches
        // to login mode.
        if(m_bIsProgressBarShowed && m_nInitState == VALSANEX.Game.CLIENT_INIT_STATE.Login && !m_bFinish)
        {
            onInitFinish();
        }
    }

    bool m_bIsUpgradeViewShowed = false;
    /// <summary>
    /// Guarded, so the per-frame error switch loads the upgrade prefab only once.
    /// </summary>
    void showUpgradeView()
    {
        if (m_bIsUpgradeViewShowed)
        {
            return;
        }

        GameObject goUpgradeView = VALSANEX.ResourceMgr.SyncLoadResource("ForceBuildIn/UI_Upgrade_View", true);
        goUpgradeView.GetComponent<UIUpgradeView>().SetLabel(GetLocalString("ConfirmUpgrade"));
        m_bIsUpgradeViewShowed = true;
    }

    /// <summary>
    /// Only for the m_bIsYingyongbao channels. SDK login state decides which root is visible: the
    /// normal login root after SDK login, otherwise the alternate root, which is held back while
    /// the announcement is open.
    /// </summary>
    void updateYingyongbao()
    {
        if (m_bIsYingyongbao)
        {
            if (Game.Instance().GetSdk().IsLogined())
            {
                if (m_kYingyongbaoRoot.activeSelf)
                {
                    m_kYingyongbaoRoot.SetActive(false);
                }
                if (!m_kLoginRoot.activeSelf)
                {
                    m_kLoginRoot.SetActive(true);
                }
                // On this path the pending agreement opens only after the SDK reports a login.
                if (m_bNeedShowUserAgreement)
                {
                    OnClickUserAgreement(m_kBtnUserAgreement);
                    m_bNeedShowUserAgreement = false;
                }
            }
            else
            {
                if (!m_kYingyongbaoRoot.activeSelf && m_kAnnouncement != null && !m_kAnnouncement.activeSelf)
                {
                    m_kYingyongbaoRoot.SetActive(true);
                }
                if (m_kLoginRoot.activeSelf)
                {
                    m_kLoginRoot.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// OnLogin sets IsAutoLogin. Once the SDK reports a login, the flag is cleared before Login is
    /// called, so this fires only once per set.
    /// </summary>
    void updateLogin()
    {
        if (SYSLogin.Instance().IsAutoLogin)
        {
            if (Game.Instance().GetSdk().IsLogined())
            {
                SYSLogin.Instance().IsAutoLogin = false;
                SYSLogin.Instance().Login(0, true);
            }
        }
    }

    /// <summary>
    /// 定时检测cmm状态
    /// </summary>
    System.Collections.IEnumerator checkCmmState()
    {
        // Only checks while in scene "00Login", after the game has initialized, when the selected
        // connection's state is 2 and the dialog has not yet been shown.
        while (true)
        {
            yield return new WaitForSeconds(30);
            if (Game.Instance().IsInitialized && Game.Instance().GetCurScene() == "00Login" && !isCmmOpenDialogShowed && SYSServerSystem.Instance().GetConnectionInfo().state == 2)
            {
                Debug.Log("check cmm state url: " + Game.Instance().Data.GetUrl("cmm_state_url"));
                using (VALSANEX.HttpDownloader hd = new VALSANEX.HttpDownloader())
                {
                    // The download is awaited inside the using block, so the downloader is
                    // disposed after the response is handled.
                    yield return hd.Download(Game.Instance().Data.GetUrl("cmm_state_url"));
                    if (hd.IsDone && hd.GetDataAsText() != string.Empty)
                    {
                        JsonData json = JsonMapper.ToObject(hd.GetDataAsText());

                        // The response's "state" field is read as an int. Any value other than 2
                        // opens a dialog whose confirm reloads the login scene; the flag stops
                        // repeats.
                        int cmmStatus = (int)json["state"];
                        if (cmmStatus != 2)
                        {
                            //cmm的开关为开（请确认是否开启）
                            ShowMsgBox(GetLocalString("CmmOpen"), true, GetLocalString("Confirm"), OnClickReloadScene);
                            ShowAnnoucement(false);
                            ShowSelectServers(false);
                            isCmmOpenDialogShowed = true;
                        }
                    }
                }

            }
        }

    }

    /// <summary>
    /// 初始化结束
    /// </summary>
    void onInitFinish()
    {
        // Switches to login mode. It hides the progress bar, shows the login, server and
        // announcement buttons and picks the initially selected server.
        m_bFinish = true;
        m_kLabInitInfo.text = string.Empty;
        ConnectionInfo connInfo = SYSServerSystem.Instance().GetConnectionInfo();
        // A connection state of 2 is passed back to ResetServerState unchanged.
        if (connInfo.state == 2)
        {
            SYSServerSystem.Instance().ResetServerState(2);
        }
        
        m_kSliderLoading.gameObject.SetActive(false);
        m_kLabInitInfo.text = string.Empty;

        m_kBtnLogin.SetActive(true);
        m_kBtnSelectServer.SetActive(true);
		m_kBtnAnnouncement.SetActive(true);
        m_kBtnAnnouncement2.SetActive(true);
        InitSelectedServer();

        bool showUserAgreement = true;
        // A nonzero "hide_user_agreement" in the ini "login" section hides the agreement row and
        // cancels the pending auto-open.
        int r = UT_IniConfigSystem.Instance().GetIntValue("login", "hide_user_agreement", 0);
        if (r != 0)
        {
            showUserAgreement = false;
            m_bNeedShowUserAgreement = false;
        }
        m_kRootUserAgreement.SetActive(showUserAgreement);

        m_bFinish = true;
        // Both roots are hidden here; on the next frame updateYingyongbao shows the right one for
        // the SDK login state.
        if (m_bIsYingyongbao)
        {
            m_kYingyongbaoRoot.SetActive(false);
            m_kLoginRoot.SetActive(false);
            m_kLogoff.SetActive(true);
        }
    }

    void InitSelectedServer()
    {
        // Uses the saved server ID first, then the default server. If neither is found, the label
        // shows a placeholder and SelectServerID is left unchanged.
        int serverID = ConfigSystem.Instance().GetInt(ConfigSystem.ConfigType.Account_GameServerID);
        OneServerInfo info = SYSServerSystem.Instance().GetServerInfo(serverID);

        if (info == null)
            info = SYSServerSystem.Instance().GetServerInfo(SYSServerSystem.Instance().DefaultServerId);

        if (info != null)
        {
            m_kLabSelectServerName.text = info.name;
            SYSServerSystem.Instance().SelectServerID = info.id;
        }
        else
        {
            m_kLabSelectServerName.text = GetLocalString("SelectServer");
        }
    }


    bool _CheckCanLogin()
    {
        // Checks run in order and stop at the first failure: game initialized, connection state
        // not 2, agreement toggle checked, and the selected server's state not 2 unless on LAN.
        // Each failure after the first shows a dialog.
        if(!Game.Instance().IsInitialized){
            return false;
        }

        if (SYSServerSystem.Instance().GetConnectionInfo().state == 2)
        {
            ShowMsgBox(GetLocalString("ServerMantainance"), true, GetLocalString("Confirm"), onClickConfirm);
            return false;
        }

        if (!m_kToggleUserAgreement.value)
        {
            ShowMsgBox(GetLocalString("NeedUserAgreement"), true, GetLocalString("Confirm"), onClickConfirm);
            return false;
        }

        m_fLastLoginTime = Time.time;
        OneServerInfo info = SYSServerSystem.Instance().GetServerInfo(SYSServerSystem.Instance().SelectServerID);
        if (info != null && info.state == 2 && !SYSServerSystem.Instance().BeConnectLan)
        {
            ShowMsgBox(GetLocalString("ServerMantainance"), true, GetLocalString("Confirm"), onClickConfirm);
            return false;
        }

        return true;
    }
    /// <summary>
    /// 登录
    /// </summary>
    void OnLogin(GameObject go)
    {
        // Login handler for the main button. It runs the same checks as the alternative SDK login
        // buttons before doing anything.
        Debug.Log("OnLogin Click");
        if (!_CheckCanLogin()){
            return;
        }
        //1次登录只能访问一次php，防呆处理
        StartCoroutine(DisableBtnLogin());
        SYSLogin.Instance().IsAutoLogin = true;
        SYSLogin.Instance().Login(0, true);
        // Resetting this makes DisplayWaitingUI restart the spinner coroutine on the next frame if
        // a login request is pending.
        m_bIsDisplayingWaitingUI = false;
    }

    bool m_bIsDisplayingWaitingUI = false;

    /// <summary>
    /// Works on changes of SYSLogin.IsAskingForLogin. When a request starts it restarts
    /// WaitForLogin; when it ends it stops the coroutine and hides the spinner.
    /// </summary>
    void DisplayWaitingUI()
    {
        // start login
        if (!m_bIsDisplayingWaitingUI && SYSLogin.Instance().IsAskingForLogin)
        {
            if (m_kWaitCoroutine != null)
            {
                StopCoroutine(m_kWaitCoroutine);
            }
            m_kWaitCoroutine = StartCoroutine(WaitForLogin());
            m_bIsDisplayingWaitingUI = true;
        }
        // stop login
        if (m_bIsDisplayingWaitingUI && !SYSLogin.Instance().IsAskingForLogin)
        {
            if (m_kWaitCoroutine != null)
            {
                StopCoroutine(m_kWaitCoroutine);
            }
            m_kFxCircle.SetActive(false);
            m_bIsDisplayingWaitingUI = false;
        }
    }

    void OnClickServerList(GameObject go)
    {
        // Toggles the panel: it opens when the panel is missing or inactive and closes otherwise.
        _SetShowServerList(m_kSelectServer == null || !m_kSelectServer.activeSelf);
    }

    void _SetShowServerList(bool bShow)
    {
        m_bShowServerList = bShow;
        ShowSelectServers(bShow);
    }

    void OnClickBtnAnnouncement(GameObject go)
    {

        // Hides the login button and the alternate root while the announcement is open. Update
        // shows the login button again after it closes.
        ShowAnnoucement(true);
        m_kBtnLogin.SetActive(false);
        m_kYingyongbaoRoot.SetActive(false);
    }

    void onClickConfirmToDownload(GameObject go)
    {
        // Clearing IsAskingToConfirmDownload stops the prompt from being rebuilt, and HideMsgBox
        // lets _UpdateProccess run again.
        Game.Instance().GetInitializer().IsAskingToConfirmDownload = false;
        HideMsgBox();
        ShowMiniGame();
    }

    GameObject m_kGoMiniGameMsgBox = null;
    bool _miniGameShowed = false;

    /// <summary>
    /// Shows the mini-game box at most once per view, and only when the server flag allows it. The
    /// prefab is loaded on first use and reactivated otherwise.
    /// </summary>
    void ShowMiniGame()
    {
        if (_miniGameShowed)
        {
            return;
        }

        if( SYSServerSystem.Instance().GetMiniGameFlag() )
        {
            if (m_kGoMiniGameMsgBox == null)
            {
                m_kGoMiniGameMsgBox = VALSANEX.ResourceMgr.SyncLoadResource(Path.Combine("ForceBuildIn", "UI_Neurosism_MessageBox"), true);
                m_kGoMiniGameMsgBox.GetComponent<NeurosismMessageBox>().SetLabelName(GetLocalString("Confirm"));
            }
            else
            {
                m_kGoMiniGameMsgBox.SetActive(true);
            }
            _miniGameShowed = true;
        }
    }

    void onClickConfirmToUpgrade(GameObject go)
    {
        Game.Instance().RequestUpdateGame();
    }

    void onClickConfirmToInitAgain(GameObject go)
    {
        // Retry path: resets the resource URL, clears the error so the switch stops firing, hides
        // the dialog and requests server info again.
        Game.Instance().ResetResourceUrl();
        Game.Instance().GetInitializer().ErrorState = VALSANEX.Game.CLIENT_INIT_ERROR_STATE.None;
        HideMsgBox();
        Game.Instance().UpdateServerInfoAgain();
    }

    void onClickConfirm(GameObject go)
    {
        // Generic dismiss: clears any init error so the error switch does not reopen the dialog on
        // the next frame.
        Game.Instance().GetInitializer().ErrorState = VALSANEX.Game.CLIENT_INIT_ERROR_STATE.None;
        HideMsgBox();
    }

    void onClickQuit(GameObject go)
    {
        Application.Quit();
    }

    void OnClickQQLogin(GameObject go)
    {
        if (!_CheckCanLogin())
            return;
        // Calls the SDK's LoginAlternative extension with the channel string shown; this path does
        // not set IsAutoLogin.
        Game.Instance().GetSdk().CallSdkMethod(SdkExtensionMethod.LoginAlternative.ToString(), new object[] { "qq" });
    }
    void OnClickWeiXinLogin(GameObject go)
    {
        if (!_CheckCanLogin())
            return;
        Game.Instance().GetSdk().CallSdkMethod(SdkExtensionMethod.LoginAlternative.ToString(), new object[] { "wx" });
    }
    void OnClickLogoff(GameObject go)
    {
        Game.Instance().GetSdk().Logout();
    }

    void OnClickReloadScene(GameObject go)
    {
        // Reloads the login scene. The dialog opened by checkCmmState uses this as its confirm
        // action.
        Game.Instance().LoadScene("00Login", true);
    }

    Dictionary<string, string> m_kConstStrings = new Dictionary<string, string>();
    void InitLocalStrings()
    {
        // Parses "key|value" lines from the resource named by the current language. Empty lines
        // and lines without '|' are skipped, the first occurrence of a key wins, and extra fields
        // are dropped: "A|B|C" maps A to B.
        m_kConstStrings.Clear();
        string data = VALSANEX.ResourceMgr.SyncLoadText("ForceBuildIn/Strings_" + Game.Instance().Data.GetCurrentLanguage(true));
        if (!string.IsNullOrEmpty(data))
        {
            StringReader reader = new StringReader(data);
            string str;
            char tag = new char();
            tag = '|';
            char[] tags = { tag };
            while ((str = reader.ReadLine()) != null)
            {
                if (string.IsNullOrEmpty(str)) { continue; }
                string[] strs = str.Split(tags);
                if (strs.Length < 2) { continue; }
                if (!m_kConstStrings.ContainsKey(strs[0]))
                {
                    m_kConstStrings.Add(strs[0], strs[1]);
                }
            }
        }
    }

    /// <summary>
    /// 取LocalString,转换换行符
    /// </summary>
    public string GetLocalString(string key)
    {
        // Turns the two-character sequence backslash-n in stored text into a real newline. Missing
        // keys return "N/A", which Start's notice loop uses as its stop marker.
        if (m_kConstStrings != null && m_kConstStrings.ContainsKey(key))
        {
            return m_kConstStrings[key].Replace("\\n", "\n");
        }
        return "N/A";
    }

    void OnConnectToLan()
    {
        // Loads the command prefab only when connected to LAN and no instance is referenced yet.
        if (m_kCommandObj == null && SYSServerSystem.Instance().BeConnectLan)
        {
            m_kCommandObj = VALSANEX.ResourceMgr.SyncLoadResource("ForceBuildIn/UI_Command_Prefab", true);
        }
    }

    // 在进入游戏按钮登录会进行多次帐号登录,暂时处理一下
    IEnumerator DisableBtnLogin()
    {
        var _btn_tex = m_kBtnLogin.GetComponent<UITexture>();
        var _btn_collider = m_kBtnLogin.GetComponent<BoxCollider>();
        // If the button lacks either component, nothing is disabled and the coroutine ends at
        // once.
        if (_btn_tex != null && _btn_collider != null)
        {
            _btn_collider.enabled = false;
            yield return new WaitForSeconds(2);
            _btn_collider.enabled = true;
        }
    }

    IEnumerator WaitForLogin()
    {
        // The spinner appears only if no dialog is open and no update notification has arrived
        // within 0.4 seconds. It waits up to 5 more seconds. If it times out with no dialog and no
        // notification, it shows the connection-failure dialog.
        int stamp = m_iNotifyUpdateUABTimes;
        yield return new WaitForSeconds(0.4f);
        if (m_kMsgBox.activeSelf || stamp != m_iNotifyUpdateUABTimes)
        {
            yield break;
        }
        m_kFxCircle.SetActive(true);
        float cur_time = Time.time;
        while (Time.time - cur_time < 5f && !m_kMsgBox.activeSelf && stamp == m_iNotifyUpdateUABTimes)
        {
            yield return null;
        }
        m_kFxCircle.SetActive(false);
        if (stamp == m_iNotifyUpdateUABTimes && !m_kMsgBox.activeSelf)
        {
            // connect failed, display msg box
            ShowMsgBox(GetLocalString("ConnectServerFail"), true, GetLocalString("Confirm"), HideMsgBox);
        }
    }

    /// <summary>
    /// Adapter with the button-handler signature so HideMsgBox can be assigned as a dialog
    /// delegate.
    /// </summary>
    void HideMsgBox(GameObject go)
    {
        HideMsgBox();
    }

    void ShowMsgBox(string strContent, bool bConfirm = false, string strConfirm = "", UIEventListener.VoidDelegate confirmDelegate = null, bool bCancel = false, string strCancel = "", UIEventListener.VoidDelegate cancelDelegate = null)
    {
        // Marks the dialog as open, which pauses _UpdateProccess until HideMsgBox.
        m_bMsgBoxHasShow = true;
        m_kLabMsgBox.text = strContent;
        if (bConfirm)
        {
            m_kLblConfirm.text = strConfirm;
            // Assigning, not adding, replaces any handler left from an earlier dialog, so each
            // click runs only the current delegate.
            UIEventListener.Get(m_kBtnConfirm).onClick = confirmDelegate;
        }
        m_kBtnConfirm.SetActive(bConfirm);
        if (bCancel)
        {
            m_kBtnConfirm.transform.localPosition = new Vector3(100, -60, 0);
            m_kLblCancel.text = strCancel;
            UIEventListener.Get(m_kBtnCancel).onClick = cancelDelegate;
        }
        // Confirm sits at x=100 when a cancel button is shown, otherwise it is centred at x=0.
        m_kBtnConfirm.transform.localPosition = new Vector3((bCancel) ? 100 : 0, -60, 0);
        m_kBtnCancel.SetActive(bCancel);

        // The upgrade reward row is shown while the error state is IgnoreableVersionForUpgrade.
        // This method never hides it.
        if ((int)Game.Instance().GetInitializer().ErrorState == (int)VALSANEX.Game.CLIENT_INIT_ERROR_STATE.IgnoreableVersionForUpgrade)
        {
            m_kLabUpgradeRewardNum.text = GetLocalString("VersionUpgradeReward");
            m_kUpgradeReward.SetActive(true);
        }

        m_kMsgBox.SetActive(true);
    }

    /// <summary>
    /// Clears the pause flag and hides the dialog. The handlers stay attached until the next
    /// ShowMsgBox.
    /// </summary>
    void HideMsgBox()
    {
        m_bMsgBoxHasShow = false;
        m_kMsgBox.SetActive(false);
    }


    /// <summary>
    /// Loads the announcement prefab on first show and fills its default title and content. Hiding
    /// only deactivates it; Reload destroys it.
    /// </summary>
    public void ShowAnnoucement(bool show)
    {
        if (show)
        {
            if (m_kAnnouncement == null)
            {
                m_kAnnouncement = VALSANEX.ResourceMgr.SyncLoadResource("ForceBuildIn/UI_Announcement", true);
                var announcementComponent = m_kAnnouncement.GetComponent<UIAnnouncement>();
                announcementComponent.SetDefaultContent(GetLocalString("AnnoucementTitle"), GetLocalString("AnnoucementDefaultContent"));
            }
            m_kAnnouncement.SetActive(true);
        }
        else
        {
            if (m_kAnnouncement != null)
            {
                m_kAnnouncement.SetActive(false);
            }
        }
        m_bAnnouncement = show;
    }

    /// <summary>
    /// Loads the server list prefab lazily. Hiding keeps the instance for reuse until Reload
    /// destroys it.
    /// </summary>
    public void ShowSelectServers(bool show)
    {
        if (show)
        {
            if (m_kSelectServer == null)
            {
                m_kSelectServer = VALSANEX.ResourceMgr.SyncLoadResource("UI/Prefab/UI_Select_Server", true);
            }
            m_kSelectServer.SetActive(true);
            
        }
        else
        {
            if (m_kSelectServer != null)
            {
                m_kSelectServer.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Handles MN_SELECT_SERVER. If the new ID has no info, it falls back to the saved or default
    /// server through InitSelectedServer.
    /// </summary>
    void OnSelectServer()
    {
        int serverID = SYSServerSystem.Instance().SelectServerID;
        OneServerInfo info = SYSServerSystem.Instance().GetServerInfo(serverID);

        if (info != null) m_kLabSelectServerName.text = info.name;
        else InitSelectedServer();
    }

    void OnServerNotifyUpdateUAB()
    {
        // Each notification makes a running WaitForLogin stop without showing its timeout dialog.
        m_iNotifyUpdateUABTimes++;
    }

    void ReloadUI()
    {
        // Runs after server info is parsed. It reloads the string table and then relabels the
        // buttons from it.
        InitLocalStrings();
        m_kLblAnnoucement1.text = GetLocalString("Annoucement");
        m_kLblAnnoucement2.text = GetLocalString("Annoucement");
        m_kLblEnter.text = GetLocalString("EnterGame");
        m_kLblLogoff.text = GetLocalString("LogOff");
        m_kLblUserAgreement.text = GetLocalString("UserAgreement");
        m_kBtnAnnouncement.SetActive(true);
    }

    /// <summary>
    /// Resets the view to its pre-init state. It reloads strings, destroys the lazily loaded
    /// panels, stops the wait coroutine, hides the buttons and clears the progress and version
    /// flags so _UpdateProccess starts over.
    /// </summary>
    void Reload()
    {
        InitLocalStrings();
        m_kMsgBox.SetActive(false);
        if (m_kSelectServer != null)
        {
            Destroy(m_kSelectServer);
            m_kSelectServer = null;
        }
        if (m_kAnnouncement != null)
        {
            Destroy(m_kAnnouncement);
            m_kAnnouncement = null;
        }
        if (m_kUserAgreement != null)
        {
            Destroy(m_kUserAgreement);
            m_kUserAgreement = null;
        }
        if (m_kWaitCoroutine != null)
        {
            StopCoroutine(m_kWaitCoroutine);
            m_kWaitCoroutine = null;
        }

        m_kBtnSelectServer.SetActive(false);
        m_kBtnLogin.SetActive(false);
        m_kLogoff.SetActive(false);
        m_kBtnAnnouncement.SetActive(false);
        m_kBtnAnnouncement2.SetActive(false);
        m_kSliderLoading.gameObject.SetActive(false);
        m_kSliderLoading.value = 0;
        m_bIsProgressBarShowed = false;
        m_kRootUserAgreement.SetActive(false);

        String codeVersion = Game.Instance().Data.BuildInVersion.ToString();
        String resVersion = string.Empty;
        m_kLblPkgVer.text = resVersion;

        m_kLabInitInfo.text = string.Empty;

        m_kLblConfirm.text = GetLocalString("Confirm");

        m_bAnnouncement = false;
        // With the state set to None, the next frame treats the initializer's current state as a
        // change and rewrites the status label.
        m_nInitState = VALSANEX.Game.CLIENT_INIT_STATE.None;
        m_iCurProgress = 0.0f;
        m_iTarProgress = 0.0f;

        m_bFinish = false;
        m_bIsVersionDisplayed = false;
        m_bIsAutoAnnoucementShowed = false;

        // Asks the LAN command prefab to remove its debug panel; the prefab object itself is kept.
        if (m_kCommandObj != null)
        {
            CommandHelper _commandHelper = m_kCommandObj.GetComponent<CommandHelper>();
            if (_commandHelper != null)
            {
                _commandHelper.DestroyDebugPanel();
            }
            else
            {
                Debug.LogError("_commandHelper not exist");
            }
        }
    }

    void OnClickUserAgreement(GameObject go)
    {
        // Loads the agreement prefab on first open. Reload destroys it and Escape hides it.
        if (m_kUserAgreement == null)
        {
            m_kUserAgreement = VALSANEX.ResourceMgr.SyncLoadResource("UI/Prefab/UI_UserAgreements", true);
        }
        m_kUserAgreement.SetActive(true);
    }

    void OnUserAgreementChange()
    {

        // Greys every widget under the login button while the agreement toggle is unchecked.
        // _CheckCanLogin separately blocks login in that state.
        bool greyed = !m_kToggleUserAgreement.value;
        UIWidget[] components = m_kBtnLogin.GetComponentsInChildren<UIWidget>();
        if (components != null)
        {
            for (int i = 0; i < components.Length; i++)
            {
                components[i].Greyed = greyed;
            }
        }
    }

    void OnPhpResponseErr(int state)
    {
        // Login failure codes 8, 7 and 10 each map to their own message; any other code shows
        // nothing.
        if (state == 8)
        {
            ShowMsgBox(GetLocalString("LoginFailServerFull"), true, GetLocalString("Confirm"), HideMsgBox);
        }
        else if (state == 7)
        {
            ShowMsgBox(GetLocalString("LoginFailManyAccount"), true, GetLocalString("Confirm"), HideMsgBox);
        }
        else if (state == 10)
        {
            ShowMsgBox(GetLocalString("ServerMantainance"), true, GetLocalString("Confirm"), HideMsgBox);
        }
    }
}
