using System.IO;
using Xunit;

// The engine stand-in is one static world: test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VALSANEX.Tests
{
    // J28: public utilities of the first commit.
    public class UtilityTests
    {
        [Fact]
        public void BitFlagsOfAByteArrayAreCountedFromTheLowBitOfEachByte()
        {
            byte[] flags = new byte[2];
            Assert.True(BitOperator.SetBitFlag(flags, 10, true));
            Assert.Equal(0x04, flags[1]);
            Assert.True(BitOperator.GetBitFlag(flags, 10));
            Assert.True(BitOperator.SetBitFlag(flags, 10, false));
            Assert.False(BitOperator.GetBitFlag(flags, 10));
            Assert.False(BitOperator.SetBitFlag(flags, 16, true));
            Assert.False(BitOperator.GetBitFlag(null, 0));
            Assert.True(BitOperator.GetBitFlag(1 << 31, 31));
            Assert.False(BitOperator.GetBitFlag(-1, 32));
        }

        [Fact]
        public void ZipRoundTripKeepsFoldersAndReadsOneEntryToMemory()
        {
            string root = Path.Combine(Path.GetTempPath(), "valsanex-zip-" + System.Guid.NewGuid().ToString("N"));
            string source = Path.Combine(root, "src");
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            File.WriteAllText(Path.Combine(source, "a.lua"), "return 1");
            File.WriteAllText(Path.Combine(source, "sub", "b.txt"), "bee");
            string zip = Path.Combine(root, "out", "pack.uab");
            try
            {
                ZipHelper.Zip(source, zip);
                Assert.Equal("bee", System.Text.Encoding.UTF8.GetString(ZipHelper.ExtractFileToMemory(zip, "sub/b.txt")));
                Assert.Null(ZipHelper.ExtractFileToMemory(zip, "missing.txt"));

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
    }
}
