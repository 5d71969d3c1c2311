using Xunit;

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
    }
}
