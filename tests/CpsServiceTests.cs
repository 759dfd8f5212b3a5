using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace CopyProtectSoftware
{
    public class CpsServiceTests
    {
        const string Refusal = "<processresult><result>false</result></processresult>";

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        // Points the library at a free port with nothing listening, or, given an answer, at a listener that gives it once and returns the request's path and query.
        static Task<string> AnswerOnce(string answer)
        {
            var port = FreePort();
            CpsSettings.LicenseUrl = $"http://127.0.0.1:{port}/license";
            if (answer == null)
            {
                return null;
            }
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            return Task.Run(() =>
            {
                var context = listener.GetContext();
                var body = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
                listener.Close();
                return context.Request.RawUrl;
            });
        }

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

        [Fact]
        public async Task ActivateSendsTheMachineAndIsRefused()
        {
            CpsSettings.SoftwareCode = "SOFT1";
            var request = AnswerOnce(Refusal);
            var result = new CpsService().Activate("me@example.com", "TRANS1", "Me");
            Assert.False(result.Result);
            Assert.Equal("No license found", result.Description);
            Assert.Equal($"/license/?activate=1&email=me@example.com&trans=TRANS1&sys={new HardwareHelper().GetHardwareId()}&soft=SOFT1", await request);
        }

        [Theory]
        [InlineData(null, "Error connecting to activation server")]
        [InlineData("", "Received empty response from server")]
        [InlineData("<answer />", "Error connecting to activation server")]
        public void ActivateFailsOnABadAnswer(string answer, string description)
        {
            AnswerOnce(answer);
            var result = new CpsService().Activate("me@example.com", "TRANS1", "Me");
            Assert.False(result.Result);
            Assert.Equal(description, result.Description);
        }

        [Fact]
        public async Task DeactivateIsRefusedOrCannotConnect()
        {
            var request = AnswerOnce("false");
            Assert.False(new CpsService().Deactivate().Result);
            Assert.StartsWith("/license/?deactivate=1&lic=", await request);
            _ = AnswerOnce(null);
            Assert.Equal("Error connecting to license server", new CpsService().Deactivate().Description);
        }
    }
}
