/*
 * An editor tab for one SecureCRT entry: user name, password with a reveal button, extra
 * parameters, the New tab option, a wait delay, and an embedded FreSessionConfiguration for the
 * session folder and name. LoadInControls parses the XML into a SecureCRTConfiguration and spreads
 * it across this control and the child panel. SaveFromControls builds a fresh configuration from
 * both and returns its XML. The credential-repository and embedded-mode flags come from the Notify
 * methods and feed SetControlStates, which also refreshes the child. DefaultName, Host and
 * CanSaveFromControls are answered by the child panel.
 */
namespace RemoteDesktopManager.AddOn.SecureCRTAddOn
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using Daldevel.RemoteDesktopManager.AddOn.Controls;

    [ToolboxItem(false)]
    public class SecureCRTEditor : UserControl, ISessionEditorUserControl2, ISessionEditorUserControl, IVPNEditorUserControl
    {
        private IContainer components = null;
        private TabControl tabControl;
        private TabPage tpGeneral;
        private GroupBox groupBoxA;
        private PictureBox pictureBox;
        private CheckBox chkNewTab;
        private TextBox txtOtherParameter;
        private Label lblOtherParameters;
        private FreSessionConfiguration freSessionConfiguration;
        private Button butPassword;
        private Label lblPassword;
        private PasswordTextBox txtPassword;
        private Label lblUserName;
        private TextBox txtUserName;
        private Label lblWaitDelay;
        private NumericUpDown numWaitDelay;
        // ReSharper disable once InconsistentNaming
        private SessionAddOnEditMode mode;
        /// <summary>
        /// When set, the user name and password boxes are disabled and are saved empty.
        /// </summary>
        private bool usingCredentialRepository;
        /// <summary>
        /// When set, only the New tab box is disabled; its value is still saved.
        /// </summary>
        private bool usingEmbeddedMode;
        #region protected void Dispose(bool disposing)

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Wizard Generated Function

        #region Private function InitializeComponent

        private void InitializeComponent()
        {
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tpGeneral = new System.Windows.Forms.TabPage();
            this.groupBoxA = new System.Windows.Forms.GroupBox();
            this.lblOtherParameters = new System.Windows.Forms.Label();
            this.lblWaitDelay = new System.Windows.Forms.Label();
            this.numWaitDelay = new System.Windows.Forms.NumericUpDown();
            this.butPassword = new System.Windows.Forms.Button();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtPassword = new Daldevel.RemoteDesktopManager.AddOn.Controls.PasswordTextBox();
            this.lblUserName = new System.Windows.Forms.Label();
            this.txtUserName = new System.Windows.Forms.TextBox();
            this.txtOtherParameter = new System.Windows.Forms.TextBox();
            this.chkNewTab = new System.Windows.Forms.CheckBox();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.freSessionConfiguration = new FreSessionConfiguration();
            this.tabControl.SuspendLayout();
            this.tpGeneral.SuspendLayout();
            this.groupBoxA.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numWaitDelay)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tpGeneral);
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.Location = new System.Drawing.Point(0, 0);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(493, 335);
            this.tabControl.TabIndex = 0;
            // 
            // tpGeneral
            // 
            this.tpGeneral.Controls.Add(this.groupBoxA);
            this.tpGeneral.Location = new System.Drawing.Point(4, 22);
            this.tpGeneral.Name = "tpGeneral";
            this.tpGeneral.Padding = new System.Windows.Forms.Padding(3);
            this.tpGeneral.Size = new System.Drawing.Size(485, 309);
            this.tpGeneral.TabIndex = 0;
            this.tpGeneral.Text = "General";
            this.tpGeneral.UseVisualStyleBackColor = true;
            // 
            // groupBoxA
            // 
            this.groupBoxA.Controls.Add(this.lblOtherParameters);
            this.groupBoxA.Controls.Add(this.lblWaitDelay);
            this.groupBoxA.Controls.Add(this.numWaitDelay);
            this.groupBoxA.Controls.Add(this.butPassword);
            this.groupBoxA.Controls.Add(this.lblPassword);
            this.groupBoxA.Controls.Add(this.txtPassword);
            this.groupBoxA.Controls.Add(this.lblUserName);
            this.groupBoxA.Controls.Add(this.txtUserName);
            this.groupBoxA.Controls.Add(this.txtOtherParameter);
            this.groupBoxA.Controls.Add(this.chkNewTab);
            this.groupBoxA.Controls.Add(this.pictureBox);
            this.groupBoxA.Controls.Add(this.freSessionConfiguration);
            this.groupBoxA.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxA.Location = new System.Drawing.Point(3, 3);
            this.groupBoxA.Name = "groupBoxA";
            this.groupBoxA.Size = new System.Drawing.Size(479, 303);
            this.groupBoxA.TabIndex = 0;
            this.groupBoxA.TabStop = false;
            // 
            // lblOtherParameters
            // 
            this.lblOtherParameters.AutoSize = true;
            this.lblOtherParameters.Location = new System.Drawing.Point(75, 210);
            this.lblOtherParameters.Name = "lblOtherParameters";
            this.lblOtherParameters.Size = new System.Drawing.Size(88, 13);
            this.lblOtherParameters.TabIndex = 18;
            this.lblOtherParameters.Text = "Other parameters";
            // 
            // lblWaitDelay
            // 
            this.lblWaitDelay.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblWaitDelay.AutoSize = true;
            this.lblWaitDelay.Location = new System.Drawing.Point(366, 20);
            this.lblWaitDelay.Name = "lblWaitDelay";
            this.lblWaitDelay.Size = new System.Drawing.Size(57, 13);
            this.lblWaitDelay.TabIndex = 36;
            this.lblWaitDelay.Text = "Wait delay";
            // 
            // numWaitDelay
            // 
            this.numWaitDelay.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.numWaitDelay.Location = new System.Drawing.Point(369, 36);
            this.numWaitDelay.Name = "numWaitDelay";
            this.numWaitDelay.Size = new System.Drawing.Size(63, 20);
            this.numWaitDelay.TabIndex = 35;
            this.numWaitDelay.Value = new decimal(new int[] {
            15,
            0,
            0,
            0});
            // 
            // butPassword
            // 
            this.butPassword.Location = new System.Drawing.Point(317, 43);
            this.butPassword.Margin = new System.Windows.Forms.Padding(0, 1, 0, 1);
            this.butPassword.Name = "butPassword";
            this.butPassword.Size = new System.Drawing.Size(24, 24);
            this.butPassword.TabIndex = 34;
            this.butPassword.Tag = "[Value]";
            this.butPassword.UseVisualStyleBackColor = true;
            this.butPassword.Click += new System.EventHandler(this.butPassword_Click);
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(75, 49);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(53, 13);
            this.lblPassword.TabIndex = 32;
            this.lblPassword.Text = "Password";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(184, 45);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(130, 20);
            this.txtPassword.TabIndex = 33;
            this.txtPassword.UseSystemPasswordChar = true;
            // 
            // lblUserName
            // 
            this.lblUserName.AutoSize = true;
            this.lblUserName.Location = new System.Drawing.Point(75, 23);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new System.Drawing.Size(58, 13);
            this.lblUserName.TabIndex = 30;
            this.lblUserName.Text = "User name";
            // 
            // txtUserName
            // 
            this.txtUserName.Location = new System.Drawing.Point(184, 19);
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.Size = new System.Drawing.Size(130, 20);
            this.txtUserName.TabIndex = 31;
            // 
            // txtOtherParameter
            // 
            this.txtOtherParameter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtOtherParameter.Location = new System.Drawing.Point(76, 226);
            this.txtOtherParameter.Name = "txtOtherParameter";
            this.txtOtherParameter.Size = new System.Drawing.Size(280, 20);
            this.txtOtherParameter.TabIndex = 19;
            // 
            // chkNewTab
            // 
            this.chkNewTab.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chkNewTab.Checked = true;
            this.chkNewTab.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkNewTab.Location = new System.Drawing.Point(369, 228);
            this.chkNewTab.Name = "chkNewTab";
            this.chkNewTab.Size = new System.Drawing.Size(103, 17);
            this.chkNewTab.TabIndex = 17;
            this.chkNewTab.Text = "New tab";
            this.chkNewTab.UseVisualStyleBackColor = true;
            // 
            // pictureBox
            // 
            this.pictureBox.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox.Location = new System.Drawing.Point(17, 20);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(32, 32);
            this.pictureBox.TabIndex = 14;
            this.pictureBox.TabStop = false;
            // 
            // freSessionConfiguration
            // 
            this.freSessionConfiguration.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.freSessionConfiguration.Location = new System.Drawing.Point(63, 71);
            this.freSessionConfiguration.Name = "freSessionConfiguration";
            this.freSessionConfiguration.Size = new System.Drawing.Size(410, 142);
            this.freSessionConfiguration.TabIndex = 20;
            // 
            // SecureCRTEditor
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.tabControl);
            this.Name = "SecureCRTEditor";
            this.Size = new System.Drawing.Size(493, 335);
            this.tabControl.ResumeLayout(false);
            this.tpGeneral.ResumeLayout(false);
            this.groupBoxA.ResumeLayout(false);
            this.groupBoxA.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numWaitDelay)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        #endregion

        public SecureCRTEditor()
        {
            this.InitializeComponent();
            // The images are set after InitializeComponent. The "ViewSmall" icon matches the
            // password's initially hidden state, as RevealClick expects.
            this.pictureBox.Image = Resources.SecureCRTLarge;
            this.butPassword.Image = AddOnServices.GetResourceImage("ViewSmall");
        }

        #region public string DefaultName {get;}

        public string DefaultName
        {
            get
            {
                return this.freSessionConfiguration.DefaultName;
            }
        }

        #endregion

        #region public string Host {get;}

        public string Host
        {
            get
            {
                return this.freSessionConfiguration.Host;
            }
        }

        #endregion

        #region public ISessionEditorParentDialog ParentDialog {get; set;}

        public ISessionEditorParentDialog ParentDialog { get; set; }

        #endregion

        #region public bool TabVisible { get; set; }

        public bool TabVisible
        {
            get { return this.chkNewTab.Visible; }
            set { this.chkNewTab.Visible = value; }
        }

        #endregion

        public bool CanSaveFromControls()
        {
            return this.freSessionConfiguration.CanSaveFromControls();
        }

        public void LoadInControls(string xml, SessionAddOnEditMode sessionMode)
        {
            this.mode = sessionMode;
            var configuration = SecureCRTConfiguration.FromXml(xml);
            this.txtUserName.Text = configuration.UserName;
            this.txtPassword.Password = configuration.Password;
            this.txtOtherParameter.Text = configuration.OtherParameters;
            this.chkNewTab.Checked = configuration.NewTab;
            // NumericUpDown throws on values outside its range, and no range is set here, so it
            // stays at the control's default of 0 to 100.
            this.numWaitDelay.Value = configuration.WaitDelay;
            // The child panel is loaded last and receives the same parsed object, so it reads the
            // folder and session name itself.
            this.freSessionConfiguration.LoadInControls(configuration, this.mode);
        }

        #region public void NotifyCredentialRepositoryModeChanged(bool usingCredential)

        public void NotifyCredentialRepositoryModeChanged(bool usingCredential)
        {
            this.usingCredentialRepository = usingCredential;
            // The flag must be stored before SetControlStates reads it.
            this.SetControlStates();
        }

        #endregion

        #region public void NotifyEmbeddedModeChanged(bool embeddedMode)

        public void NotifyEmbeddedModeChanged(bool embeddedMode)
        {
            this.usingEmbeddedMode = embeddedMode;
            this.SetControlStates();
        }

        #endregion

        public void NotifyNameChanged(string name)
        {
        }

        public string SaveFromControls()
        {
            // Starts from a new object, so any property with no control here keeps the
            // constructor's value rather than what was loaded.
            var configuration = new SecureCRTConfiguration();
            configuration.OtherParameters = this.txtOtherParameter.Text;
            // The box keeps the user's choice, even while embedded mode disables it.
            configuration.NewTab = this.chkNewTab.Checked;
            // The box holds whole numbers because no decimal places are set, so the cast loses
            // nothing.
            configuration.WaitDelay = (int)this.numWaitDelay.Value;
            if (!this.usingCredentialRepository)
            {
                configuration.UserName = this.txtUserName.Text;
                configuration.Password = this.txtPassword.Password;
            }
            else
            {
                // Credentials are blanked so none are stored while the repository supplies them.
                configuration.UserName = string.Empty;
                configuration.Password = string.Empty;
            }
            // The child fills in SessionName and SharedSessionsDirectory before serialization.
            this.freSessionConfiguration.SaveFromControls(configuration);
            return configuration.ToXml();
        }

        public void SetControlStates()
        {
            // The child first re-checks its own controls and session name, then the credential and
            // tab boxes follow the two flags.
            this.freSessionConfiguration.SetControlStates();
            this.txtUserName.Enabled = !this.usingCredentialRepository;
            this.txtPassword.Enabled = !this.usingCredentialRepository;
            this.chkNewTab.Enabled = !this.usingEmbeddedMode;
        }

        private void RevealClick(PasswordTextBox textBox, Button button)
        {
            textBox.Toggle();
            // The icon shows the action the next click takes: a lock while the text is visible and
            // an eye while it is hidden.
            if (textBox.IsRevealed)
            {
                button.Image = AddOnServices.GetResourceImage("LockSmall");
            }
            else
            {
                button.Image = AddOnServices.GetResourceImage("ViewSmall");
            }
        }

        private void butPassword_Click(object sender, EventArgs e)
        {
            this.RevealClick(this.txtPassword, this.butPassword);
        }
    }
}
