/*
 * Tests the SecureCRT VPN add-on's Open and Close against the shared AddOnFixture. Open launches a
 * session and returns its name and process. Close then ends that process by name.
 */
namespace RemoteDesktopManager.AddOn.Tests
{
    using System.Diagnostics;

    using RemoteDesktopManager.AddOn.SecureCRTAddOn;
    using RemoteDesktopManager.AddOn.VPNAddOn;

    using Xunit;

    [Collection("AddOns")]
    public class VPNAddOnTests
    {
        private readonly AddOnFixture fixture;
        private readonly SecureCRTVPNAddOn addOn = new SecureCRTVPNAddOn();

        public VPNAddOnTests(AddOnFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void OpenStartsTheSessionAndWaitsTheDelay()
        {
            string xml = new SecureCRTConfiguration { SharedSessionsDirectory = this.fixture.ConfigFolder, SessionName = "web", UserName = "bob", OtherParameters = "/N", WaitDelay = 1 }.ToXml();
            Stopwatch stopwatch = Stopwatch.StartNew();

            VPNOpenResult result = this.addOn.Open(xml);

            // With a WaitDelay of 1, Open must block for at least 1000 ms, so the delay is in
            // seconds; the upper bound only leaves slack.
            Assert.InRange(stopwatch.ElapsedMilliseconds, 1000, 60000);
            Assert.True(result.Success);
            Assert.Equal("web", result.Name);
            // Unlike the session add-on, the expected arguments have no /T and no /L, even though
            // a user name is set.
            Assert.Equal(new[] { "/F", this.fixture.ConfigFolder, "/S", "web", "/N" }, AddOnFixture.Arguments(result.Process));
            result.Process.Kill();
        }

        [Fact]
        public void CloseEndsTheProcess()
        {
            // Closing when nothing has been opened must still report success.
            Assert.True(this.addOn.Close("web", null));
            VPNOpenResult result = this.addOn.Open(new SecureCRTConfiguration { SessionName = "web", WaitDelay = 0 }.ToXml());

            Assert.True(this.addOn.Close(result.Name, null));
            Assert.True(result.Process.WaitForExit(5000));
        }

        [Fact]
        public void CloseFailsWhenTheProcessHasAlreadyExited()
        {
            VPNOpenResult result = this.addOn.Open(new SecureCRTConfiguration { SessionName = "web", WaitDelay = 0 }.ToXml());
            result.Process.Kill();
            result.Process.WaitForExit();

            // Close must report failure once the opened process has already exited.
            Assert.False(this.addOn.Close(result.Name, null));
        }
    }
}
