using System;
using System.IO;
using System.IO.Compression;
using System.Text.RegularExpressions;
using LitJson;
using UnityEngine;
using VALSANEX.Core;
using VALSANEX.UI;
using Xunit;

namespace VALSANEX.Tests
{
    // The game's prefabs as placeholder data (data/Resources/<path>.prefab, a bundle's .prefab entry): the
    // select-server view on its placeholder in the login screen, the loads themselves, the city plate from Lua.
    [Collection("Engine")]
    public class PlaceholderTests : IDisposable
    {
        public PlaceholderTests()
        {
            Environment.SetEnvironmentVariable("VALSANEX_PERSISTENT", Path.Combine(Path.GetTempPath(), "valsanex-placeholder-" + Guid.NewGuid().ToString("N")));
            Engine.Reset();
            ResourceMgr.UnloadTextBundle("lua.uab");
        }

        public void Dispose()
        {
            NetworkSystem.Instance().Disconnect();
            ScriptMgr.Instance().ReleaseLuaState();
            ResourceMgr.UnloadTextBundle("lua.uab");
            ResourceMgr.Release();
            VALSANEX.Singleton<ScriptMgr>.Release();
            VALSANEX.Singleton<NetworkSystem>.Release();
            VALSANEX.Singleton<SYSLogin>.Release();
            VALSANEX.Singleton<SYSServerSystem>.Release();
            Engine.Reset();
        }

        // Three servers in the server info; the second picked in the list is shown and logged in to.
        [Fact]
        public void TheServerPickedInTheListIsShownAndTheLoginGoesToIt()
        {
            string content = StartTests.ContentFolder();
            string info = Path.Combine(content, "serverinfo.json");
            File.WriteAllText(info, Regex.Replace(File.ReadAllText(info), @"""GameServer"": \[.*?\]", @"""GameServer"": [ { ""ID"": 1, ""Name"": ""North"", ""State"": ""1"" },
                { ""ID"": 2, ""Name"": ""South"", ""State"": ""1"" }, { ""ID"": 3, ""Name"": ""East"", ""State"": ""0"" } ]"));
            int port = StartTests.FreePort();
            int loginPort = StartTests.FreePort();
            string[] settings = { "--content-port", port.ToString(), "--login-port", loginPort.ToString(), "--game-port", StartTests.FreePort().ToString() };
            using (ContentServer server = new ContentServer(port, content, new ServerSettings(settings)))
            using (LoginServer login = new LoginServer(loginPort, content, LoginServer.DefaultAccountsPerDevice))
            {
                server.Start();
                login.Start();
                new GameObject("GameEntry").AddComponent<GameEntry>();
                global::Game.Instance().Data.EntranceUrl = server.Url + "entrance";
                // The buttons show when the init is over, with the default server's name.
                StartTests.StepUntil(() => GameObject.Find("m_kBtnSelectServer") != null && StartTests.Label("m_kLabSelectServerName") != "");
                Assert.Equal("North", StartTests.Label("m_kLabSelectServerName"));

                Click("m_kBtnSelectServer");
                Assert.Equal("South", StartTests.Label("Server_2/Label_Name"));
                Assert.Equal("0", StartTests.Label("Server_3/Label_State"));
                Click("Server_2");
                Assert.Equal("South", StartTests.Label("m_kLabSelectServerName"));
                Assert.Null(GameObject.Find("UI_Select_Server(Clone)"));

                Click("m_kToggleUserAgreement");
                Click("m_kBtnLogin");
                StartTests.StepUntil(() => PlayerPrefs.GetString("login_info", "") != "");
            }
            Assert.Equal(2, (int)JsonMapper.ToObject(PlayerPrefs.GetString("login_info"))["server_id"]);
        }

        // A placeholder file gives the component, its named child and its serialized value; a downloaded
        // bundle's .prefab entry for the same path is read the same way and takes its place.
        [Fact]
        public void APrefabComesFromItsDataFileOrFromABundleEntry()
        {
            PathProvider paths = new PathProvider();
            ResourceMgr.Init(paths);
            UIAnnouncement announcement = ResourceMgr.SyncLoadResource("ForceBuildIn/UI_Announcement").GetComponent<UIAnnouncement>();
            Assert.Same(announcement.transform.Find("m_kBaseItem").gameObject, announcement.m_kBaseItem);
            Assert.NotNull(announcement.m_kBaseItem.transform.Find("Label_Title").GetComponent<UILabel>());
            Assert.Equal(2f, ResourceMgr.SyncLoadResource("ForceBuildIn/UI_Logo_Prefab").GetComponent<CP_LogoCtrl>()._logoShowDuration);

            Directory.CreateDirectory(paths.UabRootPath);
            using (ZipArchive zip = ZipFile.Open(Path.Combine(paths.UabRootPath, "ui.uab"), ZipArchiveMode.Create))
            using (StreamWriter entry = new StreamWriter(zip.CreateEntry("ForceBuildIn/UI_Logo_Prefab.prefab").Open()))
            {
                entry.Write("CP_LogoCtrl\nCP_LogoCtrl._logoShowDuration 0.5\nframe/title UILabel\n");
            }
            File.WriteAllText(paths.UabListPath, "1\nui.uab,1,1,x,ForceBuildIn/UI_Logo_Prefab.prefab\n");
            ResourceMgr.Init(paths);
            GameObject logo = ResourceMgr.SyncLoadResource("ForceBuildIn/UI_Logo_Prefab");
            Assert.Equal(0.5f, logo.GetComponent<CP_LogoCtrl>()._logoShowDuration);
            Assert.NotNull(logo.transform.Find("frame/title").GetComponent<UILabel>());
        }

        // The city plate's placeholder carries the UIScript that CreateCityUI hands the city id.
        [Fact]
        public void CreateCityUIFromLuaPlacesThePlateOverItsCity()
        {
            ResourceMgr.Init(new PathProvider());
            LuaUab.Write("bootstrap_city", "local entry = new_entry('city')\nfunction entry.plate(city) return cs.CreateCityUI(7, 12, 30, city) end\nreturn entry");
            ScriptMgr.Instance().Init("bootstrap_city");
            GameObject city = new GameObject("city7");

            GameObject plate = CityUIManager.Instance().GetItem(Convert.ToInt64(ScriptMgr.Instance().CallLua("plate", city)));
            CityUIManager.Instance().Clear();
            Assert.Same(city.transform, plate.transform.parent);
            Assert.Equal(new Vector3(12, 0, 30), plate.transform.position);
            Assert.Equal(7, plate.GetComponent<UIScript>().param1);
        }

        // NGUI's click on the active object of that name, as the Player sends it, and a frame.
        private static void Click(string name)
        {
            GameObject.Find(name).SendMessage("OnClick");
            Engine.Step(0.05f);
        }
    }
}
