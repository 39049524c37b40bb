#define DEBUG
using System;
using System.Net;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using System.Net.Sockets;

using log4net;
using System.Reflection;

using galroTia.Common;
using galroTia.SocketClass;
using galroTia.Model;


namespace galroTia
{
    public partial class MainForm : Form
    {
        public static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region 右下角1级菜单相关
        private void lab_shop_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start(ProgramDefine.StoreWebSite);
        }

        private void lab_help_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start(ProgramDefine.HelpWebSite);
        }

        private void PBLocalDown_Click(object sender, EventArgs e)
        {
            PBLocalDown.Focus();
            comboList.DroppedDown = true;
            comboList.Focus();
        }

        private void textBoxOnLocal_TextChanged(object sender, EventArgs e)
        {
            textBoxOnLocal.SelectionStart = textBoxOnLocal.Text.Length;
        }

        private void PBNetDown_Click(object sender, EventArgs e)
        {
            ComboNetList.DroppedDown = true;
        }
        #endregion

        #region 修改头像相关
        private void pictureBox3_MouseUp(object sender, MouseEventArgs e)
        {
            PersonalSetting frmsetting = new PersonalSetting();
            frmsetting.ShowDialog();
            tMyFriendInfo.NickName = HeadNickInit();
            tMyFriendInfo.PictureType = frmsetting.IsImportPict ? "1" : "0";
            tMyFriendInfo.PictureID = frmsetting.PictID;
            frmsetting.Dispose();
            configHelper.WriteAppSetting("PersonConfig", "Picturetype", tMyFriendInfo.PictureType);
            configHelper.WriteAppSetting("PersonConfig", "PictureID", tMyFriendInfo.PictureID);
            tMyFriendInfo.CurrentImage = HeadInit();
            ReadInfoForConfig();
            BeginReturnHeadThread();
        }

        private void ReadInfoForConfig()
        {
            tMyFriendInfo.NickName = configHelper.ReadAppSetting("PersonConfig", "NickName");
            tMyFriendInfo.PictureType = configHelper.ReadAppSetting("PersonConfig", "Picturetype");
            tMyFriendInfo.PictureID = configHelper.ReadAppSetting("PersonConfig", "PictureID");
            tMyFriendInfo.HeadListener = headtcplistener;
            FileInfo SavingImg = new FileInfo(SavingPath + "//CurrentImage.png");
            if (SavingImg.Exists == true)
            {
                tMyFriendInfo.CurrentImage = PublicCommon.OpenImageWithByte(SavingPath + "//CurrentImage.png");
            }
        }

        private void Lab_NickName_Click(object sender, EventArgs e)
        {
            text_NickName.Text = Lab_NickName.Tag.ToString();
            text_NickName.SelectAll();
            Lab_NickName.Visible = false;
            text_NickName.Visible = true;
            text_NickName.Focus();
        }

        private void text_NickName_Leave(object sender, EventArgs e)
        {
            if (text_NickName.Text != "")
            {
                SaveNickName();
            }
            else
            {
                Lab_NickName.Visible = true;
                text_NickName.Visible = false;
            }
        }

        private void text_NickName_LostFocus(object sender, EventArgs e)
        {
            if (text_NickName.Text != "")
            {
                SaveNickName();
            }
            else
            {
                Lab_NickName.Visible = true;
                text_NickName.Visible = false;
            }
        }

        private void text_NickName_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == Convert.ToChar(13))
            {
                SaveNickName();
            }
        }
        private void SaveNickName()
        {
            configHelper.WriteAppSetting("PersonConfig", "NickName", text_NickName.Text.Trim());
            HeadNickInit();
            ReadInfoForConfig();
            BeginReturnHeadThread();
            Lab_NickName.Visible = true;
            text_NickName.Visible = false;
        }

        private void Lab_NickName_MouseHover(object sender, EventArgs e)
        {
            Lab_NickName.BorderStyle = BorderStyle.Fixed3D;
            toolTip1.SetToolTip(Lab_NickName, Lab_NickName.Tag.ToString());
        }

        private void Lab_NickName_MouseLeave(object sender, EventArgs e)
        {
            Lab_NickName.BorderStyle = BorderStyle.None;
        }
        private byte[] HeadInit()
        {
            panelPersonImage.BackColor = Color.Transparent;
            panelPersonImage.Parent = panel1;
            panelPersonImage.BringToFront();
            panelPersonImage.Location = new Point(5, 0);
            panel1.SendToBack();

            FileInfo SavingImg = new FileInfo(SavingPath + "//CurrentImage.png");
            if (SavingImg.Exists == true)
            {
                pictureBox3.Image = PublicCommon.OpenImageWithFileStream(SavingPath + "//CurrentImage.png");
                return PublicCommon.OpenImageWithByte(SavingPath + "//CurrentImage.png");
            }
            else
            {
                pictureBox3.Image = PublicCommon.OpenImageWithFileStream(ImagePath + "//" + AutoPicName + "0.png");
                return PublicCommon.OpenImageWithByte(ImagePath + "//" + AutoPicName + "0.png");
            }
        }

        private void pictureBox3_MouseEnter(object sender, EventArgs e)
        {
            label_ChangImg.BackColor = Color.FromArgb(200, Color.Gray);
            label_ChangImg.ForeColor = Color.White;
            label_ChangImg.Parent = pictureBox3;
            label_ChangImg.BringToFront();
            label_ChangImg.Location = new Point(0, 42);
            pictureBox3.SendToBack();
            label_ChangImg.Visible = true;
        }
        private void pictureBox3_MouseLeave(object sender, EventArgs e)
        {
            label_ChangImg.Visible = false;
        }
        private string HeadNickInit()
        {
            string NickName = configHelper.ReadAppSetting("PersonConfig", "NickName");
            if (NickName == "")
            {
                NickName = Dns.GetHostName();
                configHelper.WriteAppSetting("PersonConfig", "NickName", NickName);
            }
            Lab_NickName.Text = PublicCommon.StringTruncat(NickName, 10, "...");
            Lab_NickName.Tag = NickName;
            return NickName;
        }
        #endregion
        #region 开启socketserver
        private void BeginReturnHeadThread()
        {
            if (tMyFriendInfo.PictureType == "1")//是否发送头像
            {
                if ((myHeadReturnThread != null) && (myHeadReturnThread.ThreadState == System.Threading.ThreadState.Running))
                {
                    myHeadReturnThread.Abort();
                }
                ParameterizedThreadStart pts1 = new ParameterizedThreadStart(FriendHeadHandle.HeadReceiverLoopfList);
                myHeadReturnThread = new Thread(pts1);
                myHeadReturnThread.Start(tMyFriendInfo);
            }
        }

        private void BeginAskHeadThread(object data)
        {
            while (true)
            {
                if (myFriendsImage != null)
                {
                    if (myFriendsImage.Count > 0)
                    {
                        WFriendImageInfo tempinfo = myFriendsImage.Dequeue();
                        if (!tempinfo.Isseted)
                        {
                            ThreadPool.QueueUserWorkItem(new WaitCallback(FriendHeadHandle.HeadSenderHanleItem), tempinfo);
                            tempinfo.Isseted = true;
                            Thread.Sleep(100);
                        }
                    }
                }
                Thread.Sleep(20);
            }
        }
        #endregion

        private void PB_Vwifidownload_Click(object sender, EventArgs e)
        {
            AddTask frm = new AddTask("");
            frm.ShowDialog(this);
        }
        private void VwifiPrepare()
        {
            if (TaskSocket.Ping(ProgramDefine.WebIP))
            {
                TaskSocket.SocketConnect();//开启socket
                ThreadPool.QueueUserWorkItem(new WaitCallback(SocketMethod.ThreadGetDownloadPath), this);
                ThreadPool.QueueUserWorkItem(new WaitCallback(SocketMethod.ThreadMainFormGetDownloadedFile), this);
            }
            InitTotalMethod(new InitTotalDele(RealInitTotal));
            ThreadPool.QueueUserWorkItem(new WaitCallback(Thread_CurrentTaskTimer), "");
            ThreadPool.QueueUserWorkItem(new WaitCallback(Thread_LongTimer), "");
            ThreadPool.QueueUserWorkItem(new WaitCallback(Thread_GetPath), "");
        }

        private void PB_downloadList_Click(object sender, EventArgs e)
        {
            DownloadTask frm = new DownloadTask();
            frm.ShowDialog();
        }

        private void lab_tasktxt_Click(object sender, EventArgs e)
        {
            DownloadTask frm = new DownloadTask();
            frm.ShowDialog();
            pb_downadd.Visible = false;
        }

        public delegate void NewTaskDele(bool IsNew);

        public void NewTaskMethod(NewTaskDele temp, bool IsNew)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(temp, new object[] { IsNew });
            }
            else
            {
                NewTask(IsNew);
            }
        }

        public void NewTask(bool IsNew)
        {
            if (IsNew)
            {
                pb_downadd.Visible = true;
            }
            else
            {
                pb_downadd.Visible = false;
            }
        }

        public delegate void TotalTaskStateDele(string statestring, galroTia.Model.DownloadClass item);

        public void TotalTaskStateMrthod(TotalTaskStateDele temp, string statestring, galroTia.Model.DownloadClass item)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(temp, new object[] { statestring, item });
            }
            else
            {
                TotalTaskState(statestring, item);
            }
        }

        public void TotalTaskState(string statestring, galroTia.Model.DownloadClass item)
        {
            lab_TotalState.Text = statestring;
            lab_TotalState.Tag = item;
            toolTip1.SetToolTip(lab_TotalState, item.Filename);
        }

        public delegate void TotalTaskTimeDele(string timestring);

        public void TotalTaskTimeMethod(TotalTaskTimeDele temp, string timestring)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(temp, new object[] { timestring });
            }
            else
            {
                TotalTaskTime(timestring);
            }
        }

        public void TotalTaskTime(string timestring)
        {

            if (timestring != "--:--:--")
            {
                if (lab_TotalState.Text.Contains('，') == false)
                {
                    lab_TotalState.Text += "，剩余时间" + timestring;
                }
                else
                {
                    lab_TotalState.Text = lab_TotalState.Text.Split('，')[0];
                    lab_TotalState.Text += "，剩余时间" + timestring;
                }
            }

        }

        public delegate void TotalTaskSpeedDele(string speedstring);

        public void TotalTaskSpeedMethod(TotalTaskSpeedDele temp, string speedstring)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(temp, new object[] { speedstring });
            }
            else
            {
                TotalTaskSpeed(speedstring);
            }
        }

        public void TotalTaskSpeed(string speedstring)
        {
            lab_TotalSpeed.Text = speedstring;
        }

        public delegate void TotalTaskProcessDele(double percent);

        public void TotalTaskProcessMethod(TotalTaskProcessDele temp, double percent)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(temp, new object[] { percent });
            }
            else
            {
                TotalTaskProcess(percent);
            }
        }

        public void TotalTaskProcess(double percent)
        {
            TelroliaBarTotal.Init(percent);
        }

        public delegate void StopTimerDele(bool Istrunstop);
        public void StopTimerMethod(StopTimerDele temp, bool Istrunstop)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(temp, new object[] { Istrunstop });
            }
            else
            {
                StopTimer(Istrunstop);
            }
        }

        public void StopTimer(bool Istrunstop)
        {
            try
            {
                if (Istrunstop)
                {
                    Mark_th_current = false;
                    Mark_th_long = false;
                }
                else
                {
                    Mark_th_current = true;
                    Mark_th_long = true;
                }
            }
            catch (Exception ex)
            {

            }
        }

        public delegate void InitTotalDele();
        public void InitTotalMethod(InitTotalDele temp)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(temp);
            }
            else
            {
                RealInitTotal();
            }
        }

        public void RealInitTotal()
        {
            try
            {
                TelroliaBarTotal.Init(100);
                lab_TotalState.Text = "你当前没有下载中任务";
                lab_TotalSpeed.Text = "";
                toolTip1.SetToolTip(lab_TotalState, null);
            }
            catch (Exception ex)
            {
            }
        }

        public void ReInitAllList()
        {
            // The reload runs on the long timer's own thread, so the timers stay paused until it
            // has finished.
            StopTimerMethod(new StopTimerDele(StopTimer), true);
            SocketMethod.ThreadMainFormGetDownloadedFile(this);
            StopTimerMethod(new StopTimerDele(StopTimer), false);
        }

        private void Thread_CurrentTaskTimer(object data)
        {
            while (true)
            {
                if (Mark_th_current == false)
                {
                    Thread.Sleep(1000);
                    continue;
                }

                if (lab_TotalState.Tag == null)
                {
                    Thread.Sleep(1000);
                    continue;
                }

                galroTia.Model.DownloadClass tempdownitem = (galroTia.Model.DownloadClass)lab_TotalState.Tag;
                if (tempdownitem.Status == "3")//正在下载
                {
                    DownloadClass tempitem = new DownloadClass();
                    tempitem.TaskID = tempdownitem.TaskID;
                    tempitem.MyMainForm = this;
                    ThreadPool.QueueUserWorkItem(new WaitCallback(SocketMethod.ThreadGetSingleDownloadedFile), tempitem);
                }
                Thread.Sleep(1000);
            }
        }

        private void Thread_GetPath(object data)
        {
            while (true)
            {
                if (DownloadSavingPath != "")
                {
                    break;
                }
                if (!TaskSocket.Ping(ProgramDefine.WebIP))
                {
                    Thread.Sleep(1000);
                    continue;
                }
                ThreadPool.QueueUserWorkItem(new WaitCallback(SocketMethod.ThreadGetDownloadPath), this);
                Thread.Sleep(2000);
            }
        }

        private void Thread_LongTimer(object data)
        {
            while (true)
            {
                if (Mark_th_long == false)
                {
                    Thread.Sleep(1000);
                    continue;
                }
                ThreadPool.QueueUserWorkItem(new WaitCallback(SocketMethod.ThreadGetTotalState), this);
                if (TotalState != OldTotalState && TotalState != "")
                {
        #if DEBUG
                    System.Diagnostics.Debug.WriteLine("TotalState  SNAP:  重新加载状态改变");
        #endif                  
                    OldTotalState = TotalState;
                    ReInitAllList();

                }
                Thread.Sleep(2000);
            }
        }

        private void panel_downadd_Paint(object sender, PaintEventArgs e)
        {
            ControlPaint.DrawBorder(e.Graphics, panel_downadd.ClientRectangle, borderColor, 0, ButtonBorderStyle.Solid, borderColor, 1, ButtonBorderStyle.Solid, borderColor, 0, ButtonBorderStyle.Solid, borderColor, 0, ButtonBorderStyle.Solid);
        }

        private void FilesView2_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        public delegate void AddItemInterFace(ListViewItem item);
        public delegate void FillDeskTopInterFace();
        public delegate void FillViewMethod(ListView llistview, string FullName);
        public delegate string FlashGetPathMethod(string type);
        public delegate void FlashMethod();
        public delegate void NetAddItemInterFace(ListViewItem item);
        public delegate void NetSettingInterFace(bool IsBusy);
        public delegate void SettingInterFace(bool IsBusy);
        public delegate void setsendWFriendwritestr();
        public delegate void waitingHandleControl(galroTia.Common.FileCopy tempcopy, int tPercentage);
        public delegate void writestr();

    }
}
