/*
 * Builds and drives the main window of the file-sharing client: it sets up the borderless form's
 * images, texts and window styles, sizes the local and network file-list columns, and keeps the
 * friend-list and transfer-list checkboxes in step with their header checkboxes. The send button
 * builds an XML PUT message listing the chosen files, either those selected in FilesView or the
 * '|'-separated input files in SystemInputData. It saves that message to xmlfile and fills
 * filepathlist and filesizelist. Then, for each ticked friend without a DONE_DOING transfer, it
 * queues the names and passes "ip|xml" to SendingFilesASK. Window messages 1025 and 1027 pull
 * shared values from config to open the friend list or an add-task dialog. Closing only hides the
 * form; the tray menu's exit ends the process.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Xml;
using System.Linq;
using System.Linq.Expressions;
using System.Resources;
using System.Text;
using System.Deployment;
using System.Deployment.Application;
using System.Security.Policy;

using Microsoft.Win32;
using ListViewEmbeddedControls;

using galroTia.Common;
using System.Data;



namespace galroTia
{
	/// <summary>
	/// MainForm 
	/// </summary>
	public partial class MainForm : System.Windows.Forms.Form
	{
		#region 覆盖的方法集合
		/// <summary>
		/// Splits the width 40/20/40 when a list has more than two columns, so a 500-pixel list
		/// gets 200, 100 and 200. Convert.ToInt32 rounds, so the three columns can total a pixel
		/// more or less than the list width.
		/// </summary>
		private void ResizeFilesView()
		{
			//Local
			if (FilesView.Columns.Count > 2)
			{
				FilesView.Columns[0].Width = Convert.ToInt32((double)FilesView.Width * 0.4);
				FilesView.Columns[1].Width = Convert.ToInt32((double)FilesView.Width * 0.2);
				FilesView.Columns[2].Width = Convert.ToInt32((double)FilesView.Width * 0.4);
			}

			// A single-column local view takes the whole width; a network list with one or two
			// columns keeps its widths.
			if (FilesView.Columns.Count == 1)
			{
				FilesView.Columns[0].Width = FilesView.Width;
			}
			//NetLoad
			if (NetFileList.Columns.Count > 2)
			{
				NetFileList.Columns[0].Width = Convert.ToInt32((double)NetFileList.Width * 0.4);
				NetFileList.Columns[1].Width = Convert.ToInt32((double)NetFileList.Width * 0.2);
				NetFileList.Columns[2].Width = Convert.ToInt32((double)NetFileList.Width * 0.4);
			}
		}

		/// <summary>
		/// Loads localized texts for the current thread culture and button images from
		/// imageResource. The maximize button shows its restore image when the form is already
		/// maximized, so this also works on a form that starts maximized.
		/// </summary>
		private void InitNewForm()
		{
			labStatus.Text = pResource.GetString("statuswait", Thread.CurrentThread.CurrentCulture);
			labWifiword.Text = pResource.GetString("weiP", Thread.CurrentThread.CurrentCulture);
			label_ChangImg.Text = pResource.GetString("changeHead", Thread.CurrentThread.CurrentCulture);
			panel1.BackColor = Color.FromArgb(255, 68, 144, 209);

			PBwinsmall.Image = (Image)this.imageResource.GetObject("web_least_n");
			if (WindowState == FormWindowState.Maximized)
			{
				PBwinbig.Image = (Image)this.imageResource.GetObject("web_small_n");
			}
			else
			{
				PBwinbig.Image = (Image)this.imageResource.GetObject("web_big_n");
			}
			PBwinclose.Image = (Image)this.imageResource.GetObject("web_close_n");
			PBwinHelp.Image = (Image)this.imageResource.GetObject("web_set_n");

			PBLocalback.Image = (Image)this.imageResource.GetObject("icon_back_n");
			PBNetBack.Image = (Image)this.imageResource.GetObject("icon_back_n");
			PBNetFalsh.Image = (Image)this.imageResource.GetObject("icon_refresh_n");
			
			FormBorderStyle = FormBorderStyle.None;
			// With no border, a maximized form would cover the whole screen; capping MaximumSize
			// at the primary screen's working area keeps it off the taskbar area.
			this.MaximumSize = new Size(Screen.PrimaryScreen.WorkingArea.Width, Screen.PrimaryScreen.WorkingArea.Height);

			//初始化传输List界面
			TranListViewex.Clear();
			TranListViewex.View = View.Details;

			//初始化自定义寄宿控件的窗口状态
			AutoWinHeadinit();

			// An empty name takes the else branch of hideallpic, which resets both the web and the
			// shop buttons to their normal image.
			hideallpic(1, "");
			
			//控制最大最小化按钮(WinXP only)
			int style = GetWindowLong(new HandleRef(this, this.Handle), GWL_STYLE);
			// ORs the bits into the current style, so the other style bits are kept rather than
			// replaced.
			SetWindowLong(new HandleRef(this, this.Handle), GWL_STYLE, (style | WS_SYSMENU | WS_MINIMIZEBOX));

			HollnotifyIcon.Text = pResource.GetString("formname");
			// The icon is read from the img folder under the startup path at 16 pixels for the
			// tray and at 32 for the form; these loads sit outside the try, so a missing file
			// stops setup here.
			HollnotifyIcon.Icon = new Icon(System.Windows.Forms.Application.StartupPath + "\\img\\" + ProgramDefine.LogoIconName, 16, 16);
			this.Icon = new Icon(System.Windows.Forms.Application.StartupPath + "\\img\\" + ProgramDefine.LogoIconName, 32, 32);
			// Failures in the shell context-menu calls are swallowed, so the rest of startup is
			// not affected by them.
			try
			{
				//重写菜单项数据
				BtnSendtofriend.Text = pResource.GetString("FriendSend");
				SystemContext.IsContextNotAddMenuItem(Application.StartupPath);
				SystemContext.DelFileContextMenuItem(pResource.GetString("FriendSendTo"));

			}
			catch
			{

			}

		}
		void panelOnLocal_Paint(object sender, PaintEventArgs e)
		{
			// Draws a 1-pixel solid frame in borderColor around the panel's client area on every
			// paint.
			ControlPaint.DrawBorder(e.Graphics, this.panelOnLocal.ClientRectangle, //Border's rectangle.
						borderColor, 1, ButtonBorderStyle.Solid, //Left
						borderColor, 1, ButtonBorderStyle.Solid,//Right
						borderColor, 1, ButtonBorderStyle.Solid,//Bottom
						borderColor, 1, ButtonBorderStyle.Solid //Top
					);
		}
		#region paint
		void panelOnNet_Paint(object sender, PaintEventArgs e)
		{

			ControlPaint.DrawBorder(e.Graphics, this.panelOnNet.ClientRectangle, //Border's rectangle.
						borderColor, 1, ButtonBorderStyle.Solid, //Left
						borderColor, 1, ButtonBorderStyle.Solid,//Right
						borderColor, 1, ButtonBorderStyle.Solid,//Bottom
						borderColor, 1, ButtonBorderStyle.Solid //Top
					);
		}
		#endregion

		/// <summary>
		/// Runs reg.bat with no window and with standard output redirected. It reads all of that
		/// output before closing, so the call blocks until the batch closes its output. It then
		/// calls InitRegedit.ChangeReg and returns the command followed by the output; any
		/// exception returns only its message.
		/// </summary>
		static string AutoRegCom(string strCmd)
		{
			try
			{
				String output;

				Process p = new Process();
				ProcessStartInfo psi = new ProcessStartInfo("reg.bat");
				psi.UseShellExecute = false;//don't use shell to execute.
				psi.CreateNoWindow = true;
				psi.RedirectStandardOutput = true;
				p.StartInfo = psi;
				// Arguments are assigned after psi is attached to p; this still applies because
				// p.StartInfo holds the same object.
				psi.Arguments = "/c " + strCmd;
				p.Start();
				StreamReader sr = p.StandardOutput;
				output = sr.ReadToEnd();
				p.Close();
				output = strCmd + "\r\n" + output;
				InitRegedit.ChangeReg();
				return output;
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
		}

		#endregion

		#region 重载窗口建立参数
		/// <summary>
		/// 重载窗口建立参数，开关窗口样式。可以禁止应用程序窗口最大化
		/// </summary>
		protected override System.Windows.Forms.CreateParams CreateParams
		{
			get
			{
				//这里添加窗口Style
				CreateParams cp = base.CreateParams;
				// Adds the minimize box and system menu at window creation, so they exist even
				// though the form has no border.
				cp.Style = cp.Style | WS_MINIMIZEBOX | WS_SYSMENU;

				return cp;
			}
		}
		#endregion

		#region 自定义方法集&动画实现方法集
		/// <summary>
		/// Each button has three picture boxes (None, Click, On) and exactly one of them is made
		/// visible. changetype 1 means normal, 2 clicked and 3 highlighted, and any other value
		/// acts like 1. "shop" or "web" changes only that group; any other name, empty included,
		/// changes both.
		/// </summary>
		private void hideallpic(int changetype, string pbname)
		{
			/****网购****/
			if (pbname == "shop")
			{
				switch (changetype)
				{
					case 1://正常
						pbShopNone.Visible = true;
						pbShopClick.Visible = false;
						pbShopOn.Visible = false;
						break;

					case 2://高亮单击
						pbShopNone.Visible = false;
                        pbShopClick.Visible = true;
                        pbShopOn.Visible = false;
						break;

					case 3://高亮
						pbShopNone.Visible = false;
						pbShopClick.Visible = false;
						pbShopOn.Visible = true;
						break;

					default:
						pbShopNone.Visible = true;
						pbShopClick.Visible = false;
						pbShopOn.Visible = false;
						break;
				}
			}
			else if (pbname == "web")
			{
				switch (changetype)
				{
					case 1://正常
						pbWebNone.Visible = true;
						pbWebClick.Visible = false;
						pbWebOn.Visible = false;
						break;

					case 2://高亮一次

						pbWebNone.Visible = false;
						pbWebClick.Visible = true;
						pbWebOn.Visible = false;

						break;

					case 3://高亮

						pbWebNone.Visible = false;
						pbWebClick.Visible = false;
						pbWebOn.Visible = true;


						break;

					default:
						pbWebNone.Visible = true;
						pbWebClick.Visible = false;
						pbWebOn.Visible = false;
						break;
				}

			}
			else
			{
				switch (changetype)
				{
					case 1://正常
						pbWebNone.Visible = true;
						pbWebClick.Visible = false;
						pbWebOn.Visible = false;

						pbShopNone.Visible = true;
						pbShopClick.Visible = false;
						pbShopOn.Visible = false;
						break;

					case 2://高亮一次
						pbWebNone.Visible = false;
						pbWebClick.Visible = true;
						pbWebOn.Visible = false;

						pbShopNone.Visible = false;
						pbShopClick.Visible = true;
						pbShopOn.Visible = false;

						break;

					case 3://高亮

						pbWebNone.Visible = false;
						pbWebClick.Visible = false;
						pbWebOn.Visible = true;

						pbShopNone.Visible = false;
						pbShopClick.Visible = false;
						pbShopOn.Visible = true;

						break;

					default:
						pbWebNone.Visible = true;
						pbWebClick.Visible = false;
						pbWebOn.Visible = false;

						pbShopNone.Visible = true;
						pbShopClick.Visible = false;
						pbShopOn.Visible = false;
						break;
				}
			}
		}

		private void comboList_MeasureItem(object sender, System.Windows.Forms.MeasureItemEventArgs e)
		{

			// Every owner-drawn item in the combo list gets a fixed height of 80 pixels.
			e.ItemHeight = 80;
		}
		private void splitContainer2_Panel1_Resize(object sender, EventArgs e)
		{

		}
		private void PBFriend_Click(object sender, EventArgs e)
		{
			Type t = sender.GetType();

			// When opened from a menu item, the picture box keeps its current image and only the
			// friend panel opens.
			if (t != typeof(ToolStripMenuItem))
			{
				PBFriend.Image = (Image)imageResource.GetObject(ProgramDefine.FriendImageName_p);
			}

			OpenFriendList();

			// The panel columns change size, so the file-list columns are recomputed afterwards.
			ResizeFilesView();
		}

		private void OpenFriendList()
		{
			// Cached friend images are cleared before the list is rebuilt, so stale pictures are
			// not reused.
			myFriendsImage.Clear();
			initfriendLIst();

			labStatus.Text = "";

			// Fixes the friend column at 175 pixels and the next at 296, undoing the 0%/100% split
			// set by PBLocal_Click.
			panelFriend.ColumnStyles[0] = new ColumnStyle(System.Windows.Forms.SizeType.Absolute, 175);
			panelFriend.ColumnStyles[1] = new ColumnStyle(System.Windows.Forms.SizeType.Absolute, 296F);

			// SendingASK runs on a thread-pool thread, so this handler returns without waiting for
			// it.
			ThreadPool.QueueUserWorkItem(new WaitCallback(SendingASK));
		}

        private void PBWifi_Click(object sender, EventArgs e)
        {
            PBWifi.Image = (Image)imageResource.GetObject(ProgramDefine.WifiImageName_p);
            initBox();
        }

		/// <summary>
		/// A column whose Tag holds a number is pinned to that width, and a user resize is set
		/// back. The reset raises this event again, but by then the width matches, so it stops. A
		/// Tag that is not an integer makes int.Parse throw.
		/// </summary>
		private void ListWfriend_ColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
		{
			ColumnHeader header = ListWfriend.Columns[e.ColumnIndex];
			if (header.Tag != null)
			{
				int width = int.Parse(header.Tag.ToString());
				if (width != header.Width)
				{
					header.Width = width;
				}
			}
		}

		private void initBox()
		{
			//init list view
			ComboNetList.Text = string.Format(@"\\{0}\", boxpath);
			NetFileList.ContextMenuStrip = MenuStriptNet;
			if (Ping(ComboNetList.Text.Replace(@"\", "")))
			{
				labStatus.Text = pResource.GetString("connok", Thread.CurrentThread.CurrentCulture);
				fLoad();
			}
			else
			{
				// When the ping fails the network list is emptied, so no stale entries stay
				// visible.
				NetFileList.Clear();
				labStatus.Text = pResource.GetString("connecterror", Thread.CurrentThread.CurrentCulture);

			}
		}

		/// <summary>
		/// Unticks the column-2 checkbox of every friend row; Items[i].Index equals i here.
		/// </summary>
		private void fResetFriend()
		{
			if (ListWfriend.Items.Count > 0)
			{
				for (int i = 0; i < ListWfriend.Items.Count; i++)
				{
					int itemIndex = ListWfriend.Items[i].Index;
					CheckBox cb = (CheckBox)ListWfriend.GetEmbeddedControl(2, itemIndex);
					cb.Checked = false;
				}
			}
		}

		/// <summary>
		/// Returns true if any friend row's column-2 box is ticked and false for an empty list; the
		/// loop keeps scanning after the first hit.
		/// </summary>
		private bool fSelectedFriend()
		{
			bool isTran = false;
			if (ListWfriend.Items.Count > 0)
			{
				for (int i = 0; i < ListWfriend.Items.Count; i++)
				{
					int itemIndex = ListWfriend.Items[i].Index;
					CheckBox cb = (CheckBox)ListWfriend.GetEmbeddedControl(2, itemIndex);
					if (cb.Checked)
					{
						isTran = true;
					}
				}

			}

			return isTran;
		}

		private void BtnSendtofriend_Click(object sender, EventArgs e)
		{

			// Both tables are recreated on every click, so names from an earlier send are not
			// offered again.
			filepathlist = new Hashtable();
			filesizelist = new Hashtable();
			// Both halves of the condition differ only in the SystemInputData test, so this branch
			// runs whenever at least one local file is selected.
			if (FilesView.SelectedIndices.Count > 0 && SystemInputData == string.Empty || FilesView.SelectedIndices.Count > 0 && SystemInputData != string.Empty)
			{
				// The limit is checked against the selection before any XML is built, so nothing
				// is saved when there are too many files.
				if (FilesView.SelectedIndices.Count > MaxBoxTranCount)
				{
					string TopCount = pResource.GetString("trantopcount", Thread.CurrentThread.CurrentCulture) + MaxBoxTranCount;
					MessageBox.Show(TopCount, pResource.GetString("warningtip", Thread.CurrentThread.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				XmlDocument xmldoc = new XmlDocument();
				xmldoc.LoadXml("<?xml version='1.0' encoding='utf-8'?>" + "<MSG_INF  code ='301' index='301' >" + "<ACTION>  PUT </ACTION>" + "</MSG_INF>");
				for (int i = 0; i < FilesView.SelectedItems.Count; i++)
				{

					// Each local row's Tag holds the full path; files that no longer exist are
					// silently left out of the message.
					string fpath = FilesView.SelectedItems[i].Tag.ToString();
					FileInfo myFile = new FileInfo(fpath);
					if (myFile.Exists)//检查文件是否存在
					{
						XmlNode XN = xmldoc.SelectSingleNode("MSG_INF");
						XmlElement xe1 = xmldoc.CreateElement("FILE");

						XmlAttribute xaName = xmldoc.CreateAttribute("name");
						xaName.InnerText = myFile.Name;

						XmlAttribute xaSize = xmldoc.CreateAttribute("size");
						xaSize.InnerText = myFile.Length.ToString();

						//文件名与文件路径集
						filepathlist.Add(myFile.Name, myFile.FullName);
						//文件名与文件大小集
						filesizelist.Add(myFile.Name, myFile.Length);

						xe1.Attributes.Append(xaName);
						xe1.Attributes.Append(xaSize);
						XN.AppendChild(xe1);
					}
				}
				// The message is saved to xmlfile and reloaded for each friend below, so every
				// friend gets the same list.
				xmldoc.Save(xmlfile);

				if (fSelectedFriend())
				{
					for (int i = 0; i < ListWfriend.Items.Count; i++)
					{
						int itemIndex = ListWfriend.Items[i].Index;
						CheckBox cb = (CheckBox)ListWfriend.GetEmbeddedControl(2, itemIndex);
						if ((cb.Checked))
						{
							String tempip = ListWfriend.Items[i].Tag.ToString();
							String Tempname = ListWfriend.Items[i].Text;

							// A request goes out only when none of this friend's transfers has
							// status DONE_DOING; otherwise the user is told to wait for that
							// friend.
							if (myFriends.FirstOrDefault(f => f.FriendIP == tempip).TelroliaFileInfo.FindAll(f => f.filestatus.Equals(DONE_DOING)).Count == 0)
							{
								try
								{
									//fin up or down ,then request send

									// Every file name is queued in TelroliaFileInfoTemp for this
									// friend before the request is sent, and this happens even
									// when the message later turns out to be too short to send.
									foreach (String Fname in filepathlist.Keys)
									{
										tFileinfo fileinfo = new tFileinfo();
										fileinfo.fileName = Fname;
										// Parent links each queued entry back to the friend it was
										// queued for.
										fileinfo.Parent = myFriends.FirstOrDefault(f => f.FriendIP == tempip);
										myFriends.FirstOrDefault(f => f.FriendIP == tempip).TelroliaFileInfoTemp.Add(fileinfo);
									}

									//get net file name and size of my files
									XmlDocument sendXmldoc = new XmlDocument();
									sendXmldoc.Load(xmlfile);
									// InnerXml is the serialized message. Only a message longer
									// than 103 characters is sent; a shorter one shows the
									// select-files warning instead.
									string SendMSG = sendXmldoc.InnerXml;
									//check mySend xml content
									if (SendMSG.Length > 103)
									{
										//local file send
										object sendingMSG = tempip + "|" + SendMSG;

										// The friend's IP and the XML are joined with '|' into one
										// string passed as an object.
										SendingFilesASK(sendingMSG);
									}
									else
									{
										MessageBox.Show(pResource.GetString("selectfiletip", Thread.CurrentThread.CurrentCulture), pResource.GetString("warningtip", Thread.CurrentThread.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
									}
								}
								catch (Exception ex)
								{
									MessageBox.Show(ex.Message, pResource.GetString("warningtip", Thread.CurrentThread.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
								}
							}
							else
							{
								MessageBox.Show(Tempname + pResource.GetString("waitingforshare", Thread.CurrentThread.CurrentCulture), pResource.GetString("warningtip", Thread.CurrentThread.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
							}
						}
					}
					// After all friends are handled, the ticks are cleared and the view returns to
					// local files. The pending input files are cleared in memory and in config, so
					// they are not offered again.
					fResetFriend();
                    // The sender here is the send button, and PBLocal_Click skips its image change
                    // for Button senders.
                    PBLocal_Click(sender, e);


					//clear install files zone
					SystemInputData = string.Empty;
					configHelper.ClearNodeSetting("SoftwareConfig", "InputFiles");
				}
				else
				{
					MessageBox.Show(pResource.GetString("selectweiFriend", Thread.CurrentThread.CurrentCulture), pResource.GetString("warningtip", Thread.CurrentThread.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
			else if (FilesView.SelectedIndices.Count == 0 && SystemInputData != string.Empty)
			{
				XmlDocument xmldoc = new XmlDocument();
				xmldoc.LoadXml("<?xml version='1.0' encoding='utf-8'?>" + "<MSG_INF  code ='301' index='301' >" + "<ACTION>  PUT </ACTION>" + "</MSG_INF>");
				// Paths are separated by '|' and each is trimmed before use.
				string[] Installfile = SystemInputData.Split('|');
				for (int i = 0; i < Installfile.Length; i++)
				{

					string fpath = Installfile[i].Trim();
					FileInfo myFile = new FileInfo(fpath);
					if (myFile.Exists)//检查文件是否存在
					{
						XmlNode XN = xmldoc.SelectSingleNode("MSG_INF");
						XmlElement xe1 = xmldoc.CreateElement("FILE");

						// Takes the text after the last backslash, so "C:\a\b.txt" gives "b.txt";
						// a path with no backslash is kept whole.
						string ifname = myFile.FullName.Substring((myFile.FullName.LastIndexOf('\\') + 1), myFile.FullName.Length - myFile.FullName.LastIndexOf('\\') - 1);
						// Files are offered by name, so of two with the same name only the first is.
						if (filepathlist.ContainsKey(ifname)) continue;
						XmlAttribute xaName = xmldoc.CreateAttribute("name");
						xaName.InnerText = ifname;


						XmlAttribute xaSize = xmldoc.CreateAttribute("size");
						xaSize.InnerText = myFile.Length.ToString();

						//文件名与文件路径集
						filepathlist.Add(ifname, myFile.FullName);
						//文件名与文件大小集
						filesizelist.Add(ifname, myFile.Length);

						xe1.Attributes.Append(xaName);
						xe1.Attributes.Append(xaSize);
						XN.AppendChild(xe1);
					}
				}
				xmldoc.Save(xmlfile);
				// Here the limit is tested after the XML is saved and counts every split entry,
				// including missing files and skipped duplicate names.
				if (Installfile.Length > MaxBoxTranCount)
				{
					string TopCount = pResource.GetString("trantopcount", Thread.CurrentThread.CurrentCulture) + MaxBoxTranCount;
					MessageBox.Show(TopCount, pResource.GetString("warningtip", Thread.CurrentThread.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				if (fSelectedFriend())
				{
					for (int i = 0; i < ListWfriend.Items.Count; i++)
					{
						int itemIndex = ListWfriend.Items[i].Index;
						CheckBox cb = (CheckBox)ListWfriend.GetEmbeddedControl(2, itemIndex);
						if ((cb.Checked))
						{
							String tempip = ListWfriend.Items[i].Tag.ToString();
							String Tempname = ListWfriend.Items[i].Text;
							// The same per-friend rule and message format as in the selected-files
							// branch apply here.
							if (myFriends.FirstOrDefault(f => f.FriendIP == tempip).TelroliaFileInfo.FindAll(f => f.filestatus.Equals(DONE_DOING)).Count == 0)
							{
								try
								{
									//fin up or down ,then request send

									foreach (String Fname in filepathlist.Keys)
									{
										tFileinfo fileinfo = new tFileinfo();
										fileinfo.fileName = Fname;
										fileinfo.Parent = myFriends.FirstOrDefault(f => f.FriendIP == tempip);
										myFriends.FirstOrDefault(f => f.FriendIP == tempip).TelroliaFileInfoTemp.Add(fileinfo);
									}

									//get net file name and size of my files
									XmlDocument sendXmldoc = new XmlDocument();
									sendXmldoc.Load(xmlfile);
									string SendMSG = sendXmldoc.InnerXml;
									//check mySend xml content
									if (SendMSG.Length > 103)
									{
										//local file send
										object sendingMSG = tempip + "|" + SendMSG;

										SendingFilesASK(sendingMSG);
									}
									else
									{
										MessageBox.Show(pResource.GetString("selectfiletip", Thread.CurrentThread.CurrentCulture), pResource.GetString("warningtip", Thread.CurrentThread.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
									}
								}
								catch (Exception ex)
								{
									MessageBox.Show(ex.Message, pResource.GetString("warningtip", Thread.CurrentThread.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
								}
							}
							else
							{
								MessageBox.Show(Tempname + pResource.GetString("waitingforshare", Thread.CurrentThread.CurrentCulture), pResource.GetString("warningtip", Thread.CurrentThread.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
							}
						}
					}
					fResetFriend();
                    this.PBLocal_Click(sender, e);


					//clear install files zone
					SystemInputData = string.Empty;
					configHelper.ClearNodeSetting("SoftwareConfig", "InputFiles");
				}
				else
				{
					MessageBox.Show(pResource.GetString("selectweiFriend", Thread.CurrentThread.CurrentCulture), pResource.GetString("warningtip", Thread.CurrentThread.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
			else
			{
				// No selection and no pending input files: the user is asked to pick files.
				MessageBox.Show(pResource.GetString("selectfiletip", Thread.CurrentThread.CurrentCulture), pResource.GetString("warningtip", Thread.CurrentThread.CurrentCulture), MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}

		}

		/// <summary>
		/// The refresh button stays disabled until timer1_Tick counts down and enables it again.
		/// </summary>
		private void BtnflashFriend_Click(object sender, EventArgs e)
		{
			fSetmyName();
			this.BtnflashFriend.Enabled = false;
			initfriendLIst();

			ThreadPool.QueueUserWorkItem(new WaitCallback(SendingASK));
		}

		/// <summary>
		/// Starting from 3, the ticks show (3), (2), (1) and (0); on the fourth tick timetick
		/// reaches -1, the button is re-enabled and the count goes back to 3.
		/// </summary>
		private void timer1_Tick(object sender, EventArgs e)
		{
			if (!BtnflashFriend.Enabled)
			{
				BtnflashFriend.Text = pResource.GetString("reflash", Thread.CurrentThread.CurrentCulture) + "(" + timetick.ToString() + ")";
				timetick--;
				if (timetick == -1)
				{
					this.BtnflashFriend.Enabled = true;
					BtnflashFriend.Text = pResource.GetString("reflash", Thread.CurrentThread.CurrentCulture);
					timetick = 3;
				}
			}

		}

		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Every close is cancelled and the window only hides; StriptExit_Click ends the
			// process with Environment.Exit.
			e.Cancel = true;
			this.Hide();
		}

		private void PBLocal_Click(object sender, EventArgs e)
		{
            Type t = sender.GetType();
            // Clicks relayed from the send button pass a Button sender and leave the picture image
            // as it is.
            if (t != typeof(Button))
            {
                PBLocal.Image = (Image)imageResource.GetObject("icon_local_p");
            }

            // Collapses the friend column to 0% and gives the file panel the full width.
            panelFriend.ColumnStyles[0] = new ColumnStyle(System.Windows.Forms.SizeType.Percent, 0);
            panelFriend.ColumnStyles[1] = new ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F);

			ResizeFilesView();
		}

		private void TranListViewex_DoubleClick(object sender, EventArgs e)
		{
			if (TranListViewex.SelectedItems.Count > 0)
			{
				// Each transfer row's Tag holds the index used to find its embedded checkbox,
				// which may differ from its position in the list.
				int itemIndex = (int)TranListViewex.SelectedItems[0].Tag;

				CheckBox cb = (CheckBox)TranListViewex.GetEmbeddedControl(0, itemIndex);
				// The row takes the header's state, which can also be Indeterminate.
				cb.CheckState = cbTranAllselect.CheckState;
			}
		}

		private void cbTranAllselect_CheckedChanged(object sender, EventArgs e)
		{
			// Indeterminate only tells that some rows are ticked; it is not copied onto the rows.
			if (TranListViewex.Items.Count > 0 && cbTranAllselect.CheckState != CheckState.Indeterminate)
			{
				for (int i = 0; i < TranListViewex.Items.Count; i++)
				{
					// Transfer rows look up their column-0 checkbox by the index stored in Tag.
					int itemIndex = (int)TranListViewex.Items[i].Tag;
					CheckBox cb = (CheckBox)TranListViewex.GetEmbeddedControl(0, itemIndex);
					cb.CheckState = cbTranAllselect.CheckState;
				}
			}
		}

		private void Tran_CBcancelAllselect(object sender, EventArgs e)
		{
			// Maps the count of ticked rows onto the header: -1 unchecked, 0 mixed, 1 all ticked.
			// When the header becomes Checked or Unchecked, its change handler writes the same
			// state back to the rows, and since they already match, nothing changes.
			int temp = GetCheckState(TranListViewex, 0, true);

			switch (temp)
			{
				case -1:
					cbTranAllselect.CheckState = CheckState.Unchecked;
					break;

				case 0:
					cbTranAllselect.CheckState = CheckState.Indeterminate;
					break;

				case 1:
					cbTranAllselect.CheckState = CheckState.Checked;
					break;
			}
		}

		private void cbFriendAllselect_CheckedChanged(object sender, EventArgs e)
		{
			if (ListWfriend.Items.Count > 0 && cbFriendAllselect.CheckState != CheckState.Indeterminate)
			{
				for (int i = 0; i < ListWfriend.Items.Count; i++)
				{
					// Friend rows are looked up by position, and their checkbox is in column 2.
					int itemIndex = ListWfriend.Items[i].Index;
					CheckBox cb = (CheckBox)ListWfriend.GetEmbeddedControl(2, itemIndex);
					cb.CheckState = cbFriendAllselect.CheckState;
				}
			}
		}

		private void Friend_CBcancelAllselect(object sender, EventArgs e)
		{

			// Friend rows use their position (TagUsed false) to find the column-2 checkbox.
			int temp = GetCheckState(ListWfriend, 2, false);

			switch (temp)
			{
				case -1:
					cbFriendAllselect.CheckState = CheckState.Unchecked;
					break;

				case 0:
					cbFriendAllselect.CheckState = CheckState.Indeterminate;
					break;

				case 1:
					cbFriendAllselect.CheckState = CheckState.Checked;
					break;
			}
		}
		/// <summary>
		/// 
		/// </summary>
		/// <param name="mylistview"></param>
		/// <param name="checkcolumnindex"></param>
		/// <param name="TagUsed">是否使用Tag进行index，=true时使用</param>
		/// <returns></returns>
		private bool IsAllcheck(ListViewEx mylistview, int checkcolumnindex, bool TagUsed)
		{
			// Starts true, so an empty list counts as all ticked; the first unticked box ends the
			// scan with false.
			bool isOK = true;
			if (mylistview.Items.Count > 0)
			{
				for (int i = 0; i < mylistview.Items.Count; i++)
				{
					int itemIndex;
					if (TagUsed)
						itemIndex = (int)mylistview.Items[i].Tag;
					else
						itemIndex = i;

					CheckBox cb = (CheckBox)mylistview.GetEmbeddedControl(checkcolumnindex, itemIndex);

					if (!cb.Checked)
					{
						isOK = false;
						break;
					}
				}
			}
			return isOK;
		}

		private bool IsAllnotcheck(ListViewEx mylistview, int checkcolumnindex, bool TagUsed)
		{
			// Starts true, so an empty list counts as none ticked; the first ticked box ends the
			// scan with false.
			bool isOK = true;
			if (mylistview.Items.Count > 0)
			{
				for (int i = 0; i < mylistview.Items.Count; i++)
				{
					int itemIndex;
					if (TagUsed)
						itemIndex = (int)mylistview.Items[i].Tag;
					else
						itemIndex = i;
					CheckBox cb = (CheckBox)mylistview.GetEmbeddedControl(checkcolumnindex, itemIndex);

					if (cb.Checked)
					{
						isOK = false;
						break;
					}
				}
			}
			return isOK;
		}
		private int GetCheckState(ListViewEx mylistview, int checkcolumnindex, bool TagUsed)
		{
			//0:indeterminate; 1:checked; -1:unchecked
			int isOK = -1;
			Int64 i = 0;
			if (mylistview.Items.Count > 0)
			{
				for (int index = 0; index < mylistview.Items.Count; index++)
				{
					int itemIndex;
					if (TagUsed)
						itemIndex = (int)mylistview.Items[index].Tag;
					else
						itemIndex = index;

					CheckBox cb = (CheckBox)mylistview.GetEmbeddedControl(checkcolumnindex, itemIndex);

					if (cb.Checked)
					{
						i++;
					}
				}
				if (i == mylistview.Items.Count)
				{
					isOK = 1;
				}
				else if (i == 0)
				{
					isOK = -1;
				}
				else
				{
					isOK = 0;
				}
			}
			return isOK;
		}

		private void StriptAbout_Click(object sender, EventArgs e)
		{
			About about = new About();
			about.ShowDialog();
		}
		private void StriptConfig_Click(object sender, EventArgs e)
		{
			ConfigForm configform = new ConfigForm();
			configform.ShowDialog();
			// The dialog is disposed once closed. The saving path is then re-read from config with
			// a trailing backslash, so a change made in the dialog applies to later received
			// files.
			configform.Dispose();
			friendFileSavingPath = configHelper.ReadAppSetting("SoftwareConfig", "FileSavingPath") + "\\";
		}

		private void HollnotifyIcon_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			// Only a left double-click on the tray icon restores the window; other buttons do
			// nothing.
			if (System.Windows.Forms.MouseButtons.Left == e.Button)
			{
				this.Show();
				HandleInstance.ShowWindow(this.Handle, HandleInstance.SW_SHOWNORMAL);
				AutoWinHeadinit();
				this.Activate();
			}
		}
		private void StriptExit_Click(object sender, EventArgs e)
		{
			// The tray icon is hidden first so it does not linger after exit. Close is cancelled
			// by MainForm_FormClosing, so Environment.Exit is what ends the process.
			HollnotifyIcon.Visible = false;
			//clear install files zone
			SystemInputData = string.Empty;
			configHelper.ClearNodeSetting("SoftwareConfig", "InputFiles");
			Close();
			this.Dispose();
			System.Windows.Forms.Application.Exit();
			System.Environment.Exit(0);

		}

		protected override void DefWndProc(ref System.Windows.Forms.Message m)
		{
			// Messages 1025 and 1027 are handled here and not passed to the base; their data comes
			// from config, not from the message.
			switch (m.Msg)
			{
				case 1025:
					// Loads the pending input files from config, then opens the friend list so
					// they can be sent.
					SystemInputData = configHelper.ReadNodeSetting("SoftwareConfig", "InputFiles");
					OpenFriendList();
					AutoWinHeadinit();
					break;
				case 1027:
					// The TempIE value goes into both myIedownpath and SystemInputData; the
					// add-task dialog opens only when it is non-empty.
					myIedownpath = SystemInputData = configHelper.ReadAppSetting("SoftwareConfig", "TempIE");
					if (myIedownpath != string.Empty)
					{
						AddTask addTask = new AddTask(myIedownpath);
						addTask.ShowDialog(this);
					}
					break;
				default:
					base.DefWndProc(ref m);
					break;
			}
		}
		protected override void WndProc(ref Message m)
		{
			// On mouse activation the cursor is mapped into text_NickName's coordinates. A click
			// less than 100 pixels down from it and outside its bounds clears keyboard focus, so
			// the nickname box stops editing.
			if (m.Msg == WM_MOUSEACTIVATE)
			{
				// get mouse position
				POINT pt = new POINT();
				GetCursorPos(out pt);

				// ok, get the point into text_NickName client reference
				Point ptClient = text_NickName.PointToClient((Point)pt);

				if (ptClient.Y < 100)
				{
					// point OUTSIDE => I can remove the focus
					if (!text_NickName.ClientRectangle.Contains(ptClient))
					{
						// remove the focus
						SetFocus(IntPtr.Zero);
					}
				}
			}
			// The base handler runs for every message, including WM_MOUSEACTIVATE, after any focus
			// change.
			base.WndProc(ref m);
		}
		#endregion

		private void lab_bbs_Click(object sender, EventArgs e)
		{
            // Opens ProgramDefine.BBSWebSite through the shell with its default handler.
            System.Diagnostics.Process.Start(ProgramDefine.BBSWebSite);
		}
	}
}
