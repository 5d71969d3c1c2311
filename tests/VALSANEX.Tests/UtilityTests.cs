using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Text;
using UnityEngine;
using VALSANEX.Core;
using XEngine;
using Xunit;

// The engine stand-in is one static world: test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VALSANEX.Tests
{
    // Public utilities of the first commit.
    public class UtilityTests
    {
        [Fact]
        public void BitFlagsOfAByteArrayAreCountedFromTheLowBitOfEachByte()
        {
            byte[] flags = new byte[2];
            // Bit 10 lies in byte 10 / 8 = 1, at bit 10 % 8 = 2, so that byte becomes 0x04.
            Assert.True(BitOperator.SetBitFlag(flags, 10, true));
            Assert.Equal(0x04, flags[1]);
            Assert.True(BitOperator.GetBitFlag(flags, 10));
            Assert.True(BitOperator.SetBitFlag(flags, 10, false));
            Assert.False(BitOperator.GetBitFlag(flags, 10));
            // Two bytes hold bits 0 to 15, so index 16 is refused and false is returned. A null
            // array also reads as false.
            Assert.False(BitOperator.SetBitFlag(flags, 16, true));
            Assert.False(BitOperator.GetBitFlag(null, 0));
            // This is the int overload. Bit 31 is the sign bit, and index 32 is outside an int, so
            // even -1, with every bit set, gives false.
            Assert.True(BitOperator.GetBitFlag(1 << 31, 31));
            Assert.False(BitOperator.GetBitFlag(-1, 32));
        }

        [Fact]
        public void ZipRoundTripKeepsFoldersAndReadsOneEntryToMemory()
        {
            // A unique temp root, removed with everything under it in finally.
            string root = Path.Combine(Path.GetTempPath(), "valsanex-zip-" + System.Guid.NewGuid().ToString("N"));
            string source = Path.Combine(root, "src");
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            File.WriteAllText(Path.Combine(source, "a.lua"), "return 1");
            File.WriteAllText(Path.Combine(source, "sub", "b.txt"), "bee");
            string zip = Path.Combine(root, "out", "pack.uab");
            try
            {
                // The out folder is never created here, so Zip makes it itself.
                ZipHelper.Zip(source, zip);
                // Entry names are relative to the source folder and use forward slashes.
                Assert.Equal("bee", System.Text.Encoding.UTF8.GetString(ZipHelper.ExtractFileToMemory(zip, "sub/b.txt")));
                // A missing entry gives null, not an exception.
                Assert.Null(ZipHelper.ExtractFileToMemory(zip, "missing.txt"));

                // Starting at -1 shows whether the progress callback ran with a non-negative
                // value.
                int progress = -1;
                ZipHelper.Unzip(zip, Path.Combine(root, "unzipped"), p => progress = p);
                Assert.Equal("return 1", File.ReadAllText(Path.Combine(root, "unzipped", "a.lua")));
                Assert.Equal("bee", File.ReadAllText(Path.Combine(root, "unzipped", "sub", "b.txt")));
                Assert.True(progress >= 0);
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void GZipRoundTripRestoresTheFolderTree()
        {
            string root = Path.Combine(Path.GetTempPath(), "valsanex-gz-" + Guid.NewGuid().ToString("N"));
            string source = Path.Combine(root, "src");
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            File.WriteAllText(Path.Combine(source, "a.txt"), "alpha");
            File.WriteAllText(Path.Combine(source, "sub", "b.txt"), "beta");
            try
            {
                // As with Zip, the out folder does not exist beforehand, so UnGZip has to create
                // it along with sub.
                ZipHelper.GZip(source, Path.Combine(root, "pack.tar.gz"));
                ZipHelper.UnGZip(Path.Combine(root, "pack.tar.gz"), Path.Combine(root, "out"));
                Assert.Equal("alpha", File.ReadAllText(Path.Combine(root, "out", "a.txt")));
                Assert.Equal("beta", File.ReadAllText(Path.Combine(root, "out", "sub", "b.txt")));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void RsaDecryptsWithThePrivateKeyWhatItEncryptedWithThePublicOne()
        {
            // A fresh 1024-bit key for each run. ToXmlString(false) gives only the public part,
            // used to encrypt; ToXmlString(true) includes the private part, used to decrypt.
            using (System.Security.Cryptography.RSA key = System.Security.Cryptography.RSA.Create(1024))
            {
                string cipher = global::RSA.RSAEncrypt(key.ToXmlString(false), "帐号 account");
                // The cipher is Base64. Its decoded bytes must differ from the plain UTF-8 text,
                // and the non-ASCII characters test the UTF-8 round trip.
                Assert.NotEqual("帐号 account", Encoding.UTF8.GetString(Convert.FromBase64String(cipher)));
                Assert.Equal("帐号 account", global::RSA.RSADecrypt(key.ToXmlString(true), cipher));
            }
        }

        [Fact]
        public void CustomPrefsKeepTheirTypesAfterAReloadFromTheFile()
        {
            string folder = Path.GetDirectoryName(CustomPrefs.prefsFilePath);
            // Records the parent folder only when the prefs folder is missing, so finally removes
            // only what this test created.
            string made = Directory.Exists(folder) ? null : Path.GetDirectoryName(folder);
            Directory.CreateDirectory(folder);
            try
            {
                CustomPrefs.SetBool("j28.flag", true);
                CustomPrefs.SetInt("j28.count", 7);
                CustomPrefs.SetString("j28.name", "valsanex");
                // ReadFromFile reloads what the setters wrote to prefsFilePath, and each value
                // must come back with its own type.
                CustomPrefs.ReadFromFile();
                Assert.True(CustomPrefs.GetBool("j28.flag", false));
                Assert.Equal(7, CustomPrefs.GetInt("j28.count", 0));
                Assert.Equal("valsanex", CustomPrefs.GetString("j28.name", null));
                // A key never set returns the given default.
                Assert.Equal(3, CustomPrefs.GetInt("j28.missing", 3));
            }
            finally
            {
                File.Delete(CustomPrefs.prefsFilePath);
                if (made != null)
                {
                    Directory.Delete(made, true);
                }
            }
        }

        [Fact]
        public void TkStringJoinsStripsPicksAndReverses()
        {
            Assert.Equal("a,b,c", TkString.FromList(new List<string> { "a", "b", "c" }, ","));
            Assert.Equal(string.Empty, TkString.FromArray(null, ","));
            // With true the prefix match ignores case, so "BTN_" matches "btn_" and "ok" remains.
            // With false there is no match and the result is empty.
            Assert.Equal("ok", TkString.GetFromPrefix("BTN_ok", "btn_", true));
            Assert.Equal(string.Empty, TkString.GetFromPrefix("BTN_ok", "btn_", false));
            Assert.Equal("icon", TkString.GetFromSuffix("icon.png", ".png", false));
            // Both '|' and ';' separate tokens, so "a|b;c" has tokens a, b and c, and index 2 is
            // "c". An index past the last token gives null.
            Assert.Equal("c", TkString.GetToken("a|b;c", 2, '|', ';'));
            Assert.Null(TkString.GetToken("a|b", 2, '|'));
            Assert.Equal("cba", TkString.Reverse("abc"));
        }

        [Fact]
        public void SwapExchangesTheCallersValues()
        {
            string s = "x", t = "y";
            Utility.Swap(ref s, ref t);
            Assert.Equal("yx", s + t);
            int a = 5, b = 3;
            Utility.Swap(ref a, ref b);
            Assert.Equal(new[] { 3, 5 }, new[] { a, b });
            long c = 1L << 40, d = -2;
            Utility.Swap(ref c, ref d);
            Assert.Equal(new[] { -2L, 1L << 40 }, new[] { c, d });
        }

        /// <summary>
        /// The counter lives outside Listener so the count survives after a listener is collected.
        /// </summary>
        private class Hits
        {
            public int Count;
        }

        private class Listener
        {
            private readonly Hits m_hits;

            public Listener(Hits hits)
            {
                m_hits = hits;
            }

            public void Hit()
            {
                m_hits.Count++;
            }
        }

        /// <summary>
        /// Three rounds of collection and finalizers, so objects reachable only through finalizers
        /// are also gone.
        /// </summary>
        private static void Collect()
        {
            for (int i = 0; i < 3; i++)
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }

        /// <summary>
        /// NoInlining keeps the Listener local to this method, so after it returns nothing but the
        /// WeakDelegate refers to it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static WeakDelegate ForAGoneListener(Hits hits)
        {
            Action call = new Listener(hits).Hit;
            return new WeakDelegate(call.Target, call.Method);
        }

        [Fact]
        public void WeakDelegateCallsItsTargetWhileItLivesAndNotAfter()
        {
            Hits hits = new Hits();
            Listener listener = new Listener(hits);
            Action call = listener.Hit;
            // This one is built from a listener that stays reachable until GC.KeepAlive at the end
            // of the test.
            WeakDelegate kept = new WeakDelegate(call.Target, call.Method);
            WeakDelegate gone = ForAGoneListener(hits);
            Collect();
            kept.Handle();
            Assert.Equal(1, hits.Count);
            // The gone listener was collected, so Handle makes no call and the count stays at 1.
            gone.Handle();
            Assert.Equal(1, hits.Count);
            GC.KeepAlive(listener);
        }

        [Fact]
        public void RepeatingTimerFiresEachIntervalAndHoldsWhilePaused()
        {
            // The reset starts engine time from zero, so the interval counts from here.
            Engine.Reset();
            List<object> fired = new List<object>();
            TimerRepeat timer = new TimerRepeat();
            // The interval is 2 s, and "tick" is the value passed to the callback each time it
            // fires.
            timer.Initialize(0, new TimeManager(), 2f, p => fired.Add(p), "tick");
            Action<float, int> step = (dt, expected) =>
            {
                Engine.Step(dt);
                timer.Update();
                Assert.Equal(expected, fired.Count);
            };
            // At 1, 2 and 3 s the timer fires once, at 2 s, and by 3 s it is 1 s into the next
            // interval.
            step(1f, 0);
            step(1f, 1);
            step(1f, 1);
            // Paused with 1 s of the interval left: nothing fires until Resume, then that 1 s runs.
            timer.Pause();
            step(5f, 1);
            timer.Resume();
            step(0.5f, 1);
            step(0.5f, 2);
            // The next cycles take the full 2 s again.
            step(1f, 2);
            step(1f, 3);
            Assert.Equal("tick", fired[0]);
            Engine.Reset();
        }

        [Fact]
        public void WarItemInstanceAppliesQueuedChangesInOrderOnce()
        {
            WarItemInstance war = new WarItemInstance();
            war.HandleProtolInformation(new i_global_war_pworld32_information { battle_info = new List<uint> { 0 }, type = new List<uint> { 1 } });
            war.HandleProtolInformationChange(new List<i_global_war_pworld32_information_change>
            {
                new i_global_war_pworld32_information_change { id = 4, battle_info = new List<uint> { 2 } },
                new i_global_war_pworld32_information_change { id = 5, battle_info = new List<uint> { 3 }, type = new List<uint> { 9 } },
            });
            // GetChange finds a queued change by its id before anything is applied.
            Assert.Equal(5u, war.GetChange(5).id);
            // Changes apply in queue order, so id 5's battle_info of 3 overwrites id 4's 2, and id
            // 5's type of 9 replaces 1. Afterwards the queue is empty.
            war.ApplyChanges();
            Assert.Equal(new List<uint> { 3 }, war.GetInformation().battle_info);
            Assert.Equal(new List<uint> { 9 }, war.GetInformation().type);
            Assert.Empty(war.GetChanges());
            Assert.Null(war.GetChange(5));
        }

        [Fact]
        public void SystemInfoStartsWithItsHeaderLine()
        {
            // The header is split on Environment.NewLine, and only its first two lines are
            // checked.
            string[] lines = SystemInfoPrinter.PrintSystemInfo().Split(Environment.NewLine);
            Assert.StartsWith("SystemInfo: ---", lines[0]);
            Assert.StartsWith("Screen Width: ", lines[1]);
        }
    }
    // UTF8String's tables fill from Lua's Lan on first use, through the real ScriptMgr.
    [Collection("Engine")]
    public class UTF8StringTests
    {
        /// <summary>
        /// NoInlining keeps this read of UTF8String in its own method, so the read happens only
        /// when the method is called, after ScriptMgr.Init has loaded Lua.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string[] ChatTypes()
        {
            return UTF8String.m_kChatType;
        }

        [Fact]
        public void TablesHoldWhatLuaLanAnswersForTheirKeys()
        {
            string persistent = Path.Combine(Path.GetTempPath(), "valsanex-lan-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("VALSANEX_PERSISTENT", persistent);
            Engine.Reset();
            // The bundle is unloaded first so the bundle LuaUab.Write builds is the one loaded.
            ResourceMgr.UnloadTextBundle("lua.uab");
            ResourceMgr.Init(new PathProvider());
            try
            {
                // Lan wraps each key in angle brackets, so every table entry shows which key it
                // asked for. Keys are numbered from 1, so index 3 of the name errors holds
                // "<CharacterNameError4>".
                LuaUab.Write("bootstrap_lan", "local entry = new_entry('lan')\nfunction entry.Lan(key) return '<' .. key .. '>' end\nreturn entry");
                Assert.True(ScriptMgr.Instance().Init("bootstrap_lan"));
                Assert.Equal(new[] { "<ChatType1>", "<ChatType2>" }, ChatTypes());
                Assert.Equal("<CharacterNameError4>", UTF8String.m_kCharacterNameError[3]);
            }
            finally
            {
                ScriptMgr.Release();
                ResourceMgr.UnloadTextBundle("lua.uab");
                Engine.Reset();
                // The persistent folder is deleted only if the test created it.
                if (Directory.Exists(persistent))
                {
                    Directory.Delete(persistent, true);
                }
            }
        }
    }
}
