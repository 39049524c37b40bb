/*
 * Exchanges avatar images between contacts over TCP. The requester, HeadSenderHanleItem, connects
 * to port 8890 on the contact's address and sends a fixed XML CMD_RES request with code 23. It
 * reads until the peer closes, decodes the bytes into a Bitmap, and sets it into the matching row
 * of a ListViewEx on the UI thread. The serving side, HeadReceiverLoopfList, accepts connections
 * one at a time on the WFriendInfo listener. It stores each socket in WFriendInfo.ServerSocket
 * and, for a code-23 request, sends back CurrentImage before closing. The thread-pool entry points
 * take object so they can be queued directly.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using galroTia.Common;
using galroTia.Model;
using galroTia.SocketClass;
using ListViewEmbeddedControls;
using System.Net;
using System.Net.Sockets;
using System.Drawing;
using System.Xml;
using System.Threading;
using System.Diagnostics;
namespace galroTia.Model
{
    /// <summary>
    /// Per-user avatar state shared between the accept loop and the request handler.
    /// </summary>
    public class WFriendInfo
    {
        //nickname
        private string _NickName;
        //头像类型
        private string _PictureType;
        //头像ID
        private string _PictureID;
        //头像监听
        private TcpListener _headlistener;
        //头像服务端
        private Socket _seversocket;
        //当前头像数组
        private byte[] _currentimage;
        public WFriendInfo()
	{
	}
        public string NickName
        {
            get { return _NickName; }
            set { _NickName = value; }
        }
        public string PictureType
        {
            get { return _PictureType; }
            set { _PictureType = value; }
        }
        public string PictureID
        {
            get { return _PictureID; }
            set { _PictureID = value; }
        }
        public TcpListener HeadListener
        {
            get { return _headlistener; }
            set { _headlistener = value; }
        }

        /// <summary>
        /// Overwritten for every accepted connection, so it only ever refers to the connection
        /// being handled.
        /// </summary>
        public Socket ServerSocket
        {
            get { return _seversocket; }
            set { _seversocket = value; }
        }
        /// <summary>
        /// These raw bytes are sent unchanged to every requester.
        /// </summary>
        public byte[] CurrentImage
        {
            get { return _currentimage; }
            set { _currentimage = value; }
        }
    }
}

namespace galroTia.SocketClass
{
    public class FriendHeadSocket
    {
        //receice end
        public bool AllowHeadReveice = true;

        //head sender   thread pools
        public void HeadSenderHanleItem(object data)
        {
            // Any exception, including a failed Connect, reaches the outer catch, which closes the
            // socket.
            try
            {
                #region         send info and get back
                //头像发送数据
                WFriendImageInfo senthead = data as WFriendImageInfo;

                // code='23' is the value ProcessHeadAndResponse checks before replying with the
                // image.
                string senddata = string.Format("<?xml version='1.0' encoding='utf-8'?><CMD_RES  code='23'  index='23'  />");
                byte[] tcphead = System.Text.Encoding.UTF8.GetBytes(senddata);

                if (senthead != null)
                {
                    Socket SenderSocket = senthead.TcpSocket;

                    //发送给客户端要求头像
                    IPEndPoint iep = new IPEndPoint(IPAddress.Parse(senthead.Ipaddress), 8890);
                    SenderSocket.Connect(iep);

                    int ret = 0;
                    try
                    {
                        ret = SenderSocket.Send(tcphead, tcphead.Length, SocketFlags.None);
                    }
                    catch (Exception ex)
                    {
                    }
                    // ret stays 0 if Send threw, and then the socket is just closed without
                    // reading.
                    if (ret == 0) { } else
                    {
                        //sleep
                        Thread.Sleep(20);

                        //receice the head
                        Bitmap RespHead = SenderWaitBack(SenderSocket);
                        // SenderWaitBack returns null when nothing arrived, when more than 10 MB
                        // arrived, or when decoding failed.
                        if (RespHead != null)
                        {
                            senthead.HeadImage = RespHead;
                            senthead.Isseted = true;
                            // Routed through updatefriendHeadmehod because this runs on a worker
                            // thread and the list belongs to the form's thread.
                            this.updatefriendHeadmehod(new updatefriendHead(UpdatefriendHead), 
                                senthead.CurrForm, senthead.Listview, senthead.Ipaddress, senthead.HeadImage);
                        }
                    }
                    SenderSocket.Close();
                }
               
                #endregion
            }
            catch (Exception ex)
            {
                // A contact that cannot be reached leaves its socket closed too.
                WFriendImageInfo failed = data as WFriendImageInfo;
                // The object is cast again because senthead is only in scope inside the try.
                if (failed != null) failed.TcpSocket.Close();
            }
        }
        /// <summary>
        /// 发送端获取返回数据
        /// </summary>
        /// <param name="ServerSock"></param>
        /// <returns></returns>
        private Bitmap SenderWaitBack(Socket ServerSock)
        {
            // Reads in 512 KB chunks into a 10 MB buffer.
            byte[] recvdata = new byte[1024 * 512];
            Array.Clear(recvdata, 0, recvdata.Length);

            int ret = 0;
            byte[] wholedata = new byte[1024 * 1024 * 10];
            Array.Clear(wholedata, 0, wholedata.Length);

            int len = 0;
            // The loop ends only when Receive returns 0, when the peer shuts down sending. The
            // serving side therefore has to close the connection to mark the end of the image, as
            // ReceicerWaitBack does.
            while ((ret = ServerSock.Receive(recvdata)) > 0)
            {
                // Overflow rejects the whole image. For example, with len at 10,485,000 only 760
                // bytes remain, so a 1,000-byte chunk returns null.
                if (ret > wholedata.Length - len) { return null; }
                Array.Copy(recvdata, 0, wholedata, len, ret);
                Array.Clear(recvdata, 0, recvdata.Length);
                len += ret;
            }
            if (len == 0) { return null; }

            //bitmap 转换
            try
            {
                // Receives the buffer together with the count of bytes actually filled.
                Bitmap userbit = PublicCommon.BytesToBitmapWithLengh(wholedata, len);
                return userbit;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// 更新用户列表头像
        /// </summary>
        /// <param name="tempip"></param>
        /// <param name="headimage"></param>
        private delegate void updatefriendHead(Form thisform, ListViewEx myfriendlist, string tempip, Bitmap headimage);
        /// <summary>
        /// Invoke blocks the worker until the update has run on the form's thread.
        /// </summary>
        private void updatefriendHeadmehod(updatefriendHead temp, Form thisform, ListViewEx myfriendlist, string tempip, Bitmap headimage)
        {
            if (thisform.InvokeRequired)
            {
                thisform.Invoke(temp, new object[] { thisform, myfriendlist, tempip, headimage });
            }
            else
            {
                UpdatefriendHead(thisform,myfriendlist, tempip, headimage);
            }
        }

        /// <summary>
        /// 更新联系人列表
        /// </summary>
        /// <param name="myfriendlist"></param>
        private void UpdatefriendHead(Form thisform, ListViewEx myfriendlist, string tempip, Bitmap headimage)
        {
            #region
            // Rows are matched on the Tag of the column-1 Label, which holds the IP string. Every
            // matching row gets the image, and a row missing its controls or Tag is skipped by the
            // catch.
            if (myfriendlist.Items.Count > 0)
            {
                for (int i = 0; i < myfriendlist.Items.Count; i++)
                {
                    try
                    {
                        PictureBox headPicture = myfriendlist.GetEmbeddedControl(0, i) as PictureBox;
                        Label nameLabel = myfriendlist.GetEmbeddedControl(1, i) as Label;
                        if (nameLabel.Tag.ToString() == tempip)
                        {
                            headPicture.Image = headimage;
                        }
                    }
                    catch
                    {
                      
                    }
                }

            }
            #endregion
        }
        #region thread pools
        //头像服务端开始监听，主函数中添加了数据事件后在这个函数监听数据
        public void HeadReceiverLoopfList(object data)
        {
            //头像服务端
            WFriendInfo frinedheadmanager = data as WFriendInfo;
            // This loop never returns and handles one connection at a time. Because each reply
            // includes a one-second sleep, each request holds up the next accept for at least that
            // long.
            TcpListener tcpheadlistener = frinedheadmanager.HeadListener;
            while (true)
            {
                //头像发送过来的头像IP地址加iP端口号
                Socket RspSocket = tcpheadlistener.AcceptSocket();
                IPEndPoint senderip = (IPEndPoint)RspSocket.RemoteEndPoint;

                frinedheadmanager.ServerSocket = RspSocket;
                ReceicerWaitBack(frinedheadmanager);

            }

        }
        #region       读取头像协议头
        /// <summary>
        /// Only the bytes from a single Receive call, at most 512, are examined as the request.
        /// </summary>
        public void ReceicerWaitBack(object data)
        {
            try
            {
                WFriendInfo friendimage = data as WFriendInfo;
                Socket newclient = friendimage.ServerSocket;
                //读取头像
                byte[] tcpdata = new byte[512];
                int ret = 0;
                int index = 0;
                #region      接受数据
                IPEndPoint remote = (IPEndPoint)newclient.RemoteEndPoint;//receive from ip and port
                try{
                    Array.Clear(tcpdata, 0, tcpdata.Length);
                    ret = newclient.Receive(tcpdata);
                }catch(Exception ex){
                }
                
                // ret is 0 when the peer closed first or when Receive threw.
                if (ret == 0) { } else ProcessHeadAndResponse(tcpdata, friendimage);
                #endregion
                // Closing after the reply ends the requester's Receive loop in SenderWaitBack.
                newclient.Close();
            }catch(Exception ex){
                Debug.Write(ex.Message);
            }
           
        }
        //取得头像协议头
        private void ProcessHeadAndResponse(byte[] tcpdata, WFriendInfo friendimage)
        {
            // All 512 bytes are decoded, trailing zeros included. This keeps the string at least
            // five characters long for Substring, and the zeros are trimmed before parsing.
            string tcphead = System.Text.Encoding.UTF8.GetString(tcpdata);
            //读取头像
            Socket headSocket = friendimage.ServerSocket;
            if (tcphead.Substring(0, 5) == "<?xml" && tcphead.Contains("<CMD_RES"))
            {
                //读到了头像信息
                XmlDocument docresp = new XmlDocument();
                // With no resolver, external DTDs or entities are not fetched.
                docresp.XmlResolver = null;
                XmlNode root = null;
                try
                {
                    docresp.LoadXml(tcphead.TrimEnd('\0'));
                    root = docresp.SelectSingleNode("CMD_RES");
                }
                catch (Exception ex)
                {
                    return;
                }
                // root is null when the document element is not CMD_RES.
                if (root == null) return;

                //是否要求头像
                string mark = root.Attributes.GetNamedItem("code").Value;
                // Any other code gets no reply, and the caller then closes the connection.
                if (mark == "23")
                {
                    // If CurrentImage is null, Send throws and the catch swallows it. The
                    // requester then receives nothing and gets a null bitmap.
                    byte[] persondata = friendimage.CurrentImage;

                    try
                    {
                        headSocket.Send(persondata);
                        // Holds this connection, and the accept loop, for one second after sending
                        // before the caller closes it.
                        System.Threading.Thread.Sleep(1000);
                    }
                    catch(Exception ex)
                    {

                    }

                }


            }
        }
        #endregion
        #endregion
    }
}
