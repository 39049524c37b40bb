/*
 * Talks to a download agent over TCP at one fixed endpoint built from ProgramDefine.WebIP and port
 * 7888, and pushes the agent's replies into the Windows Forms screens. Each Thread* method opens
 * its own socket, sends one XML request built by XmlHelper.BuildXmlDoc (or a prebuilt string), and
 * hands the socket to AllThreadWaitBack, which reads the reply, splits it into XML documents and
 * passes each one to process_cmd. process_cmd branches on the reply's code attribute and updates
 * the forms through their *Method invokers. Four per-instance hashtables and the speed counters
 * carry progress totals from one reply to the next. Static helpers run cmd commands, ping a host,
 * sniff URLs for a new task and read a remote HTTP file size.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using galroTia.Model;
using galroTia.Common;
using System.Windows.Forms;
using galroTia.SocketClass;
using System.Threading;
using System.Diagnostics;
using System.Net.NetworkInformation;

namespace galroTia.SocketClass
{
    /// <summary>
    /// The endpoint and HeadClient are static and shared by every instance, while the progress
    /// tables, speed counters and IsContainM3u8 belong to one object, so totals build up only
    /// across replies that the same TaskSocket instance handles.
    /// </summary>
    public class TaskSocket
    {
        #region 调用CMD

        /// <summary>
        /// 调用CMD
        /// </summary>
        /// <param name="command">命令语句</param>
        public static void startcmd(string command)
        {
            // Any failure to start or wait on cmd.exe is caught and dropped, so the caller gets no
            // sign of whether the command ran.
            try
            {
                //创建一个进程，给这个进程传递参数，/C参数是去执行后面的命令
                System.Diagnostics.Process proc = new System.Diagnostics.Process();
                proc.StartInfo.FileName = "cmd.exe";
                // /C makes cmd run the command and then exit, and that exit is what lets
                // WaitForExit below return.
                proc.StartInfo.Arguments = "/C " + command;
                // Redirecting standard input or output requires UseShellExecute to be false,
                // otherwise Start throws.
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.RedirectStandardInput = true;
                proc.StartInfo.RedirectStandardOutput = true;
                proc.StartInfo.CreateNoWindow = true; //默认也是false
                proc.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;//隐藏
                proc.Start();
                // Blocks the calling thread until cmd exits, with no time limit.
                proc.WaitForExit();
                proc.Close();
            }
            catch (Exception ex)
            {

            }
        }

        #endregion

        #region PING

        /// <summary>
        /// Returns true only when a single ICMP echo to ip gets a Success reply within 100 ms.
        /// Before the ping it runs "arp -d" through startcmd twice, 300 ms apart, and each run
        /// waits for cmd to exit. A call therefore costs at least two process launches plus the 300
        /// ms pause, plus up to the timeout, and it should not run on the UI thread.
        /// </summary>
        public static Boolean Ping(string ip)
        {
            startcmd("arp -d");
            System.Threading.Thread.Sleep(300);
            startcmd("arp -d");
            int timeout = 100;
            // The payload is the 10 ASCII bytes of this text, small enough to fit in one packet
            // even with fragmentation forbidden.
            string data = "Test Data!";
            System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping();
            PingOptions options = new PingOptions();
            options.DontFragment = true;
            byte[] buffer = System.Text.Encoding.ASCII.GetBytes(data);
            // Send reports a timeout or unreachable host through reply.Status, but it throws
            // PingException for failures such as an unresolvable name. Nothing here catches that
            // exception, so it reaches the caller of Ping.
            PingReply reply = ping.Send(ip, timeout, buffer, options);
            ping.Dispose();
            if (reply.Status == IPStatus.Success)
                return true;
            else
                return false;
        }

        #endregion

        #region Socket连接

        private TcpClient tcpMethod = new TcpClient();

        //创建Socket实例
        public static Socket HeadClient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

        /// <summary>
        /// Read once when the class is first initialized, so a later change to ProgramDefine.WebIP
        /// does not move endpoint.
        /// </summary>
        private static string iAddress = ProgramDefine.WebIP;
        private static int iPort = 7888;

        /// <summary>
        /// IPAddress.Parse accepts only a literal address, not a host name. If it cannot parse the
        /// value, static initialization throws, and the first use of TaskSocket fails with
        /// TypeInitializationException.
        /// </summary>
        private static IPEndPoint endpoint = new IPEndPoint(IPAddress.Parse(iAddress), iPort);

        //供多线程中更新数据实时同步进度
        public Hashtable Totalfile_size = new Hashtable();
        /// <summary>
        /// The four tables are keyed by task id. The *file_size pair holds total and downloaded
        /// bytes of tasks whose Location lacks ".m3u8", and the *m3u8_size pair holds the others.
        /// AddHashtableForCalc adds entries, MainFormHandleProcessFun and MainFormHandleTimeFun
        /// rewrite the downloaded values, and RemoveHashtableForCalc and the empty-list reset in
        /// process_cmd take entries away.
        /// </summary>
        public Hashtable Totalm3u8_size = new Hashtable();
        public Hashtable Downloadedfile_size = new Hashtable();
        public Hashtable Downloadedm3u8_size = new Hashtable();

        /// <summary>
        /// Currentdownsize and Lastdownsize are the downloaded byte counts from the last two
        /// single-task replies. MainFormHandleSpeedFun stores their positive difference in
        /// CurrentSpeed, and MainFormHandleTimeFun divides the remaining bytes by that value.
        /// </summary>
        public long Currentdownsize = 0;
        public long Lastdownsize = 0;
        public long CurrentSpeed = 0;

        /// <summary>
        /// Set by AddHashtableForCalc when a counted task's Location contains ".m3u8", and cleared
        /// at the start of each full-list refresh. While it is true, the main window's speed is
        /// blanked and its time shows "--:--:--".
        /// </summary>
        public bool IsContainM3u8 = false;

        /// <summary>
        /// Names longer than this are cut for the main window's status line. For example,
        /// "abcdefghijklmn.zip" becomes "[abcdefghij...]正在下载".
        /// </summary>
        public static int MaxFileNameLen = 10; //文件名称长度

        //Socket连接
        public static void SocketConnect()
        {
            // Connects HeadClient only when it does not report itself connected. Connected
            // reflects the last send or receive, so a peer that dropped silently can still read as
            // connected here. Failures only reach the debug output, so callers must check
            // HeadClient.Connected themselves.
            try
            {
                if (!HeadClient.Connected)
                {
                    // The old socket, dropped or failed, is closed before it is replaced.
                    HeadClient.Close();
                    // A closed Socket cannot be connected again, so a fresh instance replaces it
                    // before Connect.
                    HeadClient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    HeadClient.Connect(endpoint);
                }
            }
            catch (System.Exception ex)
            {
                // The old HeadClient is already closed, so after a failed Connect the static field
                // holds a new but unconnected socket.
                System.Diagnostics.Debug.WriteLine("SocketConnect   出现异常");
            }
        }
        //Socket断开连接
        public static void SocketDisconnect()
        {
            // Disconnect is only attempted on a socket that reports a connection. Passing true
            // asks for the socket to stay reusable, unlike SocketClose, which throws the instance
            // away.
            if (HeadClient.Connected)
            {
                HeadClient.Disconnect(true);
            }
        }
        //Socket断开连接
        public static void SocketClose()
        {
            // Only a socket that still reads as connected is closed and replaced. The replacement
            // is unconnected, so SocketConnect must run again before HeadClient carries another
            // request.
            if (HeadClient.Connected)
            {
                HeadClient.Close();
                HeadClient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            }
        }

        /// <summary>
        /// 取得下载目录
        /// </summary>
        /// <param name="data">主界面或下载界面</param>
        public void ThreadGetDownloadPath(object data)
        {
            // Each request gets its own short-lived socket, separate from HeadClient and from the
            // other Thread* methods, and it is created before the try so every catch can close it.
            Socket tcpclient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            string tcpipAddress = string.Empty;
            try
            {
                tcpclient.Connect(endpoint);
                // data may be a MainForm or a DownloadTask. The as casts leave the one that does
                // not match null, and process_cmd later sets DownloadSavingPath only on the form
                // that is not null.
                MainForm mainForm = data as MainForm;
                DownloadTask downloadForm = data as DownloadTask;
                //获取下载目录
                XmlDocument doc = XmlHelper.BuildXmlDoc("CMD_REQ", "16", "16", null);
                byte[] sendBytes = Encoding.UTF8.GetBytes(doc.InnerXml);
                int sendlen = 0;
                try
                {
                    // Send returns the number of bytes it accepted. If it throws, the socket is
                    // closed, the Receive in AllThreadWaitBack then throws on the closed socket,
                    // and that method's catch ends the request quietly.
                    sendlen = tcpclient.Send(sendBytes, sendBytes.Length, SocketFlags.None);
                }
                catch (System.Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine("ThreadGetDownloadPath send   出现异常");
                    tcpclient.Close();
                }
                if (sendlen == 0)
                {
                }
                galroTia.Model.DownloadClass downItem = new Model.DownloadClass();
                downItem.MyMainForm = mainForm;
                downItem.MyForm = downloadForm;
                // Blocks until one reply has been read and processed. AllThreadWaitBack closes the
                // socket itself, and the Close after it then runs on a socket that is already
                // closed, which Socket allows.
                AllThreadWaitBack(downItem, tcpclient);
                tcpclient.Close();
            }
            catch
            {
                // A failed Connect, for example when nothing listens at endpoint, ends up here and
                // only writes to the debug output.
                System.Diagnostics.Debug.WriteLine("ThreadGetDownloadPath   出现异常");
                tcpclient.Close();
            }
        }



        /// <summary>
        ///　主界面取得进度框信息
        /// </summary>
        /// <param name="data"></param>
        public void ThreadGetTotalState(object data)
        {
            // Follows the same single request and reply flow, but asks with code 612, ACTION
            // INQUIRY and TASKID 255. process_cmd's 612 branch copies the text between <SNAP> and
            // </SNAP> into TotalState on whichever form was passed.
            Socket tcpclient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            string tcpipAddress = string.Empty;
            try
            {
                tcpclient.Connect(endpoint);

                MainForm mainForm = null;
                DownloadTask downloadForm = null;

                try
                {
                    mainForm = data as MainForm;
                }
                catch
                {
                    System.Diagnostics.Debug.WriteLine("aaa --");
                }

                try
                {
                    downloadForm = data as DownloadTask;
                }
                catch
                {
                    System.Diagnostics.Debug.WriteLine("aaa1 --");
                }

                //获取进度框信息
                XmlDocument doc = XmlHelper.BuildXmlDoc("CMD_REQ", "612", "612", new List<TelroliaXmlNode>()
                      {
                          new TelroliaXmlNode("ACTION","INQUIRY",null),
                          new TelroliaXmlNode("TASKID","255",null) //总状态
                      });

                byte[] sendBytes = Encoding.UTF8.GetBytes(doc.InnerXml);

                int sendlen = 0;

                try
                {
                    sendlen = tcpclient.Send(sendBytes, sendBytes.Length, SocketFlags.None);
                }
                catch (System.Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine("ThreadGetTotalState   Send   出现异常");
                    tcpclient.Close();
                }
                if (sendlen == 0)
                {
                }

                galroTia.Model.DownloadClass downItem = new Model.DownloadClass();
                // Only the form that matched is attached, so process_cmd's null checks decide
                // which window the reply updates.
                if (mainForm != null)
                {
                    downItem.MyMainForm = mainForm;
                }
                if (downloadForm != null)
                {
                    downItem.MyForm = downloadForm;
                }
                AllThreadWaitBack(downItem, tcpclient);

                tcpclient.Close();
            }
            catch
            {
                System.Diagnostics.Debug.WriteLine("ThreadGetTotalState   出现异常");
                tcpclient.Close();
            }
        }

        /// <summary>
        /// 下载界面取得下载任务列表(初始)
        /// </summary>
        /// <param name="data"></param>
        public void ThreadGetDownloadedFile(object data)
        {
            // Requests the task list with code 610, TASKID 255 and PROPS 127, and sends the reply
            // to the download window. Unless the reply holds exactly one task with exactly four
            // fields, process_cmd treats it as a full list and rebuilds that window's rows and the
            // progress tables.
            Socket tcpclient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            string tcpipAddress = string.Empty;
            try
            {
                tcpclient.Connect(endpoint);

                // If data is not a DownloadTask this is null. The reply still updates the progress
                // tables in process_cmd, but no list rows change.
                DownloadTask downloadForm = data as DownloadTask;

                XmlDocument doc = XmlHelper.BuildXmlDoc("CMD_REQ", "610", "610", new List<TelroliaXmlNode>()
                      {
                          new TelroliaXmlNode("TASKID","255",null),
                          new TelroliaXmlNode("PROPS","127",null)
                      });

                byte[] sendBytes = Encoding.UTF8.GetBytes(doc.InnerXml);

                int sendlen = 0;

                try
                {
                    sendlen = tcpclient.Send(sendBytes, sendBytes.Length, SocketFlags.None);
                }
                catch (System.Exception ex)
                {
                    tcpclient.Close();
                }
                if (sendlen == 0)
                {
                }


                galroTia.Model.DownloadClass downItem = new Model.DownloadClass();
                downItem.MyForm = downloadForm;
                AllThreadWaitBack(downItem, tcpclient);

                tcpclient.Close();
            }
            catch
            {
                System.Diagnostics.Debug.WriteLine("ThreadGetDownloadedFile   出现异常");
                tcpclient.Close();
            }
        }

        /// <summary>
        /// 主界面更新已经下载任务的列表
        /// </summary>
        /// <param name="data"></param>
        public void ThreadMainFormGetDownloadedFile(object data)
        {
            // Sends the same 610 request as ThreadGetDownloadedFile but attaches the main window
            // instead. process_cmd then updates the main window's totals and status line rather
            // than the rows of the download window.
            Socket tcpclient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            string tcpipAddress = string.Empty;
            try
            {
                tcpclient.Connect(endpoint);

                MainForm mainForm = data as MainForm;

                XmlDocument doc = XmlHelper.BuildXmlDoc("CMD_REQ", "610", "610", new List<TelroliaXmlNode>()
                      {
                          new TelroliaXmlNode("TASKID","255",null),
                          new TelroliaXmlNode("PROPS","127",null)
                      });

                byte[] sendBytes = Encoding.UTF8.GetBytes(doc.InnerXml);

                int sendlen = 0;

                try
                {
                    sendlen = tcpclient.Send(sendBytes, sendBytes.Length, SocketFlags.None);
                }
                catch (System.Exception ex)
                {
                    tcpclient.Close();
                }
                if (sendlen == 0)
                {
                }


                galroTia.Model.DownloadClass downItem = new Model.DownloadClass();
                downItem.MyMainForm = mainForm;
                AllThreadWaitBack(downItem, tcpclient);

                tcpclient.Close();
            }
            catch
            {
                System.Diagnostics.Debug.WriteLine("ThreadMainFormGetDownloadedFile   出现异常");
                tcpclient.Close();
            }
        }

        /// <summary>
        /// 下载界面更新已经下载任务的列表
        /// </summary>
        /// <param name="data"></param>
        public void ThreadGetSingleDownloadedFile(object data)
        {
            // Asks about one task: its TaskID comes from the DownloadClass passed in, with PROPS
            // 106. That same object goes to AllThreadWaitBack, so its MyForm, TaskID,
            // CurrItemIndex and CurrControlIndex decide which row's percentage process_cmd
            // updates.
            Socket tcpclient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            string tcpipAddress = string.Empty;
            try
            {
                tcpclient.Connect(endpoint);
                // Any data that is not a DownloadClass gives null here. Reading TaskID below then
                // throws into the outer catch, which closes the socket.
                DownloadClass gettmpData = data as DownloadClass;
                XmlDocument doc = XmlHelper.BuildXmlDoc("CMD_REQ", "610", "610", new List<TelroliaXmlNode>()
                      {
                          new TelroliaXmlNode("TASKID",gettmpData.TaskID.ToString(),null),
                          new TelroliaXmlNode("PROPS","106",null)
                      });

                byte[] sendBytes = Encoding.UTF8.GetBytes(doc.InnerXml);

                int sendlen = 0;

                try
                {
                    sendlen = tcpclient.Send(sendBytes, sendBytes.Length, SocketFlags.None);
                }
                catch (System.Exception ex)
                {
                    tcpclient.Close();
                }
                if (sendlen == 0)
                {
                }
                // process_cmd takes its single-task path only when the reply has one task element
                // with exactly four child fields. It updates the row's percentage only while this
                // object's TaskID is non-zero.
                AllThreadWaitBack(gettmpData, tcpclient);
                tcpclient.Close();
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("ThreadGetSingleDownloadedFile   出现异常");
                tcpclient.Close();
            }
        }




        /// <summary>
        /// 暂停任务
        /// </summary>
        /// <param name="data"></param>
        public void ThreadSetPause(object data)
        {
            // Sends code 612 with ACTION PAUSE for the task in the DownloadClass passed in. The
            // reply is processed against a fresh DownloadClass on which only MyForm is set, so
            // only the 612 branch's TotalState copy reaches the download window.
            Socket tcpclient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            string tcpipAddress = string.Empty;
            try
            {
                tcpclient.Connect(endpoint);

                // The request carries the form and the id of the task it was queued for.
                DownloadTask gettmpData = ((DownloadClass)data).MyForm;
                // These direct casts throw for a data of another type or for null. Either
                // exception lands in the catch below, which closes the socket without sending
                // anything.
                string tempTaskID = ((DownloadClass)data).TaskID.ToString();
                XmlDocument doc = XmlHelper.BuildXmlDoc("CMD_REQ", "612", "612", new List<TelroliaXmlNode>()
                      {
                          new TelroliaXmlNode("ACTION","PAUSE",null),
                          new TelroliaXmlNode("TASKID",tempTaskID,null)
                      });

                byte[] sendBytes = Encoding.UTF8.GetBytes(doc.InnerXml);

                int sendlen = 0;

                try
                {
                    sendlen = tcpclient.Send(sendBytes, sendBytes.Length, SocketFlags.None);
                }
                catch (System.Exception ex)
                {
                    tcpclient.Close();
                }
                if (sendlen == 0)
                {
                }

                // A 612 reply without <SNAP> leaves TotalState as it was.
                galroTia.Model.DownloadClass downItem = new Model.DownloadClass();
                downItem.MyForm = gettmpData;
                AllThreadWaitBack(downItem, tcpclient);

                tcpclient.Close();
            }
            catch
            {
                System.Diagnostics.Debug.WriteLine("ThreadSetPause   出现异常");
                tcpclient.Close();
            }
        }
        /// <summary>
        /// 开始任务
        /// </summary>
        /// <param name="data"></param>
        public void ThreadSetRestart(object data)
        {
            // Same flow as ThreadSetPause, but with ACTION RESTART for the task id carried by the
            // DownloadClass.
            Socket tcpclient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            string tcpipAddress = string.Empty;
            try
            {
                tcpclient.Connect(endpoint);

                // A data of any other type or null makes these casts throw, and the catch below
                // closes the socket.
                DownloadTask gettmpData = ((DownloadClass)data).MyForm;
                string tempTaskID = ((DownloadClass)data).TaskID.ToString();
                XmlDocument doc = XmlHelper.BuildXmlDoc("CMD_REQ", "612", "612", new List<TelroliaXmlNode>()
                      {
                          new TelroliaXmlNode("ACTION","RESTART",null),
                          new TelroliaXmlNode("TASKID",tempTaskID,null)
                      });

                byte[] sendBytes = Encoding.UTF8.GetBytes(doc.InnerXml);

                int sendlen = 0;

                try
                {
                    sendlen = tcpclient.Send(sendBytes, sendBytes.Length, SocketFlags.None);
                }
                catch (System.Exception ex)
                {
                    tcpclient.Close();
                }
                if (sendlen == 0)
                {
                }

                galroTia.Model.DownloadClass downItem = new Model.DownloadClass();
                downItem.MyForm = gettmpData;
                AllThreadWaitBack(downItem, tcpclient);

                tcpclient.Close();
            }
            catch
            {
                System.Diagnostics.Debug.WriteLine("ThreadSetRestart   出现异常");
                tcpclient.Close();
            }
        }
        /// <summary>
        /// 删除任务
        /// </summary>
        /// <param name="data"></param>
        public void ThreadDelete(object data)
        {
            // Same flow as ThreadSetPause, but with ACTION DELETE. Only the reply's SNAP text is
            // applied here, and the task's row is not touched directly.
            Socket tcpclient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            string tcpipAddress = string.Empty;
            try
            {
                tcpclient.Connect(endpoint);

                // As in the pause and restart requests, an unexpected data type throws here and
                // ends in the catch.
                DownloadTask gettmpData = ((DownloadClass)data).MyForm;
                string tempTaskID = ((DownloadClass)data).TaskID.ToString();
                XmlDocument doc = XmlHelper.BuildXmlDoc("CMD_REQ", "612", "612", new List<TelroliaXmlNode>()
                      {
                          new TelroliaXmlNode("ACTION","DELETE",null),
                          new TelroliaXmlNode("TASKID",tempTaskID,null)
                      });

                byte[] sendBytes = Encoding.UTF8.GetBytes(doc.InnerXml);

                int sendlen = 0;

                try
                {
                    sendlen = tcpclient.Send(sendBytes, sendBytes.Length, SocketFlags.None);
                }
                catch (System.Exception ex)
                {
                    tcpclient.Close();
                }
                if (sendlen == 0)
                {
                }

                galroTia.Model.DownloadClass downItem = new Model.DownloadClass();
                downItem.MyForm = gettmpData;
                AllThreadWaitBack(downItem, tcpclient);

                tcpclient.Close();
            }
            catch
            {
                System.Diagnostics.Debug.WriteLine("ThreadDelete   出现异常");
                tcpclient.Close();
            }
        }

        /// <summary>
        /// 发送给被控网卡下载文件
        /// </summary>
        /// <param name="data"></param>
        public static void ThreadSnifDownloadFile(object data)
        {
            // Builds a new-task request without opening any socket. Each URL in UrlList is sniffed
            // through UrlSniffer.GetInfo and becomes a URL node with its size. The code 611
            // document is not sent here: it is stored in the add-task form's Outxml, with the
            // DownloadClass in OutDownloadclass. Any exception, including a sniff result that
            // lacks one of the keys read below, is swallowed and leaves the form unchanged.
            string tcpipAddress = string.Empty;
            try
            {
                List<System.Collections.Hashtable> URLHash = new List<System.Collections.Hashtable>();
                //代理下载类
                galroTia.Model.DownloadClass gettmpData = data as galroTia.Model.DownloadClass;

                List<TelroliaXmlNode> downloadItem = new List<TelroliaXmlNode>();

                string newFileName = "";
                bool isPass = false; // 是否通过此URL的真实性

                // An empty UrlList leaves URLHash empty, newFileName "" and isPass false, so the
                // final check below offers nothing to the form.
                if (gettmpData.UrlList.Count > 0)
                {
                    for (int i = 0; i < gettmpData.UrlList.Count; i++)
                    {
                        //嗅探该URL的信息
                        System.Collections.Hashtable dllist = galroTia.Common.UrlSniffer.GetInfo(gettmpData.UrlList[i]);
                        URLHash.Add(dllist);
                    }
                }

                #region 分析元素

                // Every URL adds its own node, but TotalFilesize, FileType, isPass and newFileName
                // are overwritten on each pass, so only the last URL's values survive. For
                // example, an image URL followed by a text/html URL whose ISDOWN is not "1" and
                // whose TYPE lacks "jpg" leaves isPass false.
                for (int i = 0; i < URLHash.Count; i++)
                {
                    downloadItem.Add(new TelroliaXmlNode("URL", URLHash[i]["URL"].ToString(), new List<TelroliaXmlAttribute>()
                                {
                                    new TelroliaXmlAttribute("size",URLHash[i]["SIZE"].ToString())
                                }));

                    // An empty SIZE gives 0. A non-numeric, non-empty SIZE makes Convert.ToInt64
                    // throw, which ends the whole method in the catch.
                    if (URLHash[i]["SIZE"].ToString() != "")
                    {
                        gettmpData.TotalFilesize = Convert.ToInt64((URLHash[i]["SIZE"].ToString()));
                    }
                    else
                    {
                        gettmpData.TotalFilesize = 0;
                    }
                    if (URLHash[i]["TYPE"].ToString() != "")
                    {
                        gettmpData.FileType = URLHash[i]["TYPE"].ToString();
                    }
                    else
                    {
                        gettmpData.FileType = "未知";
                    }


                    // A URL passes if the sniffer flagged it as a download with ISDOWN "1", if its
                    // content type is application, audio, video or image, or if its TYPE mentions
                    // jpg. The checks are case-insensitive through ToLower.
                    if ((URLHash[i]["ISDOWN"].ToString() != "" && URLHash[i]["ISDOWN"].ToString() == "1") ||
                        URLHash[i]["CONTENTTYPE"].ToString().ToLower().Contains("application/") ||
                        URLHash[i]["CONTENTTYPE"].ToString().ToLower().Contains("audio/") ||
                        URLHash[i]["CONTENTTYPE"].ToString().ToLower().Contains("video/") ||
                        URLHash[i]["CONTENTTYPE"].ToString().ToLower().Contains("image/") ||
                        URLHash[i]["TYPE"].ToString().ToLower().Contains("jpg"))
                    {
                        isPass = true;
                    }
                    else
                    {
                        isPass = false;
                    }

                    if (URLHash[i]["NAME"].ToString().Contains("?"))
                    {
                        newFileName = URLHash[i]["NAME"].ToString().Split('?')[0].Replace(" ", "　");
                    }
                    else
                    {
                        newFileName = URLHash[i]["NAME"].ToString().Replace(" ", "　");
                    }
                }
                #endregion

                downloadItem.Add(new TelroliaXmlNode("LOCATION", gettmpData.Location, null));
                // When sniffing gave no name, the FILENAME node falls back to the Filename already
                // on the DownloadClass.
                downloadItem.Add(new TelroliaXmlNode("FILENAME", newFileName != "" ? newFileName : gettmpData.Filename, null));

                if (newFileName != "")
                {
                    gettmpData.Filename = newFileName;
                }

                // The task is offered only with a non-empty Filename, sniffed or preset, and only
                // when the last URL passed.
                if ((gettmpData.Filename != "") && isPass)
                {
                    gettmpData.MyAddTaskForm.AddListItemMethod(new AddTask.AddListItemDele(gettmpData.MyAddTaskForm.AddListItem), gettmpData);

                    gettmpData.MyAddTaskForm.ShowDetailMethod(new AddTask.ShowDetailDele(gettmpData.MyAddTaskForm.ShowDetail), true);

                    // The request nodes come in this order: one URL node per sniffed URL, then
                    // LOCATION, then FILENAME.
                    XmlDocument docAddCmd = XmlHelper.BuildXmlDoc("CMD_REQ", "611", "611", downloadItem);

                    gettmpData.MyAddTaskForm.Outxml = docAddCmd.InnerXml;
                    gettmpData.MyAddTaskForm.OutDownloadclass = gettmpData;
                }
            }
            catch (System.Exception ex)
            {
            }
        }
        /// <summary>
        /// 发送给被控网卡下载文件
        /// </summary>
        /// <param name="data"></param>
        public void ThreadAddDownloadFile(object data)
        {
            // Sends the prebuilt AddXml of the CrossFormAddClass passed in, unchanged, and
            // processes the reply against its DownloadItem. process_cmd's 611 branch calls NewTask
            // on that item's MyMainForm when the reply contains TASKID.
            Socket tcpclient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            string tcpipAddress = string.Empty;
            try
            {
                tcpclient.Connect(endpoint);
                // Any data of another type gives null here, and reading AddXml then throws into
                // the outer catch.
                galroTia.Model.CrossFormAddClass gettmpData = data as galroTia.Model.CrossFormAddClass;

                byte[] sendBytes = Encoding.UTF8.GetBytes(gettmpData.AddXml);

                int sendlen = 0;

                try
                {
                    sendlen = tcpclient.Send(sendBytes, sendBytes.Length, SocketFlags.None);
                }
                catch (System.Exception ex)
                {
                    // The failed request socket is closed, so it does not wait for a reply.
                    tcpclient.Close();
                }
                if (sendlen == 0)
                {
                }

                AllThreadWaitBack(gettmpData.DownloadItem, tcpclient);
                tcpclient.Close();
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("ThreadAddDownloadFile   出现异常");
                tcpclient.Close();
            }
        }
        #endregion

        #region  等待返回
        /// <summary>
        /// 所有socket接收方法
        /// </summary>
        /// <param name="selfClient"></param>
        public void AllThreadWaitBack(galroTia.Model.DownloadClass DownloadItem, Socket selfClient)
        {
            // Reads one reply of at most 102400 bytes. The first Receive blocks until data arrives
            // or the peer closes, and sockets from the Thread* methods here set no ReceiveTimeout,
            // so a silent agent holds the thread. After each read the loop sleeps 100 ms and goes
            // on only while more bytes are already waiting and room remains. Whatever has arrived
            // by then is parsed as the whole reply.
            try
            {
                Byte[] buffer = new Byte[1024 * 100];
                int index = 0;
                // length is the room left after index. Passing it as the size keeps each Receive
                // inside the buffer, and it reaching 0 stops the loop.
                int length = 1024 * 100;
                selfClient.ReceiveBufferSize = length;
                selfClient.SendBufferSize = 1024 * 5;
                selfClient.SendTimeout = 1000;
                int n;
                do
                {
                    // Receive returns 0 once the peer has closed. Available is then 0 as well, so
                    // the loop ends.
                    n = selfClient.Receive(buffer, index, length, SocketFlags.None);
                    index += n;
                    length -= n;
                    Thread.Sleep(100);
                } while (selfClient.Available > 0 && length > 0);
                // NUL characters are stripped before the shape checks below.
                string rxmsg = System.Text.Encoding.UTF8.GetString(buffer, 0, index).Replace("\0", "");
                // Accepted only when the text starts with the XML declaration and ends in "/>",
                // "/CMD_REQ>" or "/CMD_RES>" followed by exactly one more character. For example,
                // "...</CMD_RES>\n" passes, while the same text with no trailing character does
                // not. A reply that fails these checks is dropped without processing.
                if (rxmsg.StartsWith("<?xml") && (rxmsg.Substring(rxmsg.Length - 3, 2) == "/>" || rxmsg.Substring(rxmsg.Length - 10, 9) == "/CMD_REQ>" || rxmsg.Substring(rxmsg.Length - 10, 9) == "/CMD_RES>"))
                {
                    // Several XML documents can arrive back to back in one read. Splitting on the
                    // declaration leaves an empty first element, so parts start at index 1 and the
                    // declaration is put back before each is parsed.
                    string[] xmlClasses = TaskSocket.SpiltXmlList(rxmsg, "<?xml");
                    if (xmlClasses.Length > 2)
                    {
                        for (int j = 1; j < xmlClasses.Length; j++)
                        {
                            process_cmd("<?xml" + xmlClasses[j], DownloadItem);
                        }
                    }
                    else if (xmlClasses.Length == 2)
                    {
                        process_cmd("<?xml" + xmlClasses[1], DownloadItem);
                    }
                }
                Array.Clear(buffer, 0, buffer.Length);
                // The socket is closed here whether or not the reply was used, so the caller's own
                // Close is a second close.
                selfClient.Close();
            }
            catch (System.Exception ex)
            {
                selfClient.Close();
            }
        }

        /// <summary>
        /// 所有socket接收方法
        /// </summary>
        public void AllThreadWaitBack(galroTia.Model.DownloadClass DownloadItem)
        {
            // Does the same read and dispatch as the overload above, but on the shared static
            // HeadClient, which must already be connected through SocketConnect. Afterwards
            // SocketClose closes and replaces it if it still reads as connected. Either way, the
            // next SocketConnect finds it unconnected and builds a new one.
            try
            {
                Byte[] buffer = new Byte[1024 * 100];
                int index = 0;
                int length = 1024 * 100;
                HeadClient.ReceiveBufferSize = length;
                HeadClient.SendBufferSize = 1024 * 5;
                HeadClient.SendTimeout = 1000;
                int n;
                do
                {
                    n = HeadClient.Receive(buffer, index, length, SocketFlags.None);
                    index += n;
                    length -= n;
                    Thread.Sleep(100);
                } while (HeadClient.Available > 0 && length > 0);
                string rxmsg = System.Text.Encoding.UTF8.GetString(buffer, 0, index).Replace("\0", "");
                // Applies the same shape checks as the socket overload: an XML declaration at the
                // start, and one character after the closing "/>", "/CMD_REQ>" or "/CMD_RES>".
                if (rxmsg.StartsWith("<?xml") && (rxmsg.Substring(rxmsg.Length - 3, 2) == "/>" || rxmsg.Substring(rxmsg.Length - 10, 9) == "/CMD_REQ>" || rxmsg.Substring(rxmsg.Length - 10, 9) == "/CMD_RES>"))
                {
                    string[] xmlClasses = TaskSocket.SpiltXmlList(rxmsg, "<?xml");
                    if (xmlClasses.Length > 2)
                    {
                        for (int j = 1; j < xmlClasses.Length; j++)
                        {
                            process_cmd("<?xml" + xmlClasses[j], DownloadItem);
                        }
                    }
                    else if (xmlClasses.Length == 2)
                    {
                        process_cmd("<?xml" + xmlClasses[1], DownloadItem);
                    }
                }
                Array.Clear(buffer, 0, buffer.Length);
                // Ends the use of HeadClient for this request, so each request over the shared
                // socket needs its own SocketConnect.
                SocketClose();
            }
            catch (System.Exception ex)
            {
                SocketClose();

            }
        }



        /// <summary>
        /// 处理返回的指令
        /// </summary>
        /// <param name="xmlcmd"></param>
        /// <param name="downloaditem"></param>
        public void process_cmd(string xmlcmd, galroTia.Model.DownloadClass DownloadItem)
        {
            // Parses one XML document and acts only when the root's res attribute is "0". Code 16
            // sets DownloadSavingPath, 610 updates progress or rebuilds the lists, 611 announces a
            // new task, and 612 copies the SNAP text into TotalState. The branches test different
            // code values, so at most one runs. Malformed XML, a root without code or res, or any
            // exception inside a branch is swallowed, and the rest of that document is skipped.
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xmlcmd.Trim());
                if (doc.DocumentElement.Attributes["code"].Value == "16" && doc.DocumentElement.Attributes["res"].Value == "0")
                {
                    string INNERXML = doc.DocumentElement.InnerXml;
                    // Splitting on both tags puts the text between the first <DOC> and </DOC> at
                    // index 1. For example, "<DOC>abc</DOC>" splits into "", "abc", "". With no
                    // DOC element, index 1 does not exist and the catch ends the handling.
                    string[] tempOuterXML = INNERXML.Split(new string[] { "<DOC>", "</DOC>" }, StringSplitOptions.None);

                    if (DownloadItem.MyMainForm != null)
                    {
                        DownloadItem.MyMainForm.DownloadSavingPath = tempOuterXML[1];
                    }

                    if (DownloadItem.MyForm != null)
                    {
                        DownloadItem.MyForm.DownloadSavingPath = tempOuterXML[1];
                    }

                }
                if (doc.DocumentElement.Attributes["code"].Value == "610" && doc.DocumentElement.Attributes["res"].Value == "0")
                {
                    // A reply with exactly one task element holding exactly four child fields
                    // counts as a progress report for that task, and anything else counts as a
                    // full list. The four fields are read by position: location, state, downloaded
                    // bytes and total bytes. The task id comes from the element's first attribute.
                    if (doc.DocumentElement.ChildNodes.Count == 1 && doc.DocumentElement.ChildNodes[0].ChildNodes.Count == 4)
                    {
                        foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                        {

                            //只处理3(下载中)任务
                            if (node.ChildNodes[1].InnerText.Trim() != DOWNLOAD_STATUS_DOWNLOADING)
                            {
                                continue;
                            }

                            galroTia.Model.DownloadClass downItem = new Model.DownloadClass();

                            // Convert.ToInt16 throws for ids outside -32768..32767 or for
                            // non-numeric text, and that ends the handling in the catch.
                            downItem.TaskID = Convert.ToInt16(node.Attributes[0].Value);
                            downItem.Location = node.ChildNodes[0].InnerText.Trim();
                            downItem.Filesize = Convert.ToInt64(node.ChildNodes[2].InnerText.Trim());
                            downItem.TotalFilesize = Convert.ToInt64(node.ChildNodes[3].InnerText.Trim());
                            downItem.Status = node.ChildNodes[1].InnerText.Trim();

                            //更新任务进度
                            if (DownloadItem.MyForm != null)
                            {
                                // Only a request object that carries a task id, as
                                // ThreadGetSingleDownloadedFile passes, moves a row's percentage.
                                if (DownloadItem.TaskID != 0)
                                {
                                    // Downloaded over total, times 100. For example, 2500000 of
                                    // 10000000 gives 25.0. Because the division is done in double,
                                    // a total of 0 yields infinity or NaN instead of throwing.
                                    double currentpercent = ((Convert.ToDouble(downItem.Filesize.ToString()) / Convert.ToInt64(downItem.TotalFilesize.ToString()) * 100));
                                    DownloadItem.MyForm.UpdateListpercentMethod(new DownloadTask.UpdateListpercentDele(DownloadItem.MyForm.UpdateListpercent),
                                                                                DownloadItem.CurrItemIndex,
                                                                                DownloadItem.CurrControlIndex,
                                                                                currentpercent);
                                }
                            }

                            // The three helpers run in this order because the speed step sets the
                            // CurrentSpeed that the time step divides by, and both act on the
                            // table values the progress step has just refreshed.
                            if (DownloadItem.MyMainForm != null)
                            {
                                //更新大进度条
                                MainFormHandleProcessFun(downItem, DownloadItem);
                                //更新速度
                                MainFormHandleSpeedFun(downItem, DownloadItem);
                                //更新总剩余时间
                                MainFormHandleTimeFun(downItem, DownloadItem);
                            }
                        }
                    }
                    else
                    {
                        #region 整列表刷新任务
                        // Full-list refresh: IsContainM3u8 is cleared here and set again by
                        // AddHashtableForCalc for any counted m3u8 task in this list.
                        IsContainM3u8 = false;
                        // The first pass sorts ids into three lists: not finished, paused or
                        // errored among those, and finished. The Contains checks keep each id once
                        // even if the agent lists it twice.
                        List<int> existTaskList = new List<int>();
                        List<int> existDownTaskList = new List<int>();
                        List<int> existErrorTaskList = new List<int>();

                        //获取已下载的ID列表
                        foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                        {
                            //判断任务是否存在下载中或者等待的，已下载的任务应该不在此回传值中，但是仍然处理上
                            string strState = XmlHelper.GetNodeText(node.ChildNodes, "STATE");

                            //不是已下载状态
                            if (strState != DOWNLOAD_STATUS_DOWNLOADED)
                            {
                                if (!existTaskList.Contains(Convert.ToInt16(node.Attributes[0].Value)))
                                {
                                    existTaskList.Add(Convert.ToInt16(node.Attributes[0].Value));
                                }
                                //如果是暂停任务和错误任务
                                if (strState == DOWNLOAD_STATUS_PAUSE ||
                                    strState == DOWNLOAD_STATUS_ERROR)
                                {
                                    if (!existErrorTaskList.Contains(Convert.ToInt16(node.Attributes[0].Value)))
                                    {
                                        existErrorTaskList.Add(Convert.ToInt16(node.Attributes[0].Value));
                                    }
                                }
                            }
                            else
                            {
                                if (!existDownTaskList.Contains(Convert.ToInt16(node.Attributes[0].Value)))
                                {
                                    existDownTaskList.Add(Convert.ToInt16(node.Attributes[0].Value));
                                }
                            }
                        }

                        // With no unfinished task, the download window drops its unfinished rows,
                        // all four progress tables are swapped for empty ones, and the main
                        // window's totals are reset.
                        if (existTaskList.Count == 0)
                        {
                            if (DownloadItem.MyForm != null)
                            {
                                galroTia.Model.DownloadClass downItem = new Model.DownloadClass();
                                downItem.DownTaskIDLsit = existDownTaskList;
                                downItem.TaskIDLsit = existTaskList;

                                //清空未下载任务
                                DownloadItem.MyForm.RemoveItemMethod(new DownloadTask.RemoveItemDele(DownloadItem.MyForm.RemoveItem), downItem);
                            }
                            Totalfile_size = new Hashtable();
                            Downloadedfile_size = new Hashtable();
                            Totalm3u8_size = new Hashtable();
                            Downloadedm3u8_size = new Hashtable();

                            if (DownloadItem.MyMainForm != null)
                            {
                                System.Diagnostics.Debug.WriteLine("主界面重置---一个任务都没有");
                                //总体初始化                        
                                DownloadItem.MyMainForm.InitTotalMethod(new MainForm.InitTotalDele(DownloadItem.MyMainForm.RealInitTotal));
                            }
                        }
                        else
                        {
                            // When every unfinished task is paused or errored, the main window is
                            // reset but the tables are kept. For example, ids 3 and 5 both paused
                            // give counts of 2 and 2, so the reset happens.
                            if (existErrorTaskList.Count != 0 && existTaskList.Count == existErrorTaskList.Count)
                            {
                                if (DownloadItem.MyMainForm != null)
                                {
                                    System.Diagnostics.Debug.WriteLine("主界面重置");
                                    //总体初始化                        
                                    DownloadItem.MyMainForm.InitTotalMethod(new MainForm.InitTotalDele(DownloadItem.MyMainForm.RealInitTotal));
                                }
                            }
                        }

                        // With no finished task in the reply, the download window drops its
                        // finished rows.
                        if (existDownTaskList.Count == 0)
                        {
                            if (DownloadItem.MyForm != null)
                            {
                                galroTia.Model.DownloadClass downItem = new Model.DownloadClass();
                                downItem.DownTaskIDLsit = existDownTaskList;
                                downItem.TaskIDLsit = existTaskList;
                                //清空已下载任务
                                DownloadItem.MyForm.RemoveDownedItemMethod(new DownloadTask.RemoveDownedItemDele(DownloadItem.MyForm.RemoveDownedItem), downItem);
                            }
                        }
                        #endregion
                        // The second pass reads fields by name through GetNodeTextTable. A task
                        // missing FILENAME, SIZE, TOTAL_SIZE, LOCATION or STATE gives null from
                        // the table, ToString throws, and the rest of the list is skipped.
                        foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                        {
                            Hashtable tempTable = XmlHelper.GetNodeTextTable(node.ChildNodes);

                            //如果任务在DLtask中查不到，下载文件中有不再处理
                            if (tempTable["STATE"].ToString() == DOWNLOAD_STATUS_DOWNLOADED)
                            {
                                galroTia.Model.DownloadClass downItem = new Model.DownloadClass();
                                downItem.TaskID = Convert.ToInt16(node.Attributes[0].Value);
                                downItem.Filename = tempTable["FILENAME"].ToString();
                                downItem.Filesize = Convert.ToInt64(tempTable["SIZE"].ToString());
                                downItem.TotalFilesize = Convert.ToInt64(tempTable["TOTAL_SIZE"].ToString());
                                downItem.Location = tempTable["LOCATION"].ToString();
                                downItem.Status = tempTable["STATE"].ToString();
                                downItem.DownTaskIDLsit = existDownTaskList;
                                // A finished task no longer counts toward the main window's total progress and time.
                                this.RemoveHashtableForCalc(downItem.TaskID);

                                if (DownloadItem.MyForm != null)
                                {
                                    //刷新列表新增之前的                        
                                    DownloadItem.MyForm.AddListItemMethod(new DownloadTask.AddListItemDele(DownloadItem.MyForm.AddListItem), downItem);
                                }

                            }
                            else
                            {
                                galroTia.Model.DownloadClass downItem = new Model.DownloadClass();
                                downItem.TaskID = Convert.ToInt16(node.Attributes[0].Value);
                                downItem.Filename = tempTable["FILENAME"].ToString();
                                downItem.Filesize = Convert.ToInt64(tempTable["SIZE"].ToString());
                                downItem.TotalFilesize = Convert.ToInt64(tempTable["TOTAL_SIZE"].ToString());
                                downItem.Location = tempTable["LOCATION"].ToString();
                                downItem.Status = tempTable["STATE"].ToString();
                                //刷新列表需要的
                                downItem.DownTaskIDLsit = existDownTaskList;
                                downItem.TaskIDLsit = existTaskList;

                                //将不是暂停和错误状态的任务加入总进度计算的hash
                                if (downItem.Status == DOWNLOAD_STATUS_DOWNLOADING || downItem.Status == DOWNLOAD_STATUS_WAIT)
                                {
                                    this.AddHashtableForCalc(downItem);
                                }
                                else
                                {
                                    //代理正在分析url
                                    if (downItem.Status == "7")
                                    {
                                        // The text reaches the task's own row through
                                        // AddDownloadingListItem below.
                                        downItem.Status = "处理中";
                                    }
                                    else
                                    {
                                        this.RemoveHashtableForCalc(downItem.TaskID);
                                    }
                                }

                                //重置信息栏的status值
                                bool isChange = false;
                                // The status is replaced with Error_Config's text for the first
                                // attribute of the third child node when GetNodeAtt reports true
                                // for STATE and the status is not pause, wait or downloading. That
                                // includes the "处理中" text just set for state 7. isChange tells the
                                // row its status text was replaced.
                                if (XmlHelper.GetNodeAtt(node.ChildNodes, "STATE"))
                                {
                                    if (downItem.Status != DOWNLOAD_STATUS_PAUSE &&
                                        downItem.Status != DOWNLOAD_STATUS_WAIT &&
                                        downItem.Status != DOWNLOAD_STATUS_DOWNLOADING)
                                    {
                                        //为下载任务
                                        string errorCode = Error_Config.GetDLTask_Error(Convert.ToInt32(node.ChildNodes[2].Attributes[0].InnerText.Trim()));
                                        downItem.Status = errorCode;
                                        isChange = true;
                                    }
                                }

                                if (DownloadItem.MyForm != null)
                                {
                                    //刷新列表新增之前的                        
                                    DownloadItem.MyForm.AddDownloadingListItemMethod(new DownloadTask.AddDownloadingListItemDele(DownloadItem.MyForm.AddDownloadingListItem), downItem, isChange);
                                }


                                //更新主界面
                                if (DownloadItem.MyMainForm != null)
                                {
                                    //如果下载中
                                    if (downItem.Status == DOWNLOAD_STATUS_DOWNLOADING)
                                    {
                                        if (downItem.Filename.Length > MaxFileNameLen)
                                        {
                                            DownloadItem.MyMainForm.TotalTaskStateMrthod(new MainForm.TotalTaskStateDele(DownloadItem.MyMainForm.TotalTaskState), "[" + downItem.Filename.Substring(0, MaxFileNameLen) + "...]正在下载", downItem);
                                        }
                                        else
                                        {
                                            DownloadItem.MyMainForm.TotalTaskStateMrthod(new MainForm.TotalTaskStateDele(DownloadItem.MyMainForm.TotalTaskState), "[" + downItem.Filename + "]正在下载", downItem);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // A successful add reply that mentions TASKID tells the main window that a new
                // task exists.
                if (doc.DocumentElement.Attributes["code"].Value == "611" && doc.DocumentElement.Attributes["res"].Value == "0")
                {
                    if (doc.DocumentElement.InnerXml.Contains("TASKID"))
                    {
                        //判断是否有任务，没有则清空总状态中的文件名等等                    
                        DownloadItem.MyMainForm.NewTaskMethod(new MainForm.NewTaskDele(DownloadItem.MyMainForm.NewTask), true);
                    }
                }
                // The text between the first <SNAP> and </SNAP> becomes TotalState, and a reply
                // without SNAP changes nothing. For example, "<SNAP>xyz</SNAP>" sets TotalState to
                // "xyz".
                if (doc.DocumentElement.Attributes["code"].Value == "612" && doc.DocumentElement.Attributes["res"].Value == "0")
                {
                    string INNERXML = doc.DocumentElement.InnerXml;

                    if (INNERXML.Contains("<SNAP>"))
                    {
                        string[] outerXML = INNERXML.Split(new string[] { "<SNAP>", "</SNAP>" }, StringSplitOptions.None);

                        if (DownloadItem.MyForm != null)
                        {
                            DownloadItem.MyForm.TotalState = outerXML[1];
                        }

                        if (DownloadItem.MyMainForm != null)
                        {
                            DownloadItem.MyMainForm.TotalState = outerXML[1];
                        }
                    }
                    else
                    {
                    }
                }
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// 用于添加速度计算hash刷新
        /// </summary>
        /// <param name="downitem"></param>
        public void AddHashtableForCalc(galroTia.Model.DownloadClass downitem)
        {
            // A case-insensitive ".m3u8" test on Location picks the table pair, and IsContainM3u8
            // is raised for m3u8 tasks. Entries are added only when the id is absent, so a second
            // call for the same task changes nothing. A null Location throws into process_cmd's
            // catch.
            if (!downitem.Location.ToLower().Contains(".m3u8"))
            {
                if (!Totalfile_size.ContainsKey(downitem.TaskID))
                {
                    Totalfile_size.Add(downitem.TaskID, Convert.ToInt64(downitem.TotalFilesize));
                }
                if (!Downloadedfile_size.ContainsKey(downitem.TaskID))
                {
                    Downloadedfile_size.Add(downitem.TaskID, Convert.ToInt64(downitem.Filesize));
                }
            }
            else
            {
                IsContainM3u8 = true;
                if (!Totalm3u8_size.ContainsKey(downitem.TaskID))
                {
                    Totalm3u8_size.Add(downitem.TaskID, Convert.ToInt64(downitem.TotalFilesize));
                }
                if (!Downloadedm3u8_size.ContainsKey(downitem.TaskID))
                {
                    Downloadedm3u8_size.Add(downitem.TaskID, Convert.ToInt64(downitem.Filesize));
                }
            }
        }

        /// <summary>
        /// Removes whatever entries each of the four tables holds under this key, and a table
        /// without the key is left unchanged. After this the task no longer adds to the progress or
        /// time sums.
        /// </summary>
        public void RemoveHashtableForCalc(int currentTaskid)
        {
            if (Totalfile_size.ContainsKey(currentTaskid))
            {
                Totalfile_size.Remove(currentTaskid);
            }
            if (Totalm3u8_size.ContainsKey(currentTaskid))
            {
                Totalm3u8_size.Remove(currentTaskid);
            }
            if (Downloadedfile_size.ContainsKey(currentTaskid))
            {
                Downloadedfile_size.Remove(currentTaskid);
            }
            if (Downloadedm3u8_size.ContainsKey(currentTaskid))
            {
                Downloadedm3u8_size.Remove(currentTaskid);
            }
        }

        #endregion

        #region 工作方法

        /// <summary>
        /// 串流xml字段进行分割
        /// </summary>
        /// <param name="inputdata"></param>
        /// <returns></returns>
        public static string[] SpiltXmlList(string inputdata, string spiltstring)
        {
            //spiltstring为分隔符，我们要从下载列表中解析出"状态码"和"下载中的文件名"
            string[] outerXML = new string[0];
            // Empty input returns an empty array instead of Split's single empty element, so the
            // callers' checks for a length of 2 or more skip it. For example, "<?xml a?><X/><?xml
            // b?><Y/>" split on "<?xml" gives "", " a?><X/>", " b?><Y/>".
            if (inputdata.Length > 0)
            {
                //以spiltstring为分割符号，做一数组，内容中的字符不会分割
                outerXML = inputdata.Split(new string[] { spiltstring }, StringSplitOptions.None);
            }
            return outerXML;
        }

        /// <summary>
        /// Sends a HEAD request and returns the response's Content-Length. Any error, including a
        /// non-success status that GetResponse raises as WebException, returns 0. A server that
        /// sends no length gives -1, which is returned as is.
        /// </summary>
        public static long GetRemoteHTTPFileSize(string sURL)
        {
            long fileSize = 0L;
            try
            {
                HttpWebRequest webRequest = (HttpWebRequest)HttpWebRequest.Create(sURL);
                webRequest.Method = "HEAD";
                HttpWebResponse webResponse = (HttpWebResponse)webRequest.GetResponse();
                fileSize = webResponse.ContentLength;
                webResponse.Close();
            }
            catch
            {
                fileSize = 0L;
            }
            return fileSize;
        }

        /// <summary>
        /// Rewrites the reporting task's downloaded bytes with Remove then Add, which works whether
        /// or not the id was present, and then sums each table. Ordinary and m3u8 tasks get
        /// separate ratios, weighted by how many tasks each group has. For example, ordinary 30/100
        /// and 20/100 give 0.25, and m3u8 150/200 gives 0.75, so (0.25×2 + 0.75×1)/3×100 ≈ 41.7.
        /// </summary>
        private void MainFormHandleProcessFun(galroTia.Model.DownloadClass downitem, galroTia.Model.DownloadClass DownloadItem)
        {
            try
            {
                if (!downitem.Location.ToLower().Contains(".m3u8"))
                {
                    Downloadedfile_size.Remove(downitem.TaskID);
                    Downloadedfile_size.Add(downitem.TaskID, Convert.ToInt64(downitem.Filesize));
                }
                else
                {
                    Downloadedm3u8_size.Remove(downitem.TaskID);
                    Downloadedm3u8_size.Add(downitem.TaskID, Convert.ToInt64(downitem.Filesize));
                }

                long totalfilesize = 0L;
                long totalm3u8size = 0L;
                long downfilesize = 0L;
                long downm3u8size = 0L;

                foreach (System.Collections.DictionaryEntry item in Downloadedfile_size)
                {
                    downfilesize += Convert.ToInt64(item.Value);
                }
                foreach (System.Collections.DictionaryEntry item in Downloadedm3u8_size)
                {
                    downm3u8size += Convert.ToInt64(item.Value);
                }
                foreach (System.Collections.DictionaryEntry item in Totalfile_size)
                {
                    totalfilesize += Convert.ToInt64(item.Value);
                }
                foreach (System.Collections.DictionaryEntry item in Totalm3u8_size)
                {
                    totalm3u8size += Convert.ToInt64(item.Value);
                }

                //计算非m3u8的进度
                double nofile = 0;
                // Only an empty table is guarded. A non-empty group whose totals sum to 0 gives
                // infinity or NaN in double division rather than an exception.
                if (Downloadedfile_size.Count != 0)
                {
                    nofile = (Convert.ToDouble(downfilesize) / Convert.ToDouble(totalfilesize));
                }

                //计算m3u8的进度
                double m3u8 = 0;
                if (Downloadedm3u8_size.Count != 0)
                {
                    m3u8 = (Convert.ToDouble(downm3u8size) / Convert.ToDouble(totalm3u8size));
                }

                //计算最终的进度
                double processValue = ((nofile * Downloadedfile_size.Count) + (m3u8 * Downloadedm3u8_size.Count)) / (Downloadedfile_size.Count + Downloadedm3u8_size.Count) * 100;
                DownloadItem.MyMainForm.TotalTaskProcessMethod(new MainForm.TotalTaskProcessDele(DownloadItem.MyMainForm.TotalTaskProcess), processValue);
            }
            catch (System.Exception ex)
            {
            }
        }

        /// <summary>
        /// Any m3u8 task blanks the speed text. Otherwise the speed is the growth in the reported
        /// task's downloaded bytes since the previous reply, labelled "/S". For example, 1000000
        /// then 1250000 gives 250000, formatted by PublicCommon.CountSize.
        /// </summary>
        private void MainFormHandleSpeedFun(galroTia.Model.DownloadClass downitem, galroTia.Model.DownloadClass DownloadItem)
        {
            try
            {
                if (IsContainM3u8)
                {
                    DownloadItem.MyMainForm.TotalTaskSpeedMethod(new MainForm.TotalTaskSpeedDele(DownloadItem.MyMainForm.TotalTaskSpeed), "");
                }
                else
                {
                    Currentdownsize = Convert.ToInt64(downitem.Filesize);
                    // The first reply, with Lastdownsize still 0, and any growth of zero or less
                    // leave both CurrentSpeed and the shown speed unchanged.
                    if (Lastdownsize != 0)
                    {
                        if (Currentdownsize - Lastdownsize > 0)
                        {
                            string strspeed = PublicCommon.CountSize(Currentdownsize - Lastdownsize) + "/S";
                            CurrentSpeed = Currentdownsize - Lastdownsize;
                            DownloadItem.MyMainForm.TotalTaskSpeedMethod(new MainForm.TotalTaskSpeedDele(DownloadItem.MyMainForm.TotalTaskSpeed), strspeed);
                        }
                    }
                    // Updated on every non-m3u8 call, so each difference is measured from the
                    // immediately preceding reply.
                    Lastdownsize = Currentdownsize;
                }
            }
            catch (System.Exception ex)
            {
            }
        }
        /// <summary>
        /// Shows the remaining time as the unfinished bytes of the ordinary table pair divided by
        /// CurrentSpeed, converted by PublicCommon.CalcTime. For example, a total of 10000000 with
        /// 7500000 done at a CurrentSpeed of 250000 gives 10 after integer division. An m3u8 task
        /// shows "--:--:--", and nothing left to fetch leaves the display unchanged.
        /// </summary>
        private void MainFormHandleTimeFun(galroTia.Model.DownloadClass downitem, galroTia.Model.DownloadClass DownloadItem)
        {
            try
            {
                if (!downitem.Location.ToLower().Contains(".m3u8"))
                {
                    // Repeats the downloaded-bytes refresh for ordinary tasks, so the sums below
                    // include the value just reported.
                    Downloadedfile_size.Remove(downitem.TaskID);
                    Downloadedfile_size.Add(downitem.TaskID, Convert.ToInt64(downitem.Filesize));
                }
                long totalfilesize = 0L;
                long downfilesize = 0L;

                foreach (System.Collections.DictionaryEntry item in Downloadedfile_size)
                {
                    downfilesize += Convert.ToInt64(item.Value);
                }

                foreach (System.Collections.DictionaryEntry item in Totalfile_size)
                {
                    totalfilesize += Convert.ToInt64(item.Value);
                }

                if (IsContainM3u8)
                {
                    DownloadItem.MyMainForm.TotalTaskTimeMethod(new MainForm.TotalTaskTimeDele(DownloadItem.MyMainForm.TotalTaskTime), "--:--:--");
                }
                else
                {
                    if (totalfilesize - downfilesize > 0)
                    {
                        // While CurrentSpeed is still 0, this long division throws
                        // DivideByZeroException. The catch below swallows it, so no time is shown
                        // until a speed has been measured.
                        long restSeconds = (totalfilesize - downfilesize) / CurrentSpeed;
                        string time = PublicCommon.CalcTime(restSeconds);
                        DownloadItem.MyMainForm.TotalTaskTimeMethod(new MainForm.TotalTaskTimeDele(DownloadItem.MyMainForm.TotalTaskTime), time);
                    }
                }
            }
            catch (System.Exception ex)
            {
            }
        }

        #endregion

        #region 函数返回值
        /// <summary>
        /// Task states arrive as text and are compared as strings with the STATE field and with the
        /// second field of a single-task reply. State "7" is matched only as a literal inside
        /// process_cmd.
        /// </summary>
        public const string DOWNLOAD_STATUS_WAIT = "1";
        public const string DOWNLOAD_STATUS_PAUSE = "2";
        public const string DOWNLOAD_STATUS_DOWNLOADING = "3";
        public const string DOWNLOAD_STATUS_DOWNLOADED = "4";
        public const string DOWNLOAD_STATUS_ERROR = "5";


        public const int LOGIN_NAMEERROR = 100000;
        public const int LOGIN_CODEERROR = 100001;
        public const int LOGIN_ERROR = 100002;
        public const int LOGIN_OK = 100003;

        public static string LoginUserName = "";
        #endregion




        public static bool AllowUpdate = true;
    }




}
