/*
 * Boots the real ScriptMgr on a generated bootstrap script and calls C# exports through the Lua cs
 * table. It then checks their effects on the C# side: audio channels, quality and screen settings,
 * SDK login and order data, and HTTP callbacks. Boot splices each test's Lua functions into an
 * entry that also has cs(name, ...), so a test can call any export directly with CallLua. Engine
 * state is shared through the Engine collection, so tests that read a singleton release it before
 * booting, and global settings are restored in finally blocks.
 */
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using VALSANEX.Core;
using VALSANEX.Game;
using Xunit;

namespace VALSANEX.Tests
{
    // From Lua: the real ScriptMgr with cs registered calls the sound, quality, SDK and web exports.
    [Collection("Engine")]
    public class LuaExportsTests : LuaTestBase
    {
        // Boots "bootstrap_exports": the built-in scripts plus an entry whose cs(name, ...) calls cs[name](...).
        private static ScriptMgr Boot(string body = "")
        {
            // The test's body goes between the cs helper and return entry, so its functions are
            // added to the same entry table.
            LuaUab.Write("bootstrap_exports", "local entry = new_entry('exports')\nfunction entry.cs(name, ...) return cs[name](...) end\n" + body + "\nreturn entry");
            ScriptMgr mgr = ScriptMgr.Instance();
            // Init reports failure as false, and the test stops there.
            Assert.True(mgr.Init("bootstrap_exports"));
            return mgr;
        }

        // What the AudioPlayer's channel of that type holds: "clip playing|stopped[ paused]".
        private static string Channel(AUDIO_TYPE type)
        {
            // Reads the private m_channels dictionary, keyed by AUDIO_TYPE, from the current
            // AudioPlayer instance by reflection.
            IDictionary channels = (IDictionary)typeof(AudioPlayer).GetField("m_channels", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AudioPlayer.Instance());
            object c = channels[type];
            // Each channel's clip, playing and paused values are read as public fields by name.
            Func<string, object> field = name => c.GetType().GetField(name).GetValue(c);
            AudioClip clip = (AudioClip)field("clip");
            return (clip == null ? "none" : clip.name) + ((bool)field("playing") ? " playing" : " stopped") + ((bool)field("paused") ? " paused" : "");
        }

        [Fact]
        public void LuaPlaysPausesAndSwitchesMusicOffOnTheAudioChannels()
        {
            // Releasing the singleton gives a fresh AudioPlayer with empty channels.
            Singleton<AudioPlayer>.Release();
            ScriptMgr mgr = Boot(@"
function entry.play()
    cs.PlaySound(0, 'Audio/Bgm/city', true)
    cs.PlaySound(7, 'Audio/Npc/hit', false)
end");
            mgr.CallLua("play");
            // Type 0 lands on the scene music channel and type 7 on the NPC channel.
            Assert.Equal("Audio/Bgm/city playing", Channel(AUDIO_TYPE.AT_SCENE_BGM));
            Assert.Equal("Audio/Npc/hit playing", Channel(AUDIO_TYPE.AT_NPC));

            // CallLua with "cs" goes through entry.cs to cs.PauseSound(7).
            mgr.CallLua("cs", "PauseSound", 7);
            Assert.Equal("Audio/Npc/hit playing paused", Channel(AUDIO_TYPE.AT_NPC));
            mgr.CallLua("cs", "UnPauseSound", 7);
            Assert.Equal("Audio/Npc/hit playing", Channel(AUDIO_TYPE.AT_NPC));

            // Music off stops the music channels only, and music played meanwhile waits; on again, the loops go on.
            mgr.CallLua("cs", "EnableMusic", false);
            // Type 5 is the UI music channel; played while music is off, its clip is set but stays
            // stopped.
            mgr.CallLua("cs", "PlaySound", 5, "Audio/Bgm/ui", true);
            Assert.Equal("Audio/Bgm/city stopped", Channel(AUDIO_TYPE.AT_SCENE_BGM));
            Assert.Equal("Audio/Bgm/ui stopped", Channel(AUDIO_TYPE.AT_UI_BGM));
            Assert.Equal("Audio/Npc/hit playing", Channel(AUDIO_TYPE.AT_NPC));
            mgr.CallLua("cs", "EnableMusic", true);
            // Turning music on again starts the looping UI music.
            Assert.Equal("Audio/Bgm/ui playing", Channel(AUDIO_TYPE.AT_UI_BGM));
        }

        [Fact]
        public void LuaQualityLevelSetsShaderLodQualitySettingsSceneRootsAndResolution()
        {
            // Releasing the QualityManager makes the levels below start from a fresh instance.
            Singleton<QualityManager>.Release();
            SceneQuality scene = new GameObject("Scene").AddComponent<SceneQuality>();
            scene._lowQualityRoot = new GameObject("low");
            scene._midQualityRoot = new GameObject("mid");
            scene._highQualityRoot = new GameObject("high");
            Engine.Step(0.02f);
            ScriptMgr mgr = Boot(@"
function entry.quality(level)
    cs.SetQualityLevel(level)
    cs.SetResolution()
    return cs.GetCurrentQualityLevel()
end");
            // QualitySettings' level is read from its private static field s_level.
            FieldInfo settingsLevel = typeof(QualitySettings).GetField("s_level", BindingFlags.NonPublic | BindingFlags.Static);
            try
            {
                // On the stand-in's 1280x720 screen: Low is 2/3 but at least 640 high, Medium halfway to native.
                int[][] expected = { new[] { 250, 0, 1138, 640 }, new[] { 400, 1, 1209, 680 }, new[] { 600, 2, 1280, 720 } };
                for (int level = 1; level <= 3; level++)
                {
                    // Lua numbers come back as double, so the level is compared as one.
                    Assert.Equal((double)level, mgr.CallLua("quality", level));
                    int[] e = expected[level - 1];
                    Assert.Equal(e, new[] { Shader.globalMaximumLOD, (int)settingsLevel.GetValue(null), Screen.width, Screen.height });
                    // The low root stays on at every level, the mid root from level 2 and the high
                    // root only at 3.
                    Assert.Equal(new[] { true, level >= 2, level >= 3 },
                        new[] { scene._lowQualityRoot.activeSelf, scene._midQualityRoot.activeSelf, scene._highQualityRoot.activeSelf });
                }
            }
            finally
            {
                // Put back so later tests see the native 1280 × 720 screen.
                Screen.SetResolution(1280, 720, true);
            }
        }

        [Fact]
        public void LuaSeesTheSdkLoginTheNativeSideReportsAndOrdersStayUnpaid()
        {
            global::Game game = new GameObject("Game").AddComponent<global::Game>();
            // SdkCallback receives the native side's messages, sent by SendMessage to this object.
            GameObject native = new GameObject("SdkCallback");
            native.AddComponent<SdkCallback>();
            ScriptMgr mgr = Boot(@"
function entry.order()
    cs.OrderGoods('gem_60', 6, '60 gems', 1, 'a pile of gems', 'r1')
    return cs.CallSdkMethodReturnBool('VALSANEXPay', 'gem_60', 6)
end");
            Assert.Equal(false, mgr.CallLua("cs", "IsSDKLogined"));

            // The login result is JSON whose data field is itself a JSON string, carrying uid u7
            // and sid s7 with code 0.
            native.SendMessage("OnSdkLoginResult", "{\"code\":0,\"data\":\"{\\\"msg\\\":\\\"ok\\\",\\\"uid\\\":\\\"u7\\\",\\\"sid\\\":\\\"s7\\\"}\"}");
            Assert.Equal(true, mgr.CallLua("cs", "IsSDKLogined"));
            Assert.Equal("u7", game.GetSdk().Data.SdkUId);
            // The unique device id comes back as DataSDK.LocalId.
            Assert.Equal(DataSDK.LocalId, mgr.CallLua("cs", "CallSdkMethodReturnString", "GetUniqueDeviceId"));

            // The order reaches the SDK as Lua gave it; nothing pays it.
            Assert.Equal(false, mgr.CallLua("order"));
            PlatformSdk sdk = (PlatformSdk)game.GetSdk();
            // The second value arrives as the Lua double 6.0, while the fourth is held as the int
            // 1.
            Assert.Equal(new object[] { "gem_60", 6.0, "60 gems", 1, "a pile of gems", "r1" }, sdk.LastOrder);
            // The last recorded SDK call holds the method name and its arguments as an array.
            object[] call = sdk.Calls[sdk.Calls.Count - 1];
            Assert.Equal("VALSANEXPay", call[0]);
            Assert.Equal(new object[] { "gem_60", 6.0 }, (object[])call[1]);
        }

        [Fact]
        public void LuaHttpGetAndPostsCallBackWithTheResponseBody()
        {
            // Port 0 lets the OS pick a free port for the listener.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            HttpListener server = new HttpListener();
            server.Prefixes.Add("http://127.0.0.1:" + port + "/");
            server.Start();
            // Echoes "METHOD path body".
            Task.Run(async () =>
            {
                // Runs until Close; the closed listener makes GetContextAsync throw, which ends
                // the loop.
                while (server.IsListening)
                {
                    HttpListenerContext ctx;
                    try
                    {
                        ctx = await server.GetContextAsync();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                    // A GET has an empty body, hence the trailing space in "GET /news ".
                    byte[] answer = Encoding.UTF8.GetBytes(ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath + " " + body);
                    ctx.Response.OutputStream.Write(answer, 0, answer.Length);
                    ctx.Response.Close();
                }
            });
            try
            {
                // A Game object is put in the scene before the HTTP exports are called.
                new GameObject("Game").AddComponent<global::Game>();
                string url = "http://127.0.0.1:" + port;
                ScriptMgr mgr = Boot(@"
local got = {}
function entry.send(url)
    cs.HttpRequestGet(url .. '/news', function(body, err) got.get = body end)
    cs.HttpRequestPost(url .. '/post', { name = 'Ann' }, function(body, err) got.post = body end)
    cs.HttpRequest(url .. '/req', 'hello', 'hello', function(body, err) got.signed = body end, true)
end
function entry.got(k) return got[k] end");
                mgr.CallLua("send", url);
                DateTime until = DateTime.UtcNow.AddSeconds(10);
                // Polls for all three results for up to 10 s, stepping the engine each time so the
                // response callbacks can run.
                while ((mgr.CallLua("got", "get") == null || mgr.CallLua("got", "post") == null || mgr.CallLua("got", "signed") == null) && DateTime.UtcNow < until)
                {
                    Engine.Step(0.02f);
                    System.Threading.Thread.Sleep(5);
                }
                Assert.Equal("GET /news ", mgr.CallLua("got", "get"));
                // The Lua table {name = 'Ann'} is sent as the form body name=Ann.
                Assert.Equal("POST /post name=Ann", mgr.CallLua("got", "post"));
                // With the last argument true, the body "hello" is sent as req_info together with
                // an md5 field.
                Assert.Equal("POST /req req_info=hello&md5=5d41402abc4b2a76b9719d911017c592", mgr.CallLua("got", "signed"));
            }
            finally
            {
                // Closing the server stops the echo loop, even when an assert fails.
                server.Close();
            }
        }
    }
}
