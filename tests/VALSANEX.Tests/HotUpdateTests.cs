/*
 * Runs the hot-update client against a ContentServer started in-process on a free loopback port.
 * The server serves a temporary content folder holding a version file and a code folder. The
 * constructor sets VALSANEX_PERSISTENT so the client's local paths fall under the same temporary
 * root. Dispose stops the server, resets the engine, restores the variable and deletes the folder.
 * Coroutine steps run through Run, which pumps Engine frames until the routine ends, and downloads
 * and requests are awaited with Wait, which gives up after about five seconds.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using VALSANEX.Core;
using VALSANEX.Game;
using Xunit;

namespace VALSANEX.Tests
{
    // The hot update against the real content server (in-process, a free port, a temp content folder):
    // the list diff, the checksum check of a download and the version compare.
    [Collection("Engine")]
    public class HotUpdateTests : IDisposable
    {
        // The init steps' view of the game: the settings only.
        private class TestGame : IGame
        {
            /// <summary>
            /// The only state the test game carries: the settings object read and written through
            /// Data.
            /// </summary>
            private readonly GameData _data = new GameData();

            public override IGameData Data
            {
                get { return _data; }
            }

            public override GameInitializer GetInitializer()
            {
                return null;
            }

            public override bool ParseServerInfo(string json)
            {
                return false;
            }
        }

        private readonly string _root = Path.Combine(Path.GetTempPath(), "valsanex-hotupdate-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Saved so Dispose can put the variable back for other tests.
        /// </summary>
        private readonly string _oldPersistent = Environment.GetEnvironmentVariable("VALSANEX_PERSISTENT");
        private readonly ContentServer _server;

        public HotUpdateTests()
        {
            Engine.Reset();
            Directory.CreateDirectory(Content("code"));
            // The server's version file, read as 1.1.0 in the version test.
            File.WriteAllText(Content("V"), "1.1.0");
            Environment.SetEnvironmentVariable("VALSANEX_PERSISTENT", Path.Combine(_root, "persistent"));
            // Binding port 0 lets the OS choose a free port; the listener is stopped at once and
            // only its number is passed to the server.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _server = new ContentServer(port, Content(), new ServerSettings(new string[0]));
            _server.Start();
        }

        public void Dispose()
        {
            _server.Dispose();
            Engine.Reset();
            Environment.SetEnvironmentVariable("VALSANEX_PERSISTENT", _oldPersistent);
            Directory.Delete(_root, true);
        }

        [Fact]
        public void ChangedAndNewFilesAreDownloadedAndDroppedOnesRemoved()
        {
            // On the server, a.uab has changed and b.uab is new.
            File.WriteAllText(Content("code", "a.uab"), "a, new");
            File.WriteAllText(Content("code", "b.uab"), "b");
            PathProvider paths = new PathProvider();
            Directory.CreateDirectory(paths.UabRootPath);
            // On the client, an old a.uab and a c.uab that the server no longer lists.
            File.WriteAllText(Path.Combine(paths.UabRootPath, "a.uab"), "a, old");
            File.WriteAllText(Path.Combine(paths.UabRootPath, "c.uab"), "c");
            // The local code list names a.uab and c.uab, so the diff finds a changed, b added and
            // c dropped.
            File.WriteAllText(paths.CodeListPath, "1\na.uab,1,6,x\nc.uab,1,1,y\n");
            File.WriteAllText(paths.UabListPath, "0\n");
            Assert.Equal(ResourceMgr.InitStatus.InitSucceed, ResourceMgr.Init(paths, null));
            TestGame game = new GameObject("game").AddComponent<TestGame>();
            // The downloader takes its base address from the game settings.
            game.Data.AssetBundleUrl = _server.Url + "res/Android/";

            HotBytesDownloader downloader = new HotBytesDownloader();
            // The steps run in this order: code list, version, hot bytes list, then the remove and
            // download lists, the removal and the downloads.
            Run(game, downloader.DownloadCodeList());
            Run(game, downloader.DownloadResVersion());
            Assert.True(downloader.ShouldDownloadHotbytesList());
            Run(game, downloader.DownloadHotBytesList());
            ResourceMgr.BundleListUpdated = true;
            downloader.BuildRemoveAndDownloadList();
            // Two downloads: a.uab because it changed and b.uab because it is new; c.uab is only
            // removed.
            Assert.Equal(2, downloader.TotalDownloadableCount);
            downloader.RemoveOutdateHotBytes();
            Run(game, downloader.DownloadHotBytes());

            Assert.Null(downloader.Error);
            Assert.True(downloader.IsSuccess);
            Assert.Equal("a, new", File.ReadAllText(Path.Combine(paths.UabRootPath, "a.uab")));
            Assert.Equal("b", File.ReadAllText(Path.Combine(paths.UabRootPath, "b.uab")));
            Assert.False(File.Exists(Path.Combine(paths.UabRootPath, "c.uab")));
            CodeInfoFile local = new CodeInfoFile();
            Assert.True(local.Load(paths.CodeListPath));
            Assert.Equal(new[] { "a.uab", "b.uab" }, local.CodeItems.ConvertAll(i => i.Name));
            // The rewritten local list holds the checksum of the server's file, so a later run
            // treats a.uab as current.
            Assert.Equal(Checksum.Calculate(Content("code", "a.uab")), local.CodeItems[0].Checksum);
            // OnUpdated reloads the map, and its code version must match the saved list.
            Assert.True(ResourceMgr.OnUpdated());
            Assert.Equal(local.Version, ResourceMgr.GetUabResourceMap().CodeVersion);
        }

        [Fact]
        public void ADownloadWhoseChecksumDiffersIsNotKept()
        {
            File.WriteAllText(Content("code", "a.uab"), "a");
            string dir = Path.Combine(_root, "download");
            string url = _server.Url + "res/Android/uab/a.uab";

            // The expected checksum given here does not match the file's, so the download must
            // fail and leave no file behind.
            using (HttpDownloader2 bad = new HttpDownloader2(url, "a.uab", "0123456789abcdef0123456789abcdef", 1))
            {
                bad.DownloadAsync(dir);
                Wait(() => bad.IsDone);
                Assert.False(bad.Success);
                Assert.Equal(CLIENT_INIT_ERROR_STATE.DownloadUab_File_Is_Null, bad.DownloadError);
                Assert.False(File.Exists(Path.Combine(dir, "a.uab")));
            }
            // With the checksum of the served file, the same download succeeds and the file is
            // written to the folder.
            using (HttpDownloader2 good = new HttpDownloader2(url, "a.uab", Checksum.Calculate(Content("code", "a.uab")), 1))
            {
                good.DownloadAsync(dir);
                Wait(() => good.IsDone);
                Assert.True(good.Success);
                Assert.Equal("a", File.ReadAllText(Path.Combine(dir, "a.uab")));
            }
        }

        [Fact]
        public void TheServersVersionIsComparedByMajorAndMinor()
        {
            GameVersion server;
            using (HttpRequest request = new HttpRequest(_server.Url + "res/Android/V", HttpRequest.RequestMethod.GET))
            {
                AsyncOperation sent = request.Send();
                Wait(() => sent.isDone);
                Assert.True(request.Success);
                // Parsed from the body of the V file served from the content folder.
                server = new GameVersion(request.Text);
            }

            // The served 1.1.0 gives 101000.
            Assert.Equal(101000, server.VersionCode);
            Assert.True(new GameVersion("1.0.9") < server);
            Assert.True(new GameVersion("2.0.0") > server);
            // 1.1.7 differs from 1.1.0 only in the last part, so it compares neither lower nor
            // higher.
            GameVersion sameMinor = new GameVersion("1.1.7");
            Assert.False(sameMinor < server);
            Assert.False(sameMinor > server);
        }

        private string Content(params string[] parts)
        {
            // Every path is under the content folder of the temp root, which is the folder the
            // server serves.
            return Path.Combine(Path.Combine(_root, "content"), Path.Combine(parts));
        }

        private static void Run(MonoBehaviour host, IEnumerator routine)
        {
            // Set by Then once the routine ends; each poll steps the engine so the coroutine
            // advances.
            bool done = false;
            host.StartCoroutine(Then(routine, () => done = true));
            Wait(() =>
            {
                Engine.Step(0.02f);
                return done;
            });
        }

        private static IEnumerator Then(IEnumerator routine, Action end)
        {
            // The end action runs only after the inner routine has been yielded and resumed, so
            // done marks completion.
            yield return routine;
            end();
        }

        private static void Wait(Func<bool> done)
        {
            // Up to 500 polls 10 ms apart, about 5 s in all; the final assert turns a timeout into
            // a test failure instead of a hang.
            for (int i = 0; i < 500 && !done(); i++)
            {
                Thread.Sleep(10);
            }
            Assert.True(done());
        }
    }
}
