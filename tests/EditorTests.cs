/*
 * xUnit tests for SecureCRTEditor that drive it through its host-facing methods and through child
 * controls found by name with AddOnFixture.Find. Show loads the XML, places the editor on a form
 * and shows that form before each test inspects it. The "AddOns" collection gives these tests the
 * shared AddOnFixture, whose ConfigFolder serves as the shared sessions folder, and xUnit does not
 * run tests of the same collection in parallel.
 */
namespace RemoteDesktopManager.AddOn.Tests
{
    using System.Linq;
    using System.Windows.Forms;

    using Daldevel.RemoteDesktopManager.AddOn.Controls;

    using RemoteDesktopManager.AddOn.SecureCRTAddOn;
    using RemoteDesktopManager.AddOn.VPNAddOn;

    using Xunit;

    [Collection("AddOns")]
    public class EditorTests
    {
        private readonly AddOnFixture fixture;

        public EditorTests(AddOnFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void EditorLoadsAndSavesASession()
        {
            // Every field is set to a value other than its default, so the XML comparison below
            // would catch any field the editor drops.
            SecureCRTConfiguration configuration = new SecureCRTConfiguration { SharedSessionsDirectory = this.fixture.ConfigFolder, SessionName = "Lab/router1", UserName = "bob", Password = "pw", OtherParameters = "/N", NewTab = false, WaitDelay = 7 };
            using (Form form = new Form())
            {
                SecureCRTEditor editor = this.Show(form, new SecureCRTAddOn().CreateEditor(), configuration.ToXml(), SessionAddOnEditMode.Edit);
                PasswordTextBox password = AddOnFixture.Find<PasswordTextBox>(editor, "txtPassword");
                Assert.Equal("pw", password.Password);
                // Clicking the password button toggles the box to show the text.
                AddOnFixture.Find<Button>(editor, "butPassword").PerformClick();
                Assert.True(password.IsRevealed);
                AddOnFixture.Find<TextBox>(editor, "txtUserName").Text = "alice";

                Assert.True(editor.CanSaveFromControls());
                SecureCRTConfiguration saved = SecureCRTConfiguration.FromXml(editor.SaveFromControls());
                Assert.Equal("pw", saved.Password);
                // SafePassword is copied from the original before the XML is compared. That way
                // only the remaining fields, with UserName now alice, have to match, and the plain
                // Password was already checked above.
                saved.SafePassword = configuration.SafePassword;
                configuration.UserName = "alice";
                Assert.Equal(configuration.ToXml(), saved.ToXml());
                // The default name is the last segment of "Lab/router1". The configuration sets no
                // host, so the expected host must come from the saved session of that name under
                // ConfigFolder.
                Assert.Equal("router1", editor.DefaultName);
                Assert.Equal("router1.example.net", editor.Host);
            }
        }

        [Fact]
        public void EditorRefusesANewSessionWithoutNameOrSharedWithoutFolder()
        {
            using (Form form = new Form())
            {
                // A new session with no XML has no session name, so it cannot be saved. Reloading
                // the same empty state in Edit mode lifts that rule, and switching to a shared
                // session with no folder refuses again.
                SecureCRTEditor editor = this.Show(form, new SecureCRTEditor(), null, SessionAddOnEditMode.New);
                Assert.False(editor.CanSaveFromControls());

                editor.LoadInControls(null, SessionAddOnEditMode.Edit);
                Assert.True(editor.CanSaveFromControls());

                AddOnFixture.Find<RadioButton>(editor, "rbSharedSession").Checked = true;
                Assert.False(editor.CanSaveFromControls());
            }
        }

        [Fact]
        public void SessionListLeavesOutDefaultAndFolderDataAndKeepsSubfolders()
        {
            using (Form form = new Form())
            {
                SecureCRTEditor editor = this.Show(form, new SecureCRTEditor(), AddOnFixture.Xml(this.fixture.ConfigFolder, "web"), SessionAddOnEditMode.Edit);
                FreSessionConfiguration sessions = AddOnFixture.Find<FreSessionConfiguration>(editor, "freSessionConfiguration");
                // The list is sorted with ordinal order, so the capital L of "Lab/router1" sorts
                // ahead of the lowercase names.
                Assert.Equal(new[] { "Lab/router1", "empty", "web" }, sessions.SessionList.OrderBy(name => name, System.StringComparer.Ordinal));
            }
        }

        [Fact]
        public void ANameNotInTheFolderIsClearedOnTheNextStateChange()
        {
            using (Form form = new Form())
            {
                SecureCRTEditor editor = this.Show(form, new SecureCRTEditor(), AddOnFixture.Xml(this.fixture.ConfigFolder, "web"), SessionAddOnEditMode.Edit);
                // The embedded-mode notification is the state change that checks the name against
                // the folder. "web" is kept, while "missing" is not in the folder and saves as an
                // empty name.
                editor.NotifyEmbeddedModeChanged(false);
                Assert.Equal("web", SecureCRTConfiguration.FromXml(editor.SaveFromControls()).SessionName);

                editor.LoadInControls(AddOnFixture.Xml(this.fixture.ConfigFolder, "missing"), SessionAddOnEditMode.Edit);
                editor.NotifyEmbeddedModeChanged(false);
                Assert.Equal(string.Empty, SecureCRTConfiguration.FromXml(editor.SaveFromControls()).SessionName);
            }
        }

        [Fact]
        public void CredentialRepositoryBlanksCredentialsAndEmbeddedModeKeepsNewTab()
        {
            // The folder is given with a trailing backslash, and the check at the end expects the
            // saved path without it.
            SecureCRTConfiguration configuration = new SecureCRTConfiguration { SharedSessionsDirectory = this.fixture.ConfigFolder + @"\", SessionName = "web", UserName = "bob", Password = "pw" };
            using (Form form = new Form())
            {
                SecureCRTEditor editor = this.Show(form, new SecureCRTEditor(), configuration.ToXml(), SessionAddOnEditMode.Edit);
                editor.NotifyCredentialRepositoryModeChanged(true);
                editor.NotifyEmbeddedModeChanged(true);

                SecureCRTConfiguration saved = SecureCRTConfiguration.FromXml(editor.SaveFromControls());
                Assert.Equal(string.Empty, saved.UserName);
                Assert.Equal(string.Empty, saved.Password);
                Assert.True(saved.NewTab);
                Assert.Equal(this.fixture.ConfigFolder, saved.SharedSessionsDirectory);
            }
        }

        [Fact]
        public void VPNEditorHidesNewTab()
        {
            using (Form form = new Form())
            {
                SecureCRTEditor editor = this.Show(form, new SecureCRTVPNAddOn().CreateEditor(), null, SessionAddOnEditMode.New);
                // Control.Visible is false whenever a parent is hidden. Checking the parent as
                // well shows that the check box itself is hidden, not the group around it.
                Assert.False(AddOnFixture.Find<CheckBox>(editor, "chkNewTab").Visible);
                Assert.True(AddOnFixture.Find<CheckBox>(editor, "chkNewTab").Parent.Visible);
            }
        }

        /// <summary>
        /// The editor is taken as object, so the results of either add-on's CreateEditor, and a
        /// directly constructed editor, can all be passed without casts at the call site.
        /// </summary>
        private SecureCRTEditor Show(Form form, object editor, string xml, SessionAddOnEditMode mode)
        {
            SecureCRTEditor control = (SecureCRTEditor)editor;
            control.LoadInControls(xml, mode);
            form.Controls.Add(control);
            // The form is shown because Visible stays false on controls that have never been
            // shown, which the VPN test depends on.
            form.Show();
            return control;
        }
    }
}
