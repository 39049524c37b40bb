using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace galroTia
{
    public partial class MainForm : Form
    {
        private const int WM_MOUSEACTIVE = 33;
        private const int WM_USER = 1024;
        private const int FILE_OK = 0;
        private const int FILE_ERROR = -1;
        private const int SOCKET_ERROR = -2;
        private const int FILE_CANCEL = -3;
        private const int MSG_DATA = 10001;
        private const int MSG_XML = 10000;
        private const int MSG_NEWFILEID = 10003;
        private const int MSG_ERROR = 10004;
        private const int DONE_WAITING = 20000;
        private const int DONE_DOING = 20001;
        private const int DONE_FINISH = 20002;
        private const int DONE_FILEERROR = 20003;
        private const int DONE_SOCKETERROR = 20004;
        private const int DONE_CANCEL = 20005;
        private const int WS_SYSMENU = 524288;
        private const int WS_MINIMIZEBOX = 131072;

        private SplitContainer splitContainer1;
        private SplitContainer splitContainer2;
        private ToolStrip toolStrip1;
        private ToolStripLabel toolStripLabel1;
        private ToolStrip toolStrip2;
        private ToolStripButton wifiLinkbtn;
        private ToolStripComboBox toolStripComboBox2;
        private ToolStripButton toolStripButton3;
        private ImageList imageList1;
        private ListViewEmbeddedControls.ListViewRebuild FilesView;
        private ComboBox comboList;
        private ComboBox ComboNetList;
        private ContextMenuStrip MenuStripLocal;
        private ToolStripMenuItem toolStripDel;
        private ToolStripMenuItem toolStripRename;
        private ToolStripMenuItem toolStripCopy;
        private ToolStripMenuItem toolStripStick;
        private ToolStripMenuItem toolStripSend;
        private ToolStripSeparator toolStripSeparator3;
        private ContextMenuStrip MenuStriptNet;
        private ToolStripMenuItem NettoolStripRename;
        private ToolStripMenuItem NettoolStripDel;
        private ToolStripMenuItem NettoolStripCopy;
        private ToolStripMenuItem NettoolStripSrick;
        private ToolStripMenuItem NettoolStripCreate;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripButton wfriendLinkbtn;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripSeparator toolStripSeparator8;
        private ToolStripButton netflashBtn;
        private ListViewEmbeddedControls.ListViewEx TranListViewex;
        private ContextMenuStrip MenuStripTran;
        private ToolStripMenuItem TrantoolStripPuss;
        private ToolStripMenuItem TrantoolStripContinue;
        private ToolStripSeparator toolStripSeparator9;
        private ToolStripMenuItem TrantoolStripCancel;
        private System.Windows.Forms.Timer timer1;
        private ToolStripMenuItem toolStripCreate;
        private ToolStripSeparator toolStripSeparator10;
        private ContextMenuStrip MenuStripHelp;
        private Panel panelMessage;
        private Label labmessage;
        private CheckedListBox checkedListFile;
        private Panel panel1;
        private PictureBox PBWIFIon;
        private Label label1;
        private Panel panel2;
        private PictureBox PBwinclose;
        private PictureBox PBwinbig;
        private PictureBox PBwinsmall;
        private Panel panel_downadd;
        private Panel panelbody;
        private Panel panel5;
        private PictureBox PBLocal;
        private Panel panel6;
        private PictureBox PBWifi;
        private PictureBox PBFriend;
        private PictureBox PBWIFIoff;
        private Label labStatus;
        private Panel panel7;
        private PictureBox PBLocalback;
        private PictureBox PBNetFalsh;
        private PictureBox PBNetBack;
        private ImageList picChange;
        private System.Windows.Forms.Timer timerForFri;
        private System.Windows.Forms.Timer timerForMutiFile;
        private System.Windows.Forms.Timer timer1ForFri;
        private ImageList imageListForTran;
        private TableLayoutPanel panelFriend;
        private TableLayoutPanel tableLayoutPanel1;
        private ListView listView1;
        private Label label2;
        private Button button2;
        private TableLayoutPanel tableLayoutChioce;
        private TableLayoutPanel tableLayoutPanel3;
        private Button BtnflashFriend;
        private Button BtnSendtofriend;
        private ListViewEmbeddedControls.ListViewEx ListWfriend;
        private Panel panelNet;
        private ListViewEmbeddedControls.ListViewRebuild NetFileList;
        private Label labMyName;
        private PictureBox pbWebNone;
        private PictureBox pbShopOn;
        private PictureBox pbWebOn;
        private PictureBox pbShopClick;
        private PictureBox pbWebClick;
        private PictureBox pbShopNone;
        private Label label4;
        private Label label3;
        private Panel panelhead;
        private TableLayoutPanel tableLayoutPanel2;
        private TableLayoutPanel tableLayoutPanel4;
        private Panel panelWeb;
        private Panel panelShop;
        private ImageList bigpicChange;
        private ToolStripMenuItem TrantoolStripDel;
        private CheckBox cbTranAllselect;
        private Panel panel4;
        private CheckBox cbFriendAllselect;
        private TableLayoutPanel tableLayoutbuttom;
        private Panel panel8;
        private PictureBox PBwinHelp;
        private ToolStripMenuItem StriptConfig;
        private ToolStripMenuItem StriptAbout;
        private ToolStripSeparator toolStripSeparator11;
        private NotifyIcon HollnotifyIcon;
        private TextBox textBoxOnNet;
        private ToolStripMenuItem StriptExit;
        private ImageList RighttopImages;
        private PictureBox PBLinktxWB;
        private PictureBox PBLinkxlWB;
        private PictureBox PBLinkWeiXin;
        private PictureBox PBLocalDown;
        private TextBox textBoxOnLocal;
        private PictureBox PBNetDown;
        private ContextMenuStrip MenuStripFriend;
        private ToolStripMenuItem ToolMenuItemChangeNet;
        private TableLayoutPanel tableLayoutPanel5;
        private Label labFriendword;
        private Label labLocalword;
        private Label labWifiword;
        private Panel panelPersonImage;
        private Label Lab_NickName;
        private PictureBox pictureBox3;
        private TextBox text_NickName;
        private ToolTip toolTip1;
        private Label label_ChangImg;
        private Label label_ip;
        private PictureBox PBWeb;
        private PictureBox PBShop;
        private Panel panel_localwait;
        private PictureBox pictureBox2;
        private Panel panel_netwait;
        private PictureBox pictureBox4;
        private ImageList smallImageList;
        private ToolStripMenuItem toolStripReflash;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem NettoolStripReflash;
        private Label lab_bbs;
        private Label lab_help;
        private Label lab_shop;
        private Panel panelOnLocal;
        private Panel panelOnNet;
        private PictureBox PB_Vwifidownload;
        private PictureBox PB_downloadList;
        private Label lab_tasktxt;
        private PictureBox pb_downadd;
        private TelroliaProcessBar TelroliaBarTotal;
        private Label lab_TotalState;
        private Label lab_TotalSpeed;

        private static string TranfriendName;
        private long MaxBoxTranSize;
        private List<galroTia.Common.FileCopy> CopyList;
        private List<galroTia.Common.FileCopy> CopyListHistory;
        public static List<TelroliaFriend> myFriends;
        public static Queue<galroTia.Model.WFriendImageInfo> myFriendsImage;
        public TcpListener tcplistener;
        public TcpListener headtcplistener;
        private Socket UDPReceiverSocket;
        private DateTime labelEditStart;
        private string myIedownpath;
        private Thread FillLocalThread;
        private Thread FillNetThread;
        private Hashtable filepathlist;
        private Hashtable filesizelist;
        private DataTable netdesklist;
        private Point mouseOff;
        private bool leftFlag;
        private Point mouseOff1;
        private bool leftFlag1;
        private Thread myHeadReturnThread;
        private Thread th_current;
        private Thread th_long;
        private Thread th_pathThread;

        [DllImport("user32.dll", EntryPoint = "SetFocus")]
        public static extern IntPtr SetFocus(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "GetCursorPos")]
        public static extern bool GetCursorPos(out POINT lpPoint);

        [DllImport("user32.dll", EntryPoint = "GetWindowLong", CharSet = CharSet.Auto)]
        public static extern int GetWindowLong(HandleRef hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong", CharSet = CharSet.Auto)]
        public static extern IntPtr SetWindowLong(HandleRef hWnd, int nIndex, int dwNewLong);

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
