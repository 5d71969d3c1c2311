using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using VALSANEX.Game;
using Xunit;

namespace VALSANEX.Tests
{
    // The start as the Player runs it, with no server to reach; the login screen against the content server.
    public class StartTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so this constructor and Dispose run around
        /// every test.
        /// </summary>
        public StartTests()
        {
            // A new GUID per instance gives each test its own persistent path. ContentFolder and
            // the package test reuse this value as a prefix for their own "-content" and "-data"
            // folders.
            Environment.SetEnvironmentVariable("VALSANEX_PERSISTENT", Path.Combine(Path.GetTempPath(), "valsanex-start-" + Guid.NewGuid().ToString("N")));
            Engine.Reset();
        }

        public void Dispose()
        {
            // What the started game leaves: its Lua state, bundles and systems.
            ScriptMgr.Instance().ReleaseLuaState();
            // Unloaded after the Lua state is released and before the ScriptMgr singleton goes, so
            // the next test loads lua.uab again.
            ResourceMgr.UnloadTextBundle("lua.uab");
            VALSANEX.Singleton<ScriptMgr>.Release();
            VALSANEX.Singleton<SYSLogin>.Release();
            VALSANEX.Singleton<SYSServerSystem>.Release();
            Engine.Reset();
        }

        [Fact]
        public void LogoThenLoginViewThenServerInfoErrorAndRetryRunsTheStepsAgain()
        {
            // Adding GameEntry is what starts the game; nothing else happens until Engine.Step is
            // called.
            new GameObject("GameEntry").AddComponent<GameEntry>();
            // The entrance at a port where nothing listens.
            TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            global::Game.Instance().Data.EntranceUrl = "http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port + "/entrance";
            // Stopped before the first frame runs, so the port is free but closed when the game
            // tries to reach it.
            closed.Stop();

            // One 0.1 s frame shows only the logo; the login view comes after the logo's time.
            Engine.Step(0.1f);
            Assert.NotNull(GameObject.Find("UI_Logo_Prefab(Clone)"));
            Assert.Null(GameObject.Find("UI_Login_View(Clone)"));

            // The logo stays for its placeholder's _logoShowDuration, 2 seconds.
            Engine.Step(2f);
            Assert.Null(GameObject.Find("UI_Logo_Prefab(Clone)"));
            Assert.NotNull(GameObject.Find("UI_Login_View(Clone)"));

            // The baseline for GetServerInfo events in DataSDK. The final check expects exactly
            // two more: one from the attempt that fails next and one from the retry.
            int asked = DataSDK.Events.FindAll(e => (string)e[0] == "GetServerInfo").Count;
            StepUntilErrorBox();
            // On failure the initializer stays in the GetServerInfo state with ErrorState set,
            // instead of moving on.
            Assert.Equal(CLIENT_INIT_STATE.GetServerInfo, global::Game.Instance().GetInitializer().State);
            Assert.Equal(CLIENT_INIT_ERROR_STATE.FailedToAccessEntrance, global::Game.Instance().GetInitializer().ErrorState);
            Assert.Equal("Getting server info...", Label("m_kLabInitInfo"));
            Assert.StartsWith("Cannot reach the server", Label("m_kLabMsgBox"));
            Assert.Equal("Retry", Label("m_kLblConfirm"));

            // SendMessage stands in for a click on the box's button, and the box is already gone
            // before any frame runs.
            GameObject.Find("m_kBtnConfirm").SendMessage("OnClick");
            Assert.Null(GameObject.Find("m_kMsgBox"));
            // Retry runs the GetServerInfo step again, and it fails the same way, which brings the
            // box back.
            StepUntilErrorBox();
            Assert.Equal(asked + 2, DataSDK.Events.FindAll(e => (string)e[0] == "GetServerInfo").Count);
        }

        [Fact]
        public void LoginScreenAgainstTheContentServer()
        {
            string content = ContentFolder();
            int port = FreePort();
            // The two ports are passed as command-line style flags. The content port is also given
            // to the ContentServer constructor itself.
            string[] settings = { "--content-port", port.ToString(), "--login-port", FreePort().ToString() };
            // The using block stops the server once the login screen and announcement are up;
            // everything after that checks the screen already loaded.
            using (ContentServer server = new ContentServer(port, content, new ServerSettings(settings)))
            {
                server.Start();
                new GameObject("GameEntry").AddComponent<GameEntry>();
                global::Game.Instance().Data.EntranceUrl = server.Url + "entrance";
                // The announcement builds its tabs when its text has come, checking every half second.
                StepUntil(() => GameObject.Find("m_kBtnLogin") != null && GameObject.Find("UI_Announcement(Clone)/m_kGridItems") != null
                    && GameObject.Find("UI_Announcement(Clone)/m_kGridItems").transform.childCount > 0);
            }
            // The announcement's tabs from announcement.txt (the first selected, "(new)" marked), the versions.
            UILoginViewNew view = GameObject.Find("UI_Login_View(Clone)").GetComponent<UILoginViewNew>();
            Transform tabs = GameObject.Find("m_kGridItems").transform;
            // There are two tabs, in file order. The titles are compared with their bracketed
            // prefix, as the labels hold it.
            Assert.Equal(2, tabs.childCount);
            Assert.Equal("[493730]Welcome", tabs.GetChild(0).Find("Label_Title").GetComponent<UILabel>().text);
            Assert.Equal("[714930]Updates", tabs.GetChild(1).Find("Label_Title").GetComponent<UILabel>().text);
            Assert.True(tabs.GetChild(0).Find("Tex_New").gameObject.activeSelf);
            Assert.Equal("Package version: " + global::Game.Instance().Data.GameVersion, view.m_kLblPkgVer.text);
            // StartsWith is used because the revision label may hold more text after the build-in
            // version.
            Assert.StartsWith("Revision: " + global::Game.Instance().Data.BuildInVersion, view.m_kLblRevision.text);

            // Escape closes what is open: the announcement, then the user agreement it brings up.
            Key(KeyCode.Escape);
            Assert.Null(GameObject.Find("UI_Announcement(Clone)"));
            Assert.NotNull(GameObject.Find("UI_UserAgreements(Clone)"));
            Key(KeyCode.Escape);
            Assert.Null(GameObject.Find("UI_UserAgreements(Clone)"));

            // The agreement toggle gates login.
            view.m_kBtnLogin.SendMessage("OnClick");
            // Login without the toggle set opens the message box instead of asking SYSLogin.
            Assert.Equal("Please accept the user agreement first.", Label("m_kLabMsgBox"));
            view.m_kBtnConfirm.SendMessage("OnClick");
            Assert.Null(GameObject.Find("m_kMsgBox"));
            // The toggle takes the click on its gameObject, unlike the buttons, which are sent
            // OnClick directly.
            view.m_kToggleUserAgreement.gameObject.SendMessage("OnClick");
            view.m_kBtnLogin.SendMessage("OnClick");
            // One frame after the click: no box appears, and SYSLogin is asking for login.
            Engine.Step(0.05f);
            Assert.Null(GameObject.Find("m_kMsgBox"));
            Assert.True(SYSLogin.Instance().IsAskingForLogin);

            // The server list opens from its button and closes; Escape with nothing open asks Lua.
            Assert.Equal("Local 1", Label("m_kLabSelectServerName"));
            view.m_kBtnSelectServer.SendMessage("OnClick");
            Assert.NotNull(GameObject.Find("UI_Select_Server(Clone)"));
            Key(KeyCode.Escape);
            Assert.Null(GameObject.Find("UI_Select_Server(Clone)"));

            // Every log message raised while Escape is handled is collected here. The handler is
            // removed right after, so it does not outlive this test.
            string logged = "";
            Application.LogCallback keep = (text, trace, type) => logged += text + "\n";
            Application.logMessageReceived += keep;
            Key(KeyCode.Escape);
            Application.logMessageReceived -= keep;
            Assert.Contains("confirm_quit", logged);
        }

        // A package update: its built-in list holds a bundle whose older copy the login view has loaded (its logo).
        [Fact]
        public void PackageUpdateExtractsABuiltInBundleTheLoginViewHasLoaded()
        {
            // A private copy of the shipped data folder, keeping its layout, so the test can
            // replace uab.list without touching the build output.
            string data = Environment.GetEnvironmentVariable("VALSANEX_PERSISTENT") + "-data";
            string shipped = Path.Combine(AppContext.BaseDirectory, "data");
            foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
            {
                string to = Path.Combine(data, Path.GetRelativePath(shipped, file));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(file, to);
            }
            // The built-in list names a single bundle, forcebuildin.uab, holding the entry
            // ForceBuildIn/Logo.png.
            File.WriteAllText(Path.Combine(data, "StreamingAssets", "uab.list"), "0\nforcebuildin.uab,0,0,none,ForceBuildIn/Logo.png\n");
            string builtIn = Path.Combine(data, "StreamingAssets", "uab", "forcebuildin.uab");
            // This is the copy under persistentDataPath that the login view loads its logo from,
            // written before the game starts.
            string older = Path.Combine(Application.persistentDataPath, "uab", "forcebuildin.uab");
            Directory.CreateDirectory(Path.GetDirectoryName(older));
            // Both bundles are zip archives with the same single entry, whose text differs
            // ("older" or "new"). The final byte comparison therefore shows which copy ended up in
            // place.
            foreach (string bundle in new[] { builtIn, older })
            {
                using (ZipArchive zip = ZipFile.Open(bundle, ZipArchiveMode.Create))
                using (StreamWriter logo = new StreamWriter(zip.CreateEntry("ForceBuildIn/Logo.png").Open()))
                {
                    logo.Write(bundle == older ? "older" : "new");
                }
            }
            // VALSANEX_DATA points the game at the private data folder. It is cleared in finally
            // so later tests read the shipped data again.
            Environment.SetEnvironmentVariable("VALSANEX_DATA", data);
            try
            {
                new GameObject("GameEntry").AddComponent<GameEntry>();
                // A free port with nothing listening, so the entrance is unreachable and the test
                // rests only on extraction.
                global::Game.Instance().Data.EntranceUrl = "http://127.0.0.1:" + FreePort() + "/entrance";
                Engine.Step(0.1f);
                Engine.Step(2f);
                Assert.NotNull(GameObject.Find("UI_Login_View(Clone)"));
                // Once the initializer leaves ExtractAssets, the persistent bundle must be
                // byte-for-byte the built-in one, even though the login view had loaded the older
                // copy.
                StepUntil(() => global::Game.Instance().GetInitializer().State != CLIENT_INIT_STATE.ExtractAssets);
                Assert.Equal(File.ReadAllBytes(builtIn), File.ReadAllBytes(older));
            }
            finally
            {
                Environment.SetEnvironmentVariable("VALSANEX_DATA", null);
            }
        }

        // The content server's folder as its build lays it out: the test content and the Lua bundle.
        internal static string ContentFolder()
        {
            string content = Environment.GetEnvironmentVariable("VALSANEX_PERSISTENT") + "-content";
            // The code subfolder is where the Lua bundle goes. The test content files are copied
            // flat into the top level, without subfolders.
            Directory.CreateDirectory(Path.Combine(content, "code"));
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "content")))
            {
                // File.Copy without overwrite throws if the file exists, so this relies on the
                // fresh per-test prefix.
                File.Copy(file, Path.Combine(content, Path.GetFileName(file)));
            }
            File.Copy(Path.Combine(Application.streamingAssetsPath, "uab", "lua.uab"), Path.Combine(content, "code", "lua.uab"));
            return content;
        }

        private static void Key(KeyCode key)
        {
            // Pressed for a frame, released (GetKeyUp) in the next, and a frame for what follows.
            Input.QueueKey(key);
            // Three 0.05 s steps in all.
            for (int i = 0; i < 3; i++)
            {
                Engine.Step(0.05f);
            }
        }

        internal static void StepUntil(Func<bool> done)
        {
            // At most 500 steps, which is 25 s of game time and at least 5 s of wall time from the
            // sleeps. The assert after the loop turns a timeout into a test failure.
            for (int i = 0; i < 500 && !done(); i++)
            {
                Engine.Step(0.05f);
                Thread.Sleep(10);
            }
            Assert.True(done());
        }

        internal static int FreePort()
        {
            // Port 0 lets the OS assign a free loopback port. The listener is stopped at once, so
            // the returned port is closed but was free when asked.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        // Frames until the init stops on an error, then one for the login view to show its box.
        private static void StepUntilErrorBox()
        {
            for (int i = 0; i < 500 && global::Game.Instance().GetInitializer().ErrorState == CLIENT_INIT_ERROR_STATE.None; i++)
            {
                Engine.Step(0.05f);
                Thread.Sleep(10);
            }
            // This extra frame is when the login view shows its box, after the error state is set.
            Engine.Step(0.05f);
            Assert.NotNull(GameObject.Find("m_kMsgBox"));
        }

        internal static string Label(string name)
        {
            // Reads the text of the UILabel on the object found by name.
            return GameObject.Find(name).GetComponent<UILabel>().text;
        }
    }
}
