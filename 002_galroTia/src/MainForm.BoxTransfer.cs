/*
 * Runs the WebDAV box pane, friend lookup on the local network and the box transfer list for the
 * main form. Click handlers check the current location and selection, then hand deletes to the
 * thread pool or start an in-place folder edit. Friends are found by UDP requests to port 8888
 * across the own subnet, or by a TCP request on port 7888 whose reply flows through Rec,
 * Socket_rec and writemehod into setstr on the UI thread, sharing the socket, recvBytes and
 * recvStr fields. ThreadForTranBox walks CopyList, uploading or downloading each waiting entry,
 * and each byte loop reports through HandleControlMethod to ControlMethod, which draws progress,
 * status and speed in the transfer list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;
using galroTia.Common;
using ListViewEmbeddedControls;
using log4net;
using galroTia.Model;

namespace galroTia
{
	public partial class MainForm : Form
	{
        private void NettoolStripDel_Click(object sender, EventArgs e)
        {
            try
            { 
            	// The top-level location of the box refuses deletes, so nothing is queued there.
            	if(CheckWebdavTopHref(WebdavCurrentHref))
				{
					MessageBox.Show(pResource.GetString("ndeltip",Thread.CurrentThread.CurrentCulture),pResource.GetString("warningtip",Thread.CurrentThread.CurrentCulture),MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return ;
				}
            	if (this.NetFileList.SelectedIndices.Count == 0)
				{
					MessageBox.Show(pResource.GetString("selecttip",Thread.CurrentThread.CurrentCulture),pResource.GetString("warningtip",Thread.CurrentThread.CurrentCulture),MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				else{
					// The hrefs are copied out of the rows' WebdavFileInfo tags here, on the UI
					// thread, so the worker never reads the list view.
					List<string> hrefs = new List<string>();
					foreach (ListViewItem item in NetFileList.SelectedItems)
					{
						WebdavFileInfo fileinfo = (WebdavFileInfo)item.Tag;
						hrefs.Add(fileinfo.Href);
					}
					// The delete runs on a thread-pool thread, which also asks for confirmation,
					// so the network calls do not block the form.
					ThreadPool.QueueUserWorkItem(new WaitCallback(fWebdavDelFile), hrefs.ToArray()); 
				}
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, pResource.GetString("warningtip",Thread.CurrentThread.CurrentCulture),MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    	/// <summary>
    	/// Asks once for the whole batch, deletes each href in order, then refreshes the box list.
    	/// Any exception ends the loop silently, so later hrefs stay and the refresh is skipped.
    	/// </summary>
    	private void fWebdavDelFile(object data) 
		{
			try 
			{
				string[] hrefs = (string[])data;
				if (MessageBox.Show(pResource.GetString("deltip",Thread.CurrentThread.CurrentCulture),  "", MessageBoxButtons.YesNo,
				                    MessageBoxIcon.Question) == DialogResult.Yes)
				{
					if (hrefs.Length > 0)
					{
						for (int i = 0; i < hrefs.Length; i++)
						{
							webdavInterface.DeleteItems(hrefs[i]); 
						}
						OneFillNet();
					}
				}
			} 
			catch {} 		
		}
		private void NettoolStripCreate_Click(object sender, EventArgs e)
		{
			try
			{
				// The top-level location does not allow new folders, so the handler stops before
				// adding a row.
				if(CheckWebdavTopHref(WebdavCurrentHref))
				{
					MessageBox.Show(pResource.GetString("topcantcreate",Thread.CurrentThread.CurrentCulture),pResource.GetString("warningtip",Thread.CurrentThread.CurrentCulture),MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return ;
				}
				string defaultname = pResource.GetString("newfolder",Thread.CurrentThread.CurrentCulture);
				labelEditStart = DateTime.Now;
				// The new row lives only in the list view until its label edit ends. Its Tag is
				// null because no WebdavFileInfo stands behind it yet.
				ListViewItem item = new ListViewItem();
				item.Text = GetNewFolderName(WebdavCurrentHref, defaultname);
				item.Tag = null;
				item.Name = "folder";
				item.SubItems.Add("");
				item.SubItems.Add(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
				item.ImageIndex = GetIconKey("folder");
				NetFileList.Items.Add(item);
				// Label editing is switched on just before BeginEdit so the user can type over the
				// suggested name at once.
				NetFileList.LabelEdit = true;
				item.BeginEdit();
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, pResource.GetString("warningtip",Thread.CurrentThread.CurrentCulture),MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}
		/// <summary>
		/// Lists the parent once and keeps raising the counter until no directory carries the name.
		/// For example, with directories "New folder" and "New folder (1)", pass one hits the plain
		/// name and moves to "(1)", pass two hits that and moves to "(2)", and pass three returns
		/// "New folder (2)". Files with the same name do not count.
		/// </summary>
		string GetNewFolderName(string Parenturi,string defultFoldername) 
		{
			List<WebdavFileInfo> wlist=webdavInterface.GetDirAndFileInfo(Parenturi);
			string newfoldername= defultFoldername;
			int controlint=0;
			while(true) 
			{
				bool nameisfree=true ;
				foreach( WebdavFileInfo w in wlist) 
				{
					if(w.DisplayName==newfoldername&&w.IsDir) 
					{
						// The counter only grows, so each rescan starts from the first entry
						// without ever trying a lower number again.
						controlint+=1;
						newfoldername=defultFoldername+" ("+controlint+")";
						nameisfree=false;
						break;
					} 
				} 
				if(nameisfree) 
				break; 
			} 
			return newfoldername; 		
		}
		/// <summary>
		/// 右侧slistview文件选中情况下禁止刷新
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void MenuStriptNet_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// With no row selected the menu shows refresh and its separator and hides rename. With
			// a selection it shows the reverse.
			if (this.NetFileList.SelectedItems.Count == 0)
			{ 
			    this.NettoolStripReflash.Visible = true;  
			    this.toolStripSeparator4.Visible = true;
    			this.NettoolStripRename.Visible = false;
			}
			else
			{
			    this.NettoolStripReflash.Visible = false;  
			    this.toolStripSeparator4.Visible = false;
    			this.NettoolStripRename.Visible = true;
			}
		}
		#region 
		/// <summary>
		/// Sends one request datagram to port 8888 on each address: first to the queued history
		/// addresses, then to hosts .2 through .254 of the own subnet. Hosts already reached from
		/// the history are skipped. Any failure is swallowed and ends the sweep.
		/// </summary>
		private void SendingASK(Object data )
		{
			try
			{
				Queue<string> SendedQ =new Queue<string>();
				Socket s=new Socket(AddressFamily.InterNetwork,SocketType.Dgram,ProtocolType.Udp);
				byte[] sendByte=System.Text.Encoding.UTF8.GetBytes("<?xml version='1.0' encoding='utf-8'?><CMD_REQ  code='22' index='22'  />");
				// The address choice touches controls and may ask the user, so it runs on the UI
				// thread.
				string myip=(string)Invoke(new Func<string>(PreMyIPAddress));
				// The prefix keeps the trailing dot, so for an address a.b.c.5 it is "a.b.c." and
				// host 7 becomes a.b.c.7.
				string mybefore=myip.Substring(0,myip.LastIndexOf('.')+1);
				// The history queue is drained, so it is only sent to once. IsFirstAsk stays false
				// for the length of the sweep, which makes a call that starts during the sweep
				// skip the history.
				while(IsFirstAsk&&IpHistory.Count>0)
				{
					string tempip =IpHistory.Dequeue();
					IPEndPoint ipep = new IPEndPoint(System.Net.IPAddress.Parse(tempip), 8888);
					s.SendTo(sendByte,ipep);
					SendedQ.Enqueue(tempip);
				}
				IsFirstAsk=false; 
				for(int i=2;i<255;i++)
				{
					// A linear search of the sent queue for each host. That is enough for at most
					// 253 hosts.
					if(SendedQ.Where(ip=>ip.Equals(mybefore+i)).Count()==0)
					{
						IPEndPoint ipep = new IPEndPoint(System.Net.IPAddress.Parse(mybefore+i), 8888);
						s.SendTo(sendByte,ipep); 
					}
				}
				IsFirstAsk=true; 
				s.Close();
			}
			catch(Exception)
			{
				
			}
		}
		/// <summary>
		/// Removes the embedded picture, name and check box controls of every row, then rebuilds
		/// the three-column layout. Each column's width is kept as a string in its Tag.
		/// </summary>
		void initfriendLIst()
		{
			// The header is cleared while the rows still hold their check boxes, as its
			// CheckedChanged clears theirs.
			cbFriendAllselect.CheckState = CheckState.Unchecked;
			if (ListWfriend.Items.Count > 0)
			{
				for (int i = 0; i < ListWfriend.Items.Count; i++)
				{
					// A row missing a control, or holding a control of another type, throws here.
					// The catch then skips the rest of that row, and the next row is still
					// cleared.
					try
					{
						PictureBox picture = (PictureBox)ListWfriend.GetEmbeddedControl(0, i);
						this.ListWfriend.RemoveEmbeddedControl(picture);

						// Column 1 holds the name label, or the check box of a row added by setstr or
						// Addfriend.
						Control labfriend = ListWfriend.GetEmbeddedControl(1, i);
						this.ListWfriend.RemoveEmbeddedControl(labfriend);
						
						System.Windows.Forms.CheckBox checkbox = (System.Windows.Forms.CheckBox)ListWfriend.GetEmbeddedControl(2, i);
						this.ListWfriend.RemoveEmbeddedControl(checkbox);
					}
					catch { }
				}
			}

			// Clear drops both the rows and the columns, so the columns are added again below.
			ListWfriend.Clear();
			ListWfriend.View = View.Details;

			this.ListWfriend.Columns.Add(pResource.GetString("weiHead",Thread.CurrentThread.CurrentCulture), 40, HorizontalAlignment.Center).Tag = "40";
			this.ListWfriend.Columns.Add( pResource.GetString("weiFriend",Thread.CurrentThread.CurrentCulture),95).Tag = "95";
			this.ListWfriend.Columns.Add("", 25, HorizontalAlignment.Center).Tag = "25";
		}
		/// <summary>
		/// Ip连接查找好友
		/// </summary>
		/// <param name="tempip"></param>
		private void fGetfriendByIP(string tempip)
		{
			// Unreachable hosts get an error box and no socket.
			if(Ping(tempip))
			{
				socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
				IPAddress theIPaddress = IPAddress.Parse(tempip);
				IPEndPoint ipe = new IPEndPoint(theIPaddress, 7888);
				
				
				try 
				{
					socket.Connect(ipe);
					//发送文件到服务器
					String filePath =System.Windows.Forms.Application.StartupPath +"\\xmldata\\getfriendlist.xml";
					socket.SendFile(filePath);//发送
					// Receiving goes on asynchronously, so this method returns before the reply
					// arrives.
					Rec();//服务端数据返回
				} 
				catch (Exception ex) 
				{
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                    // The failed socket is closed and the field cleared, so Socket_rec is not left
                    // with it.
                    socket.Close();
                    socket = null; 
				}
			}
			else
				System.Windows.Forms.MessageBox.Show(pResource.GetString("connecterror",Thread.CurrentThread.CurrentCulture),pResource.GetString("warningtip",Thread.CurrentThread.CurrentCulture),System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);

		}
		
		/// <summary>
		/// The buffer is zeroed first, so after a short reply the unused tail is decoded as zero
		/// characters rather than bytes from an earlier reply.
		/// </summary>
		public void Rec() 
		{
			Array.Clear(recvBytes,0,recvBytes.Length);
			socket.BeginReceive(recvBytes,0,recvBytes.Length,SocketFlags.None,new AsyncCallback(Socket_rec),this);

		}
        /// <summary>
        /// Completes the first receive, then keeps reading synchronously until the text holds
        /// "&lt;/FRIENDS&gt;", the buffer is full or a read returns 0. The whole buffer is decoded
        /// as ASCII into recvStr. setstr then builds the list on the UI thread, and only after that
        /// is the socket closed.
        /// </summary>
        public void Socket_rec(IAsyncResult ar)
        {
            if (ar.IsCompleted)
            {
                // The reply can come in several segments, so the rest is read until the friend
                // list ends or the peer closes.
                int received = socket.EndReceive(ar);
                int read = received;
                while (read > 0 && received < recvBytes.Length && !System.Text.Encoding.ASCII.GetString(recvBytes, 0, received).Contains("</FRIENDS>"))
                {
                    read = socket.Receive(recvBytes, received, recvBytes.Length - received, SocketFlags.None);
                    received += read;
                }
                recvStr = System.Text.Encoding.ASCII.GetString(recvBytes, 0, recvBytes.Length);
                writemehod(setstr);
                socket.Close();
            }
        }

		/// <summary>
		/// Off the UI thread, the given delegate is invoked synchronously on it. On the UI thread,
		/// setstr is called directly.
		/// </summary>
		public void writemehod(writestr temp)
		{
		    if (this.InvokeRequired)
		        this.Invoke(temp);
		    else
		        setstr();
		}

		/// <summary>
		/// Reads the text between "&lt;FRIENDS&gt;" and "&lt;/FRIENDS&gt;", whose opening tag is 9
		/// characters long. Each '|' separated entry is a host number appended to the own subnet
		/// prefix. For example, with the own address a.b.c.5, entries "5|7" skip 5 as self and add
		/// a.b.c.7. Both myFriends and the rows are rebuilt from scratch.
		/// </summary>
		public void setstr()
		{
			string myip =PreMyIPAddress();
			string mybefore=myip.Substring(0,myip.LastIndexOf('.')+1);//我的网段
			// The friends share the form's socket on port 8888, as those found by discovery do,
			// so no further socket is bound to the port at each refresh.
			Socket s=UDPReceiverSocket;
			
			if (recvStr.Contains("<FRIENDS>"))
			{
				string[] userarr;
				int startnum = recvStr.IndexOf("<FRIENDS>");
				int endnum = recvStr.IndexOf("</FRIENDS>");
				string nowdata = recvStr.Substring(startnum + 9, endnum -startnum-9);
				userarr = nowdata.Split('|');//用户数组
				myFriends.Clear();
				ListWfriend.Items.Clear();
				for (int j = 0; j < userarr.Length; j++)
				{
					if (mybefore + userarr[j] != myip)
					{
						ListViewItem listi = new ListViewItem();
						listi.Text =TranfriendName +userarr[j];
						listi.Tag = mybefore + userarr[j];
						listi.SubItems.Add("");
						#region--进入后将自己加入好友列表
						TelroliaFriend myfriend = new TelroliaFriend();
						myfriend.IPpoint = IPAddress.Parse(mybefore + userarr[j]);
						// All friends share the one UDP socket bound to port 8888.
						myfriend.UdpSocket = s;
						myfriend.MemberType = "send";//接收别人发的
						// An address repeated in the reply is added only once, to both myFriends
						// and the list, so the row index and the friend index stay in step.
						if (myFriends.FirstOrDefault(ip => ip.IPpoint.ToString().Equals(mybefore + userarr[j])) == null)//不重复添加
						{
							myFriends.Add(myfriend);
							ListWfriend.Items.Add(listi);
							CheckBox chb = new CheckBox();
							chb.Padding = new Padding(15, 0, 0, 0);//设定左偏差
							// The check box keeps its row index in its Tag, and it is embedded in
							// column 1 of that row.
							chb.Tag = ListWfriend.Items.Count - 1;
							chb.Click += new EventHandler(Friend_CBcancelAllselect);
							ListWfriend.AddEmbeddedControl(chb, 1, ListWfriend.Items.Count - 1);
						}
						#endregion
					}
				}
				
			}
		}
		#endregion
		#region 链接网络测试
		/// <summary>
		/// 用于网络测试连接
		/// </summary>
		/// <param name="tempip"></param>
		/// <param name="port"></param>
		/// <returns></returns>
		bool ConnectIp(string tempip,int port)
		{//服务器设置-端口映射-自建IP位置（自己的）
			// A local socket is used, so the form's socket field is not touched.
			Socket socket;
			socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp); 
            System.Net.IPAddress theIPaddress = System.Net.IPAddress.Parse(tempip); 
			IPEndPoint ipe = new IPEndPoint(theIPaddress, port);
            try
            {
                socket.Connect(ipe);
                // The return value is fixed before finally closes the socket.
                return true;
            }
			catch 
			{
				return false;
			}
			finally
			{
				// The connection only tests the address, so it is closed either way.
				socket.Close();
			}
		}
		 
		#endregion
		#region 设定我的名称
		/// <summary>
		/// Shows the fourth dotted part of the own address in brackets. An address with fewer than
		/// four parts throws inside the try and gives "[]".
		/// </summary>
		private void fSetmyName()
		 {
		     string myip = PreMyIPAddress();
		     string lastoctet = "";
		     try
		     {
		         
		         lastoctet = myip.Split('.')[3];
		     }
		     catch (Exception)
		     {
		         lastoctet = "";
		     }
		     this.labMyName.Text = "["+lastoctet+"]";
		     this.label_ip.Text = myip;
		 }
    	#endregion

		void ToolMenuItemChangeNet_Click(object sender, EventArgs e)
		{

			// Every address of this host is offered in the choice dialog. The friend list is
			// refreshed after the dialog closes, whatever was picked.
			System.Net.IPAddress[] ips = System.Net.Dns.GetHostByName(System.Net.Dns.GetHostName()).AddressList;//取IP地址列表
			MessageBoxChoiceIP temp = new MessageBoxChoiceIP(ips);
			temp.ShowDialog();
			BtnflashFriend_Click(sender, e);
		}
        #region 传输历史查看
        /// <summary>
        /// Rebuilds the transfer columns: a 40 pixel check column, then eight columns sized as
        /// fractions of the remaining width, which add up to 0.995 of it. With addlength 0 the
        /// width is 866, so 826 is shared and the name column gets Convert.ToInt32(123.9), which is
        /// 124.
        /// </summary>
        void pLoadTranDetail(int addlength)
        {
        
            this.TranListViewex.Columns.Clear();
			// The list is set to its normal 866 pixels plus addlength before the widths are worked
			// out, so the new width is used.
			this.TranListViewex.Width = 866 + addlength;
			this.TranListViewex.Columns.Add("", 40);
            this.TranListViewex.Columns.Add( pResource.GetString("tranName",Thread.CurrentThread.CurrentCulture), Convert.ToInt32((this.TranListViewex.Width - 40) * 0.15));
			this.TranListViewex.Columns.Add(pResource.GetString("tranSize",Thread.CurrentThread.CurrentCulture), Convert.ToInt32((this.TranListViewex.Width - 40) * 0.07));
            this.TranListViewex.Columns.Add(pResource.GetString("tranProcess",Thread.CurrentThread.CurrentCulture), Convert.ToInt32((this.TranListViewex.Width - 40) * 0.1));
			this.TranListViewex.Columns.Add(pResource.GetString("tranSpeed",Thread.CurrentThread.CurrentCulture), Convert.ToInt32((this.TranListViewex.Width - 40) * 0.1));
			this.TranListViewex.Columns.Add(pResource.GetString("tranStatus",Thread.CurrentThread.CurrentCulture), Convert.ToInt32((this.TranListViewex.Width - 40) * 0.05));
            this.TranListViewex.Columns.Add(pResource.GetString("tranDicrt",Thread.CurrentThread.CurrentCulture), Convert.ToInt32((this.TranListViewex.Width - 40) * 0.05));
            this.TranListViewex.Columns.Add(pResource.GetString("tranLocal",Thread.CurrentThread.CurrentCulture), Convert.ToInt32((this.TranListViewex.Width - 40) * 0.25));
			this.TranListViewex.Columns.Add(pResource.GetString("tranNet",Thread.CurrentThread.CurrentCulture), Convert.ToInt32((this.TranListViewex.Width - 40) * 0.225));
        }
        #endregion
        
			#region 传输Thread
		//传输Thread
		void ThreadForTranBox(object data)
		{
			// "net" means the box is the target, so waiting or running "send" entries are
			// uploaded. Any other value names the local view to download "get" entries into.
			string nodename =(string)data;
			if(nodename=="net") 
			{
				for (int i = 0; i < CopyList.Count; i++)
				{
				    if (CopyList[i].boxTranStatus == DONE_DOING||CopyList[i].boxTranStatus == DONE_WAITING)
				    {
				        if (CopyList[i].TranType == "send")
				        {
							
				            WebdavUploadFile(CopyList[i]);
				        }
				    }
				}
				OneFillNet();
				BoxTranthreadtimeUP = 0;
				// Every "send" entry is dropped afterwards, whether it finished, was cancelled or
				// failed, so CopyList keeps only the other direction.
				CopyList.RemoveAll(a => a.TranType.Equals("send"));
			}
			else
			{
				for (int i = 0; i < CopyList.Count; i++)
				{
				    if (CopyList[i].boxTranStatus == DONE_DOING||CopyList[i].boxTranStatus == DONE_WAITING)
				    {
				        if (CopyList[i].TranType == "get")
				        {
				            WebdavDownloadFile(CopyList[i]);
				        }
				    }			
				}
                //游览器地址不变刷新
				string path = HandleFlashGetPathMethod(FlashGetPath, nodename);
				if (path!="") 
				HandleFillViewMethod(FillFilesView, FilesView, path); 
				BoxTranthreadtimeDOWN = 0;
				CopyList.RemoveAll(a => a.TranType.Equals("get"));
			}
		}
		/// <summary>
		/// Streams a GET response into DstFile in 4096-byte chunks, overwriting any existing file.
		/// On each pass it waits on manualReset, which blocks while the transfer is paused, and
		/// checks for cancel. It stops on size limit, cancel or any error with DONE_CANCEL, and
		/// returns DONE_FINISH at once for an entry that has already finished.
		/// </summary>
		int WebdavDownloadFile(FileCopy thecopy)
		{
			FileStream otherfilestream = null;
			WebResponse webresponse = null;
			try
			{
			    if (thecopy.boxTranStatus != DONE_FINISH)
			    {
			    	if(thecopy.Size> MaxBoxTranSize)
			    	{
			    		string tempmessage=pResource.GetString("trantopsize",Thread.CurrentThread.CurrentCulture)+ 
			    			PublicCommon.CountSize(MaxBoxTranSize)+";\n【"+ thecopy.Filename+"】"+pResource.GetString("tranbeCanceled",Thread.CurrentThread.CurrentCulture);
						MessageBox.Show(tempmessage,
											pResource.GetString("warningtip",Thread.CurrentThread.CurrentCulture),	MessageBoxButtons.OK, MessageBoxIcon.Warning);
			    		thecopy.boxTranStatus = DONE_CANCEL;
			            HandleControlMethod(ControlMethod, thecopy, 0);
			            return DONE_CANCEL;
			    	}
					

			        Uri srcuri = new Uri(thecopy.SrcFile);
					otherfilestream = new FileStream(thecopy.DstFile, FileMode.Create, FileAccess.Write);
					WebRequest req = WebRequest.Create(srcuri);
					req.Method = "GET";
					// A timeout of -1 means no timeout, so a slow box does not end a large
					// transfer.
					req.Timeout = -1;
					req.Credentials = CredentialCache.DefaultCredentials;
					webresponse = req.GetResponse();
					Stream webstream = webresponse.GetResponseStream();
					long size = 0;
					long srcLength = thecopy.Size;
					byte[] buffer = new byte[4096];
					int read = webstream.Read(buffer, 0, buffer.Length);
				    while (read > 0)
				    {
				        thecopy.manualReset.WaitOne();
				        if (thecopy.boxTranStatus == DONE_CANCEL)
				        {
				            otherfilestream.Close();
				            webstream.Close();
				            File.Delete(thecopy.DstFile);
				            return DONE_CANCEL;
				        }
				        thecopy.boxTranStatus = DONE_DOING;
				        otherfilestream.Write(buffer, 0, read);
						read = webstream.Read(buffer, 0, buffer.Length);
						thecopy.position += read;
						size += read; 
				        // The percentage comes from the byte count against the size on the
				        // FileCopy entry. For example, 1,048,576 of 4,194,304 bytes gives 25.
				        int tPercentage = (int)(((size*100 / srcLength))); //显示进度
				        FileInfo tempfileinfo =new FileInfo(thecopy.DstFile);
				        // Speed samples come in pairs. The first call stores the time and the file
				        // length on disk, and the first call at least one second later stores a
				        // second pair and pushes the table onto FiletempRecord. Resetting
				        // recordtime to MinValue starts the next pair.
				        if (thecopy.recordtime == DateTime.MinValue)//规定累计单位数据之间的时间段默认为1秒
				        {
				            thecopy.temphash =new Hashtable();
				            // The timestamp goes through a string with six fraction digits, which
				            // cuts it to microseconds before it becomes a key.
				            thecopy.temphash.Add(Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffffff")), tempfileinfo.Length);
				            thecopy.recordtime = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffffff"));
				        }
				        else
				        {
				            if (GetIntervalOf2DateTime(Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffffff")), thecopy.recordtime, "s") >= 1)
				            {
				                thecopy.temphash.Add(Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffffff")), tempfileinfo.Length);
				                thecopy.FiletempRecord.Add(thecopy.temphash);
				                thecopy.recordtime = DateTime.MinValue;
				            }
				        }
				        HandleControlMethod(ControlMethod, thecopy, tPercentage);
					}
					// A connection cut short can end the reads early without an error, so the bytes
					// written are held against the length the box announced.
					if (otherfilestream.Length < webresponse.ContentLength)
					{
						throw new IOException("The download ended early.");
					}
					otherfilestream.Close();
					webstream.Close();
					HandleControlMethod(ControlMethod, thecopy, 100);
				    thecopy.boxTranStatus = DONE_FINISH;
				    return DONE_FINISH;
			    }
			    return DONE_FINISH;
			}
			catch (Exception)
			{
				// Any failure closes what is open and deletes the local destination, even one left
				// by an earlier run.
				if (otherfilestream != null) otherfilestream.Close();
				if (webresponse != null) webresponse.Close();
				FileInfo tempfileinfo = new FileInfo(thecopy.DstFile);
                tempfileinfo.Delete();
			    thecopy.boxTranStatus = DONE_CANCEL;
			    HandleControlMethod(ControlMethod, thecopy, 0);
			    return DONE_CANCEL;
			    
			}
		}	

		/// <summary>
		/// Sends SrcFile to the DstFile URL with PUT in 4096-byte chunks. It follows the same
		/// pause, cancel and speed-sampling steps as the download, but counts the bytes sent rather
		/// than a file length on disk.
		/// </summary>
		int WebdavUploadFile(FileCopy thecopy)
		{
		    FileStream copyfilestream = null;
		    HttpWebRequest req = null;
		    Stream stream = null;
		    try
		    {
		        if (thecopy.boxTranStatus != DONE_FINISH)
		        {
			    	if(thecopy.Size> MaxBoxTranSize)
			    	{
			    		string tempmessage=pResource.GetString("trantopsize",Thread.CurrentThread.CurrentCulture)+ 
			    			PublicCommon.CountSize(MaxBoxTranSize)+";\n【"+ thecopy.Filename+"】"+pResource.GetString("tranbeCanceled",Thread.CurrentThread.CurrentCulture);
						MessageBox.Show(tempmessage,
											pResource.GetString("warningtip",Thread.CurrentThread.CurrentCulture),	MessageBoxButtons.OK, MessageBoxIcon.Warning);
			    		thecopy.boxTranStatus = DONE_CANCEL;
			            HandleControlMethod(ControlMethod, thecopy, 0);
			            return DONE_CANCEL;
			    	}
		            copyfilestream = new FileStream(thecopy.SrcFile, FileMode.Open, FileAccess.Read);
					Uri targetUri =new Uri(thecopy.DstFile);
					req = (HttpWebRequest)WebRequest.Create(targetUri);
					req.Method = "PUT";
					req.Timeout = -1;
					// With write buffering off, the body goes straight onto the wire instead of
					// being held in memory. That needs the ContentLength that is set next to match
					// the bytes actually written.
					req.AllowWriteStreamBuffering = false;
					req.Credentials = CredentialCache.DefaultCredentials;
					req.ContentLength = thecopy.Size;
					stream = req.GetRequestStream();
					long bufferSize = 1024*4;
					long size = 0;
					long srcLength = thecopy.Size;
					byte[] copyBuf = new byte[bufferSize];
					int readed = copyfilestream.Read(copyBuf, 0, copyBuf.Length);
		            while (readed > 0)
		            {
		                thecopy.manualReset.WaitOne();
		                if (thecopy.boxTranStatus == DONE_CANCEL)
		                {
		                    // On cancel the request is aborted and the partly written remote file
		                    // is deleted through the WebDAV interface.
		                    req.Abort();
		                    stream.Close();
		                    copyfilestream.Close();
		               		webdavInterface.DeleteItems(thecopy.DstFile); 
		               		return DONE_CANCEL;
		                }
		                thecopy.boxTranStatus = DONE_DOING;
		                
						stream.Write(copyBuf, 0, readed);
						readed = copyfilestream.Read(copyBuf, 0, copyBuf.Length);
						thecopy.position += readed;
						size += readed;
						int tPercentage = (int)(((size*100 / srcLength)));
						//统计
                        if (thecopy.recordtime == DateTime.MinValue)//规定累计单位数据之间的时间段默认为1秒
                        {
                            thecopy.temphash = new Hashtable();
                            thecopy.temphash.Add(Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffffff")), size);
                            thecopy.recordtime = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffffff"));
                        }
                        else
                        {
                            if (GetIntervalOf2DateTime(Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffffff")), thecopy.recordtime, "s") >= 1)
                            {
                                thecopy.temphash.Add(Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffffff")), size);
                                thecopy.FiletempRecord.Add(thecopy.temphash);
                                thecopy.recordtime = DateTime.MinValue;
                            }
                        }
                        HandleControlMethod(ControlMethod, thecopy, tPercentage);
						
						
		            }

					stream.Close();
					copyfilestream.Close();
					// The PUT is only completed by reading the response, after the request stream
					// is closed. A server error raised here goes to the catch and the remote
					// target is deleted.
					HttpWebResponse response = (HttpWebResponse)req.GetResponse();
					if (response != null)
						{
							response.Close();
					}
					if (req != null)
					{
						req.Abort();
					}
					
					
					GC.Collect();
					HandleControlMethod(ControlMethod, thecopy, 100);
					thecopy.boxTranStatus = DONE_FINISH;
					return DONE_FINISH;

		        }
			    else
				{
					return DONE_FINISH;
				}
	

		    }
		    catch (Exception ex)
		    {
		        Debug.WriteLine("传输" + thecopy.DstFile + ":" + ex.Message);
				// Any failure releases the local file and the request, deletes the remote target,
				// then marks the row cancelled.
				if (copyfilestream != null) copyfilestream.Close();
				if (req != null) req.Abort();
				if (stream != null) stream.Close();
				webdavInterface.DeleteItems(thecopy.DstFile); 
		        thecopy.boxTranStatus = DONE_CANCEL;
		        HandleControlMethod(ControlMethod, thecopy, 0);
		        return DONE_CANCEL;
		    }
		
		}
		/// <summary>
		/// Counts an href as present only if a GET returns at least one byte. An empty file gives
		/// false, and so does any error such as a missing resource.
		/// </summary>
		bool WebdavFileExist(string href)
		{
			bool ifhave=false;
			try{
				Uri srcuri =new Uri(href);
				WebRequest req = WebRequest.Create(
					srcuri
				);
				req.Method = "GET";
				req.Timeout = -1;
				req.Credentials = CredentialCache.DefaultCredentials;
	           	
				WebResponse webresponse = req.GetResponse(); 
				Stream webstream = webresponse.GetResponseStream();
				
				byte[] buffer =new byte[4096];
			    int read=webstream.Read(buffer, 0, buffer.Length);
	            if (read > 0)
		        {
	            	ifhave=true;
		        }
				webstream.Close();
				
				return ifhave;
			}
			catch{
				return false;
			}
		}
		/// <summary>
		/// Sends a plain DELETE with pre-authentication. Every error is swallowed.
		/// </summary>
		void WebdavDeleteFile(string href)
		{
			try{
				HttpWebRequest prereq = (HttpWebRequest)(WebRequest.Create(href));
				prereq.PreAuthenticate = true;
				prereq.Method = "DELETE";
				prereq.GetResponse().Close();  
			}catch (Exception )
		    {
		    }
		}
		//控制条控制方法
		public void HandleControlMethod(waitingHandleControl temp, FileCopy tempcopy, int tPercentage)
		{
		    if (this.InvokeRequired)
		        this.Invoke(temp, new object[] { tempcopy, tPercentage });
		    else
		    {
		        ControlMethod(tempcopy, tPercentage);
		    }
		}
		/// <summary>
		/// Finds the transfer row by its list item and uses the row index in the item's Tag to
		/// reach column 3 for progress, 4 for speed and 5 for status. If no item matches, findindex
		/// stays 0 and the first row's controls are used.
		/// </summary>
		private void ControlMethod(FileCopy tempcopy, int tPercentage)
		{
			int findindex = 0;
		    foreach (ListViewItem LVitem in TranListViewex.Items)
		    {
				if(tempcopy.tListitem.Equals(LVitem))
				{
			        findindex = (int)LVitem.Tag;
			        break;
				}
		    }  
		    System.Windows.Forms.ProgressBar tempcontrol = TranListViewex.GetEmbeddedControl(3, findindex) as System.Windows.Forms.ProgressBar;
		    System.Windows.Forms.Label lab = (System.Windows.Forms.Label)TranListViewex.GetEmbeddedControl(5,findindex); 
		    System.Windows.Forms.Label labsp = (System.Windows.Forms.Label)TranListViewex.GetEmbeddedControl(4,findindex);
		    tempcontrol.Value =tPercentage;
		    if (tPercentage == 100)
		    {
		        lab.Text = pResource.GetString("donetip",Thread.CurrentThread.CurrentCulture);
		        // A report of 100 marks the entry finished here as well, on the UI thread.
		        tempcopy.boxTranStatus = DONE_FINISH;
		    }
		    else
		    {
		        if (tempcopy.boxTranStatus == DONE_CANCEL)
		            lab.Text = pResource.GetString("canceltip",Thread.CurrentThread.CurrentCulture);
		        else
		            lab.Text = pResource.GetString("doingtip",Thread.CurrentThread.CurrentCulture);
		    }
		    //速度计算
		    Hashtable tempfileinfo = tempcopy.FiletempRecord.FirstOrDefault();
		    long lastsp = 0;
		    if (tempcontrol.Value < 100)
		    {
		        if (tempfileinfo != null)
		        {
		            if (tempfileinfo.Keys.Count == 2)
		            {
		                IDictionaryEnumerator e = tempfileinfo.GetEnumerator();
		                e.Reset();
		                e.MoveNext();
		                DateTime preTime = (DateTime)e.Key;
		                long prefilesize = (long)e.Value;
		                
		                e.MoveNext();
		                DateTime lastTime = (DateTime)e.Key;
		                long lastfilesize = (long)e.Value;
		                e.Reset();
		                
		                // The speed is the bytes moved over the interval in seconds. For example,
		                // 500,000 bytes over 1,250,000 microseconds is 1.25 s, which gives 400,000
		                // B/s.
		                long microseconds = GetIntervalOf2DateTime(lastTime,preTime,"ffffff");
		                double diffpre = lastfilesize - prefilesize;
		                //速度计算，B/s
		                lastsp =Convert.ToInt64(diffpre / Math.Round(microseconds/1000000.0,6));
		
		            }
		
		            if (tempcopy.boxTranStatus == DONE_DOING)
		            {
		                labsp.Text = PublicCommon.CountSize(lastsp) + "/s";
		            	tempcopy.FiletempRecord.Remove(tempfileinfo);
		            }
		            
		        }
		    }
		    else
		    {
		    	// At full progress the speed shows as zero.
		    	lastsp = 0;
		        labsp.Text = PublicCommon.CountSize(lastsp) + "/s";
		    }
		
			
		
		}

		/// <summary>
		/// Each row's check box sits in column 0 at the index held in that row's Tag.
		/// </summary>
		void UncheckAll()
		{
		    if (TranListViewex.Items.Count > 0)
		    {
		        for (int i = 0; i < this.TranListViewex.Items.Count; i++)
		        {
		            int findindex = (int)this.TranListViewex.Items[i].Tag;
		            System.Windows.Forms.CheckBox checkbox = (System.Windows.Forms.CheckBox)this.TranListViewex.GetEmbeddedControl(0, findindex);
		            checkbox.Checked = false;
		        }
		    }
		}

        /// <summary>
        /// Scans every row, with no early exit, and is true when any transfer check box in column 0
        /// is ticked.
        /// </summary>
        bool fSelectedTran()
		{
            bool has=false;
			if(TranListViewex.Items.Count>0)
			{
				for (int i = 0; i < this.TranListViewex.Items.Count; i++)
				{ 
					int findindex =(int)this.TranListViewex.Items[i].Tag;
					System.Windows.Forms.CheckBox checkbox = (System.Windows.Forms.CheckBox)this.TranListViewex.GetEmbeddedControl(0, findindex);
            		if (checkbox.Checked) 
					{ 
						has	=true;
					}
				}
			}
			return has;
		}		
		#endregion

		
	}
}
