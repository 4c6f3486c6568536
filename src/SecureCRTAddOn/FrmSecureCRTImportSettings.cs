/*
 * Dialog that collects the SecureCRT sessions to import, plus default settings applied to each of
 * them. The embedded FreSessionConfiguration control holds the folder choice and the shared
 * settings. After the dialog returns OK, the caller reads SessionList, which turns each session
 * name selected in that control into its own configuration. Closing with OK is blocked while
 * ReadyToImport reports false.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RemoteDesktopManager.AddOn.SecureCRTAddOn
{
    public class FrmSecureCRTImportSettings : Form
    {
        private IContainer components = null;
        private PictureBox pictureBox;
        private FreSessionConfiguration freSessionConfiguration;
        private Label lblChooseSessionFolderToImport;
        private Button butCancel;
        private Button butOk;
        private TextBox txtOtherParameter;
        private Label lblOtherParametersIfDesired;
        private CheckBox chkNewTab;
        private Label lblDefaultValuesForNewSessions;
        private System.DirectoryServices.DirectoryEntry directoryEntry1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmSecureCRTImportSettings));
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.lblChooseSessionFolderToImport = new System.Windows.Forms.Label();
            this.butCancel = new System.Windows.Forms.Button();
            this.butOk = new System.Windows.Forms.Button();
            this.freSessionConfiguration = new FreSessionConfiguration();
            this.txtOtherParameter = new System.Windows.Forms.TextBox();
            this.lblOtherParametersIfDesired = new System.Windows.Forms.Label();
            this.chkNewTab = new System.Windows.Forms.CheckBox();
            this.lblDefaultValuesForNewSessions = new System.Windows.Forms.Label();
            this.directoryEntry1 = new System.DirectoryServices.DirectoryEntry();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox
            // 
            this.pictureBox.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox.Location = new System.Drawing.Point(16, 13);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(32, 32);
            this.pictureBox.TabIndex = 21;
            this.pictureBox.TabStop = false;
            // 
            // lblChooseSessionFolderToImport
            // 
            this.lblChooseSessionFolderToImport.AutoSize = true;
            this.lblChooseSessionFolderToImport.Location = new System.Drawing.Point(59, 13);
            this.lblChooseSessionFolderToImport.Name = "lblChooseSessionFolderToImport";
            this.lblChooseSessionFolderToImport.Size = new System.Drawing.Size(156, 13);
            this.lblChooseSessionFolderToImport.TabIndex = 23;
            this.lblChooseSessionFolderToImport.Text = "Choose session folder to import."; 
            // 
            // butCancel
            // 
            this.butCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.butCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.butCancel.Location = new System.Drawing.Point(423, 216);
            this.butCancel.Name = "butCancel";
            this.butCancel.Size = new System.Drawing.Size(75, 26);
            this.butCancel.TabIndex = 25;
            this.butCancel.Text = "Cancel";
            this.butCancel.UseVisualStyleBackColor = true;
            // 
            // butOk
            // 
            this.butOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.butOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.butOk.Location = new System.Drawing.Point(342, 216);
            this.butOk.Name = "butOk";
            this.butOk.Size = new System.Drawing.Size(75, 26);
            this.butOk.TabIndex = 24;
            this.butOk.Text = "OK";
            this.butOk.UseVisualStyleBackColor = true;
            // 
            // freSessionConfiguration
            // 
            this.freSessionConfiguration.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.freSessionConfiguration.Location = new System.Drawing.Point(62, 29);
            this.freSessionConfiguration.Name = "freSessionConfiguration";
            this.freSessionConfiguration.Size = new System.Drawing.Size(424, 92);
            this.freSessionConfiguration.TabIndex = 22;
            // 
            // txtOtherParameter
            // 
            this.txtOtherParameter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtOtherParameter.Location = new System.Drawing.Point(75, 170);
            this.txtOtherParameter.Name = "txtOtherParameter";
            this.txtOtherParameter.Size = new System.Drawing.Size(290, 20);
            this.txtOtherParameter.TabIndex = 28;
            // 
            // lblOtherParametersIfDesired
            // 
            this.lblOtherParametersIfDesired.AutoSize = true;
            this.lblOtherParametersIfDesired.Location = new System.Drawing.Point(74, 154);
            this.lblOtherParametersIfDesired.Name = "lblOtherParametersIfDesired";
            this.lblOtherParametersIfDesired.Size = new System.Drawing.Size(88, 13);
            this.lblOtherParametersIfDesired.TabIndex = 27;
            this.lblOtherParametersIfDesired.Text = "Other parameters";
            // 
            // chkNewTab
            // 
            this.chkNewTab.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chkNewTab.Checked = true;
            this.chkNewTab.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkNewTab.Location = new System.Drawing.Point(378, 172);
            this.chkNewTab.Name = "chkNewTab";
            this.chkNewTab.Size = new System.Drawing.Size(103, 17);
            this.chkNewTab.TabIndex = 26;
            this.chkNewTab.Text = "New tab";
            this.chkNewTab.UseVisualStyleBackColor = true;
            // 
            // lblDefaultValuesForNewSessions
            // 
            this.lblDefaultValuesForNewSessions.AutoSize = true;
            this.lblDefaultValuesForNewSessions.Location = new System.Drawing.Point(59, 128);
            this.lblDefaultValuesForNewSessions.Name = "lblDefaultValuesForNewSessions";
            this.lblDefaultValuesForNewSessions.Size = new System.Drawing.Size(159, 13);
            this.lblDefaultValuesForNewSessions.TabIndex = 29;
            this.lblDefaultValuesForNewSessions.Text = "Default values for new sessions.";
            // 
            // FrmSecureCRTImportSettings
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(507, 247);
            this.Controls.Add(this.lblDefaultValuesForNewSessions);
            this.Controls.Add(this.txtOtherParameter);
            this.Controls.Add(this.lblOtherParametersIfDesired);
            this.Controls.Add(this.chkNewTab);
            this.Controls.Add(this.butCancel);
            this.Controls.Add(this.butOk);
            this.Controls.Add(this.lblChooseSessionFolderToImport);
            this.Controls.Add(this.pictureBox);
            this.Controls.Add(this.freSessionConfiguration);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(523, 285);
            this.Name = "FrmSecureCRTImportSettings";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Remote Desktop Manager";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmSecureCRTImportSettings_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public FrmSecureCRTImportSettings()
        {
            InitializeComponent();
            pictureBox.Image = Resources.SecureCRTLarge;
            // Loads a blank configuration in Import mode, so the embedded control starts from
            // default values rather than from an existing session.
            freSessionConfiguration.LoadInControls(new SecureCRTConfiguration(), SessionAddOnEditMode.Import);
        }

        public List<SecureCRTConfiguration> SessionList
        {
            get
            {
                List<SecureCRTConfiguration> configurations = new List<SecureCRTConfiguration>();

                // Null when nothing is selected; the property then returns an empty list, never
                // null.
                List<string> names = freSessionConfiguration.SessionList;
                if (names == null)
                {
                    return configurations;
                }

                foreach (string sessionName in names)
                {
                    // A fresh object per name is filled again from the controls, so every entry is
                    // independent. The text box and check box then override their fields, and the
                    // name is set last. For example, names "A" and "B" give two configurations
                    // that differ only in SessionName.
                    SecureCRTConfiguration cfg = new SecureCRTConfiguration();
                    freSessionConfiguration.SaveFromControls(cfg);
                    cfg.OtherParameters = txtOtherParameter.Text;
                    cfg.NewTab = chkNewTab.Checked;

                    cfg.SessionName = sessionName;
                    configurations.Add(cfg);
                }
                return configurations;
            }
        }

        public bool ReadyToImport()
        {
            return freSessionConfiguration.CanSaveFromControls();
        }

        private void FrmSecureCRTImportSettings_FormClosing(object sender, FormClosingEventArgs e)
        {
            // OK is refused, and the dialog kept open, until the chosen folder can be imported.
            if (this.DialogResult == DialogResult.OK && !this.ReadyToImport())
            {
                e.Cancel = true;
            }
        }
    }
}
