/*
 * Holds the game-server list and the connection endpoint read from a JSON server-info document,
 * and copies that document's URLs and flags into Game.Instance().Data, the CDN strategy and the
 * SDK. ParseServerInfo fills the serverInfo dictionary and the one shared ConnectionInfo. SYSLogin
 * later reads that ConnectionInfo to pick the socket host and may change its state. The getters
 * look up or copy entries, and GetRealServerList pushes a connection state of 2 onto every server.
 * Logout and LogoutServer send CS_LOGOUT through NetworkSystem.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;
using VALSANEX;
using pp2;

/// <summary>
/// One entry in the game-server list, keyed by id in SYSServerSystem; ResetServerState may rewrite
/// its state later.
/// </summary>
public class OneServerInfo
{
    public int id;
    public string name;
    public int state;

    public OneServerInfo(int p1, string p2, int p3)
    {
        id = p1;
        name = p2;
        state = p3;
    }
}

/// <summary>
/// A single instance is handed out by GetConnectionInfo, so Set and SetState change what every
/// caller sees.
/// </summary>
public class ConnectionInfo
{
    public string host;
    public int port;
    public int state;

    public ConnectionInfo(){}

    public ConnectionInfo(string p1, int p2, int p3)
    {
        host = p1;
        port = p2;
        state = p3;
    }

    public void Set(string host, int port, int state)
    {
        this.host = host;
        this.port = port;
        this.state = state;
    }

    public void SetState(int state)
    {      
        this.state = state;
    }
}

public class SYSServerSystem : Singleton<SYSServerSystem>
{
    public int DefaultServerId { get; private set; }
    public int SelectServerID { get; set; }

    Dictionary<int, OneServerInfo> serverInfo;

    ConnectionInfo connInfo;

    // test
    public bool BeConnectLan;

    public SYSServerSystem()
    {  
        // Reads the server id that SYSLogin saved before its last login request, so the last
        // chosen server becomes the default after a restart, or 0 if none was saved.
        DefaultServerId = Singleton<ConfigSystem>.Instance().GetInt(ConfigSystem.ConfigType.Account_GameServerID, 0);
        SelectServerID = DefaultServerId;

        serverInfo = new Dictionary<int, OneServerInfo>();
        connInfo = new ConnectionInfo();

        Version = 0;
    }

    private void sendLogout()
    {
        CSLogout info = new CSLogout();
        info.prototype = 3;
        info.sizetooshort = 123456789;
        Singleton<NetworkSystem>.Instance().SendPb(ProtocolType.CS_LOGOUT, info);
    }
    /// <summary>
    /// Stays false unless a parse finds mini_game_flag as an integer above 0.
    /// </summary>
    private bool miniGameFlag = false;
    private int downloadLimitSize = 0; //WIFI网络下载此容量以上
    public bool ParseServerInfo(string strInfo)
    {
        // The list is cleared before parsing, so if parsing throws partway through, the list is
        // left empty or partial while the method returns false.
        serverInfo.Clear();
        Debug.Log(string.Format("ParseServerInfo: {0}", strInfo));
        var realSvrs = serverInfo;

        // If this yields null, for invalid JSON or a non-object, the first lookup inside the try
        // throws and the parse returns false.
        var dict = MiniJSON.jsonDecode(strInfo) as Hashtable;
        try
        {
            var cmmSvr = dict["CMMServer"] as Hashtable;
            var ip = cmmSvr["IP"] as string;
            var port = Convert.ToInt32(cmmSvr["Port"]);
            var state = Convert.ToInt32(cmmSvr["State"]);
            connInfo.Set(ip, port, state);

            var gameSvrList = dict["GameServer"] as ArrayList;
            foreach (var item in gameSvrList)
            {
                var single = item as Hashtable;

                int id = Convert.ToInt32(single["ID"]);
                string name = single["Name"] as string;
                int svrState = Convert.ToInt32(single["State"]);

                // A CMMServer state of 2 overrides each listed server's own state; duplicate IDs
                // keep the last entry.
                if (state == 2)
                {
                    svrState = state;
                }
                    

                var info = new OneServerInfo(id, name, svrState);
                realSvrs[id] = info;
            }

            if (dict.ContainsKey("res_url"))
            {
                string resurl = dict["res_url"] as string;
                // Splits at the last slash, e.g. "res/v1/abc" gives relative url "res/v1" and
                // stamp "abc"; a value with no slash makes Substring throw, and the whole parse
                // fails.
                int lastDashIndex = resurl.LastIndexOf('/');
                Game.Instance().Data.ResourceRelativeUrl = resurl.Substring(0, lastDashIndex);
                Game.Instance().Data.ServerStamp = resurl.Substring(lastDashIndex+1);
            }

            if (dict.ContainsKey("cdn_list"))
            {
                var cdnList = dict["cdn_list"] as ArrayList;
                string[] cdnArray = new string[cdnList.Count];
                for (int i = 0; i < cdnList.Count; i++)
                    cdnArray[i] = cdnList[i].ToString();
                CdnStrategy.SetCdn(cdnArray);
            }

            // Built even without res_url or cdn_list, from whatever relative url and CDN are
            // already set; it must follow SetCdn above to use a new list.
            Game.Instance().Data.ResourceRootUrl = CdnStrategy.GetCdn() + Game.Instance().Data.ResourceRelativeUrl;
            Game.Instance().Data.AssetBundleUrl = string.Format("{0}/{1}/", Game.Instance().Data.ResourceRootUrl, Platform.PLATFORM_NAME);
            // Hashtable returns null for a missing key, so a missing ann_url leaves only the CDN
            // prefix, and missing url keys below leave null instead of throwing.
            Game.Instance().Data.AnnouncementUrl = CdnStrategy.GetCdn() + dict["ann_url"];
            
            if (dict.ContainsKey("download_url"))
                Game.Instance().Data.InstallationUrl = dict["download_url"] as string; 
            if(dict.ContainsKey("record_url"))
                Game.Instance().Data.VideoUrl = dict["record_url"] as string;

            Game.Instance().Data.UploadUrl = dict["upload_url"] as string;
            Game.Instance().Data.SpaceUrl = dict["space_url"] as string;

            if (dict.ContainsKey("default_server_id"))
                DefaultServerId = Convert.ToInt32(dict["default_server_id"]);

            Game.Instance().Data.LoginUrl = dict["login_url"] as string;
            Game.Instance().Data.ClientLogUrl = dict["stat_url"] as string;
            Game.Instance().Data.RuntimeEnvironment = dict["run_mode"] as string;

            GameData Data = Game.Instance().Data;
            // A Review run mode forces the first supported language.
            if (Game.Instance().Data.RuntimeEnvironment == "Review")
                 Game.Instance().Data.SetCurrentLanguage(Game.Instance().Data.SupportedLanguages[0]);

            if(dict.ContainsKey("check_flag"))
                Data.CheckFlag = (dict["check_flag"] as string) == "1";

            if (dict.ContainsKey("minor_force_update"))
            {
                Debug.Log("ParseServerInfo minor_force_update:" + dict["minor_force_update"].ToString());
                int Result = 0;
                if(Int32.TryParse(dict["minor_force_update"].ToString(), out Result))
                {
                    Debug.Log("ParseServerInfo minor_force_update result=" + Result.ToString());
                    // The value is inverted: 0 gives true and any other integer gives false, while
                    // a non-integer leaves the flag unchanged.
                    Game.Instance().Data.MinorForceVersionUpdate = Result == 0 ? true : false;
                }
            }

            if (dict.ContainsKey("upgrade_view_url"))
                Game.Instance().Data.UpgradeViewUrl = CdnStrategy.GetCdn() + dict["upgrade_view_url"] as string;

            if (dict.ContainsKey("run_mode"))
                Game.Instance().GetSdk().CallSdkMethod(SdkExtensionMethod.SetEnv.ToString(), new object[] { dict["run_mode"] });

            if (dict.ContainsKey("mini_game_flag"))
            {
                int result = 0;
                if (Int32.TryParse(dict["mini_game_flag"].ToString(), out result))
                    miniGameFlag = result > 0 ;
            }
            if (dict.ContainsKey("mini_game_open_limit_size"))
            {
                int result = 0;
                if (Int32.TryParse(dict["mini_game_open_limit_size"].ToString(), out result))
                    downloadLimitSize = result;
            }

            // Every top-level entry with a string value is also registered by key through AddUrl,
            // including ones handled above; lists, tables and non-string values are skipped.
            foreach (object o in dict.Keys)
            {
                string key = o as string;
                if ( key != null )
                {
                    string value = dict[key] as string;
                    if (value != null)
                    {
                        Game.Instance().Data.AddUrl(key, value);
                    }
                }
            }

            Debug.Log(string.Format("assetbundle url: {0},\nannouncement url: {1},\nlogin url: {2},\nruntime env: {3},\ncheck flag: {4},\n",
                Game.Instance().Data.AssetBundleUrl, Game.Instance().Data.AnnouncementUrl, Game.Instance().Data.LoginUrl,
                Game.Instance().Data.RuntimeEnvironment, Game.Instance().Data.CheckFlag));

            // Counts successful parses only, since an exception skips it.
            Version++;
        }
        
        catch (Exception e)
        {
            Debug.LogError("ParseServerInfo fail, e: " + e);
            return false;
        }

        // Saving the raw text and broadcasting happen only on success; a failed parse does
        // neither.
        PlayerPrefs.SetString("server_info", strInfo);

        MessageHelper.Broadcast(MessageName.MN_PARSE_SERVER_INFO_END);
        return true;
    }


    /// <summary>
    /// Returns null for an unknown id, whereas GetServerNameByID returns an empty string.
    /// </summary>
    public OneServerInfo GetServerInfo(int id)
    {
        if(serverInfo.ContainsKey(id))
        {
            return serverInfo[id];
        }
        return null;
    }

    public string GetServerNameByID(int id)
    {
        if(serverInfo.ContainsKey(id))
        {
            return serverInfo[id].name;
        }
        return string.Empty;
    }

    public ConnectionInfo GetConnectionInfo()
    {
        return connInfo;
    }

    public bool GetMiniGameFlag()
    {
        return miniGameFlag;
    }

    public int GetDownloadLimitSize()
    {
        return downloadLimitSize;
    }

    /// <summary>
    /// Returns a new list whose elements are the stored objects, so changing their state changes
    /// the cached entries.
    /// </summary>
    public List<OneServerInfo> GetServerList()
    {
        List<OneServerInfo> ret = new List<OneServerInfo>();
        foreach(OneServerInfo v in serverInfo.Values)
        {
            ret.Add(v);
        }

        return ret;
    }

    public List<OneServerInfo> GetRealServerList()
    {
        ConnectionInfo connInfo = Singleton<SYSServerSystem>.Instance().GetConnectionInfo();
        // State 2 is written into the stored entries, so it stays for later GetServerList calls
        // until the next ParseServerInfo.
        if(connInfo.state == 2)
        {
            Singleton<SYSServerSystem>.Instance().ResetServerState(2);
        }
        
        return GetServerList();
    }

    public void ResetServerState(int state)
    {
        foreach(OneServerInfo v in serverInfo.Values)
        {
            v.state = state;
        }
    }

    public int Version { get; private set; }

    /// 登出服务器
    public void LogoutServer()
    {
        // Builds the same message as sendLogout but sends it without checking Connected, and
        // leaves the connection open.
        CSLogout info = new CSLogout();
        info.prototype = 3;
        info.sizetooshort = 123456789;
        Singleton<NetworkSystem>.Instance().SendPb(ProtocolType.CS_LOGOUT, info);
        Debug.Log("LoginOutServer");
    }

    public void Logout()
    {
        // The logout message is sent only on a live connection, but Disconnect runs either way.
        if (Singleton<NetworkSystem>.Instance().Connected)
        {
            sendLogout();
        }
        Singleton<NetworkSystem>.Instance().Disconnect();
    }
}
