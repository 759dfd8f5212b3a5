/*
 * Tests hashing, the hardware ID, the service's three operations and both forms, pointing the
 * static CpsSettings.LicenseUrl at a fresh local port each time. A one-shot HTTP listener on that
 * port supplies a canned answer and returns the path and query it received; leaving the port
 * unserved gives a refused connection.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace CopyProtectSoftware
{
    public class CpsServiceTests
    {
        /// <summary>
        /// This is a well-formed refusal, which the tests expect the service to report as "No
        /// license found".
        /// </summary>
        const string Refusal = "<processresult><result>false</result></processresult>";

        static int FreePort()
        {
            // Port 0 lets the OS pick a free port. Stopping the listener releases it, so the HTTP
            // listener can claim it, or it is left closed and connections are refused.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        // Points the library at a free port with nothing listening, or, given an answer, at a listener that gives it once
        // within five seconds and returns the request's path and query.
        static Task<string> AnswerOnce(string answer)
        {
            var port = FreePort();
            CpsSettings.LicenseUrl = $"http://127.0.0.1:{port}/license";
            // Null means no listener is started, so no task is returned and connections to the
            // port are refused.
            if (answer == null)
            {
                return null;
            }
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            // Closing after five seconds stops GetContext from waiting forever when no request
            // arrives; reading Result then throws and the test fails instead of hanging.
            Task.Delay(5000).ContinueWith(task => listener.Close());
            return Task.Run(() =>
            {
                var context = listener.GetContext();
                var body = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
                // RawUrl is the path plus query exactly as the client sent it, which the tests
                // compare letter for letter.
                return context.Request.RawUrl;
            });
        }

        [Fact]
        public void HashIsLowerCaseHexMd5()
        {
            // This is the known MD5 digest of "hello", written as lowercase hex with no
            // separators.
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
        public void ActivateSendsTheMachineAndIsRefused()
        {
            CpsSettings.SoftwareCode = "SOFT1";
            var request = AnswerOnce(Refusal);
            var result = new CpsService().Activate("me@example.com", "TRANS1", "Me");
            Assert.False(result.Result);
            Assert.Equal("No license found", result.Description);
            // The expected query shows that Activate sends the email, transaction code, hardware
            // ID and software code but not the name, all unescaped.
            Assert.Equal($"/license/?activate=1&email=me@example.com&trans=TRANS1&sys={new HardwareHelper().GetHardwareId()}&soft=SOFT1", request.Result);
        }

        /// <summary>
        /// Null leaves nothing listening. An empty body is reported on its own, while an unexpected
        /// XML root gets the same description as a connection error.
        /// </summary>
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
        public void DeactivateIsRefusedOrCannotConnect()
        {
            // A plain body of false counts as a refusal for Deactivate; the second half reuses
            // this test with nothing listening.
            var request = AnswerOnce("false");
            Assert.False(new CpsService().Deactivate().Result);
            Assert.StartsWith("/license/?deactivate=1&lic=", request.Result);
            AnswerOnce(null);
            Assert.Equal("Error connecting to license server", new CpsService().Deactivate().Description);
        }

        [Fact]
        public void ActivateFormShowsTheRefusal()
        {
            var request = AnswerOnce(Refusal);
            using (var form = new ActivateForm(new CpsService()))
            {
                form.Show();
                // This relies on the form's only control being the panel, which holds the boxes in
                // name, email, code order and the request button before the close button.
                var panel = form.Controls[0];
                var boxes = panel.Controls.OfType<TextBox>().ToList();
                boxes[0].Text = "Me";
                boxes[1].Text = "me@example.com";
                boxes[2].Text = "TRANS1";
                panel.Controls.OfType<Button>().First().PerformClick();
                Assert.Contains(panel.Controls.OfType<Label>(), label => label.Text == "No license found");
                Assert.True(form.Visible);
                Assert.Contains("email=me@example.com&trans=TRANS1&", request.Result);
            }
        }

        [Fact]
        public void DeactivateConfirmationDeactivatesOnYes()
        {
            var request = AnswerOnce("false");
            // Ticks are delivered by the message loop that the modal box runs on this thread, so
            // the handler can answer Yes while Show blocks.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                foreach (var messageBox in Application.OpenForms.Cast<Form>().Where(form => form.Modal).ToList())
                {
                    messageBox.DialogResult = DialogResult.Yes;
                }
            };
            timer.Start();
            DeactivateConfirmation.Show(new CpsService());
            timer.Dispose();
            Assert.StartsWith("/license/?deactivate=1&", request.Result);
        }
    }
}
