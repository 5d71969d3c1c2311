/*
 * The application root, kept across scenes (VALSANEX.Game.IGame under its game-wide name). Awake brings
 * up the resource layer and creates the settings (GameData), the platform SDK and the init steps; once
 * GameEntry sets InitStartFlag the steps run, and every frame the game-server link and Lua are ticked.
 * It also holds what the rest of the game reads: the UI camera, the player's uid, scene loading.
 */
using System.Collections;
using UnityEngine;
using VALSANEX;
using VALSANEX.Game;

public partial class Game : IGame
{
    // The scene GameEntry starts in.
    private const string LOGIN_SCENE = "00Login";

    private GameData m_data;
    private SdkInterfaceBase m_sdk;
    private StartInitializer m_initializer;
    private Coroutine m_initRoutine;
    private string m_localAssetBundleUrl;
    private string m_curScene = LOGIN_SCENE;
    private AsyncOperation m_sceneLoading;
    private volatile bool m_connectionLost;

    // The player's uid, sent in every game-server frame.
    public int m_iUID;

    public int DebugPlayerId { get; set; }

    // Set by GameEntry once the logo is gone: the init steps start.
    public bool InitStartFlag { get; set; }

    // Lua's init progress in percent, shown by the login view while the system starts.
    public int InitLuaProcess { get; set; }

    public static new Game Instance()
    {
        return IGame.Instance() as Game;
    }

    protected override void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(gameObject);
        Debug.Log("resources: " + ResourceMgr.InitWithPackage(new PathProvider()));
        m_data = new GameData();
        m_localAssetBundleUrl = m_data.AssetBundleUrl;
        m_sdk = new PlatformSdk();
        m_initializer = new StartInitializer(new GameSystemInitializer(), m_sdk);
    }

    void Update()
    {
        if (InitStartFlag && m_initRoutine == null)
        {
            UpdateServerInfoAgain();
        }
        if (m_connectionLost)
        {
            m_connectionLost = false;
            Debug.LogWarning("connection to the game server lost");
            if (m_curScene != LOGIN_SCENE)
            {
                OnUserLogout();
            }
        }
        NetworkSystem.Instance().Update();
        ScriptMgr.Instance().Update(Time.frameCount, Time.time, Time.realtimeSinceStartup, Time.deltaTime);
    }

    public override GameData Data
    {
        get { return m_data; }
    }

    public SdkInterfaceBase GetSdk()
    {
        return m_sdk;
    }

    public override GameInitializer GetInitializer()
    {
        return m_initializer;
    }

    public override bool ParseServerInfo(string json)
    {
        return SYSServerSystem.Instance().ParseServerInfo(json);
    }

    // The init steps have all run without error.
    public bool IsInitialized
    {
        get { return m_initializer.State == CLIENT_INIT_STATE.CIS_Init_Finish && m_initializer.ErrorState == CLIENT_INIT_ERROR_STATE.None; }
    }

    // The NGUI camera (the one UICamera sits on).
    public Camera UiCamera
    {
        get { return UICamera.currentCamera; }
    }

    // Runs the init steps (again): after an error, and for each new login view once initialized.
    public void UpdateServerInfoAgain()
    {
        if (m_initRoutine != null)
        {
            StopCoroutine(m_initRoutine);
        }
        m_initRoutine = StartCoroutine(m_initializer.Init());
    }

    // Back to the resource address of the local settings, before the server info is asked again.
    public void ResetResourceUrl()
    {
        m_data.AssetBundleUrl = m_localAssetBundleUrl;
    }

    // The package is too old: the store page the server info names.
    public void RequestUpdateGame(int forceLevel = 0)
    {
        Debug.Log("update requested, level " + forceLevel);
        if (!string.IsNullOrEmpty(m_data.InstallationUrl))
        {
            Application.OpenURL(m_data.InstallationUrl);
        }
    }

    public void RequestQuitGame(int reason)
    {
        Debug.Log("quit requested, reason " + reason);
        Application.Quit();
    }

    // The account is gone (SDK logout, session refused): back to the login scene.
    public void OnUserLogout()
    {
        NetworkSystem.Instance().Disconnect();
        LoadScene(LOGIN_SCENE, true);
    }

    // Called from the socket's thread; handled in the next Update.
    public void OnConnectionLost()
    {
        m_connectionLost = true;
    }

    public void LoadScene(string sceneName, bool immediate)
    {
        m_curScene = sceneName;
        if (immediate)
        {
            m_sceneLoading = null;
            ResourceMgr.SyncLoadScene(sceneName);
        }
        else
        {
            m_sceneLoading = ResourceMgr.AsyncLoadScene(sceneName);
        }
    }

    public bool IsLoadingScene()
    {
        return m_sceneLoading != null && !m_sceneLoading.isDone;
    }

    public int GetLoadingPercent()
    {
        return IsLoadingScene() ? (int)(m_sceneLoading.progress * 100) : 100;
    }

    public string GetCurScene()
    {
        return m_curScene;
    }

    public void UnloadUnusedResources()
    {
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    // The resource version of the lists in use.
    public string GetUabVersion()
    {
        return ResourceMgr.GetUabResourceMap().ResVersion;
    }

    // The steps GameInitializer defines, in order; extraction only when this package's assets are not out yet.
    private class StartInitializer : GameInitializer
    {
        public StartInitializer(SystemInitializer sysInit, SdkInterfaceBase sdk) : base(sysInit, sdk)
        {
        }

        protected override void CreateInitQueue()
        {
            base.CreateInitQueue();
            if (PlayerPrefs.GetInt("EXTRACTED", -1) != IGame.Instance().Data.BuildInVersion)
            {
                Add(UnpackBuildInAssets, true);
            }
            Add(InitSdk, true);
            Add(GetServerInfo, true);
            Add(GetAnnouncement, false);
            Add(CheckVersion, true);
            Add(DownloadHotBytesList, true);
            Add(DownloadHotBytes, true);
            Add(InitSystem, true);
        }

        // The extracted lists were laid over the local ones: the map is read from them again.
        protected override IEnumerator UnpackBuildInAssets()
        {
            yield return base.UnpackBuildInAssets();
            if (ErrorState == CLIENT_INIT_ERROR_STATE.None)
            {
                ResourceMgr.BundleListUpdated = true;
                if (!ResourceMgr.OnUpdated())
                {
                    ErrorState = CLIENT_INIT_ERROR_STATE.FailedToDecodeUabList;
                }
            }
        }

        private void Add(InitMethodDelegate method, bool blocked)
        {
            InitMethodMember member = new InitMethodMember();
            member.method = method;
            member.blocked = blocked;
            _initQueue.Enqueue(member);
        }
    }
}
