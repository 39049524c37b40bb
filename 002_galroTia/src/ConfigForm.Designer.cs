namespace galroTia
{
    partial class ConfigForm
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        private void InitializeComponent()
        {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.groupBoxStartup = new System.Windows.Forms.GroupBox();
            this.checkBoxStartup = new System.Windows.Forms.CheckBox();
            this.groupBoxPath = new System.Windows.Forms.GroupBox();
            this.BtnChangeLocation = new System.Windows.Forms.Button();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.BtnConfigOK = new System.Windows.Forms.Button();
            this.BtnConfigCancel = new System.Windows.Forms.Button();
            this.textBoxPath = new ReadOnlyTextBox();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.groupBoxStartup.SuspendLayout();
            this.groupBoxPath.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Location = new System.Drawing.Point(-3, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(481, 144);
            this.tabControl1.TabIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.groupBoxStartup);
            this.tabPage1.Controls.Add(this.groupBoxPath);
            this.tabPage1.Location = new System.Drawing.Point(4, 21);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(473, 119);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "基本设置";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // groupBoxStartup
            // 
            this.groupBoxStartup.Controls.Add(this.checkBoxStartup);
            this.groupBoxStartup.Location = new System.Drawing.Point(11, 113);
            this.groupBoxStartup.Name = "groupBoxStartup";
            this.groupBoxStartup.Size = new System.Drawing.Size(452, 92);
            this.groupBoxStartup.TabIndex = 0;
            this.groupBoxStartup.TabStop = false;
            this.groupBoxStartup.Text = "启动";
            this.groupBoxStartup.Visible = false;
            // 
            // checkBoxStartup
            // 
            this.checkBoxStartup.AutoSize = true;
            this.checkBoxStartup.Checked = true;
            this.checkBoxStartup.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxStartup.Location = new System.Drawing.Point(47, 38);
            this.checkBoxStartup.Name = "checkBoxStartup";
            this.checkBoxStartup.Size = new System.Drawing.Size(15, 14);
            this.checkBoxStartup.TabIndex = 0;
            this.checkBoxStartup.UseVisualStyleBackColor = true;
            this.checkBoxStartup.CheckedChanged += new System.EventHandler(this.checkBoxStartup_CheckedChanged);
            // 
            // groupBoxPath
            // 
            this.groupBoxPath.Controls.Add(this.BtnChangeLocation);
            this.groupBoxPath.Controls.Add(this.textBoxPath);
            this.groupBoxPath.Location = new System.Drawing.Point(11, 11);
            this.groupBoxPath.Name = "groupBoxPath";
            this.groupBoxPath.Size = new System.Drawing.Size(452, 92);
            this.groupBoxPath.TabIndex = 0;
            this.groupBoxPath.TabStop = false;
            this.groupBoxPath.Text = "缓存文件位置";
            // 
            // BtnChangeLocation
            // 
            this.BtnChangeLocation.Location = new System.Drawing.Point(354, 37);
            this.BtnChangeLocation.Name = "BtnChangeLocation";
            this.BtnChangeLocation.Size = new System.Drawing.Size(81, 23);
            this.BtnChangeLocation.TabIndex = 1;
            this.BtnChangeLocation.Text = "更改位置...";
            this.BtnChangeLocation.UseVisualStyleBackColor = true;
            this.BtnChangeLocation.Click += new System.EventHandler(this.BtnChangeLocation_Click);
            // 
            // BtnConfigOK
            // 
            this.BtnConfigOK.Location = new System.Drawing.Point(305, 153);
            this.BtnConfigOK.Name = "BtnConfigOK";
            this.BtnConfigOK.Size = new System.Drawing.Size(75, 23);
            this.BtnConfigOK.TabIndex = 1;
            this.BtnConfigOK.Text = "确定(&O)";
            this.BtnConfigOK.UseVisualStyleBackColor = true;
            this.BtnConfigOK.Click += new System.EventHandler(this.BtnConfigOK_Click);
            // 
            // BtnConfigCancel
            // 
            this.BtnConfigCancel.Location = new System.Drawing.Point(386, 153);
            this.BtnConfigCancel.Name = "BtnConfigCancel";
            this.BtnConfigCancel.Size = new System.Drawing.Size(75, 23);
            this.BtnConfigCancel.TabIndex = 1;
            this.BtnConfigCancel.Text = "取消(&C)";
            this.BtnConfigCancel.UseVisualStyleBackColor = true;
            this.BtnConfigCancel.Click += new System.EventHandler(this.BtnConfigCancel_Click);
            // 
            // textBoxPath
            // 
            this.textBoxPath.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.textBoxPath.ForeColor = System.Drawing.SystemColors.WindowText;
            this.textBoxPath.Location = new System.Drawing.Point(10, 37);
            this.textBoxPath.Name = "textBoxPath";
            this.textBoxPath.ReadOnly = true;
            this.textBoxPath.Size = new System.Drawing.Size(321, 21);
            this.textBoxPath.TabIndex = 0;
            // 
            // ConfigForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(476, 184);
            this.Controls.Add(this.BtnConfigCancel);
            this.Controls.Add(this.BtnConfigOK);
            this.Controls.Add(this.tabControl1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfigForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "设置";
            this.Load += new System.EventHandler(this.ConfigForm_Load);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.groupBoxStartup.ResumeLayout(false);
            this.groupBoxStartup.PerformLayout();
            this.groupBoxPath.ResumeLayout(false);
            this.groupBoxPath.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.GroupBox groupBoxPath;
        private System.Windows.Forms.Button BtnChangeLocation;
        private ReadOnlyTextBox textBoxPath;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
        private System.Windows.Forms.Button BtnConfigOK;
        private System.Windows.Forms.Button BtnConfigCancel;
        private System.Windows.Forms.GroupBox groupBoxStartup;
        private System.Windows.Forms.CheckBox checkBoxStartup;
    }
}
