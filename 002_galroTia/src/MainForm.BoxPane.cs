/*
 * Drives the pane that lists a box's folders over WebDAV and feeds the upload queue. Navigation
 * state lives in WebdavCurrentHref and is mirrored into ComboNetList, toolStripComboBox2 and
 * textBoxOnNet; paths are converted between href and box form by swapping
 * ProgramDefine.WebdavRootpath and ProgramDefine.WebdavBoxRealPath. Folder listings load off the
 * UI thread by queuing ThreadFillNetFilesView with an href, while FillNet or FillNetForSHE rebuild
 * the breadcrumb table netdesklist that the owner-drawn combo shows. Pasting, whether from a drop
 * or from the toolbar, splits a '|' separated list of local files into FileCopy jobs kept in
 * CopyList and CopyListHistory, shows a row for each job, and starts the transfer worker while
 * BoxTranthreadtimeUP is zero.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Resources;
using System.Globalization;
using System.Diagnostics;



namespace galroTia
{
    /// <summary>
    /// 主界面
    /// </summary>
    public partial class MainForm : Form
    {
        #region UI事件
        /// <summary>
        /// One handler serves drops on both lists and tells them apart by sender: the cabinet list
        /// gets WebDAV items to copy, and the share list gets local file paths to upload.
        /// </summary>
        private void View_DragDrop(object sender, DragEventArgs e)
        {
            // The dragged rows are read under the format name of a ListViewItem array, so the drag
            // source must have stored its data under that same key.
            ListViewItem[] selectedItems = (ListViewItem[])e.Data.GetData("System.Windows.Forms.ListViewItem()");
            #region 柜子处理              
            if (sender == this.FilesView)
            {
                // The list is cleared first so that the paste sees only the rows of this drop and
                // not items copied earlier.
                this.WebdavCopyList.Clear();
                for (int p = 0; p < selectedItems.Length; p++)
                {
                    this.WebdavCopyList.Add((Model.WebdavFileInfo)selectedItems[p].Tag);
                }
                // The drop reuses the toolbar paste handler, so dropping and pasting share one
                // code path.
                this.toolStripStick_Click(sender, e);
            }
            #endregion
            #region 共享目录处理
            else if (sender == this.NetFileList)
            {               
                string srcpaths = "";
                Clipboard.Clear();               
                for (int i = 0; i < selectedItems.Length; i++)
                {
                    // Folders are skipped, so only plain files get queued for upload. If the whole
                    // drop is folders, the clipboard stays empty.
                    if (Directory.Exists(selectedItems[i].Tag.ToString()))
                    {
                        continue;
                    }

                    // Tags are joined with '|': rows tagged C:\a.txt and C:\b.txt give
                    // "C:\a.txt|C:\b.txt", which is the format the share paste splits.
                    if (srcpaths == "")
                    {
                        srcpaths += selectedItems[i].Tag.ToString();
                    }
                    else
                    {
                        srcpaths += "|" + selectedItems[i].Tag.ToString();
                    }
                }
                if (srcpaths != "")
                {
                    Clipboard.SetText(srcpaths);
                }
                // The paste handler runs even when every dropped row was a folder and nothing was
                // collected.
                this.NettoolStripSrick_Click(sender, e);
            }
            #endregion

        }
        //click enter to fill
        private void ComboNetList_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter arrives as a carriage return in KeyPress, so this loads the pane when Enter is
            // pressed in the combo.
            if (e.KeyChar == '\r')
            {
                fLoad();
            }
        }

        /// <summary>
        /// Resets the pane to the box root. It builds a new breadcrumb table with the display, hide
        /// and level columns that FillNet and the draw handler read, and ListView.Clear drops both
        /// the rows and the columns before they are added again. The column widths are fractions of
        /// the list width: at 700 px they come to 233, 100 and 233.
        /// </summary>
        private void fLoad()
        {
            netdesklist = new DataTable();
            netdesklist.Columns.Add("display");
            netdesklist.Columns.Add("hide");
            netdesklist.Columns.Add("level");
            this.NetFileList.Clear();
            this.NetFileList.View = View.Details;
            this.NetFileList.Columns.Add(pResource.GetString("filename", CultureInfo.CurrentCulture), this.NetFileList.Width / 3, HorizontalAlignment.Left);
            this.NetFileList.Columns.Add(pResource.GetString("filesize", CultureInfo.CurrentCulture), this.NetFileList.Width / 7, HorizontalAlignment.Left);
            this.NetFileList.Columns.Add(pResource.GetString("createtime", CultureInfo.CurrentCulture), this.NetFileList.Width / 3, HorizontalAlignment.Left);
            string s = ComboNetList.Text.Trim();
            toolStripComboBox2.Text = this.ComboNetList.Text.Trim();
            // With no boxpath, only the headers and the mirrored combo text change, and the
            // connection flag is left as it was.
            if (boxpath != "")
            {
               this.DavConnectIP=ProgramDefine.WebdavRootpath;//电脑目录
                this.IsNetConn = true;
                s = ProgramDefine.WebdavBoxRealPath;
               // The breadcrumb is built from the box's real path, while the listing below uses
               // the root href, so the two views are fed in different path forms.
               FillNet(s);
                this.WebdavCurrentHref =DavConnectIP;
                // The listing loads on a pool thread, and ThreadFillNetFilesView receives the href
                // as its state object.
                ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadFillNetFilesView), DavConnectIP);
                this.ComboNetList.Text = s;
                this.textBoxOnNet.Text = s;
                toolStripComboBox2.Text = s;
            }
        }
        
        //进入下级目录
        private void NetFileList_DoubleClick(object sender, EventArgs e)
        {
            // A double-click with no selected row throws on SelectedItems[0]. That exception, like
            // any other here, is swallowed, so the click does nothing.
            try
            {

                Model.WebdavFileInfo davitem=(Model.WebdavFileInfo)NetFileList.SelectedItems[0].Tag;
                string itemname = NetFileList.SelectedItems[0].Name;
                
                // Only rows whose Name is "folder" open, and file rows are ignored.
                if (itemname == "folder")
                {
                    toolStripComboBox2.Text = davitem.Href;
                    this.WebdavCurrentHref = davitem.Href;
                    ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadFillNetFilesView), davitem.Href);
                    // The href is turned into a box path. If WebdavRootpath is "/dav" and the href
                    // is "/dav/docs/a", FillNet gets WebdavBoxRealPath + "\docs\a".
                    FillNet(ProgramDefine.WebdavBoxRealPath + davitem.Href.Replace(ProgramDefine.WebdavRootpath, "").Replace('/', '\\'));
                    ComboNetList.Text = davitem.Href;
                    this.textBoxOnNet.Text = ProgramDefine.WebdavBoxRealPath + davitem.Href.Replace(ProgramDefine.WebdavRootpath, "");
                    
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Starts a hidden cmd.exe, writes the command and then "exit" to its input, and returns at
        /// once without waiting for the process or reading its output.
        /// </summary>
        private void ExecCmd(string cmdtext)
        {
            Process myProcess = new Process();
            myProcess.StartInfo.FileName = "cmd.exe";
            myProcess.StartInfo.UseShellExecute = false;
            myProcess.StartInfo.RedirectStandardInput = true;
            myProcess.StartInfo.RedirectStandardOutput = true;
            myProcess.StartInfo.RedirectStandardError = true;
            myProcess.StartInfo.CreateNoWindow = true;

            myProcess.Start();
            myProcess.StandardInput.WriteLine(cmdtext);
            myProcess.StandardInput.WriteLine("exit");
        }

        //选择不同的目录
        private void ComboNetList_SelectedIndexChanged(object sender, EventArgs e)
        {           
            // Choosing a breadcrumb row moves the list to that level. The last row is the current
            // folder, so choosing it changes nothing.
            if (ComboNetList.SelectedIndex > -1)
            {
                ComboNetList.DropDownStyle = ComboBoxStyle.DropDown;
                try
                {
                    string hidepath = ((System.Data.DataRowView)(this.ComboNetList.Items[this.ComboNetList.SelectedIndex]))["hide"].ToString();
                    if (this.ComboNetList.SelectedIndex != this.ComboNetList.Items.Count - 1)
                    {                                         
                        string[] strs = hidepath.Split('\\');
                        // A value without a backslash goes to the box disk root through
                        // initNetTop. Any other value becomes an href: BoxReal + "\docs\" is
                        // trimmed to BoxReal + "\docs", has BoxReal swapped for the root and its
                        // slashes flipped, and gives Root + "/docs".
                        if (strs.Length > 1)
                        {
                            // The breadcrumb target is a box path; the list wants its href.
                            this.WebdavCurrentHref = hidepath.TrimEnd('\\').Replace(ProgramDefine.WebdavBoxRealPath, ProgramDefine.WebdavRootpath).Replace('\\', '/');
                            ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadFillNetFilesView), this.WebdavCurrentHref);
                        }
                        else
                        {
                            initNetTop();
                        }
                        toolStripComboBox2.Text = hidepath;
                        // FillNet detaches this handler while it re-selects the last row, so
                        // rebuilding the breadcrumb here does not re-enter this method.
                        FillNet(hidepath);
                        this.textBoxOnNet.Text = hidepath;
                        ComboNetList.Text = hidepath;
                    }
                }
                catch (Exception)
                {
                }
            }
        }


        /// <summary>
        /// Draws each breadcrumb row with an icon from imageList1, and with text in the default
        /// font of a FontDialog, measured so the highlight fits the text exactly.
        /// </summary>
        private void ComboNetList_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle rec = e.Bounds;
            Size imageSize = imageList1.ImageSize;
            FontDialog pFont = new FontDialog();
            Font mFont = pFont.Font;

            // An Index of -1 means there is no item to draw, so nothing is painted.
            if ((e.Index >= 0))
            {
                string text = ((System.Data.DataRowView)(this.ComboNetList.Items[e.Index]))["display"].ToString();
                // The level column sets how far in the row is drawn, and it must parse as a 16-bit
                // integer.
                int level = Convert.ToInt16(((System.Data.DataRowView)(this.ComboNetList.Items[e.Index]))["level"].ToString());
                StringFormat sf = new StringFormat();
                sf.Alignment = StringAlignment.Near;

                // Both branches of this state check draw the row in the same way.
                if (e.State == (DrawItemState.NoAccelerator | DrawItemState.NoFocusRect))
                {
                    e.Graphics.FillRectangle(Brushes.Transparent, rec);
                    int nIndex = -1;
                    int left = 0;
                    // A row whose text contains the "weiP" resource string gets a fixed 10 px
                    // indent and image 7. Any other row is indented 10 px per level, so level 3
                    // starts its icon 30 px in.
                    if (text.Contains(pResource.GetString("weiP", CultureInfo.CurrentCulture)))
                    {
                        nIndex = 7; //网上邻居
                        left = left + 10;
                    }
                    else
                    {
                        nIndex = 5; //机器名+共享文件夹
                        left = left + 10 * level;
                    }
                    imageList1.Draw(e.Graphics, rec.Left + left, rec.Top, nIndex);

                    SizeF size = e.Graphics.MeasureString(text, mFont);

                    // The text starts after the icon plus a 3 px gap. A selected row is drawn
                    // white on blue and any other row black on white.
                    if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                    {
                        e.Graphics.FillRectangle(Brushes.Blue, rec.Left + imageSize.Width + 3 + left, rec.Top, (int)size.Width, (int)size.Height);
                        e.Graphics.DrawString(text, mFont, Brushes.White, rec.Left + imageSize.Width + 3 + left, rec.Top);
                    }
                    else
                    {
                        e.Graphics.FillRectangle(Brushes.White, rec.Left + imageSize.Width + 3 + left, rec.Top, (int)size.Width, (int)size.Height);
                        e.Graphics.DrawString(text, mFont, Brushes.Black, rec.Left + imageSize.Width + 3 + left, rec.Top);
                    }
                    e.DrawFocusRectangle();
                }
                else
                {
                    e.Graphics.FillRectangle(Brushes.Transparent, rec);
                    int nIndex = -1;

                    int left = 0;
                    if (text.Contains(pResource.GetString("weiP", CultureInfo.CurrentCulture)))
                    {
                        nIndex = 7; //网上邻居
                        left = left + 10;
                    }
                    else
                    {
                        nIndex = 5; //机器名+共享文件夹
                        left = left + 10 * level;
                    }
                    imageList1.Draw(e.Graphics, rec.Left + left, rec.Top, nIndex);
                    SizeF size = e.Graphics.MeasureString(text, mFont);
                    if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                    {
                        e.Graphics.FillRectangle(Brushes.Blue, rec.Left + imageSize.Width + 3 + left, rec.Top, (int)size.Width, (int)size.Height);
                        e.Graphics.DrawString(text, mFont, Brushes.White, rec.Left + imageSize.Width + 3 + left, rec.Top);
                    }
                    else
                    {
                        e.Graphics.FillRectangle(Brushes.White, rec.Left + imageSize.Width + 3 + left, rec.Top, (int)size.Width, (int)size.Height);
                        e.Graphics.DrawString(text, mFont, Brushes.Black, rec.Left + imageSize.Width + 3 + left, rec.Top);
                    }
                    e.DrawFocusRectangle();
                }
            }
        }

        /// <summary>
        /// 添加共享目录
        /// </summary>
        /// <param name="ppath"></param>
        private void FillNetForSHE(string ppath)
        {
            // Builds the breadcrumb for a local drive path; the levels are the segment indexes.
            // Row 0 always shows boxdisk, whatever the drive segment is. "D:\a\b" gives (boxdisk,
            // boxdisk, 0), ("a", "D:\a\", 1) and ("b", "D:\a\b", 2).
            if (ppath != "")
            {
                netdesklist.Clear();
                string[] strs = ppath.Split('\\');
               // A path with no backslash empties the table and leaves the combo's binding and
               // selection as they were.
               if (strs.Length > 1)
                {
                    for (int i = 0; i < strs.Length; i++)
                    {
                        //盘符
                        if (i == 0)
                        {
                            string temppath = boxdisk;

                            netdesklist.Rows.Add(temppath, temppath, i);
                        }
                        else
                        {
                            // The hidden value of a middle row is the path up to that segment's
                            // closing backslash. GetNcharindex finds that backslash as occurrence
                            // i+1.
                            if (i < strs.Length - 1)
                            {
                                int ncharindex = GetNcharindex(ppath, '\\', i + 1);
                                netdesklist.Rows.Add(strs[i], ppath.Remove(ncharindex) + "\\", i);
                            }
                            else
                            {
                                // A trailing backslash leaves an empty last segment, and no row is
                                // added for it.
                                if (strs[i] != "")
                                {

                                    netdesklist.Rows.Add(strs[i], ppath, i);
                                }
                            }
                        }
                    }
                    ComboNetList.DataSource = this.netdesklist;
                    ComboNetList.DisplayMember = "display";
                    ComboNetList.ValueMember = "hide";
                    // The handler is detached while the last row is selected, so selecting it from
                    // code does not start a navigation.
                    this.ComboNetList.SelectedIndexChanged -= new System.EventHandler(this.ComboNetList_SelectedIndexChanged);
                    ComboNetList.SelectedIndex = ComboNetList.Items.Count - 1;
                    this.ComboNetList.SelectedIndexChanged += new System.EventHandler(this.ComboNetList_SelectedIndexChanged);
                }
            }
        }

        private void FillNet(string ppath)
        {
            // Works like FillNetForSHE, but only segments from index 3 onward become rows, and the
            // first row joins segments 2 and 3 behind a leading double backslash at level 2. For
            // "\\srv\box\docs\x" the rows are "\\srv\box" (2), ("docs", "\\srv\box\docs\", 3) and
            // ("x", the full path, 4).
            if (ppath != "")
            {
                netdesklist.Clear();
                string[] strs = ppath.Split('\\');
               // Paths of three or fewer segments only empty the table.
               if (strs.Length>3)
                {
                    for (int i = 3; i < strs.Length; i++)
                    {
                        //网上邻居和计算机名
                        if (i == 3)
                        {
                            string temppath = "\\\\" + strs[i - 1] + "\\" + strs[i];

                            netdesklist.Rows.Add(temppath, temppath, i - 1);
                        }
                        else
                        {
                            if (i < strs.Length - 1)
                            {
                                int ncharindex = GetNcharindex(ppath, '\\', i + 1);
                                netdesklist.Rows.Add(strs[i], ppath.Remove(ncharindex) + "\\", i - 1);
                            }
                            else
                            {
                                if (strs[i] != "")
                                {

                                    netdesklist.Rows.Add(strs[i], ppath, i - 1);
                                }
                            }
                        }
                    }
                    ComboNetList.DataSource = this.netdesklist;
                    ComboNetList.DisplayMember = "display";
                    ComboNetList.ValueMember = "hide";
                    this.ComboNetList.SelectedIndexChanged -= new System.EventHandler(this.ComboNetList_SelectedIndexChanged);
                    ComboNetList.SelectedIndex = ComboNetList.Items.Count - 1;
                    this.ComboNetList.SelectedIndexChanged += new System.EventHandler(this.ComboNetList_SelectedIndexChanged);
                }
            }
        }

        /// <summary>
        /// 获得某字符串第几个字符的位置
        /// </summary>
        /// <param name="sourcestring"></param>
        /// <param name="findchar"></param>
        /// <param name="ntime"></param>
        /// <returns></returns>
        private int GetNcharindex(string sourcestring, char findchar, int ntime)
        {
            // Returns the index of the ntime-th occurrence of findchar. It returns 0 when there
            // are fewer occurrences than that. In "a\b\c", ntime 2 gives 3 and ntime 3 gives 0.
            int index = 0;
            int ncount = 0;
            foreach (char item in sourcestring)
            {
                if (item == findchar)
                {
                    ncount++;
                }
            }
            if (ntime > ncount)
            {
                return 0;
            }
            else
            {
                // Each pass lands on the next occurrence: the first IndexOf re-finds the current
                // one, and the second moves past it.
                for (int i = 1; i <= ncount; i++)
                {
                    index = sourcestring.IndexOf(findchar, index);

                    if (i == ntime)
                    {
                        break;
                    }
                    else
                    {
                        index = sourcestring.IndexOf(findchar, index + 1);
                    }
                }
            }

            return index;
        }

        private void ReflashCombo()
        {
            this.ComboNetList.Refresh();
        }

        /// <summary>
        /// 返回上级目录
        /// </summary>
        /// <returns></returns>
        private string getTopPath(string sourcepath)
        {
            // Cuts off the last segment, so "D:\a\b" becomes "D:\a". A path without a backslash
            // makes LastIndexOf return -1, and Remove then throws ArgumentOutOfRangeException.
            int indexoftopone = sourcepath.LastIndexOf('\\');
            string temppath = sourcepath.Remove(indexoftopone);
            return temppath;
        }

        /// <summary>
        /// 返回层次及上级层次
        /// </summary>
        /// <returns></returns>
        private int getNetTop(string sourcepath)
        {
            // Counts the segments: "\\srv\box" splits into "", "", "srv" and "box", which gives 4.
            int ntop = sourcepath.Split('\\').Length;
            return ntop;
        }
        private int Getlevel(string sourcepath)
        {
            // The level is the segment count minus one, but never below 1: "a\b\c" gives 2, and
            // "a" or "a\b" give 1.
            int nTopLevel = 1;
            if (sourcepath.Split('\\').Length > 2)
            {
                nTopLevel = 1 + sourcepath.Split('\\').Length - 2;
            }
            return nTopLevel;
        }
        #endregion

        #region 共享目录操作
        /// <summary>
        /// 当前单击返回按钮
        /// </summary>
        private void NetBackward()
        {
            // Goes up one folder only when Ping(boxpath) succeeds. If the last '/' of the current
            // href lies past index 6, the href is cut there, so "R/docs/a" becomes "R/docs".
            // Otherwise the pane is reset by fLoad.
            if (Ping(boxpath))
            {
                try
                {
                    if (this.WebdavCurrentHref.LastIndexOf("/") > 6)
                    {
                        this.WebdavCurrentHref = this.WebdavCurrentHref.Substring(0, this.WebdavCurrentHref.LastIndexOf("/"));
                        string temphref = this.WebdavCurrentHref.Replace(ProgramDefine.WebdavRootpath, "");
                        // The handler is detached while the combo text is set, so the combo does
                        // not start a second navigation.
                        this.ComboNetList.SelectedIndexChanged -= new System.EventHandler(this.ComboNetList_SelectedIndexChanged);
                        this.toolStripComboBox2.Text =temphref;
                        ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadFillNetFilesView), this.WebdavCurrentHref);
                        this.ComboNetList.Text =temphref;
                        this.textBoxOnNet.Text = ProgramDefine.WebdavBoxRealPath + temphref;
                        this.ComboNetList.SelectedIndexChanged += new System.EventHandler(this.ComboNetList_SelectedIndexChanged);
                    }
                    else
                    {
                        fLoad();
                    }
                }
                catch (Exception)
                {
                }
            }
            else
            {
                // When the box cannot be reached, the list is emptied and the status label reports
                // the connection error.
                NetFileList.Clear();
                this.labStatus.Text = pResource.GetString("connecterror", CultureInfo.CurrentCulture);
            }
        }

        //回退列表
        private void NetFileList_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Backspace arrives as the '\b' character, which is the value of Keys.Back converted
            // to a char.
            if (e.KeyChar == Convert.ToChar(Keys.Back))
            {
                NetBackward();
            }
        }

        //回退列表
        private void PBNetBack_Click(object sender, EventArgs e)
        {
            #region 图片处理
            // The back button shows its pressed image and then takes the same path as Backspace.
            this.PBNetBack.Image = imageResource.GetObject("icon_back_p") as Bitmap;
            #endregion

            this.NetBackward();
        }


        //刷新列表
        private void PBNetFalsh_Click(object sender, EventArgs e)
        {
            #region 图片处理

            // Refresh is gated by the same Ping check as going back.
            if (Ping(boxpath))
            {
                FlashNet();
            }
            else
            {
                NetFileList.Clear();
                this.labStatus.Text = pResource.GetString("connecterror", CultureInfo.CurrentCulture);
            }
            #endregion


        }
        /// <summary>
        /// Can be called from a worker thread. Off the UI thread it runs the delegate it was given
        /// through Invoke, which blocks until that delegate finishes. On the UI thread it calls
        /// FlashNet directly and ignores the delegate.
        /// </summary>
        public void HandleFlashMethod(FlashMethod temp)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(temp);
            }
            else
            {
                FlashNet();
            }
        }
        /// <summary>
        /// Reloads the current href with the same depth rule as NetBackward: a deep href is
        /// re-listed, and a shallow one resets the pane through fLoad. The refresh icon is set to
        /// pressed and back to normal within this one call.
        /// </summary>
        private void FlashNet()
        {
            PBNetFalsh.Image = imageResource.GetObject("icon_refresh_p") as Bitmap;

            if (this.WebdavCurrentHref.LastIndexOf("/")>6)
            {
                string temphref = this.WebdavCurrentHref.Replace(ProgramDefine.WebdavRootpath, "");
                    this.toolStripComboBox2.Text = temphref;
                    ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadFillNetFilesView), this.WebdavCurrentHref);
                    this.ComboNetList.Text = temphref;
                    this.textBoxOnNet.Text = ProgramDefine.WebdavBoxRealPath + temphref;

                
             
            }
            else
            {
                fLoad();
            }
            this.PBNetFalsh.Image = imageResource.GetObject("icon_refresh_n") as Bitmap;
        }
       
        private void initNetTop()
        {
            // The box disk path itself is queued as the listing target, not an href built from it.
            string temppath = boxdisk;
            ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadFillNetFilesView), temppath);
            this.toolStripComboBox2.Text = temppath;
            this.ComboNetList.Text = temppath;
            this.textBoxOnNet.Text = temppath;
        }
        private void NetFileList_MouseDown(object sender, MouseEventArgs e)
        {
            // Mono begins a label edit on a click on a selected row; a cancelled one ends the
            // program, so editing is on only from Rename/New folder until the next click.
            NetFileList.LabelEdit = false;

            // On right-click, Rename is enabled only when exactly one row is selected. With no
            // selection the menu item keeps its last state.
            if (e.Button == MouseButtons.Right)
            {
                if (this.NetFileList.SelectedItems.Count > 0)
                {
                    if (NetFileList.SelectedItems.Count == 1)
                    {

                        this.NettoolStripRename.Enabled = true;

                    }
                    else
                    {
                        this.NettoolStripRename.Enabled = false;

                    }
                }
            }
        }
        private void NettoolStripRename_Click(object sender, EventArgs e)
        {
            try
            {
                // Renaming needs an open connection and exactly one selected row.
                if (IsNetConn)
                {
                    if (NetFileList.SelectedIndices.Count == 1)
                    {
                        // The row's Tag text is treated as a path. When its grandparent is null
                        // the row sits directly under a root, so "D:\a" is refused with
                        // shareUnname while "D:\a\b" may be renamed.
                        string temppath = NetFileList.SelectedItems[0].Tag.ToString();
                        DirectoryInfo df = new DirectoryInfo(temppath);
                        if (df.Parent.Parent != null)
                        {
                            int cindex = NetFileList.SelectedIndices[0];
                            labelEditStart = DateTime.Now;
                            // Editing is switched on only here, and the next mouse-down switches
                            // it off again.
                            NetFileList.LabelEdit = true;
                            NetFileList.Items[cindex].BeginEdit();
                        }
                        else
                        {
                            MessageBox.Show(pResource.GetString("shareUnname", CultureInfo.CurrentCulture), pResource.GetString("warningtip", CultureInfo.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                    }
                    else
                    {
                        MessageBox.Show(pResource.GetString("selecttip", CultureInfo.CurrentCulture), pResource.GetString("warningtip", CultureInfo.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                else
                {
                    MessageBox.Show(pResource.GetString("connfirst", CultureInfo.CurrentCulture), pResource.GetString("warningtip", CultureInfo.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, pResource.GetString("warningtip", CultureInfo.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
        }


        private void NetFileList_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            try
            {
                // A null Label means the text was not changed. Such edits are dropped, except on a
                // row whose text starts with the localized new-folder name: that row keeps its
                // current text as the name, so a new folder is still created.
                string createString = pResource.GetString("newfolder", CultureInfo.CurrentCulture);
                if (e.Label == null && !NetFileList.Items[e.Item].Text.StartsWith(createString))
                    return ;
                //'粗体字表示标签名称不能与同级文件夹重名,不能有回车符等

                string newName = e.Label ?? NetFileList.Items[e.Item].Text;


                // A name is rejected when another row already shows it or when
                // ContainsSpecialSymbols flags it.
                bool ok = true;
                foreach (ListViewItem lvi in NetFileList.Items)
                    if (lvi.Text == newName && lvi != NetFileList.Items[e.Item])
                        ok = false;
                ok &= !ContainsSpecialSymbols(newName);

                if (ok)
                {
                    ListViewItem item = NetFileList.Items[e.Item];
                    // A row without a Tag is a new folder. The folder is created under the current
                    // href, and a WebdavFileInfo describing it becomes the row's Tag.
                    if (item.Tag == null)
                    {
                        Model.WebdavFileInfo fileinfo = new Model.WebdavFileInfo();
                        fileinfo.Href = this.WebdavCurrentHref + newName;
                        fileinfo.DisplayName = newName;
                        fileinfo.Size = 0;
                        fileinfo.CreateDate = DateTime.Now;
                        fileinfo.IsDir = true;
                        this.webdavInterface.CreateFolder(this.WebdavCurrentHref, newName);
                        item.Tag = fileinfo;
                    }
                    else
                        if (newName != item.Text)
                        {
                            Model.WebdavFileInfo tfileinfo = (Model.WebdavFileInfo)item.Tag;
                            if (tfileinfo.IsDir)
                            {
                                this.webdavInterface.RenameItem(tfileinfo.Href + "/", this.WebdavCurrentHref + "/" + newName + "/");
                            }
                            else
                            {
                                this.webdavInterface.RenameItem(tfileinfo.Href , this.WebdavCurrentHref + "/" + newName);
                            }
                        }
                    // The edit is cancelled so the control does not write the typed label into the
                    // row itself, and OneFillNet runs next.
                    e.CancelEdit = true;

                OneFillNet();
                }
                else
                {
                    MessageBox.Show(pResource.GetString("renameerror", CultureInfo.CurrentCulture), pResource.GetString("warningtip", CultureInfo.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // After a rejected name, editing starts again on the same row so the user can
                    // correct it.
                    e.CancelEdit = true;
                    NetFileList.Items[e.Item].BeginEdit();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, pResource.GetString("warningtip", CultureInfo.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
        }

        internal static bool ContainsSpecialSymbols(string newName)
        {
            // Flags names that end in '.' or ' ', names that are empty, and names that contain any
            // character the platform lists as invalid in a file name. "a." and "" are flagged, and
            // "report" passes. The invalid set comes from Path.GetInvalidFileNameChars, so it
            // differs between operating systems.
            if (newName.EndsWith(".") || newName.EndsWith(" "))
                return true;
            else
                if (String.IsNullOrEmpty(newName))
                    return true;
                else
                {
                    // 在windws中，不能用来字符是 \/:*？"<>|以及换行符
                    char[] invalidFileNameChars = Path.GetInvalidFileNameChars();


                    foreach (char c in invalidFileNameChars)
                        if (newName.Contains(c.ToString()))
                            return true;

                    return false;
                }
        }

        private void NettoolStripCopy_Click(object sender, EventArgs e)
        {
            try
            {
                if (IsNetConn)
                {
                    if (NetFileList.SelectedIndices.Count > 0)
                    {

                        // The selected rows' items are appended to WebdavCopyList. Unlike a drop,
                        // earlier entries are kept.
                        for (int i = 0; i < NetFileList.SelectedItems.Count; i++)
                        {                            
                            this.WebdavCopyList.Add((Model.WebdavFileInfo)NetFileList.SelectedItems[i].Tag);                            
                        
                        }
                    }
                    else
                    {
                        MessageBox.Show(pResource.GetString("selecttip", CultureInfo.CurrentCulture), pResource.GetString("warningtip", CultureInfo.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                else
                {
                    MessageBox.Show(pResource.GetString("connfirst", CultureInfo.CurrentCulture), pResource.GetString("warningtip", CultureInfo.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, pResource.GetString("warningtip", CultureInfo.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
        }

        /// <summary>
        /// share粘贴按钮
        /// </summary>
        private void NettoolStripSrick_Click(object sender, EventArgs e)
        {
            // The checks run in order: connected, a current href is set, there is paste text, and
            // the current href is not refused by CheckWebdavTopHref. Each failure shows its own
            // warning and returns before any job is made.
            bool bsrcmissing = false;
            if (!this.IsNetConn)
            {
                MessageBox.Show(pResource.GetString("connfirst", CultureInfo.CurrentCulture), pResource.GetString("warningtip", CultureInfo.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            else if (WebdavCurrentHref == "")
            {
                MessageBox.Show(pResource.GetString("choicenet", CultureInfo.CurrentCulture), pResource.GetString("warningtip", CultureInfo.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (returnStickStr() == "")
            {
                MessageBox.Show(pResource.GetString("copyfirsttip", CultureInfo.CurrentCulture), pResource.GetString("warningtip", CultureInfo.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            string[] strlist = new string[2];
            strlist[0] = WebdavCurrentHref;
            strlist[1] = returnStickStr();

            if (CheckWebdavTopHref(WebdavCurrentHref))
            {
                MessageBox.Show(pResource.GetString("cantstick", CultureInfo.CurrentCulture), pResource.GetString("warningtip", CultureInfo.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (strlist[1].Split('|').Length > 0)
            {
                string[] temppath = strlist[1].Split('|');

                if (temppath.Length > 0)
                {
                    // A paste with more paths than MaxBoxTranCount is refused as a whole: with a
                    // limit of 5, six paths give the trantopcount warning followed by 5.
                    if (temppath.Length <= this.MaxBoxTranCount)
                    {
                        for (int i = 0; i < temppath.Length; i++)
                        {
                            FileInfo fl = new FileInfo(temppath[i]);
                            string topfilePath = fl.FullName.Replace(fl.Name, "");
                            // A missing source file sets the flag and is skipped. Files that exist
                            // are added to CopyList, and taken out again below when the paste is
                            // refused.
                            if (!fl.Exists)
                            {
                                bsrcmissing = true;                               
                                continue;
                            }
                            else
                            {
                                Common.FileCopy fCopy = new Common.FileCopy();
                                fCopy.TranType = "send";
                                // Each new job starts in the DONE_WAITING state as a send job, so
                                // the filters below can find it until it gets a row.
                                fCopy.boxTranStatus = DONE_WAITING;
                                fCopy.SrcFile = fl.FullName;
                                //dstfile
                                if (strlist[0].Substring(strlist[0].Length - 1, 1) != "/")
                                {
                                    fCopy.DstFile = strlist[0] + "/" + fl.Name;
                                }
                                else
                                {
                                    fCopy.DstFile = strlist[0] + fl.Name;
                                }
                                fCopy.Filename = fl.Name;
                                fCopy.Size = fl.Length;
                                CopyList.Add(fCopy);
                                
                                this.CopyListHistory.Add(fCopy);
                            }
                        }

                        if (bsrcmissing)
                        {
                            // The paste is refused as a whole, so nothing of it stays queued.
                            CopyList.RemoveAll(t => t.TranType.Equals("send") && !t.AddToListView);
                            CopyListHistory.RemoveAll(t => t.TranType.Equals("send") && !t.AddToListView);
                            MessageBox.Show(pResource.GetString("copyfirsttip", CultureInfo.CurrentCulture), pResource.GetString("warningtip", CultureInfo.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;
                        }
                        else
                        {
                            // Only waiting send jobs without a row get one here.
                            // AddItemToNetListView marks them, so repeated pastes do not show a
                            // job twice.
                            foreach (Common.FileCopy fp in CopyList.FindAll(t => t.boxTranStatus.Equals(DONE_WAITING) && t.TranType.Equals("send") && !t.AddToListView))
                            {
                                AddItemToNetListView(fp, fp.SrcFile, fp.DstFile);
                            }

                            // The transfer worker is queued only while BoxTranthreadtimeUP is
                            // zero. It is then counted up, so later pastes only add jobs to
                            // CopyList.
                            if ((from a in CopyList where a.TranType.Equals("send") select a).ToList().Count > 0)
                            {
                                if (BoxTranthreadtimeUP == 0)
                                {
                                    //清除文件复制和粘贴使用的剪切板
                                    Clipboard.Clear();
                                    //这个就是传输实现主体start here
                                    ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadForTranBox), "net");
                                    BoxTranthreadtimeUP++;
                                }
                            }
                        }

                    }
                    else
                    {
                        string tipstr = pResource.GetString("trantopcount", CultureInfo.CurrentCulture) + MaxBoxTranCount.ToString();
                        MessageBox.Show(tipstr, pResource.GetString("warningtip", CultureInfo.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                else
                {
                    string tipstr = pResource.GetString("selectfiletip", CultureInfo.CurrentCulture);
                    MessageBox.Show(tipstr, pResource.GetString("warningtip", CultureInfo.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }
        private void AddItemToNetListView(Common.FileCopy copy, string srcPath, string dstPath)
        {
            // Builds the upload row for a job. Text is left blank, and the subitems hold the name,
            // size, three blank columns, the upload status, the source path and the target folder.
            // The Tag holds the destination href as a string rather than a WebdavFileInfo.
            FileInfo f = new FileInfo(srcPath);

            ListViewItem item = new ListViewItem();
            item.Text = "";
            item.ImageIndex = 0;

            item.Tag = dstPath;   // 复制粘贴是需要的！
            item.SubItems.Add(f.Name);
            item.SubItems.Add(Common.PublicCommon.CountSize(f.Length));
            item.SubItems.Add("");
            item.SubItems.Add("");
            item.SubItems.Add("");
            item.SubItems.Add(pResource.GetString("uptip", CultureInfo.CurrentCulture));
            item.BackColor = this.uploadColor;
            // For a destination "/dav/docs/a.txt", the five characters of "a.txt" are cut off,
            // leaving "/dav/docs/" before the root is mapped to the box path.
            item.SubItems.Add(f.FullName);//源路径
            // The target folder column cuts the file name off the end of the destination and maps
            // the WebDAV root to the box's real path.
            item.SubItems.Add(dstPath.Remove(dstPath.Length - f.Name.Length).Replace(ProgramDefine.WebdavRootpath, ProgramDefine.WebdavBoxRealPath));
            item.ImageIndex = GetIconKey("folder");


            // The job keeps a reference to its row, and AddToListView marks it as shown for the
            // filters in the paste handler.
            copy.tListitem = item;
            copy.AddToListView = true;

            // The row is handed to waitingListAddmehod together with the AddList delegate rather
            // than being added to a list directly here.
            waitingListAddmehod(new waitingListAdd(AddList), item);
        }
        #endregion


    }
}
