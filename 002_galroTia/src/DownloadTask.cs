/*
 * Shows the router's download tasks in a borderless window with two tabs, one for unfinished tasks
 * and one for finished tasks. On load the window pings the router; if the router answers, it
 * connects and queues worker calls that fetch the total state, the download path and the finished
 * files, passing the form itself. Those workers report back through the public *Method wrappers,
 * which use Invoke to run the real list edit on the UI thread. A 1 s timer asks for progress on
 * every row marked as downloading, and a 2 s timer asks for the total state again and rebuilds the
 * lists when TotalState changes. Each row's Tag holds its Model.DownloadClass, and user actions
 * (start, pause, delete, double-click) queue one request per task id, stopping the timers and
 * showing a wait overlay while they do.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using ListViewEmbeddedControls;
using System.Threading;
namespace galroTia
{
    public partial class DownloadTask : Form
    {
        Common.XmlHelper xmlhelper = new Common.XmlHelper();
        /// <summary>
        /// Holds the hover, pressed and normal button images that the mouse handlers below swap in.
        /// The handlers look them up by key name on every event.
        /// </summary>
        System.Resources.ResourceManager imageResource = new System.Resources.ResourceManager("galroTia.ImagesResource", System.Reflection.Assembly.GetExecutingAssembly());

        //定义定时器对象
        System.Windows.Forms.Timer CurrentTaskTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Polls the total state every 2000 ms. Setting Enabled in initLongTimer is enough to start
        /// it.
        /// </summary>
        System.Windows.Forms.Timer longTimer = new System.Windows.Forms.Timer();
        /// <summary>
        /// A single instance serves every queued request. Its thread methods receive either this
        /// form or a new DownloadClass that carries MyForm and TaskID.
        /// </summary>
        SocketClass.TaskSocket SocketMethod = new SocketClass.TaskSocket();
        /// <summary>
        /// Holds the negated cursor offset inside the title bar, taken at mouse-down. Adding it to
        /// the screen cursor position gives the form's new top-left corner.
        /// </summary>
        Point mouseOff;//鼠标移动位置变量
        bool leftFlag;//标签是否为左键
        public string DownloadSavingPath = "";
        //记录总状态命令
        public string OldTotalState = "";
        /// <summary>
        /// LongTimer_Tick rebuilds the lists only when this value is non-empty and differs from
        /// OldTotalState. It then copies the value over, so each distinct value triggers one
        /// rebuild.
        /// </summary>
        public string TotalState = "";
        /// <summary>
        /// Both timers are started here, before Load runs. Their ticks arrive on the UI thread once
        /// the message loop is running, whether or not the router answered the ping.
        /// </summary>
        public DownloadTask()
        {
            InitializeComponent();
            // Set after InitializeComponent so that it replaces the designer's background colour.
            this.BackColor = ProgramDefine.TelroliaFormColor;
            initTimer();
            initLongTimer();
        }

        /// <summary>
        /// load事件：初始化标题并连接路由获取任务信息
        /// </summary>
        private void DownloadTask_Load(object sender, EventArgs e)
        {
            // Plays a 500 ms opening animation on the window handle. The flag value is passed
            // through unchanged.
            Common.ShowFormAnimation.AnimateWindow(this.Handle, 500, 262152);
            titleinit();
            // Nothing is requested from the router when the ping fails. When it succeeds, the
            // three requests run on the pool in no fixed order, and each one gets the form as its
            // state so it can call the Invoke wrappers.
            if(SocketClass.TaskSocket.Ping(ProgramDefine.WebIP))
            {
                SocketClass.TaskSocket.SocketConnect();
                System.Threading.ThreadPool.QueueUserWorkItem(SocketMethod.ThreadGetTotalState, this);
                System.Threading.ThreadPool.QueueUserWorkItem(SocketMethod.ThreadGetDownloadPath, this);
                System.Threading.ThreadPool.QueueUserWorkItem(SocketMethod.ThreadGetDownloadedFile, this);
            }
        }

        /// <summary>
        /// Moves each caption label onto the picture box behind it. A transparent label then shows
        /// the parent's image instead of the panel background, and the label locations are reset
        /// because they are now relative to the new parent.
        /// </summary>
        private void titleinit()
        {
            lab_title.Text = "微路由任务";
            lab_title.Parent = panel2;
            lab_title.BackColor = System.Drawing.Color.Transparent;
            lab_title.BringToFront();
            panel2.SendToBack();

            ///设定不可见标签的初始键
            pb_confirm.Image = (System.Drawing.Image)(this.imageResource.GetObject("button_confirm_p"));
            lab_confirm.ForeColor = System.Drawing.Color.Black;
            lab_confirm.Parent = pb_confirm;
            lab_confirm.BackColor = System.Drawing.Color.Transparent;
            lab_confirm.BringToFront();
            lab_confirm.Location = new System.Drawing.Point(10, 6);
            pb_confirm.SendToBack();

            // Builds the delete button in the same way: the label is moved onto the picture box
            // and placed 25 px from its left edge.
            pb_deldowned.Image = (System.Drawing.Image)(this.imageResource.GetObject("button_confirm_p"));
            lab_deldowned.ForeColor = System.Drawing.Color.Black;
            lab_deldowned.Parent = pb_deldowned;
            lab_deldowned.BackColor = System.Drawing.Color.Transparent;
            lab_deldowned.BringToFront();
            lab_deldowned.Location = new System.Drawing.Point(25, 6);
            pb_deldowned.SendToBack();
        }
        /// <summary>
        /// Setting Enabled already starts a WinForms timer, so the later Start call has the same
        /// effect. The timer ticks every 1000 ms.
        /// </summary>
        private void initTimer()
        {
            CurrentTaskTimer.Enabled = true;
            CurrentTaskTimer.Interval = 1000;
            CurrentTaskTimer.Tick += new EventHandler(CurrentTaskTimer_Tick);
            CurrentTaskTimer.Start();
        }
        private void initLongTimer()
        {
            longTimer.Enabled = true;
            longTimer.Interval = 2000;
            longTimer.Tick += new EventHandler(LongTimer_Tick);
        }
        
        /// <summary>
        /// For each row whose tagged status is downloading, queues a progress request built from a
        /// fresh DownloadClass. The request carries the task id, the form, the row index i and the
        /// row's progress-bar index. For example, if rows 0 and 2 are downloading, two requests go
        /// out, with CurrItemIndex 0 and 2. Any exception, such as a Tag that is not a
        /// DownloadClass, is swallowed so the timer keeps ticking.
        /// </summary>
        private void CurrentTaskTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (listDownloading.Items.Count > 0)
                {
                    for (int i = 0; i < listDownloading.Items.Count; i++)
                    {
                        Model.DownloadClass rowitem = (Model.DownloadClass)(listDownloading.Items[i].Tag);
                        if (rowitem.Status == SocketClass.TaskSocket.DOWNLOAD_STATUS_DOWNLOADING)
                        {
                            Model.DownloadClass downitem = new Model.DownloadClass();
                            downitem.TaskID = rowitem.TaskID;
                            downitem.MyForm = this;
                            downitem.CurrItemIndex = i;
                            // The progress bar is looked up by this stored index, not by the row's
                            // current position, so the value is copied from the row's tag.
                            downitem.CurrControlIndex = rowitem.CurrControlIndex;
                            System.Threading.ThreadPool.QueueUserWorkItem(SocketMethod.ThreadGetSingleDownloadedFile, downitem);
                        }
                    }
                }
            }
            catch (Exception)
            { 
            }
        }

        /// <summary>
        /// 获取总状态的定时器
        /// </summary>
        private void LongTimer_Tick(object sender, EventArgs e)
        {
            // Each tick pings first and silently does nothing when the router does not answer.
            try
            {
                if(!SocketClass.TaskSocket.Ping(ProgramDefine.WebIP))
                {
                    return;
                }

                // The request returns at once, so the comparison below sees TotalState as it
                // stands now. A value brought in by this request is acted on at a later tick.
                // Example: TotalState "A" with OldTotalState "" rebuilds the lists and stores "A";
                // the next tick, with "A" again, does nothing.
                System.Threading.ThreadPool.QueueUserWorkItem(SocketMethod.ThreadGetTotalState,this);
                if (TotalState != OldTotalState&&TotalState != "")
                {
                    OldTotalState = TotalState;
                    ReInitAllList();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 刷新下载中和已下载列表
        /// </summary>
        public void ReInitAllList()
        {
            // Both timers are stopped while the finished-files request is queued and are started
            // again right away. The queued request itself runs on the pool after the timers have
            // restarted.
            StopTimerMethod(StopTimer,true);
            System.Threading.ThreadPool.QueueUserWorkItem(SocketMethod.ThreadGetDownloadedFile, this);
            StopTimerMethod(StopTimer,false);
        }
        /// <summary>
        /// The label lies on top of the picture box and takes mouse events over its own area. That
        /// is why both controls have matching enter and leave handlers that set the same image and
        /// colour.
        /// </summary>
        private void pb_confirm_MouseEnter(object sender, EventArgs e)
        {
            pb_confirm.Image = (System.Drawing.Image)(this.imageResource.GetObject("button_confirm_n"));
            lab_confirm.ForeColor = System.Drawing.Color.White;
        }
        private void pb_confirm_MouseLeave(object sender, EventArgs e)
        {
            pb_confirm.Image = (System.Drawing.Image)(this.imageResource.GetObject("button_confirm_p"));
            lab_confirm.ForeColor = System.Drawing.Color.Black;
        }
        private void lab_confirm_MouseEnter(object sender, EventArgs e)
        {
            pb_confirm.Image = (System.Drawing.Image)(this.imageResource.GetObject("button_confirm_n"));
            lab_confirm.ForeColor = System.Drawing.Color.White;
        }
        private void lab_confirm_MouseLeave(object sender, EventArgs e)
        {
            pb_confirm.Image = (System.Drawing.Image)(this.imageResource.GetObject("button_confirm_p"));
            lab_confirm.ForeColor = System.Drawing.Color.Black;
        }
        private void pb_confirm_Click(object sender, EventArgs e)
        {
        }
        private void lab_confirm_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Shared by the delete label and the delete picture box, so the button highlights the same
        /// way whichever one the pointer is over.
        /// </summary>
        private void deldowned_MouseEnter(object sender, EventArgs e)
        {
            pb_deldowned.Image = (System.Drawing.Image)(this.imageResource.GetObject("button_confirm_n"));
            lab_deldowned.ForeColor = System.Drawing.Color.White;
        }
        private void deldowned_MouseLeave(object sender, EventArgs e)
        {
            pb_deldowned.Image = (System.Drawing.Image)(this.imageResource.GetObject("button_confirm_p"));
            lab_deldowned.ForeColor = System.Drawing.Color.Black;
        }

        /// <summary>
        /// The label and the picture box both route to the same check-and-confirm path.
        /// </summary>
        private void lab_deldowned_Click(object sender, EventArgs e)
        {
            deleteDownloaded(); 
        }

        private void pb_deldowned_Click(object sender, EventArgs e)
        {
            deleteDownloaded();
        }
        /// <summary>
        /// Stops at the first checked row. With no checked row the user is told to select one;
        /// otherwise an OK/Cancel confirmation must be answered with OK. The deletion then runs on
        /// the UI thread and sleeps 500 ms per checked row, so deleting three rows holds the window
        /// for about 1.5 s.
        /// </summary>
        private void deleteDownloaded()
        {
            bool ischeck = false;
            for (int i = 0; i < listDownloaded.Items.Count; i++)
            {
                if (listDownloaded.Items[i].Checked)
                {
                    ischeck = true;
                    break;
                }
            }
            if (!ischeck)
            {
                MessageBox.Show("请先选中要操作的任务", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            if (MessageBox.Show("确定要删除选中的任务？", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.OK)
            {
                DeleteSelectedDownedTask();
            }
        }

        /// <summary>
        /// 开始选中项任务函数
        /// </summary>
        private void StartSelectedTaskFun()
        {
            try
            {
                // The empty-string state is ignored by Thread_StartSelectedTask.
                System.Threading.ThreadPool.QueueUserWorkItem(Thread_StartSelectedTask, "");
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Runs on a pool thread. The overlay and timer calls each cross to the UI thread. The
        /// overlay is shown and the timers stopped before the loop, and they are reversed in the
        /// opposite order afterwards.
        /// </summary>
        private void Thread_StartSelectedTask(Object data)
        {
            SettingMethod(realSetting, true);
            StopTimerMethod(StopTimer, true);
            StartSelectTaskMethod(RealStartSelectTask);
            StopTimerMethod(StopTimer, false);
            SettingMethod(realSetting, false);
        }
        public delegate void StartSelectTaskDele();
        /// <summary>
        /// Invoke waits until the UI-thread loop has finished, so the timers are restarted only
        /// after every selected row has been handled. When already on the UI thread, the temp
        /// argument is ignored and the method is called directly.
        /// </summary>
        private void StartSelectTaskMethod(StartSelectTaskDele temp)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(temp);
            }
            else
            {
                RealStartSelectTask();
            }
        }
        /// <summary>
        /// Runs on the UI thread and sleeps 500 ms after each selected row, skipped rows included.
        /// Selecting four rows therefore holds the window for about 2 s.
        /// </summary>
        private void RealStartSelectTask()
        {
            for (int i = 0; i < listDownloading.SelectedItems.Count; i++)
            {
                Model.DownloadClass downitem = (Model.DownloadClass)listDownloading.SelectedItems[i].Tag;
                // Each request carries its own task id, so a worker that starts late still sends
                // the row it was queued for.
                // Rows that are already waiting ("1") or downloading ("3") are skipped. All other
                // rows are asked to restart and shown as waiting.
                if (downitem.Status != SocketClass.TaskSocket.DOWNLOAD_STATUS_WAIT && downitem.Status != SocketClass.TaskSocket.DOWNLOAD_STATUS_DOWNLOADING)
                {
                    // Image 0 is the first image in imageList1, whose key name is playnew.png.
                    listDownloading.SelectedItems[i].ImageIndex = 0;
                    System.Threading.ThreadPool.QueueUserWorkItem(SocketMethod.ThreadSetRestart, new Model.DownloadClass { MyForm = this, TaskID = downitem.TaskID });
                    // Sub-item 2 is the status column. Only the displayed text changes; the row
                    // tag's Status stays as it was until the lists are filled again.
                    UpdateListItamMethod(UpdateListItam, listDownloading.SelectedItems[i].Index, 2, "等待中");
                }
                System.Threading.Thread.Sleep(500);
            }
        }

        /// <summary>
        /// 暂停选中的项
        /// </summary>
        private void PauseSelectedTaskFun()
        {
            try
            {
                System.Threading.ThreadPool.QueueUserWorkItem(Thread_PauseSelectedTask, "");
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Only crosses to the UI thread. RealPauseSelectTask shows the overlay and stops the
        /// timers itself.
        /// </summary>
        private void Thread_PauseSelectedTask(Object data)
        {
            PauseSelectTaskMethod(RealPauseSelectTask);
        }
        public delegate void PauseSelectTaskDele();
        private void PauseSelectTaskMethod(PauseSelectTaskDele temp)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(temp);
            }
            else
            {
                RealPauseSelectTask();
            }
        }
        /// <summary>
        /// Rows that are waiting or downloading get a pause request, with the task id in a new
        /// DownloadClass, and the status text 暂停中. All other rows are left alone, but the 500 ms
        /// sleep still runs for each of them.
        /// </summary>
        private void RealPauseSelectTask()
        {
            SettingMethod(realSetting, true);
            StopTimerMethod(StopTimer, true);
            for (int i = 0; i < listDownloading.SelectedItems.Count; i++)
            {
                Model.DownloadClass downitem = (Model.DownloadClass)listDownloading.SelectedItems[i].Tag;
                if (downitem.Status == SocketClass.TaskSocket.DOWNLOAD_STATUS_WAIT || downitem.Status == SocketClass.TaskSocket.DOWNLOAD_STATUS_DOWNLOADING)
                {
                    // Only downloading rows get image 1; waiting rows keep their current icon.
                    if (downitem.Status == SocketClass.TaskSocket.DOWNLOAD_STATUS_DOWNLOADING)
                    {
                        listDownloading.SelectedItems[i].ImageIndex = 1;
                    }
                    System.Threading.ThreadPool.QueueUserWorkItem(SocketMethod.ThreadSetPause, new Model.DownloadClass { MyForm = this, TaskID = downitem.TaskID });
                    UpdateListItamMethod(UpdateListItam, listDownloading.SelectedItems[i].Index, 2, "暂停中");
                }
                System.Threading.Thread.Sleep(500);
            }
            StopTimerMethod(StopTimer, false);
            SettingMethod(realSetting, false);
        }

        /// <summary>
        /// 删除选中的项
        /// </summary>
        private void DeleteSelectedTask()
        {
            try
            {
                // Called on the UI thread from the context menu, so the overlay and the timer stop
                // happen directly. Each 500 ms sleep below holds the window.
                StopTimerMethod(StopTimer, true);
                SettingMethod(realSetting, true);
                // Each selected row queues one delete request that carries its id, then
                // waits 500 ms. The rows themselves are not removed here; they disappear when the
                // lists are next reconciled.
                for (int i = 0; i < listDownloading.SelectedItems.Count; i++)
                {
                    Model.DownloadClass rowitem = (Model.DownloadClass)listDownloading.SelectedItems[i].Tag;
                    System.Threading.ThreadPool.QueueUserWorkItem(SocketMethod.ThreadDelete, new Model.DownloadClass { MyForm = this, TaskID = rowitem.TaskID });
                    System.Threading.Thread.Sleep(500);
                }
                StopTimerMethod(StopTimer, false);
                SettingMethod(realSetting, false);
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Every checked row in the finished list gets its own delete request and is unchecked.
        /// Afterwards the select-all box is cleared.
        /// </summary>
        private void DeleteSelectedDownedTask()
        {
            try
            {
                SettingMethod(realSetting, true);
                for (int i = 0; i < listDownloaded.Items.Count; i++)
                {
                    ListViewItem item = listDownloaded.Items[i];
                    if (item.Checked)
                    {
                        Model.DownloadClass rowitem = (Model.DownloadClass)item.Tag;
                        // The row is unchecked here, as the select-all box below raises no
                        // change when it was not ticked.
                        item.Checked = false;
                        System.Threading.ThreadPool.QueueUserWorkItem(SocketMethod.ThreadDelete, new Model.DownloadClass { MyForm = this, TaskID = rowitem.TaskID });
                        System.Threading.Thread.Sleep(500);
                    }
                }
                // Hides the delete button directly, because clearing an unticked select-all box
                // raises no CheckedChanged event.
                Cb_downloaded.Checked = false;
                panel_delete.Visible = false;
                SettingMethod(realSetting, false);
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.Message);
            }
        }

        //以下3个函数分别相应鼠标在标题栏上的三个动作
        //(拖动整个界面）
        private void panel1_MouseDown(object sender, MouseEventArgs e)
        {
            // Example: a press at (100, 12) in the title panel stores (-100, -12). With the cursor
            // later at screen position (500, 300), MouseMove places the form at (400, 288), so the
            // grab point stays under the cursor.
            if (e.Button == MouseButtons.Left)
            {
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
        /// <summary>
        /// Only a left-button press sets the flag, so moves after this point no longer drag the
        /// form.
        /// </summary>
        private void panel1_MouseUp(object sender, MouseEventArgs e)
        {
            if (leftFlag)
            {
                leftFlag = false;//释放鼠标后标注为false;
            }
        }
        /// <summary>
        /// DrawRectangle includes the right and bottom edge pixels, so Width-1 and Height-1 keep
        /// the 1 px border inside the form. base.OnPaint is not called, so handlers attached to the
        /// Paint event are not raised.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.DrawRectangle(Pens.Black, 0, 0, this.Width - 1, this.Height - 1);
        }

        //以下4个函数实现界面上关闭按钮的变化
        private void PBwinclose_MouseHover(object sender, EventArgs e)
        {
            PBwinclose.Image = (System.Drawing.Image)(this.imageResource.GetObject("web_close_s"));
        }
        private void PBwinclose_MouseLeave(object sender, EventArgs e)
        {
            PBwinclose.Image = (System.Drawing.Image)(this.imageResource.GetObject("web_close_n"));
        }
        /// <summary>
        /// Only the left button shows the pressed image, and only a left-button release closes the
        /// window.
        /// </summary>
        private void PBwinclose_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                PBwinclose.Image = (System.Drawing.Image)(this.imageResource.GetObject("web_close_p"));
            }
        }
        private void PBwinclose_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Close raises FormClosing, which stops both timers before the image is reset.
                Close();
                PBwinclose.Image = (System.Drawing.Image)(this.imageResource.GetObject("web_close_n"));
            }
        }
        /// <summary>
        /// 多线程方法：为已下载列表增项
        /// </summary>
        public delegate void AddListItemDele(Model.DownloadClass downloaditem);
        /// <summary>
        /// Every *Method wrapper in this class follows this pattern. From a worker, Invoke runs the
        /// delegate on the UI thread and blocks until it returns. On the UI thread, temp is ignored
        /// and the method is called directly.
        /// </summary>
        public void AddListItemMethod(AddListItemDele temp, Model.DownloadClass downloaditem)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(temp, new object[] { downloaditem });
            }
            else
            {
                AddListItem(downloaditem);
            }
        }
        /// <summary>
        /// 已完成添加
        /// <param name="downloaditem"/>下载的任务对象
        /// </summary>
        public void AddListItem(Model.DownloadClass downloaditem)
        {
            // Builds a finished row. Column 0 is left empty for the check box, column 1 holds the
            // file name and column 2 the size.
            ListViewItem listitem = new ListViewItem();
            listitem.Tag = downloaditem;
            listitem.Text = "";
            listitem.SubItems.Add(downloaditem.Filename.ToString());
            // For non-m3u8 locations, Filesize is parsed as a byte count and formatted by GetSize.
            // For m3u8 locations, the raw text is shown. Convert.ToInt64 throws on non-numeric
            // text, and nothing in this method catches it.
            if (!downloaditem.Location.ToLower().Contains(".m3u8"))
            {
                listitem.SubItems.Add(Common.UrlSniffer.GetSize(Convert.ToInt64(downloaditem.Filesize.ToString())));
            }
            else
            {
                listitem.SubItems.Add(downloaditem.Filesize.ToString());
            }

            bool flag = true;
            // Pruning runs only when the id list is non-empty. Example: with ids {5, 7} and rows
            // [5, 6, 7], row 6 is removed at j = 1, and j-- makes the loop look at index 1 again,
            // which now holds 7.
            if (downloaditem.DownTaskIDLsit.Count > 0)
            {
                for (int j = 0; j < listDownloaded.Items.Count; j++)
                {
                    if (!downloaditem.DownTaskIDLsit.Contains(((Model.DownloadClass)listDownloaded.Items[j].Tag).TaskID))
                    {
                        listDownloaded.Items[j].Remove();
                        j--;
                    }
                }
            }

            // A row with the same TaskID is left as it is, so a duplicate report neither adds a
            // row nor updates the existing one.
            for (int i = 0; i < listDownloaded.Items.Count; i++)
            {
                if (((Model.DownloadClass)listDownloaded.Items[i].Tag).TaskID == downloaditem.TaskID)
                {
                    flag = false;
                }
            }
            if (flag)
            {
                listDownloaded.Items.Add(listitem);
            }
        }

        /// <summary>
        /// 多线程方法：为下载中列表增项
        /// </summary>
        public delegate void AddDownloadingListItemDele(Model.DownloadClass downloaditem, bool turnRed);
        public void AddDownloadingListItemMethod(AddDownloadingListItemDele temp, Model.DownloadClass downloaditem, bool turnRed)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(temp, new object[] { downloaditem, turnRed });
            }
            else
            {
                AddDownloadingListItem(downloaditem, turnRed);
            }
        }
        /// <summary>
        /// 下载中添加
        /// <param name="downloaditem"/>下载的任务对象
        /// </summary>
        public void AddDownloadingListItem(Model.DownloadClass downloaditem, bool turnRed)
        {
            // Builds an unfinished row. Image 1 is used for downloading rows and image 0 for every
            // other status. The sub-items are total size, translated status and an empty cell
            // where the progress bar is embedded.
            ListViewItem listitem = new ListViewItem();
            listitem.ToolTipText = downloaditem.Filename;
            listitem.Tag = downloaditem;
            listitem.Text = downloaditem.Filename;
            if (downloaditem.Status == SocketClass.TaskSocket.DOWNLOAD_STATUS_DOWNLOADING)
            {
                listitem.ImageIndex = 1;
            }
            else
            {
                listitem.ImageIndex = 0;
            }
            if (!downloaditem.Location.ToLower().Contains(".m3u8"))
            {
                listitem.SubItems.Add(Common.UrlSniffer.GetSize(Convert.ToInt64(downloaditem.TotalFilesize.ToString())));
            }
            else
            {
                listitem.SubItems.Add(downloaditem.TotalFilesize.ToString());
            }
            listitem.SubItems.Add(TranlateStatus(downloaditem.Status));

            // Example: Filesize 256 and TotalFilesize 1024 give 25. The division is double by
            // long, so a total of 0 yields Infinity or NaN rather than an exception.
            double currentpercent = Convert.ToDouble(downloaditem.Filesize.ToString()) / Convert.ToInt64(downloaditem.TotalFilesize.ToString()) * 100;
            listitem.SubItems.Add("");
            // Stale rows are pruned before the duplicate check. Here the wrapper is already on the
            // UI thread, so RemoveItem runs directly.
            RemoveItemMethod(RemoveItem, downloaditem);
            bool flag = true;
            for (int i = 0; i < listDownloading.Items.Count; i++)
            {
                // For an existing row, only the tagged status, the status text and the icon are
                // refreshed. The newly built listitem and its percentage are discarded.
                if (((Model.DownloadClass)listDownloading.Items[i].Tag).TaskID == downloaditem.TaskID)
                {
                    flag = false;
                    ((Model.DownloadClass)listDownloading.Items[i].Tag).Status = downloaditem.Status;
                    UpdateListItamMethod(UpdateListItam, i, 2, TranlateStatus(downloaditem.Status));
                    UpdateListItamImageIndexMethod(UpdateListItamImageIndex, i, downloaditem.Status);
                }
            }

            if (flag)
            {
                // The count before adding is the new row's index. That index is stored so the
                // progress bar embedded at column 3 of the same row can be found later.
                downloaditem.CurrControlIndex = listDownloading.Items.Count;
                listitem.Tag = downloaditem;
                listDownloading.Items.Add(listitem);
                TelroliaProcessBar percent = new TelroliaProcessBar();
                percent.InitPercentMethod(percent.Init, currentpercent);
                listDownloading.AddEmbeddedControl(percent, 3, listDownloading.Items.Count - 1, DockStyle.None);
                percent.Location = new Point(1, 1);
            }
        }

        /// <summary>
        /// 上下列表添加完成项时，删除对应的上、下列表的失败、完成项
        /// 以确保成功项显示的实时性（临时手段）
        /// </summary>
        public delegate void RemoveItemDele(Model.DownloadClass downloaditem);
        public void RemoveItemMethod(RemoveItemDele temp,Model.DownloadClass downloaditem)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(temp, new object[] { downloaditem });
            }
            else
            {
                RemoveItem(downloaditem);
            }
        }
        /// <summary>
        /// Removes every unfinished row whose id is missing from TaskIDLsit, together with the
        /// progress bar found through the row's CurrControlIndex. i-- makes the loop look at the
        /// shifted row at the same index again.
        /// </summary>
        public void RemoveItem(Model.DownloadClass downloaditem)
        { 
            for(int i = 0; i < listDownloading.Items.Count; i++)
            {
                if (!downloaditem.TaskIDLsit.Contains(((Model.DownloadClass)listDownloading.Items[i].Tag).TaskID))
                {
                    Model.DownloadClass downitem = (Model.DownloadClass)listDownloading.Items[i].Tag;
                    // RemoveHashtableForCalc is called only for ids found in neither list. An id
                    // that has moved to DownTaskIDLsit skips the call but still loses its row
                    // here.
                    if (!downloaditem.DownTaskIDLsit.Contains(((Model.DownloadClass)listDownloading.Items[i].Tag).TaskID))
                    {
                        int taskid = ((Model.DownloadClass)listDownloading.Items[i].Tag).TaskID;
                        SocketMethod.RemoveHashtableForCalc(taskid);
                    }
                    TelroliaProcessBar control = (TelroliaProcessBar)listDownloading.GetEmbeddedControl(3, downitem.CurrControlIndex);
                    listDownloading.RemoveEmbeddedControl(control);
                    listDownloading.Items[i].Remove();
                    i--;
                }
            }
       }
        public delegate void RemoveDownedItemDele(Model.DownloadClass downloaditem);
        public void RemoveDownedItemMethod(RemoveDownedItemDele temp, Model.DownloadClass downloaditem)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(temp, new object[] { downloaditem });
            }
            else
            {
                RemoveDownedItem(downloaditem);
            }
        }
        /// <summary>
        /// Unlike AddListItem, this method prunes even when DownTaskIDLsit is empty. An empty list
        /// removes every finished row.
        /// </summary>
        public void RemoveDownedItem(Model.DownloadClass downloaditem)
        {            
            try
            {
                for (int i = 0; i < listDownloaded.Items.Count; i++)
                {
                    if (!downloaditem.DownTaskIDLsit.Contains(((Model.DownloadClass)listDownloaded.Items[i].Tag).TaskID))
                    {
                        listDownloaded.Items[i].Remove();
                        i--;
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("RemoveDownedItem error:" + ex.Message);
            }
        }

        /// <summary>
        /// 更新列表中部分数据
        /// <param name="pItemrowindex"/>行位置
        /// <param name="pSubindex"/>列位置
        /// <param name="pText"/>列中值
        /// </summary>
        public delegate void UpdateListItamDele(int pItemrowindex, int pSubindex, string pText);
        public void UpdateListItamMethod(UpdateListItamDele temp, int pItemrowindex, int pSubindex, string pText)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(temp, new object[] { pItemrowindex, pSubindex, pText });
            }
            else
            {
                UpdateListItam(pItemrowindex, pSubindex, pText);
            }
        }
        /// <summary>
        /// <param name="pItemrowindex"/>行位置
        /// <param name="pSubindex"/>列位置
        /// <param name="pText"/>列中值
        /// </summary>
        public void UpdateListItam(int pItemrowindex, int pSubindex, string pText)
        {
            // An index past the current rows throws, and the exception is swallowed. A late update
            // for a row that has since been removed therefore does nothing.
            try
            {
                listDownloading.Items[pItemrowindex].SubItems[pSubindex].Text = pText;
            }
            catch (Exception)
            { 
            }
        }
        public delegate void UpdateListItamImageIndexDele(int pItemrowindex, string state);
        public void UpdateListItamImageIndexMethod(UpdateListItamImageIndexDele temp, int pItemrowindex, string state)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(temp, new object[] { pItemrowindex, state });
            }
            else
            {
                UpdateListItamImageIndex(pItemrowindex, state);
            }
        }
        /// <summary>
        /// <param name="pItemrowindex"/>行位置
        /// <param name="state"/>任务状态
        /// </summary>
        public void UpdateListItamImageIndex(int pItemrowindex, string state)
        {
            try
            {
                // Image 1 is used only for the downloading status. Every other value, including an
                // empty string, gets image 0.
                if (state == SocketClass.TaskSocket.DOWNLOAD_STATUS_DOWNLOADING)
                {
                    listDownloading.Items[pItemrowindex].ImageIndex = 1;
                }
                else
                {
                    listDownloading.Items[pItemrowindex].ImageIndex = 0;
                }
            }
            catch (Exception)
            { 
            }
        }

        /// <summary>
        /// 更新下载中列表
        /// <param name="pItemRowindex"/>行位置
        /// <param name="controlRowindex"/>进度条所在行
        /// <param name="percent"/>百分比
        /// </summary>
        public delegate void UpdateListpercentDele(int pItemRowindex, int controlrowindex, double percent);
        public void UpdateListpercentMethod(UpdateListpercentDele temp, int pItemRowindex, int controlrowindex, double percent)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(temp, new object[] { pItemRowindex, controlrowindex, percent });
            }
            else
            {
                UpdateListpercent(pItemRowindex, controlrowindex, percent);
            }
        }
        /// <summary>
        /// The row index is used only to read the row's status. The bar is found through
        /// controlrowindex, and only rows whose tag says downloading are redrawn. Failed lookups
        /// are swallowed.
        /// </summary>
        public void UpdateListpercent(int pItemRowindex, int controlrowindex, double percent)
        {
            try
            {
                Model.DownloadClass downitem = (Model.DownloadClass)listDownloading.Items[pItemRowindex].Tag;
                if (downitem.Status == SocketClass.TaskSocket.DOWNLOAD_STATUS_DOWNLOADING)
                {
                    TelroliaProcessBar control = (TelroliaProcessBar)listDownloading.GetEmbeddedControl(3, controlrowindex);
                    control.Init(percent);
                }
            }
            catch (Exception)
            {
            }
        }
        public delegate void ReInitListDele();
        public void ReInitListMethod(ReInitListDele temp)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(temp);
            }
            else
            {
                ReInitList();
            }
        }
        /// <summary>
        /// Asks for embedded controls in columns 1, 2 and 3 of each row. The first failed lookup or
        /// cast ends the removal loop, yet both lists are still cleared because Clear sits after
        /// the inner catch.
        /// </summary>
        public void ReInitList()
        {
            try
            {
                try
                {
                    for (int i = 0; i < listDownloading.Items.Count; i++)
                    {
                        PictureBox ccbb = (PictureBox)listDownloading.GetEmbeddedControl(1, i);
                        PictureBox ccpb = (PictureBox)listDownloading.GetEmbeddedControl(2, i);
                        TelroliaProcessBar ccprogress = (TelroliaProcessBar)listDownloading.GetEmbeddedControl(3, i);
                        listDownloading.RemoveEmbeddedControl(ccbb);
                        listDownloading.RemoveEmbeddedControl(ccpb);
                        listDownloading.RemoveEmbeddedControl(ccprogress);
                    }
                }
                catch (Exception ex) { }
                listDownloading.Items.Clear();
                listDownloaded.Items.Clear();
            }
            catch (Exception ex) { }
        }
        public delegate void StopTimerDele(bool Istrunstop);
        /// <summary>
        /// 对定时器的开启和停止
        /// </summary>
        /// <param name="Istrunstop">如果为true则停止 else 开启</param>
        public void StopTimerMethod(StopTimerDele temp,bool Istrunstop)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(temp,new object[]{Istrunstop});
            }
            else
            {
                StopTimer(Istrunstop);
            }
        }
        /// <summary>
        /// Always acts on both timers together. Passing false starts the 2 s timer even if it had
        /// not been running, so callers use true and false as a bracketing pair.
        /// </summary>
        public void StopTimer(bool Istrunstop)
        {
            try
            {
                if(Istrunstop)
                {
                    CurrentTaskTimer.Stop();
                    longTimer.Stop();
                }
                else
                {
                    CurrentTaskTimer.Start();
                    longTimer.Start();
                }
            }
            catch(Exception ex)
            {
            }

        }

        /// <summary>
        /// 用于停止定时器前设置一个等待页面
        /// </summary>
        /// <param name="IsBusy">如果为true则显示 else 隐藏</param>
        public delegate void SettingInterFace(bool IsBusy);
        public void SettingMethod(SettingInterFace temp, bool IsBusy)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(temp, new object[] { IsBusy });
            }
            else
            {
                realSetting(IsBusy);
            }
        }
        /// <summary>
        /// Moves the overlay into the unfinished list and puts its top-left corner at the list's
        /// centre; a 561×350 list gives (280, 175). The white background has alpha 20. Hiding only
        /// clears Visible and leaves the overlay inside the list.
        /// </summary>
        public void realSetting(bool IsBusy)
        {
            if (IsBusy)
            {
                panel_downingwait.BackColor = Color.FromArgb(20, 255, 255, 255);
                panel_downingwait.Parent = this.listDownloading;
                panel_downingwait.Location = new Point(listDownloading.Width / 2, listDownloading.Height / 2);
                panel_downingwait.BringToFront();
                listDownloading.SendToBack();
                panel_downingwait.Visible = true;
            }
            else
            {
                panel_downingwait.Visible = false;
            }
        }

        /// <summary>
        /// 翻译列表中的状态
        /// 1：未下载状态
        /// </summary>
        private string TranlateStatus(string statusmark)
        {
            // C# rejects duplicate case labels, so the five status constants must differ from one
            // another and from the empty string. Any status not listed here is shown as the raw
            // code.
            switch (statusmark)
            {
                case SocketClass.TaskSocket.DOWNLOAD_STATUS_DOWNLOADED://下载完成
                    return "已下载";
                case SocketClass.TaskSocket.DOWNLOAD_STATUS_DOWNLOADING://正在下载
                    return "下载中";
                case SocketClass.TaskSocket.DOWNLOAD_STATUS_ERROR://下载失败
                    return "下载失败";
                case SocketClass.TaskSocket.DOWNLOAD_STATUS_PAUSE://已经停止下载
                    return "暂停中";
                case SocketClass.TaskSocket.DOWNLOAD_STATUS_WAIT://还没开始下载
                    return "等待中";
                case ""://正在处理下载
                    return "处理中";
                default:
                    return statusmark;
            }
        }

        /// <summary>
        /// 双击下载中列表的际索引任务项时执行暂停或重新开始操作
        /// </summary>
        private void listDownloading_DoubleClick(object sender, EventArgs e)
        {
            // Only the first selected row is toggled, and both timers are stopped around the
            // toggle.
            if (listDownloading.SelectedItems.Count > 0)
            {
                StopTimerMethod(StopTimer, true);
                Model.DownloadClass downitem = (Model.DownloadClass)listDownloading.SelectedItems[0].Tag;
                ListViewItem ControlItem = listDownloading.SelectedItems[0];
                ListViewItemChangeState(downitem, ControlItem);
                StopTimerMethod(StopTimer, false);
            }
        }

        /// <summary>
        /// 响应双击时的变化
        /// 列表项的变化
        /// 状态的变化
        /// 图标的变化
        /// </summary>
        /// <param name="downitem">下载任务</param>
        /// <param name="ControlItem">当前列表项</param>
        private void ListViewItemChangeState(Model.DownloadClass downitem, ListViewItem ControlItem)
        {
            // Waiting or downloading rows get a pause request; every other status gets a restart
            // request. In both branches the icon comes out as image 0: the pause branch passes the
            // waiting status, and the else branch only sees non-downloading statuses. The tag's
            // Status is not changed.
            try
            {
                if (downitem.Status == SocketClass.TaskSocket.DOWNLOAD_STATUS_WAIT || downitem.Status == SocketClass.TaskSocket.DOWNLOAD_STATUS_DOWNLOADING)
                {
                    System.Threading.ThreadPool.QueueUserWorkItem(SocketMethod.ThreadSetPause, new Model.DownloadClass { MyForm = this, TaskID = downitem.TaskID });
                    UpdateListItamMethod(UpdateListItam, ControlItem.Index, 2, "暂停中");
                    UpdateListItamImageIndexMethod(UpdateListItamImageIndex, ControlItem.Index, SocketClass.TaskSocket.DOWNLOAD_STATUS_WAIT);
                }
                else
                {
                    System.Threading.ThreadPool.QueueUserWorkItem(SocketMethod.ThreadSetRestart, new Model.DownloadClass { MyForm = this, TaskID = downitem.TaskID });
                    UpdateListItamMethod(UpdateListItam, ControlItem.Index, 2, "等待中");
                    UpdateListItamImageIndexMethod(UpdateListItamImageIndex, ControlItem.Index, downitem.Status);
                }
            }
            catch (Exception)
            { 
            }
        }

        /// <summary>
        /// 下载列表中的删除图标被点击时触发之事件
        /// 用于删除之选中项
        /// </summary>
        private void TaskDelete_Click(object sender, EventArgs e)
        {
            try
            {
                // The row is read from the clicked picture box's Tag, which must hold the
                // ListViewItem. A null or different sender throws inside the try, and the
                // exception is swallowed.
                if (MessageBox.Show("确定要删除选中任务吗?", "询问", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                {
                    StopTimerMethod(StopTimer, true);
                    PictureBox pb = sender as PictureBox;
                    ListViewItem listitem = (ListViewItem)pb.Tag;

                    Model.DownloadClass downitem = (Model.DownloadClass)listitem.Tag;
                    System.Threading.ThreadPool.QueueUserWorkItem(SocketMethod.ThreadDelete, new Model.DownloadClass { MyForm = this, TaskID = downitem.TaskID });
                    StopTimerMethod(StopTimer, false);
                }
            }
            catch (Exception)
            { 
            }
        }

        /// <summary>
        /// 界面关闭时停止定时器
        /// </summary>
        private void DownloadTask_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing stops both timers, so no more ticks queue requests. Work items already
            // handed to the pool are not cancelled by this.
            StopTimerMethod(StopTimer, true);
        }
        #region 右键菜单及已下载列表

        /// <summary>
        /// 右键菜单中的开始下载
        /// </summary>
        private void 开始下载ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // All three context-menu actions first require at least one selected row in the
            // unfinished list.
            if (listDownloading.SelectedItems.Count == 0)
            {
                MessageBox.Show("请先选中要操作的任务", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            StartSelectedTaskFun();
        }
        private void 暂停下载ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (listDownloading.SelectedItems.Count == 0)
            {
                MessageBox.Show("请先选中要操作的任务", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            PauseSelectedTaskFun();//暂停任务的右键响应
        }

        /// <summary>
        /// 右键菜单中的删除
        /// </summary>
        private void 删除ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (listDownloading.SelectedItems.Count == 0)
            {
                MessageBox.Show("请先选中要操作的任务", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            if (MessageBox.Show("确定要删除选中的任务？", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) == DialogResult.OK)
            {
                DeleteSelectedTask();//右键菜单中的删除
            }
        }
        /// <summary>
        /// m3u8 entries are refused, and the double-clicked row is unchecked.
        /// </summary>
        private void listDownloaded_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                if (listDownloaded.SelectedItems.Count > 0)
                {
                    Model.DownloadClass downinfo = (Model.DownloadClass)listDownloaded.SelectedItems[0].Tag;
                    if (downinfo.Location.ToLower().Contains(".m3u8"))
                    {
                        MessageBox.Show("暂不支持播放m3u8文件");
                        listDownloaded.SelectedItems[0].Checked = false;
                        return;
                    }
                    // Example: Location "/mnt/sda1/dl" becomes "\\sda1\dl" after "mnt" is removed
                    // and the slashes are flipped, then the root and "\" plus the file name are
                    // added around it. Replace removes every "mnt" in the location, not only the
                    // leading one.
                    string filepath = ProgramDefine.OpenDownloadRootpath + downinfo.Location.Replace("mnt", "").Replace('/', '\\') + "\\" + downinfo.Filename;
                    Common.PublicCommon.OpenFile(filepath);
                }
            }
            catch (Exception ee)
            {
                MessageBox.Show(ee.Message);
            }
        }
        /// <summary>
        /// With an empty list the box is forced back to unchecked. Otherwise each row's Checked is
        /// set to match the box, and every change raises ItemChecked.
        /// </summary>
        private void Cb_downloaded_CheckedChanged(object sender, EventArgs e)
        {
            if (listDownloaded.Items.Count == 0)
            {
                Cb_downloaded.Checked = false;
                return;
            }
            if (Cb_downloaded.Checked)
            {
                panel_delete.Visible = true;
                for (int i = 0; i < listDownloaded.Items.Count; i++)
                {
                    listDownloaded.Items[i].Checked = true;
                }
            }
            else
            {
                panel_delete.Visible = false; 
                for (int i = 0; i < listDownloaded.Items.Count; i++)
                {
                    listDownloaded.Items[i].Checked = false;
                }
            }
        }
        private void listDownloading_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Leaving the finished tab unticks the select-all box. If the box was ticked, this
        /// unchecks every finished row through CheckedChanged.
        /// </summary>
        private void tabConTask_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (tabConTask.SelectedIndex == 0)
            {
                panel_delete.Visible = false;
                Cb_downloaded.Checked = false;
            }
            if (tabConTask.SelectedIndex == 1)
            {
                listDownloaded.Focus();
            }
        }

        /// <summary>
        /// Checking any row shows the delete button. Unchecking hides it only when no row is still
        /// checked; with two checked rows, unchecking one leaves the button visible.
        /// </summary>
        private void listDownloaded_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (e.Item.Checked)
            {
                panel_delete.Visible = true;
            }
            else
            {
                bool flag = true;
                for (int i = 0; i < listDownloaded.Items.Count; i++)
                {
                    if (listDownloaded.Items[i].Checked)
                    {
                        flag = false;
                    }
                }
                if (flag)
                {
                    panel_delete.Visible = false;
                }
            }
        }
        #endregion

    }
}
