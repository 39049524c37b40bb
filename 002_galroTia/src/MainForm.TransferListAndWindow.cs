/*
 * Handles the transfer list's cancel, delete, pause and resume commands, the borderless window's
 * dragging, painting, minimise, maximise and close, and the hover and press images of its buttons.
 * Transfer rows are matched by ListViewItem reference against two sources:
 * CopyListHistory/CopyList for local copies, and each friend's TelroliaFileInfoHistory for peer
 * transfers. The checkbox in column 0 selects a row, and its other cells are embedded controls
 * (progress bar, speed label, status label) looked up by the index kept in the item's Tag.
 * Maximise and restore recompute the two table layouts and then widen or reset the path boxes,
 * combos and navigation buttons from the extra width.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using System.Resources;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;

using log4net;
using System.Security.Principal;
using ITHit.WebDAV.Client;
using System.Web;
using galroTia.Common;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace galroTia
{
    /// <summary>
    /// FileBrowser에 사용되는 로컬, 서버 영역의 행위에 대해 정의 합니다.
    /// </summary>
    public partial class MainForm : Form
    {

        #region fTranList

        /// <summary>
        /// Cancels every checked row that is still waiting or running. Rows in any other state keep
        /// their labels and status. A row can match both a local copy task and a friend transfer,
        /// and each match is handled on its own.
        /// </summary>
        private void fCancelTranList()
        {
	
            int i = 0;
            for (i = 0; i < TranListViewex.Items.Count; i++)
            {
                // The Tag index, not the row's position, addresses the embedded controls, because
                // positions shift when rows are removed while the Tag stays with its item.
                int index = (int)TranListViewex.Items[i].Tag;
                CheckBox cbBox = (CheckBox)TranListViewex.GetEmbeddedControl(0, index);
                if (cbBox.Checked == false)
                {
                    continue;
                }
                // Local copy tasks: only a task that is waiting or in progress is switched to
                // DONE_CANCEL, and its speed label drops to zero while its status label shows the
                // cancel text.
                if (CopyListHistory.Count > 0)
                {
                    for (int j = 0; j < CopyListHistory.Count; j++)
                    {
                        if (TranListViewex.Items[i].Equals(CopyListHistory[j].tListitem))
                        {
                            if (CopyListHistory[j].boxTranStatus == DONE_WAITING || CopyListHistory[j].boxTranStatus == DONE_DOING)
                            {
                                Label lblInstant = (Label)TranListViewex.GetEmbeddedControl(4, index);
                                Label lblStatus = (Label)TranListViewex.GetEmbeddedControl(5, index);
                                lblInstant.Text = PublicCommon.CountSize(0) + "/s";
                                lblStatus.Text = pResource.GetString("canceltip", Thread.CurrentThread.CurrentCulture);
                                // The entry is found in CopyList by reference and gets the same
                                // DONE_CANCEL status as the history entry.
                                CopyList.FirstOrDefault(p => p == CopyListHistory[j]).boxTranStatus = DONE_CANCEL;
                                CopyListHistory[j].boxTranStatus = DONE_CANCEL;
                                // A paused worker is released, so that it sees the cancel.
                                CopyListHistory[j].manualReset.Set();
                            }
                        }
                    }
                }
                // Friend transfers: each matching active entry gets its status changed through
                // fChangeStatus, and the peer is told about the cancel.
                foreach (TelroliaFriend friend in myFriends)
                {
                    for (int m = 0; m < friend.TelroliaFileInfoHistory.Count; m++)
                    {
                        if (TranListViewex.Items[i].Equals(friend.TelroliaFileInfoHistory[m].tListitem))
                        {
                            if (friend.TelroliaFileInfoHistory[m].filestatus == DONE_WAITING || friend.TelroliaFileInfoHistory[m].filestatus == DONE_DOING)
                            {
                                Label lblInstant = (Label)TranListViewex.GetEmbeddedControl(4, index);
                                Label lblStatus = (Label)TranListViewex.GetEmbeddedControl(5, index);
                                lblInstant.Text = PublicCommon.CountSize(0) + "/s";
                                lblStatus.Text = pResource.GetString("canceltip", Thread.CurrentThread.CurrentCulture);
                                fChangeStatus(friend, friend.TelroliaFileInfoHistory[m].fileIdent, DONE_CANCEL);

                                // The cancel notice is an XML message with code 302 and action
                                // CANCEL, which names the file only by its fileName.
                                string SendMsg = string.Format("<?xml version='1.0' encoding='utf-8'?><MSG_INF  code ='302' index='302' >" +
                                                               "<FILE  name='{0}' action='CANCEL' /></MSG_INF>", friend.TelroliaFileInfoHistory[m].fileName);
                               
                                byte[] sendbytes = Encoding.UTF8.GetBytes(SendMsg);
                                Socket CsrvSocket = friend.TelroliaFileInfoHistory[m].Parent.UdpSocket;
                                // The notice goes as one UDP datagram to the peer's IP on port
                                // 8888, through the socket held by the entry's Parent; no reply is
                                // awaited here.
                                IPEndPoint ep = new IPEndPoint(friend.TelroliaFileInfoHistory[m].Parent.IPpoint, 8888);
                                CsrvSocket.SendTo(sendbytes, ep);


                            }
                        }
                        else
                        {
                            continue;
                        }
                    }

                }
               
                
            }
        }
        /// <summary>
        /// Removes checked rows whose transfers are no longer waiting or running, in two passes:
        /// the first for local copy history and the second for friend histories. Checked rows that
        /// are still active stay in place, so they must be cancelled before they can be deleted.
        /// </summary>
        private void fDelTranList()
        {
            int i = 0;
            int j = 0;
            for (i=0; i < TranListViewex.Items.Count; i++)
            {
                // Both passes read the checkbox through the Tag index, because that index stays
                // valid after earlier rows have been removed.
                int index = (int)TranListViewex.Items[i].Tag;
                CheckBox cbBox = (CheckBox)TranListViewex.GetEmbeddedControl(0, index);
                if (cbBox.Checked == false)
                {
                    continue;
                }

                // With an empty CopyListHistory this pass skips every row, and only the friend
                // pass below can delete anything.
                if (CopyListHistory.Count > 0)
                {
                    bool fileCopydelete = false;
                    for (j = 0; j < CopyListHistory.Count; j++)
                    {
                        if (TranListViewex.Items[i].Equals(CopyListHistory[j].tListitem))
                        {
                            // Only finished, cancelled or other non-active entries qualify, while
                            // waiting or in-progress entries are left untouched.
                            if (CopyListHistory[j].boxTranStatus != DONE_WAITING
                                && CopyListHistory[j].boxTranStatus != DONE_DOING)
                            {

                                // The history entry is dropped first. Then the row's four embedded
                                // controls (checkbox, progress bar, speed and status labels) are
                                // detached before the row itself, so none stay drawn over the
                                // list.
                                CopyListHistory.Remove(CopyListHistory[j]);
                                try
                                {
                                    CheckBox cbi = (CheckBox)TranListViewex.GetEmbeddedControl(0, index);
                                    Label lbi = (Label)TranListViewex.GetEmbeddedControl(4, index);
                                    Label lb = (Label)TranListViewex.GetEmbeddedControl(5, index);

                                    ProgressBar p = TranListViewex.GetEmbeddedControl(3, index) as ProgressBar;
                                    TranListViewex.RemoveEmbeddedControl(cbi);
                                    TranListViewex.RemoveEmbeddedControl(lbi);
                                    TranListViewex.RemoveEmbeddedControl(lb);
                                    TranListViewex.RemoveEmbeddedControl(p);
                                }
                                catch (Exception ex)
                                {
                                    // A failure to detach the controls is shown to the user, and
                                    // the row is still removed afterwards.
                                    MessageBox.Show(ex.ToString());
                                }
                                // Removing row i shifts the following rows up by one, which is why
                                // i is stepped back below.
                                TranListViewex.Items.Remove(TranListViewex.Items[i]);
                                j--;
                                fileCopydelete = true;
                            }
                            if (fileCopydelete)
                                break;
                        }

                    }
                    // Stepping i back makes the loop test the row that moved into slot i. Example:
                    // with rows A, B and C, deleting A at i=0 makes B the new row 0, and i returns
                    // to 0 instead of skipping B.
                    if (fileCopydelete) i--;
                }
                else
                {
                    continue;
                }
                
            }
	    // The second pass rescans from the first row, because the first pass may have changed
	    // which rows sit at which positions.
	    for (i = 0; i < TranListViewex.Items.Count; i++)
	    {
                int index = (int)TranListViewex.Items[i].Tag;
                CheckBox cbBox = (CheckBox)TranListViewex.GetEmbeddedControl(0, index);
                if (cbBox.Checked == false)
                {
                    continue;
                }
                bool fileHistorydelete = false;
                foreach (TelroliaFriend hFriend in myFriends)
                {
                    for (j = 0; j < hFriend.TelroliaFileInfoHistory.Count; j++)
                    {
                        if (TranListViewex.Items[i].Equals(hFriend.TelroliaFileInfoHistory[j].tListitem))
                        {
                            if (hFriend.TelroliaFileInfoHistory[j].filestatus != DONE_WAITING
                                && hFriend.TelroliaFileInfoHistory[j].filestatus != DONE_DOING)
                            {
                                // Unlike the first pass, a failure while detaching controls here
                                // is ignored without any message.
                                try
                                {
                                    CheckBox cbi = (CheckBox)TranListViewex.GetEmbeddedControl(0, index);
                                    Label lbi = (Label)TranListViewex.GetEmbeddedControl(4, index);
                                    Label lb = (Label)TranListViewex.GetEmbeddedControl(5, index);

                                    ProgressBar p = TranListViewex.GetEmbeddedControl(3, index) as ProgressBar;
                                    TranListViewex.RemoveEmbeddedControl(cbi);
                                    TranListViewex.RemoveEmbeddedControl(lbi);
                                    TranListViewex.RemoveEmbeddedControl(lb);
                                    TranListViewex.RemoveEmbeddedControl(p);
                                }
                                catch (Exception ex)
                                {
                                }
                                TranListViewex.Items.Remove(TranListViewex.Items[i]);
                                // The friend's history entry is removed together with the row, so
                                // it no longer matches anything on later scans.
                                hFriend.TelroliaFileInfoHistory.Remove(hFriend.TelroliaFileInfoHistory[j]);
                                fileHistorydelete = true;
                            }
                            else
                            {
                                continue;
                            }
                            if (fileHistorydelete)
                                break;
                        }
                        
                    }
                    // Once a row is deleted, the search over other friends stops, because the row
                    // index now points at a different item.
                    if (fileHistorydelete)
                        break;
                }
                // As in the first pass, i steps back so the row that moved into this slot is
                // checked too.
                if (fileHistorydelete) i--;
	    }

            
        }
        #endregion

        #region Events


        /// <summary>
        /// Pause works only on local copy tasks in CopyList. Resetting a task's manualReset event
        /// is what holds the task, and cancel or Continue sets it again.
        /// </summary>
        private void TrantoolStripPuss_Click(object sender, EventArgs e)
        {
            if ((TranListViewex.SelectedIndices.Count > 0))
            {
                // The SelectedIndices count bounds the loop, while SelectedItems supplies the
                // items. Every task whose list item is a selected row is paused.
                for (int i = 0; i < TranListViewex.SelectedIndices.Count; i++)
                {

                    foreach (FileCopy copyTask in CopyList)
                    {
                        if (TranListViewex.SelectedItems[i].Equals(copyTask.tListitem))
                        {
                            copyTask.manualReset.Reset();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resumes paused local copy tasks for the selected rows by setting their manualReset
        /// event. Friend transfers are not affected.
        /// </summary>
        private void TrantoolStripContinue_Click(object sender, EventArgs e)
        {
            if ((TranListViewex.SelectedIndices.Count > 0))
            {
                for (int i = 0; i < TranListViewex.SelectedIndices.Count; i++)
                {
                    foreach (FileCopy copyTask in CopyList)
                    {
                        if (TranListViewex.SelectedItems[i].Equals(copyTask.tListitem))
                        {
                            copyTask.manualReset.Set();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cancel runs only if fSelectedTran reports a selection; otherwise it shows a warning.
        /// Afterwards the select-all box and every row checkbox are cleared and the status text is
        /// emptied.
        /// </summary>
        private void TrantoolStripCancel_Click(object sender, EventArgs e)
        {
            if (fSelectedTran())
            {
                fCancelTranList();
                cbTranAllselect.Checked = false;
                UncheckAll();
                labStatus.Text = "";
            }
            else
            {
                MessageBox.Show(pResource.GetString("selecttip", Thread.CurrentThread.CurrentCulture), "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Delete follows the same gate and the same cleanup as Cancel, but runs fDelTranList
        /// instead.
        /// </summary>
        private void TrantoolStripDel_Click(object sender, EventArgs e)
        {

            if (fSelectedTran())
            {
                fDelTranList();
                // Setting select-all to true and then false changes its state both ways even when
                // it was already false, so any handler tied to its change runs before UncheckAll.
                cbTranAllselect.Checked = true;
                cbTranAllselect.Checked = false;
                UncheckAll();
                labStatus.Text = "";
            }
            else
            {
                MessageBox.Show(pResource.GetString("selecttip", Thread.CurrentThread.CurrentCulture), "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// 경계선을 그려줍니다.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Draws a one-pixel black frame along the form's edges. Width - 1 and Height - 1 keep
            // the right and bottom lines inside the visible area.
            e.Graphics.DrawRectangle(Pens.Black, 0, 0, this.Width - 1, this.Height - 1);
        }

        private void panel1_DoubleClick(object sender, EventArgs e)
        {
            fWinHeadinit();
        }

        private void panel2_DoubleClick(object sender, EventArgs e)
        {
            fWinHeadinit();

        }

        /// <summary>
        /// A left press on the title panel records the negated cursor offset inside the panel and
        /// starts the drag.
        /// </summary>
        private void panel1_MouseDown(object sender, MouseEventArgs e)
        {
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
                // Adding the negated offset to the screen cursor position keeps the grab point
                // under the cursor. Example: a press at (10, 5) with the cursor at screen (500,
                // 300) puts the form at (490, 295).
                mouseSet.Offset(mouseOff.X, mouseOff.Y);  //设置移动后的位置
                Location = mouseSet;
            }
        }

        private void panel1_MouseUp(object sender, MouseEventArgs e)
        {
            if (leftFlag)
            {
                // Releasing the mouse ends the drag, so later moves no longer move the form.
                leftFlag = false;//释放鼠标后标注为false;
            }
        }

        private void panel2_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // panel2 keeps its own offset and flag, so a drag on it is tracked apart from a
                // drag on panel1.
                mouseOff1 = new Point(-e.X, -e.Y); //得到变量的值
                leftFlag1 = true;                  //点击左键按下时标注为true;
            }
        }

        private void panel2_MouseMove(object sender, MouseEventArgs e)
        {
            if (leftFlag1)
            {
                Point mouseSet = Control.MousePosition;
                // The form is also moved 432 pixels further left than the cursor offset alone.
                // Example: a press at (10, 5) with the cursor at (900, 300) places the form at
                // (458, 295).
                mouseSet.Offset(mouseOff1.X - 432, mouseOff1.Y);  //设置移动后的位置
                Location = mouseSet;
            }
        }

        private void panel2_MouseUp(object sender, MouseEventArgs e)
        {
            if (leftFlag1)
            {
                leftFlag1 = false;//释放鼠标后标注为false;
            }
        }


        /// <summary>
        /// The friend and Wi-Fi buttons swap between their _s image on hover and their _n image on
        /// leave; the image names come from ProgramDefine.
        /// </summary>
        private void PBFriend_MouseHover(object sender, EventArgs e)
        {
            PBFriend.Image = (Image)imageResource.GetObject(ProgramDefine.FriendImageName_s);
        }

        private void PBFriend_MouseLeave(object sender, EventArgs e)
        {
                     PBFriend.Image = (Image)imageResource.GetObject(ProgramDefine.FriendImageName_n);
        }

        private void PBWifi_MouseHover(object sender, EventArgs e)
        {
            PBWifi.Image = (Image)imageResource.GetObject(ProgramDefine.WifiImageName_s);
        }

        private void PBWifi_MouseLeave(object sender, EventArgs e)
        {
            PBWifi.Image = (Image)imageResource.GetObject(ProgramDefine.WifiImageName_n);
        }

        /// <summary>
        /// The two Wi-Fi pictures act as one toggle: a click hides the clicked one, shows the other
        /// and sets the matching status text.
        /// </summary>
        private void PBWIFIon_Click(object sender, EventArgs e)
        {
            PBWIFIoff.Visible = true;
            PBWIFIon.Visible = false;
            labStatus.Text = pResource.GetString("statuswait", Thread.CurrentThread.CurrentCulture);
        }

        private void PBWIFIoff_Click(object sender, EventArgs e)
        {
            PBWIFIoff.Visible = false;
            PBWIFIon.Visible = true;
            labStatus.Text = pResource.GetString("statusdone", Thread.CurrentThread.CurrentCulture);
        }

        /// <summary>
        /// Button images follow one pattern: _s on hover, _p while pressed, and _n on leave or
        /// release.
        /// </summary>
        private void PBLocalback_MouseHover(object sender, EventArgs e)
        {
            PBLocalback.Image = (Image)imageResource.GetObject("icon_back_s");
        }

        private void PBLocalback_MouseLeave(object sender, EventArgs e)
        {

            PBLocalback.Image = (Image)imageResource.GetObject("icon_back_n");
        }

        /// <summary>
        /// Backward navigation runs on mouse-up from any button, after the normal image is
        /// restored. The Click handler below does nothing.
        /// </summary>
        private void PBLocalback_MouseUp(object sender, MouseEventArgs e)
        {
            PBLocalback.Image = (Image)imageResource.GetObject("icon_back_n");
            LocalBackward();
        }

        private void PBLocalback_MouseDown(object sender, MouseEventArgs e)
        {
            PBLocalback.Image = (Image)imageResource.GetObject("icon_back_p");

        }
        private void PBLocalback_Click(object sender, EventArgs e)
        {
        }


        private void PBNetBack_MouseHover(object sender, EventArgs e)
        {
            PBNetBack.Image = (Image)imageResource.GetObject("icon_back_s");
        }

        private void PBNetBack_MouseLeave(object sender, EventArgs e)
        {

            PBNetBack.Image = (Image)imageResource.GetObject("icon_back_n");
        }


        private void PBNetFalsh_MouseHover(object sender, EventArgs e)
        {
            PBNetFalsh.Image = (Image)imageResource.GetObject("icon_refresh_s");
        }

        private void PBNetFalsh_MouseLeave(object sender, EventArgs e)
        {
            PBNetFalsh.Image = (Image)imageResource.GetObject("icon_refresh_n");
        }


        /// <summary>
        /// 웹혼화면으로 이동
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void panelWeb_MouseHover(object sender, EventArgs e)
        {
            // The web and shop panels and labels all call hideallpic with the same codes: 3 on
            // hover and enter, 1 on leave, and 2 on click before the page opens.
            hideallpic(3, "web");
        }

        private void panelWeb_MouseLeave(object sender, EventArgs e)
        {
            hideallpic(1, "web");
        }

        private void panelWeb_MouseClick(object sender, MouseEventArgs e)
        {
            hideallpic(2, "web");
            // Process.Start with the address string opens it through the shell, which usually
            // means the default browser.
            Process.Start(_telroliaMainWeb);
        }

        private void panelWeb_MouseEnter(object sender, EventArgs e)
        {
            hideallpic(3, "web");
        }


        /// <summary>
        /// 웹혼화면으로 이동
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void label3_MouseHover(object sender, EventArgs e)
        {
            hideallpic(3, "web");
        }

        private void label3_MouseLeave(object sender, EventArgs e)
        {
            hideallpic(1, "web");
        }

        private void label3_MouseClick(object sender, MouseEventArgs e)
        {
            hideallpic(2, "web");
            Process.Start(_telroliaMainWeb);
        }

        private void label3_MouseEnter(object sender, EventArgs e)
        {
            hideallpic(3, "web");
        }



        /// <summary>
        /// 헨디을 소통하기
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void panelShop_MouseHover(object sender, EventArgs e)
        {
            hideallpic(3, "shop");
        }

        private void panelShop_MouseLeave(object sender, EventArgs e)
        {
            hideallpic(1, "shop");
        }

        private void panelShop_MouseClick(object sender, MouseEventArgs e)
        {
            hideallpic(2, "shop");
            Process.Start(_telroliaShopWeb);

        }

        private void panelShop_MouseEnter(object sender, EventArgs e)
        {
            hideallpic(3, "shop");
        }


        /// <summary>
        /// 헨디을 소통하기
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void label4_MouseHover(object sender, EventArgs e)
        {
            hideallpic(3, "shop");

        }

        private void label4_MouseLeave(object sender, EventArgs e)
        {
            hideallpic(1, "shop");
        }

        private void label4_MouseClick(object sender, MouseEventArgs e)
        {
            hideallpic(2, "shop");
            Process.Start(_telroliaShopWeb);
        }

        private void label4_MouseEnter(object sender, EventArgs e)
        {
            hideallpic(3, "shop");

        }
        private void PBLocal_MouseHover(object sender, EventArgs e)
        {
            PBLocal.Image = (Image)imageResource.GetObject("icon_local_s");
        }

        private void PBLocal_MouseLeave(object sender, EventArgs e)
        {
            PBLocal.Image = (Image)imageResource.GetObject("icon_local_n");
        }

        private void PBLocal_MouseDown(object sender, MouseEventArgs e)
        {
            PBLocal.Image = (Image)imageResource.GetObject("icon_local_p");

        }

        private void PBLocal_MouseUp(object sender, MouseEventArgs e)
        {
            PBLocal.Image = (Image)imageResource.GetObject("icon_local_n");
        }

        private void PBWeb_MouseDown(object sender, MouseEventArgs e)
        {
            // Web, shop, help, minimise, maximise and close react only to the left button, both
            // for the pressed image and for the action on release.
            if (e.Button == MouseButtons.Left)
                PBWeb.Image = (Image)imageResource.GetObject("icon_web_p");
        }

        private void PBWeb_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // The main web page opens on release, not on click, and then the image returns to
                // normal.
                Process.Start(_telroliaMainWeb);
                PBWeb.Image = (Image)imageResource.GetObject("icon_web_n");
            }
        }

        private void PBShop_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
                PBShop.Image = (Image)imageResource.GetObject("icon_shop_p");
        }

        private void PBShop_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                Process.Start(_telroliaShopWeb);
                PBShop.Image = (Image)imageResource.GetObject("icon_shop_n");
            }
        }



        private void PBwinHelp_MouseHover(object sender, EventArgs e)
        {
            PBwinHelp.Image = (Image)imageResource.GetObject("web_set_s");
        }

        private void PBwinHelp_MouseLeave(object sender, EventArgs e)
        {
            PBwinHelp.Image = (Image)imageResource.GetObject("web_set_n");
        }

        private void PBwinHelp_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
                PBwinHelp.Image = (Image)imageResource.GetObject("web_set_p");
        }

        private void PBwinHelp_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // The help menu pops up 110 pixels right of the button's left edge and 5 pixels
                // below its bottom edge.
                MenuStripHelp.Show(PBwinHelp, new Point(110, PBwinHelp.Height + 5));
                // The menu's RightToLeft is set to No after it is shown.
                MenuStripHelp.RightToLeft = RightToLeft.No;
                PBwinHelp.Image = (Image)imageResource.GetObject("web_set_n");
            }
        }

        private void PBwinsmall_MouseHover(object sender, EventArgs e)
        {
            PBwinsmall.Image = (Image)imageResource.GetObject("web_least_s");
        }

        private void PBwinsmall_MouseLeave(object sender, EventArgs e)
        {
            PBwinsmall.Image = (Image)imageResource.GetObject("web_least_n");
        }

        private void PBwinsmall_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
                PBwinsmall.Image = (Image)imageResource.GetObject("web_least_p");
        }

        private void PBwinsmall_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // WindowState is set as well after the minimize command, as the maximize button
                // does. The restore image is set after the call.
                HandleInstance.ShowWindow(Handle, HandleInstance.SW_SHOWMINIMIZED);
                this.WindowState = FormWindowState.Minimized;
                PBwinsmall.Image = (Image)imageResource.GetObject("web_least_n");
            }
        }

        private void PBwinbig_MouseHover(object sender, EventArgs e)
        {
            // The maximise button's image depends on the current window state. When maximised it
            // shows the web_small set, and otherwise the web_big set, on hover, leave and press.
            if (WindowState == FormWindowState.Maximized)
            {
                PBwinbig.Image = (Image)imageResource.GetObject("web_small_s");
            }
            else
            {
                PBwinbig.Image = (Image)imageResource.GetObject("web_big_s");
            }
        }

        private void PBwinbig_MouseLeave(object sender, EventArgs e)
        {
            if (WindowState == FormWindowState.Maximized)
            {
                PBwinbig.Image = (Image)imageResource.GetObject("web_small_n");
            }
            else
            {
                PBwinbig.Image = (Image)imageResource.GetObject("web_big_n");
            }
        }

        private void PBwinbig_MouseDown(object sender, MouseEventArgs e)
        {
            // The if/else below is the body of the left-button check, so other buttons leave the
            // image as it is.
            if (e.Button == MouseButtons.Left)

                if (WindowState == FormWindowState.Maximized)
                {
                    PBwinbig.Image = (Image)imageResource.GetObject("web_small_p");
                }
                else
                {
                    PBwinbig.Image = (Image)imageResource.GetObject("web_big_p");
                }
        }

        private void PBwinbig_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Release toggles between maximised and normal through fWinHeadinit, which also
                // resets the button image.
                fWinHeadinit();

            }
        }

        private void PBwinclose_MouseHover(object sender, EventArgs e)
        {
            PBwinclose.Image = (Image)imageResource.GetObject("web_close_s");
        }

        private void PBwinclose_MouseLeave(object sender, EventArgs e)
        {
            PBwinclose.Image = (Image)imageResource.GetObject("web_close_n");
        }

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
                // Before closing, the pending input data is cleared in memory and the InputFiles
                // node under SoftwareConfig is cleared in the config.
                SystemInputData = string.Empty;
                configHelper.ClearNodeSetting("SoftwareConfig", "InputFiles");
                Close();
                
                PBwinclose.Image = (Image)imageResource.GetObject("web_close_n");
            }
        }



        private void ListWfriend_MouseMove(object sender, MouseEventArgs e)
        {
            if (ListWfriend.Columns.Count > 0)
            {
                // Every mouse move over the friend list resets its three column widths to 40, 95
                // and 25, so any manual column resize lasts only until the pointer moves. It
                // assumes at least three columns once any exist.
                ListWfriend.Columns[0].Width = 40;
                ListWfriend.Columns[1].Width = 95;
                ListWfriend.Columns[2].Width = 25;
            }
        }

        /// <summary>
        /// These three pictures only open the shop page, on any click.
        /// </summary>
        private void pictureBox2_Click(object sender, EventArgs e)
        {
            Process.Start(_telroliaShopWeb);
        }

        private void pictureBox4_Click(object sender, EventArgs e)
        {
            Process.Start(_telroliaShopWeb);
        }

        private void pictureBox5_Click(object sender, EventArgs e)
        {
            Process.Start(_telroliaShopWeb);
        }
        #endregion

        #region Functions


        /// <summary>
        /// 윈도우 창의 바를 초기화하다.
        /// </summary>
        void fWinHeadinit()
        {
            // Toggles between maximised and normal, using the native zoom state to choose.
            // Maximising widens the controls relative to their current sizes, and restoring resets
            // them to fixed values, so the two branches must alternate.
            if (!HandleInstance.IsZoomed(Handle)) //不是最大化
            {
                // WindowState is set as well after the maximize command, so that WinForms reports
                // the same state.
                HandleInstance.ShowWindow(Handle, HandleInstance.SW_SHOWMAXIMIZED);                

                this.WindowState = FormWindowState.Maximized;
                // The screen width from ClientScreenWidth drives the layout here, rather than the
                // form's own width.
                int width = ClientScreenWidth;
              
                // The centre column stays 872 pixels wide. Example on a 1920-pixel screen: sideWidth =
                // (1920 - 872) / 2 = 524, which columns 0 and 2 each get, so the centre is centred.
                var sideWidth = (width - 872) / 2;
                tableLayoutPanel4.ColumnStyles[0] = new ColumnStyle(SizeType.Absolute, (float)sideWidth);
                tableLayoutPanel4.ColumnStyles[1] = new ColumnStyle(SizeType.Absolute, (float)872);
                tableLayoutPanel4.ColumnStyles[2] = new ColumnStyle(SizeType.Absolute, (float)sideWidth);

                // The lower table gets half the width beyond 866 added to each of its two columns.
                // Example at 1920: tLeft = 527, so the columns become 998 and 919.
                var tLeft = (width - 866) / 2;
                tableLayoutPanel5.ColumnStyles[0] = new ColumnStyle(SizeType.Absolute, (float)471 + tLeft);
                tableLayoutPanel5.ColumnStyles[1] = new ColumnStyle(SizeType.Absolute, (float)392 + tLeft);

                // tleftwidth recovers tLeft from the column width: 998 - 471 = 527.
                var tleftwidth = (int)tableLayoutPanel5.ColumnStyles[0].Width - 471;
                // The right side gets whatever the panel's actual width leaves after 866 and the
                // left extra, so an odd remainder goes right. Example: at a panel width of 1921,
                // 1921 - 866 - 527 = 528.
                var trightwidth = tableLayoutPanel5.Width - 866 - tleftwidth;

               
                // Widths and positions grow from their current values. This is only right if they
                // are at their normal-size values, which the restore branch sets.
                comboList.Width = comboList.Width + tleftwidth; ;
                textBoxOnLocal.Width = textBoxOnLocal.Width + tleftwidth;
                panelOnLocal.Width = panelOnLocal.Width + tleftwidth;
                ComboNetList.Width = ComboNetList.Width + trightwidth;
                textBoxOnNet.Width = textBoxOnNet.Width + trightwidth;
                panelOnNet.Width = panelOnNet.Width + trightwidth;

                // The local buttons shift by the left extra and the network buttons by the right
                // extra, so each group stays at the right end of its path area.
                PBLocalback.Location = new Point(PBLocalback.Location.X + tleftwidth, 2);
                PBLocalDown.Location = new Point(PBLocalDown.Location.X + tleftwidth, 1);
                PBNetBack.Location = new Point(PBNetBack.Location.X + trightwidth, 2);
                PBNetFalsh.Location = new Point(PBNetFalsh.Location.X + trightwidth, 2);
                PBNetDown.Location = new Point(PBNetDown.Location.X + trightwidth, 1);

                // The transfer details are reloaded with the left extra width, once the layout
                // columns are set.
                pLoadTranDetail(tleftwidth);


                ResizeFilesView();
                FilesView.Focus();
                PBwinbig.Image = (Image)imageResource.GetObject("web_small_n");
            }
            else//是最大化
            {
                // Restore resets every column, width and position to the constants of the normal
                // layout before the window itself is restored.
                PBwinbig.Image = (Image)imageResource.GetObject("web_big_p");
                tableLayoutPanel4.ColumnStyles[0] = new ColumnStyle(SizeType.Absolute, 0);
                tableLayoutPanel4.ColumnStyles[1] = new ColumnStyle(SizeType.Absolute, (float)872);
                tableLayoutPanel4.ColumnStyles[2] = new ColumnStyle(SizeType.Absolute, 0);

                tableLayoutPanel5.ColumnStyles[0] = new ColumnStyle(SizeType.Absolute, (float)471);
                tableLayoutPanel5.ColumnStyles[1] = new ColumnStyle(SizeType.Absolute, 392);
                // These widths and the button positions below match the base values that the
                // maximise branches add their extras to.
                comboList.Width = 305;
                textBoxOnLocal.Width = 265;
                ComboNetList.Width = 262;
                textBoxOnNet.Width = 239;
                panelOnLocal.Width = 305;
                panelOnNet.Width = 266;

                PBLocalback.Location = new Point(437, 2);
                PBLocalDown.Location = new Point(276, 1);
                PBNetBack.Location = new Point(333, 2);
                PBNetFalsh.Location = new Point(360, 2);
                PBNetDown.Location = new Point(236, 1);

                // The transfer details are reloaded with no extra width.
                HandleInstance.ShowWindow(Handle, HandleInstance.SW_SHOWNORMAL);

                this.WindowState = FormWindowState.Normal;
                // The transfer details are reloaded only after the window is back to normal size.
                pLoadTranDetail(0);
               


                ResizeFilesView();
                PBwinbig.Image = (Image)imageResource.GetObject("web_big_n");
            }
        }


        /// <summary>
        /// Lays out the controls for the window's current zoom state without changing that state.
        /// It rebuilds every width and position from fixed base values, so repeated calls give the
        /// same result.
        /// </summary>
        private void AutoWinHeadinit()
        {
        

            if (HandleInstance.IsZoomed(this.Handle)) //是最大化
            {
              
                // Unlike fWinHeadinit, the form's own width is used here. Example: Width 1936
                // gives sideWidth 532 and tLeft 535.
                int width = this.Width;

                var sideWidth = (width - 872) / 2;
                tableLayoutPanel4.ColumnStyles[0] = new ColumnStyle(SizeType.Absolute,(float)sideWidth);
                tableLayoutPanel4.ColumnStyles[1] = new ColumnStyle(SizeType.Absolute, (float)872);
                tableLayoutPanel4.ColumnStyles[2] = new ColumnStyle(SizeType.Absolute, (float)sideWidth);

                var tLeft = (width - 866) / 2;
                tableLayoutPanel5.ColumnStyles[0] = new ColumnStyle(SizeType.Absolute, (float)471 + tLeft);
                tableLayoutPanel5.ColumnStyles[1] = new ColumnStyle(SizeType.Absolute, (float)392 + tLeft);

                var tleftwidth = (int)tableLayoutPanel5.ColumnStyles[0].Width - 471;
                var trightwidth = tableLayoutPanel5.Width - 866 - tleftwidth;


                // Base value plus extra, not current value plus extra, keeps the sizes from
                // growing when this method runs more than once while maximised.
                comboList.Width = 305 + tleftwidth; ;
                textBoxOnLocal.Width = 265 + tleftwidth;
                panelOnLocal.Width = 305 + tleftwidth;
                ComboNetList.Width = 262 + trightwidth;
                textBoxOnNet.Width = 239 + trightwidth;
                panelOnNet.Width = 266 + trightwidth;

                PBLocalback.Location = new Point(437 + tleftwidth, 2);
                PBLocalDown.Location = new Point(276 + tleftwidth, 1);
                PBNetBack.Location = new Point(333 + trightwidth, 2);
                PBNetFalsh.Location = new Point(360 + trightwidth, 2);
                PBNetDown.Location = new Point(236 + trightwidth, 1);

                pLoadTranDetail(tleftwidth);


                ResizeFilesView();
                FilesView.Focus();
                PBwinbig.Image = (Image)imageResource.GetObject("web_small_n");
            }
            else//不是最大化
            {
              
                // The normal layout uses the same constants as the restore branch of fWinHeadinit,
                // and the details are reloaded with no extra width.
                tableLayoutPanel4.ColumnStyles[0] = new ColumnStyle(SizeType.Absolute, 0);
                tableLayoutPanel4.ColumnStyles[1] = new ColumnStyle(SizeType.Absolute, (float)872);
                tableLayoutPanel4.ColumnStyles[2] = new ColumnStyle(SizeType.Absolute, 0);

                tableLayoutPanel5.ColumnStyles[0] = new ColumnStyle(SizeType.Absolute, (float)471);
                tableLayoutPanel5.ColumnStyles[1] = new ColumnStyle(SizeType.Absolute, 392);
                comboList.Width = 305;
                textBoxOnLocal.Width = 265;
                ComboNetList.Width = 262;
                textBoxOnNet.Width = 239;
                panelOnLocal.Width = 305;
                panelOnNet.Width = 266;

                PBLocalback.Location = new Point(437, 2);
                PBLocalDown.Location = new Point(276, 1);
                PBNetBack.Location = new Point(333, 2);
                PBNetFalsh.Location = new Point(360, 2);
                PBNetDown.Location = new Point(236, 1);

 
                pLoadTranDetail(0);               
                ResizeFilesView();
               
                PBwinbig.Image = (Image)imageResource.GetObject("web_big_n");
            }
        }

        #endregion
    }
}
