/*
 * Peer-to-peer side of the main form. One worker thread drains a queue of received UDP datagrams,
 * each an XML message, and acts on the root element and code. CMD_REQ 22 is answered with this
 * user's nickname and picture. CMD_RES 22 adds the answering peer to the friend list. MSG_INF 301
 * asks the user about offered files and replies, MSG_INF 302 cancels files, and MSG_RES 301 starts
 * sending the accepted files over TCP. Each batch of files uses one framed TCP connection. The
 * myFriends list and each friend's file lists are shared between these threads, and UI changes are
 * marshalled through Invoke or BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Threading;
using System.Runtime.InteropServices;
using galroTia.Common;
using galroTia;
using galroTia.Model;
using log4net;
using System.Resources;
using System.Diagnostics;
using ListViewEmbeddedControls;
using ITHit.WebDAV.Client;
using ITHit.WebDAV.Client.Exceptions;
using System.Net.NetworkInformation;
using System.Net.WebSockets;
using System.Security.Cryptography.X509Certificates;

namespace galroTia
{
    public partial class MainForm : Form
    {
        //UDP广播持续存在并监听8888端口
        private void fListenThread(object data)
        {
            // Any exception, including XML a peer sent badly formed, leaves the whole loop. The
            // catch logs it and queues a fresh run on the thread pool, so listening carries on on
            // another thread.
            try
            {
                Socket tsocket = (Socket)data;
                UdpClient tudpClient = new UdpClient();
                // Wrapping the given socket lets every reply leave from the same local socket.
                tudpClient.Client = tsocket;

                while (true)//持续存在
                {
                    // While the queue is empty the thread polls every 20 ms instead of blocking.
                    if (ReceivedUdpQueue.Count == 0)
                    {
                        Thread.Sleep(20);
                        continue;
                    }
                    tReceiveUdp tempudppoint = ReceivedUdpQueue.Dequeue();
                    string requestData = tempudppoint.ReceivedUdpString;
                    IPEndPoint endpoint = tempudppoint.ReceivedUdpPoint;
                    XmlDocument doc = new XmlDocument();
                    // A null resolver keeps LoadXml from fetching any external DTD or entity that
                    // a peer's datagram names.
                    doc.XmlResolver = null;
                    doc.LoadXml(requestData);
                    XmlNode rootnoade = null;

                    try
                    {
                        rootnoade = doc.SelectSingleNode("CMD_REQ");
                    }
                    catch (Exception ex)
                    {
                        log.Info("【作为客户端-监听8888端口】-查找节点CMD_RES" + ex.Message);
                    }
                    if (rootnoade != null)
                    {
                        // Code 22 request: the reply goes back with nickname, picture type and
                        // picture id, or as an empty CMD_RES when any of the three is unset.
                        if (rootnoade.Attributes.GetNamedItem("code").Value == "22")
                        {
                            byte[] sdata;
                            if (tMyFriendInfo.NickName != null && tMyFriendInfo.PictureType != null && tMyFriendInfo.PictureID != null)
                            {
                                sdata = Encoding.UTF8.GetBytes(string.Format("<?xml version='1.0' encoding='utf-8'?><CMD_RES code='22' index='20' res='0' ><Nickname>{0}</Nickname><Picturetype>{1}</Picturetype><PictureID>{2}</PictureID></CMD_RES>",
                                tMyFriendInfo.NickName, tMyFriendInfo.PictureType, tMyFriendInfo.PictureID));
                            }
                            else
                            {
                                sdata = Encoding.UTF8.GetBytes("<?xml version='1.0' encoding='utf-8'?><CMD_RES code='22' index='20' res='0' /> ");
                            }

                            // Replies always go to port 8888, whatever source port the request
                            // came from.
                            IPEndPoint ipep = new IPEndPoint(endpoint.Address, 8888);

                            TelroliaFriend tTelroliaFriend = new TelroliaFriend();
                            tTelroliaFriend.IPpoint = endpoint.Address;
                            tTelroliaFriend.UdpSocket = tsocket;
                            tTelroliaFriend.MemberType = "get";
                            // A friend is added once per address; an entry that already exists
                            // keeps its MemberType and other fields.
                            if (myFriends.FirstOrDefault(i => i.IPpoint.Equals(endpoint.Address)) == null)
                            {
                                myFriends.Add(tTelroliaFriend);
                            }
                            while (true)
                            {
                                int count = tudpClient.Send(sdata, sdata.Length, ipep);

                                break;
                            }
                        }
                    }
                    else//应答包接收
                    {
                        rootnoade = doc.SelectSingleNode("CMD_RES");
                        if (rootnoade != null)
                        {
                            if (rootnoade.Attributes.GetNamedItem("code") != null)
                            {
                                if (rootnoade.Attributes.GetNamedItem("code").Value == "22")
                                {
                                    string tempip = endpoint.Address.ToString();
                                    string tsender = TranfriendName + tempip.Split('.')[3].ToString();
                                    string friendname = "";
                                    //防止UDP广播，收到的更新消息覆盖往已接受更新界面-IP只接受一次
                                    if (!IpHistory.Contains(tempip))
                                    {
                                        // IpHistory holds each address once, in the order first
                                        // seen.
                                        IpHistory.Enqueue(tempip);
                                    }
                                    // Children are read by position, nickname then picture type
                                    // then picture id, matching the order this thread writes them
                                    // in its own code 22 reply.
                                    if (rootnoade.HasChildNodes)
                                    {
                                        IPEndPoint tcpendpoint = new IPEndPoint(endpoint.Address, 8890);

                                        string nickname = rootnoade.ChildNodes[0].InnerText.Trim();
                                        string picturetype = rootnoade.ChildNodes[1].InnerText.Trim();
                                        string pictureID = rootnoade.ChildNodes[2].InnerText.Trim();

                                        friendname = rootnoade.ChildNodes[0].InnerText.Trim();

                                        headlistenmehod(new addfriendhead(AddfriendHead), nickname, tempip, picturetype, pictureID);

                                        // Picture type 1 queues one image fetch per address. Other
                                        // types are shown from the numbered avatars in
                                        // AddfriendHead.
                                        if (picturetype == "1")
                                        {
                                            WFriendImageInfo tWFriendimageinfo = new WFriendImageInfo();
                                            tWFriendimageinfo.Ipaddress = tempip;
                                            tWFriendimageinfo.Isseted = false;
                                            tWFriendimageinfo.CurrForm = this;
                                            tWFriendimageinfo.Listview = ListWfriend;
                                            if (myFriendsImage.FirstOrDefault(i => i.Ipaddress.Equals(tempip)) == null)
                                            {
                                                // The socket is made only for a fetch that is queued; the fetch closes it.
                                                tWFriendimageinfo.TcpSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                                                myFriendsImage.Enqueue(tWFriendimageinfo);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A reply with no children shows the peer by its address,
                                        // and type "0" with id "0" makes AddfriendHead load avatar
                                        // 0.
                                        headlistenmehod(new addfriendhead(AddfriendHead), tempip, tempip, "0", "0");
                                    }
                                    TelroliaFriend tTelroliaFriend = new TelroliaFriend();
                                    tTelroliaFriend.IPpoint = endpoint.Address;
                                    tTelroliaFriend.UdpSocket = tsocket;
                                    tTelroliaFriend.MemberType = "send";
                                    tTelroliaFriend.NickName = friendname;
                                    if (myFriends.FirstOrDefault(i => i.IPpoint.Equals(endpoint.Address)) == null)
                                    {
                                        myFriends.Add(tTelroliaFriend);
                                    }
                                    // The entry is looked up again after the add, so a friend
                                    // first recorded through a request (with no name) also gets
                                    // the nickname.
                                    myFriends.FirstOrDefault(i => i.IPpoint.Equals(endpoint.Address)).NickName = friendname;
                                }
                                else
                                {
                                    log.Info("【作为客户端-监听8888端口】-发现XML格式不符");
                                }
                            }
                        }
                        else//请求包接收
                        {
                            rootnoade = doc.SelectSingleNode("MSG_INF");
                            if (rootnoade != null)
                            {
                                // Code 301 offer: the user answers in a modal SendListForm on this
                                // listener thread, so no other datagram is handled until the
                                // dialog closes.
                                if (rootnoade.Attributes.GetNamedItem("code").Value == "301")
                                {
                                    Thread.Sleep(20);
                                    string ip = endpoint.Address.ToString();
                                    string tsender = "";
                                    string taskedUserName = "";
                                    // The dialog names the offerer by nickname when one is known,
                                    // and otherwise by address.
                                    if (myFriends.FindAll(i => i.IPpoint.Equals(endpoint.Address)).Count > 0)
                                    {
                                        taskedUserName = myFriends.FindAll(i => i.IPpoint.Equals(endpoint.Address))[0].NickName;
                                    }
                                    if (taskedUserName != "")
                                    {
                                        tsender = taskedUserName;
                                    }
                                    else
                                    {
                                        tsender = ip;
                                    }
                                    //弹出询问发送确认框
                                    SendListForm frm = new SendListForm(doc,tsender);
                                    frm.ShowDialog();

                                    // Whatever the dialog's reply holds is sent back to the
                                    // offerer further down, even when it is empty.
                                    string returnxmlstr = frm.returnxml.InnerXml;

                                    ShowWinmehod(new ShowWin(WindowsShow));

                                    TelroliaFriend tTelroliaFriend = new TelroliaFriend();
                                    tTelroliaFriend.IPpoint = endpoint.Address;
                                    tTelroliaFriend.UdpSocket = tsocket;
                                    tTelroliaFriend.MemberType = "get";
                                    if (myFriends.FirstOrDefault(i => i.IPpoint.Equals(endpoint.Address)) == null)
                                    {
                                        myFriends.Add(tTelroliaFriend);
                                    }
                                    if (returnxmlstr != "")//密友发起发送，作为接收端
                                    {
                                        XmlDocument returnxml = new XmlDocument();
                                        returnxml.LoadXml(returnxmlstr);
                                        XmlNode tRootnoade = returnxml.SelectSingleNode("MSG_RES");
                                        if (tRootnoade.ChildNodes.Count > 0)
                                        {
                                            // Accepted files are recorded only when this friend
                                            // has nothing pending. While an earlier batch is still
                                            // listed, the reply is still sent but nothing new is
                                            // tracked.
                                            if (myFriends.FirstOrDefault(i => i.IPpoint.Equals(endpoint.Address)) != null)
                                            {
                                                if (myFriends.FirstOrDefault(i => i.IPpoint.Equals(endpoint.Address)).TelroliaFileInfo.Count == 0)
                                                {
                                                    for (int i = 0; i < tRootnoade.ChildNodes.Count; i++)
                                                    {
                                                        // Only entries whose action attribute is OK, in any
                                                        // letter case, become tasks.
                                                        if (tRootnoade.ChildNodes[i].Attributes["action"].InnerText.ToUpper() == "OK")
                                                        {
                                                            tFileinfo tempFile = new tFileinfo();
                                                            tempFile.fileName = tRootnoade.ChildNodes[i].Attributes["name"].InnerText;
                                                            // A size that is not a number throws here, which
                                                            // ends this run of the listener and starts a new
                                                            // one.
                                                            tempFile.filesize = Convert.ToInt64(tRootnoade.ChildNodes[i].Attributes["size"].InnerText);
                                                            tempFile.filestatus = DONE_WAITING;
                                                            tempFile.Parent = myFriends.FirstOrDefault(j => j.IPpoint.Equals(endpoint.Address));
                                                            // Only the name part of the offered path is kept, so
                                                            // "a\b\c.txt" is saved as c.txt. Because the path is
                                                            // joined by concatenation, friendFileSavingPath has
                                                            // to end with a separator.
                                                            tempFile.savefilepath = friendFileSavingPath + Path.GetFileName(tRootnoade.ChildNodes[i].Attributes["name"].InnerText);
                                                            // A new Guid identifies the task. fChangeStatus
                                                            // finds the task by this id in the history list,
                                                            // which, unlike the pending list, is never pruned.
                                                            tempFile.fileIdent = Guid.NewGuid();
                                                            tempFile.Parent.myListen = tcplistener;
                                                            myFriends.FirstOrDefault(j => j.IPpoint.Equals(endpoint.Address)).TelroliaFileInfo.Add(tempFile);

                                                            // The same object goes into both lists, so a status
                                                            // set through the history is also seen by loops
                                                            // reading the pending list.
                                                            myFriends.FirstOrDefault(j => j.IPpoint.Equals(endpoint.Address)).TelroliaFileInfoHistory.Add(tempFile);

                                                            string filename = tempFile.fileName;
                                                            string savefile = tempFile.savefilepath;
                                                            // Sub-items follow the transfer list's columns:
                                                            // name, size, three blanks where AddList embeds the
                                                            // progress bar, speed label and status label, then
                                                            // the direction tip, the path and the peer.
                                                            ListViewItem item = new ListViewItem();
                                                            item.Text = "";
                                                            // AddList replaces this Tag with the row key; the
                                                            // path stays visible in the path column.
                                                            item.Tag = savefile;
                                                            item.SubItems.Add(filename);
                                                            item.SubItems.Add(PublicCommon.CountSize(tempFile.filesize));
                                                            item.SubItems.Add("");
                                                            item.SubItems.Add("");
                                                            item.SubItems.Add("");
                                                            item.SubItems.Add(pResource.GetString("downtip", Thread.CurrentThread.CurrentCulture));
                                                            item.BackColor = downloadColor;
                                                            item.SubItems.Add(savefile);
                                                            if (taskedUserName != "")
                                                            {
                                                                item.SubItems.Add(taskedUserName);
                                                            }
                                                            else
                                                            {
                                                                item.SubItems.Add(NumberToIP(tempFile.Parent.IPpoint.Address));
                                                            }
                                                            item.ImageIndex = 0;
                                                            waitingListAddmehod(new waitingListAdd(AddList), item);
                                                            // Invoke runs AddList synchronously, so the row key
                                                            // is already in item.Tag when FriendFileProgress and
                                                            // fChangeStatus reach the row through tListitem.
                                                            tempFile.tListitem = item;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    IPEndPoint ipep = new IPEndPoint(endpoint.Address, 8888);
                                    byte[] sdata = Encoding.UTF8.GetBytes(returnxmlstr);
                                    // The answer goes to the offerer's port 8888, where its own
                                    // listener treats a MSG_RES 301 as the cue to start sending.
                                    int count = tudpClient.Send(sdata, sdata.Length, ipep);
                                    Debug.WriteLine("告诉" + ipep.Address+ "可以开始发送---"+returnxmlstr);

                                }
                                else if (rootnoade.Attributes.GetNamedItem("code").Value == "302")
                                {
                                    //告诉对方发送端点击了统一取消发送
                                    //从密友列表里找到HollFile，并更改状态
                                    if (rootnoade.ChildNodes.Count > 0)
                                    {
                                        for (int i = 0; i < rootnoade.ChildNodes.Count; i++)
                                        {
                                            String name = rootnoade.ChildNodes[i].Attributes["name"].InnerText;
                                            //只找出来自该IP的消息并标记取消
                                            foreach (TelroliaFriend friendtemp in myFriends.FindAll(j => j.IPpoint.Equals(endpoint.Address)))
                                            {
                                                foreach (tFileinfo filetemp in friendtemp.TelroliaFileInfo)
                                                {
                                                    // Every pending file with that name from this
                                                    // address is marked cancelled. The change is made to
                                                    // the shared object, so a running send or receive
                                                    // sees it at its next check.
                                                    if (filetemp.fileName == name && filetemp.Parent.IPpoint.Equals(endpoint.Address))
                                                    {
                                                        fChangeStatus(friendtemp, filetemp.fileIdent, DONE_CANCEL);//修改远端任务状态为-本地取消
                                                        Thread.Sleep(20);
                                                    }
                                                }
                                            }


                                        }
                                    }
                                }
                            }
                            else
                            {
                                rootnoade = doc.SelectSingleNode("MSG_RES");
                                if (rootnoade != null)
                                {
                                    // Code 301 answer: the peer has replied to this side's offer,
                                    // so this side becomes the sender.
                                    if (rootnoade.Attributes.GetNamedItem("code").Value == "301")
                                    {
                                        Thread.Sleep(20);

                                        //添加密友
                                        TelroliaFriend tTelroliaFriend = new TelroliaFriend();
                                        tTelroliaFriend.IPpoint = endpoint.Address;
                                        tTelroliaFriend.UdpSocket = tsocket;
                                        tTelroliaFriend.MemberType = "send";
                                        if (myFriends.FirstOrDefault(i => i.IPpoint.Equals(endpoint.Address)) == null)
                                        {
                                            myFriends.Add(tTelroliaFriend);
                                        }

                                        string tsender = "";
                                        string friendName = "";
                                        if (rootnoade.ChildNodes.Count > 0)
                                        {
                                            if (myFriends.FirstOrDefault(i => i.IPpoint.Equals(endpoint.Address)) != null)
                                            {
                                                //密友发起接受，作为发送端
                                                tsender = myFriends.FirstOrDefault(i => i.IPpoint.Equals(endpoint.Address)).NickName != ""? myFriends.FirstOrDefault(i => i.IPpoint.Equals(endpoint.Address)).NickName : endpoint.Address.ToString();
                                                // The files go to the peer on TCP port 8889.
                                                IPEndPoint tcpendpoint = new IPEndPoint(endpoint.Address, 8889);
                                                Socket ttcpSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                                                ttcpSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);

                                                for (int i = 0; i < rootnoade.ChildNodes.Count; i++)
                                                {
                                                    // A name is acted on only while it is still in
                                                    // TelroliaFileInfoTemp, the offered-but-unanswered
                                                    // list. It is removed from there whatever the
                                                    // action, so a repeated answer for the same name
                                                    // does nothing.
                                                    if (myFriends.FirstOrDefault(j => j.IPpoint.Equals(endpoint.Address)).TelroliaFileInfoTemp.FirstOrDefault(k => k.fileName.Equals(rootnoade.ChildNodes[i].Attributes["name"].InnerText)) != null)
                                                    {
                                                        //若是历史记录里有，则删除这条记录
                                                        tFileinfo findedtfile = myFriends.FirstOrDefault(j => j.IPpoint.Equals(endpoint.Address)).TelroliaFileInfoTemp.FirstOrDefault(k => k.fileName.Equals(rootnoade.ChildNodes[i].Attributes["name"].InnerText));
                                                        myFriends.FirstOrDefault(j => j.IPpoint.Equals(endpoint.Address)).TelroliaFileInfoTemp.Remove(findedtfile);
                                                        if (rootnoade.ChildNodes[i].Attributes["action"].InnerText.ToUpper() == "OK")
                                                        {
                                                            tFileinfo tempFile = new tFileinfo();
                                                            tempFile.fileName = rootnoade.ChildNodes[i].Attributes["name"].InnerText;
                                                            // Path and size come from filepathlist and
                                                            // filesizelist, which are keyed by the same bare
                                                            // file name the peer echoes back.
                                                            tempFile.filepath = filepathlist[tempFile.fileName].ToString();
                                                            tempFile.filesize = Convert.ToInt64(filesizelist[tempFile.fileName].ToString());
                                                            tempFile.filestatus = DONE_WAITING;
                                                            tempFile.Parent = myFriends.FirstOrDefault(j => j.IPpoint.Equals(endpoint.Address));
                                                            tempFile.fileIdent = Guid.NewGuid();
                                                            // All files of one batch share this socket.
                                                            // SenderLoopfList reads it back from the friend
                                                            // entry.
                                                            tempFile.Parent.TcpSocket = ttcpSocket;
                                                            myFriends.FirstOrDefault(j => j.IPpoint.Equals(endpoint.Address)).TelroliaFileInfo.Add(tempFile);

                                                            myFriends.FirstOrDefault(j => j.IPpoint.Equals(endpoint.Address)).TelroliaFileInfoHistory.Add(tempFile);

                                                            string filename = tempFile.fileName;
                                                            string filepath = tempFile.filepath;
                                                            ListViewItem item = new ListViewItem();
                                                            item.Text = "";
                                                            item.ImageIndex = 0;    
                                                            item.Tag = filepath;
                                                            item.SubItems.Add(filename);
                                                            item.SubItems.Add(PublicCommon.CountSize(tempFile.filesize));
                                                            item.SubItems.Add("");
                                                            item.SubItems.Add("");
                                                            item.SubItems.Add("");
                                                            item.SubItems.Add(pResource.GetString("uptip", Thread.CurrentThread.CurrentCulture));
                                                            item.BackColor = uploadColor;
                                                            item.SubItems.Add(filepath);
                                                            item.SubItems.Add(tsender);

                                                            item.ImageIndex = 0;
                                                            waitingListAddmehod(new waitingListAdd(AddList), item);
                                                            tempFile.tListitem = item;
                                                        }
                                                    }else
                                                    {
                                                    
                                                    }
                                                }
                                                // The connection is made and the send loop started
                                                // only when something is pending. The UDP endpoint
                                                // passed on is used just to find the friend by
                                                // address.
                                                if (myFriends.FirstOrDefault(j => j.IPpoint.Equals(endpoint.Address)).TelroliaFileInfo.Count > 0)
                                                {
                                                    ttcpSocket.Connect(tcpendpoint);

                                                    ThreadPool.QueueUserWorkItem(SenderLoopfList, endpoint);
                                                }
                                                else
                                                {
                                                    // Nothing to send: the socket made for it is closed.
                                                    ttcpSocket.Close();
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {

                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Info("【作为客户端-监听8888端口】-(重启监听线程)监听失败-" + ex.ToString());
                // The restart passes UDPReceiverSocket, not the socket this run was given.
                ThreadPool.QueueUserWorkItem(fListenThread, UDPReceiverSocket);
            }
        }

        public delegate void addfriend(string tsender,string tempip);

        /// <summary>
        /// Runs Addfriend on the UI thread. Invoke blocks the calling worker until the row has been
        /// added.
        /// </summary>
        public void listenmehod(addfriend temp, string tsender, string tempip)
        {
            if (InvokeRequired)
            {
                this.Invoke(temp, tsender,tempip);
            }
            else
            {
                Addfriend(tsender,tempip);
            }
        }

        public delegate void addfriendhead(string tsender, string tempip, string picturetype,string pictureID);

        private void Addfriend(string tsender, string tempip)
        {
            // A friend row is keyed by the address stored in its Tag, so a second call for the
            // same address adds nothing.
            bool isNew = true;
            for (int i = 0; i < ListWfriend.Items.Count; i++)
            {
                if (ListWfriend.Items[i].Tag.Equals(tempip))
                {
                    isNew = false;
                }
            }
            if (isNew)
            {
                ListViewItem item = new ListViewItem();
                item.Text = tsender;
                item.Tag = tempip;

                item.ImageIndex = 8;
                ListWfriend.Items.Add(item);
                //再添加控件
                CheckBox checkBox = new CheckBox();
                checkBox.Padding = new Padding(15, 0, 0, 0);
                checkBox.Click += new EventHandler(Friend_CBcancelAllselect);
                // The tick box's Tag holds its row index, which is the last row right after the
                // add.
                checkBox.Tag = ListWfriend.Items.Count - 1;
                ListWfriend.AddEmbeddedControl(checkBox, 1, ListWfriend.Items.Count - 1);
            }
        }

        /// <summary>
        /// Marshals AddfriendHead onto the UI thread in the same blocking way as listenmehod.
        /// </summary>
        public void headlistenmehod(addfriendhead temp, string tsender, string tempip, string picturetype, string pictureID)
        {
            if (InvokeRequired)
            {
                this.Invoke(temp, tsender, tempip, picturetype, pictureID);
            }
            else
            {
                AddfriendHead(tsender, tempip, picturetype, pictureID);
            }
        }

        private void AddfriendHead(string tsender, string tempip, string picturetype, string pictureID)
        {
            // Uses the same duplicate check as Addfriend, but embeds the avatar in column 0, the
            // name label in column 1 and the tick box in column 2.
            bool isNew = true;
            for (int i = 0; i < ListWfriend.Items.Count; i++)
            {
                if (ListWfriend.Items[i].Tag.Equals(tempip))
                {
                    isNew = false;
                }
            }
            if (isNew)
            {
                ListViewItem item = new ListViewItem();
                item.Text = tsender;
                item.Tag = tempip;

                ListWfriend.Items.Add(item);
                //再添加控件
                CheckBox checkBox = new CheckBox();
                checkBox.Padding = new Padding(5, 0, 0, 0);
                checkBox.Click += new EventHandler(Friend_CBcancelAllselect);
                checkBox.Tag = ListWfriend.Items.Count - 1;
                ListWfriend.AddEmbeddedControl(checkBox, 2, ListWfriend.Items.Count - 1);

                Label tlabel = new Label();
                tlabel.Text = tsender;
                tlabel.Tag = tempip;
                tlabel.Padding = new Padding(5, 12, 0, 0);
                ListWfriend.AddEmbeddedControl(tlabel, 1, ListWfriend.Items.Count - 1);

                PictureBox tPictureBox = new PictureBox();
                tPictureBox.Padding = new Padding(2,2,2,2);
                tPictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
                // Avatar 0 is loaded from ImagePath as the default for every new row.
                Image tempimg = PublicCommon.OpenImageWithFileStream(ImagePath + "\\" + AutoPicName + "0.png");

                // Picture type "0" selects a numbered avatar: id 5 loads AutoPicName + "5.png"
                // from ImagePath. Any other type keeps avatar 0.
                if (picturetype == "0")
                {
                    // The default picture is released before the friend's own replaces it.
                    tempimg.Dispose();
                    tempimg = PublicCommon.OpenImageWithFileStream(ImagePath + "\\" + AutoPicName + (pictureID) + ".png");
                    tPictureBox.Image = tempimg;
                }
                else
                {
                    tPictureBox.Image = tempimg;
                }
                ListWfriend.AddEmbeddedControl(tPictureBox, 0, ListWfriend.Items.Count - 1);
            }
        }

        public delegate void DelItem(tFileinfo tempfile);

        public void delmehod(DelItem temp, tFileinfo tempfile)
        {
            if (InvokeRequired)
            {
                this.Invoke(temp, tempfile);
            }
            else
            {
                doDelItem(tempfile);
            }
        }

        private void doDelItem(tFileinfo tempfile)
        {
        }

        public delegate void waitingListAdd(ListViewItem item);

        /// <summary>
        /// Marshals AddList onto the UI thread. Invoke waits, so the row key is set before this
        /// returns.
        /// </summary>
        public void waitingListAddmehod(waitingListAdd temp, ListViewItem item)
        {
            if (InvokeRequired)
            {
                this.Invoke(temp, item);
            }
            else
            {
                AddList(item);
            }
        }
        // Row keys only grow, so a new row never takes the key of a row still listed.
        private int tranRowKey = 0;
        /// <summary>
        /// Adds a transfer row and keys it by the next row key. The key goes into the item's Tag
        /// and into every embedded control: tick box in column 0, progress bar in 3, speed label in
        /// 4, status label in 5.
        /// </summary>
        private void AddList(ListViewItem item)
        {
            // The colour is read before the row is added and copied to the embedded controls, so
            // upload and download rows keep their tint behind the controls.
            Color tcolr = item.BackColor;
            int key = tranRowKey++;
            item.Tag = key;
            TranListViewex.Items.Add(item);

            //再添加控件
            CheckBox checkBox = new CheckBox();
            checkBox.Padding = new Padding(10, 0, 0, 0);
            checkBox.Tag = key;
            checkBox.Click += new EventHandler(Tran_CBcancelAllselect);
            TranListViewex.AddEmbeddedControl(checkBox, 0, key, item);
            ProgressBar pb = new ProgressBar();
            TranListViewex.AddEmbeddedControl(pb, 3, key, item);
            Label tlabel = new Label();
            tlabel.Text = "";
            TranListViewex.AddEmbeddedControl(tlabel, 4, key, item);
            Label tlabel2 = new Label();
            tlabel2.Text = pResource.GetString("waittip", Thread.CurrentThread.CurrentCulture);
            TranListViewex.AddEmbeddedControl(tlabel2, 5, key, item);
            // Scrolls so that the newest transfer is in view.
            TranListViewex.Items[TranListViewex.Items.Count - 1].EnsureVisible();

            checkBox.BackColor = tcolr;
            tlabel.BackColor = tcolr;
            tlabel2.BackColor = tcolr;
        }

        public delegate void PBValueSet(ListViewItem item,int tvalue);

        public void PBValueSetmehod(PBValueSet temp,ListViewItem item, int tvalue)
        {
            // Any exception from marshalling or from setting the value is swallowed, so a progress
            // update never stops a transfer thread.
            try
            {
                if (InvokeRequired)
                {
                    this.Invoke(temp, item, tvalue);
                }
                else
                {
                    SetPBvalue(item, tvalue);
                }
            }
            catch
            {

            }

        }
        private void SetPBvalue(ListViewItem tlistitem, int tvalue)
        {
            int key = 0;//寻找始终序号
            // Finds the row's key by scanning the list for the same item object.
            foreach (ListViewItem titem in TranListViewex.Items)
            {
                if (tlistitem.Equals(titem))
                {
                    key = (int)titem.Tag;
                }
            }
            ProgressBar tpb = TranListViewex.GetEmbeddedControl(3, key) as ProgressBar;
            // The value must lie within the bar's range. FriendFileProgress caps it at 100.
            tpb.Value = tvalue;
        }
        public delegate void ShowWin();

        public void ShowWinmehod(ShowWin temp)
        {
            if (InvokeRequired)
            {
                this.Invoke(temp);
            }
            else
            {
                WindowsShow();
            }
        }

        private void WindowsShow()
        {
            // Show brings back a hidden window, and Activate moves focus to it so the new transfer
            // rows are seen.
            this.Show();
            this.Activate();
        }

        #region 密友文件传输 TCP 8889
        // Each frame on the connection is a 4-byte code, a 4-byte length and that many bytes:
        // MSG_NEWFILEID carries the file name and starts a file, MSG_DATA carries its bytes, and
        // FILE_OK or FILE_CANCEL ends it. The sender closes the connection after the last file.

        /// <summary>
        /// 发送端：依次发送该密友所有等待中的文件
        /// </summary>
        private void SenderLoopfList(object state)
        {
            // Runs on a thread-pool thread, one per batch. The friend is found again by the
            // address of the UDP endpoint.
            IPEndPoint endpoint = (IPEndPoint)state;
            TelroliaFriend friend = myFriends.FirstOrDefault(j => j.IPpoint.Equals(endpoint.Address));
            Socket tcpSocket = friend.TcpSocket;
            try
            {
                // ToList iterates over a copy, so FriendFileDone pruning TelroliaFileInfo from
                // another thread does not disturb this loop.
                foreach (tFileinfo tempFile in friend.TelroliaFileInfo.ToList())
                {
                    // Files already finished or cancelled, for example by a 302 message before
                    // their turn, are skipped and get no frames.
                    if (tempFile.filestatus != DONE_WAITING)
                    {
                        continue;
                    }
                    byte[] name = Encoding.UTF8.GetBytes(tempFile.fileName);
                    // The name frame comes first. The receiver matches it by name against its own
                    // files that are still waiting.
                    SendFrame(tcpSocket, MSG_NEWFILEID, name, name.Length);
                    fChangeStatus(friend, tempFile.fileIdent, DONE_DOING);
                    using (FileStream fs = new FileStream(tempFile.filepath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        byte[] buffer = new byte[_bufferSize];
                        int count;
                        while ((count = fs.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            // While manualReset is reset the sender waits here, so a pause takes
                            // effect between chunks.
                            tempFile.manualReset.WaitOne();
                            // A status other than DONE_DOING, as set by a cancel, stops reading,
                            // and the rest of the file is never sent.
                            if (tempFile.filestatus != DONE_DOING)
                            {
                                break;
                            }
                            // Only count bytes are framed, so the last chunk goes out short. With
                            // a buffer of 8,192 bytes, a 10,000-byte file is sent as frames of
                            // 8,192 and 1,808.
                            SendFrame(tcpSocket, MSG_DATA, buffer, count);
                            FriendFileProgress(tempFile, count);
                        }
                    }
                    // FILE_OK is sent only when the whole file was read while still running.
                    // Otherwise FILE_CANCEL tells the receiver to delete its partial copy.
                    if (tempFile.filestatus == DONE_DOING)
                    {
                        SendFrame(tcpSocket, FILE_OK, new byte[0], 0);
                        fChangeStatus(friend, tempFile.fileIdent, DONE_FINISH);
                    }
                    else
                    {
                        SendFrame(tcpSocket, FILE_CANCEL, new byte[0], 0);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Info(ex.Message);
            }
            finally
            {
                // Closing the socket ends the receiver's frame loop, because its header read then
                // gets zero bytes. FriendFileDone then prunes the finished and cancelled files.
                tcpSocket.Close();
                FriendFileDone(friend);
            }
        }

        /// <summary>
        /// 接收端：接受连接，每个连接一个线程
        /// </summary>
        private void ReceiverLoopfList(object state)
        {
            // The accept loop runs for the life of the process. Each connection gets its own
            // background thread, so one long transfer does not hold up the next peer. Accept
            // failures are logged and retried after a second.
            while (true)
            {
                try
                {
                    Socket client = tcplistener.AcceptSocket();
                    Thread receiveThread = new Thread(ReceiveFriendFiles);
                    receiveThread.IsBackground = true;
                    receiveThread.Start(client);
                }
                catch (Exception ex)
                {
                    log.Info(ex.Message);
                    Thread.Sleep(1000);
                }
            }
        }

        private void ReceiveFriendFiles(object state)
        {
            // Handles one connection. tempFile and fs describe the file being written and are null
            // between files.
            Socket client = (Socket)state;
            IPAddress address = ((IPEndPoint)client.RemoteEndPoint).Address;
            // The friend is matched by the connecting address. For an address not in myFriends,
            // friend is null, so the first name frame throws and the finally closes the
            // connection.
            TelroliaFriend friend = myFriends.FirstOrDefault(j => j.IPpoint.Equals(address));
            tFileinfo tempFile = null;
            FileStream fs = null;
            try
            {
                byte[] head = new byte[8];
                // The header holds the code in bytes 0–3 and the payload length in bytes 4–7, in
                // the byte order BitConverter used on the sender. A false return here is the
                // normal end of the loop once the sender closes.
                while (ReceiveAll(client, head, 8))
                {
                    int code = BitConverter.ToInt32(head, 0);
                    // A length of zero gives an empty array, and the payload read succeeds at
                    // once; FILE_OK and FILE_CANCEL arrive this way.
                    byte[] data = new byte[BitConverter.ToInt32(head, 4)];
                    if (!ReceiveAll(client, data, data.Length))
                    {
                        break;
                    }
                    if (code == MSG_NEWFILEID)
                    {
                        string name = Encoding.UTF8.GetString(data);
                        // Only a file with this exact name that is still DONE_WAITING is taken.
                        // For any other name fs stays null, so the data frames that follow are
                        // read and dropped.
                        tempFile = friend.TelroliaFileInfo.FirstOrDefault(k => k.fileName == name && k.filestatus == DONE_WAITING);
                        if (tempFile != null)
                        {
                            // FileMode.Create replaces any earlier file at the save path.
                            fs = new FileStream(tempFile.savefilepath, FileMode.Create, FileAccess.Write);
                            fChangeStatus(friend, tempFile.fileIdent, DONE_DOING);
                        }
                    }
                    else if (code == MSG_DATA && fs != null)
                    {
                        // The status is checked on every chunk, so a local cancel takes effect at
                        // the next chunk.
                        if (tempFile.filestatus == DONE_DOING)
                        {
                            fs.Write(data, 0, data.Length);
                            FriendFileProgress(tempFile, data.Length);
                        }
                        else
                        {
                            // Cancelled here while the sender goes on: the rest is dropped.
                            fs.Close();
                            fs = null;
                            File.Delete(tempFile.savefilepath);
                        }
                    }
                    else if (code == FILE_OK || code == FILE_CANCEL)
                    {
                        // If fs is null because the file was skipped or cancelled here, only
                        // tempFile is cleared.
                        if (fs != null)
                        {
                            fs.Close();
                            fs = null;
                            if (code == FILE_OK)
                            {
                                fChangeStatus(friend, tempFile.fileIdent, DONE_FINISH);
                            }
                            else
                            {
                                File.Delete(tempFile.savefilepath);
                                fChangeStatus(friend, tempFile.fileIdent, DONE_CANCEL);
                            }
                        }
                        tempFile = null;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Info(ex.Message);
            }
            finally
            {
                client.Close();
                // A non-null fs means the connection ended in the middle of a file.
                if (fs != null)
                {
                    // The connection ended inside a file: the partial file is removed.
                    fs.Close();
                    File.Delete(tempFile.savefilepath);
                    fChangeStatus(friend, tempFile.fileIdent, DONE_CANCEL);
                }
                // FriendFileDone runs only for a known friend and drops every file of that friend
                // that is no longer waiting or running.
                if (friend != null)
                {
                    FriendFileDone(friend);
                }
            }
        }

        private static void SendFrame(Socket socket, int code, byte[] data, int count)
        {
            // The header is 8 bytes in this machine's byte order, so both ends must share it. A
            // 1,808-byte chunk goes out as those 8 bytes followed by 1,808 data bytes, and a count
            // of zero sends the header alone.
            socket.Send(BitConverter.GetBytes(code));
            socket.Send(BitConverter.GetBytes(count));
            socket.Send(data, 0, count, SocketFlags.None);
        }

        private static bool ReceiveAll(Socket socket, byte[] buffer, int length)
        {
            // Loops because one Receive can return fewer bytes than asked: an 8-byte header
            // arriving as 3 and then 5 bytes takes two calls. A zero return means the peer closed
            // and gives false, even when part of the buffer was already read.
            int offset = 0;
            while (offset < length)
            {
                int count = socket.Receive(buffer, offset, length - offset, SocketFlags.None);
                if (count == 0)
                {
                    return false;
                }
                offset += count;
            }
            return true;
        }

        /// <summary>
        /// 更新进度与速度
        /// </summary>
        private void FriendFileProgress(tFileinfo tempFile, int count)
        {
            // On the first call the one-second speed window starts now, counting from the bytes
            // already moved.
            tempFile.realsize += count;
            if (tempFile.recordtime == DateTime.MinValue)
            {
                tempFile.recordtime = DateTime.Now;
                tempFile.copysize = tempFile.realsize;
            }
            // The percent uses whole-number division: 250,000 of 1,000,000 bytes gives 25. An
            // empty file counts as 100, so there is no division by zero.
            int percent = tempFile.filesize > 0 ? (int)(tempFile.realsize * 100 / tempFile.filesize) : 100;
            PBValueSetmehod(new PBValueSet(SetPBvalue), tempFile.tListitem, Math.Min(percent, 100));
            double seconds = (DateTime.Now - tempFile.recordtime).TotalSeconds;
            // Speed is bytes since the window start divided by the window length, at least one
            // second. For example, 3,000,000 bytes over 1.5 s gives 2,000,000 bytes per second,
            // and then the window restarts.
            if (seconds >= 1)
            {
                long speed = (long)((tempFile.realsize - tempFile.copysize) / seconds);
                tempFile.recordtime = DateTime.Now;
                tempFile.copysize = tempFile.realsize;
                // BeginInvoke posts the label update without waiting. The closure carries the
                // computed speed.
                this.BeginInvoke((MethodInvoker)delegate
                {
                    Label labsp = (Label)TranListViewex.GetEmbeddedControl(4, (int)tempFile.tListitem.Tag);
                    labsp.Text = PublicCommon.CountSize(speed) + "/s";
                });
            }
        }

        /// <summary>
        /// 传输结束：已完成或已取消的文件移出当前列表
        /// </summary>
        private void FriendFileDone(TelroliaFriend friend)
        {
            // Keeps only waiting and running files. The history list is left alone, so
            // fChangeStatus can still find a file after it is removed here.
            friend.TelroliaFileInfo.RemoveAll(k => k.filestatus != DONE_WAITING && k.filestatus != DONE_DOING);
        }

        /// <summary>
        /// 修改密友文件状态，并显示在传输列表中
        /// </summary>
        private void fChangeStatus(TelroliaFriend friend, Guid fileIdent, int status)
        {
            // The lookup uses the history rather than the pending list, so updates still reach
            // files pruned by FriendFileDone. An unknown id is ignored.
            tFileinfo tempFile = friend.TelroliaFileInfoHistory.FirstOrDefault(k => k.fileIdent == fileIdent);
            if (tempFile == null)
            {
                return;
            }
            tempFile.filestatus = status;
            // Each status maps to a resource key for the status label; any status not listed shows
            // the waiting text.
            string tip = status == DONE_DOING ? "doingtip" : status == DONE_FINISH ? "donetip" : status == DONE_CANCEL ? "canceltip" : "waittip";
            // BeginInvoke keeps transfer threads from waiting on the UI. The row is found by the
            // key AddList stored in the item's Tag.
            this.BeginInvoke((MethodInvoker)delegate
            {
                int key = (int)tempFile.tListitem.Tag;
                Label labStatus = (Label)TranListViewex.GetEmbeddedControl(5, key);
                labStatus.Text = pResource.GetString(tip, Thread.CurrentThread.CurrentCulture);
                // Any status other than running resets the speed label to zero per second.
                if (status != DONE_DOING)
                {
                    Label labsp = (Label)TranListViewex.GetEmbeddedControl(4, key);
                    labsp.Text = PublicCommon.CountSize(0) + "/s";
                }
                // A finished file always shows a full bar, whatever value the last progress update
                // set.
                if (status == DONE_FINISH)
                {
                    ((ProgressBar)TranListViewex.GetEmbeddedControl(3, key)).Value = 100;
                }
            });
        }
        #endregion
    }
}
