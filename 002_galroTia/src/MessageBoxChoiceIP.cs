/*
 * Shows a small dialog that lets the user pick one local network address out of several. The
 * constructor stores the address list and the screen DPI. On load, each address becomes a radio
 * button in the group box, labeled with its adapter name when one matches, and the first button is
 * preselected. OK copies the checked address into retIPAddress and saves it under
 * SoftwareConfig/LocalIP before closing. Every close path then runs ExitSetAddress, which falls
 * back to the first address when the saved value is empty or does not answer a ping.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading;
using galroTia.Common;
using galroTia;
using System.Net.NetworkInformation;
using System.Net;
using System.Net.Sockets;
using System.Drawing;

namespace galroTia
{
    public class MessageBoxChoiceIP : Form
    {
        private Button BtnOK;
        private Button BtnCancel;
        private GroupBox groupBoxList;
        private Label label1;
        /// <summary>
        /// Addresses offered to the user; index 0 is both the preselected button and the fallback
        /// used by ExitSetAddress.
        /// </summary>
        IPAddress[] myIPList;
        /// <summary>
        /// 释放任何正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region 代码初始化

        /// <summary>
        /// 初始化
        /// </summary>
        private void InitializeComponent()
        {
            this.BtnOK = new System.Windows.Forms.Button();
            this.BtnCancel = new System.Windows.Forms.Button();
            this.groupBoxList = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // BtnOK
            // 
            this.BtnOK.Location = new System.Drawing.Point(69, 131);
            this.BtnOK.Name = "BtnOK";
            this.BtnOK.Size = new System.Drawing.Size(75, 23);
            this.BtnOK.TabIndex = 0;
            this.BtnOK.UseVisualStyleBackColor = true;
            this.BtnOK.Click += new System.EventHandler(this.BtnOK_Click);
            // 
            // BtnCancel
            // 
            this.BtnCancel.Location = new System.Drawing.Point(213, 131);
            this.BtnCancel.Name = "BtnCancel";
            this.BtnCancel.Size = new System.Drawing.Size(75, 23);
            this.BtnCancel.TabIndex = 0;
            this.BtnCancel.UseVisualStyleBackColor = true;
            this.BtnCancel.Click += new System.EventHandler(this.BtnCancel_Click);
            // 
            // groupBoxList
            // 
            this.groupBoxList.Location = new System.Drawing.Point(22, 32);
            this.groupBoxList.Name = "groupBoxList";
            this.groupBoxList.Size = new System.Drawing.Size(318, 93);
            this.groupBoxList.TabIndex = 1;
            this.groupBoxList.TabStop = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(26, 17);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(0, 12);
            this.label1.TabIndex = 0;
            // 
            // MessageBoxChoiceIP
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(357, 162);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.groupBoxList);
            this.Controls.Add(this.BtnCancel);
            this.Controls.Add(this.BtnOK);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MessageBoxChoiceIP";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.MessageBoxChoiceIP_Load);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MessageBoxChoiceIP_FormClosing);

            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private IContainer components = null;
        private ResourceManager pResource = MessageBoxChoiceIP.GetCurrentCulture();
        private ResourceManager imageResource = new ResourceManager("galroTia.ImagesResource", Assembly.GetExecutingAssembly());
        private ConfigHelper configHelper = new ConfigHelper();
        /// <summary>
        /// Result read by the caller after the dialog closes; it stays IPAddress.None when Cancel
        /// is pressed and the saved address still answers a ping.
        /// </summary>
        public IPAddress retIPAddress = IPAddress.None;
        public static ResourceManager GetCurrentCulture()
        {
            // Changes the thread culture to the installed UI culture as a side effect; because
            // pResource is initialized through this method, constructing the form changes the
            // calling thread's culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(CultureInfo.InstalledUICulture.Name);

            ResourceManager rm = new ResourceManager("galroTia.Resource", Assembly.GetExecutingAssembly());
            return rm;
        }
        private float Dpi = 0;
        /// <summary>
        /// 窗体构造函数
        /// </summary>
        public MessageBoxChoiceIP(IPAddress[] IpAddressList)
        {
            this.InitializeComponent();
            myIPList = IpAddressList;
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                Dpi = g.DpiX;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // At any DPI other than 96, for example 120 at 125% scaling, the form font is set to 7
            // points; this happens before base.OnLoad raises Load, so the radio buttons added
            // there inherit that font.
            if (Dpi != 96d)
            {
                this.Font = new Font(this.Font.FontFamily, 7f);
            }
            base.OnLoad(e);

        }
        /// <summary>
        /// 退出
        /// </summary>
        private void BtnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// 确定退出
        /// </summary>
        private void BtnOK_Click(object sender, EventArgs e)
        {
            // The choice is saved before Close so that the FormClosing handler reads the new
            // LocalIP value and not an older one.
            GetRetAddress();
            this.Close();
        }
        private void MessageBoxChoiceIP_Load(object sender, EventArgs e)
        {
            this.Text = pResource.GetString("FriendChoiceNet");
            this.label1.Text = pResource.GetString("FriendMutiNetTip");

            BtnOK.Text = pResource.GetString("configYes");
            BtnCancel.Text = pResource.GetString("configNo");
            //groupBoxList
            if (myIPList.Length > 0)
            {
                for (int i = 0; i < myIPList.Length; i++)
                {
                    RadioButton rbtn = new RadioButton();
                    if (i == 0)
                    {
                        rbtn.Checked = true;
                    }
                    // Buttons stack 15 pixels apart from y = 17, so the third address (i = 2) sits
                    // at y = 47.
                    rbtn.Location = new System.Drawing.Point(50, 17 + i * 15);
                    rbtn.Name = "radioButton" + i.ToString();
                    rbtn.Size = new System.Drawing.Size(200, 16);
                    rbtn.TabIndex = 0;
                    rbtn.TabStop = true;
                    rbtn.Text = GetadaptersNameByIP(myIPList[i]) != "" ? GetadaptersNameByIP(myIPList[i]) : myIPList[i].ToString();
                    // Tag keeps the plain address text because Text may show an adapter name
                    // instead; GetRetAddress parses Tag back into an IPAddress.
                    rbtn.Tag = myIPList[i].ToString();
                    rbtn.UseVisualStyleBackColor = true;
                    groupBoxList.Controls.Add(rbtn);
                }
            }
        }
        /// <summary>
        /// 判断选择IP
        /// </summary>
        private void GetRetAddress()
        {
            //groupBoxList
            for (int i = 0; i < groupBoxList.Controls.Count; i++)
            {
                if (groupBoxList.Controls[i] is RadioButton)
                {
                    RadioButton rbtn = (RadioButton)groupBoxList.Controls[i];
                    // If no button is checked, retIPAddress and the stored setting stay as they
                    // were.
                    if (rbtn.Checked)
                    {
                        retIPAddress = IPAddress.Parse(rbtn.Tag.ToString().Trim());
                        configHelper.WriteAppSetting("SoftwareConfig", "LocalIP", retIPAddress.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// 安全退出
        /// </summary>
        private void ExitSetAddress()
        {
            string selectAddress = configHelper.ReadAppSetting("SoftwareConfig", "LocalIP");
            // The saved address is kept only if it is non-empty and answers a ping; otherwise the
            // first listed address replaces both the setting and retIPAddress.
            if (selectAddress == "" || !galroTia.Common.PublicCommon.Ping(selectAddress))
            {
                retIPAddress = myIPList[0];
                configHelper.WriteAppSetting("SoftwareConfig", "LocalIP", myIPList[0].ToString());
            }
        }

        private void MessageBoxChoiceIP_FormClosing(object sender, FormClosingEventArgs e)
        {
            ExitSetAddress();
        }


        /// <summary>
        /// 遍历网卡   是否连接状态   返回可用  名字 和Ip 我们只获取  名字
        /// </summary>
        /// <returns></returns>
        private string GetadaptersNameByIP(IPAddress ipaddress)
        {
            // Matches by string form, so an adapter counts only when one of its IPv4 or IPv6
            // unicast addresses prints identically; addresses containing "127.0.0." are skipped,
            // and if several adapters match, the last one scanned wins. Returns an empty string
            // when nothing matches.
            string netName = "";
            NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface adapter in adapters)
            {
                IPInterfaceProperties adapterProperties = adapter.GetIPProperties();
                UnicastIPAddressInformationCollection UniCast = adapterProperties.UnicastAddresses;
                foreach (UnicastIPAddressInformation uinfo in UniCast)
                {
                    if (UniCast.Count > 0)
                    {
                        if ((uinfo.Address.AddressFamily == AddressFamily.InterNetwork || uinfo.Address.AddressFamily == AddressFamily.InterNetworkV6) && !uinfo.Address.ToString().Contains("127.0.0.") && uinfo.Address.ToString().Trim() == ipaddress.ToString().Trim())
                        {
                            netName = adapter.Name;
                        }
                    }
                }
            }
            return netName;
        }
    }
}
