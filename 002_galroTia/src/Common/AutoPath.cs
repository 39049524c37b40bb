using System;
using Microsoft.Win32;
using System.Windows.Forms;

namespace galroTia.Common
{
    /// <summary>
    /// Registers the running executable under the App Paths key so it can be started by its file
    /// name alone; writing under LocalMachine needs administrator rights.
    /// </summary>
    public class AutoPath
    {
        private string path;//本程序地址
        private RegistryKey rKey;//注册表根键
        private RegistryKey autoPath;//应用程序路径项
        public AutoPath()
        {
            path = Application.ExecutablePath;
            rKey = Registry.LocalMachine;//设置为LocalMachine
            // CreateSubKey opens the key if it already exists, and it throws here in the
            // constructor when access is denied, outside the try blocks below.
            autoPath = rKey.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\GalroTia.exe");
        }
        /// <summary>
        /// 设置应用程序路径
        /// </summary>
        public void SetPath()
        {
            try
            {
                // The empty name sets the key's default value, which is where App Paths looks up
                // the program path.
                autoPath.SetValue("", path);
                // The subkey is closed as well, in the finally below, so each instance sets or
                // unsets the path once.
                rKey.Close();
            }
            catch (Exception)
            {             
            }
            finally
            {
                autoPath.Close();
            }
        }
        /// <summary>
        /// 取消应用程序路径
        /// </summary>
        public void UnSetPath()
        {
            try
            {
                // DeleteValue throws when the default value is absent; the catch makes repeated
                // unregistering silent.
                autoPath.DeleteValue("");
                rKey.Close();
            }
            catch (Exception)
            {
            }
            finally
            {
                autoPath.Close();
            }
        }

    }
}
