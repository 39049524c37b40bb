/*
 * Shows a dialog asking whether to accept files offered by a sender, lists them from an incoming
 * MSG_INF XML document, and builds an MSG_RES reply in returnxml when the user confirms. On load
 * it starts a SetWindow thread that keeps pulling the dialog to the foreground, and OnFormClosed
 * stops that thread. The first child of MSG_INF is treated as a header and removed. The remaining
 * children become list rows and sizearr entries, which yesbtn_Click later pairs by index with each
 * row's check state.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Runtime.InteropServices;
using System.Resources;
using System.Globalization;

namespace galroTia
{
    public class SendListForm : System.Windows.Forms.Form
    {
        private Label labtip;
        private CheckedListBox checkedListFile;
        private Button yesbtn;
        private Button button2;

        XmlDocument inputxml;
        string inputsender;
        string[] patharr;
        string[] sizearr;
        public XmlDocument returnxml;
        SetWindow SetWin;
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码
        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {

            this.labtip = new System.Windows.Forms.Label();
            this.checkedListFile = new System.Windows.Forms.CheckedListBox();
            this.yesbtn = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labtip
            // 
            this.labtip.AutoSize = true;
            this.labtip.Location = new System.Drawing.Point(44, 17);
            this.labtip.Name = "labtip";
            this.labtip.Size = new System.Drawing.Size(41, 12);
            this.labtip.TabIndex = 0;
            this.labtip.Text = "label1";
            // 
            // checkedListFile
            // 
            this.checkedListFile.CheckOnClick = true;
            this.checkedListFile.FormattingEnabled = true;
            this.checkedListFile.Location = new System.Drawing.Point(30, 45);
            this.checkedListFile.Name = "checkedListFile";
            this.checkedListFile.Size = new System.Drawing.Size(408, 100);
            this.checkedListFile.TabIndex = 1;
            // 
            // yesbtn
            // 
            this.yesbtn.Location = new System.Drawing.Point(272, 163);
            this.yesbtn.Name = "yesbtn";
            this.yesbtn.Size = new System.Drawing.Size(75, 23);
            this.yesbtn.TabIndex = 2;
            this.yesbtn.Text = "是(Y)";
            this.yesbtn.UseVisualStyleBackColor = true;
            this.yesbtn.Click += new System.EventHandler(this.yesbtn_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(364, 163);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(75, 23);
            this.button2.TabIndex = 2;
            this.button2.Text = "否(N)";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // SendListForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(458, 198);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.yesbtn);
            this.Controls.Add(this.checkedListFile);
            this.Controls.Add(this.labtip);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SendListForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SendListForm";
            this.Load += new System.EventHandler(this.SendListForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        /// <summary>
        /// Sets the calling thread's culture to zh-CN and returns a manager for the
        /// galroTia.Resource strings. Because a field initializer calls it, constructing the form
        /// changes the constructing thread's culture as a side effect.
        /// </summary>
        public static ResourceManager GetCurrentCulture()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("zh-cn");
            ResourceManager resourceManager = new ResourceManager("galroTia.Resource", System.Reflection.Assembly.GetExecutingAssembly());
            return resourceManager;
        }
        ResourceManager pResource = GetCurrentCulture();
        /// <summary>
        /// Horizontal screen DPI, read once in the constructor; OnLoad compares it with 96.
        /// </summary>
        float Dpi = 0;
        public SendListForm(XmlDocument inputxml, string sender)
        {
            InitializeComponent();
            this.inputxml = inputxml;
            this.inputsender = sender;
            // A Graphics for the zero handle covers the whole screen; it is disposed as soon as
            // DpiX has been read.
            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                Dpi = graphics.DpiX;
            }
        }
        protected override void OnLoad(EventArgs e)
        {

            // Setting the font before base.OnLoad puts it in place before the Load handler runs,
            // so controls that inherit the form font use 7 pt on any DPI other than 96.
            if (Dpi != 96)
            {
                this.Font = new System.Drawing.Font(this.Font.FontFamily, 7F);
            }
            base.OnLoad(e);

        }
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The foreground loop ends however the dialog is closed, by the title bar too.
            SetWin.Close();
            base.OnFormClosed(e);
        }

        private void SendListForm_Load(object sender, System.EventArgs e)
        {
            // Needs this.Handle, which exists by the time Load fires; the thread started here runs
            // until OnFormClosed aborts it.
            SetWin = new SetWindow(this.Handle);
            SetWin.Star();
            this.Text = pResource.GetString("confirmgetfile");
            labtip.Text = "是否接收" + inputsender + "发送的文件？";
            // An empty document skips filling the list and leaves sizearr null; yesbtn_Click then
            // finds no items and builds no reply.
            if (inputxml.InnerXml != "")
            {
                InitListboxfromXML(inputxml);
            }
        }
        private void InitListboxfromXML(XmlDocument xmlDoc)
        {
            // The root element must be MSG_INF, because any other root makes xmlNode null and
            // reading ChildNodes throws.
            XmlNode xmlNode = xmlDoc.SelectSingleNode("MSG_INF");
            if (xmlNode.ChildNodes.Count > 0)
            {
                XmlElement e1 = (XmlElement)xmlNode.FirstChild;  //获取第一个节点
                // RemoveChild edits the caller's document, not a copy, so the header is gone from
                // inputxml from here on.
                xmlNode.RemoveChild(e1);   //删除第一个节点
                // sizearr is sized after the removal, so sizearr[i] matches list row i; a header
                // plus three FILE nodes gives three rows and three sizes. Every remaining child
                // needs name and size attributes, or the loop throws.
                sizearr = new string[xmlNode.ChildNodes.Count];
                for (int i = 0; i < xmlNode.ChildNodes.Count; i++)
                {
                    checkedListFile.Items.Add(xmlNode.ChildNodes[i].Attributes["name"].InnerText, true);
                    sizearr[i] = xmlNode.ChildNodes[i].Attributes["size"].InnerText;
                }
            }
        }
  


        /// <summary>
        /// Answers every offered file with the same action, OK when confirmtoRes is true and CANCEL
        /// otherwise, copying each file's name and path. Like InitListboxfromXML, it removes the
        /// first child of the old document's MSG_INF, which changes that document.
        /// </summary>
        static XmlDocument ResforXML(XmlDocument oldxmlDoc, bool confirmtoRes)
        {
            XmlDocument Newxmldoc = new XmlDocument();
            Newxmldoc.LoadXml("<?xml version='1.0' encoding='utf-8'?><MSG_RES  code ='301' index='301'  ></MSG_RES>");
            XmlNode responeNode = Newxmldoc.SelectSingleNode("MSG_RES");
            XmlNode getSendNode = oldxmlDoc.SelectSingleNode("MSG_INF");//发送给我的第一张表
            XmlAttribute resAttribute = Newxmldoc.CreateAttribute("res");//回复的res值
            resAttribute.InnerText = "0";
            responeNode.Attributes.Append(resAttribute);

            if (getSendNode.ChildNodes.Count > 0)
            {
                XmlElement e1 = (XmlElement)getSendNode.FirstChild;  //获取第一个节点
                getSendNode.RemoveChild(e1);   //删除第一个节点
                for (int i = 0; i < getSendNode.ChildNodes.Count; i++)
                {
                    XmlElement actionNode = Newxmldoc.CreateElement("FILE");
                    //创建一个name属性
                    XmlAttribute nameAttr = Newxmldoc.CreateAttribute("name");
                    nameAttr.InnerText = getSendNode.ChildNodes[i].Attributes["name"].InnerText;
                    actionNode.Attributes.Append(nameAttr);
                    //创建一个path属性
                    XmlAttribute pathAttr = Newxmldoc.CreateAttribute("path");
                    pathAttr.InnerText = getSendNode.ChildNodes[i].Attributes["path"].InnerText;
                    actionNode.Attributes.Append(pathAttr);
                    //创建一个action属性
                    XmlAttribute actionAttr = Newxmldoc.CreateAttribute("action");
                    if (confirmtoRes)
                    {
                        actionAttr.InnerText = "OK";
                    }
                    else
                    {
                        actionAttr.InnerText = "CANCEL";
                    }
                    actionNode.Attributes.Append(actionAttr);

                    responeNode.AppendChild(actionNode);
                }
            }
            return Newxmldoc;
        }

        private void yesbtn_Click(object sender, EventArgs e)
        {
            // Builds the reply from the rows' current check state, not from inputxml. Each row
            // becomes a FILE with its name, OK or CANCEL, and the size at the same index in
            // sizearr, but no path. Rows a (checked) and b (unchecked) give FILE a OK and FILE b
            // CANCEL.
            if (checkedListFile.Items.Count > 0)
            {
                XmlDocument xmlDoc1 = new XmlDocument();
                xmlDoc1.LoadXml("<?xml version='1.0' encoding='utf-8'?><MSG_RES  code ='301' index='301'  ></MSG_RES>");
                XmlNode responeNode = xmlDoc1.SelectSingleNode("MSG_RES");  //获取根节点
                XmlAttribute resAttribute = xmlDoc1.CreateAttribute("res");
                resAttribute.InnerText = "0";
                responeNode.Attributes.Append(resAttribute);
                for (int i = 0; i < checkedListFile.Items.Count; i++)
                {
                    string fileName = checkedListFile.GetItemText(checkedListFile.Items[i]);
                    bool islistChecked = checkedListFile.GetItemChecked(i);
                    //构造XML

                    XmlElement actionNode = xmlDoc1.CreateElement("FILE"); //应答消息
                    //创建一个name属性
                    XmlAttribute nameAttr = xmlDoc1.CreateAttribute("name");
                    nameAttr.InnerText = fileName;
                    actionNode.Attributes.Append(nameAttr);
                    //创建一个action属性
                    XmlAttribute actionAttr = xmlDoc1.CreateAttribute("action");
                    if (islistChecked)
                    {
                        actionAttr.InnerText = "OK";
                    }
                    else
                    {
                        actionAttr.InnerText = "CANCEL";
                    }
                    actionNode.Attributes.Append(actionAttr);

                    //创建一个size属性
                    XmlAttribute sizeAttr = xmlDoc1.CreateAttribute("size");
                    sizeAttr.InnerText = sizearr[i];
                    actionNode.Attributes.Append(sizeAttr);

                    responeNode.AppendChild(actionNode);
                }

                // returnxml is assigned only here, so it stays null when the dialog is closed with
                // No, by the title bar, or with an empty list.
                returnxml = xmlDoc1;
            }
            else
            {

            }
            this.Close();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Runs a loop on its own thread that returns the given window to the foreground whenever
        /// another window is in front. IsBackground is not set, so the thread keeps the process
        /// alive until Close aborts it.
        /// </summary>
        public class SetWindow
        {
            #region Fileds
            [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
            static extern IntPtr GetForegroundWindow();
            [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
            private static extern bool SetForegroundWindow(IntPtr hWnd);
            Thread Th;
            IntPtr MainInt;
            #endregion
            public SetWindow(IntPtr MainIntPrt)
            {
                MainInt = MainIntPrt;
            }
            public void Star()
            {
                Th = new Thread(new ThreadStart(SetForm));
                Th.Start();
            }
            private void SetForm()
            {
                // The loop never exits by itself; only the abort in Close ends it, and the 1 ms
                // sleep keeps it from spinning without pause.
                while (true)
                {
                    if (MainInt != GetForegroundWindow())
                        SetForegroundWindow(MainInt);
                    Thread.Sleep(1);//暂停1毫秒
                }
            }
            public void Close()
            {
                // Abort raises ThreadAbortException inside SetForm to end the loop. Calling Close
                // before Star throws, because Th is still null.
                Th.Abort();
            }
        }
    }
}
