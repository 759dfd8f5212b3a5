using Xunit;

namespace CopyProtectSoftware
{
    public class CpsServiceTests
    {
        [Fact]
        public void HashIsLowerCaseHexMd5()
        {
            Assert.Equal("5d41402abc4b2a76b9719d911017c592", Common.ComputeHashAsString("hello"));
        }
    }
}
