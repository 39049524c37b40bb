/*
 * Main window of a LAN file-sharing client: it loads localized text, reads settings, enables
 * double buffering on every control and picks the local IPv4 address the rest of the form uses.
 * MainForm_Load then starts TCP listeners on ports 8889 and 8890 and binds a UDP socket on port
 * 8888, handing that socket to two pool-thread loops. fSaveingListen receives datagrams on that
 * socket, drops the ones sent from this machine and puts the rest into ReceivedUdpQueue. The other
 * methods are helpers for time spans, integer-to-address conversion, ping checks, file locks,
 * WebDAV paths and file icons.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Reflection;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.IO;
using System.Globalization;
using System.Resources;
using System.Collections;

namespace galroTia
{
    public partial class MainForm : System.Windows.Forms.Form
    {
        #region//初始化变量
        //语言
        public static ResourceManager GetCurrentCulture()
        {
            // Sets the calling thread's formatting culture to the installed UI culture. The
            // returned manager reads the galroTia.Resource set from this assembly, and
            // MainForm_Load passes this culture explicitly when it looks up the window title.
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(System.Globalization.CultureInfo.InstalledUICulture.Name);

            ResourceManager pResource = new ResourceManager("galroTia.Resource", Assembly.GetExecutingAssembly());

            return pResource;
        }
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// This field initializer calls GetCurrentCulture, so the culture change happens on the
        /// constructing thread before the constructor body runs.
        /// </summary>
        private ResourceManager pResource = GetCurrentCulture();
        private ResourceManager imageResource = new ResourceManager("galroTia.ImagesResource", System.Reflection.Assembly.GetExecutingAssembly());

        /// <summary>
        /// Filled by fSaveingListen on a pool thread, one entry per accepted datagram, holding the
        /// sender endpoint and the UTF-8 text.
        /// </summary>
        private Queue<tReceiveUdp> ReceivedUdpQueue = new Queue<tReceiveUdp>();                          //返回过来的参数序列


        private Color uploadColor = Color.LightSkyBlue;
        private Color downloadColor = Color.LightGreen;


        private StringCollection CurPath = new StringCollection();
        private string xmlfile = Application.StartupPath + "\\xmldata\\sendfileAnswer.xml";
        private string boxpath = ProgramDefine.WebIP;
        private string boxdisk = @"H:\";
        private string boxname = "汇尔无线盘";
        private string boxnamefile = Application.StartupPath + "\\xmldata\\changeName.vbs";

        private string _telroliaMainWeb = ProgramDefine.MainWebSite;
        private string _telroliaShopWeb = ProgramDefine.StoreWebSite;

        private int BoxTranthreadtimeUP = 0;
        private int BoxTranthreadtimeDOWN = 0;
        private int MaxBoxTranCount = 20;//最大传输出线程数
        /// <summary>
        /// 1073741824 is 1024 × 1024 × 1024 bytes. The constructor sets MaxBoxTranSize to five
        /// times this, which is 5368709120.
        /// </summary>
        private long _singBoxTranSize = 1073741824;
        private int timetick = 3;

        //配置         
        private galroTia.Common.ConfigHelper configHelper = new galroTia.Common.ConfigHelper();
        /// <summary>
        /// Default save folder. MainForm_Load replaces it with the configured FileSavingPath plus a
        /// trailing backslash.
        /// </summary>
        private string friendFileSavingPath = @"C:\\TelroliaDownload\";
        private galroTia.Common.AutoStartup autostart = new galroTia.Common.AutoStartup();
        private galroTia.Common.AutoPath autopath = new galroTia.Common.AutoPath();

        private string AutoStartUp = "";

        //模糊搜索
        private galroTia.Common.SystemContextMenu SystemContext = new galroTia.Common.SystemContextMenu();
        private string SystemInputData = "";

        #region//头像
        private galroTia.Model.WFriendInfo tMyFriendInfo = new galroTia.Model.WFriendInfo();
        galroTia.SocketClass.FriendHeadSocket FriendHeadHandle = new galroTia.SocketClass.FriendHeadSocket();
        private string AutoPicName = "weiyou_system_";
        private bool IsHeadThreadBegin = false;
        private string ImagePath = System.Windows.Forms.Application.StartupPath + "\\SettingImage\\LocalImage";
        private string SavingPath = (System.Windows.Forms.Application.StartupPath + "\\SettingImage\\CurrentImage");
            
        #endregion
        #region//ipHistory
        private Queue<string> IpHistory = new Queue<string>();
        #endregion


        /// <summary>
        /// 借鉴  双缓冲区功能  防止向下移动时的闪烁  关键
        /// </summary>
        private PropertyInfo _PropertyInfo = null;

        private galroTia.WebDavClass.WebdavMethod webdavInterface = new galroTia.WebDavClass.WebdavMethod();
        private string WebdavCurrentHref = string.Empty;
        private List<galroTia.Model.WebdavFileInfo> WebdavCopyList = new List<galroTia.Model.WebdavFileInfo>();

        /// <summary>
        /// Taken from the primary screen's working area, which leaves out the taskbar.
        /// </summary>
        private int ClientScreenWidth = 0;
        private int ClientScreenHeight = 0;
        private float Dpi = 0f;

        private byte[] udpBuffer = new byte[1048576];
        private int _bufferSize = 65536;
        private int _blockLength = 8096;
        private ManualResetEvent connectDone = new ManualResetEvent(false);
        private byte[] sendWFriendrecvBytes = new byte[1024];
        private string sendWFriendtrecvStr = "";

        public FileInfo[] netFiles = new FileInfo[0];
        public DirectoryInfo[] netdirs = new DirectoryInfo[0];
        public string connectIP = "";
        public string DavConnectIP = "";
        public int Sharediskcount = 0;
        private bool IsNetConn = false;
        private bool IsFirstAsk = false;
        private Socket socket = null;
        private byte[] recvBytes = new byte[1024];
        private string recvStr = "";
        #endregion

        public MainForm(string iedownpath)
        {
            InitializeComponent();
            // A Graphics for the desktop (handle zero) gives the system DPI, for example 96 at
            // 100% scaling and 120 at 125%. OnLoad compares this against 96.
            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                Dpi = graphics.DpiX;
            }
            MaxBoxTranSize = 5 * _singBoxTranSize;

            //双缓冲
            this.DoubleBuffered = true;
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            // DoubleBuffered is a protected property declared on Control, so it is reached by
            // reflection with NonPublic. Because the property is declared on the base class, the
            // one PropertyInfo can be applied to any control.
            _PropertyInfo = this.GetType().GetProperty("DoubleBuffered", BindingFlags.Instance | BindingFlags.NonPublic);
            // Only direct children are handled here; SearchControl walks deeper levels, so every
            // nested control gets double buffering too.
            foreach (Control control in this.Controls)
            {
                _PropertyInfo.SetValue(control, true, null);
                if (control.HasChildren)
                    SearchControl(control);
            }

            TranfriendName = ProgramDefine.FriendBefore;
            text_NickName.LostFocus += new EventHandler(text_NickName_LostFocus);
            // The returned index is discarded. The call only caches an icon under the key
            // "unknownfile" in smallImageList, if FileIcon supplies one.
            GetIconKey("unknownfile");

            // Must run after InitializeComponent, because PreMyIPAddress sets the menu item text
            // and the ListWfriend context menu. It may also show a modal choice dialog.
            string myIP = PreMyIPAddress();
            // IPAddress.Parse throws FormatException if the chosen string is not a valid address.
            IPAddress myAddress = IPAddress.Parse(myIP);
            label_ip.Text = myIP;

            ClientScreenWidth = Screen.PrimaryScreen.WorkingArea.Width;
            ClientScreenHeight = Screen.PrimaryScreen.WorkingArea.Height;
            tableLayoutPanel3.BackColor = ProgramDefine.TelroliaFormColor;
            panel_downadd.BackColor = ProgramDefine.TelroliaFormColor;
            myIedownpath = iedownpath;
        }

        protected override void OnLoad(EventArgs e)
        {
            // Any DPI other than 96, higher or lower, switches the form and the three lists to
            // 7-point fonts and resizes the listed labels and text boxes.
            if (Dpi != 96)
            {
                this.Font = new Font(this.Font.FontFamily, 7f);
                galroTia.Common.PublicCommon.SetDPiSize(labLocalword);
                galroTia.Common.PublicCommon.SetDPiSize(labFriendword);
                galroTia.Common.PublicCommon.SetDPiSize(labWifiword);
                galroTia.Common.PublicCommon.SetDPiSize(Lab_NickName);
                galroTia.Common.PublicCommon.SetDPiSize(text_NickName);
                galroTia.Common.PublicCommon.SetDPiSize(textBoxOnLocal);
                galroTia.Common.PublicCommon.SetDPiSize(textBoxOnNet);
                galroTia.Common.PublicCommon.SetDPiSize(labStatus);
                galroTia.Common.PublicCommon.SetDPiSize(label_ChangImg);
                FilesView.Font = new Font(FilesView.Font.FontFamily, 7f);
                NetFileList.Font = new Font(NetFileList.Font.FontFamily, 7f);
                TranListViewex.Font = new Font(TranListViewex.Font.FontFamily, 7f);
                galroTia.Common.PublicCommon.SetDPiSizeUp(panel5);
            }
            // Called last, so the Load handler MainForm_Load runs after the fonts and sizes have
            // been adjusted.
            base.OnLoad(e);
        }

        /// <summary>
        /// Walks the control tree depth first and sets DoubleBuffered on every descendant of Ctrl.
        /// </summary>
        private void SearchControl(Control Ctrl)
        {
            foreach (Control control in Ctrl.Controls)
            {
                Debug.WriteLine(control.Name + " 建立DoubleBuffer");
                _PropertyInfo.SetValue(control, true, null);
                if (control.HasChildren)
                    SearchControl(control);
            }
        }

        public string BackupFile(string filename)
        {
            string backupName = "";
            FileInfo fileInfo = new FileInfo(filename);
            // "C:\a\setup.exe" becomes "C:\a\setup_upgrade.exe", and a name with no dot keeps its
            // whole stem, so "C:\a\setup" becomes "C:\a\setup_upgrade".
            backupName = fileInfo.DirectoryName + "\\" + Path.GetFileNameWithoutExtension(fileInfo.Name) + "_upgrade" + fileInfo.Extension;
            return backupName;
        }

        /// <summary>
        /// Returns dt1 minus dt2 in the unit given by dateformat, starting from ticks (100 ns
        /// each). For "s" and dt1 = dt2 + 90 seconds: 900000000 / 10000000 = 90. Integer division
        /// truncates toward zero, so the same span gives 1 for "m". Tick-based units keep the sign.
        /// "fffffff" and any unknown format return raw ticks, and any exception returns 0.
        /// </summary>
        public static long GetIntervalOf2DateTime(DateTime dt1, DateTime dt2, string dateformat)
        {
            try
            {
                long ret_value = dt1.Ticks - dt2.Ticks;
                switch (dateformat)
                {
                    case "fffffff":
                        break;
                    case "ffffff":
                        ret_value = ret_value / 10;
                        break;
                    case "fff":
                        ret_value = ret_value / 10000;
                        break;
                    case "s":
                        ret_value = ret_value / 10000000;
                        break;
                    case "m":
                        ret_value = ret_value / 600000000;
                        break;
                    case "h":
                        ret_value = ret_value / 36000000000;
                        break;
                    case "d":
                        ret_value = ret_value / 864000000000;
                        break;
                    case "M":
                        // "M" and "y" ignore the argument order and are never negative. The loop
                        // counts whole months from the earlier date. For Jan 15 and Mar 14 the
                        // steps are Feb 15 (count 1) and Mar 15 (past the later date, so it
                        // stops), giving 1.
                        DateTime min_dt = (dt1.CompareTo(dt2) < 0) ? dt1 : dt2;//较小日期
                        DateTime sub_dt = (min_dt == dt1) ? dt2 : dt1;//较大日期
                        ret_value = -1;
                        while (sub_dt.CompareTo(min_dt) >= 0)
                        {
                            ret_value++;
                            min_dt = min_dt.AddMonths(1);
                        }
                        break;
                    case "y":
                        min_dt = (dt1.CompareTo(dt2) < 0) ? dt1 : dt2;
                        sub_dt = (min_dt == dt1) ? dt2 : dt1;
                        ret_value = -1;
                        while (sub_dt.CompareTo(min_dt) >= 0)
                        {
                            ret_value++;
                            // AddMonths can throw near DateTime.MaxValue. The catch then turns
                            // that into a result of 0.
                            min_dt = min_dt.AddMonths(1);
                        }
                        // Whole years are counted months divided by 12 with truncation, so 23
                        // months gives 1.
                        ret_value /= 12;
                        break;
                    default:
                        break;
                }
                return ret_value;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns the first item's Tag as a string; that Tag must be non-null. With an empty list
        /// it builds a path to a file named a.txt inside the folder shown in comboList.
        /// </summary>
        private string returnListviewStr()
        {
            if (FilesView.Items.Count > 0)
            {
                return FilesView.Items[0].Tag.ToString();
            }
            return Path.Combine(comboList.Text, "a.txt");
        }
        private string returnListviewNetStr()
        {
            return WebdavCurrentHref;
            
        }

        /// <summary>
        /// Strips every occurrence of ProgramDefine.WebdavRootpath from href. The href is top level
        /// when no '/' is left. So root + "docs" counts as top level, but root + "docs/" does not.
        /// If Replace throws, for example on a null href, the href is treated as top level.
        /// </summary>
        private bool CheckWebdavTopHref(string href)
        {
            bool _Istop=true;
            try
            {
                string _str = href.Replace(ProgramDefine.WebdavRootpath, "");
                if (_str.Contains("/"))
                {
                    _Istop = false;
                }
                return _Istop;
            }
            catch
            {
                return true;
            }
        }

        private string returnStickStr()
        {
            return Clipboard.GetText();
        }

        /// <summary>
        /// Tries to open the file exclusively (FileShare.None). Any exception, whether a sharing
        /// violation or an access error, reports the file as in use. A file that does not exist
        /// reports false.
        /// </summary>
        private bool IsFileInUse(string fileName)
        {
            bool inUse = true;
            if (File.Exists(fileName))
            {
                FileStream fs = null;
                try
                {
                    fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None);
                    inUse = false;
                }
                catch
                { }
                finally
                {
                    if (fs != null)
                        fs.Close();
                }
                return inUse;//true表示正在使用,false没有使用
            }
            return false;
        }

        private bool IsFolderInUse(string fileName)
        {
            bool inUse = false;
            DirectoryInfo _dir = new DirectoryInfo(fileName);
            try
            {
                // The folder is in use when a file anywhere under it is; nothing is deleted here.
                foreach (FileInfo file in _dir.GetFiles("*", SearchOption.AllDirectories))
                {
                    // The || short-circuits. Once one file is found in use, the remaining files
                    // are not opened again.
                    inUse = inUse || IsFileInUse(file.FullName);
                }
            }
            catch
            {
                inUse = true;
            }
            return inUse;//true表示正在使用,false没有使用  
        }

        /// <summary>
        /// Sends one ICMP echo with a 10-byte ASCII payload, DontFragment set and a 100 ms timeout.
        /// Any status other than Success returns false. Exceptions from Send reach the caller.
        /// </summary>
        public bool Ping(string ip)
        {
            int timeout = 100;   // Timeout 时间，单位：毫秒     
            string data = "Test Data!";
            Ping pingSender = new Ping();
            PingOptions options = new PingOptions();
            options.DontFragment = true;
            byte[] buffer = Encoding.ASCII.GetBytes(data);
            PingReply reply = pingSender.Send(ip, timeout, buffer, options);
            pingSender.Dispose();

            if (reply.Status == IPStatus.Success)
                return true;
            else
                return false;
        }

        public static string NumberToIP(Int64 intIPAddress)
        {
            Int64 number;
            if (intIPAddress >= 0)
            {
                number = intIPAddress;
            }
            else
            {
                number = intIPAddress + 1;
            }
            Int64 b4 = number / 256 / 256 / 256;
            Int64 n0 = b4 * 256 * 256 * 256;
            Int64 b3 = (number - n0) / 256 / 256;
            Int64 n1 = b3 * 256 * 256 + n0;
            Int64 b2 = (number - n1) / 256;
            Int64 b1 = number - (b2 * 256) - n1;
            if (intIPAddress < 0)
            {
                b4 = 255 + b4;
                b3 = 255 + b3;
                b2 = 255 + b2;
                b1 = 255 + b1;
            }
            return b1.ToString() + "." + b2.ToString() + "." + b3.ToString() + "." + b4.ToString();
        }

        /// <summary>
        /// Uses the same split as NumberToIP but returns only b4, the last octet of that dotted
        /// form. For 16885952 it returns "1".
        /// </summary>
        public static string TelroliaNumberToIP(Int64 intIPAddress)
        {
            Int64 number;
            if (intIPAddress >= 0)
            {
                number = intIPAddress;
            }
            else
            {
                number = intIPAddress + 1;
            }
            Int64 b4 = number / 256 / 256 / 256;
            Int64 n0 = b4 * 256 * 256 * 256;
            Int64 b3 = (number - n0) / 256 / 256;
            Int64 n1 = b3 * 256 * 256 + n0;
            Int64 b2 = (number - n1) / 256;
            Int64 b1 = number - (b2 * 256) - n1;
            if (intIPAddress < 0)
            {
                b4 = 255 + b4;
                b3 = 255 + b3;
                b2 = 255 + b2;
                b1 = 255 + b1;
            }
            return b4.ToString();
        }

        /// <summary>
        /// Returns the first address the host name resolves to, or an empty string when none
        /// resolve.
        /// </summary>
        private static string getIPAddress()
        {
            IPAddress[] AryLocalAddress = null;
            string strLocalName = "";
            strLocalName = Dns.GetHostName();
            AryLocalAddress = Dns.GetHostByName(strLocalName).AddressList;
            if (AryLocalAddress.Length < 1)
            {
                return "";
            }
            else
                return AryLocalAddress[0].ToString();
        }
        private string PreMyIPAddress()
        {
            IPAddress[] AryLocalAddress = null;
            string strLocalName = "";
            strLocalName = Dns.GetHostName();
            AryLocalAddress = Dns.GetHostByName(strLocalName).AddressList;
            // On a machine with several addresses the network-switch menu is labelled and the
            // friend list gets its context menu. With one address that menu is removed and the
            // single address is used directly.
            if (AryLocalAddress.Length > 1)
            {
                ToolMenuItemChangeNet.Text = pResource.GetString("ChangeNet");
                
                ListWfriend.ContextMenuStrip = MenuStripFriend;

                string designateIP = configHelper.ReadAppSetting("SoftwareConfig", "LocalIP");
                // A configured LocalIP is used only when it is non-empty and answers a 100 ms
                // ping. Otherwise the user picks from the resolved list.
                if (designateIP != "" && Ping(designateIP))
                {
                    return designateIP;
                }

                MessageBoxChoiceIP bestip = new MessageBoxChoiceIP(AryLocalAddress);
                bestip.ShowDialog();
                // Shows a modal dialog. It runs on the UI thread: from the constructor, and through
                // Invoke from the pool threads of fSaveingListen and SendingASK.
                return bestip.retIPAddress.ToString();
                
            }
            else
            {
                ListWfriend.ContextMenuStrip = null;
                return AryLocalAddress[0].ToString();
            }
        }

        #region//文件显示
        /// <summary>
        /// Cache key: "folder" for an existing directory, the extension including its dot and
        /// original case for a file name (so "a.PDF" gives ".PDF"), and the whole name otherwise.
        /// An icon already cached under that key returns its index. Otherwise one is fetched from
        /// FileIcon and added.
        /// </summary>
        private int GetIconKey(string fileName)
        {
            string key = string.Empty;
            if (Directory.Exists(fileName))
            {
                key = "folder";
            }
            else
            {
                if (Path.HasExtension(fileName))
                    key = fileName.Substring(fileName.LastIndexOf('.'));
                else
                {
                    if (fileName.Contains("disk"))
                    {
                        key = fileName;
                    }
                    else
                        key = fileName;
                }
            }
            if (smallImageList.Images.ContainsKey(key))
                return smallImageList.Images.IndexOfKey(key);
            else
            {
                Icon large;
                Icon small;
                FileIcon.GetIcon(key, out large, out small);
                if (large == null && small == null)
                {
                    // When FileIcon supplies neither size, index 0 is used and nothing is cached,
                    // so the next call for this key asks FileIcon again.
                    return 0;
                }
                // If only one size is returned, it is cloned to stand in for the other. Only the
                // small icon is stored.
                if (large == null)
                {
                    large = (Icon)(small.Clone());
                }
                if (small == null)
                {
                    small = (Icon)(large.Clone());
                }
                smallImageList.Images.Add(key, small);
                // Add appends to the end of the list, so the new entry's index is Count - 1.
                return smallImageList.Images.Count - 1;


            }
        }

        #endregion

        private void MainForm_Load(object sender, EventArgs e)
        {
            // Settings are read before the worker threads start, because the save path and the
            // input-files flag are used later in this method.
            friendFileSavingPath = configHelper.ReadAppSetting("SoftwareConfig", "FileSavingPath") + "\\";
            AutoStartUp = configHelper.ReadAppSetting("SoftwareConfig", "Startup");
            SystemInputData = configHelper.ReadNodeSetting("SoftwareConfig", "InputFiles");

            VwifiPrepare();
            InitNewForm();
            this.Text = pResource.GetString("formname", Thread.CurrentThread.CurrentCulture);
            ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadFillDeskTop), "");
            fSetmyName();

            CopyList = new List<galroTia.Common.FileCopy>();
            CopyListHistory = new List<galroTia.Common.FileCopy>();
            myFriends = new List<TelroliaFriend>();
            myFriendsImage = new Queue<galroTia.Model.WFriendImageInfo>();

            //文件传输监听
            IPEndPoint fileEndPoint = new IPEndPoint(IPAddress.Any, 8889);
            tcplistener = new TcpListener(fileEndPoint);
            tcplistener.Start();
            // The accept loop for the TCP listener on port 8889, on any interface, runs on a pool
            // thread. The listener is started first so the loop can accept right away.
            ThreadPool.QueueUserWorkItem(new WaitCallback(ReceiverLoopfList), "");

            //头像监听
            IPEndPoint headEndPoint = new IPEndPoint(IPAddress.Any, 8890);
            headtcplistener = new TcpListener(headEndPoint);
            headtcplistener.Start();
            ThreadPool.QueueUserWorkItem(new WaitCallback(BeginAskHeadThread), "");

            //广播监听
            UDPReceiverSocket = BuildupUDP();
            initfriendLIst();
            ThreadPool.QueueUserWorkItem(new WaitCallback(fSaveingListen), UDPReceiverSocket);
            ThreadPool.QueueUserWorkItem(new WaitCallback(fListenThread), UDPReceiverSocket);

            panelFriend.ColumnStyles[0] = new ColumnStyle(SizeType.Percent, 0f);
            panelFriend.ColumnStyles[1] = new ColumnStyle(SizeType.Percent, 100f);
            // OpenFriendList runs only when InputFiles is non-empty and is not "ok" in any letter
            // case.
            if (SystemInputData != "" && SystemInputData.ToLower() != "ok")
            {
                OpenFriendList();
            }

            HeadInit();
            HeadNickInit();
            ReadInfoForConfig();
            BeginReturnHeadThread();
            panelPersonImage.Visible = true;
            tableLayoutChioce.Visible = true;

            // myIedownpath comes from the constructor argument. When it is non-empty, an AddTask
            // dialog opens as a modal child once loading is done.
            if (myIedownpath != string.Empty)
            {
                AddTask addTask = new AddTask(myIedownpath);
                addTask.ShowDialog(this);
            }
        }

        /// <summary>
        /// Binds a UDP socket to port 8888 on every interface. ReuseAddress is set before Bind,
        /// which is required for the option to affect the binding, so other sockets can share the
        /// port.
        /// </summary>
        private Socket BuildupUDP()
        {
            IPEndPoint ipep = new IPEndPoint(IPAddress.Any, 8888);
            Socket udpSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            udpSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
            udpSocket.Bind(ipep);
            return udpSocket;
        }

        private void fSaveingListen(Object data)
        {
            IPAddress[] AryLocalAddress = null;
            try
            {
                Socket socket = (Socket)data;
                UdpClient client = new UdpClient();
                // Wraps the socket that is already bound so Receive can be used on it. No new port
                // is bound here.
                client.Client = socket;


                // Receive takes this endpoint by ref and overwrites it with the address and port
                // of each datagram's sender.
                IPEndPoint ipep = new IPEndPoint(IPAddress.Any, 8888);

                //----------------监听---------------------------
                // The address choice touches controls and may ask the user, so it runs on the UI
                // thread.
                string myAddress = (string)Invoke(new Func<string>(PreMyIPAddress));
                //本机ip列表 拦截自己发出来的广播
                AryLocalAddress = Dns.GetHostByName(Dns.GetHostName()).AddressList;

                while (true)
                {
                    // Receive returns a newly sized array and assigns it to udpBuffer, so after the
                    // first datagram this clear only wipes the previous message, not the 1 MB
                    // buffer.
                    Array.Clear(udpBuffer, 0, udpBuffer.Length);
                    udpBuffer = client.Receive(ref ipep);
                    // A datagram is kept only if its sender differs from the chosen local address,
                    // does not contain "127.0.0" and is not one of this host's resolved addresses.
                    // This drops broadcasts that the machine receives from itself.
                    if (ipep.Address.ToString() != IPAddress.Parse(myAddress).ToString() && !ipep.Address.ToString().Contains("127.0.0") && !AryLocalAddress.Contains(ipep.Address))
                    {
                        // The whole datagram is decoded as UTF-8. Since udpBuffer is the array
                        // Receive returned, its length equals the datagram's length.
                        string str = System.Text.Encoding.UTF8.GetString(udpBuffer);
                        tReceiveUdp _tReceiveUdp = new tReceiveUdp();
                        _tReceiveUdp.ReceivedUdpPoint = ipep;
                        _tReceiveUdp.ReceivedUdpString = str;

                        Debug.WriteLine("截取到来自:" + ipep.ToString() + "---" + str);
                        ReceivedUdpQueue.Enqueue(_tReceiveUdp);

                        
                    }
                }
            }
            catch (Exception ex)
            {
                // Listening goes on after a failed receive. A closed socket or a failed address
                // lookup would fail again at once, so they end it.
                if (!(ex is ObjectDisposedException) && AryLocalAddress != null)
                {
                    //持续监听
                    ThreadPool.QueueUserWorkItem(new WaitCallback(fSaveingListen), this.UDPReceiverSocket);
                }
            }

        }


        #region//窗口画线
        /// <summary>
        /// Opaque light grey, with red, green and blue all at 208.
        /// </summary>
        private System.Drawing.Color borderColor = System.Drawing.Color.FromArgb(255, 208, 208, 208);


#endregion

        #region//创建Socket发送消息
        //创建Socket发送消息
        private galroTia.SocketClass.TaskSocket SocketMethod = new galroTia.SocketClass.TaskSocket();
        #endregion

        #region//文件网速信息

        public string OldTotalState = "";
        public string TotalState = "";
        public string DownloadSavingPath = "";
        
#endregion

        private bool Mark_th_current = true;
        private bool Mark_th_long = true;
    }
}
