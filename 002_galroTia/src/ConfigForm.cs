/*
 * A settings dialog that shows the cache file location and the startup option read through
 * ConfigHelper, and writes back only changed values when OK is pressed. checkBoxStartup.Tag
 * mirrors the check state as "1" or "0", and fSaveStartup saves that Tag rather than Checked. When
 * the Tag is "0" auto-start is turned off through AutoStartup, otherwise it is turned on. Label
 * texts come from the galroTia.Resource resources, looked up with the installed UI culture. Cancel
 * closes the form without writing anything.
 */
using System;
using System.Globalization;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using galroTia.Common;
using System.Text;

namespace galroTia
{
    public partial class ConfigForm : Form
    {
        #region Field
        private string tempgetpath;
        private string tempgetlanguage;
        private string tempgetstartup;

        #region
        public static ResourceManager GetCurrentCulture()
        {
            // This changes the culture of the whole calling thread, not just this form.
            // initLanguage passes this same CurrentCulture to every GetString call.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(CultureInfo.InstalledUICulture.Name);
            ResourceManager rm = new ResourceManager("galroTia.Resource", Assembly.GetExecutingAssembly());
            return rm;
        }
        /// <summary>
        /// This field initializer runs before the constructor body, so the culture is set before
        /// InitializeComponent.
        /// </summary>
        private ResourceManager pResource = GetCurrentCulture();
        #endregion

        private ConfigHelper configHelper = new ConfigHelper();

        private AutoStartup autostart = new AutoStartup();
        /// <summary>
        /// Stays 0 until the constructor reads the screen DPI.
        /// </summary>
        private float Dpi = 0f;
        #endregion
        #region Method
        /// <summary>
        /// 构造函数
        /// </summary>
        public ConfigForm()
        {
            InitializeComponent();
            // A Graphics for the zero handle reads the screen, so DpiX is the horizontal screen
            // DPI.
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
            {
                Dpi = g.DpiX;
            }
        }
        /// <summary>
        /// 加载时：非96 DPI下调整字体
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {

            // Any DPI other than 96, such as 120 or 144, switches the whole form to a 7-point
            // font. At 96 the designer font is kept.
            if (Dpi != 96)
            {
                this.Font = new Font(this.Font.FontFamily, 7);

            }
            

            // base.OnLoad raises the Load event, so ConfigForm_Load runs after the font change.
            base.OnLoad(e);
        }
        private void BtnChangeLocation_Click(object sender, EventArgs e)
        {
            folderBrowserDialog.ShowDialog();
            // The dialog result is not checked. The text box only changes when SelectedPath is
            // non-empty.
            if (folderBrowserDialog.SelectedPath != "")
            {
                textBoxPath.Text = folderBrowserDialog.SelectedPath;
            }
        }

        private void BtnConfigCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        #endregion

        /// <summary>
        /// The designer starts the box as checked, so Tag begins as "1". Setting Checked from the
        /// config afterwards fires CheckedChanged, which keeps Tag in step.
        /// </summary>
        private void ConfigForm_Load(object sender, EventArgs e)
        {

            if (checkBoxStartup.Checked)
            {
                checkBoxStartup.Tag = "1";
            }
            else
            {
                checkBoxStartup.Tag = "0";
            }

            // The path is shown with a backslash appended. fSavePath compares against the same
            // suffixed form, so an unchanged path is not written back.
            tempgetpath = this.configHelper.ReadAppSetting("SoftwareConfig", "FileSavingPath");
            //if not null ,then save path
            if (!tempgetpath.Equals("")) textBoxPath.Text = tempgetpath + @"\";

            //get the configure
            tempgetlanguage = this.configHelper.ReadAppSetting("SoftwareConfig", "Language");
            // Any stored value other than "0", including an empty one, leaves the box checked.
            tempgetstartup = this.configHelper.ReadAppSetting("SoftwareConfig", "Startup");

            if (tempgetstartup == "0") checkBoxStartup.Checked = false;
            else checkBoxStartup.Checked = true;

            //initform language
            initLanguage();
            
        }

        private void BtnConfigOK_Click(object sender, EventArgs e)
        {
            //保存
            fSavePath();
            fSaveStartup();

            this.Close();
        }

        /// <summary>
        /// 保存路径
        /// </summary>
        private void fSavePath()
        {
            if (textBoxPath.Text.Equals("")) return;
            // The stored path plus a backslash matches what Load displayed. For example, a stored
            // "D:\cache" shown as "D:\cache\" is not rewritten, while a newly browsed path is
            // written exactly as the dialog returned it.
            if (textBoxPath.Text.Equals(this.configHelper.ReadAppSetting("SoftwareConfig", "FileSavingPath") + @"\")) return;
            this.configHelper.WriteAppSetting("SoftwareConfig", "FileSavingPath", textBoxPath.Text);
        }

        /// <summary>
        /// 保存开机启动
        /// </summary>
        private void fSaveStartup()
        {
            // If the Startup key reads as empty, nothing is saved and auto-start is left
            // untouched.
            if (this.configHelper.ReadAppSetting("SoftwareConfig", "Startup").Equals("")) return;
            if (checkBoxStartup.Tag.Equals("")) return;

            // The setting is written before AutoStartup is called.
            this.configHelper.WriteAppSetting("SoftwareConfig", "Startup", checkBoxStartup.Tag.ToString());
            if (checkBoxStartup.Tag.ToString() == "0")
            {
                autostart.SetUnAuto();
            }
            else
            {
                autostart.SetAuto();
            }

        }

        #region 多语言控件更改
        /// <summary>
        /// 多语言控件更改
        /// </summary>
        private void initLanguage()
        {
            this.Text = pResource.GetString("configtitle", Thread.CurrentThread.CurrentCulture);

            tabPage1.Text = pResource.GetString("configBasic", Thread.CurrentThread.CurrentCulture);
            groupBoxPath.Text = pResource.GetString("configPath", Thread.CurrentThread.CurrentCulture);
            BtnChangeLocation.Text = pResource.GetString("configChangePath", Thread.CurrentThread.CurrentCulture);

            groupBoxStartup.Text = pResource.GetString("configStartup", Thread.CurrentThread.CurrentCulture);
            // The checkbox caption is built from three resource strings joined together.
            checkBoxStartup.Text = pResource.GetString("configStarttip", Thread.CurrentThread.CurrentCulture) + pResource.GetString("formname", Thread.CurrentThread.CurrentCulture) + pResource.GetString("configStarttip1", Thread.CurrentThread.CurrentCulture);
            

            BtnConfigOK.Text = pResource.GetString("configYes", Thread.CurrentThread.CurrentCulture);
            BtnConfigCancel.Text = pResource.GetString("configNo", Thread.CurrentThread.CurrentCulture);
        }
        #endregion

        /// <summary>
        /// Keeps Tag equal to "1" or "0" so fSaveStartup can save it.
        /// </summary>
        private void checkBoxStartup_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxStartup.Checked)
            {
                checkBoxStartup.Tag = "1";
            }
            else
            {
                checkBoxStartup.Tag = "0";
            }
        }

    }
}
