using System;
using System.Windows.Forms;
using galroTia.Common;

namespace galroTia
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。参数为下载链接。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // One running copy: a second start brings the first one's window forward and ends.
            IntPtr handle = new IntPtr(Properties.Settings.Default.ExistProgrmHandle);
            if (handle != IntPtr.Zero && HandleInstance.GetWindowThreadProcessId(handle, IntPtr.Zero) != IntPtr.Zero)
            {
                HandleInstance.ShowWindowAsync(handle, HandleInstance.SW_SHOWNORMAL);
                HandleInstance.SetForegroundWindow(handle);
                return;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            MainForm mainForm = new MainForm(args.Length > 0 ? args[0] : "");
            Properties.Settings.Default.ExistProgrmHandle = mainForm.Handle.ToInt64();
            Properties.Settings.Default.Save();
            // The updater's own update runs beside the window, which does not wait for the network.
            new System.Threading.Thread(AutoUpgrade.Constants.Update) { IsBackground = true }.Start();
            Application.Run(mainForm);
        }
    }
}
