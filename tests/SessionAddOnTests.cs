/*
 * Tests the SecureCRT session add-on against the shared AddOnFixture. They cover its identity
 * data, version-gated embedding, launching external and embedded sessions, reading hosts from
 * session .ini files, and round-tripping credentials through the configuration XML. Launch tests
 * read the started process's arguments and then kill it. Tests that repoint the global
 * installation path depend on Dispose to restore it before the next test.
 */
namespace RemoteDesktopManager.AddOn.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;

    using RemoteDesktopManager.AddOn.SecureCRTAddOn;
    using RemoteDesktopManager.AddOn.SecureCRTImportAddOn;
    using RemoteDesktopManager.AddOn.VPNAddOn;

    using Xunit;

    /// <summary>
    /// Joining the "AddOns" collection shares one AddOnFixture and keeps these tests from running
    /// in parallel with the VPN tests, which use the same global installation path.
    /// </summary>
    [Collection("AddOns")]
    public class SessionAddOnTests : IDisposable
    {
        private readonly AddOnFixture fixture;
        private readonly SecureCRTAddOn addOn = new SecureCRTAddOn();

        public SessionAddOnTests(AddOnFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Points the installation path back at the SecureCRT stand-in after each test.
        /// </summary>
        public void Dispose()
        {
            // Needed because some tests point the path elsewhere (null, the bare config folder or
            // an exiting script), and later launch tests would otherwise find no executable.
            AddOnServices.SetInstallationPath("SecureCRT", this.fixture.StandInFolder);
        }

        [Fact]
        public void RegisterGivesEachAddOnItsIdentityAndTheInstallationPath()
        {
            BaseAddOn[] addOns = { this.addOn, new SecureCRTImportAddOn(), new SecureCRTVPNAddOn() };
            Assert.Equal(new[] { "SecureCRT", "SecureCRT Import", "SecureCRT VPN" }, addOns.Select(a => a.Name));
            Assert.Equal(new[] { SecureCRTAddOn.ADDON_ID, SecureCRTImportAddOn.ADDON_ID, SecureCRTVPNAddOn.ADDON_ID }.Select(id => new Guid(id)), addOns.Select(a => a.AddOnID));
            Assert.All(addOns, a => Assert.Equal(new[] { 16, 32 }, new[] { a.SmallImage.Width, a.LargeImage.Width }));
            Assert.All(addOns, a => Assert.Equal(typeof(SecureCRTAddOn).Assembly.GetName().Version.ToString(), a.AddOnVersion));
            Assert.Equal("Import From SecureCRT AddOn", addOns[1].AddOnDescription);
            Assert.True(this.addOn.SupportPreConnect);

            // With no path set, the lookup falls back to a default whose tail is checked here.
            AddOnServices.SetInstallationPath("SecureCRT", null);
            Assert.EndsWith(@"VanDyke Software\SecureCRT\", AddOnServices.GetInstallationPath("SecureCRT"));
        }

        [Fact]
        public void SupportEmbeddedStartsWithHostVersion89()
        {
            AddOnServices.ApplicationVersion = "8.8.9.9";
            Assert.False(this.addOn.SupportEmbedded);
            AddOnServices.ApplicationVersion = "8.9.0.0";
            Assert.True(this.addOn.SupportEmbedded);
        }

        [Fact]
        public void ConnectStartsSecureCRTWithTheSessionsArguments()
        {
            // The trailing backslash on the shared folder is deliberate; the expected /F argument
            // is the folder without it, so the launch must trim it.
            SecureCRTConfiguration configuration = new SecureCRTConfiguration { SharedSessionsDirectory = this.fixture.ConfigFolder + @"\", SessionName = "Lab/router1", UserName = "bob", Password = "pw", OtherParameters = "/POS 1 1" };

            Process process = this.addOn.ConnectExternal(configuration.ToXml());

            // OtherParameters "/POS 1 1" must arrive as three separate arguments after the
            // credentials.
            Assert.Equal(new[] { "/T", "/F", this.fixture.ConfigFolder, "/S", "Lab/router1", "/L", "bob", "/PASSWORD", "pw", "/POS", "1", "1" }, AddOnFixture.Arguments(process));
            process.Kill();
        }

        [Fact]
        public void ConnectGivesNullWithoutTheExecutable()
        {
            // The config folder holds only session files and no SecureCRT.exe, so launching must
            // fail.
            AddOnServices.SetInstallationPath("SecureCRT", this.fixture.ConfigFolder);
            Assert.Null(this.addOn.ConnectExternal(AddOnFixture.Xml(string.Empty, "web")));
        }

        [Fact]
        public void ConnectEmbeddedGivesAFrameOnceTheSessionWindowIsUp()
        {
            // The count taken first lets the test require exactly one new SecureCRT process for
            // the frame.
            int before = Process.GetProcessesByName("SecureCRT").Length;
            using (Control frame = (Control)this.addOn.CreateEmbeddedFrame(AddOnFixture.Xml(this.fixture.ConfigFolder, "Lab/router1"), null))
            {
                Assert.NotNull(frame);
                Assert.Equal(before + 1, Process.GetProcessesByName("SecureCRT").Length);
                // The window is looked up by "router1", the last segment of the session path
                // "Lab/router1".
                Assert.True(AddOnServices.IsWindowPresent("SecureCRT", "router1"));
            }
        }

        [Fact]
        public void ConnectEmbeddedGivesNullWhenSecureCRTExitsFirst()
        {
            string folder = Path.Combine(this.fixture.ConfigFolder, "exits");
            Directory.CreateDirectory(folder);
            // The executable here is a shell script that exits at once, so the session window
            // never appears.
            File.WriteAllText(Path.Combine(folder, "SecureCRT.exe"), "#!/bin/sh\nexit 0\n");
            Process.Start("chmod", "+x " + Path.Combine(folder, "SecureCRT.exe")).WaitForExit();
            AddOnServices.SetInstallationPath("SecureCRT", folder);

            Assert.Null(this.addOn.CreateEmbeddedFrame(AddOnFixture.Xml(this.fixture.ConfigFolder, "web"), null));
        }

        [Fact]
        public void HostComesFromTheSessionsIniInTheSharedFolder()
        {
            Assert.Equal("router1.example.net", this.addOn.GetHost(AddOnFixture.Xml(this.fixture.ConfigFolder, "Lab/router1")));
            // The "web" file uses lowercase s:"hostname" and pads the value with spaces, so the
            // lookup must ignore key case and trim the value.
            Assert.Equal("web.example.net", this.addOn.GetHost(AddOnFixture.Xml(this.fixture.ConfigFolder, "web")));
        }

        [Fact]
        public void HostIsNullForAMissingFileOrAnEmptyHostname()
        {
            Assert.Null(this.addOn.GetHost(AddOnFixture.Xml(this.fixture.ConfigFolder, "missing")));
            Assert.Null(this.addOn.GetHost(AddOnFixture.Xml(this.fixture.ConfigFolder, "empty")));
            // Pointing the shared folder at Lab finds no Sessions subfolder there, because
            // router1.ini lives under ConfigFolder\Sessions\Lab.
            Assert.Null(this.addOn.GetHost(AddOnFixture.Xml(Path.Combine(this.fixture.ConfigFolder, "Lab"), "router1")));
        }

        [Fact]
        public void HostComesFromTheRegistrysConfigPathWithoutASharedFolder()
        {
            // An empty shared folder makes the host lookup use the registry's Config Path instead.
            AddOnFixture.WithLocalConfigPath(this.fixture.ConfigFolder, () => Assert.Equal("router1.example.net", this.addOn.GetHost(AddOnFixture.Xml(string.Empty, "Lab/router1"))));
        }

        [Fact]
        public void CredentialsAreRewrittenAndThePasswordKeptOnlyEncrypted()
        {
            // The password is set on the XML that SetUserName returns, so the test also checks
            // that each setter keeps the fields it does not change.
            string xml = this.addOn.SetPassword(this.addOn.SetUserName(AddOnFixture.Xml(this.fixture.ConfigFolder, "web"), "alice"), "s3cret");

            SecureCRTConfiguration configuration = SecureCRTConfiguration.FromXml(xml);
            Assert.Equal("alice", configuration.UserName);
            Assert.Equal("s3cret", configuration.Password);
            Assert.Equal("web", configuration.SessionName);
            Assert.Contains("<SafePassword>", xml);
            Assert.DoesNotContain("s3cret", xml);
        }

        [Fact]
        public void OpenedConnectionsListTheRunningSecureCRT()
        {
            Process process = this.addOn.ConnectExternal(AddOnFixture.Xml(string.Empty, "web"));
            // Waits until the process is running SecureCRT.exe, so it is listed before
            // GetOpenedConnections is checked.
            AddOnFixture.Arguments(process);

            Assert.Contains(process.Id, this.addOn.GetOpenedConnections().Select(p => p.Id));
            process.Kill();
        }
    }
}
