/*
 * Keeps the updater's local file name and its remote addresses, and refreshes the updater
 * executable in the application's base directory. Update reads the local file's four-part version
 * and fetches the remote version text through getLatestVersion. It downloads the executable over
 * the local copy only when the remote text is non-empty and differs from the local version.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;

namespace galroTia.AutoUpgrade
{
    public class Constants
    {
        public const string UPDATER_EXE_NAME = "TelroliaUpgrade.exe";

        public const string ReleaseConfigFileName = "ReleaseList.xml";
        public const string REMOTE_UPDATER_VERSION_FILE = "UpdaterVerson.txt";
        /// <summary>
        /// 版本升级目录地址
        /// </summary>
        /// 
        public const string UPDATE_URL = "https://updates.example/windows";

        /// <summary>
        /// 更新最新的版本
        /// </summary>
        public static void Update()
        {
            string path = string.Format("{0}{1}", AppDomain.CurrentDomain.BaseDirectory, UPDATER_EXE_NAME);

            string localVersion = string.Empty;

            if (System.IO.File.Exists(path))
            {
                FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(path);
                localVersion = string.Format("{0}.{1}.{2}.{3}", fileVersion.FileMajorPart, fileVersion.FileMinorPart, fileVersion.FileBuildPart, fileVersion.FilePrivatePart);
            }

            string latestVersion = getLatestVersion();

            if (localVersion == latestVersion || string.IsNullOrEmpty(latestVersion))
            {
                return;
            }

            // Any download failure is swallowed, so Update gives its caller no sign of whether the
            // file was replaced.
            try
            {
                WebClient wc = new WebClient();
                wc.DownloadFile(new Uri(string.Format("{0}/{1}", UPDATE_URL, UPDATER_EXE_NAME)), path);
            }
            catch
            {
            }
           
        }

        /// <summary>
        /// Read the latest version
        /// </summary>
        /// <returns></returns>
        private static string getLatestVersion()
        {
            // Reads the remote version file as UTF-8 text through WebDown.DownHtml; an empty
            // result makes Update skip the download.
            string url = string.Format("{0}/{1}", UPDATE_URL, REMOTE_UPDATER_VERSION_FILE);
            return WebDown.DownHtml(url, Encoding.UTF8);
        }
    }
}
