/*
 * Drives the client's game-server login. Once the platform SDK reports a signed-in user, it posts
 * the SDK identity and chosen server to the login URL over HTTP and checks the JSON reply. On
 * success it opens a socket to the host held by SYSServerSystem and sends an N_ENTER_GAME message.
 * Login is the entry point: sendLoginHttpReq runs as a coroutine and passes the body to
 * parseLoginResp, which calls enterServer, whose connect callback reaches onConnect and then
 * sendEnterGame. The last good reply is cached in loginInfo, so a later Login with bDoAllSteps
 * false can reconnect without another HTTP round trip.
 */
using System;
using System.Text;
using System.Collections;
using UnityEngine;
using VALSANEX;
using LitJson;
using pp2;
using VALSANEX.Game;

public class SYSLogin : Singleton<SYSLogin>
{
    /// <summary>
    /// Set true when Login starts a request; in this class it is cleared only when a reply carries
    /// a forbid flag.
    /// </summary>
    public bool IsAskingForLogin = false;
    public int m_nLoginType;
    /// <summary>
    /// Recorded each time Login has to show the SDK login view.
    /// </summary>
    public DateTime LoginBeginTime = DateTime.Now;
    /// <summary>
    /// Only ever written here by Login, which sets it to false.
    /// </summary>
    public bool IsAutoLogin = false;

    public enum LoginResponseState
    {
        STATE_GOOD = 1,
        STATE_NO_PARAM = 2,
        STATE_ERR_PARAM = 3,
        STATE_ERR_SESSION = 4,
        STATE_ERR_SIGN = 5,
        STATE_ERR_TOO_MANY_ACCOUNT = 7,  // 一个手机号或者payment采集到的账户数量太多
        STATE_ERR_SERVER_FULL = 8,
        STATE_ERR_FORBID = 9,
        STATE_ERR_MAINTAINING = 10
    }

    /// <summary>
    /// Incremented for each HTTP request; a reply is applied only if its captured value still
    /// equals this, so when requests overlap only the newest one is processed.
    /// </summary>
    private ulong reqSequence;
    /// <summary>
    /// Null until the first good reply; while it is null, Login with bDoAllSteps false logs an
    /// error instead of reconnecting.
    /// </summary>
    private LastLoginInfo loginInfo;
    /// <summary>
    /// Filled from the reply's pid and sent both as a plain field and inside the hashed jsonParam
    /// of N_ENTER_GAME.
    /// </summary>
    private int playerId;

    public SYSLogin()
    {
    }

    /// <summary>
    /// Holds what the last good reply returned, enough to call enterServer again; time is
    /// overwritten with UTC on each success.
    /// </summary>
    class LastLoginInfo
    {
        public string uid;
        public int svrId;
        public int logicSvrId;
        public string key;
        public string p_id;
        public DateTime time;

        public LastLoginInfo()
        {
            uid = string.Empty;
            key = string.Empty;
            p_id = string.Empty;
            svrId = 0;
            logicSvrId = 0;
            time = DateTime.Now;
        }
    }

    private IEnumerator sendLoginHttpReq()
    {
        int channelId = Game.Instance().GetSdk().Data.ChannelType;
        string uid = Game.Instance().GetSdk().Data.SdkUId;
        string sessionId = Game.Instance().GetSdk().Data.SdkSessionId;
        // The mac sent here is whatever the previous good reply stored under Account_MacID, so the
        // server-issued value is sent back on the next login.
        string mac = Singleton<ConfigSystem>.Instance().GetString(ConfigSystem.ConfigType.Account_MacID);
        int serverId = Singleton<SYSServerSystem>.Instance().SelectServerID;

        // Persisting the chosen server here makes it the DefaultServerId that SYSServerSystem
        // reads back from config when it is constructed.
        Singleton<ConfigSystem>.Instance().SetInt(ConfigSystem.ConfigType.Account_GameServerID, serverId);

        JsonData post_config = new JsonData();

        post_config["p_type"] = channelId;
        post_config["p_id"] = uid;
        post_config["s_id"] = sessionId;
        post_config["mac"] = mac;
        post_config["server_id"] = serverId;
        post_config["player_id"] = Game.Instance().DebugPlayerId;

        // additional verify info here
        post_config["sign"] = "";
        post_config["device_id"] = DataSDK.LocalId;
        post_config["run_mode"] = Game.Instance().Data.RuntimeEnvironment;

        Debug.Log(string.Format("sendLoginHttpReq: p_type={0}, p_id={1}, server_id={2}", channelId, uid, serverId));

        byte[] postData = Encoding.UTF8.GetBytes(post_config.ToJson());
        using (HttpDownloader hd = new HttpDownloader())
        {
            // The sequence is taken before the yield, so a Login that starts another request
            // during this download makes this reply stale.
            ulong seq = ++reqSequence;

            yield return hd.Download(Game.Instance().Data.LoginUrl, postData);

            // A download that is not done or returns empty text is dropped with no broadcast,
            // leaving IsAskingForLogin as it was.
            if (hd.IsDone && hd.GetDataAsText() != string.Empty)
                parseLoginResp(hd.GetDataAsText(), uid, seq);
        }
    }
    
    private void parseLoginResp(string response, string uid, ulong seq)
    {
        // Stale replies are ignored: either a newer request was issued or the SDK user changed
        // while this one was in flight.
        if (reqSequence != seq || uid != Game.Instance().GetSdk().Data.SdkUId)
        {
            return;
        }
        // The raw body is stored before any check, so banned or failed replies are saved too.
        PlayerPrefs.SetString("login_info", response);
        // Parsing and the casts below are not wrapped in a try, so any exception they raise ends
        // processing before enterServer is reached.
        JsonData json = JsonMapper.ToObject(response);
        // The forbid flag is checked ahead of state, so a banned account gets the ban message box
        // and no login-fail broadcast whatever its state.
        int forbidFlag = (int) json["forbid_flag"];
        if (forbidFlag > 0)
        {
            string endTime = (string) json["forbid_end_time"];

            Singleton<ScriptMgr>.Instance().CallLua("show_banned_messagebox", endTime);
            IsAskingForLogin = false;
            return;
        }

        int state = (int)json["state"];
        if (state == (int)LoginResponseState.STATE_ERR_MAINTAINING)
        {
            // Sets the shared connection state to 2, which makes later Login calls return at once
            // unless BeConnectLan is set.
            Singleton<SYSServerSystem>.Instance().GetConnectionInfo().SetState(2);
            MessageHelper.Broadcast(MessageName.MN_NOTIFY_LOGIN_FAIL, state);

            Debug.LogError("Login Failed, remote server return error code: " + state);
            return;
        }
        
        if(state == (int)LoginResponseState.STATE_ERR_SESSION)
        {
            // A session error logs the SDK user out instead of broadcasting a failure.
            Game.Instance().OnUserLogout();
            return;
        }

        if (state == (int) LoginResponseState.STATE_ERR_SERVER_FULL ||
            state == (int) LoginResponseState.STATE_ERR_FORBID)
        {
            MessageHelper.Broadcast(MessageName.MN_NOTIFY_LOGIN_FAIL, state);

            Debug.LogError("Login Failed, remote server return error code: " + state);
            return;
        }

        // Every remaining non-good state, including STATE_ERR_TOO_MANY_ACCOUNT, takes the same
        // broadcast-and-log path as the cases above.
        if (state != (int)LoginResponseState.STATE_GOOD)
        {
            MessageHelper.Broadcast(MessageName.MN_NOTIFY_LOGIN_FAIL, state);

            Debug.LogError("Login Failed, remote server return error code: " + state);
            return;
        }
        if (loginInfo == null)
            loginInfo = new LastLoginInfo();
        loginInfo.uid = Game.Instance().GetSdk().Data.SdkUId;
        loginInfo.key = (string)json["key"];
        loginInfo.svrId = (int)json["server_id"];
        loginInfo.logicSvrId = (int)json["logic_server_id"];
        loginInfo.time = System.DateTime.UtcNow;

        loginInfo.p_id = (string)json["p_id"];
        
        Game.Instance().m_iUID = (int)json["uid"];
        playerId = (int)json["pid"];

        Singleton<ConfigSystem>.Instance().SetInt(ConfigSystem.ConfigType.Account_PID, playerId);
        Singleton<ConfigSystem>.Instance().SetString(ConfigSystem.ConfigType.Account_MacID, (string)json["mac"]);

        Debug.Log(string.Format("login success!!!  uid = {0}, playerId = {1}", Game.Instance().m_iUID, playerId));

        WrappedDataSDK.EnterGame();
        // Server ids above 100000000 are divided by 100 before use, e.g. 100000500 becomes
        // 1000005; smaller ids pass unchanged. Login applies the same rule to the cached info.
        if (loginInfo.svrId > 100000000)
        {
            enterServer(loginInfo.svrId / 100, loginInfo.logicSvrId, loginInfo.key, loginInfo.p_id);
        }
        else
        {
            enterServer(loginInfo.svrId, loginInfo.logicSvrId, loginInfo.key, loginInfo.p_id);
        }
    }

    private void sendEnterGame(int svrId, int logicSvrId, string key, string p_id)
    {
        NEnterGame info = new NEnterGame();
        info.uid = Game.Instance().m_iUID;
        info.playerid = playerId;
        info.bDebug = 0;
        info.serverid = svrId;
        info.logic_serverid = logicSvrId;
        Debug.Log(string.Format("sendEnterGame {0} {1} {2}", svrId, logicSvrId, "***"));
        
        // accountID is the combined channel number from get_new_channel_type, a colon, then p_id,
        // e.g. main 3, sub 7 and p_id abc give 30007:abc.
        info.accountID = get_new_channel_type() + ":" + p_id;
        Debug.Log("sendEnterGame accountID:" + info.accountID);

        // The hash input is uid, playerId and key joined with no separator; uid 12, playerId 345
        // and key xy give "12345xy".
        string strParam = info.uid.ToString() + playerId.ToString() + key;
        string md5 = Md5Sum.Calc(strParam);
        info.jsonParam = md5;

        JsonData json = new JsonData();
        json["IP"] = Game.Instance().GetSdk().Data.SdkIpv4;
        json["UName"] = Game.Instance().GetSdk().Data.SdkUname;
        // LoginType carries the nType most recently passed to Login.
        json["LoginType"] = m_nLoginType;
        info.playerInfo = json.ToJson();

        info.uabVersion = Game.Instance().GetUabVersion();
        Singleton<NetworkSystem>.Instance().SendPb(ProtocolType.N_ENTER_GAME, info);

        Debug.Log(string.Format("send N_ENTER_GAME, uid = {0}, playerId = {1}, key = {2}, md5 = {3}, ver = {4}",
           Game.Instance().m_iUID, playerId, "***", "***", info.uabVersion));
    }

    private void enterServer(int svrId, int logicSvrId, string key, string p_id)
    {
        // Any existing connection is dropped first, so the enter message goes over a fresh
        // connection.
        if(Singleton<NetworkSystem>.Instance().Connected)
        {
            Singleton<NetworkSystem>.Instance().Disconnect();
        }
        // Host and port come from the shared ConnectionInfo filled by ParseServerInfo, not from
        // the ids in the login reply; those ids only travel inside N_ENTER_GAME.
        var connInfo = Singleton<SYSServerSystem>.Instance().GetConnectionInfo();

        Debug.Log(string.Format("ConnectServer {0}|port:{1}", connInfo.host, connInfo.port));
        Singleton<NetworkSystem>.Instance().ConnectServer(connInfo.host, connInfo.port, 
            () => { onConnect(svrId, logicSvrId, key, p_id); });
    }

    private void onConnect(int svrId, int logicSvrId, string key, string p_id)
    {
        // Connected is checked again in the callback; if it is false nothing is sent and no
        // failure is broadcast.
        if (Singleton<NetworkSystem>.Instance().Connected)
            sendEnterGame(svrId, logicSvrId, key, p_id);
    }

    public void Login(int nType, bool bDoAllSteps = true)
    {
        Debug.Log("request login, type:" + nType + "|do_all_step:" + bDoAllSteps);

        var connInfo = Singleton<SYSServerSystem>.Instance().GetConnectionInfo();
        // A connection state of 2, set by ParseServerInfo or by a maintaining reply, blocks login
        // unless BeConnectLan is set.
        if (connInfo.state == 2 &&
            !Singleton<SYSServerSystem>.Instance().BeConnectLan)
        {
            return;
        }

        // Logined to sdk server
        if(Game.Instance().GetSdk().IsLogined() == false)
        {        
            LoginBeginTime = DateTime.Now;
            Game.Instance().GetSdk().ShowLoginView();            
        }
        else
        {
            IsAutoLogin = false;
            IsAskingForLogin = true;

            m_nLoginType = nType;
            // With bDoAllSteps false the HTTP request is skipped and the cached loginInfo is
            // reused to reconnect.
            if (bDoAllSteps)
            {
                Game.Instance().StartCoroutine(sendLoginHttpReq());
            }
            else
            {
                if (loginInfo == null)
                {
                    Debug.LogError("Fata Error,loginInfo is null but try enter server");
                }
                else if (loginInfo.svrId > 100000000)
                {
                    enterServer(loginInfo.svrId / 100, loginInfo.logicSvrId, loginInfo.key, loginInfo.p_id);
                }
                else
                {
                    enterServer(loginInfo.svrId, loginInfo.logicSvrId, loginInfo.key, loginInfo.p_id);
                }
            }
        }

    }

    /// <summary>
    /// Combines channel ids as main * 10000 + sub, e.g. main 3 and sub 7 give 30007; a sub id of
    /// zero or less returns main alone.
    /// </summary>
    private int get_new_channel_type()
    {
        int mainChannel = Game.Instance().GetSdk().Data.ChannelType;
        int subChannel = Game.Instance().GetSdk().CallSdkMethodReturnInt(SdkExtensionMethod.GetSubChannelId.ToString());
        
        if (subChannel <= 0)
            return mainChannel;
        return mainChannel * 10000 + subChannel;
    }
}
