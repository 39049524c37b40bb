namespace galroTia
{
    partial class DownloadTask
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

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DownloadTask));
            this.panel2 = new System.Windows.Forms.Panel();
            this.lab_title = new System.Windows.Forms.Label();
            this.PBwinclose = new System.Windows.Forms.PictureBox();
            this.panelTotal = new System.Windows.Forms.Panel();
            this.lab_confirm = new System.Windows.Forms.Label();
            this.pb_confirm = new System.Windows.Forms.PictureBox();
            this.panel_totalStatus = new System.Windows.Forms.Panel();
            this.pb_upbar = new System.Windows.Forms.PictureBox();
            this.pb_downbar = new System.Windows.Forms.PictureBox();
            this.lab_totalSpeed = new System.Windows.Forms.Label();
            this.lab_totalTime = new System.Windows.Forms.Label();
            this.lab_totaldone = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.tabConTask = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.listDownloading = new ListViewEmbeddedControls.ListViewEx();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
            this.contextMenuDownloading = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.开始下载ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.暂停下载ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.删除ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.Cb_downloaded = new System.Windows.Forms.CheckBox();
            this.listDownloaded = new ListViewEmbeddedControls.ListViewEx();
            this.columnHeader9 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
            this.imageListHeight = new System.Windows.Forms.ImageList(this.components);
            this.panel_delete = new System.Windows.Forms.Panel();
            this.lab_deldowned = new System.Windows.Forms.Label();
            this.pb_deldowned = new System.Windows.Forms.PictureBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.panel_downingwait = new System.Windows.Forms.Panel();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PBwinclose)).BeginInit();
            this.panelTotal.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_confirm)).BeginInit();
            this.panel_totalStatus.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_upbar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_downbar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.tabConTask.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.contextMenuDownloading.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.panel_delete.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_deldowned)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.panel_downingwait.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            this.SuspendLayout();
            // 
            // panel2
            // 
            this.panel2.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panel2.BackgroundImage")));
            this.panel2.Controls.Add(this.lab_title);
            this.panel2.Controls.Add(this.PBwinclose);
            this.panel2.Location = new System.Drawing.Point(1, 1);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(598, 30);
            this.panel2.TabIndex = 7;
            this.panel2.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseUp);
            this.panel2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseDown);
            this.panel2.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseMove);
            // 
            // lab_title
            // 
            this.lab_title.AutoSize = true;
            this.lab_title.BackColor = System.Drawing.Color.Transparent;
            this.lab_title.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lab_title.ForeColor = System.Drawing.Color.White;
            this.lab_title.Location = new System.Drawing.Point(10, 10);
            this.lab_title.Name = "lab_title";
            this.lab_title.Size = new System.Drawing.Size(70, 12);
            this.lab_title.TabIndex = 9;
            this.lab_title.Text = "微路由任务";
            // 
            // PBwinclose
            // 
            this.PBwinclose.BackColor = System.Drawing.Color.Transparent;
            this.PBwinclose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.PBwinclose.Dock = System.Windows.Forms.DockStyle.Right;
            this.PBwinclose.Image = ((System.Drawing.Image)(resources.GetObject("PBwinclose.Image")));
            this.PBwinclose.Location = new System.Drawing.Point(568, 0);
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
            // panelTotal
            // 
            this.panelTotal.BackColor = System.Drawing.Color.White;
            this.panelTotal.Controls.Add(this.lab_confirm);
            this.panelTotal.Controls.Add(this.pb_confirm);
            this.panelTotal.Controls.Add(this.panel_totalStatus);
            this.panelTotal.Controls.Add(this.pictureBox1);
            this.panelTotal.Location = new System.Drawing.Point(13, 42);
            this.panelTotal.Name = "panelTotal";
            this.panelTotal.Size = new System.Drawing.Size(575, 72);
            this.panelTotal.TabIndex = 8;
            this.panelTotal.Visible = false;
            // 
            // lab_confirm
            // 
            this.lab_confirm.AutoSize = true;
            this.lab_confirm.Location = new System.Drawing.Point(493, 28);
            this.lab_confirm.Name = "lab_confirm";
            this.lab_confirm.Size = new System.Drawing.Size(53, 12);
            this.lab_confirm.TabIndex = 16;
            this.lab_confirm.Text = "暂停下载";
            this.lab_confirm.Click += new System.EventHandler(this.lab_confirm_Click);
            this.lab_confirm.MouseEnter += new System.EventHandler(this.lab_confirm_MouseEnter);
            this.lab_confirm.MouseLeave += new System.EventHandler(this.lab_confirm_MouseLeave);
            // 
            // pb_confirm
            // 
            this.pb_confirm.Location = new System.Drawing.Point(482, 23);
            this.pb_confirm.Name = "pb_confirm";
            this.pb_confirm.Size = new System.Drawing.Size(75, 23);
            this.pb_confirm.TabIndex = 15;
            this.pb_confirm.TabStop = false;
            this.pb_confirm.Click += new System.EventHandler(this.pb_confirm_Click);
            this.pb_confirm.MouseEnter += new System.EventHandler(this.pb_confirm_MouseEnter);
            this.pb_confirm.MouseLeave += new System.EventHandler(this.pb_confirm_MouseLeave);
            // 
            // panel_totalStatus
            // 
            this.panel_totalStatus.Controls.Add(this.pb_upbar);
            this.panel_totalStatus.Controls.Add(this.pb_downbar);
            this.panel_totalStatus.Controls.Add(this.lab_totalSpeed);
            this.panel_totalStatus.Controls.Add(this.lab_totalTime);
            this.panel_totalStatus.Controls.Add(this.lab_totaldone);
            this.panel_totalStatus.Location = new System.Drawing.Point(81, 10);
            this.panel_totalStatus.Name = "panel_totalStatus";
            this.panel_totalStatus.Size = new System.Drawing.Size(384, 50);
            this.panel_totalStatus.TabIndex = 1;
            // 
            // pb_upbar
            // 
            this.pb_upbar.Image = ((System.Drawing.Image)(resources.GetObject("pb_upbar.Image")));
            this.pb_upbar.Location = new System.Drawing.Point(16, 24);
            this.pb_upbar.Name = "pb_upbar";
            this.pb_upbar.Size = new System.Drawing.Size(164, 15);
            this.pb_upbar.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pb_upbar.TabIndex = 1;
            this.pb_upbar.TabStop = false;
            // 
            // pb_downbar
            // 
            this.pb_downbar.Image = ((System.Drawing.Image)(resources.GetObject("pb_downbar.Image")));
            this.pb_downbar.Location = new System.Drawing.Point(16, 24);
            this.pb_downbar.Name = "pb_downbar";
            this.pb_downbar.Size = new System.Drawing.Size(350, 15);
            this.pb_downbar.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pb_downbar.TabIndex = 1;
            this.pb_downbar.TabStop = false;
            // 
            // lab_totalSpeed
            // 
            this.lab_totalSpeed.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lab_totalSpeed.AutoSize = true;
            this.lab_totalSpeed.Location = new System.Drawing.Point(311, 8);
            this.lab_totalSpeed.Name = "lab_totalSpeed";
            this.lab_totalSpeed.Size = new System.Drawing.Size(35, 12);
            this.lab_totalSpeed.TabIndex = 0;
            this.lab_totalSpeed.Text = "0KB/S";
            // 
            // lab_totalTime
            // 
            this.lab_totalTime.AutoSize = true;
            this.lab_totalTime.Location = new System.Drawing.Point(80, 8);
            this.lab_totalTime.Name = "lab_totalTime";
            this.lab_totalTime.Size = new System.Drawing.Size(113, 12);
            this.lab_totalTime.TabIndex = 0;
            this.lab_totalTime.Text = "剩余时间  00:00:00";
            // 
            // lab_totaldone
            // 
            this.lab_totaldone.AutoSize = true;
            this.lab_totaldone.Location = new System.Drawing.Point(19, 8);
            this.lab_totaldone.Name = "lab_totaldone";
            this.lab_totaldone.Size = new System.Drawing.Size(41, 12);
            this.lab_totaldone.TabIndex = 0;
            this.lab_totaldone.Text = "完成0%";
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(19, 10);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(48, 50);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // tabConTask
            // 
            this.tabConTask.Controls.Add(this.tabPage1);
            this.tabConTask.Controls.Add(this.tabPage2);
            this.tabConTask.Location = new System.Drawing.Point(13, 42);
            this.tabConTask.Name = "tabConTask";
            this.tabConTask.SelectedIndex = 0;
            this.tabConTask.Size = new System.Drawing.Size(575, 381);
            this.tabConTask.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.tabConTask.TabIndex = 9;
            this.tabConTask.SelectedIndexChanged += new System.EventHandler(this.tabConTask_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.listDownloading);
            this.tabPage1.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.tabPage1.Location = new System.Drawing.Point(4, 21);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(567, 356);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "下载中";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // listDownloading
            // 
            this.listDownloading.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader4,
            this.columnHeader5,
            this.columnHeader6});
            this.listDownloading.ContextMenuStrip = this.contextMenuDownloading;
            this.listDownloading.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listDownloading.FullRowSelect = true;
            this.listDownloading.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listDownloading.HideSelection = false;
            this.listDownloading.Location = new System.Drawing.Point(3, 3);
            this.listDownloading.Name = "listDownloading";
            this.listDownloading.OwnerDraw = true;
            this.listDownloading.ShowItemToolTips = true;
            this.listDownloading.Size = new System.Drawing.Size(561, 350);
            this.listDownloading.SmallImageList = this.imageList1;
            this.listDownloading.TabIndex = 0;
            this.listDownloading.UseCompatibleStateImageBehavior = false;
            this.listDownloading.View = System.Windows.Forms.View.Details;
            this.listDownloading.DoubleClick += new System.EventHandler(this.listDownloading_DoubleClick);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "文件名";
            this.columnHeader1.Width = 220;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "大小";
            this.columnHeader4.Width = 80;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "状态";
            this.columnHeader5.Width = 80;
            // 
            // columnHeader6
            // 
            this.columnHeader6.Text = "进度";
            this.columnHeader6.Width = 184;
            // 
            // contextMenuDownloading
            // 
            this.contextMenuDownloading.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.开始下载ToolStripMenuItem,
            this.暂停下载ToolStripMenuItem,
            this.toolStripSeparator1,
            this.删除ToolStripMenuItem});
            this.contextMenuDownloading.Name = "contextMenuDownloading";
            this.contextMenuDownloading.Size = new System.Drawing.Size(119, 76);
            // 
            // 开始下载ToolStripMenuItem
            // 
            this.开始下载ToolStripMenuItem.Name = "开始下载ToolStripMenuItem";
            this.开始下载ToolStripMenuItem.Size = new System.Drawing.Size(118, 22);
            this.开始下载ToolStripMenuItem.Text = "开始下载";
            this.开始下载ToolStripMenuItem.Click += new System.EventHandler(this.开始下载ToolStripMenuItem_Click);
            // 
            // 暂停下载ToolStripMenuItem
            // 
            this.暂停下载ToolStripMenuItem.Name = "暂停下载ToolStripMenuItem";
            this.暂停下载ToolStripMenuItem.Size = new System.Drawing.Size(118, 22);
            this.暂停下载ToolStripMenuItem.Text = "暂停下载";
            this.暂停下载ToolStripMenuItem.Click += new System.EventHandler(this.暂停下载ToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(115, 6);
            // 
            // 删除ToolStripMenuItem
            // 
            this.删除ToolStripMenuItem.Name = "删除ToolStripMenuItem";
            this.删除ToolStripMenuItem.Size = new System.Drawing.Size(118, 22);
            this.删除ToolStripMenuItem.Text = "删除";
            this.删除ToolStripMenuItem.Click += new System.EventHandler(this.删除ToolStripMenuItem_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "playnew.png");
            this.imageList1.Images.SetKeyName(1, "pausenew.png");
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.Cb_downloaded);
            this.tabPage2.Controls.Add(this.listDownloaded);
            this.tabPage2.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.tabPage2.Location = new System.Drawing.Point(4, 21);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(567, 356);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "已下载";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // Cb_downloaded
            // 
            this.Cb_downloaded.AutoSize = true;
            this.Cb_downloaded.Location = new System.Drawing.Point(11, 8);
            this.Cb_downloaded.Name = "Cb_downloaded";
            this.Cb_downloaded.Size = new System.Drawing.Size(15, 14);
            this.Cb_downloaded.TabIndex = 1;
            this.Cb_downloaded.UseVisualStyleBackColor = true;
            this.Cb_downloaded.CheckedChanged += new System.EventHandler(this.Cb_downloaded_CheckedChanged);
            // 
            // listDownloaded
            // 
            this.listDownloaded.CheckBoxes = true;
            this.listDownloaded.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader9,
            this.columnHeader7,
            this.columnHeader8});
            this.listDownloaded.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listDownloaded.FullRowSelect = true;
            this.listDownloaded.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listDownloaded.Location = new System.Drawing.Point(3, 3);
            this.listDownloaded.Name = "listDownloaded";
            this.listDownloaded.OwnerDraw = true;
            this.listDownloaded.Size = new System.Drawing.Size(561, 350);
            this.listDownloaded.SmallImageList = this.imageListHeight;
            this.listDownloaded.TabIndex = 0;
            this.listDownloaded.UseCompatibleStateImageBehavior = false;
            this.listDownloaded.View = System.Windows.Forms.View.Details;
            this.listDownloaded.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.listDownloaded_ItemChecked);
            this.listDownloaded.DoubleClick += new System.EventHandler(this.listDownloaded_DoubleClick);
            // 
            // columnHeader9
            // 
            this.columnHeader9.Text = "";
            this.columnHeader9.Width = 25;
            // 
            // columnHeader7
            // 
            this.columnHeader7.Text = "文件名";
            this.columnHeader7.Width = 375;
            // 
            // columnHeader8
            // 
            this.columnHeader8.Text = "大小";
            this.columnHeader8.Width = 140;
            // 
            // imageListHeight
            // 
            this.imageListHeight.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageListHeight.ImageSize = new System.Drawing.Size(20, 20);
            this.imageListHeight.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // panel_delete
            // 
            this.panel_delete.BackColor = System.Drawing.Color.Transparent;
            this.panel_delete.Controls.Add(this.lab_deldowned);
            this.panel_delete.Controls.Add(this.pb_deldowned);
            this.panel_delete.Location = new System.Drawing.Point(43, 60);
            this.panel_delete.Name = "panel_delete";
            this.panel_delete.Size = new System.Drawing.Size(85, 30);
            this.panel_delete.TabIndex = 10;
            this.panel_delete.Visible = false;
            // 
            // lab_deldowned
            // 
            this.lab_deldowned.AutoSize = true;
            this.lab_deldowned.Location = new System.Drawing.Point(28, 8);
            this.lab_deldowned.Name = "lab_deldowned";
            this.lab_deldowned.Size = new System.Drawing.Size(29, 12);
            this.lab_deldowned.TabIndex = 18;
            this.lab_deldowned.Text = "删除";
            this.lab_deldowned.Click += new System.EventHandler(this.lab_deldowned_Click);
            this.lab_deldowned.MouseEnter += new System.EventHandler(this.deldowned_MouseEnter);
            this.lab_deldowned.MouseLeave += new System.EventHandler(this.deldowned_MouseLeave);
            // 
            // pb_deldowned
            // 
            this.pb_deldowned.Location = new System.Drawing.Point(4, 3);
            this.pb_deldowned.Name = "pb_deldowned";
            this.pb_deldowned.Size = new System.Drawing.Size(75, 23);
            this.pb_deldowned.TabIndex = 17;
            this.pb_deldowned.TabStop = false;
            this.pb_deldowned.Click += new System.EventHandler(this.pb_deldowned_Click);
            this.pb_deldowned.MouseEnter += new System.EventHandler(this.deldowned_MouseEnter);
            this.pb_deldowned.MouseLeave += new System.EventHandler(this.deldowned_MouseLeave);
            // 
            // pictureBox2
            // 
            this.pictureBox2.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
            this.pictureBox2.Location = new System.Drawing.Point(0, 0);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(35, 34);
            this.pictureBox2.TabIndex = 0;
            this.pictureBox2.TabStop = false;
            // 
            // panel_downingwait
            // 
            this.panel_downingwait.BackColor = System.Drawing.Color.Transparent;
            this.panel_downingwait.Controls.Add(this.pictureBox3);
            this.panel_downingwait.Location = new System.Drawing.Point(17, 63);
            this.panel_downingwait.Name = "panel_downingwait";
            this.panel_downingwait.Size = new System.Drawing.Size(35, 34);
            this.panel_downingwait.TabIndex = 11;
            this.panel_downingwait.Visible = false;
            // 
            // pictureBox3
            // 
            this.pictureBox3.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox3.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox3.Image")));
            this.pictureBox3.Location = new System.Drawing.Point(0, 0);
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Size = new System.Drawing.Size(35, 34);
            this.pictureBox3.TabIndex = 0;
            this.pictureBox3.TabStop = false;
            // 
            // DownloadTask
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(600, 435);
            this.Controls.Add(this.panel_downingwait);
            this.Controls.Add(this.panel_delete);
            this.Controls.Add(this.tabConTask);
            this.Controls.Add(this.panelTotal);
            this.Controls.Add(this.panel2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "DownloadTask";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "DownloadTask";
            this.Load += new System.EventHandler(this.DownloadTask_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DownloadTask_FormClosing);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PBwinclose)).EndInit();
            this.panelTotal.ResumeLayout(false);
            this.panelTotal.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_confirm)).EndInit();
            this.panel_totalStatus.ResumeLayout(false);
            this.panel_totalStatus.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_upbar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pb_downbar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.tabConTask.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.contextMenuDownloading.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.panel_delete.ResumeLayout(false);
            this.panel_delete.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pb_deldowned)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.panel_downingwait.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label lab_title;
        private System.Windows.Forms.PictureBox PBwinclose;
        private System.Windows.Forms.Panel panelTotal;
        private System.Windows.Forms.TabControl tabConTask;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.ColumnHeader columnHeader6;
        private ListViewEmbeddedControls.ListViewEx listDownloaded;
        private System.Windows.Forms.ColumnHeader columnHeader7;
        private System.Windows.Forms.ColumnHeader columnHeader8;
        private System.Windows.Forms.ImageList imageList1;
        public ListViewEmbeddedControls.ListViewEx listDownloading;
        private System.Windows.Forms.Panel panel_totalStatus;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label lab_confirm;
        private System.Windows.Forms.PictureBox pb_confirm;
        private System.Windows.Forms.PictureBox pb_upbar;
        private System.Windows.Forms.PictureBox pb_downbar;
        private System.Windows.Forms.Label lab_totaldone;
        private System.Windows.Forms.Label lab_totalSpeed;
        private System.Windows.Forms.Label lab_totalTime;
        private System.Windows.Forms.ContextMenuStrip contextMenuDownloading;
        private System.Windows.Forms.ToolStripMenuItem 开始下载ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 暂停下载ToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem 删除ToolStripMenuItem;
        private System.Windows.Forms.ColumnHeader columnHeader9;
        private System.Windows.Forms.ImageList imageListHeight;
        private System.Windows.Forms.CheckBox Cb_downloaded;
        private System.Windows.Forms.Panel panel_delete;
        private System.Windows.Forms.Label lab_deldowned;
        private System.Windows.Forms.PictureBox pb_deldowned;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.Panel panel_downingwait;
        private System.Windows.Forms.PictureBox pictureBox3;

    }
}
