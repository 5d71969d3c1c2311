/*
 * Runs the game for short sessions: an async scene load sampled from Lua each frame, a first start
 * on a fresh persistent folder, two logins with lua.uab rewritten on the server between them, and
 * the UI scene's LuaController_UI on its own. Each test instance has a temp root holding the
 * persistent folder and a copy of the content. The constructor records every logged message so
 * tests can assert on them. StartGame copies the shipped content, serves a lua.uab through
 * ServeLua, and points the game at the content server's entrance URL; ServeLua's bootstrap_game
 * reports a version and can log out.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using UnityEngine;
using Xunit;

namespace VALSANEX.Tests
{
    // A scene loaded over frames, a new device's start, a code bundle updated between two logins of
    // one session, the UI-only scene; the game against the content server as StartTests starts it.
    [Collection("Engine")]
    public class SessionTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "valsanex-session-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Holds the text of every message logged since the constructor, in order; the tests search
        /// it with Contains.
        /// </summary>
        private readonly ConcurrentQueue<string> _logged = new ConcurrentQueue<string>();

        public SessionTests()
        {
            Environment.SetEnvironmentVariable("VALSANEX_PERSISTENT", Path.Combine(_root, "persistent"));
            Engine.Reset();
            // Drops any lua.uab text bundle an earlier test left loaded, so this test reads the
            // bundle again.
            ResourceMgr.UnloadTextBundle("lua.uab");
            Application.logMessageReceived += (text, trace, type) => _logged.Enqueue(text);
        }

        public void Dispose()
        {
            ScriptMgr.Release();
            ResourceMgr.UnloadTextBundle("lua.uab");
            VALSANEX.Singleton<SYSLogin>.Release();
            VALSANEX.Singleton<SYSServerSystem>.Release();
            Engine.Reset();
            // A test may never write under the root, and Directory.Delete throws on a missing
            // folder, so the existence check comes first.
            if (Directory.Exists(_root))
            {
                Directory.Delete(_root, true);
            }
        }

        [Fact]
        public void AnAsyncSceneLoadShowsARisingPercentBeforeItEnds()
        {
            new GameObject("Game").AddComponent<global::Game>();
            LuaUab.Write("bootstrap_test", @"
local entry = new_entry('test')
function entry.load() cs.LoadScene('X', false) end
function entry.loading() return cs.IsLoadingScene() == true end
function entry.percent() return cs.GetLoadingPercent() end
return entry");
            ScriptMgr.Instance().Init("bootstrap_test");
            GameObject before = new GameObject("InTheOldScene");

            ScriptMgr.Instance().CallLua("load");
            List<long> percents = new List<long>();
            // Samples for at most 20 frames while loading reports true; true.Equals also copes
            // with a null or non-boolean return without throwing.
            for (int i = 0; i < 20 && true.Equals(ScriptMgr.Instance().CallLua("loading")); i++)
            {
                percents.Add(Convert.ToInt64(ScriptMgr.Instance().CallLua("percent")));
                Engine.Step(0.02f);
            }
            // One more sample after the loop catches the value once loading has ended, which must
            // be 100.
            percents.Add(Convert.ToInt64(ScriptMgr.Instance().CallLua("percent")));

            // Rising each frame, from 0 to 100 once the scene has changed.
            Assert.Contains(percents, p => p > 0 && p < 100);
            // Each sample must be strictly above the one before, so a frame that makes no progress
            // fails the test.
            for (int i = 1; i < percents.Count; i++)
            {
                Assert.True(percents[i] > percents[i - 1]);
            }
            Assert.Equal(100, percents[percents.Count - 1]);
            // An object from the old scene is gone once the load ends; Unity's == reports it as
            // null.
            Assert.True(before == null);
        }

        [Fact]
        public void ANewDeviceStartsWithoutTheMissingListErrorAndMapsTheBuiltInLists()
        {
            using (ContentServer server = StartGame("v1"))
            {
                global::Game.Instance().Data.UpdateUab = false;
                StartTests.StepUntil(() => global::Game.Instance().IsInitialized);
                Engine.Step(0.05f);
            }

            // On a fresh persistent folder the start must not log the missing uab list message.
            Assert.DoesNotContain(_logged, text => text.Contains("Uab list not exist"));
            UILoginViewNew view = GameObject.Find("UI_Login_View(Clone)").GetComponent<UILoginViewNew>();
            // The revision label must be exactly the built-in version followed by "-0(0)-0(0)".
            Assert.Equal("Revision: " + global::Game.Instance().Data.BuildInVersion + "-0(0)-0(0)", view.m_kLblRevision.text);
        }

        [Fact]
        public void ALuaUabChangedOnTheServerBetweenTwoLoginsRunsAtTheSecond()
        {
            using (ContentServer server = StartGame("v1"))
            {
                StartTests.StepUntil(() => global::Game.Instance().IsInitialized && "v1".Equals(ScriptMgr.Instance().CallLua("version")));
                // The server's lua.uab is swapped while the game runs. The logout that follows
                // sends the game back through init and login, and the wait passes only once the
                // new text reports v2.
                ServeLua("v2");
                ScriptMgr.Instance().CallLua("logout");
                StartTests.StepUntil(() => global::Game.Instance().IsInitialized && "v2".Equals(ScriptMgr.Instance().CallLua("version")));
            }
        }

        [Fact]
        public void TheUiSceneRunsTheBuiltInUiBootstrapAndTicksIt()
        {
            // A new process: nothing has brought the resource layer up.
            typeof(ResourceMgr).GetField("_pathProvider", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

            new GameObject("LuaController_UI").AddComponent<LuaController_UI>();
            Engine.Step(0.02f);

            Assert.Contains("[lua:ui]\tInit", _logged);
            // The UI Lua logs tab-separated lines; these two must appear after the one frame
            // stepped above.
            Assert.Contains("[lua:ui]\tUpdate\t1", _logged);
        }

        // The content server with the test content and a lua.uab of the given version; then the first scene.
        private ContentServer StartGame(string luaVersion)
        {
            Directory.CreateDirectory(Path.Combine(_root, "content", "code"));
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "content")))
            {
                // File.Copy does not overwrite, which is fine because each test's root is new.
                File.Copy(file, Path.Combine(_root, "content", Path.GetFileName(file)));
            }
            ServeLua(luaVersion);
            int port = StartTests.FreePort();
            string[] settings = { "--content-port", port.ToString(), "--login-port", StartTests.FreePort().ToString() };
            ContentServer server = new ContentServer(port, Path.Combine(_root, "content"), new ServerSettings(settings));
            server.Start();
            new GameObject("GameEntry").AddComponent<GameEntry>();
            global::Game.Instance().Data.EntranceUrl = server.Url + "entrance";
            return server;
        }

        // The built-in lua.uab on the content server, with a game bootstrap that tells its version and logs out.
        private void ServeLua(string version)
        {
            string uab = Path.Combine(_root, "content", "code", "lua.uab");
            // Overwrite is on because one test serves twice into the same path.
            File.Copy(Path.Combine(Application.streamingAssetsPath, "uab", "lua.uab"), uab, true);
            using (ZipArchive zip = ZipFile.Open(uab, ZipArchiveMode.Update))
            {
                // GetEntry gives null when the entry is absent, so the built-in bundle must
                // contain bootstrap_game.lua or this line throws.
                zip.GetEntry("bootstrap_game.lua").Delete();
                using (Stream to = zip.CreateEntry("bootstrap_game.lua").Open())
                {
                    // The version is written into a single-quoted Lua string literal; logout calls
                    // cs.PostLogout.
                    byte[] text = Encoding.UTF8.GetBytes("local entry = new_entry('game')\nfunction entry.version() return '" + version
                        + "' end\nfunction entry.logout() cs.PostLogout() end\nreturn entry\n");
                    to.Write(text, 0, text.Length);
                }
            }
        }
    }
}
