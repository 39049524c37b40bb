/*
 * Lets the user type or receive a download URL, sniffs what it points to in the background, lists
 * the detected files and queues the confirmed task. Setting the text box text (first on Load, then
 * on every edit) clears Outxml and queues TaskSocket.ThreadSnifDownloadFile with a DownloadClass
 * that carries this form. Updates from that worker thread must come through ShowDetailMethod and
 * AddListItemMethod, which use Invoke to reach the UI thread. Renaming a listed file rewrites the
 * FILENAME node in Outxml. Confirming queues SocketHandle.ThreadAddDownloadFile with Outxml and
 * OutDownloadclass and closes the form. The Owner must be a MainForm, because both the sniff and
 * the confirm cast it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;
using galroTia.SocketClass;
using galroTia.Common;
using galroTia.Model;
using System.Threading;

namespace galroTia
{
    public partial class AddTask : Form
    {
        /// <summary>
        /// Task XML sent on confirm; while it is empty, confirming only shows a message.
        /// </summary>
        public string Outxml = "";
        /// <summary>
        /// Sent along with Outxml on confirm; its MyMainForm is set to the owner just before
        /// queueing.
        /// </summary>
        public DownloadClass OutDownloadclass = new DownloadClass();
        /// <summary>
        /// Lets ShowDetailMethod re-enter on the UI thread through Invoke.
        /// </summary>
        public  delegate void ShowDetailDele(bool showornot);
        public  delegate void AddListItemDele(DownloadClass downloaditem);
        // 生成图片资源实例
        //创建一个资源管理控件对象，加载指定程序集中定义的图像资源。
        ResourceManager imageResource = new ResourceManager("galroTia.ImagesResource", Assembly.GetExecutingAssembly());

        /// <summary>
        /// Used only for the add on confirm; the sniff calls the static TaskSocket method instead.
        /// </summary>
        private TaskSocket SocketHandle = new TaskSocket();

        /// <summary>
        /// Kept until Load, because setting the text fires TextChanged, which casts Owner, and
        /// Owner is not yet set in the constructor.
        /// </summary>
        private string Iepath;

        public AddTask(string inputpath)
        {
            InitializeComponent();
            // Replaces the designer's MistyRose background with the program-wide colour.
            this.BackColor = ProgramDefine.TelroliaFormColor;  
            Iepath = inputpath;
        }

        private void AddTask_Load(object sender, EventArgs e)
        {            
            // Centres the form horizontally and puts it 100 pixels above vertical centre; for a
            // 1920x1040 working area and a 435x201 form this gives X = 960 - 217 = 743 and Y = 520
            // - 100 - 100 = 320.
            this.Location = new System.Drawing.Point(Screen.GetWorkingArea(this).Width / 2 - this.Width / 2, Screen.GetWorkingArea(this).Height / 2 - this.Height / 2 - 100);
            // The flag combines AW_SLIDE (0x40000) and AW_VER_POSITIVE (0x4) for a 500 ms slide downwards.
            ShowFormAnimation.AnimateWindow(this.Handle, 500, 262148);
            init();
            // Runs after init; a non-empty path fires TextChanged and starts the first sniff,
            // while an empty one fires nothing.
            RichTextPath.Text = Iepath;
        }

        private void init()
        {

            lab_title.Text = "新建任务";
            // A Transparent label shows its parent's background, so the title is parented to the
            // image panel.
            lab_title.Parent = panel2;
            lab_title.BackColor = Color.Transparent;
            lab_title.BringToFront();
            panel2.SendToBack();
            
            pb_confirm.Image = (Image)imageResource.GetObject("button_confirm_n");
            lab_confirm.ForeColor = Color.White;
            // The same trick puts the caption over the button image.
            lab_confirm.Parent = pb_confirm;
            lab_confirm.BackColor = Color.Transparent;
            lab_confirm.BringToFront();
            // Coordinates are now relative to pb_confirm, so (10,6) sits inside the 75x23 button.
            lab_confirm.Location = new Point(10, 6);
            pb_confirm.SendToBack();
        }

        /// <summary>
        /// Both the picture and the label handle enter and leave, because the label covers part of
        /// the picture; the last event decides which image stays.
        /// </summary>
        private void pb_confirm_MouseEnter(object sender, EventArgs e)
        {
            pb_confirm.Image = (Image)imageResource.GetObject("button_confirm_p");
            lab_confirm.ForeColor = Color.Black;
        }

        private void pb_confirm_MouseLeave(object sender, EventArgs e)
        {
            pb_confirm.Image = (Image)imageResource.GetObject("button_confirm_n");
            lab_confirm.ForeColor = Color.White;
        }

        private void lab_confirm_MouseEnter(object sender, EventArgs e)
        {
            pb_confirm.Image = (Image)imageResource.GetObject("button_confirm_p");
            lab_confirm.ForeColor = Color.Black;
        }

        private void lab_confirm_MouseLeave(object sender, EventArgs e)
        {
            pb_confirm.Image = (Image)imageResource.GetObject("button_confirm_n");
            lab_confirm.ForeColor = Color.White;
        }

        private void pb_confirm_Click(object sender, EventArgs e)
        {
            // The picture and the label both confirm the task.
            AddTaskToVwifi();

        }

        private void lab_confirm_Click(object sender, EventArgs e)
        {
            AddTaskToVwifi();
        }


        private void AddTaskToVwifi()
        {
            lab_confirm.Focus();
            // Precondition: Owner must be a MainForm.
            MainForm mainForm = (MainForm)Owner;
            // With no storage path, the form shows a message and stays open.
            if (mainForm.DownloadSavingPath == "")
            {
                MessageBox.Show("无法获取微路由存储设备");
            }
            else
            {
                if (Outxml == "")
                {
                    MessageBox.Show("无法解析该URL");
                }
                else
                {
                    CrossFormAddClass AddCla = new CrossFormAddClass();                 
                    AddCla.AddXml = Outxml;
                    OutDownloadclass.MyMainForm = mainForm;
                    AddCla.DownloadItem = OutDownloadclass;
                    // The add runs on the thread pool, so the form can close at once while AddCla
                    // keeps the data alive for the worker.
                    ThreadPool.QueueUserWorkItem(SocketHandle.ThreadAddDownloadFile, AddCla);
                    Close();
                }
            }
        }

        #region 自定义窗体移动
        private Point mouseOff;//鼠标移动位置变量
        private bool leftFlag;//标签是否为左键
        //拖动窗体
        private void panel1_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Stores the negated click point inside the panel; a click at (50,10) with the
                // mouse later at screen (800,400) moves the form to (750,390).
                mouseOff = new Point(-e.X, -e.Y); //得到变量的值
                leftFlag = true;                  //点击左键按下时标注为true;
            }
        }

        private void panel1_MouseMove(object sender, MouseEventArgs e)
        {
            if (leftFlag)
            {
                Point mouseSet = Control.MousePosition;
                mouseSet.Offset(mouseOff.X, mouseOff.Y);  //设置移动后的位置
                Location = mouseSet;
            }
        }

        private void panel1_MouseUp(object sender, MouseEventArgs e)
        {
            if (leftFlag)
            {
                leftFlag = false;//释放鼠标后标注为false;
            }
        }

        #endregion
        #region 画窗体边框
        protected override void OnPaint(PaintEventArgs e)
        {
            // DrawRectangle covers width + 1 pixels, so Width - 1 and Height - 1 keep the right
            // and bottom edges on the form.
            e.Graphics.DrawRectangle(Pens.Black, 0, 0, Width - 1, Height - 1);
        }
        #endregion 

        #region 标题栏按钮鼠标划入划出事件
        /// <summary>
        /// MouseHover fires only after the pointer rests, so the hover image can appear late.
        /// </summary>
        private void PBwinclose_MouseHover(object sender, EventArgs e)
        {
            PBwinclose.Image = (Image)imageResource.GetObject("web_close_s");
        }

        private void PBwinclose_MouseLeave(object sender, EventArgs e)
        {
            PBwinclose.Image = (Image)imageResource.GetObject("web_close_n");

        }
        #endregion
        #region 标题栏按钮鼠标up down事件

        private void PBwinclose_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                PBwinclose.Image = (Image)imageResource.GetObject("web_close_p");
            }
        }

        private void PBwinclose_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                Close();
                PBwinclose.Image = (Image)imageResource.GetObject("web_close_n");
            }
        }

        
        #endregion

        /// <summary>
        /// Invoke blocks the calling thread until ShowDetail has run on the UI thread.
        /// </summary>
        public void ShowDetailMethod(ShowDetailDele temp,bool showornot)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(temp, showornot);
            }
            else
            {
                ShowDetail(showornot);
            }
        }

        public void ShowDetail(bool showornot)
        {
            // Collapsing also clears the list, so stale results do not reappear when it is shown
            // again.
            if (!showornot)
            {
                Height = 200;
                pb_confirm.Location = new Point(345, 170);
                listTaskDetail.Items.Clear();
                listTaskDetail.Visible = false;
            }
            else
            {
                // The list spans y 182 to 385, so the button moves to y 393 under it and its
                // caption moves with it.
                Height = 420;
                pb_confirm.Location = new Point(343, 393);
                listTaskDetail.Visible = true;
            }
        }

        public void AddListItemMethod(AddListItemDele temp, DownloadClass downloaditem)
        {

            if (this.InvokeRequired)
            {
                this.Invoke(temp, downloaditem);
            }
            else
            {
                AddListItem(downloaditem);
            }
        }

        /// <summary>
        /// Tag keeps the DownloadClass, and the columns are name, type and size.
        /// </summary>
        public void AddListItem(DownloadClass downloaditem)
        {           
            ListViewItem item = new ListViewItem();
            item.Tag = downloaditem;
            item.Text = downloaditem.Filename;
            item.SubItems.Add(downloaditem.FileType);
            // The test is case-insensitive; for other names the size is converted to Int64 and
            // formatted by UrlSniffer.GetSize.
            if (!downloaditem.Filename.ToLower().Contains(".m3u8"))
            {
                item.SubItems.Add(UrlSniffer.GetSize(Convert.ToInt64(downloaditem.TotalFilesize.ToString())));
            }
            else
            {
                // Names containing .m3u8 show the stored value unformatted.
                item.SubItems.Add(downloaditem.TotalFilesize.ToString());
            }
            listTaskDetail.Items.Add(item);
        }


        private void RichTextPath_TextChanged(object sender, EventArgs e)
        {            
            // The task XML of the old text goes with the list, so only a sniff of the new text
            // can be confirmed.
            Outxml = "";
            if (RichTextPath.Text=="")
            {
                // Clearing the text hides and empties the list.
                ShowDetailMethod(ShowDetail, false);
            }
            else
            {
                // Each edit starts a new sniff, so results from the old text are removed first.
                listTaskDetail.Items.Clear();               
                MainForm mainForm = (MainForm)Owner;
                if (mainForm.DownloadSavingPath == "")
                {
                    MessageBox.Show("无法获取微路由存储设备");
                }
                else
                {
                    DownloadClass AddCla = new DownloadClass();
                    AddCla.MyAddTaskForm = this;
                    AddCla.UrlList = new List<string>();
                    AddCla.UrlList.Add(RichTextPath.Text);
                    AddCla.Location = mainForm.DownloadSavingPath;                  
                    AddCla.Filename = RichTextPath.Text.Substring(RichTextPath.Text.LastIndexOf("/") + 1, RichTextPath.Text.Length - 1 - RichTextPath.Text.LastIndexOf("/"));
                    // The worker gets this form through MyAddTaskForm.
                    ThreadPool.QueueUserWorkItem(TaskSocket.ThreadSnifDownloadFile, AddCla);
                }
                                 
            }           
        }

        private void listTaskDetail_DoubleClick(object sender, EventArgs e)
        {
            if (listTaskDetail.SelectedItems.Count>0)
            {
                // Editing is possible because the designer sets LabelEdit on the list.
                listTaskDetail.SelectedItems[0].BeginEdit();          
            }

        }

        private void listTaskDetail_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            try
            {
                // AfterLabelEdit fires before the new text is committed, so the selected item
                // still holds the old name.
                string templabel = listTaskDetail.SelectedItems[0].Text;
                // The extension starts at the last '.', e.g. "movie.part1.mp4" gives ".mp4"; a
                // name without a dot has "" as its extension.
                int dot = templabel.LastIndexOf('.');
                string extension = dot < 0 ? "" : templabel.Substring(dot);
                // EndsWith is case-sensitive: renaming "b.mp4" to "c.mp4" passes, but "c.MP4" or
                // "c.avi" is refused. An edit ended with no change leaves e.Label null, and the
                // empty catch absorbs the exception that follows.
                if (!e.Label.EndsWith(extension))
                {
                    // Cancelling keeps the old name in the list.
                    e.CancelEdit = true;
                    MessageBox.Show("后缀名不允许修改", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);                                           
                }
                else
                {
                    // Only the XML sent on confirm is renamed; the item's Tag is left as it was.
                    Outxml = XmlHelper.ReplaceInnerText(Outxml, "FILENAME", e.Label);
                }
            }
            catch
            { 
            }
          
           
        }

               
    }
}
