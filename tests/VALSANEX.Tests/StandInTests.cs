/*
 * Checks, through small Lua bootstraps, how engine-side services answer the game's calls. A
 * UIScript added and reloaded from Lua runs its script table's Awake and Start. A mouse pick finds
 * a box collider on a given layer, GetTargetTexture reads a PNG from the persistent folder, and a
 * mobile-data network setting makes init ask before downloading a changed lua.uab. A battle of
 * four groups also reports every unit's position. Boot writes the bootstrap and any extra scripts
 * through LuaUab.Write and asserts Init succeeds. Dispose releases the login and server
 * singletons, resets the mouse and network variable, and removes any content copy before the base
 * cleanup.
 */
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text;
using LuaInterface;
using UnityEngine;
using VALSANEX.Core;
using VALSANEX.Game;
using Xunit;

namespace VALSANEX.Tests
{
    // What the engine, binding and web stand-ins do for the game: a UIScript added from Lua, picking
    // through the colliders, a file:// texture, the mobile-data download confirmation, many values pushed.
    [Collection("Engine")]
    public class StandInTests : LuaTestBase
    {
        /// <summary>
        /// Read at construction, so Dispose can restore it after the mobile-data test sets it to
        /// "carrier".
        /// </summary>
        private readonly string _oldNetwork = Environment.GetEnvironmentVariable("VALSANEX_NETWORK");

        public override void Dispose()
        {
            Singleton<SYSLogin>.Release();
            Singleton<SYSServerSystem>.Release();
            Input.mousePosition = Vector3.zero;
            Environment.SetEnvironmentVariable("VALSANEX_NETWORK", _oldNetwork);
            if (Directory.Exists(_persistent + "-content"))
            {
                Directory.Delete(_persistent + "-content", true);
            }
            base.Dispose();
        }

        // Boots "bootstrap_standin": an entry whose cs(name, ...) calls cs[name](...), with the given functions.
        private static ScriptMgr Boot(string body, params string[] more)
        {
            // scripts alternates file names and texts: bootstrap_standin and its body first, then
            // the caller's extra pairs, such as "ui_standin" followed by its table.
            string[] scripts = new string[more.Length + 2];
            scripts[0] = "bootstrap_standin";
            // The global calls table is where the helper scripts record events. entry.cs forwards
            // any cs function by name, so a test can reach one without defining a wrapper for it.
            scripts[1] = "calls = {}\nlocal entry = new_entry('standin')\nfunction entry.cs(name, ...) return cs[name](...) end\n" + body + "\nreturn entry";
            more.CopyTo(scripts, 2);
            LuaUab.Write(scripts);
            ScriptMgr mgr = ScriptMgr.Instance();
            Assert.True(mgr.Init("bootstrap_standin"));
            return mgr;
        }

        // The game object and a main camera, as a scene holds them.
        private static GameObject MainCamera()
        {
            new GameObject("Game").AddComponent<global::Game>();
            GameObject cam = new GameObject("Main Camera");
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
            return cam;
        }

        [Fact]
        public void AUiScriptAddedFromLuaLoadsItsTableOnReload()
        {
            ScriptMgr mgr = Boot(@"
function entry.add(go)
    local ui = cs.AddComponent(go, 'UIScript')
    ui.m_kUiScriptFile = 'ui_standin'
    ui:Reload()
end
function entry.calls() return table.concat(calls, ' ') end", "ui_standin", @"
local ui = {}
function ui.Awake(go) calls[#calls + 1] = 'Awake:' .. go.name end
function ui.Start(go) calls[#calls + 1] = 'Start' end
return ui");
            mgr.CallLua("add", new GameObject("UI_StandIn"));
            Engine.Step(0.02f);
            // Reload on the new component runs the table's Awake with the object, and the stepped
            // frame brings Start, in that order.
            Assert.Equal("Awake:UI_StandIn Start", mgr.CallLua("calls"));
        }

        [Fact]
        public void TheMousePicksTheBoxColliderInFrontOfTheCamera()
        {
            MainCamera().AddComponent<UICamera>();
            GameObject target = new GameObject("Target");
            target.layer = 8;
            // The target is on layer 8, 10 units along z, and the pick below passes 8; a mouse at
            // the screen's centre hits it, while 50, 50 misses it.
            target.transform.position = new Vector3(0f, 0f, 10f);
            target.AddComponent<UITexture>().mainTexture = Texture2D.whiteTexture;
            target.AddComponent<BoxCollider>();
            ScriptMgr mgr = Boot("function entry.pick() local go = cs.GetHitGameObjectByMouse(8) return go and go.name end");

            Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            Assert.Equal("Target", mgr.CallLua("pick"));
            Input.mousePosition = new Vector3(50f, 50f, 0f);
            Assert.Null(mgr.CallLua("pick"));
        }

        [Fact]
        public void TheTargetTextureIsReadFromThePersistentFolder()
        {
            new GameObject("Game").AddComponent<global::Game>();
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "image.png"),
                Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAQAAAACCAYAAAB/qH1jAAAAEklEQVR4nGP4z8DwHxkzoAsAAA8hD/EEN8afAAAAAElFTkSuQmCC"));
            ScriptMgr mgr = Boot(@"
local got
function entry.get() cs.GetTargetTexture(function(tex, err) got = tex.width .. 'x' .. tex.height .. ' ' .. tostring(err) end) end
function entry.got() return got end");
            mgr.CallLua("get");
            // The texture arrives through a callback, so frames are stepped until got is set.
            StartTests.StepUntil(() => mgr.CallLua("got") != null);
            Assert.Equal("4x2 nil", mgr.CallLua("got"));
        }

        [Fact]
        public void OnMobileDataTheDownloadIsConfirmedOrCancelQuits()
        {
            Environment.SetEnvironmentVariable("VALSANEX_NETWORK", "carrier");
            // These registrations tie the two resource paths to their component types so the logo
            // and login view can be loaded during this start.
            Resources.Register("ForceBuildIn/UI_Logo_Prefab", typeof(CP_LogoCtrl));
            Resources.Register("ForceBuildIn/UI_Login_View", typeof(UILoginViewNew));
            // The content server's lua.uab differs from the built-in one.
            string content = _persistent + "-content";
            Directory.CreateDirectory(Path.Combine(content, "code"));
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "content")))
            {
                File.Copy(file, Path.Combine(content, Path.GetFileName(file)));
            }
            string served = Path.Combine(content, "code", "lua.uab");
            File.Copy(Path.Combine(Application.streamingAssetsPath, "uab", "lua.uab"), served);
            // Adding an entry makes the served bundle differ from the built-in one, so init finds
            // an update to download and asks first.
            using (ZipArchive zip = ZipFile.Open(served, ZipArchiveMode.Update))
            using (StreamWriter w = new StreamWriter(zip.CreateEntry("changed.lua").Open()))
            {
                w.Write("return {}");
            }
            int port = StartTests.FreePort();
            string[] settings = { "--content-port", port.ToString(), "--login-port", StartTests.FreePort().ToString() };
            using (ContentServer server = new ContentServer(port, content, new ServerSettings(settings)))
            {
                server.Start();
                new GameObject("GameEntry").AddComponent<GameEntry>();
                global::Game.Instance().Data.EntranceUrl = server.Url + "entrance";
                // The init waits on the question; the login view shows it in its next frame.
                StartTests.StepUntil(() => global::Game.Instance().GetInitializer().IsAskingToConfirmDownload);
                // Init stops at the question; one more frame lets the login view show the message
                // box.
                Engine.Step(0.05f);
                Assert.StartsWith("An update of ", GameObject.Find("m_kLabMsgBox").GetComponent<UILabel>().text);
                Assert.Equal("Cancel", GameObject.Find("m_kLblCancel").GetComponent<UILabel>().text);

                GameObject.Find("m_kBtnCancel").SendMessage("OnClick");
                // Cancel only records a quit request; the run goes on, so the same box's confirm
                // can still be pressed.
                Assert.True(Engine.QuitRequested);

                GameObject.Find("m_kBtnConfirm").SendMessage("OnClick");
                StartTests.StepUntil(() => GameObject.Find("m_kBtnLogin") != null);
            }
            // The bundle saved under the persistent uab folder must match the served file byte for
            // byte.
            Assert.Equal(File.ReadAllBytes(served), File.ReadAllBytes(Path.Combine(new PathProvider().UabRootPath, "lua.uab")));
        }

        [Fact]
        public void AllPositionsOfTwentyFourUnitsReachLua()
        {
            MainCamera();
            Battlefield bf = new GameObject("Battlefield").AddComponent<Battlefield>();
            ScriptMgr mgr = Boot(@"
function entry.militype(commander) cs.AddCSVMilitypeConfig(commander, 'Soldier/Unit', '', 1, 1, 1, false, true, '', '', 0, false) end
function entry.start(militype)
    cs.InitBattle(false, 1, 1, false, false, 0, -1, 0, 1)
    cs.AddFormation(1, 6, 6, 6, '0,0;1,-1;-1,-1;1,-2;-1,-2;0,-3', tostring(militype))
    for gid = 1, 4 do cs.AddWarrior(gid, 2, gid * 20, 0, 100, 100, 1, 1, 0, false, 1, false, '', 1) end
end
function entry.ready() return cs.IsWarriorInitialized() end
function entry.poses()
    local all = { cs.GetAllWarriorPos(false, 0, 0) }
    local units = {}
    for i = 1, #all, 5 do units[#units + 1] = all[i] .. ':' .. all[i + 1] end
    return #all .. ' ' .. table.concat(units, ' ')
end");
            mgr.CallLua("militype", "Soldier/Commander" + Guid.NewGuid().ToString("N"));
            // The new militype's id is taken as the length of the static list just after the add,
            // so the test relies on the entry being appended last.
            int militype = ((IList)typeof(BattleFormationManager).GetField("ms_lsMilitypes", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Count;
            mgr.CallLua("start", militype);
            StartTests.StepUntil(() => true.Equals(mgr.CallLua("ready")));
            // Expected text: the 120 values (24 units times 5), then gid:index for indices 0 to 5
            // of each gid, as in "120 1:0 1:1 ... 4:5".
            StringBuilder expected = new StringBuilder("120");
            for (int gid = 1; gid <= 4; gid++)
            {
                for (int i = 0; i < 6; i++)
                {
                    expected.Append(" " + gid + ":" + i);
                }
            }
            Assert.Equal(expected.ToString(), mgr.CallLua("poses"));
            // Both release steps are called, in the order the names give, so the battle's
            // resources do not carry into the next test.
            bf.ReleaseResourceBeforeBattleResultUI();
            bf.ReleaseResourceAfterBattleResultUI();
        }
    }
}
