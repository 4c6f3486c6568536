namespace RemoteDesktopManager.AddOn.Example
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Windows.Forms;

    using RemoteDesktopManager.AddOn.SecureCRTAddOn;
    using RemoteDesktopManager.AddOn.SecureCRTImportAddOn;
    using RemoteDesktopManager.AddOn.VPNAddOn;

    /// <summary>
    /// Does the host's part: creates the add-ons and calls them as the host would, one command a
    /// job. SECURECRT_PATH stands for the host's setting of SecureCRT's installation folder.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Each alternative here matches one case of the switch in Main, which prints this text and
        /// exits with 2 when no case returns.
        /// </summary>
        private const string USAGE = "usage: Example.exe edit [FILE] | vpn-edit [FILE] | connect FILE | embedded FILE | host FILE | credentials FILE USER PASSWORD | opened | import [GROUP] | vpn FILE";

        public static int Main(string[] args)
        {
            SecureCRTAddOn session = new SecureCRTAddOn();
            SecureCRTImportAddOn import = new SecureCRTImportAddOn();
            SecureCRTVPNAddOn vpn = new SecureCRTVPNAddOn();
            // This runs after the add-ons are constructed and before any command uses them, so the
            // path printed below is the one in effect for the whole run.
            AddOnServices.SetInstallationPath("SecureCRT", Environment.GetEnvironmentVariable("SECURECRT_PATH"));

            PrintRegistration(session);
            Console.WriteLine("  SupportEmbedded={0} SupportPreConnect={1} ConnectionCategory={2}", session.SupportEmbedded, session.SupportPreConnect, session.ConnectionCategory);
            PrintRegistration(import);
            Console.WriteLine("  MenuText={0}", import.MenuText);
            PrintRegistration(vpn);
            Console.WriteLine("SecureCRT installation path: " + AddOnServices.GetInstallationPath("SecureCRT"));

            // With no arguments the command is empty and falls through to the usage text. A file
            // argument naming a file that does not exist still counts: xml stays null, so for
            // example "edit new.xml" opens a blank editor and then writes the result to new.xml.
            string command = args.Length > 0 ? args[0] : string.Empty;
            string file = args.Length > 1 ? args[1] : null;
            string xml = file != null && File.Exists(file) ? File.ReadAllText(file) : null;
            switch (command)
            {
                case "edit":
                    // CreateEditor is typed as the base editor interface, but Edit needs the mode
                    // notifications. An editor that does not implement ISessionEditorUserControl2
                    // would make this cast throw InvalidCastException.
                    return Edit((ISessionEditorUserControl2)session.CreateEditor(), file, xml);
                case "vpn-edit":
                    return Edit(vpn.CreateEditor(), file, xml);
                case "connect":
                    Process process = session.ConnectExternal(xml);
                    Console.WriteLine(process == null ? "Not started" : "Started process " + process.Id + ": " + process.StartInfo.Arguments);
                    // A null process counts as a failure and exits with 1.
                    return process == null ? 1 : 0;
                case "embedded":
                    return ShowEmbedded(session, file, xml);
                case "host":
                    Console.WriteLine("Host: " + session.GetHost(xml));
                    return 0;
                case "credentials":
                    // The command needs FILE, USER and PASSWORD. With fewer than four arguments it
                    // breaks to the usage text and exits with 2.
                    if (args.Length < 4)
                    {
                        break;
                    }
                    // SetUserName's returned XML feeds SetPassword, so both changes appear in the
                    // printed result. The file itself is not rewritten.
                    Console.WriteLine(session.SetPassword(session.SetUserName(xml, args[2]), args[3]));
                    return 0;
                case "opened":
                    foreach (Process opened in session.GetOpenedConnections())
                    {
                        Console.WriteLine("Opened: {0} {1}", opened.Id, opened.ProcessName);
                    }
                    return 0;
                case "import":
                    return Import(import, file);
                case "vpn":
                    VPNOpenResult result = vpn.Open(xml);
                    if (result == null)
                    {
                        Console.WriteLine("Open: failed");
                        return 1;
                    }
                    Console.WriteLine("Open: Success={0} Name={1} Process={2}", result.Success, result.Name, result.Process.Id);
                    // The VPN stays open until Enter is pressed; Close then receives the name from
                    // Open's result together with the same XML.
                    Console.WriteLine("Press Enter to close the VPN.");
                    Console.ReadLine();
                    Console.WriteLine("Close: " + vpn.Close(result.Name, xml));
                    return 0;
            }
            Console.Error.WriteLine(USAGE);
            return 2;
        }

        private static void PrintRegistration(BaseAddOn addOn)
        {
            // {1:B} prints the GUID in braces. Only the widths are read and each is printed twice,
            // so a 16-pixel-wide image shows as 16x16 whatever its height.
            Console.WriteLine("{0} {1:B} \"{2}\" {3} images {4}x{4} {5}x{5}", addOn.Name, addOn.AddOnID, addOn.AddOnDescription, addOn.AddOnVersion, addOn.SmallImage.Width, addOn.LargeImage.Width);
        }

        /// <summary>
        /// The host's session dialog: OK saves only when the editor allows it.
        /// </summary>
        private static int Edit(ISessionEditorUserControl2 editor, string file, string xml)
        {
            // A missing or absent file opens the editor in New mode; existing XML opens it in Edit
            // mode.
            editor.LoadInControls(xml, xml == null ? SessionAddOnEditMode.New : SessionAddOnEditMode.Edit);
            using (Form dialog = new Form())
            {
                CheckBox credentialRepository = new CheckBox { Text = "Credential repository", AutoSize = true };
                // The check boxes start unchecked, and CheckedChanged fires only on a change, so
                // the editor hears about a mode only when the user toggles it.
                credentialRepository.CheckedChanged += (sender, e) => editor.NotifyCredentialRepositoryModeChanged(credentialRepository.Checked);
                CheckBox embeddedMode = new CheckBox { Text = "Embedded", AutoSize = true };
                embeddedMode.CheckedChanged += (sender, e) => editor.NotifyEmbeddedModeChanged(embeddedMode.Checked);
                Button ok = new Button { Text = "OK" };
                // The OK button has no DialogResult of its own. Setting None keeps the modal
                // dialog open, so clicking OK on input the editor rejects does nothing.
                ok.Click += (sender, e) => dialog.DialogResult = editor.CanSaveFromControls() ? DialogResult.OK : DialogResult.None;
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
                FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32 };
                buttons.Controls.AddRange(new Control[] { credentialRepository, embeddedMode, ok, cancel });
                Control control = (Control)editor;
                // The client area is sized from the editor's designed size plus the button strip
                // before the editor is docked Fill, because after docking its size follows the
                // form.
                dialog.ClientSize = new System.Drawing.Size(control.Width, control.Height + buttons.Height);
                control.Dock = DockStyle.Fill;
                // The editor is added first, so it sits at the front of the z-order. The bottom
                // strip is then docked first and Fill takes only the space left; in the reverse
                // order, the editor would lie under the buttons.
                dialog.Controls.Add(control);
                dialog.Controls.Add(buttons);
                dialog.Text = "Session";
                dialog.CancelButton = cancel;
                // Closing the window, pressing Escape or clicking Cancel all give Cancel, so the
                // run exits with 1.
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    Console.WriteLine("Cancelled");
                    return 1;
                }
                // DefaultName and Host below are read inside the using block, before disposing the
                // form also disposes the editor control.
                string saved = editor.SaveFromControls();
                if (file != null)
                {
                    File.WriteAllText(file, saved);
                }
                else
                {
                    Console.WriteLine(saved);
                }
                Console.WriteLine("DefaultName: " + editor.DefaultName);
                Console.WriteLine("Host: " + editor.Host);
                return 0;
            }
        }

        private static int ShowEmbedded(SecureCRTAddOn session, string file, string xml)
        {
            // The session is named after the file without its extension, so "lab/web.xml" gives
            // "web", and its host comes from the add-on's reading of the XML. The cast is needed
            // because CreateSession returns ISession.
            ISession2 host = (ISession2)AddOnServices.CreateSession(Path.GetFileNameWithoutExtension(file), session.GetHost(xml), ConnectionKind.SecureCRT);
            IEmbeddedSessionUserControl frame = session.CreateEmbeddedFrame(xml, host);
            if (frame == null)
            {
                Console.WriteLine("No frame");
                return 1;
            }
            using (Form window = new Form { Text = "Embedded " + host.Name })
            {
                Control control = (Control)frame;
                control.Dock = DockStyle.Fill;
                window.Controls.Add(control);
                Console.WriteLine("Frame shown; close the window to end the session.");
                // Application.Run blocks until the window is closed. Disposing the window at the
                // end of the using block then disposes the frame control with it.
                Application.Run(window);
            }
            return 0;
        }

        /// <summary>
        /// The group is the second command-line argument and is null when it is left out.
        /// </summary>
        private static int Import(SecureCRTImportAddOn import, string group)
        {
            ImportItem[] items = import.ListItem();
            // A null list means the user cancelled the add-on's settings form, which exits with 1.
            if (items == null)
            {
                Console.WriteLine("Cancelled");
                return 1;
            }
            foreach (ISession imported in import.Import(group, items))
            {
                Console.WriteLine("Session: group={0} name={1} host={2} kind={3}", imported.Group, imported.Name, imported.Host, imported.Kind);
                foreach (var property in imported.Properties)
                {
                    Console.WriteLine("  {0} = {1}", property.Key, property.Value);
                }
            }
            return 0;
        }
    }
}
