/*
 * Gathers the program's fixed values. These are the box's HTTP root and share root, both built
 * from one address read once when the class loads, plus the website links, the form background
 * colour and the icon base names.
 */
using System;
using System.Drawing;

namespace galroTia
{
    /// <summary>
    /// 程序常量：盒子地址、网站地址、图片名称
    /// </summary>
    public static class ProgramDefine
    {
        /// <summary>
        /// The box's address: 192.168.80.1 unless the environment variable GALROTIA_BOX_IP names
        /// another one.
        /// </summary>
        public static readonly string WebIP = Environment.GetEnvironmentVariable("GALROTIA_BOX_IP") ?? "192.168.80.1";
        /// <summary>
        /// WebIP is declared above these fields, and static initialisers run in text order, so it
        /// is set before the roots are built. Below them, the roots would be built with an empty
        /// address.
        /// </summary>
        public static readonly string WebdavRootpath = "http://" + WebIP;
        public static readonly string WebdavBoxRealPath = @"\\" + WebIP;
        public static readonly string OpenDownloadRootpath = @"\\" + WebIP;

        public const string MainWebSite = "http://www.example.com/";
        public const string StoreWebSite = "http://shop.example.com/";
        public const string HelpWebSite = "http://help.example.com/";
        public const string BBSWebSite = "http://bbs.example.com/";

        public const string FriendBefore = "";
        /// <summary>
        /// Unlike the other fields this one is neither const nor readonly, so any code may reassign
        /// the colour.
        /// </summary>
        public static Color TelroliaFormColor = Color.FromArgb(240, 246, 252);
        public const string LogoIconName = "logo.ico";
        public const string ContextDllName = "galroTiaContextMenu";

        public const string FriendImageName_n = "icon_friend_n";
        public const string FriendImageName_s = "icon_friend_s";
        public const string FriendImageName_p = "icon_friend_p";
        public const string WifiImageName_n = "icon_wifi_n";
        public const string WifiImageName_s = "icon_wifi_s";
        public const string WifiImageName_p = "icon_wifi_p";
    }
}
