/*
 * Shows the local disks and folders in FilesView and lets the user rename, create, delete, copy
 * and paste entries there. It also queues WebDAV downloads and holds a few socket, send and drag
 * helpers. A row's Tag holds its full path, and handlers read that path back. The drive list is
 * built on the UI thread. Other folders are refilled by ThreadFillFilesView on a FillLocalThread,
 * and refresh and delete wait for a running fill before starting another. Paste turns the
 * WebdavCopyList entries into "get" FileCopy records in CopyList, adds a waiting row for each, and
 * queues one ThreadForTranBox worker while BoxTranthreadtimeDOWN is zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using ITHit.WebDAV.Client;
using ITHit.WebDAV.Client.Exceptions;

using ListViewEmbeddedControls;
using galroTia.Common;
using galroTia.Model;
using System.Net.Sockets;
using System.Net;
using System.Data;
using log4net;

using System.DirectoryServices;
using System.Net.NetworkInformation;
using System.Resources;



namespace galroTia
{
    public partial class MainForm : Form
    {
        #region 全局函数
                
        /* Local Disk files View */
        #region local
        //得到本机磁盘
        private void GetDisk()
        {
            // Clear removes the columns as well as the items, so the single column is added again
            // on every call; here its width is the full list width.
            FilesView.Clear();
            FilesView.View = View.Details;
            FilesView.Columns.Add(pResource.GetString("disk", Thread.CurrentThread.CurrentCulture), FilesView.Width);

            // Only Removable and Fixed drives get a row; network, optical and other drive types
            // are skipped, so an empty list is possible. Each row's Tag is the drive root, such as
            // "C:\", which the rename, delete and paste handlers later read as a path.
            DriveInfo[] drivelist = DriveInfo.GetDrives();
            for (int i = 0; i < drivelist.Length; i++)
            {
                ListViewItem item;
                if (drivelist[i].DriveType == DriveType.Removable)
                {
                    item = new ListViewItem();

                    // The row text is the localized label followed directly by the drive name; the
                    // trailing empty string adds nothing.
                    item.Text = pResource.GetString("movedisk", Thread.CurrentThread.CurrentCulture)+ drivelist[i].Name + "";
                    item.ImageIndex = GetIconKey("movedisk");
                    item.Tag = drivelist[i].Name;
                    FilesView.Items.Add(item);
                }
                else if (drivelist[i].DriveType == DriveType.Fixed)
                {
                    item = new ListViewItem();
                    item.Text = pResource.GetString("disk", Thread.CurrentThread.CurrentCulture) + drivelist[i].Name + "";
                    item.ImageIndex = GetIconKey("disk");
                    item.Tag = drivelist[i].Name;
                    FilesView.Items.Add(item);
                }
            }
        }
        private void FilesView_MouseDown(object sender, MouseEventArgs e)
        {
            
        }
        private void MenuStripLocal_Opening(object sender, CancelEventArgs e)
        {
            // With nothing selected, create and refresh are offered; with any selection, rename is
            // offered instead, and the separator is hidden.
            if (FilesView.SelectedItems.Count == 0)
            {
                toolStripCreate.Visible = true;
                toolStripRename.Visible = false;
                toolStripReflash.Visible = true;
                toolStripSeparator1.Visible = true;
            }
            else
            {
                toolStripCreate.Visible = false;
                toolStripRename.Visible = true;
                toolStripReflash.Visible = false;
                toolStripSeparator1.Visible = false;
            }
        }
     
       
               
        private void toolStripReflash_Click(object sender, EventArgs e)
        {
            try
            {
                // A fill still running would keep adding rows after this refresh clears the list,
                // so refresh waits for it to end first.
                if (FillLocalThread != null)
                {
                    // The fill hands its rows to this thread through Invoke, so messages go on meanwhile.
                    while (FillLocalThread.IsAlive) Application.DoEvents();
                    Thread.Sleep(200);
                }
                // CurPath is a stack of visited locations, and its last entry is the current one.
                // The marker "ComputerPath", or an empty stack, means the drive list is shown.
                if (CurPath.Count > 0)
                {
                    string path = CurPath[CurPath.Count - 1].ToString();
                    if (path == "ComputerPath")
                    {
                        FilesView.Clear();
                        FilesView.View = View.Details;
                        // This drive list takes its column width from panelFriend, whereas GetDisk
                        // uses the FilesView width.
                        FilesView.Columns.Add(pResource.GetString("disk", Thread.CurrentThread.CurrentCulture), panelFriend.Width);
                        DriveInfo[] drivelist = DriveInfo.GetDrives();
                        if (drivelist.Length > 0)
                        {
                            for (int i = 0; i < drivelist.Length; i++)
                            {
                                ListViewItem item;
                                if (drivelist[i].DriveType == DriveType.Removable)
                                {
                                    item = new ListViewItem();
                                    item.Text = pResource.GetString("movedisk", Thread.CurrentThread.CurrentCulture) + drivelist[i].Name + "";
                                    item.ImageIndex = GetIconKey("movedisk");
                                    item.Tag = drivelist[i].Name;
                                    FilesView.Items.Add(item);
                                }
                                else if (drivelist[i].DriveType == DriveType.Fixed)
                                {
                                    item = new ListViewItem();
                                    item.Text = pResource.GetString("disk", Thread.CurrentThread.CurrentCulture) + drivelist[i].Name + "";
                                    item.ImageIndex = GetIconKey("disk");
                                    item.Tag = drivelist[i].Name;
                                    FilesView.Items.Add(item);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Any other location is reloaded on a new background thread, so this
                        // handler returns before the rows arrive.
                        FillLocalThread = new Thread(new ParameterizedThreadStart(ThreadFillFilesView));
                        FillLocalThread.Start(path);
                        // A path with no ':' is pushed onto CurPath once more after the fill
                        // starts. Paths that carry a drive letter leave CurPath unchanged.
                        if (!path.Contains(":"))
                        {
                            CurPath.Add(path);
                        }
                    }
                }
                else
                {
                    FilesView.Clear();
                    FilesView.View = View.Details;
                    FilesView.Columns.Add(pResource.GetString("disk", Thread.CurrentThread.CurrentCulture), panelFriend.Width);
                    DriveInfo[] drivelist = DriveInfo.GetDrives();
                    if (drivelist.Length > 0)
                    {
                        for (int i = 0; i < drivelist.Length; i++)
                        {
                            ListViewItem item;
                            if (drivelist[i].DriveType == DriveType.Removable)
                            {
                                item = new ListViewItem();

                                item.Text = pResource.GetString("movedisk", Thread.CurrentThread.CurrentCulture) + drivelist[i].Name + "";
                                item.ImageIndex = GetIconKey("movedisk");
                                item.Tag = drivelist[i].Name;
                                FilesView.Items.Add(item);
                            }
                            else if (drivelist[i].DriveType == DriveType.Fixed)
                            {
                                item = new ListViewItem();
                                item.Text = pResource.GetString("disk", Thread.CurrentThread.CurrentCulture) + drivelist[i].Name + "";
                                item.ImageIndex = GetIconKey("disk");
                                item.Tag = drivelist[i].Name;
                                FilesView.Items.Add(item);
                            }
                        }
                    }
                }
                FilesView.Focus();
            }
            catch (Exception ex)
            {
                // Any failure, such as a drive that cannot be read, is shown as a plain message,
                // and the list may stay partly filled.
                MessageBox.Show(ex.Message);
            }
        }
     
        
 #region 本机文件重命名


        /// <summary>
        /// Rename only opens the label editor; the actual move happens in FilesView_AfterLabelEdit
        /// once the user confirms the new text.
        /// </summary>
        private void toolStripRename_Click(object sender, EventArgs e)
        {
            if (FilesView.SelectedIndices.Count > 0)
            {
                String sourcepath = FilesView.SelectedItems[0].Tag.ToString();
                DirectoryInfo di = new DirectoryInfo(sourcepath);
                // A null Parent means the Tag is a root such as "C:\", and roots cannot be
                // renamed. For a file path, DirectoryInfo still reports its containing folder as
                // Parent, so files pass this check too.
                if (di.Parent != null)
                {
                    //改变树中的文件夹名称
                    int index = FilesView.SelectedIndices[0];
                    // Only the first selected row is edited, even when several are selected.
                    FilesView.Items[index].BeginEdit();
                }
                else
                {
                    MessageBox.Show(pResource.GetString("topcantrename",Thread.CurrentThread.CurrentCulture), pResource.GetString("warningtip", Thread.CurrentThread.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            else
            {
                MessageBox.Show(pResource.GetString("selecttip", Thread.CurrentThread.CurrentCulture), pResource.GetString("warningtip", Thread.CurrentThread.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        private void FilesView_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            try
            {
                // The edited row, which is not selected when it is a new folder.
                int index = e.Item;
                // During AfterLabelEdit the row still shows its old text, so the new label is
                // compared with every current row, including the edited one. Typing the unchanged
                // name therefore counts as a duplicate. When the user ends the edit without
                // typing, e.Label is null, Equals matches no row, and the null check below skips
                // the rename.
                for (int i = 0; i < FilesView.Items.Count; i++)
                {
                    if (FilesView.Items[i].Text.Equals(e.Label))
                    {
                        DialogResult temp = MessageBox.Show("[" + e.Label + "]" + pResource.GetString("existip", Thread.CurrentThread.CurrentCulture) + pResource.GetString("renametip", Thread.CurrentThread.CurrentCulture), pResource.GetString("warningtip", Thread.CurrentThread.CurrentCulture), MessageBoxButtons.OK);
                        if (temp == DialogResult.Yes)
                        {
                            FilesView.Items[index].BeginEdit();
                        }
                        else
                        {
                            // Cancelling keeps the old text, and editing restarts on the same row
                            // so the user can type another name.
                            e.CancelEdit = true;
                            FilesView.Items[e.Item].BeginEdit();
                        }
                        // Only the first duplicate matters; no rename is tried after a clash.
                        return;
                    }
                }
                if (e.Label != null)
                {
                    string path = FilesView.Items[index].Tag.ToString();
                    // fLocalRenameFile returns the new full path, or "" on failure. Storing that
                    // path in the Tag keeps later delete, copy and rename actions pointing at the
                    // renamed entry.
                    string temppath = fLocalRenameFile(path, e.Label);
                    if (temppath != "")
                    {
                        FilesView.Items[index].Tag = temppath;
                    }
                    else
                    {
                        // On failure the edit is cancelled, so the row shows its old name again.
                        e.CancelEdit = true;
                        MessageBox.Show(pResource.GetString("renameerror", Thread.CurrentThread.CurrentCulture), pResource.GetString("warningtip", Thread.CurrentThread.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// An edit is allowed only within one second of the time stored in labelEditStart. For
        /// example, an edit that begins 1.5 s after that stamp is cancelled, and one that begins
        /// 0.4 s after it goes ahead.
        /// </summary>
        private void NetFileList_BeforeLabelEdit(object sender, LabelEditEventArgs e)
        {
            TimeSpan TimePeriod = new TimeSpan(0, 0, 1);
            if (DateTime.Now - labelEditStart > TimePeriod)
            {
                e.CancelEdit = true;
                return;
            }
        }
        /// <summary>
        /// Moves the entry with DirectoryInfo.MoveTo and returns the new path. Any exception, such
        /// as a target name that already exists, yields "" instead of being thrown.
        /// </summary>
        private string fLocalRenameFile(string oldfilename, string newname)
        {
            try
            {
                DirectoryInfo fn = new DirectoryInfo(oldfilename);
                // The new name replaces everything after the last separator. For example,
                // "C:\a\old" with "new" gives "C:\a\new".
                string temp = oldfilename.Substring(0, oldfilename.LastIndexOf(Path.DirectorySeparatorChar) + 1) + newname;
                fn.MoveTo(temp);
                return temp;
            }
            catch (Exception w)
            {
                return "";
            }
        }
        /// <summary>
        /// Builds the target the same way as fLocalRenameFile but uses a literal backslash, and
        /// lets any exception from MoveTo reach the caller.
        /// </summary>
        private void fRenameFile(string oldfilename, string newname)
        {
            DirectoryInfo fn = new DirectoryInfo(oldfilename);
            fn.MoveTo(oldfilename.Substring(0, oldfilename.LastIndexOf("\\") + 1) + newname);

        }
        #endregion
     
        
   
        #endregion
        
        #region webdav客户端
        #region 本机向webdav客户端传送文件，创建文件
   
        private void toolStripCopy_Click(object sender, EventArgs e)
        {
            if (FilesView.SelectedIndices.Count > 0)
            {
                // The clipboard is cleared before the selection is examined, so its previous
                // content is lost even when nothing new is set.
                Clipboard.Clear();
                string copyfilepaht = "";
                string sourcepath = FilesView.SelectedItems[0].Tag.ToString();
                int i = 0;
                // Only files are joined into the clipboard text, separated by '|'. Selected
                // folders are skipped, so selecting only folders leaves the clipboard empty.
                while (i < FilesView.SelectedItems.Count)
                {
                    if (Directory.Exists(FilesView.SelectedItems[i].Tag.ToString()))
                    {
                    }
                    else
                    {
                        // The first path is taken as it is, and each later one is appended after a
                        // '|'. For example, "C:\a\x.txt" and "C:\a\y.txt" give
                        // "C:\a\x.txt|C:\a\y.txt".
                        if (copyfilepaht == "")
                        {
                            copyfilepaht += FilesView.SelectedItems[i].Tag.ToString();
                           
                        }
                        else
                        {
                            copyfilepaht = copyfilepaht + "|" + FilesView.SelectedItems[i].Tag.ToString();
                            
                        }
                    }
                    i++;
                }
                if (copyfilepaht != "")
                {
                    Clipboard.SetText(copyfilepaht);
                }
            }
            else
            {
                MessageBox.Show(pResource.GetString("selecttip", Thread.CurrentThread.CurrentCulture), pResource.GetString("warningtip", Thread.CurrentThread.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

        }

        /// <summary>
        /// Downloads every file entry in WebdavCopyList into the folder that returnListviewStr
        /// points into. Each file becomes a queued "get" transfer with its own row, and a name
        /// clash first asks the user whether to cancel, overwrite or rename.
        /// </summary>
        private void toolStripStick_Click(object sender, EventArgs e)
        {
            try
            {
                bool IsExist=false;
                if (WebdavCopyList.Count == 0)
                {
                    MessageBox.Show(pResource.GetString("copyfirsttip", Thread.CurrentThread.CurrentCulture), pResource.GetString("warningtip", Thread.CurrentThread.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                string pasteFolder = returnListviewStr();
                // The path must have a segment after its last backslash. For "C:\" the length is 3
                // and the last '\' is at 2, so 2 > 2 is false and the paste is refused. For
                // "D:\data\report.doc", 17 > 7, so it goes ahead.
                if (!(pasteFolder.Length - 1 > pasteFolder.LastIndexOf('\\')))
                {
                    MessageBox.Show(pResource.GetString("cantstick", Thread.CurrentThread.CurrentCulture), pResource.GetString("warningtip", Thread.CurrentThread.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
               // Cuts the last segment but keeps the trailing separator. For example,
               // "D:\data\report.doc" becomes "D:\data\", which is the folder the files land in.
               pasteFolder =pasteFolder.Remove(pasteFolder.LastIndexOf(Path.DirectorySeparatorChar) - 0 + 1);

                     
                  ///文件个数限制
                if (WebdavCopyList.Count>MaxBoxTranCount)
                {
                    // This point is reached only when the batch is larger than MaxBoxTranCount.
                    // The whole paste is then refused and nothing is queued; a batch of exactly
                    // MaxBoxTranCount passes.
                    string message =pResource.GetString("trantopcount",Thread.CurrentThread.CurrentCulture)+ MaxBoxTranCount.ToString();
                    MessageBox.Show(message, pResource.GetString("warningtip", Thread.CurrentThread.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }


                 foreach (WebdavFileInfo fileinfo in WebdavCopyList)
                 {
                     // IsExist is reset for each entry. Folder entries fall into the empty branch
                     // and are skipped, so only files are downloaded.
                     IsExist=false;
                     if (fileinfo.IsDir)
                     {
                     }
                     //文件
                     else
                     {
                         // Each record starts in DONE_WAITING and runs from the WebDAV Href to a
                         // local path built from the paste folder and DisplayName.
                         galroTia.Common.FileCopy temp = new galroTia.Common.FileCopy();
                         temp.SrcFile = fileinfo.Href;
                         temp.TranType = "get";
                         temp.boxTranStatus = DONE_WAITING;
                         // Joins folder and name with exactly one separator, whether or not the
                         // folder already ends in one.
                         if (pasteFolder.Substring(pasteFolder.Length - 1, 1) != Path.DirectorySeparatorChar.ToString())
                         {
                             temp.DstFile = pasteFolder + "\\" + fileinfo.DisplayName;
                         }
                         else
                         {
                             temp.DstFile = pasteFolder + fileinfo.DisplayName;
                         }
                         temp.Filename = fileinfo.DisplayName;
                         temp.Size = fileinfo.Size;
                        
                         // Whether the destination exists is checked before the record is queued,
                         // so the clash prompt refers to a file already on disk.
                         FileInfo finfo = new FileInfo(temp.DstFile);
                         if (finfo.Exists)
                         {
                             IsExist = true;
                         }
                         //添加到队列
                         CopyList.Add(temp);
                         // The record goes into both CopyList, which the transfer worker reads,
                         // and CopyListHistory, in the same order.
                         CopyListHistory.Add(temp);

                         if (IsExist)
                         {
                             #region  提示是否覆盖
                             // The dialog blocks until the user chooses. A retvalue of 0 cancels,
                             // 1 deletes the existing file and keeps the name, 2 picks a free
                             // numbered name, and any other value cancels.
                             MessageBoxSameName newmsg = new MessageBoxSameName(finfo.Name);
                             newmsg.ShowDialog();
                             // The choice is applied to every CopyList entry that is still
                             // waiting, is a "get" and has no row yet. Entries that already have a
                             // row or were cancelled drop out of this filter, so normally only the
                             // current file is matched. Each matched row is built from the current
                             // fileinfo.
                             foreach (galroTia.Common.FileCopy item in CopyList.FindAll(copy => copy.boxTranStatus.Equals(DONE_WAITING) && copy.TranType.Equals("get") && !copy.AddToListView))
                             {
                                  switch (newmsg.retvalue)
                                  {
                                      case 0:
                                          item.boxTranStatus = DONE_CANCEL;
                                          break;
                                      case 1:
                                          {
                                              FileInfo dstfinfo = new FileInfo(item.DstFile);
                                              if (dstfinfo.Exists)
                                              {
                                                  // Overwriting deletes the old file now, before the
                                                  // transfer starts, so the old file is gone even if
                                                  // the download later fails.
                                                  dstfinfo.Delete();
                                              }

                                              AddItemToListViewNetToLocal(item, fileinfo, item.DstFile);
                                          }
                                          break;
                                      case 2:
                                          {
                                              // Numbering starts at 1. For example, "D:\x\a.txt"
                                              // becomes "D:\x\a(1).txt", or a higher number if
                                              // that name is also taken.
                                              item.DstFile = SetDifferentName(item.DstFile, 1);
                                              AddItemToListViewNetToLocal(item, fileinfo, item.DstFile);
                                          }
                                          break;
                                      default:
                                          item.boxTranStatus = DONE_CANCEL;
                                          break;
                                  }
                             }
                             #endregion
                         }
                         else
                         {
                                 // With no clash, the same filter is used, so every pending "get"
                                 // record without a row gets one here.
                                 foreach (FileCopy item in CopyList.Where(t => t.boxTranStatus.Equals(DONE_WAITING) && t.TranType.Equals("get") && !t.AddToListView))
                                  {
                                     AddItemToListViewNetToLocal(item,fileinfo,item.DstFile);
                                  }
                           }

                     }
                     
                 }

                 // Only one download worker is queued: the counter stays above zero after the
                 // first queue, so later pastes just add to CopyList. WebdavCopyList is cleared
                 // only when a worker is queued here.
                 if (CopyList.Where(a => a.TranType.Equals("get")).ToList().Count > 0)
                 {
                     if (BoxTranthreadtimeDOWN == 0)
                     {
                         WebdavCopyList.Clear();
                         ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadForTranBox), "local");
                         BoxTranthreadtimeDOWN++;
                     }
                 }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, pResource.GetString("warningtip", Thread.CurrentThread.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Builds the waiting row for a download. The columns are an empty text, the file name, the
        /// size, three blanks, the localized waiting status, the destination folder, and the
        /// source. The source is the Href with WebdavRootpath replaced by WebdavBoxRealPath.
        /// </summary>
        private void AddItemToListViewNetToLocal(FileCopy copy ,WebdavFileInfo srcFile,string dstPath)
        {
            FileInfo finfoDst = new FileInfo(dstPath);
            ListViewItem temp = new ListViewItem();
            temp.Text = "";
            temp.ImageIndex = 0;
            temp.Tag = finfoDst.FullName;
            temp.SubItems.Add(finfoDst.Name);
            temp.SubItems.Add(PublicCommon.CountSize(srcFile.Size));
            temp.SubItems.Add("");
            temp.SubItems.Add("");
            temp.SubItems.Add("");
            temp.SubItems.Add(pResource.GetString("downtip", Thread.CurrentThread.CurrentCulture));
            temp.BackColor = downloadColor;
            temp.SubItems.Add(finfoDst.DirectoryName);
            temp.SubItems.Add(srcFile.Href.Replace(ProgramDefine.WebdavRootpath, ProgramDefine.WebdavBoxRealPath));


            temp.ImageIndex = GetIconKey(temp.Tag.ToString());

            // Linking the record to its row, and setting AddToListView, keeps the paste filters
            // from adding a second row for the same record.
            copy.tListitem = temp;
            copy.AddToListView = true;
            // The row is handed to waitingListAddmehod with the AddList delegate rather than added
            // directly to a list here.
            waitingListAddmehod(new waitingListAdd(AddList), temp);

        }

        /// <summary>
        /// Builds the same kind of row for a local source. The size comes from the source file's
        /// Length, so srcPath must name an existing file or FileInfo.Length throws.
        /// </summary>
        private void AddItemToListView(FileCopy copy,string srcPath ,string dstPath)
        {
            FileInfo finfo = new FileInfo(srcPath);
            FileInfo finfoDst = new FileInfo(dstPath);
            ListViewItem temp = new ListViewItem();
            temp.Text = "";
            temp.ImageIndex = 0;
            temp.Tag = finfoDst.FullName;
            temp.SubItems.Add(finfoDst.Name);
            temp.SubItems.Add(PublicCommon.CountSize(finfo.Length));
            temp.SubItems.Add("");
            temp.SubItems.Add("");
            temp.SubItems.Add("");
            temp.SubItems.Add(pResource.GetString("downtip", Thread.CurrentThread.CurrentCulture));
            temp.BackColor = downloadColor;
            temp.SubItems.Add(finfoDst.DirectoryName);
            temp.SubItems.Add(finfo.FullName);


            temp.ImageIndex = GetIconKey(temp.Tag.ToString());

            copy.tListitem = temp;
            copy.AddToListView = true;
            waitingListAddmehod(new waitingListAdd(AddList), temp);

        }

        /// <summary>
        /// Returns the first free name, trying "(n)" before the extension. For example, if "a.txt"
        /// and "a(1).txt" exist, the first call gives "a(1).txt". Because that name contains "(1)",
        /// the marker is stripped back to "a.txt" and the call retries with 2, which gives
        /// "a(2).txt". A path that does not exist is returned unchanged.
        /// </summary>
        private string SetDifferentName(string dstfilepath, int tempindex)
        {
            FileInfo finfo = new FileInfo(dstfilepath);
            if (finfo.Exists)
            {
                string tempdstpath = null;
                if (!finfo.Name.Contains("(" + tempindex.ToString() + ")"))
                {
                    // The extension is kept after the marker; a name with no extension gets the
                    // marker at its end, such as "notes(1)".
                    tempdstpath = finfo.DirectoryName + "\\" + finfo.Name.Substring(0, finfo.Name.Length - finfo.Extension.Length) + "(" + tempindex.ToString() + ")" + finfo.Extension;
                    return SetDifferentName(tempdstpath, tempindex);
                }
                else
                {
                    // Replace removes every "(n)" with the current number from the name before
                    // moving on to the next number.
                    tempdstpath = finfo.DirectoryName + "\\" + finfo.Name.Replace("(" + tempindex.ToString() + ")", "");
                    return SetDifferentName(tempdstpath, tempindex + 1);
                }
            }
            else
            {
                return dstfilepath;
            }
        }

        /// <summary>
        /// Expects copyfilepaht as "target%source": file[0] is the target path and file[1] is the
        /// source path. Progress is reported as 5 at the start and 100 after the copy call, with
        /// one-second pauses around the work.
        /// </summary>
        private void StickProcess(BackgroundWorker bgwitem, string copyfilepaht)
        {
            string[] file = copyfilepaht.Split('%');
            bgwitem.WorkerReportsProgress = true;
            bgwitem.ReportProgress(5);
            Thread.Sleep(1000);
            if (file.Length > 0)
            {
                String path = file[0];
                DirectoryInfo di = new DirectoryInfo(path);
                if (di.Parent != null)
                {
                    if (path != "")
                    {
                        string pastepaht = "";
                        // The last segment is cut unless the path already ends in a backslash. For
                        // example, "D:\data\x" gives "D:\data\", and "D:\data\" is kept as it is.
                        if (path.Length > path.LastIndexOf('\\') + 1)
                        {
                            pastepaht = path.Remove(path.LastIndexOf('\\') - 0 + 1);
                        }
                        else
                        {
                            pastepaht = path;
                        }
                        if (file[1] != "")
                        {
                            //进行粘贴
                            fSnickfile(file[1], pastepaht, bgwitem);
                            Thread.Sleep(1000);
                            bgwitem.ReportProgress(100, file[1]);
                        }
                    }
                }
                else
                {
                    // A root target reports progress 0, with the source as user state, before the
                    // warning is shown.
                    bgwitem.ReportProgress(0, file[1]);
                    MessageBox.Show(pResource.GetString("cantstick", Thread.CurrentThread.CurrentCulture), pResource.GetString("warningtip", Thread.CurrentThread.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }
        private void fSnickfile(string oldfile, string newfolder, BackgroundWorker bgw)
        {
            

        }
      
        /// <summary>
        /// Copies a file or a whole folder tree into newfolder. newfolder is joined by plain
        /// concatenation, so it must end with a backslash.
        /// </summary>
        private void fSnickfile(string oldfile, string newfolder)
        {
            FileInfo fn = new FileInfo(oldfile);
            if (fn.Exists)
            {
                // The file keeps its name, and an existing target is overwritten. For example,
                // "C:\a\x.txt" into "D:\out\" gives "D:\out\x.txt".
                string nowfilepath = newfolder + oldfile.Substring(oldfile.LastIndexOf("\\") + 1, oldfile.Length - oldfile.LastIndexOf("\\") - 1);
                fn.CopyTo(nowfilepath, true);

            }
            else
            {
                // A path that is not a file is treated as a folder. For example, copying
                // "C:\src\docs" into "D:\out\" creates "D:\out\docs", then copies its subfolders
                // and files into "D:\out\docs\" recursively.
                DirectoryInfo di = new DirectoryInfo(oldfile);
                DirectoryInfo[] cdilist = di.GetDirectories();
                FileInfo[] cfilist = di.GetFiles();
                DirectoryInfo di2 = new DirectoryInfo(newfolder + di.Name);
                di2.Create();
                if (cdilist.Length > 0)
                {
                    foreach (DirectoryInfo cdi in cdilist)
                    {
                        fSnickfile(cdi.FullName, newfolder + di.Name + "\\");
                    }
                }
                if (cfilist.Length > 0)
                {
                    foreach (FileInfo cfi in cfilist)
                    {
                        fSnickfile(cfi.FullName, newfolder + di.Name + "\\");
                    }
                }
            }
        }
        #endregion
        #region 本机文件删除，创建文件夹，文件刷新
        /// <summary>
        /// Deletes every selected entry after one confirmation, then reloads the folder of the
        /// first selected entry on a new fill thread.
        /// </summary>
        private void toolStripDel_Click(object sender, EventArgs e)
        {
            if (FilesView.SelectedIndices.Count > 0)
            {


                DirectoryInfo di = new DirectoryInfo(FilesView.SelectedItems[0].Tag.ToString());
                // Only the first selected entry is tested for being a root; the other selected
                // entries are not checked.
                if (di.Parent != null)
                {
                    if (FillLocalThread != null)
                    {
                        // The fill hands its rows to this thread through Invoke, so messages go on meanwhile.
                        while (FillLocalThread.IsAlive) Application.DoEvents();
                        Thread.Sleep(200);
                    }

                    List<string> paths = new List<string>();
                    // The refill path is the folder of the first selected item, with its trailing
                    // separator.
                    string filepath = FilesView.SelectedItems[0].Tag.ToString().Remove(FilesView.SelectedItems[0].Tag.ToString().LastIndexOf(Path.DirectorySeparatorChar) - 0 + 1);

                    foreach (ListViewItem item in FilesView.SelectedItems)
                    {
                        paths.Add(item.Tag.ToString());
                    }

                    // fDelFile asks for confirmation itself. The refill below starts whether or
                    // not the user agreed, so the list is reloaded either way.
                    fDelFile(paths.ToArray());

                    FillLocalThread = new Thread(new ParameterizedThreadStart(ThreadFillFilesView));
                    FillLocalThread.Start(filepath);

                }

                else
                {
                    MessageBox.Show(pResource.GetString("ndeltip", Thread.CurrentThread.CurrentCulture), pResource.GetString("warningtip", Thread.CurrentThread.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            else
            {
                MessageBox.Show(pResource.GetString("selecttip", Thread.CurrentThread.CurrentCulture), pResource.GetString("warningtip", Thread.CurrentThread.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// One Yes/No prompt covers the whole batch. Each path is then handled on its own: a file
        /// or folder in use is reported and skipped, and a path that is neither a file nor a folder
        /// is skipped without a message.
        /// </summary>
        private void fDelFile(string[] sourcepath)
        {
            if (MessageBox.Show(pResource.GetString("deltip", Thread.CurrentThread.CurrentCulture), "", MessageBoxButtons.YesNo,MessageBoxIcon.Question) == DialogResult.Yes)
            {
                if (sourcepath.Length > 0)
                {
                    for (int i = 0; i < sourcepath.Length; i++)
                    {
                        if (System.IO.File.Exists(sourcepath[i]))
                        {
                            if (!IsFileInUse(sourcepath[i]))
                            {
                                FileInfo fn = new FileInfo(sourcepath[i]);
                                if (fn.Exists)
                                {
                                    try
                                    {
                                        // Delete errors are swallowed, so a failed delete leaves
                                        // the file in place without any message.
                                        fn.Delete();
                                    }
                                    catch (Exception e)
                                    {

                                    }
                                }
                            }
                            else
                            {
                                MessageBox.Show(pResource.GetString("cantdel", Thread.CurrentThread.CurrentCulture) + sourcepath[i] + ":" + pResource.GetString("usingtip", Thread.CurrentThread.CurrentCulture), pResource.GetString("delerror", Thread.CurrentThread.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                        else if (Directory.Exists(sourcepath[i]))
                        {
                            // A folder not in use is deleted with everything in it. Delete errors are
                            // swallowed, as for files.
                            if (!IsFolderInUse(sourcepath[i]))
                            {
                                try
                                {
                                    // The true argument removes the folder together with all of
                                    // its contents.
                                    Directory.Delete(sourcepath[i], true);
                                }
                                catch (Exception e)
                                {

                                }
                            }
                            else
                            {
                                MessageBox.Show(pResource.GetString("cantdel", Thread.CurrentThread.CurrentCulture) + sourcepath[i] + ":" + pResource.GetString("usingtip", Thread.CurrentThread.CurrentCulture), pResource.GetString("delerror", Thread.CurrentThread.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Counts the segments split on backslashes. For example, "C:\a\b" gives 3, and "C:\" gives
        /// 2 because of the empty part after the trailing separator.
        /// </summary>
        private int GetLocallevel(string sourcepath)
        {
            int level = 0;
            level = sourcepath.Split('\\').Length;
            return level;
        }
        private void toolStripCreate_Click(object sender, EventArgs e)
        {
            if (returnListviewStr() != "")
            {
                string filepath = this.returnListviewStr();
                // Like paste, creation needs a path with a segment after its last separator, so
                // nothing is created at a drive root.
                if (filepath.Length - 1 > filepath.LastIndexOf(Path.DirectorySeparatorChar))
                {
                    // Numbering for duplicates starts at 2, so the sequence is the plain name,
                    // then "(2)", then "(3)", and there is never a "(1)".
                    int index = 2;
                    // The parent folder is found by cutting the last segment, the same way paste
                    // finds its target.
                    string parentpath = this.returnListviewStr().Remove(this.returnListviewStr().LastIndexOf(Path.DirectorySeparatorChar) - 0 + 1);
                    string newfoldername = pResource.GetString("newfolder", Thread.CurrentThread.CurrentCulture);
                    DirectoryInfo dinfo = new DirectoryInfo(parentpath + newfoldername);
                    while (dinfo.Exists)
                    {
                        // For example, if the plain name and its "(2)" form both exist, the loop
                        // stops at "(3)". The check and the create below are separate steps.
                        dinfo = new DirectoryInfo(parentpath + newfoldername + "(" + index + ")");
                        index++;
                    }
                    Directory.CreateDirectory(dinfo.FullName);

                    DirectoryInfo tempinfo = new DirectoryInfo(dinfo.FullName);
                    ListViewItem temp = new ListViewItem();
                    temp.Text = tempinfo.Name;
                    temp.Tag = tempinfo.FullName;
                    temp.SubItems.Add("");
                    // The new row has the name, an empty column and the creation time; its Tag is
                    // the full path that AfterLabelEdit later renames.
                    temp.SubItems.Add(tempinfo.CreationTime.ToString("yyyy-MM-dd HH:mm:ss"));

                    temp.ImageIndex = GetIconKey(temp.Tag.ToString());

                    FilesView.Items.Add(temp);
                    int num = FilesView.Items.Count - 1;
                    // The new row is added last and put straight into edit mode, so the user's
                    // typed name goes through the normal rename path.
                    FilesView.Items[num].BeginEdit();

                }
                else
                {
                    MessageBox.Show(pResource.GetString("cantcreate", Thread.CurrentThread.CurrentCulture), pResource.GetString("warningtip", Thread.CurrentThread.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            else
            {

            }
        }
        #endregion

        #endregion




        #region 本机文件发送 send
        private void toolStripSend_Click(object sender, EventArgs e)
        {
            // Both tables are replaced on every click, even when nothing is selected and only the
            // warning is shown.
            filepathlist = new Hashtable();
            filesizelist = new Hashtable();
            if (FilesView.SelectedIndices.Count > 0)
            {
                // With a selection, the work is passed to PBFriend_Click, and focus moves to the
                // friend list.
                PBFriend_Click(sender, e);
                ListWfriend.Focus();
            }
            else
            {
                MessageBox.Show(pResource.GetString("selecttip", Thread.CurrentThread.CurrentCulture), pResource.GetString("warningtip", Thread.CurrentThread.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        //数据发送，发送upd广播
        private int SendingFilesASK(object data)
        {
            // Expects "ip|message"; only the first two parts are used, so a message that contains
            // '|' is cut at that point. A missing part, or an address that cannot be parsed,
            // throws here, outside the try.
            string[] dataFun = data.ToString().Split('|');
            string ipaddress = dataFun[0];
            string msgsend = dataFun[1];
            UdpClient udpc = new UdpClient();
            // The client sends through UDPReceiverSocket, so the datagram leaves from that
            // socket's local endpoint.
            udpc.Client = UDPReceiverSocket;

            // The message is sent as UTF-8 to port 8888 at the given address. A send failure
            // returns SOCKET_ERROR instead of throwing, and success returns 0.
            IPEndPoint iep = new IPEndPoint(IPAddress.Parse(ipaddress), 8888);
            byte[] dgram = System.Text.Encoding.UTF8.GetBytes(msgsend);
            try
            {
                udpc.Send(dgram, dgram.Length, iep);
                return 0;
            }
            catch
            {
                return SOCKET_ERROR;
            }
        }
        #endregion

        #region Client

        /// <summary>
        /// Any EndConnect failure is ignored. The finally block always signals connectDone, so the
        /// thread waiting in ClientConnect wakes up either way.
        /// </summary>
        private void ConnectCallback(IAsyncResult ar)
        {
            try
            {
                Socket client = (Socket)ar.AsyncState;
                client.EndConnect(ar);
            }
            catch
            {

            }
            finally
            {
                connectDone.Set();
            }
        }

        public bool ClientConnect(IPEndPoint remoteEP, Socket clientSocket)
        {
            try
            {
                // The event is reset first, so a signal left over from an earlier connect cannot
                // release this wait at once.
                connectDone.Reset();
                clientSocket.BeginConnect(remoteEP, new AsyncCallback(ConnectCallback), clientSocket);
                // The wait lasts at most 1000 ms. The result comes from Connected, so a connection
                // that completes after the timeout still returns false here.
                connectDone.WaitOne(1000);
                if (!clientSocket.Connected)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        public void sendWFriendRec()
        {
            // Receives up to 1024 bytes into sendWFriendrecvBytes on the shared socket field; the
            // reply is handled in Socket_sendWFriendrec.
            socket.BeginReceive(sendWFriendrecvBytes, 0, 1024, SocketFlags.None, new AsyncCallback(Socket_sendWFriendrec), this);
        }

        public void Socket_sendWFriendrec(IAsyncResult ar)
        {
            if (ar.IsCompleted)
            {
                // This runs on the callback thread. The whole buffer is decoded as ASCII into
                // sendWFriendtrecvStr, and setsendWFriendstr then runs on the UI thread.
                sendWFriendtrecvStr = Encoding.ASCII.GetString(sendWFriendrecvBytes);
                setsendWFriendwritemehod(new setsendWFriendwritestr(setsendWFriendstr));
                // The socket is closed after the first reply, so a new socket is needed before the
                // next receive.
                socket.Close();
            }
        }

        public void setsendWFriendwritemehod(setsendWFriendwritestr temp)
        {
            if (this.InvokeRequired)
            {
                // Invoke blocks the calling thread until the UI thread has run the delegate.
                this.Invoke(temp);
            }
            else
            {
                setsendWFriendstr();
            }
        }
        public void setsendWFriendstr()
        {
        }
        #endregion

        #region 拖拽
        private void View_ItemDrag(object sender, ItemDragEventArgs e)
        {
            //當項目被拖拉時才觸發。
            //回傳選擇的項目
            // The selected items are copied into an array so the drag data holds the rows as they
            // were when the drag started.
            ListViewItem[] dragItems = new ListViewItem[((ListView)sender).SelectedItems.Count];
            // Index i fills the array in the order the rows are selected, one slot per selected
            // item.
            int i = 0;
            foreach (ListViewItem item in ((ListView)sender).SelectedItems)
            {
                dragItems[i] = item;
                i++;

            }
            ((ListView)sender).DoDragDrop(new DataObject("System.Windows.Forms.ListViewItem()", dragItems), DragDropEffects.Copy);//效果
        }
        /// <summary>
        /// Accepts only data in the custom format that View_ItemDrag uses, so other drags, such as
        /// files from the shell, get no drop effect.
        /// </summary>
        private void View_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent("System.Windows.Forms.ListViewItem()"))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }

        }
       
        #endregion


      
        #endregion
    }
}
