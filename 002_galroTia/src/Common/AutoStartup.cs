using System;
using Microsoft.Win32;
using System.Windows.Forms;

namespace galroTia.Common
{
    /// <summary>
    /// Starts the program with Windows through the Run key of the current user.
    /// </summary>
    public class AutoStartup
    {
        private string path;//本程序地址
        private RegistryKey rKey;//注册表根键
        private RegistryKey autoRun;//开机启动项
        public AutoStartup()
        {
            path = Application.ExecutablePath;
            rKey = Registry.CurrentUser;
            autoRun = rKey.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run");
        }
        /// <summary>
        /// 设置开机启动
        /// </summary>
        public void SetAuto()
        {
            try
            {
                autoRun.SetValue("galroTia", path);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 取消开机启动
        /// </summary>
        public void SetUnAuto()
        {
            try
            {
                autoRun.DeleteValue("galroTia");
            }
            catch (Exception)
            {
            }
        }
    }
}
