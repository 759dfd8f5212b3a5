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

        [Fact]
        public void HardwareIdIsAStableMd5()
        {
            var hardwareId = new HardwareHelper().GetHardwareId();
            Assert.Matches("^[0-9a-f]{32}$", hardwareId);
            Assert.Equal(hardwareId, new HardwareHelper().GetHardwareId());
        }

        [Fact]
        public void ValidateWithNothingStoredFindsNoLicense()
        {
            var result = new CpsService().Validate();
            Assert.False(result.Result);
            Assert.Equal("No valid license found", result.Description);
        }
    }
}
