/*
 * Fills the main form's local file list (FilesView), its WebDAV file list (NetFileList) and the
 * combo box of local places above the local list. Folder reads run on worker threads
 * (ThreadFillFilesView, ThreadFillNetFilesView, ThreadFillDeskTop). Each control change those
 * threads make goes back to the UI thread through a pair of methods: a public ...Method that calls
 * Invoke when InvokeRequired, and a private real... method that touches the control. A fill first
 * sets the busy state with true, which clears the list, rebuilds its columns, suspends drawing and
 * shows a wait panel; it then adds rows one at a time and finally sets the busy state with false.
 * FillLocalThread and the CurPath folder history are shared: navigation waits for the previous
 * local fill thread to end before starting another, and going back reads CurPath.
 */
using System;
using System.Deployment.Application;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Diagnostics;
using System.Resources;
using ListViewEmbeddedControls;
using ITHit.WebDAV.Client;
using galroTia.Model;
using System.DirectoryServices;
using System.Web;

namespace galroTia
{
    public partial class MainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Worker-thread body for one local folder, where data is the folder's full path. Shown
        /// folders come first, then shown files. Each row holds the name, a size column that is
        /// empty for folders, and the creation time. Tag keeps the full path that
        /// FilesView_DoubleClick later opens, and Name is "folder" or "file". A file is skipped
        /// when its attribute text contains System or Hidden; because Enum ToString lists every set
        /// flag, a file that is both ReadOnly and Hidden is also left out.
        /// </summary>
        private void ThreadFillFilesView(object data)     //填充本地目录文件列表详细信息的线程方法
        {
            try
            {
                string fullpath = data as string;
                // This must come before the first row. The busy setting clears the list and its
                // columns, so any row added earlier would be lost, and it also suspends drawing
                // until the matching false call.
                SettingMethod(new SettingInterFace(realSetting), true);

                DirectoryInfo pDir = new DirectoryInfo(fullpath);
                DirectoryInfo[] myDir = pDir.GetDirectories();
                // Both arrays are read before any row is added. A folder that cannot be listed
                // throws here, and the catch below ends the busy state, leaving an empty list that
                // still has its columns.
                FileInfo[] myFile = pDir.GetFiles();

                ListViewItem itemNew;

                foreach (DirectoryInfo dir in myDir)
                {
                    // The bit test keeps only folders without the Hidden flag; System folders that
                    // are not hidden are still listed.
                    if ((dir.Attributes & FileAttributes.Hidden) == 0)//文件夹不为隐藏属性
                    {
                        itemNew = new ListViewItem();
                        itemNew.Text = dir.Name;
                        itemNew.ImageIndex = 0;
                        itemNew.Tag = dir.FullName;
                        itemNew.Name = "folder";
                        itemNew.SubItems.Add("");
                        itemNew.SubItems.Add(dir.CreationTime.ToString("yyyy-MM-dd HH:mm:ss"));
                        // The icon is chosen by GetIconKey from the full path and replaces the
                        // index 0 set above.
                        itemNew.ImageIndex = GetIconKey(dir.FullName);

                        // Each row is passed through a blocking Invoke, so the worker waits until
                        // the UI thread has added it. Rows therefore appear in exactly the order
                        // the two loops produce them.
                        AddItemMethod(new AddItemInterFace(realAddItem), itemNew);
                    }
                }
                foreach (FileInfo file in myFile)
                {
                    if (!file.Attributes.ToString().Contains("System") && !file.Attributes.ToString().Contains("Hidden"))//文件不为系统和隐藏属性
                    {
                        itemNew = new ListViewItem();
                        itemNew.Text = file.Name;
                        itemNew.Tag = file.FullName;
                        itemNew.Name = "file";
                        // CountSize turns the byte length into the text shown in the size column.
                        itemNew.SubItems.Add(Common.PublicCommon.CountSize(file.Length));
                        itemNew.SubItems.Add(file.CreationTime.ToString("yyyy-MM-dd HH:mm:ss"));
                        itemNew.ImageIndex = GetIconKey(file.FullName);
                        AddItemMethod(new AddItemInterFace(realAddItem), itemNew);
                    }
                }
                // Resumes drawing and re-enables double click and the three local buttons. This
                // call is reached only when both loops finish without throwing.
                SettingMethod(new SettingInterFace(realSetting), false);
            }
            catch (Exception ex)
            {
                // This message box is shown from the worker thread, not from the UI thread. The
                // busy state is cleared after it, so the list and its buttons work again.
                MessageBox.Show(ex.Message, pResource.GetString("warningtip", Thread.CurrentThread.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                SettingMethod(new SettingInterFace(realSetting), false);
            }

        }

        /// <summary>
        /// Runs realSetting on the UI thread. From a worker thread it calls the blocking Invoke
        /// with temp, which callers build around realSetting. On the UI thread it calls realSetting
        /// directly and ignores temp.
        /// </summary>
        public void SettingMethod(SettingInterFace temp, bool IsBusy)
        {

            if (this.InvokeRequired)
            {
                this.Invoke(temp, new object[1] { IsBusy });
            }
            else
            {
                realSetting(IsBusy);
            }
        }
        /// <summary>
        /// IsBusy true prepares FilesView for a new fill, and false finishes it. Calls must come in
        /// pairs: true removes the DoubleClick handler and false adds it, so two false calls in a
        /// row would attach it twice and one double click would then run FilesView_DoubleClick
        /// twice.
        /// </summary>
        private void realSetting(bool IsBusy)
        {
            if (IsBusy)       //显示用户等待界面
            {
                FilesView.Clear();
                // The columns take 40, 20 and 40 percent of the list width; for a 500-pixel list
                // that is 200, 100 and 200 pixels.
                FilesView.Columns.Add(pResource.GetString("filename", Thread.CurrentThread.CurrentCulture), Convert.ToInt32(this.FilesView.Width * 0.4));
                FilesView.Columns.Add(pResource.GetString("filesize", Thread.CurrentThread.CurrentCulture), Convert.ToInt32(this.FilesView.Width * 0.2));
                FilesView.Columns.Add(pResource.GetString("createtime", Thread.CurrentThread.CurrentCulture), Convert.ToInt32(this.FilesView.Width * 0.4));

                FilesView.BeginUpdate();
                panel_localwait.BackColor = Color.Transparent;
                // The wait panel is made a child of the list, so its Location is in list
                // coordinates. Its top-left corner lands at the list centre, for example at (250,
                // 150) in a 500 by 300 list.
                panel_localwait.Parent = FilesView;
                panel_localwait.Location = new Point((FilesView.Width / 2), FilesView.Height / 2);
                panel_localwait.BringToFront();
                FilesView.SendToBack();
                panel_localwait.Visible = true;



                // While the fill runs, a double click on the list does nothing, so it cannot start
                // a second navigation into a list that is still being filled.
                FilesView.DoubleClick -= new EventHandler(FilesView_DoubleClick);
                PBLocal.Enabled = false;
                PBLocalDown.Enabled = false;
                PBLocalback.Enabled = false;

            }
            else   //隐藏等待界面
            {
                // Drawing was suspended by the true call; the rows added in between become visible
                // here.
                FilesView.EndUpdate();

                panel_localwait.Visible = false;

                FilesView.DoubleClick += new EventHandler(FilesView_DoubleClick);
                PBLocal.Enabled = true;
                PBLocalDown.Enabled = true;
                PBLocalback.Enabled = true;
            }
        }
        /// <summary>
        /// Adds one row to FilesView on the UI thread, using the same Invoke-or-direct choice as
        /// SettingMethod; temp is used only from a worker thread.
        /// </summary>
        public void AddItemMethod(AddItemInterFace temp, ListViewItem item)
        {

            if (this.InvokeRequired)
            {
                this.Invoke(temp, new object[1] { item });
            }
            else
            {
                realAddItem(item);
            }
        }
        private void realAddItem(ListViewItem item)
        {
            FilesView.Items.Add(item);
        }

        /// <summary>
        /// Worker-thread body for one WebDAV folder, where data is its href. Rows are built as in
        /// ThreadFillFilesView, but Tag holds the WebdavFileInfo object itself rather than a path,
        /// and entries named .webdav are skipped. A null result from GetDirAndFileInfo leaves the
        /// list empty, and any exception ends the busy state without a message.
        /// </summary>
        private void ThreadFillNetFilesView(object data)     //填充WebDav目录文件列表详细信息的线程方法
        {
            try
            {
                string fullpath = data as string;
                NetSettingMethod(new NetSettingInterFace(NetrealSetting), true);
                List<WebdavFileInfo> listAllInfo = webdavInterface.GetDirAndFileInfo(fullpath);
                if (listAllInfo != null)
                {
                    foreach (var temp in listAllInfo)
                    {
                        // Only entries whose display name is exactly .webdav are dropped; every
                        // other folder or file becomes one row.
                        if (temp.DisplayName != ".webdav")
                        {
                            var itemNew = new ListViewItem();
                            itemNew.Text = temp.DisplayName;
                            itemNew.ImageIndex = 0;
                            itemNew.Tag = temp;
                            itemNew.Name = temp.IsDir ? "folder" : "file";
                            // Folders get an empty size text, as in the local list, and files get
                            // their byte size formatted by CountSize.
                            string size = temp.IsDir ? "" : Common.PublicCommon.CountSize(temp.Size);
                            itemNew.SubItems.Add(size);
                            itemNew.SubItems.Add(temp.CreateDate.ToString("yyyy-MM-dd HH:mm:ss"));
                            // Folders use the icon for the key text "folder", while files are
                            // looked up by their display name, so the extension in the name
                            // decides the icon.
                            itemNew.ImageIndex = temp.IsDir ? GetIconKey("folder") : GetIconKey(itemNew.Text);
                            NetAddItemMethod(new NetAddItemInterFace(NetrealAddItem), itemNew);
                        }
                    }
                }
                NetSettingMethod(new NetSettingInterFace(NetrealSetting), false);
            }
            catch (Exception)
            {
                // The busy state is ended without a message, and any rows added before the failure
                // stay in the list.
                NetSettingMethod(new NetSettingInterFace(NetrealSetting), false);
            }
        }
        /// <summary>
        /// Refills the WebDAV list from WebdavCurrentHref on the calling thread, with the same rows
        /// and skips as ThreadFillNetFilesView. When the href is empty nothing happens: the list
        /// keeps its contents and the busy state is never entered.
        /// </summary>
        private void OneFillNet()
        {
            try
            {
                if (WebdavCurrentHref != "")
                {
                    NetSettingMethod(new NetSettingInterFace(NetrealSetting), true);
                    // When this runs on the UI thread, the network request blocks the form until
                    // it returns, and the busy state set just above is applied directly rather
                    // than through Invoke.
                    List<WebdavFileInfo> listAllInfo = webdavInterface.GetDirAndFileInfo(WebdavCurrentHref);
                    if (listAllInfo != null)
                    {
                        foreach (var temp in listAllInfo)
                        {
                            if (temp.DisplayName != ".webdav")
                            {
                                var itemNew = new ListViewItem();
                                itemNew.Text = temp.DisplayName;
                                itemNew.ImageIndex = 0;
                                itemNew.Tag = temp;
                                itemNew.Name = temp.IsDir ? "folder" : "file";
                                string size = temp.IsDir ? "" : Common.PublicCommon.CountSize(temp.Size);
                                itemNew.SubItems.Add(size);
                                itemNew.SubItems.Add(temp.CreateDate.ToString("yyyy-MM-dd HH:mm:ss"));
                                itemNew.ImageIndex = temp.IsDir ? GetIconKey("folder") : GetIconKey(itemNew.Text);
                                NetAddItemMethod(new NetAddItemInterFace(NetrealAddItem), itemNew);
                            }
                        }
                    }
                    NetSettingMethod(new NetSettingInterFace(NetrealSetting), false);
                }
            }
            catch (Exception)
            {
                NetSettingMethod(new NetSettingInterFace(NetrealSetting), false);
            }
        }
        /// <summary>
        /// Runs NetrealSetting on the UI thread, using Invoke with temp from a worker thread and a
        /// direct call otherwise.
        /// </summary>
        public void NetSettingMethod(NetSettingInterFace temp, bool IsBusy)
        {

            if (this.InvokeRequired)
            {
                this.Invoke(temp, new object[1] { IsBusy });
            }
            else
            {
                NetrealSetting(IsBusy);
            }
        }
        /// <summary>
        /// Network counterpart of realSetting, with the same pairing rule for the DoubleClick
        /// handler. It also disables and re-enables the PBNetFalsh button, and the false branch
        /// clears labStatus.
        /// </summary>
        private void NetrealSetting(bool IsBusy)
        {
            if (IsBusy)       //显示用户等待界面
            {
                NetFileList.Clear();
                NetFileList.Columns.Add(pResource.GetString("filename", Thread.CurrentThread.CurrentCulture), Convert.ToInt32(this.NetFileList.Width * 0.4));
                NetFileList.Columns.Add(pResource.GetString("filesize", Thread.CurrentThread.CurrentCulture), Convert.ToInt32(this.NetFileList.Width * 0.2));
                NetFileList.Columns.Add(pResource.GetString("createtime", Thread.CurrentThread.CurrentCulture), Convert.ToInt32(this.NetFileList.Width * 0.4));


                NetFileList.BeginUpdate();
                panel_netwait.BackColor = Color.Transparent;
                panel_netwait.Parent = NetFileList;
                panel_netwait.Location = new Point((NetFileList.Width / 2), NetFileList.Height / 2);
                panel_netwait.BringToFront();
                NetFileList.SendToBack();
                panel_netwait.Visible = true;
                NetFileList.DoubleClick -= new EventHandler(NetFileList_DoubleClick);
                PBWifi.Enabled = false;
                PBNetDown.Enabled = false;
                PBNetBack.Enabled = false;
                PBNetFalsh.Enabled = false;
            }
            else   //隐藏等待界面
            {
                NetFileList.EndUpdate();

                panel_netwait.Visible = false;

                NetFileList.DoubleClick += new EventHandler(NetFileList_DoubleClick);
                PBWifi.Enabled = true;
                PBNetDown.Enabled = true;
                PBNetBack.Enabled = true;
                PBNetFalsh.Enabled = true;
                // The status label is emptied each time a network fill ends, whether it succeeded
                // or failed.
                labStatus.Text = "";
            }
        }
        /// <summary>
        /// Adds one row to NetFileList on the UI thread, using the same Invoke-or-direct choice as
        /// the other ...Method helpers.
        /// </summary>
        public void NetAddItemMethod(NetAddItemInterFace temp, ListViewItem item)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(temp, new object[1] { item });
            }
            else
            {
                NetrealAddItem(item);
            }
        }
        private void NetrealAddItem(ListViewItem item)
        {
            NetFileList.Items.Add(item);
        }



        /// <summary>
        /// Fills any ListView with one local folder on the calling thread, which is why
        /// HandleFillViewMethod marshals it. Unlike ThreadFillFilesView, it sets Details view,
        /// shows no wait panel, leaves the buttons and DoubleClick handler alone, and skips only
        /// Hidden files, so a System file that is not hidden is listed. On an exception it resumes
        /// drawing and shows the message, and the list keeps whatever columns and rows were added
        /// before the failure.
        /// </summary>
        private void FillFilesView(ListView llistview, string FullName)
        {
            try
            {
                // Drawing is suspended before Clear, so clearing and adding every row cause a
                // single repaint at EndUpdate.
                llistview.BeginUpdate();
                llistview.Clear();
                llistview.View = View.Details;
                DirectoryInfo pDir = new DirectoryInfo(FullName);
                DirectoryInfo[] myDir = pDir.GetDirectories();
                FileInfo[] myFile = pDir.GetFiles();
                int count = myDir.Length + myFile.Length;
                // Both branches of the 15-entry test add the same three columns, so a layout
                // change must be made in both. The count includes hidden entries that are skipped
                // later.
                if (count < 15)
                {
                    llistview.Columns.Add(pResource.GetString("filename", Thread.CurrentThread.CurrentCulture), Convert.ToInt32(llistview.Width * 0.4));
                    llistview.Columns.Add(pResource.GetString("filesize", Thread.CurrentThread.CurrentCulture), Convert.ToInt32(llistview.Width * 0.2));
                    llistview.Columns.Add(pResource.GetString("createtime", Thread.CurrentThread.CurrentCulture), Convert.ToInt32(llistview.Width * 0.4));

                }
                else
                {
                    llistview.Columns.Add(pResource.GetString("filename", Thread.CurrentThread.CurrentCulture), Convert.ToInt32(llistview.Width * 0.4));
                    llistview.Columns.Add(pResource.GetString("filesize", Thread.CurrentThread.CurrentCulture), Convert.ToInt32(llistview.Width * 0.2));
                    llistview.Columns.Add(pResource.GetString("createtime", Thread.CurrentThread.CurrentCulture), Convert.ToInt32(llistview.Width * 0.4));
                }


                ListViewItem itemNew;
                foreach (DirectoryInfo dir in myDir)
                {
                    if ((dir.Attributes & FileAttributes.Hidden) == 0)//文件夹不为隐藏属性
                    {
                        itemNew = new ListViewItem();
                        itemNew.Text = dir.Name;
                        itemNew.ImageIndex = 0;
                        itemNew.Tag = dir.FullName;
                        itemNew.Name = "folder";
                        itemNew.SubItems.Add("");
                        itemNew.SubItems.Add(dir.CreationTime.ToString("yyyy-MM-dd HH:mm:ss"));
                        // Tag already holds the full path here, so the icon is chosen from that
                        // path.
                        itemNew.ImageIndex = GetIconKey(itemNew.Tag.ToString());
                        llistview.Items.Add(itemNew);
                    }
                }
                foreach (FileInfo file in myFile)
                {
                    // Only the Hidden flag is tested here, unlike the System-or-Hidden text test
                    // in ThreadFillFilesView.
                    if ((file.Attributes & FileAttributes.Hidden) == 0)//文件不为隐藏属性
                    {
                        itemNew = new ListViewItem();
                        itemNew.Text = file.Name;
                        itemNew.Tag = file.FullName;
                        itemNew.Name = "file";                       
                        itemNew.SubItems.Add(Common.PublicCommon.CountSize(file.Length));
                        itemNew.SubItems.Add(file.CreationTime.ToString("yyyy-MM-dd HH:mm:ss"));
                        itemNew.ImageIndex = GetIconKey(itemNew.Tag.ToString());
                        llistview.Items.Add(itemNew);
                    }
                }


                llistview.EndUpdate();

            }
            catch (Exception ex)
            {
                // Drawing is resumed before the message, as the list stays suspended otherwise.
                llistview.EndUpdate();
                MessageBox.Show(ex.Message, pResource.GetString("warningtip", Thread.CurrentThread.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }


        }
        /// <summary>
        /// Runs FillFilesView on the UI thread. From a worker thread the call blocks inside Invoke
        /// until the whole folder has been listed, and temp is used only in that case.
        /// </summary>
        public void HandleFillViewMethod(FillViewMethod temp, ListView llistview, string FullName)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(temp, new object[2] { llistview, FullName });
            }
            else
            {
                FillFilesView(llistview, FullName);
            }

        }
        /// <summary>
        /// Returns the path to refresh, reading the controls on the UI thread. From a worker
        /// thread, the object that Invoke returns is cast back to string.
        /// </summary>
        public string HandleFlashGetPathMethod(FlashGetPathMethod temp, string type)
        {
            if (this.InvokeRequired)
            {
                return (string)this.Invoke(temp, new object[1] { type });
            }
            else
            {
                return FlashGetPath(type);
            }

        }


        /// <summary>
        /// A type of "net" returns WebdavCurrentHref, and any other value is treated as local. The
        /// local path box may show the localized desktop or documents name instead of a path, so
        /// those two names are mapped to the real folders; any other text is returned unchanged.
        /// </summary>
        private string FlashGetPath(string type)
        {
            // Clearing the status label is a side effect of every call, including network
            // refreshes.
            labStatus.Text = "";
            if (type == "net")//刷新网络用
            {
                return WebdavCurrentHref;
            }
            else//刷新本地用
            {
                //用于比较是否在盘符根目录中
                DirectoryInfo dirdesk = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
                DirectoryInfo dirdoc = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Personal));

                // The comparison is against the localized resource text, so it matches only when
                // the box holds exactly that string.
                if (textBoxOnLocal.Text == pResource.GetString("desktop", Thread.CurrentThread.CurrentCulture))
                {
                    return dirdesk.FullName;
                }
                else if (textBoxOnLocal.Text == pResource.GetString("doc", Thread.CurrentThread.CurrentCulture))
                {
                    return dirdoc.FullName;
                }
                else
                {
                    return textBoxOnLocal.Text;
                }
            }




        }
        /// <summary>
        /// Opens the first selected row. If its Tag path is not an existing file, it is treated as
        /// a folder: it is filled on a new worker thread and pushed onto CurPath. Otherwise it is
        /// handed to the shell.
        /// </summary>
        private void FilesView_DoubleClick(object sender, EventArgs e)  //双击目录，展开，双击文件，执行
        {
            try
            {
                if (FilesView.SelectedItems.Count > 0)
                {
                    // A previous fill must finish first. Otherwise it would keep adding rows from
                    // the old folder into the list that the new fill has just cleared.
                    if (FillLocalThread != null)
                    {
                        // The fill hands its rows to this thread through Invoke, so messages go on meanwhile.
                        while (FillLocalThread.IsAlive) Application.DoEvents();
                        Thread.Sleep(200);
                    }
                    // For folder and file rows, Tag is the full path. For drive rows from the
                    // computer view it is the root name, such as D:\.
                    string FullName = FilesView.SelectedItems[0].Tag.ToString();
                    FileInfo fileInfo = new FileInfo(FullName);
                    // FileInfo.Exists is false for folders, for missing paths and for drive roots,
                    // so all of these take the folder branch.
                    if (!fileInfo.Exists)//双击的不是文件
                    {
                        DirectoryInfo dirInfo = new DirectoryInfo(FullName);
                        // The result is not used. If the folder is missing or unreadable, this
                        // throws before comboList, the path box and CurPath change, and the outer
                        // catch shows the message.
                        dirInfo.GetDirectories();
                        comboList.Text = FullName;
                        textBoxOnLocal.Text = FullName;
                        // Each fill runs on a new thread stored in FillLocalThread, so the next
                        // navigation can wait for it.
                        this.FillLocalThread = new Thread(new ParameterizedThreadStart(ThreadFillFilesView));
                        FillLocalThread.Start(FullName);
                        // The new folder becomes the last CurPath entry, which LocalBackward pops
                        // when going back.
                        CurPath.Add(FullName);
                    }
                    else
                    {
                        try
                        {
                            // With a file path, Process.Start opens the file in its associated
                            // program. Any failure shows the cantopen text with the quoted file
                            // name instead of the exception message.
                            Process.Start(FullName);
                        }
                        catch
                        {
                            MessageBox.Show(pResource.GetString("cantopen", Thread.CurrentThread.CurrentCulture)
                                + pResource.GetString("file", Thread.CurrentThread.CurrentCulture) + "“" + fileInfo.Name + "”", "",
                              MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Worker-thread body whose whole job is marshalled back: FillDeskTop runs on the UI thread
        /// through FillDeskTopMethod, and any exception is swallowed, so the thread ends quietly.
        /// </summary>
        private void ThreadFillDeskTop(object data)     //填充桌面目录文件列表详细信息的线程方法
        {
            try
            {
                FillDeskTopMethod(new FillDeskTopInterFace(FillDeskTop));
            }
            catch
            {

            }
        }
        /// <summary>
        /// Invokes the parameterless delegate from a worker thread, or calls FillDeskTop directly
        /// on the UI thread.
        /// </summary>
        public void FillDeskTopMethod(FillDeskTopInterFace temp)
        {

            if (this.InvokeRequired)
            {
                this.Invoke(temp);
            }
            else
            {
                FillDeskTop();
            }
        }
        /// <summary>
        /// Appends the local places to comboList as two-element string arrays, display text first
        /// and path second. The order is: desktop folder, documents, computer, fixed and removable
        /// drives, then the desktop's subfolders. comboList_DrawItem reads element 0 to choose an
        /// icon, and comboList_SelectedIndexChanged reads element 1 as the path. Nothing is cleared
        /// first, so a second call adds every entry again.
        /// </summary>
        private void FillDeskTop()
        {
            #region//填充桌面列表
            DirectoryInfo dir = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
            var doc_name = pResource.GetString("doc", Thread.CurrentThread.CurrentCulture);
            DirectoryInfo dirdoc = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            var pc_name = pResource.GetString("computer", Thread.CurrentThread.CurrentCulture);
            var web_name = pResource.GetString("web", Thread.CurrentThread.CurrentCulture);
            var gabage_name = pResource.GetString("rubb", Thread.CurrentThread.CurrentCulture);



            DataTable dt = new DataTable();
            dt.Columns.Add("display");
            dt.Columns.Add("hide");

            comboList.Items.Add(new string[2] { dir.Name, dir.FullName });//添加桌面文件夹
            comboList.Items.Add(new string[2] { doc_name, dirdoc.FullName });//添加我的文件
            // ComputerPath is a marker rather than a path; comboList_SelectedIndexChanged turns it
            // into the list of drives.
            comboList.Items.Add(new string[2] { pc_name, "ComputerPath" });//添加计算机
            DriveInfo[] arrDir = DriveInfo.GetDrives();
            if (arrDir.Length > 0)
            {
                for (int i = 0; i < arrDir.Length; i++)
                {
                    if (arrDir[i].DriveType == DriveType.Fixed)
                    {
                        // A drive shows the localized disk or removable-disk word followed by its
                        // root name, with the root, for example C:\, as the path. Other drive
                        // types, such as optical or network drives, are left out.
                        comboList.Items.Add(new string[2] { pResource.GetString("disk", Thread.CurrentThread.CurrentCulture) + arrDir[i].Name, arrDir[i].Name });//盘符
                    }
                    else if (arrDir[i].DriveType == DriveType.Removable)
                    {
                        comboList.Items.Add(new string[2] { pResource.GetString("movedisk", Thread.CurrentThread.CurrentCulture) + arrDir[i].Name, arrDir[i].Name });//盘符
                    }
                }
            }

            // Only the desktop's direct subfolders are added, each under its own name, hidden ones
            // included.
            DirectoryInfo[] myDir = dir.GetDirectories();       //桌面文件夹
            if (myDir.Length > 0)
            {
                foreach (var temp in myDir)
                {
                    comboList.Items.Add(new string[2] { temp.Name, temp.FullName });
                }
            }
            #endregion
            // When the combo was empty before this call, index 2 is the computer marker. Selecting
            // it raises SelectedIndexChanged, so the local list first shows the drives.
            comboList.SelectedIndex = 2;
        }
        //选择下拉文件路径
        private void boxCurPath_SelectedIndexChanged(object sender, EventArgs e)
        {
        }
        //刷新combolist
        private void comboList_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Owner-draws each combo entry as an icon from imageList1 followed by its display
            // text. The text decides the icon and indent: desktop gets icon 0 with no indent;
            // documents, computer, web and recycle get 1 to 4; other text gets 5, each indented 5
            // pixels; text containing the disk or removable-disk word gets 6, indented 15. The
            // text starts at indent plus icon width plus 3, so with 16-pixel icons a drive entry's
            // text starts 15 + 19 = 34 pixels from the left.
            Graphics g = e.Graphics;
            Rectangle rc = e.Bounds;
            Size sz = imageList1.ImageSize;
            // Text is measured and drawn with the default Font of a FontDialog that is created
            // anew on every draw call.
            FontDialog fd = new FontDialog();
            Font fn = fd.Font;//用font不行，只能先这样了


            // Index is -1 when there is no item to draw, and then nothing is painted.
            if (e.Index >= 0)
            {
                string str = ((string[])(comboList.Items[e.Index]))[0];
                // The two branches draw identically, so a drawing change must be made in both.
                // This one is taken only when State equals NoAccelerator plus NoFocusRect exactly,
                // and in that state the Selected test below is false.
                if (e.State == (DrawItemState.NoAccelerator | DrawItemState.NoFocusRect))
                {
                    e.Graphics.FillRectangle(Brushes.Transparent, rc);
                    //计算出各个项目的图标索引
                    int iconindex = -1;
                    int indent = 0;
                    if (str == pResource.GetString("desktop", Thread.CurrentThread.CurrentCulture))//桌面
                    {
                        iconindex = 0;
                    }
                    else if (str == pResource.GetString("doc", Thread.CurrentThread.CurrentCulture))//我的文档
                    {
                        iconindex = 1;
                        indent += 5;
                    }
                    else if (str == pResource.GetString("computer", Thread.CurrentThread.CurrentCulture))
                    {
                        iconindex = 2;
                        indent += 5;
                    }
                    else if (str == pResource.GetString("web", Thread.CurrentThread.CurrentCulture))
                    {
                        iconindex = 3;
                        indent += 5;
                    }
                    else if(str == pResource.GetString("rubb", Thread.CurrentThread.CurrentCulture))
                    {
                        iconindex = 4;
                        indent += 5;
                    }
                    else if (str.Contains(pResource.GetString("disk", Thread.CurrentThread.CurrentCulture))
                        || str.Contains(pResource.GetString("movedisk", Thread.CurrentThread.CurrentCulture)))
                    {
                        iconindex = 6;
                        indent += 15;
                    }
                    else//文档
                    {
                        iconindex = 5;
                        indent += 5;
                    }

                    imageList1.Draw(e.Graphics, rc.Left + (indent), rc.Top, iconindex);
                    SizeF _size = e.Graphics.MeasureString(str, fn);
                    if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                    {
                        // Only the text area, sized by MeasureString, is filled blue, so selection
                        // highlights the text rather than the whole row. The Transparent fill
                        // above paints nothing.
                        e.Graphics.FillRectangle(Brushes.Blue, rc.Left + (sz.Width + 3) + (indent), rc.Top, (int)_size.Width, (int)_size.Height);
                        e.Graphics.DrawString(str, fn, Brushes.White, (rc.Left + (sz.Width + 3) + (indent)), rc.Top);
                    }
                    else
                    {
                        e.Graphics.FillRectangle(Brushes.White, rc.Left + (sz.Width + 3) + (indent), rc.Top, (int)_size.Width, (int)_size.Height);
                        e.Graphics.DrawString(str, fn, Brushes.Black, (rc.Left + (sz.Width + 3) + (indent)), rc.Top);
                    }
                    // This draws a focus rectangle only when the item state includes Focus.
                    e.DrawFocusRectangle();
                }
                else
                {
                    e.Graphics.FillRectangle(Brushes.Transparent, rc);
                    //计算出各个项目的图标索引
                    int iconindex = -1;
                    int indent = 0;
                    if (str == pResource.GetString("desktop", Thread.CurrentThread.CurrentCulture))//桌面目录图标索引
                    {
                        iconindex = 0;
                    }
                    else if (str == pResource.GetString("doc", Thread.CurrentThread.CurrentCulture))//我的文档图标索引
                    {
                        iconindex = 1;
                        indent += 5;
                    }
                    else if (str == pResource.GetString("computer", Thread.CurrentThread.CurrentCulture))//计算机目录图标索引
                    {
                        iconindex = 2;
                        indent += 5;
                    }
                    else if (str == pResource.GetString("web", Thread.CurrentThread.CurrentCulture))//WebPath目录索引
                    {
                        iconindex = 3;
                        indent += 5;
                    }
                    else if (str == pResource.GetString("rubb", Thread.CurrentThread.CurrentCulture))
                    {
                        iconindex = 4;
                        indent += 5;
                    }
                    else if (str.Contains(pResource.GetString("disk", Thread.CurrentThread.CurrentCulture))
                        || str.Contains(pResource.GetString("movedisk", Thread.CurrentThread.CurrentCulture)))
                    {
                        iconindex = 6;
                        indent += 15;
                    }
                    else//文档目录图标索引
                    {
                        iconindex = 5;
                        indent += 5;
                    }

                    // Same icon placement as the first branch: the icon's left edge sits at the
                    // item's left bound plus the indent.
                    imageList1.Draw(e.Graphics, rc.Left + indent, rc.Top, iconindex);
                    SizeF _size = e.Graphics.MeasureString(str, fn);
                    if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                    {
                        e.Graphics.FillRectangle(Brushes.Blue, rc.Left + (sz.Width + 3) + indent, rc.Top, (int)_size.Width, (int)_size.Height);
                        e.Graphics.DrawString(str, fn, Brushes.White, (rc.Left + (sz.Width + 3) + indent), rc.Top);
                    }
                    else
                    {
                        e.Graphics.FillRectangle(Brushes.White, rc.Left + (sz.Width + 3) + indent, rc.Top, (int)_size.Width, (int)_size.Height);
                        e.Graphics.DrawString(str, fn, Brushes.Black, (rc.Left + (sz.Width + 3) + indent), rc.Top);
                    }
                    e.DrawFocusRectangle();
                }

            }


        }


        //计算机窗口》下拉文件列表》选择目录
        private void comboList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // In DropDown style the combo text can hold any string. FilesView_DoubleClick and
            // LocalBackward rely on this when they set comboList.Text to a folder path.
            comboList.DropDownStyle = ComboBoxStyle.DropDown;
            try
            {
                // Element 1 of the selected entry is its path or the ComputerPath marker.
                string path = ((string[])comboList.SelectedItem)[1];
                if (FillLocalThread != null)
                {
                    // The previous fill must end before the list is cleared or refilled.
                    // The fill hands its rows to this thread through Invoke, so messages go on meanwhile.
                    while (FillLocalThread.IsAlive) Application.DoEvents();
                    Thread.Sleep(200); //等待线程运行结束 
                }
                // The drive view is built directly on the UI thread, without the busy state or the
                // wait panel. It has one column as wide as panelFriend, and each row's Tag is the
                // drive root, such as D:\, which FilesView_DoubleClick opens as a folder.
                if (path == "ComputerPath")   //选择的是"所有盘符"特殊目录
                {
                    FilesView.Clear();
                    FilesView.View = View.Details;

                    FilesView.Columns.Add(pResource.GetString("disk", Thread.CurrentThread.CurrentCulture), panelFriend.Width);
                    DriveInfo[] arrDir = DriveInfo.GetDrives();
                    if (arrDir.Length > 0)
                    {
                        for (int i = 0; i < arrDir.Length; i++)
                        {
                            //利用 ListViewItem 类生成树列表节点   Tag属性为该节点的完整目录名 
                            ListViewItem itemNew;
                            if (arrDir[i].DriveType == DriveType.Removable)
                            {
                                itemNew = new ListViewItem();
                                itemNew.Text = pResource.GetString("movedisk", Thread.CurrentThread.CurrentCulture) + arrDir[i].Name;
                                // Drive icons are looked up by the key texts "movedisk" and "disk"
                                // rather than by a path.
                                itemNew.ImageIndex = GetIconKey("movedisk");
                                itemNew.Tag = arrDir[i].Name;
                                FilesView.Items.Add(itemNew);
                            }
                            else if (arrDir[i].DriveType == DriveType.Fixed)
                            {
                                itemNew = new ListViewItem();
                                itemNew.Text = pResource.GetString("disk", Thread.CurrentThread.CurrentCulture) + arrDir[i].Name;
                                itemNew.ImageIndex = GetIconKey("disk");
                                itemNew.Tag = arrDir[i].Name;
                                FilesView.Items.Add(itemNew);
                            }

                        }
                    }
                }
                else   //选择的是文件夹
                {
                    // Any other entry is filled on a new worker thread, after the wait above has
                    // ensured the previous fill has ended.
                    FillLocalThread = new Thread(new ParameterizedThreadStart(ThreadFillFilesView));

                    FillLocalThread.Start(path);
                    // Only paths without a colon are pushed. A drive root such as D:\ or a folder
                    // such as C:\Data is therefore not added to the history.
                    if (!path.Contains(":"))
                    {
                        CurPath.Add(path);
                    }
                }

                //赋值给按钮文本
                textBoxOnLocal.Text = ((string[])(comboList.SelectedItem))[0];
                // Focus returns to the list so that Backspace, handled in FilesView_KeyPress,
                // works immediately.
                FilesView.Focus();
            }

            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        #region//^_^后退^_^
        /// <summary>
        /// Goes back one step in the local list. At the desktop, matched by its localized name or
        /// full path, it only shows the toptip message. With two or more history entries it refills
        /// the second-to-last one and pops the last; for CurPath [A, B] it shows A and leaves [A].
        /// With one entry or none, it empties the history and goes to the computer view, and if the
        /// view is already there it goes to the desktop folder.
        /// </summary>
        private void LocalBackward()
        {
            try
            {

                DirectoryInfo dirInfo = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
                if (!(comboList.Text == pResource.GetString("desktop", Thread.CurrentThread.CurrentCulture)
                    || comboList.Text == dirInfo.FullName))
                {
                    if (CurPath.Count > 1)
                    {
                        if (FillLocalThread != null)
                        {
                            // The fill hands its rows to this thread through Invoke, so messages go on meanwhile.
                            while (FillLocalThread.IsAlive) Application.DoEvents();
                            Thread.Sleep(200); //等待线程运行结束             
                        }
                        // The target is read before the pop. The pop follows the start of the
                        // fill, so the last entry is removed only after the fill has started
                        // without an exception.
                        string fullPath = CurPath[CurPath.Count - 2];
                        comboList.Text = fullPath;
                        textBoxOnLocal.Text = fullPath;
                        FillLocalThread = new Thread(new ParameterizedThreadStart(ThreadFillFilesView));
                        FillLocalThread.Start(fullPath);
                        CurPath.RemoveAt(CurPath.Count - 1);
                    }
                    else                                            //返回到上一个目录
                    {
                        if (CurPath.Count == 1)
                        {
                            // The last entry is dropped, so the history is empty before the view
                            // moves to the computer level.
                            CurPath.RemoveAt(CurPath.Count - 1);
                        }
                        if (comboList.Text != pResource.GetString("computer", Thread.CurrentThread.CurrentCulture))
                        {
                            // After GetDisk, the combo and path box show the computer name, so the
                            // next back step takes the else branch below and reaches the desktop.
                            GetDisk();
                            comboList.Text = pResource.GetString("computer", Thread.CurrentThread.CurrentCulture);
                            textBoxOnLocal.Text = pResource.GetString("computer", Thread.CurrentThread.CurrentCulture);
                        }
                        else
                        {
                            if (FillLocalThread != null)
                            {
                                // The fill hands its rows to this thread through Invoke, so messages go on meanwhile.
                                while (FillLocalThread.IsAlive) Application.DoEvents();
                                Thread.Sleep(200); //等待线程运行结束             
                            }

                            string fullPath = dirInfo.FullName;
                            FillLocalThread = new Thread(new ParameterizedThreadStart(ThreadFillFilesView));
                            FillLocalThread.Start(fullPath);
                            comboList.Text = dirInfo.Name;
                            textBoxOnLocal.Text = dirInfo.Name;
                        }
                    }
                }
                else
                {
                    // This message is the only action at the desktop level; the history and the
                    // list are left unchanged.
                    MessageBox.Show(pResource.GetString("toptip", Thread.CurrentThread.CurrentCulture));
                }
                FilesView.Focus();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }
        private void FilesView_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Keys.Back converts to the backspace character, so pressing Backspace while the list
            // has focus goes back one folder.
            if (e.KeyChar == Convert.ToChar(Keys.Back))
            {
                LocalBackward();
            }
        }
        #endregion

        /// <summary>
        /// 获取回收站目录
        /// </summary>
        /// <returns></returns>
        private List<string> GetRecly()
        {
            // Collects the names, not full paths, of root folders on each fixed drive that match
            // *recycle* and have both the Hidden and System flags. Folders on different drives
            // with the same name are added once per drive. A drive whose root cannot be listed
            // makes the method throw.
            var listPath = new List<string>();

            DriveInfo[] drivers = DriveInfo.GetDrives();
            //读出每个盘符的目录放回listPath
            foreach (DriveInfo d in drivers)
            {
                if (d.DriveType == DriveType.Fixed)
                {
                    DirectoryInfo[] directorys = d.RootDirectory.GetDirectories("*recycle*");
                    foreach (DirectoryInfo di in directorys)
                    {
                        if ((di.Attributes & FileAttributes.Directory) == FileAttributes.Directory
                           && (di.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden
                           && (di.Attributes & FileAttributes.System) == FileAttributes.System)
                        {
                            listPath.Add(di.Name);
                        }
                    }
                }


            }
            return listPath;
        }

        /// <summary>
        /// 获取网上邻居目录
        /// </summary>
        /// <returns></returns>
        private List<string> GetWebNab()
        {
            List<string> listPath = new List<string>();
            // Adds the Name of each child entry under the WinNT: provider root, in enumeration
            // order.
            DirectoryEntry AD = new DirectoryEntry("WinNT:");
            foreach (DirectoryEntry serverEntry in AD.Children)
            {
                listPath.Add(serverEntry.Name);
            }
            return listPath;
        }



    }
}
