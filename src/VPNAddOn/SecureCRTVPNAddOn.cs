/*
 * VPN add-on that opens a SecureCRT session as a VPN step. Open builds a reduced form of the
 * session add-on's command line (only F and S, then OtherParameters), starts SecureCRT, optionally
 * waits, and keeps the started process in a field. Close later kills that stored process. Only one
 * process is tracked per add-on instance, so a second Open replaces the reference left by the
 * first.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace RemoteDesktopManager.AddOn.VPNAddOn
{
    public class SecureCRTVPNAddOn : BaseVPNAddOn3
    {
        #region Constants
        public const string ADDON_ID = "{5DF7EF65-21F7-46EB-8A9C-EB1C174CCE02}";
        private const string APPLICATION_NAME = "SecureCRT";
        private const string APPLICATION_EXECUTABLE = "SecureCRT.exe";
        private const string DEFAULT_PATH = @"VanDyke Software\SecureCRT\";
        #endregion

        #region Fields
        /// <summary>
        /// Set by Open and read by Close; it stays null until the first successful start.
        /// </summary>
        private System.Diagnostics.Process process;
        #endregion

        #region Constructor
        public SecureCRTVPNAddOn()
            : base()
        {
            string defaultPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), DEFAULT_PATH);

            AddOnServices.RegisterInstallationPath(string.Empty, APPLICATION_NAME, defaultPath, new string[] { APPLICATION_EXECUTABLE }, "SecureCRT (SecureCRT.exe) Installation Path", string.Empty, "http://www.vandyke.com/download/index.html", SecureCRTAddOn.Resources.SecureCRTSmall, SecureCRTAddOn.Resources.SecureCRTLarge);
        }
        #endregion

        #region BaseVPNAddOn3
        public override string AddOnDescription
        {
            get { return "SecureCRT VPN AddOn"; }
        }

        public override Guid AddOnID
        {
            get { return new Guid(ADDON_ID); }
        }

        public override string AddOnVersion
        {
            get { return this.GetType().Assembly.GetName().Version.ToString(); }
        }

        public override System.Drawing.Image LargeImage
        {
            get { return SecureCRTAddOn.Resources.SecureCRTLarge; }
        }

        public override string Name
        {
            get { return "SecureCRT VPN"; }
        }

        public override System.Drawing.Image SmallImage
        {
            get { return SecureCRTAddOn.Resources.SecureCRTSmall; }
        }

        /// <summary>
        /// vpnName and parameters are not used; the process started by the last Open is the one
        /// closed.
        /// </summary>
        public override bool Close(string vpnName, string parameters)
        {
            // If the proc is already out we return the closing
            if (process == null)
            {
                return true;
            }

            try
            {
                // Any exception from Kill is logged silently and reported as failure.
                process.Kill();
            }
            catch (Exception ex)
            {
                AddOnServices.LogSilentError(ex);
                return false;
            }
            return true;
        }

        public override IVPNEditorUserControl CreateEditor()
        {
            SecureCRTAddOn.SecureCRTEditor control = new SecureCRTAddOn.SecureCRTEditor();
            // Open never adds the new-tab switch, so the editor's tab option is hidden.
            control.TabVisible = false;
            return control;
        }

        public override VPNOpenResult Open(string parameters)
        {
            // Returns null when no installation path is configured.
            if (!AddOnServices.EnsureConfiguredInstallationPath(APPLICATION_NAME))
            {
                return null;
            }

            SecureCRTAddOn.SecureCRTConfiguration configuration = SecureCRTAddOn.SecureCRTConfiguration.FromXml(parameters);
            ProcessArgumentBuilder pab = new ProcessArgumentBuilder("/");

            if (!String.IsNullOrEmpty(configuration.SharedSessionsDirectory))
            {
                if (configuration.SharedSessionsDirectory.EndsWith(@"\"))
                {
                    configuration.SharedSessionsDirectory = configuration.SharedSessionsDirectory.Remove(configuration.SharedSessionsDirectory.Length - 1);
                }
                pab.AddSwitchAndValue("F", ProcessArgumentBuilder.QuoteString(configuration.SharedSessionsDirectory));
            }
            pab.AddSwitchAndValue("S", ProcessArgumentBuilder.QuoteString(configuration.SessionName));

            string path = AddOnServices.GetInstallationPath(APPLICATION_NAME);
            path = System.IO.Path.Combine(path, APPLICATION_EXECUTABLE);

            if (!File.Exists(path))
            {
                AddOnServices.ShowWarningMessage(SecureCRTAddOn.Resources.MsgUnableToFindExecutable);
                return null;
            }

            process = System.Diagnostics.Process.Start(path, pab.ToString() + " " + configuration.OtherParameters);

            // WaitDelay is in seconds and is passed in milliseconds, so 5 gives 5000. Zero or less
            // skips the wait.
            if (configuration.WaitDelay > 0)
            {
                AddOnServices.ShowWaitVPN(configuration.WaitDelay * 1000);
            }

            return new VPNOpenResult(true, configuration.SessionName, process);
        }
        #endregion
    }
}
