/*
 * Drives RemoteCtrl against a DebugServer on two free loopback ports, typing console commands into
 * the server and stepping the engine until the client registers. It then checks two things: that
 * Debug.Log lines reach the server's printed output tagged with the client's log id, and that a
 * file the server is told to download becomes what RemoteCtrl.LoadFromDebug returns and what
 * ScriptMgr.Init loads in place of the built-in Lua, until the debug switch goes off. A second
 * test sends all 256 byte values through a download. Each test has its own temp root, and Dispose
 * deletes it and restores the persistent-folder variable.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

namespace VALSANEX.Tests
{
    // RemoteCtrl against the remote-debug stand-in on free ports (the client's settings name them):
    // it registers, its log lines reach the server, and a typed download overrides a Lua file that
    // ScriptMgr then loads. The Lua text below is the built-in one; the served file is the override.
    [Collection("Engine")]
    public class RemoteDebugTests : IDisposable
    {
        private const string BuiltIn = "return { Init = function() end, origin = function() return 'built in' end }";
        private const string Served = "return { Init = function() end, origin = function() return 'from the debug server' end }";

        /// <summary>
        /// A new Guid per instance, and xUnit builds one instance per test, so every test writes
        /// under a root of its own.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "valsanex-remote-debug-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Read before the constructor overwrites the variable, so Dispose can put back whatever
        /// was there, including null.
        /// </summary>
        private readonly string _oldPersistent = Environment.GetEnvironmentVariable("VALSANEX_PERSISTENT");

        public RemoteDebugTests()
        {
            Engine.Reset();
            Environment.SetEnvironmentVariable("VALSANEX_PERSISTENT", Path.Combine(_root, "persistent"));
            new GameObject("Game").AddComponent<global::Game>();
            // The fallback loader answers bootstrap_test.lua with the BuiltIn text and any other
            // file with no bytes; this is what Init finds while no download overrides it.
            ResourceMgr.SetLoadAssetFallbackFunc(null, (bundle, file) => Encoding.UTF8.GetBytes(file == "bootstrap_test.lua" ? BuiltIn : ""), null);
        }

        public void Dispose()
        {
            ScriptMgr.Instance().ReleaseLuaState();
            // Clears the loader so later tests in the Engine collection do not get this test's
            // BuiltIn text.
            ResourceMgr.SetLoadAssetFallbackFunc(null, null, null);
            VALSANEX.Singleton<ScriptMgr>.Release();
            Engine.Reset();
            Environment.SetEnvironmentVariable("VALSANEX_PERSISTENT", _oldPersistent);
            // Recursive delete of the whole root, which holds both the persistent folder and the
            // server folder.
            Directory.Delete(_root, true);
        }

        private static int FreePort()
        {
            // Port 0 makes the OS pick a free ephemeral port; reading it and then stopping the
            // listener leaves that number for the servers to bind.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Runs up to frames steps of 0.02 s with a 10 ms sleep after each, giving the server's
        /// threads time to answer; with the default 500 that is at least 5 s of waiting.
        /// </summary>
        private static bool StepUntil(Func<bool> done, int frames = 500)
        {
            for (int i = 0; i < frames && !done(); i++)
            {
                Engine.Step(0.02f);
                Thread.Sleep(10);
            }
            // The condition is checked once more after the loop, so a condition met by the last
            // step still counts as success.
            return done();
        }

        [Fact]
        public void RemoteCtrlRegistersSendsLogLinesAndADownloadOverridesALuaFile()
        {
            StringWriter printed = new StringWriter();
            string folder = Path.Combine(_root, "server");
            Directory.CreateDirectory(Path.Combine(folder, "downloads"));
            File.WriteAllText(Path.Combine(folder, "downloads", "bootstrap_test.lua"), Served);
            int port = FreePort();
            int httpPort = FreePort();
            // The server writes from its own threads, so the writer is wrapped to serialise those
            // writes while the test reads printed.
            using (DebugServer server = new DebugServer(port, httpPort, folder, TextWriter.Synchronized(printed)))
            {
                server.Start();
                server.Typed("debug log on");
                // This switch gates the downloads: once it is typed off at the end, LoadFromDebug
                // returns null again.
                server.Typed("debug debug on");
                global::Game.Instance().Data.RemoteDebugPort = port;
                global::Game.Instance().Data.RemoteDebugHttpPort = httpPort;
                new GameObject("RemoteCtrl").AddComponent<RemoteCtrl>();

                // Logid stays null until the client has registered; the server then prints
                // "[debug] <id> registered".
                Assert.True(StepUntil(() => RemoteCtrl.Instance.Logid != null));
                Assert.Contains("[debug] " + RemoteCtrl.Instance.Logid + " registered", printed.ToString());
                Debug.Log("a line for the debug server");
                Assert.True(StepUntil(() => printed.ToString().Contains("a line for the debug server")));
                Assert.Contains(RemoteCtrl.Instance.Logid + " | ", printed.ToString());

                ScriptMgr.Instance().Init("bootstrap_test");
                Assert.Equal("built in", ScriptMgr.Instance().CallLua("origin"));
                // Nothing has been downloaded yet, so the "built in" answer just above came from
                // the fallback loader.
                Assert.Null(RemoteCtrl.Instance.LoadFromDebug("bootstrap_test.lua"));
                server.Typed("debug download bootstrap_test.lua");
                // While the transfer is pending the result is null; ?? turns it into an empty
                // string, so the comparison just fails and stepping continues.
                Assert.True(StepUntil(() => Served == Encoding.UTF8.GetString(RemoteCtrl.Instance.LoadFromDebug("bootstrap_test.lua") ?? new byte[0])));
                // Init runs again so the downloaded text is loaded; the changed answer shows the
                // download wins over the fallback loader.
                ScriptMgr.Instance().Init("bootstrap_test");
                Assert.Equal("from the debug server", ScriptMgr.Instance().CallLua("origin"));

                // With the debug switch off the downloads are not used.
                server.Typed("debug debug off");
                Assert.True(StepUntil(() => RemoteCtrl.Instance.LoadFromDebug("bootstrap_test.lua") == null));
            }
        }

        [Fact]
        public void ADownloadedBinaryFileComesBackByteForByte()
        {
            string folder = Path.Combine(_root, "server");
            Directory.CreateDirectory(Path.Combine(folder, "downloads"));
            // Every byte value from 0 to 255 appears once, so any text decoding or line-ending
            // change along the way would break the equality.
            byte[] served = Enumerable.Range(0, 256).Select(i => (byte)i).ToArray();
            File.WriteAllBytes(Path.Combine(folder, "downloads", "table.csv"), served);
            int port = FreePort();
            int httpPort = FreePort();
            using (DebugServer server = new DebugServer(port, httpPort, folder, TextWriter.Null))
            {
                server.Start();
                // Log forwarding stays off here; only the debug switch is needed for downloads to
                // be returned.
                server.Typed("debug debug on");
                global::Game.Instance().Data.RemoteDebugPort = port;
                global::Game.Instance().Data.RemoteDebugHttpPort = httpPort;
                new GameObject("RemoteCtrl").AddComponent<RemoteCtrl>();

                Assert.True(StepUntil(() => RemoteCtrl.Instance.Logid != null));
                server.Typed("debug download table.csv");
                Assert.True(StepUntil(() => served.SequenceEqual(RemoteCtrl.Instance.LoadFromDebug("table.csv") ?? new byte[0])));
            }
        }
    }
}
