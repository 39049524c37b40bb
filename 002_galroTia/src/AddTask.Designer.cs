namespace galroTia
{
    partial class AddTask
    {
        private System.ComponentModel.IContainer components = null;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddTask));
            this.panel2 = new System.Windows.Forms.Panel();
            this.lab_title = new System.Windows.Forms.Label();
            this.PBwinclose = new System.Windows.Forms.PictureBox();
            this.RichTextPath = new System.Windows.Forms.RichTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.lab_confirm = new System.Windows.Forms.Label();
            this.pb_confirm = new System.Windows.Forms.PictureBox();
            this.listTaskDetail = new ListViewEmbeddedControls.ListViewEx();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.复制ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.粘贴ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PBwinclose)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_confirm)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel2
            // 
            this.panel2.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panel2.BackgroundImage")));
            this.panel2.Controls.Add(this.lab_title);
            this.panel2.Controls.Add(this.PBwinclose);
            this.panel2.Location = new System.Drawing.Point(1, 1);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(433, 30);
            this.panel2.TabIndex = 8;
            this.panel2.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseMove);
            this.panel2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseDown);
            this.panel2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseUp);
            // 
            // lab_title
            // 
            this.lab_title.AutoSize = true;
            this.lab_title.BackColor = System.Drawing.Color.Transparent;
            this.lab_title.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lab_title.ForeColor = System.Drawing.Color.White;
            this.lab_title.Location = new System.Drawing.Point(192, 8);
            this.lab_title.Name = "lab_title";
            this.lab_title.Size = new System.Drawing.Size(47, 12);
            this.lab_title.TabIndex = 9;
            this.lab_title.Text = "label6";
            // 
            // PBwinclose
            // 
            this.PBwinclose.BackColor = System.Drawing.Color.Transparent;
            this.PBwinclose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.PBwinclose.Dock = System.Windows.Forms.DockStyle.Right;
            this.PBwinclose.Image = ((System.Drawing.Image)(resources.GetObject("PBwinclose.Image")));
            this.PBwinclose.Location = new System.Drawing.Point(403, 0);
            this.PBwinclose.Name = "PBwinclose";
            this.PBwinclose.Size = new System.Drawing.Size(30, 30);
            this.PBwinclose.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.PBwinclose.TabIndex = 7;
            this.PBwinclose.TabStop = false;
            this.PBwinclose.MouseLeave += new System.EventHandler(this.PBwinclose_MouseLeave);
            this.PBwinclose.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PBwinclose_MouseDown);
            this.PBwinclose.MouseHover += new System.EventHandler(this.PBwinclose_MouseHover);
            this.PBwinclose.MouseUp += new System.Windows.Forms.MouseEventHandler(this.PBwinclose_MouseUp);
            // 
            // RichTextPath
            // 
            this.RichTextPath.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.RichTextPath.DetectUrls = false;
            this.RichTextPath.ImeMode = System.Windows.Forms.ImeMode.On;
            this.RichTextPath.Location = new System.Drawing.Point(12, 65);
            this.RichTextPath.Name = "RichTextPath";
            this.RichTextPath.Size = new System.Drawing.Size(409, 97);
            this.RichTextPath.TabIndex = 9;
            this.RichTextPath.TextChanged += new System.EventHandler(this.RichTextPath_TextChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(25, 45);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(125, 12);
            this.label1.TabIndex = 10;
            this.label1.Text = "下载链接(Http协议)：";
            // 
            // lab_confirm
            // 
            this.lab_confirm.AutoSize = true;
            this.lab_confirm.Location = new System.Drawing.Point(356, 175);
            this.lab_confirm.Name = "lab_confirm";
            this.lab_confirm.Size = new System.Drawing.Size(53, 12);
            this.lab_confirm.TabIndex = 14;
            this.lab_confirm.Text = "立即下载";
            this.lab_confirm.MouseLeave += new System.EventHandler(this.lab_confirm_MouseLeave);
            this.lab_confirm.Click += new System.EventHandler(this.lab_confirm_Click);
            this.lab_confirm.MouseEnter += new System.EventHandler(this.lab_confirm_MouseEnter);
            // 
            // pb_confirm
            // 
            this.pb_confirm.Location = new System.Drawing.Point(345, 170);
            this.pb_confirm.Name = "pb_confirm";
            this.pb_confirm.Size = new System.Drawing.Size(75, 23);
            this.pb_confirm.TabIndex = 13;
            this.pb_confirm.TabStop = false;
            this.pb_confirm.MouseLeave += new System.EventHandler(this.pb_confirm_MouseLeave);
            this.pb_confirm.Click += new System.EventHandler(this.pb_confirm_Click);
            this.pb_confirm.MouseEnter += new System.EventHandler(this.pb_confirm_MouseEnter);
            // 
            // listTaskDetail
            // 
            this.listTaskDetail.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
            this.listTaskDetail.LabelEdit = true;
            this.listTaskDetail.Location = new System.Drawing.Point(12, 182);
            this.listTaskDetail.Name = "listTaskDetail";
            this.listTaskDetail.OwnerDraw = true;
            this.listTaskDetail.Size = new System.Drawing.Size(409, 203);
            this.listTaskDetail.TabIndex = 11;
            this.listTaskDetail.UseCompatibleStateImageBehavior = false;
            this.listTaskDetail.View = System.Windows.Forms.View.Details;
            this.listTaskDetail.Visible = false;
            this.listTaskDetail.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.listTaskDetail_AfterLabelEdit);
            this.listTaskDetail.DoubleClick += new System.EventHandler(this.listTaskDetail_DoubleClick);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "文件名";
            this.columnHeader1.Width = 240;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "类型";
            this.columnHeader2.Width = 80;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "大小";
            this.columnHeader3.Width = 100;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.复制ToolStripMenuItem,
            this.粘贴ToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(95, 48);
            // 
            // 复制ToolStripMenuItem
            // 
            this.复制ToolStripMenuItem.Name = "复制ToolStripMenuItem";
            this.复制ToolStripMenuItem.Size = new System.Drawing.Size(94, 22);
            this.复制ToolStripMenuItem.Text = "复制";
            // 
            // 粘贴ToolStripMenuItem
            // 
            this.粘贴ToolStripMenuItem.Name = "粘贴ToolStripMenuItem";
            this.粘贴ToolStripMenuItem.Size = new System.Drawing.Size(94, 22);
            this.粘贴ToolStripMenuItem.Text = "粘贴";
            // 
            // AddTask
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.MistyRose;
            this.ClientSize = new System.Drawing.Size(435, 201);
            this.Controls.Add(this.lab_confirm);
            this.Controls.Add(this.pb_confirm);
            this.Controls.Add(this.listTaskDetail);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.RichTextPath);
            this.Controls.Add(this.panel2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "AddTask";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "AddTask";
            this.Load += new System.EventHandler(this.AddTask_Load);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PBwinclose)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_confirm)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label lab_title;
        private System.Windows.Forms.PictureBox PBwinclose;
        private System.Windows.Forms.RichTextBox RichTextPath;
        private System.Windows.Forms.Label label1;
        private ListViewEmbeddedControls.ListViewEx listTaskDetail;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.Label lab_confirm;
        private System.Windows.Forms.PictureBox pb_confirm;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem 复制ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 粘贴ToolStripMenuItem;
    }
}
