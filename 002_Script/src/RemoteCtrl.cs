/*
 * A remote debugging bridge. It keeps a TCP link to a debug server whose address comes from Game
 * data, registers the device, and then polls each frame for incoming messages. Each message is
 * decoded as JSON and dispatched by type to switch setters or file-transfer handlers, then passed
 * on to a Lua handler if one is loaded. While switches allow it, Unity log output is sent back
 * over the same link. Files move over HTTP on background threads, and LoadFromDebug serves
 * downloaded files only on the same day and while the debug switch is on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using VALSANEX;
using Net;
using System.Threading;
using System.Net;
using System.IO;
using System.Collections.Specialized;
using LitJson;

public class RemoteCtrl : MonoBehaviour {

    /// <summary>
    /// Numeric message types shared with the server. Pinfo and Log have no C# handler here;
    /// incoming messages of those types reach only the Lua handler.
    /// </summary>
    private enum MsgType
    {
        Regist = 0,
        Pinfo = 1,
        Log = 2,
        DebugSwitch = 3,
        LogSwitch = 4,
        Upload = 5,
        Download = 6,
        ClearDownload = 7,
        ShowDownloads = 8,
        StackSwitch = 9,
    }

    static RemoteCtrl _inst;
    /// <summary>
    /// Set in Awake, so the last instance to awake wins.
    /// </summary>
    public static RemoteCtrl Instance
    {
        get { return _inst; }
    }

    /// <summary>
    /// Filled from the server's registration reply.
    /// </summary>
    public string Logid { get; private set; }

    /// <summary>
    /// The PlayerPrefs key holds the day tag of the most recent download request.
    /// </summary>
    const string REMOTE_DOWNLOAD_TAG_KEY = "remote_download_tag";
    /// <summary>
    /// Gates LoadFromDebug; it is off until the server turns it on.
    /// </summary>
    bool DEBUG_SWITCH = false;

    public bool unityLogSwitch = false;
    public bool luaLogSwitch = false;
    public bool stackSwitch = false;

    void Awake()
    {
        _inst = this;
        // Keeps the connection and coroutines alive across scene loads.
        DontDestroyOnLoad(this);
    }

    void Start()
    {
        // Logging is hooked first with every switch off, so nothing is forwarded until the server
        // enables it after connecting.
        startLog();
        startNet();
        startLua();
    }

    void Update()
    {
    }

    void OnApplicationQuit()
    {
        disposeNet();
    }

    //---------------------------- handle msg - -------------------- 

    void handleMsg(int msgType, byte[] msg)
    {
        string json = Encoding.UTF8.GetString(msg);
        Debug.Log(json);
        // The MiniJSON decoding yields numbers as double, which is why the switch setters cast to
        // double before comparing with 1.
        var ht = MiniJSON.jsonDecode(json) as Hashtable;
        switch ((MsgType)msgType)
        {
            case MsgType.Regist:
                onRegist(ht);
                break;
            case MsgType.LogSwitch:
                setLogSwitch(ht);
                break;
            case MsgType.DebugSwitch:
                setDebugSwitch(ht);
                break;
            case MsgType.Upload:
                onUpload(ht);
                break;
            case MsgType.Download:
                onDownload(ht);
                break;
            case MsgType.ClearDownload:
                clearDownload();
                break;
            case MsgType.ShowDownloads:
                showDownloads();
               break;
            case MsgType.StackSwitch:
                setStackSwitch(ht);
                break;
        }
        // Runs for every message type, including the ones handled above.
        luaHandleMsg(msgType, json);
    }

    /// <summary>
    /// The server's answer to regist carries all three switches plus the log id.
    /// </summary>
    void onRegist(Hashtable ht)
    {
        Logid = ht["logid"] as string;
        setLogSwitch(ht);
        setDebugSwitch(ht);
        setStackSwitch(ht);

        Debug.Log(String.Format("---------- RemoteCtrl [UniqueDeviceId] [{0}]",
                Game.Instance().GetSdk().CallSdkMethodReturnString(SdkExtensionMethod.GetUniqueDeviceId.ToString())));
    }

    void setDebugSwitch(Hashtable ht)
    {
        var on = ht["debugSwitch"];
        // A missing key turns the switch off; only the value 1 turns it on.
        if (on == null)
            DEBUG_SWITCH = false;
        else
            DEBUG_SWITCH = (double)on == 1;
    }

    void clearDownload()
    {
        // Removing the tag makes LoadFromDebug return null until a new download is requested.
        PlayerPrefs.DeleteKey(REMOTE_DOWNLOAD_TAG_KEY);
        string root = Path.Combine(Application.persistentDataPath, "debug");
        if (Directory.Exists(root))
        {
            Directory.Delete(root, true);
        }
    }

    void showDownloads()
    {
        string root = Path.Combine(Application.persistentDataPath, "debug");
        string[] files = null;
        if(Directory.Exists(root))
        {
            files = Directory.GetFiles(root, "*.*", SearchOption.AllDirectories);
        }
        if(files == null)
        {
            Debug.Log("no download file");
        }
        else
        {
            Debug.Log("------------- download files --------------");
            for (int i=0; i<files.Length; ++i)
            {
                Debug.Log(Path.GetFileName(files[i]));
            }
            Debug.Log("-------------------------------");
        }
    }

    /// <summary>
    /// Returns null unless four checks pass: the debug switch is on, the stored tag equals today's
    /// tag, the resolved path stays inside the debug folder, and the file exists. For example,
    /// "../x" resolves outside the folder and is refused.
    /// </summary>
    public byte[] LoadFromDebug(string file)
    {
        if (!DEBUG_SWITCH)
            return null;

        string now = genDownloadTag();
        string last = PlayerPrefs.GetString(REMOTE_DOWNLOAD_TAG_KEY, string.Empty);
        if (!now.Equals(last)) 
            return null;

        string filepath = Path.Combine(Application.persistentDataPath, "debug/" + file);
        if (!isInsideFolder(Path.Combine(Application.persistentDataPath, "debug"), filepath))
            return null;
        if (File.Exists(filepath))
        {
            return File.ReadAllBytes(filepath);
        }

        return null;
    }

    /// <summary>
    /// The tag is the local year, month and day joined without separators, so it changes once per
    /// calendar day.
    /// </summary>
    string genDownloadTag()
    {
        DateTime dt = DateTime.Now;
        string tag = string.Format("{0}{1}{2}", dt.Year, dt.Month, dt.Day);
        return tag;
    }

    /// <summary>
    /// The downloads run on a worker thread. A failing file is logged and the loop moves on to the
    /// next one.
    /// </summary>
    void onDownload(Hashtable ht)
    {
        string root = Path.Combine(Application.persistentDataPath, "debug");
        Debug.Log(root);
        if (!Directory.Exists(root))
            Directory.CreateDirectory(root);
        ArrayList files = ht["files"] as ArrayList;
        var thread = new Thread(()=>
        {
            for (int i = 0; i < files.Count; ++i)
            {
                try
                {
                    downloadOne(root, files[i] as string);
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex.ToString());
                }
            }
        });
        thread.Start();
        //mark download tag
        var tag = genDownloadTag();
        // The tag is stored right after the thread starts, on the main thread, before any file has
        // finished downloading.
        PlayerPrefs.SetString(REMOTE_DOWNLOAD_TAG_KEY, tag);
    }

    /// <summary>
    /// Both paths are made absolute, and the root gets exactly one trailing separator. This stops a
    /// sibling such as "debugX" from matching "debug". The comparison is ordinal, so it is
    /// case-sensitive.
    /// </summary>
    static bool isInsideFolder(string root, string path)
    {
        string fullRoot = Path.GetFullPath(root).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
        string fullPath = Path.GetFullPath(path);
        return fullPath.StartsWith(fullRoot, StringComparison.Ordinal);
    }

    /// <summary>
    /// Runs on the worker thread. Names that are empty or would escape root are logged and skipped
    /// before any request is made.
    /// </summary>
    void downloadOne(string root, string file)
    {
        if (string.IsNullOrEmpty(file) || !isInsideFolder(root, Path.Combine(root, file)))
        {
            Debug.LogError("invalid download file: " + file);
            return;
        }

        string url = "http://" + Game.Instance().Data.RemoteDebugIp + ":" + Game.Instance().Data.RemoteDebugHttpPort + "/downloads/" + file;

        HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
        HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse();
        Stream steam = response.GetResponseStream();

        byte[] bytes;
        // The whole response is buffered in memory in 4 KB reads before the file is touched, so an
        // existing file is replaced only after a full read.
        using (MemoryStream ms = new MemoryStream())
        {
            byte[] buffer = new byte[4096];
            int bytesRead;
            while ((bytesRead = steam.Read(buffer, 0, buffer.Length)) > 0)
                ms.Write(buffer, 0, bytesRead);
            steam.Close();
            bytes = ms.ToArray();
        }

        string filepath = Path.Combine(root, file);
        if (File.Exists(filepath))
            File.Delete(filepath);
        File.WriteAllBytes(filepath, bytes);
    }

    /// <summary>
    /// ".all" selects every file under persistentDataPath recursively. Any other name is resolved
    /// under that root, checked to stay inside it, and required to exist before the upload thread
    /// starts.
    /// </summary>
    void onUpload(Hashtable ht)
    {
        string root = Application.persistentDataPath;
        string dstFile = ht["file"] as string;

        string[] files;
        if (dstFile == ".all")
        {
            files = Directory.GetFiles(root, "*.*", SearchOption.AllDirectories);
        }
        else
        {
            // Backslashes are normalised to forward slashes before the containment check.
            string filepath = Path.Combine(root, dstFile).Replace('\\', '/');
            if (!isInsideFolder(root, filepath))
            {
                Debug.LogError("invalid upload file: " + dstFile);
                return;
            }
            if (!File.Exists(filepath))
            {
                Debug.LogError("file not exist: " + dstFile);
                return;
            }
            files = new string[1] { filepath };
        }

        var thread = new Thread(()=>
        {
            for (int i = 0; i < files.Length; ++i)
            {
                try
                {
                    uploadOne(files[i]);
                }
                catch (Exception ex)
                {
                    Debug.LogError(ex.ToString());
                }
            }
        });
        thread.Start();
    }

    /// <summary>
    /// Builds a multipart/form-data body in memory and posts it. The body holds a text field
    /// "fname" with a new GUID plus the file's extension, then the file itself as "Filedata" under
    /// its real name, closed by the boundary followed by "--".
    /// </summary>
    void uploadOne(string filepath)
    {
        string url = "http://" + Game.Instance().Data.RemoteDebugIp + ":" + Game.Instance().Data.RemoteDebugHttpPort + "/upload";

        // The boundary is the current tick count in hex. Parts use it with a "--" prefix, as the
        // multipart format requires.
        string boundary = DateTime.Now.Ticks.ToString("x");
        HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
        webRequest.ContentType = "multipart/form-data; boundary=" + boundary;
        webRequest.Method = "POST";
        webRequest.Accept = "*/*";
        webRequest.KeepAlive = true;
        webRequest.Headers.Add("Accept-Language", "zh-cn");
        webRequest.Headers.Add("Accept-Encoding", "gzip, deflate");
        webRequest.Credentials = CredentialCache.DefaultCredentials;

        WebResponse webResponse;
        Stream steam = new MemoryStream();
        if (!String.IsNullOrEmpty(filepath))
        {
            boundary = "--" + boundary;
            string itemBoundaryTemplate = boundary + "\r\nContent-Disposition: form-data; name=\"{0}\";\r\n\r\n{1}\r\n";
            NameValueCollection nvc = new NameValueCollection();
            nvc.Add("fname", Guid.NewGuid().ToString() + Path.GetExtension(Path.GetFileName(filepath)));

            foreach (string key in nvc.Keys)
            {
                string bodyStr = string.Format(itemBoundaryTemplate, key, nvc[key]);
                byte[] bodyByte = Encoding.UTF8.GetBytes(bodyStr);
                steam.Write(bodyByte, 0, bodyByte.Length);
            }

            string fileBoundaryTemplate = boundary + "\r\nContent-Disposition: form-data; name=\"{0}\";filename=\"{1}\"\r\nContent-Type:application/octet-stream\r\n\r\n";
            string fileStr = string.Format(fileBoundaryTemplate, "Filedata", Path.GetFileName(filepath));
            byte[] fileBytes = Encoding.UTF8.GetBytes(fileStr);
            steam.Write(fileBytes, 0, fileBytes.Length);

            FileStream fileStream = new FileStream(filepath, FileMode.Open, FileAccess.Read);
            byte[] buffer = new byte[1024];
            int bytesRead = 0;
            while ((bytesRead = fileStream.Read(buffer, 0, buffer.Length)) != 0)
            {
                steam.Write(buffer, 0, bytesRead);
            }
            fileStream.Close();
            byte[] endByte = Encoding.UTF8.GetBytes("\r\n" + boundary + "--");
            steam.Write(endByte, 0, endByte.Length);

            // ContentLength must be set before GetRequestStream, which is why the body is fully
            // buffered first.
            webRequest.ContentLength = steam.Length;
            Stream requestStream = webRequest.GetRequestStream();
            steam.Position = 0;
            byte[] tempBuffer = new byte[steam.Length];
            steam.Read(tempBuffer, 0, tempBuffer.Length);
            steam.Close();
            requestStream.Write(tempBuffer, 0, tempBuffer.Length);
            requestStream.Close();
        }

        try
        {
            // The server's reply is logged; failures are logged rather than thrown.
            webResponse = webRequest.GetResponse();
            using (StreamReader sr = new StreamReader(webResponse.GetResponseStream(), Encoding.UTF8))
            {
                Debug.Log(sr.ReadToEnd());
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.ToString());
        }
    }

    //---------------------------- log ---------------------------

    bool isLocalNet
    {
        // True only on a local-area connection, so logs are never sent over a carrier network.
        get { return (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork); }
    }

    void startLog()
    {
        unityLogSwitch = false;
        luaLogSwitch = false;
        stackSwitch = false;
        Application.logMessageReceived += logCallback;
    }

    /// <summary>
    /// Drops the message unless log forwarding is on, the device is on a LAN, and the socket is
    /// connected. Each line is prefixed with the frame count.
    /// </summary>
    void logCallback(string condition, string stackTrace, LogType type)
    {
        if (!unityLogSwitch || !isLocalNet || !netConnected)
            return;
        string log = string.Format("{0}.   {1}", Time.frameCount, condition);
        if(stackSwitch)
        {
            // Captures the current managed stack with file info, rather than using Unity's
            // stackTrace argument.
            var trace = new System.Diagnostics.StackTrace(true);
            log = log + "\n" + trace;
        }
        var json = new JsonData();
        json["content"] = log;
        NetSend((int)MsgType.Log, json.ToJson());
    }

    void setLogSwitch(Hashtable ht)
    {
        // The value 1 means on; these keys are read with a direct cast, unlike debugSwitch.
        unityLogSwitch = (double)ht["unityLogSwitch"] == 1;
        luaLogSwitch = (double)ht["luaLogSwitch"] == 1;
        Debug.Log(string.Format("set unityLogSwitch: {0}, set luaLogSwitch: {1}", unityLogSwitch, luaLogSwitch));
    }

    void setStackSwitch(Hashtable ht)
    {
        stackSwitch = (double)ht["stackSwitch"] == 1;
        Debug.Log(string.Format("set stackSwitch: {0}", stackSwitch));
    }


    //------------------------- lua ctrl ----------------------

    bool luaLoaded = false;
    LuaInterface.LuaTable ltCtrl = null;
    LuaInterface.LuaFunction lfHandler = null;

    void startLua()
    {
        luaLoaded = false;
        ltCtrl = null;
        StartCoroutine(checkLua());
    }


    /// <summary>
    /// Polls every frame. On the first frame where the script manager is initialized, it calls the
    /// Lua "remotectrl" entry with this component and caches the returned table and its handleMsg.
    /// If the manager later de-initializes, the cache is cleared, so the entry is called again
    /// after re-init. A null result still marks Lua as loaded, so there is no retry until the next
    /// re-init.
    /// </summary>
    IEnumerator checkLua()
    {
        while(true)
        {
            yield return 0;
            if (luaLoaded)
            {
                if (!VALSANEX.Singleton<ScriptMgr>.Instance().initialized)
                {
                    luaLoaded = false;
                    ltCtrl = null;
                    lfHandler = null;
                }
            }
            else if (VALSANEX.Singleton<ScriptMgr>.Instance().initialized)
            {
                var obj = VALSANEX.Singleton<ScriptMgr>.Instance().CallLua("remotectrl", this);
                if(obj != null)
                {
                    ltCtrl = obj as LuaInterface.LuaTable;
                    ltCtrl.Get("handleMsg", out lfHandler);
                }
                luaLoaded = true;
            }
        }
    }

    void luaHandleMsg(int msgType, string msg)
    {
        if (luaLoaded == false || ltCtrl == null || lfHandler == null)
            return;
        lfHandler.Call(msgType, msg);
    }


    //-------------------------- net ---------------------------

    Net.Transfer trans = null;
    /// <summary>
    /// waitconn is true while a connect is in flight; recvconn is set by the connect callback.
    /// </summary>
    bool waitconn = false;
    bool recvconn = false;

    bool netConnected { get { return (trans != null && trans.Connected); } }

    void startNet()
    {
        trans = new Net.TransferTcp();
        waitconn = false;
        recvconn = false;
        StartCoroutine(checkConnect());
        StartCoroutine(recv());
    }

    void disposeNet()
    {
        if (trans != null)
            trans.Disconnect();
    }

    /// <summary>
    /// A state machine for the connection. It ends for good once the game state is past Login and
    /// the server system has no LAN connection, dropping any open link. While a connect is pending,
    /// it yields each frame until the callback fires; then it registers on success, or waits 1 s
    /// before retrying. An open link is rechecked every 3 s.
    /// </summary>
    IEnumerator checkConnect()
    {
        while(true)
        {
            bool isStopped = (int)Game.Instance().GetInitializer().State > (int)GameState.Login &&
                !VALSANEX.Singleton<SYSServerSystem>.Instance().BeConnectLan;
            
            if (isStopped)
            {
                if (netConnected)
                    disposeNet();
                break;
            }
            if (waitconn)
            {
                if (recvconn)
                {
                    waitconn = false;
                    if (netConnected)
                    {
                        regist();
                    }
                    else
                    {
                        yield return new WaitForSeconds(1.0f);
                    }
                }
                else
                {
                    yield return 0;
                }
                continue;
            }
            if (netConnected)
            {
                yield return new WaitForSeconds(3.0f);
                continue;
            }
            connect();
        }
    }

    void connect()
    {
        // IPAddress.Parse throws on a malformed address.
        IPEndPoint remote = new IPEndPoint(IPAddress.Parse(Game.Instance().Data.RemoteDebugIp), Game.Instance().Data.RemoteDebugPort);
        waitconn = true;
        recvconn = false;
        trans.Connect(remote, () => {
            recvconn = true;
        });
    }

    void regist()
    {
        JsonData json = new JsonData();
        // Falls back to "pc-unity" when the SDK returns no device id.
        string devId = Game.Instance().GetSdk().CallSdkMethodReturnString(SdkExtensionMethod.GetUniqueDeviceId.ToString());
        if(string.IsNullOrEmpty(devId))
        {
            devId = "pc-unity";
        }
        json["guid"] = devId;
        json["device"] = SystemInfo.deviceModel;
        NetSend((int)MsgType.Regist, json.ToJson());
    }

    public void NetSend(int msgType, string json)
    {
        // Messages are dropped silently while disconnected.
        if (netConnected)
            trans.Send(msgType, Encoding.UTF8.GetBytes(json));
    }

    IEnumerator recv()
    {
        Net.Message msg;
        while (true)
        {
            yield return 0;
            if (!netConnected)
                continue;
            // Pumps the transport, then drains every queued message in the same frame.
            trans.Update();
            while (true)
            {
                msg = trans.Recv();
                if (msg == null)
                    break;
                handleMsg(msg.msgType, msg.msg);
            }
        }
    }
}
