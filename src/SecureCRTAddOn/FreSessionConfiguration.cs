/*
 * A settings panel for choosing a SecureCRT session: either from the local session folder or from
 * a shared 'config' folder the user types or browses to. ActualSessionFolder resolves which folder
 * applies, and GetSessionFiles lists the .ini files under its Sessions subfolder as relative names
 * without the extension. That list drives three things: the picker dialog, SessionList, and
 * SetControlStates, which blanks a typed name the list does not contain. LoadInControls and
 * SaveFromControls move the folder, the local/shared choice and the name between the controls and
 * a SecureCRTConfiguration. The radio buttons and the folder box's Leave event all re-run
 * SetControlStates.
 */
namespace RemoteDesktopManager.AddOn.SecureCRTAddOn
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.IO;
    using System.Windows.Forms;

    [ToolboxItem(false)]
    public class FreSessionConfiguration : UserControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblSession;
        private System.Windows.Forms.RadioButton rbLocalSession;
        private System.Windows.Forms.RadioButton rbSharedSession;
        private System.Windows.Forms.TextBox txtSharedSessionsDirectory;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
        private System.Windows.Forms.Label lblSharedConfigFolder;
        private System.Windows.Forms.Button butSelectConfigPath;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.TextBox txtSessionName;
        private System.Windows.Forms.Button butSelectSession;

        public FreSessionConfiguration()
        {
            this.InitializeComponent();
            this.SetControlStates();
        }

        public string DefaultName
        {
            get
            {
                // Drops any subfolder part of the relative session name, e.g. "Lab\router" gives
                // "router".
                return Path.GetFileName(this.txtSessionName.Text);
            }
        }

        public string Host
        {
            get
            {
                // Passes the resolved folder and the raw name from the box, which may include a
                // subfolder part.
                return SecureCRTAddOn.GetHost(this.ActualSessionFolder, this.txtSessionName.Text);
            }
        }

        public List<string> SessionList
        {
            get
            {
                // GetSessionFiles returns null for a missing or unreadable folder; this maps that
                // case to an empty list so callers such as CheckSessionName never see null.
                var sessionNames = this.GetSessionFiles(this.ActualSessionFolder);
                if (null == sessionNames)
                {
                    return new List<string>();
                }
                return sessionNames;
            }
        }

        private string ActualSessionFolder
        {
            get
            {
                // The shared folder is used only when Shared is selected and the box is not empty;
                // an empty shared box falls back to the local folder.
                if (this.rbLocalSession.Checked || string.IsNullOrEmpty(this.txtSharedSessionsDirectory.Text))
                {
                    return SecureCRTAddOn.LocalSessionFolder;
                }

                return this.txtSharedSessionsDirectory.Text;
            }
        }

        /// <summary>
        /// Set by LoadInControls and read only by CanSaveFromControls, where it makes the session
        /// name mandatory for new entries.
        /// </summary>
        private SessionAddOnEditMode Mode { get; set; }

        #region public bool CanSaveFromControls()

        public bool CanSaveFromControls()
        {
            // Checks stop at the first failure, show its message and return false; the name is
            // required only in New mode.
            if (string.IsNullOrEmpty(this.txtSessionName.Text) && this.Mode == SessionAddOnEditMode.New)
            {
                AddOnServices.ShowValidationMessage(Resources.MsgSessionNameRequired);
                return false;
            }
            if (string.IsNullOrEmpty(this.txtSharedSessionsDirectory.Text) && this.rbSharedSession.Checked)
            {
                AddOnServices.ShowValidationMessage(Resources.MsgSharedSessionFolderRequired);
                return false;
            }
            return true;
        }

        #endregion

        #region public void InitializeSessionDataGridView(DataGridView dataGridView)

        public void InitializeSessionDataGridView(DataGridView dataGridView)
        {
            var dataGridViewTextBoxColumn = new DataGridViewTextBoxColumn
                                                {
                                                    Name = "SessionName",
                                                    HeaderText = Resources.ChooseSessionName,
                                                    DataPropertyName = "SessionName",
                                                    Width = 2000
                                                };

            // Turning off auto-generation leaves only the one column bound to the SessionName data
            // column, and single selection keeps CurrentRow unambiguous.
            dataGridView.AutoGenerateColumns = false;
            dataGridView.Columns.Clear();
            dataGridView.Columns.Add(dataGridViewTextBoxColumn);
            dataGridView.MultiSelect = false;
        }

        #endregion

        #region public void LoadInControls(SecureCRTConfiguration configuration, SessionAddOnEditMode mode)

        /// <summary>
        ///  Transfer from the archive to the controls
        /// </summary>
        /// <param name="configuration">Archive containing all information needed for the page</param>
        public void LoadInControls(SecureCRTConfiguration configuration, SessionAddOnEditMode mode)
        {
            // An empty SharedSessionsDirectory means local, which matches what SaveFromControls
            // writes when Local is selected.
            this.rbLocalSession.Checked = string.IsNullOrEmpty(configuration.SharedSessionsDirectory);
            this.rbSharedSession.Checked = !string.IsNullOrEmpty(configuration.SharedSessionsDirectory);
            this.txtSharedSessionsDirectory.Text = configuration.SharedSessionsDirectory;

            this.Mode = mode;

            // States are applied before the name is filled in, so the loaded name survives even if
            // the current folder's list does not contain it; setting the name first would let
            // CheckSessionName blank it.
            this.SetControlStates();

            this.txtSessionName.Text = configuration.SessionName;
        }

        public void NotifyNameChanged(string name)
        {
        }

        #endregion

        #region public bool SaveFromControls(SecureCRTConfiguration configuration)

        /// <summary>
        ///  Transfer from the controls to the archives
        /// </summary>
        /// <returns>Represent if the minimal controls for the page are present</returns>
        public bool SaveFromControls(SecureCRTConfiguration configuration)
        {
            configuration.SessionName = this.txtSessionName.Text;
            if (this.rbSharedSession.Checked)
            {
                configuration.SharedSessionsDirectory = this.txtSharedSessionsDirectory.Text;
                // Only one trailing backslash is trimmed, e.g. "\\srv\cfg\" becomes "\\srv\cfg".
                if (configuration.SharedSessionsDirectory.EndsWith(@"\"))
                {
                    configuration.SharedSessionsDirectory = configuration.SharedSessionsDirectory.Remove(configuration.SharedSessionsDirectory.Length - 1);
                }
            }
            else
            {
                // Local sessions are stored as an empty folder, so a shared path typed earlier is
                // not kept.
                configuration.SharedSessionsDirectory = string.Empty;
            }

            return true;
        }

        #endregion

        #region public void SetControlStates()

        //Called to update status of controls when controls are updated
        public void SetControlStates()
        {
            //If a local session is selected, unsensitize the shared configuration controls
            if (this.rbLocalSession.Checked)
            {
                this.txtSharedSessionsDirectory.Enabled = false;
                this.lblSharedConfigFolder.Enabled = false;
                this.butSelectConfigPath.Enabled = false;
            }
            else
            {
                this.txtSharedSessionsDirectory.Enabled = true;
                this.lblSharedConfigFolder.Enabled = true;
                this.butSelectConfigPath.Enabled = true;
            }

            // Rescans the current folder and clears the name when it is not among its sessions,
            // e.g. switching to Local clears a name that exists only in the shared folder.
            this.txtSessionName.Text = this.CheckSessionName(this.txtSessionName.Text);
        }

        #endregion

        /// <summary>
        /// Guards the ToUpper calls in GetSessionFiles against null path parts.
        /// </summary>
        private static string NullToEmpty(string value)
        {
            if (null == value)
            {
                return string.Empty;
            }
            return value;
        }

        private string CheckSessionName(string sessionName)
        {
            // The match is exact and case-sensitive, and it needs a directory scan on every call.
            return (this.SessionList.Contains(sessionName)) ? sessionName : string.Empty;
        }

        #region private List<string> GetSessionFiles(string directory)

        /// <summary>
        /// Returns null when the folder is empty or missing or cannot be read; returns an empty
        /// list when it holds no usable .ini files.
        /// </summary>
        private List<string> GetSessionFiles(string directory)
        {
            if (string.IsNullOrEmpty(directory))
            {
                return null;
            }
            directory = Path.Combine(directory, "Sessions"); 
            if (!Directory.Exists(directory))
            {
                return null;
            }
            var sessionNames = new List<string>();
            string[] files;
            try
            {
                files = Directory.GetFiles(directory, "*.ini", SearchOption.AllDirectories);
            }
            catch (Exception e) when (e is UnauthorizedAccessException || e is IOException)
            {
                // An unreadable subfolder or an unreachable share is treated like a missing folder.
                return null;
            }
            foreach (var fileName in files)
            {
                // The extension is rechecked so only files whose extension is exactly .ini, in any
                // case, are kept; DEFAULT.INI and __FOLDERDATA__.INI are skipped.
                if (string.IsNullOrEmpty(fileName) ||
                    NullToEmpty(Path.GetExtension(fileName)).ToUpper() != ".INI" ||
                    NullToEmpty(Path.GetFileName(fileName)).ToUpper() == "DEFAULT.INI" ||
                    NullToEmpty(Path.GetFileName(fileName)).ToUpper() == "__FOLDERDATA__.INI")
                {
                    continue;
                }

                // For example, with directory "C:\Cfg\Sessions", the file
                // "C:\Cfg\Sessions\Lab\router.ini" becomes "Lab\router.ini", and dropping the last
                // 4 characters gives "Lab\router".
                var sessionName = fileName.Substring(directory.Length + 1);
                sessionName = sessionName.Remove(sessionName.Length - 4);
                // A file named just ".ini" leaves an empty name and is skipped.
                if (string.IsNullOrEmpty(sessionName))
                {
                    continue;
                }

                sessionNames.Add(sessionName);
            }

            return sessionNames;
        }

        #endregion

        private string SelectSessionName(string directory)
        {
            // The column name must match the DataPropertyName that InitializeSessionDataGridView
            // binds, or the grid shows nothing.
            var dataTable = new DataTable();
            dataTable.Columns.Add(new DataColumn("SessionName"));

            // Returns null, so no dialog opens, when the folder or its Sessions subfolder is
            // missing or cannot be read, or when no session files are found.
            var sessionNames = this.GetSessionFiles(directory);
            if (null == sessionNames)
            {
                return null;
            }

            foreach (var sessionName in sessionNames)
            {
                if (string.IsNullOrEmpty(sessionName))
                {
                    continue;
                }

                dataTable.Rows.Add(new object[] { sessionName });
            }

            // An existing folder with no usable session files also ends here without a dialog.
            if (dataTable.Rows.Count == 0)
            {
                return null;
            }

            // The using block disposes the dialog after it closes; only OK returns the selected
            // row's name.
            using (var frmSelectSession = new FrmSelectSession(dataTable))
            {
                this.InitializeSessionDataGridView(frmSelectSession.DataGridView);
                if (frmSelectSession.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    return frmSelectSession.CurrentRow["SessionName"].ToString();
                }
            }

            return null;
        }

        /// <summary>
        /// The dialog opens at the current folder when one is typed.
        /// </summary>
        private void butSelectConfigPath_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(this.txtSharedSessionsDirectory.Text))
            {
                this.folderBrowserDialog.SelectedPath = this.txtSharedSessionsDirectory.Text;
            }

            if (this.folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.txtSharedSessionsDirectory.Text = this.folderBrowserDialog.SelectedPath;
                // The old name belonged to the previous folder, so it is cleared once a new folder
                // is picked.
                this.txtSessionName.Text = string.Empty;
            }
        }

        private void butSelectSession_Click(object sender, EventArgs e)
        {
            // A cancelled or empty picker returns null, which leaves the current name unchanged.
            var session = this.SelectSessionName(this.ActualSessionFolder);
            if (string.IsNullOrEmpty(session))
            {
                return;
            }
            this.txtSessionName.Text = session;
        }

        /// <summary>
        /// Wired to both radio buttons' CheckedChanged and to the shared folder box's Leave, so any
        /// change of folder or mode re-runs the checks.
        /// </summary>
        private void rbLocalSession_CheckedChanged(object sender, EventArgs e)
        {
            this.SetControlStates();
        }

        private void txtSessionName_TextChanged(object sender, EventArgs e)
        {
            // The tooltip repeats the full name, which helps when it is wider than the box.
            this.toolTip.SetToolTip(this.txtSessionName, this.txtSessionName.Text);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                // The container owns the tooltip created in InitializeComponent.
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Local Session starts checked, which the constructor's SetControlStates call relies on to
        /// disable the shared folder controls at first.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblSession = new System.Windows.Forms.Label();
            this.rbLocalSession = new System.Windows.Forms.RadioButton();
            this.rbSharedSession = new System.Windows.Forms.RadioButton();
            this.txtSharedSessionsDirectory = new System.Windows.Forms.TextBox();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.lblSharedConfigFolder = new System.Windows.Forms.Label();
            this.butSelectConfigPath = new System.Windows.Forms.Button();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.txtSessionName = new System.Windows.Forms.TextBox();
            this.butSelectSession = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblSession
            // 
            this.lblSession.AutoSize = true;
            this.lblSession.Location = new System.Drawing.Point(14, 93);
            this.lblSession.Name = "lblSession";
            this.lblSession.Size = new System.Drawing.Size(73, 13);
            this.lblSession.TabIndex = 5;
            this.lblSession.Text = "Session name";
            // 
            // rbLocalSession
            // 
            this.rbLocalSession.AutoSize = true;
            this.rbLocalSession.Checked = true;
            this.rbLocalSession.Location = new System.Drawing.Point(14, 18);
            this.rbLocalSession.Name = "rbLocalSession";
            this.rbLocalSession.Size = new System.Drawing.Size(91, 17);
            this.rbLocalSession.TabIndex = 0;
            this.rbLocalSession.TabStop = true;
            this.rbLocalSession.Text = "Local Session";
            this.rbLocalSession.UseVisualStyleBackColor = true;
            this.rbLocalSession.CheckedChanged += new System.EventHandler(this.rbLocalSession_CheckedChanged);
            // 
            // rbSharedSession
            // 
            this.rbSharedSession.AutoSize = true;
            this.rbSharedSession.Location = new System.Drawing.Point(144, 18);
            this.rbSharedSession.Name = "rbSharedSession";
            this.rbSharedSession.Size = new System.Drawing.Size(99, 17);
            this.rbSharedSession.TabIndex = 1;
            this.rbSharedSession.Text = "Shared Session";
            this.rbSharedSession.UseVisualStyleBackColor = true;
            this.rbSharedSession.CheckedChanged += new System.EventHandler(this.rbLocalSession_CheckedChanged);
            // 
            // txtSharedSessionsDirectory
            // 
            this.txtSharedSessionsDirectory.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSharedSessionsDirectory.Location = new System.Drawing.Point(14, 62);
            this.txtSharedSessionsDirectory.Name = "txtSharedSessionsDirectory";
            this.txtSharedSessionsDirectory.Size = new System.Drawing.Size(374, 20);
            this.txtSharedSessionsDirectory.TabIndex = 3;
            this.txtSharedSessionsDirectory.Leave += new System.EventHandler(this.rbLocalSession_CheckedChanged);
            // 
            // lblSharedConfigFolder
            // 
            this.lblSharedConfigFolder.AutoSize = true;
            this.lblSharedConfigFolder.Location = new System.Drawing.Point(14, 44);
            this.lblSharedConfigFolder.Name = "lblSharedConfigFolder";
            this.lblSharedConfigFolder.Size = new System.Drawing.Size(106, 13);
            this.lblSharedConfigFolder.TabIndex = 2;
            this.lblSharedConfigFolder.Text = "Shared \'config\' folder";
            // 
            // butSelectConfigPath
            // 
            this.butSelectConfigPath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.butSelectConfigPath.Location = new System.Drawing.Point(394, 61);
            this.butSelectConfigPath.Name = "butSelectConfigPath";
            this.butSelectConfigPath.Size = new System.Drawing.Size(28, 22);
            this.butSelectConfigPath.TabIndex = 4;
            this.butSelectConfigPath.Text = "...";
            this.butSelectConfigPath.UseVisualStyleBackColor = true;
            this.butSelectConfigPath.Click += new System.EventHandler(this.butSelectConfigPath_Click);
            // 
            // txtSessionName
            // 
            this.txtSessionName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSessionName.Location = new System.Drawing.Point(14, 109);
            this.txtSessionName.Name = "txtSessionName";
            this.txtSessionName.Size = new System.Drawing.Size(374, 20);
            this.txtSessionName.TabIndex = 6;
            this.txtSessionName.TextChanged += new System.EventHandler(this.txtSessionName_TextChanged);
            // 
            // butSelectSession
            // 
            this.butSelectSession.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.butSelectSession.Location = new System.Drawing.Point(394, 107);
            this.butSelectSession.Name = "butSelectSession";
            this.butSelectSession.Size = new System.Drawing.Size(28, 22);
            this.butSelectSession.TabIndex = 7;
            this.butSelectSession.Text = "...";
            this.butSelectSession.UseVisualStyleBackColor = true;
            this.butSelectSession.Click += new System.EventHandler(this.butSelectSession_Click);
            // 
            // FreSessionConfiguration
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.butSelectSession);
            this.Controls.Add(this.txtSessionName);
            this.Controls.Add(this.butSelectConfigPath);
            this.Controls.Add(this.txtSharedSessionsDirectory);
            this.Controls.Add(this.lblSharedConfigFolder);
            this.Controls.Add(this.rbSharedSession);
            this.Controls.Add(this.rbLocalSession);
            this.Controls.Add(this.lblSession);
            this.Name = "FreSessionConfiguration";
            this.Size = new System.Drawing.Size(432, 168);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
