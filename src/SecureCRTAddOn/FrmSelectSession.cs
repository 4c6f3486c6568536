/*
 * Modal picker that shows the rows of a DataTable in a grid and exposes the row the user chose. OK
 * only closes the dialog when a row is current, and a double-click on the grid goes through the
 * same check. Callers read CurrentRow afterwards.
 */
using System;
using System.Data;
using System.ComponentModel;
using System.Windows.Forms;

namespace RemoteDesktopManager.AddOn.SecureCRTAddOn
{
    public class FrmSelectSession : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Button butOk;
        private Button butCancel;
        private DataGridView dgList;

        public FrmSelectSession()
        {

        }

        public FrmSelectSession(DataTable dataTable)
        {
            DoInitializeComponent();
            dgList.DataSource = dataTable;
        }

        public DataRowView CurrentRow
        {
            get
            {
                if (dgList.CurrentRow != null)
                {
                    // Also null when the bound item is not a DataRowView.
                    return dgList.CurrentRow.DataBoundItem as DataRowView;
                }
                return null;
            }
        }

        public DataGridView DataGridView
        {
            get { return dgList; }
        }

        protected void DoInitializeComponent()
        {
            InitializeComponent();
        }

        private void butOk_Click(object sender, EventArgs e)
        {
            if (this.CurrentRow == null)
            {
                // The button's own DialogResult of OK is already set on the form before Click
                // runs; resetting it to None here keeps the dialog open.
                DialogResult = DialogResult.None;
            }
        }

        private void dgList_DoubleClick(object sender, EventArgs e)
        {
            butOk.PerformClick();
        }
        #region Windows Form Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmSelectSession));
            this.butOk = new System.Windows.Forms.Button();
            this.butCancel = new System.Windows.Forms.Button();
            this.dgList = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dgList)).BeginInit();
            this.SuspendLayout();
            // 
            // butOk
            // 
            this.butOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.butOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.butOk.Location = new System.Drawing.Point(416, 332);
            this.butOk.Name = "butOk";
            this.butOk.Size = new System.Drawing.Size(75, 26);
            this.butOk.TabIndex = 6;
            this.butOk.Text = "Ok";
            this.butOk.UseVisualStyleBackColor = true;
            this.butOk.Click += new System.EventHandler(this.butOk_Click);
            // 
            // butCancel
            // 
            this.butCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.butCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.butCancel.Location = new System.Drawing.Point(497, 332);
            this.butCancel.Name = "butCancel";
            this.butCancel.Size = new System.Drawing.Size(75, 26);
            this.butCancel.TabIndex = 7;
            this.butCancel.Text = "Cancel";
            this.butCancel.UseVisualStyleBackColor = true;
            // 
            // dgList
            // 
            this.dgList.AllowUserToAddRows = false;
            this.dgList.AllowUserToDeleteRows = false;
            this.dgList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgList.BackgroundColor = System.Drawing.SystemColors.ControlLight;
            this.dgList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgList.GridColor = System.Drawing.SystemColors.ControlLight;
            this.dgList.Location = new System.Drawing.Point(12, 12);
            this.dgList.Name = "dgList";
            this.dgList.RowHeadersVisible = false;
            this.dgList.RowTemplate.Height = 24;
            this.dgList.Size = new System.Drawing.Size(560, 315);
            this.dgList.TabIndex = 9;
            this.dgList.DoubleClick += new System.EventHandler(this.dgList_DoubleClick);
            // 
            // FrmSelectSession
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(584, 362);
            this.Controls.Add(this.dgList);
            this.Controls.Add(this.butOk);
            this.Controls.Add(this.butCancel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(600, 400);
            this.Name = "FrmSelectSession";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Remote Desktop Manager";
            ((System.ComponentModel.ISupportInitialize)(this.dgList)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
