/*
 * xUnit tests for SecureCRTImportAddOn. ListItem is driven through its settings form, with
 * AddOnFixture.WhenShown performing the given actions on that form when it appears. Import is
 * called directly with hand-made items. The tests share the "AddOns" collection fixture, whose
 * ConfigFolder holds the saved sessions being listed.
 */
namespace RemoteDesktopManager.AddOn.Tests
{
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;

    using RemoteDesktopManager.AddOn.SecureCRTAddOn;
    using RemoteDesktopManager.AddOn.SecureCRTImportAddOn;

    using Xunit;

    [Collection("AddOns")]
    public class ImportAddOnTests
    {
        private readonly AddOnFixture fixture;
        private readonly SecureCRTImportAddOn addOn = new SecureCRTImportAddOn();

        public ImportAddOnTests(AddOnFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void ListItemRefusesSharedWithoutFolderThenGivesOneItemPerSavedSession()
        {
            ImportItem[] items;
            // The first action picks a shared session without a folder and presses OK, which must
            // be refused. ListItem therefore returns only after the second action fills in the
            // folder and presses OK again.
            using (AddOnFixture.WhenShown<FrmSecureCRTImportSettings>(
                form =>
                {
                    AddOnFixture.Find<RadioButton>(form, "rbSharedSession").Checked = true;
                    AddOnFixture.Find<Button>(form, "butOk").PerformClick();
                },
                form =>
                {
                    AddOnFixture.Find<TextBox>(form, "txtSharedSessionsDirectory").Text = this.fixture.ConfigFolder;
                    AddOnFixture.Find<TextBox>(form, "txtOtherParameter").Text = "/N";
                    AddOnFixture.Find<Button>(form, "butOk").PerformClick();
                }))
            {
                items = this.addOn.ListItem().OrderBy(item => item.Name).ToArray();
            }

            // Root sessions have an empty group, giving "/empty" and "/web", while the subfolder
            // session "Lab/router1" is split into group Lab and name router1.
            Assert.Equal(new[] { "/empty", "Lab/router1", "/web" }, items.Select(item => item.Group + "/" + item.Name));
            // After sorting by name, index 1 is router1; its Tag carries the configuration built
            // from the form's values.
            SecureCRTConfiguration configuration = (SecureCRTConfiguration)items[1].Tag;
            Assert.Equal(new[] { "Lab/router1", this.fixture.ConfigFolder, "/N" }, new[] { configuration.SessionName, configuration.SharedSessionsDirectory, configuration.OtherParameters });
        }

        [Fact]
        public void ListItemGivesNullOnCancel()
        {
            using (AddOnFixture.WhenShown<FrmSecureCRTImportSettings>(form => AddOnFixture.Find<Button>(form, "butCancel").PerformClick()))
            {
                Assert.Null(this.addOn.ListItem());
            }
        }

        [Fact]
        public void ImportCreatesSecureCRTSessionsUnderTheCurrentGroup()
        {
            SecureCRTConfiguration configuration = new SecureCRTConfiguration { SessionName = "Lab/router1" };
            // The third item's Tag is a string rather than a configuration, so it yields no
            // session, which is why only two sessions are expected.
            ImportItem[] items = { new ImportItem("Lab", "router1", "router1.example.net", configuration), new ImportItem(string.Empty, "web", string.Empty, configuration), new ImportItem(string.Empty, "other", string.Empty, "not a configuration") };

            ISession[] sessions = this.addOn.Import("Servers", items);

            // Each item's group is joined under the current group with Path.Combine, so "Lab"
            // becomes "Servers" plus "Lab", and an empty item group gives just "Servers".
            Assert.Equal(new[] { Path.Combine("Servers", "Lab"), "Servers" }, sessions.Select(session => session.Group));
            Assert.Equal(new[] { "router1", "web" }, sessions.Select(session => session.Name));
            Assert.Equal("router1.example.net", sessions[0].Host);
            Assert.All(sessions, session => Assert.Equal(ConnectionKind.SecureCRT, session.Kind));
            SecureCRTAddOn sessionAddOn = new SecureCRTAddOn();
            // Properties use "section.name" keys, and ConnectionSubType has no section. These
            // checks tie each imported session to the session add-on's ID, description, version
            // and XML.
            Assert.Equal(sessionAddOn.AddOnID, new System.Guid(sessions[0].Properties["ConnectionSubType"]));
            Assert.Equal(sessionAddOn.AddOnDescription, sessions[0].Properties["AddOn.AddOnDescription"]);
            Assert.Equal(sessionAddOn.AddOnVersion, sessions[0].Properties["AddOn.AddOnVersion"]);
            Assert.Equal(configuration.ToXml(), sessions[0].Properties["AddOn.Properties"]);
            // With an empty current group, the item's own group "Lab" is kept unchanged.
            Assert.Equal("Lab", this.addOn.Import(string.Empty, items)[0].Group);
        }
    }
}
