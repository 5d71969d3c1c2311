using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using VALSANEX.Game;
using Xunit;

namespace VALSANEX.Tests
{
    // J1/J2: the start as the Player runs it, with no server to reach.
    public class StartTests : IDisposable
    {
        public StartTests()
        {
            Environment.SetEnvironmentVariable("VALSANEX_PERSISTENT", Path.Combine(Path.GetTempPath(), "valsanex-start-" + Guid.NewGuid().ToString("N")));
            Engine.Reset();
        }

        public void Dispose()
        {
            Engine.Reset();
        }

        [Fact]
        public void LogoThenLoginViewThenServerInfoErrorAndRetryRunsTheStepsAgain()
        {
            Resources.Register("ForceBuildIn/UI_Logo_Prefab", typeof(CP_LogoCtrl));
            Resources.Register("ForceBuildIn/UI_Login_View", typeof(UILoginViewNew));
            new GameObject("GameEntry").AddComponent<GameEntry>();
            // The entrance at a port where nothing listens.
            TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            global::Game.Instance().Data.EntranceUrl = "http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port + "/entrance";
            closed.Stop();

            Engine.Step(0.1f);
            Assert.NotNull(GameObject.Find("UI_Logo_Prefab(Clone)"));
            Assert.Null(GameObject.Find("UI_Login_View(Clone)"));

            Engine.Step(0.1f);
            Assert.Null(GameObject.Find("UI_Logo_Prefab(Clone)"));
            Assert.NotNull(GameObject.Find("UI_Login_View(Clone)"));

            int asked = DataSDK.Events.FindAll(e => (string)e[0] == "GetServerInfo").Count;
            StepUntilErrorBox();
            Assert.Equal(CLIENT_INIT_STATE.GetServerInfo, global::Game.Instance().GetInitializer().State);
            Assert.Equal(CLIENT_INIT_ERROR_STATE.FailedToAccessEntrance, global::Game.Instance().GetInitializer().ErrorState);
            Assert.Equal("Getting server info...", Label("m_kLabInitInfo"));
            Assert.StartsWith("Cannot reach the server", Label("m_kLabMsgBox"));
            Assert.Equal("Retry", Label("m_kLblConfirm"));

            GameObject.Find("m_kBtnConfirm").SendMessage("OnClick");
            Assert.Null(GameObject.Find("m_kMsgBox"));
            StepUntilErrorBox();
            Assert.Equal(asked + 2, DataSDK.Events.FindAll(e => (string)e[0] == "GetServerInfo").Count);
        }

        // Frames until the init stops on an error, then one for the login view to show its box.
        private static void StepUntilErrorBox()
        {
            for (int i = 0; i < 500 && global::Game.Instance().GetInitializer().ErrorState == CLIENT_INIT_ERROR_STATE.None; i++)
            {
                Engine.Step(0.05f);
                Thread.Sleep(10);
            }
            Engine.Step(0.05f);
            Assert.NotNull(GameObject.Find("m_kMsgBox"));
        }

        private static string Label(string name)
        {
            return GameObject.Find(name).GetComponent<UILabel>().text;
        }
    }
}
